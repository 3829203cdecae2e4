using System;
using System.Threading;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Text;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Users;
using AccountingActivityPlugin;
using QuickbooksConnector;
using static QBActivityPlugin.QBActivityPlugin;



namespace QBActivityPlugin
{
    /// <summary>
    /// Summary description for QBActivitySecurity.
    /// </summary>
    public class QBActivitySecurity
    {
        internal class DBUser
        {
            private Guid userID;
            private Guid activityID;
            private Int32 driverActivityID;

            internal Guid UserID
            {
                get
                {
                    return userID;
                }
            }

            internal Guid ActivityID
            {
                get
                {
                    return activityID;
                }
            }

            internal Int32 DriverActivityID
            {
                get
                {
                    return driverActivityID;
                }
            }

            internal DBUser(Guid activityID, Guid userID, Int32 driverActivityID)
            {
                this.userID = userID;
                this.activityID = activityID;
                this.driverActivityID = driverActivityID;
            }
        }

        private const string REMINDER = "Reminder";
        private const string REMINDERTIME = "ReminderTime";

        #region Private Members
        private QBActivityPlugin pParent = null; //QuickBooks main object
        private string m_connectionString;

        // Reminder objects
        private System.Threading.Timer reminderTimer = null;
        private bool reminderDisplaying = false;
        #endregion

        #region Constructor
        public QBActivitySecurity(QBActivityPlugin pParent)
        {
            this.pParent = pParent;
            m_connectionString = QBActivityPlugin.ConnectionString;
        }
        #endregion

        #region Destructor
        ~QBActivitySecurity()
        {
            if (reminderTimer != null)
            {
                reminderTimer.Dispose();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Check For Status Change.
        /// </summary>
        public void CheckForStatusChange()
        {
            Guid	activityID = Guid.Empty;
            Guid	userID = Guid.Empty;
            Int32	driverActivityType = 0;
            SqlCommand sqlCommand = null;
            SqlTransaction sqlTransaction = null;
            ArrayList activities = pParent.Activities;

            try
            {
                User[] lstUsers = pParent.Framework.Users.ActiveUsers;

                Hashtable	commands	= (Hashtable)QueryLoader.Commands.Clone();
                using (SqlConnection cnn = new SqlConnection(m_connectionString))
                {
                    cnn.Open();
                    sqlTransaction = cnn.BeginTransaction();

                    Command tempCmd = (Command)commands["SelectDistinctScheduledFor"];
                    ParameterCollection parmsList = tempCmd.Parameters;
                    parmsList["DRIVERID"].Value = pParent.CurrentDriver.ToString();
                    string strCommandText = tempCmd.Text;

                    sqlCommand = new SqlCommand(strCommandText, cnn, sqlTransaction);
                    QueryLoader.MapParameters(tempCmd, sqlCommand);
                    SqlDataReader reader = sqlCommand.ExecuteReader();
                    ArrayList users = new ArrayList();
                    while (reader.Read())
                    {
                        activityID =	reader.GetGuid(	reader.GetOrdinal("ACTIVITYID"));
                        userID	=		reader.GetGuid(	reader.GetOrdinal("ScheduledForID"));
                        driverActivityType	=		reader.GetInt32(	reader.GetOrdinal("DriverActivityType"));

                        users.Add(new DBUser(activityID, userID, driverActivityType));
                    }
                    reader.Close();
                    sqlCommand.Dispose();
                    bool	exists = false;
                    User	dbUser = null;
                    foreach (DBUser dbUser1 in users)
                    {
                        exists = false;
                        foreach (User user in lstUsers)
                        {
                            if (user.ID == dbUser1.UserID)
                            {
                                exists = true;
                                dbUser = user;
                                break;
                            }
                        }
                        if (exists)
                        {
                            bool bStatus = true;
                            if ((dbUser.Role == pParent.Framework.Roles.Role_Browse)
                                || (dbUser.Role == pParent.Framework.Roles.Role_Restricted)
                                || (!dbUser.UseAccountingLink))
                            {
                                bStatus = false;
                            }

                            foreach (Activity activity in activities)
                            {
                                if (Convert.ToUInt32(activity.Id) == dbUser1.DriverActivityID)
                                {
                                    if (activity.Selected && !bStatus)
                                    {
                                        activity.Selected = bStatus;
                                        UpdateTransactionStatus(cnn, sqlTransaction, dbUser1.ActivityID, bStatus);
                                    }
                                }
                            }
                        }
                    }

                    sqlTransaction.Commit();
                }
            }
            catch (SqlException oError)
            {
                if (AccountingPluginBase.OPCOTrace)
                {
                    AccountingPluginBase.ALFTrace.WriteLine(oError.Message);
                }
                if (sqlTransaction != null && sqlTransaction.Connection != null)
                    sqlTransaction.Rollback();
            }
        }

        public void CheckForChange()
        {
            Guid	activityID = Guid.Empty;
            Guid	userID = Guid.Empty;
            Int32	driverActivityType = 0;
            SqlCommand sqlCommand = null;
            SqlTransaction sqlTransaction = null;
            ArrayList activities = pParent.Activities;

            try
            {
                User[] lstUsers = pParent.Framework.Users.ActiveUsers;

                Hashtable	commands	= (Hashtable)QueryLoader.Commands.Clone();
                using (SqlConnection cnn = new SqlConnection(m_connectionString))
                {
                    cnn.Open();
                    sqlTransaction = cnn.BeginTransaction();

                    Command tempCmd = (Command)commands["SelectDistinctScheduledFor"];
                    ParameterCollection parmsList = tempCmd.Parameters;
                    parmsList["DRIVERID"].Value = pParent.CurrentDriver.ToString();
                    string strCommandText = tempCmd.Text;

                    sqlCommand = new SqlCommand(strCommandText, cnn, sqlTransaction);
                    QueryLoader.MapParameters(tempCmd, sqlCommand);
                    SqlDataReader reader = sqlCommand.ExecuteReader();
                    ArrayList users = new ArrayList();
                    while (reader.Read())
                    {
                        activityID = reader.GetGuid(reader.GetOrdinal("ACTIVITYID"));
                        userID = reader.GetGuid(reader.GetOrdinal("ScheduledForID"));
                        driverActivityType = reader.GetInt32(reader.GetOrdinal("DriverActivityType"));

                        users.Add(new DBUser(activityID, userID, driverActivityType));
                    }
                    reader.Close();
                    bool	exists = false;
                    User	dbUser = null;

                    foreach (DBUser dbUser1 in users)
                    {
                        exists = false;

                        foreach (User user in lstUsers)
                        {
                            if (user.ID == dbUser1.UserID)
                            {
                                exists = true;
                                dbUser = user;
                                break;
                            }
                        }
                        if (!exists)
                        {
                            RemoveUser(dbUser1.UserID);
                            UpdateScheduledFor(cnn, sqlTransaction, dbUser1.ActivityID,	dbUser1.UserID);
                        }
                        else
                        {
                            bool bStatus = true;
                            if ((dbUser.Role == pParent.Framework.Roles.Role_Browse)
                                || (dbUser.Role == pParent.Framework.Roles.Role_Restricted)
                                || (!dbUser.UseAccountingLink))
                            {
                                bStatus = false;
                            }

                            foreach (Activity activity in activities)
                            {
                                if (Convert.ToUInt32(activity.Id) == dbUser1.DriverActivityID)
                                {
                                    if (activity.Selected && !bStatus)
                                    {
                                        activity.Selected = bStatus;
                                        UpdateTransactionStatus(cnn, sqlTransaction, dbUser1.ActivityID, bStatus);
                                    }
                                }
                            }
                        }
                    }

                    sqlTransaction.Commit();
                }
            }
            catch (Exception oException)
            {
                if (AccountingPluginBase.OPCOTrace)
                {
                    AccountingPluginBase.ALFTrace.WriteLine(oException.Message);
                }
                if (sqlTransaction != null && sqlTransaction.Connection != null)
                    sqlTransaction.Rollback();
            }
            finally
            {
                if (sqlCommand != null)
                {
                    sqlCommand.Dispose();
                }
            }
        }

        public void UpdateScheduledFor(SqlConnection conn, SqlTransaction transaction, Guid activityID, Guid userID)
        {
            Hashtable	commands = (Hashtable)QueryLoader.Commands.Clone();
            SqlCommand	cmd = null;

            Command tempCmd = (Command)commands["UpdateScheduledFor"];
            ParameterCollection parms = tempCmd.Parameters;
            parms = tempCmd.Parameters;
            parms["NEWID"].Value = pParent.Framework.CurrentUser.ID.ToString();
            parms["ACTIVITYID"].Value = activityID.ToString();
            parms["OLDID"].Value = userID.ToString();
            string strCommandText = tempCmd.Text;

            cmd = new SqlCommand(strCommandText, conn, transaction);
            // Map the parameters, execute the query and get the result
            QueryLoader.MapParameters(tempCmd, cmd);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        public void UpdateTransactionStatus(SqlConnection conn, SqlTransaction transaction, Guid activityID, bool bState)
        {
            Hashtable	commands	= (Hashtable)QueryLoader.Commands.Clone();
            SqlCommand	cmd			= null;

            Command tempCmd = (Command)commands["UpdateStatusForActivity"];
            ParameterCollection parms = tempCmd.Parameters;
            parms = tempCmd.Parameters;
            parms["SELECTED"].Value = bState;
            parms["ACTIVITYID"].Value = activityID.ToString();
            parms["DRIVERID"].Value = pParent.CurrentDriver.ToString();
            string strCommandText = tempCmd.Text;

            cmd = new SqlCommand(strCommandText, conn, transaction);
            QueryLoader.MapParameters(tempCmd, cmd);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        public void RemoveUser(User user)
        {
            Hashtable	commands	= (Hashtable)QueryLoader.Commands.Clone();
            SqlCommand	cmd			= null;
            SqlTransaction transaction = null;

            try
            {
                using (SqlConnection cnn = new SqlConnection(m_connectionString))
                {
                    cnn.Open();
                    transaction = cnn.BeginTransaction();

                    Command tempCmd = (Command)commands["SelectDistinctScheduledFor"];
                    ParameterCollection parms = tempCmd.Parameters;
                    parms["DRIVERID"].Value = pParent.CurrentDriver.ToString();
                    string strCommandText = tempCmd.Text;

                    cmd = new SqlCommand(strCommandText, cnn, transaction);
                    QueryLoader.MapParameters(tempCmd, cmd);
                    SqlDataReader reader = cmd.ExecuteReader();
                    ArrayList users = new ArrayList();
                    Guid newID = Guid.Empty;
                    Int32 driverActivityType = 0;
                    while (reader.Read())
                    {
                        Guid	activityID = reader.GetGuid(reader.GetOrdinal("ACTIVITYID"));
                        newID	=	reader.GetGuid(reader.GetOrdinal("ScheduledForID"));
                        driverActivityType	=		reader.GetInt32(reader.GetOrdinal("DriverActivityType"));
                        users.Add(new DBUser(activityID, newID, driverActivityType));
                    }
                    reader.Close();
                    foreach (DBUser dbUser1 in users)
                    {
                        if (dbUser1.UserID == user.ID)
                        {
                            UpdateScheduledFor(cnn, transaction, dbUser1.ActivityID, dbUser1.UserID);
                        }
                    }
                    if (newID != Guid.Empty)
                    {
                        RemoveUser(user.ID);
                    }
                    transaction.Commit();
                }
            }
            catch (Exception oException)
            {
                if (AccountingPluginBase.OPCOTrace)
                {
                    AccountingPluginBase.ALFTrace.WriteLine(oException.Message);
                }
                try
                {
                    transaction.Rollback();
                }
                catch (Exception oException2)
                {
                    if (AccountingPluginBase.OPCOTrace)
                    {
                        AccountingPluginBase.ALFTrace.WriteLine(oException2.Message);
                    }
                }
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }
        }

        public void RemoveUser(Guid ID)
        {
            Hashtable commands = (Hashtable)QueryLoader.Commands.Clone();
            SqlCommand cmd = null;
            SqlTransaction transaction = null;

            string newID = pParent.Framework.CurrentUser.ID.ToString();

            try
            {
                using (SqlConnection cnn = new SqlConnection(m_connectionString))
                {
                    cnn.Open();
                    transaction = cnn.BeginTransaction();

                    Command tempCmd = (Command)commands["SelectActivitiesForUser"];
                    ParameterCollection parms = tempCmd.Parameters;
                    parms["CONTACTID"].Value = ID.ToString();

                    string strCommandText = tempCmd.Text;
                    ArrayList arrID = new ArrayList();

                    strCommandText = tempCmd.Text;
                    cmd = new SqlCommand(strCommandText, cnn, transaction);
                    QueryLoader.MapParameters(tempCmd, cmd);
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        arrID.Add(reader.GetGuid(reader.GetOrdinal("ACTIVITYID")));
                    }
                    reader.Close();
                    cmd.Dispose();

                    StringBuilder inString = new StringBuilder();
                    StringBuilder sql = new StringBuilder();

                    int i = 0;
                    foreach (Guid id in arrID)
                    {
                        inString.Append((i++ == 0 ? "'" : ",'") + id.ToString() + "'");
                    }

                    tempCmd = (Command)commands["SetOrganizerAccessor"];
                    parms = tempCmd.Parameters;
                    parms["NEWID1"].Value = newID;
                    parms["NEWID2"].Value = newID;
                    parms["NEWID3"].Value = newID;
                    parms["ODLID"].Value = ID.ToString();
                    parms["OLDID2"].Value = ID.ToString();
                    parms["NEWID4"].Value = newID;
                    parms["NEWID5"].Value = newID;
                    parms["ODLID3"].Value = ID.ToString();

                    sql.Append(tempCmd.Text);
                    sql.Replace("?", inString.ToString());
                    strCommandText = sql.ToString();
                    cmd = new SqlCommand(strCommandText, cnn, transaction);
                    QueryLoader.MapParameters(tempCmd, cmd);
                    cmd.ExecuteNonQuery();
                    transaction.Commit();
                    cmd.Dispose();
                }
            }
            catch (SqlException oException)
            {
                if (AccountingPluginBase.OPCOTrace)
                {
                    AccountingPluginBase.ALFTrace.WriteLine(oException.Message);
                }
                try
                {
                    transaction.Rollback();
                }
                catch (Exception oExp)
                {
                    if (AccountingPluginBase.OPCOTrace)
                    {
                        AccountingPluginBase.ALFTrace.WriteLine(oExp.Message);
                    }
                }
            }
        }

        public void ReminderSetting(ref string strSetting)
        {
            try
            {
                InsertReminder(strSetting);
            }
            catch (SqlException sqlException)
            {
                throw new Exception(sqlException.Message);
            }
        }

        public bool ReminderSettingExists(ref string strSetting)
        {
            if (!pParent.Framework.IsLoggedOn)
            {
                return false;
            }

            Hashtable	commands = (Hashtable)QueryLoader.Commands.Clone();
            SqlCommand	cmd = null;
            SqlTransaction transaction = null;

            bool bExists = false;
            Guid userID = pParent.Framework.CurrentUser.ID;
            string sUserID = userID.ToString();

            try
            {
                using (SqlConnection cnn = new SqlConnection(m_connectionString))
                {
                    cnn.Open();

                    Command tempCmd = (Command)commands["ReminderSettingExists"];
                    ParameterCollection parms = tempCmd.Parameters;
                    parms["CONNECTOR_ENTITYID"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    string strCommandText = tempCmd.Text;
                    strCommandText = strCommandText.Replace("#KEY", REMINDER);
                    strCommandText = strCommandText.Replace("#TYPE", "varchar(50)");

                    cmd = new SqlCommand(strCommandText, cnn, transaction);
                    QueryLoader.MapParameters(tempCmd, cmd);
                    object objSetting = cmd.ExecuteScalar();
                    if (objSetting != null)
                    {
                        strSetting = objSetting.ToString();
                        if (strSetting != string.Empty)
                        {
                            bExists = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }

            return bExists;
        }

        public void InsertReminder(string strSetting)
        {
            if (!pParent.Framework.IsLoggedOn)
            {
                return;
            }

            Hashtable	commands = (Hashtable)QueryLoader.Commands.Clone();
            SqlCommand	cmd = null;
            SqlTransaction transaction = null;

            Guid userID = pParent.Framework.CurrentUser.ID;
            string sUserID = userID.ToString();

            try
            {
                using (SqlConnection cnn = new SqlConnection(m_connectionString))
                {
                    cnn.Open();

                    Command tempCmd = (Command)commands["InsertReminder"];
                    ParameterCollection parms = tempCmd.Parameters;
                    parms["CONNECTOR_ENTITYID"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    parms["CONNECTOR_ENTITYID_I"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID_I"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    parms["CONNECTOR_ENTITYID_I2"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID_I2"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    parms["CONNECTOR_ENTITYID_U"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID_U"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    parms["CONNECTOR_ENTITYID_U1"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID_U1"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    parms["CONNECTOR_ENTITYID_U2"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID_U2"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    parms["CONNECTOR_ENTITYID_U3"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID_U3"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    string strCommandText = tempCmd.Text;
                    strCommandText = strCommandText.Replace("#KEY", REMINDER);
                    strCommandText = strCommandText.Replace("#TYPE", "varchar(50)");
                    strCommandText = strCommandText.Replace("#TAG", REMINDER);
                    strCommandText = strCommandText.Replace("#VALUE", strSetting);

                    cmd = new SqlCommand(strCommandText, cnn, transaction);
                    QueryLoader.MapParameters(tempCmd, cmd);
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }
        }

        public void SelectReminderTime(ref string strTranTime)
        {
            if (!pParent.Framework.IsLoggedOn)
            {
                return;
            }

            Hashtable	commands = (Hashtable)QueryLoader.Commands.Clone();
            SqlCommand	cmd = null;
            SqlTransaction transaction = null;

            Guid userID = pParent.Framework.CurrentUser.ID;
            string sUserID = userID.ToString();
            try
            {
                using (SqlConnection cnn = new SqlConnection(m_connectionString))
                {
                    cnn.Open();

                    Command tempCmd = (Command)commands["SelectReminderTime"];
                    ParameterCollection parms = tempCmd.Parameters;
                    parms["CONNECTOR_ENTITYID"].Value = pParent.CurrentDriver.ToString();
                    parms["ACCESSORID"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    string strCommandText = tempCmd.Text;
                    strCommandText = strCommandText.Replace("#KEY", REMINDERTIME);
                    strCommandText = strCommandText.Replace("#TYPE", "varchar(50)");

                    cmd = new SqlCommand(strCommandText, cnn, transaction);
                    QueryLoader.MapParameters(tempCmd, cmd);
                    strTranTime = cmd.ExecuteScalar().ToString();
                }
            }
            catch (SqlException sqlException)
            {
                throw new Exception(sqlException.Message);
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }

        }

        public void ReminderTime(ref string strTranTime)
        {
            if (!pParent.Framework.IsLoggedOn)
            {
                return;
            }

            Hashtable	commands = (Hashtable)QueryLoader.Commands.Clone();
            SqlCommand	cmd = null;
            SqlTransaction transaction = null;

            Guid userID = pParent.Framework.CurrentUser.ID;
            string sUserID = userID.ToString();
            try
            {
                using (SqlConnection cnn = new SqlConnection(m_connectionString))
                {
                    cnn.Open();

                    Command tempCmd = (Command)commands["InsertReminder"];
                    ParameterCollection parms = tempCmd.Parameters;
                    parms["CONNECTOR_ENTITYID"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    parms["CONNECTOR_ENTITYID_I"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID_I"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    parms["CONNECTOR_ENTITYID_I2"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID_I2"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    parms["CONNECTOR_ENTITYID_U"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID_U"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    parms["CONNECTOR_ENTITYID_U1"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID_U1"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    parms["CONNECTOR_ENTITYID_U2"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID_U2"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    parms["CONNECTOR_ENTITYID_U3"].Value = pParent.CurrentDriver.ToString();
                    parms["USERID_U3"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    string strCommandText = tempCmd.Text;
                    strCommandText = strCommandText.Replace("#KEY", REMINDERTIME);
                    strCommandText = strCommandText.Replace("#TYPE", "varchar(50)");
                    strCommandText = strCommandText.Replace("#TAG", REMINDERTIME);
                    strCommandText = strCommandText.Replace("#VALUE", strTranTime);

                    cmd = new SqlCommand(strCommandText, cnn, transaction);
                    QueryLoader.MapParameters(tempCmd, cmd);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqlException sqlException)
            {
                throw new Exception(sqlException.Message);
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }
        }

        public void CheckForReminder()
        {
            if (reminderTimer != null)
            {
                return;
            }

            TimerCallback refreshTimerHandler = new TimerCallback(ReminderDialog);
            // check for a due reminder every minute
            reminderTimer = new Timer(refreshTimerHandler, null, 1000, 60000);
        }

        public void RemoveReminder()
        {
            if (!pParent.Framework.IsLoggedOn)
            {
                return;
            }

            Hashtable	commands = (Hashtable)QueryLoader.Commands.Clone();
            SqlCommand	cmd = null;
            SqlTransaction transaction = null;

            Guid userID = pParent.Framework.CurrentUser.ID;
            string sUserID = userID.ToString();
            try
            {
                using (SqlConnection cnn = new SqlConnection(m_connectionString))
                {
                    cnn.Open();

                    Command tempCmd = (Command)commands["RemoveConfig"];
                    ParameterCollection parms = tempCmd.Parameters;
                    parms["CONNECTOR_ENTITYID"].Value = pParent.CurrentDriver.ToString();
                    parms["ACCESSORID"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    string strCommandText = tempCmd.Text;
                    strCommandText = strCommandText.Replace("#KEY", REMINDER);

                    cmd = new SqlCommand(strCommandText, cnn, transaction);
                    QueryLoader.MapParameters(tempCmd, cmd);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqlException sqlException)
            {
                throw new Exception(sqlException.Message);
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }
        }

        public void RemoveReminderTime()
        {
            if (!pParent.Framework.IsLoggedOn)
            {
                return;
            }

            Hashtable	commands = (Hashtable)QueryLoader.Commands.Clone();
            SqlCommand	cmd = null;
            SqlTransaction transaction = null;

            Guid userID = pParent.Framework.CurrentUser.ID;
            string sUserID = userID.ToString();
            try
            {
                using (SqlConnection cnn = new SqlConnection(m_connectionString))
                {
                    cnn.Open();

                    Command tempCmd = (Command)commands["RemoveConfig"];
                    ParameterCollection parms = tempCmd.Parameters;
                    parms["CONNECTOR_ENTITYID"].Value = pParent.CurrentDriver.ToString();
                    parms["ACCESSORID"].Value = pParent.Framework.CurrentUser.ID.ToString();
                    string strCommandText = tempCmd.Text;
                    strCommandText = strCommandText.Replace("#KEY", REMINDERTIME);

                    cmd = new SqlCommand(strCommandText, cnn, transaction);
                    QueryLoader.MapParameters(tempCmd, cmd);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqlException sqlException)
            {
                throw new Exception(sqlException.Message);
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }
        }
        #endregion

        #region Private Methods
        // Reminder methods
        private void ReminderDialog(object stateInfo)
        {
            // the timer's thread: the reminder, the scheduling it starts and its summary run on the host window's thread
            pParent.ActApp.BeginInvoke(new System.Windows.Forms.MethodInvoker(ReminderDialog));
        }

        public void ReminderDialog()
        {
            string strTranTime = null;
            string strSetting = null;

            if (reminderDisplaying || ERPAdaptor.ERPAdaptor.Instance().IsImportRunning)
            {
                return;
            }

            if (ReminderSettingExists(ref strSetting))
            {
                SelectReminderTime(ref strTranTime);
                if (strTranTime != null && strTranTime != string.Empty)
                {
                    DateTime tranDateTime = DateTime.Parse(strTranTime);
                    DateTime returnDateTime;
                    int setting = Convert.ToInt32(strSetting);
                    setting = setting + 1;

                    switch (setting)
                    {
                        case (int)ActivitySetReminder.enumReminders.None:
                            returnDateTime = tranDateTime.AddYears(10);
                            break;
                        case (int)ActivitySetReminder.enumReminders.FourHours:
                            returnDateTime = tranDateTime.AddHours(4.0);
                            break;
                        case (int)ActivitySetReminder.enumReminders.EightHours:
                            returnDateTime = tranDateTime.AddHours(8.0);
                            break;
                        case (int)ActivitySetReminder.enumReminders.OneDay:
                            returnDateTime = tranDateTime.AddDays(1.0);
                            break;
                        case (int)ActivitySetReminder.enumReminders.TwoDays:
                            returnDateTime = tranDateTime.AddDays(2.0);
                            break;
                        case (int)ActivitySetReminder.enumReminders.FiveDays:
                            returnDateTime = tranDateTime.AddDays(5.0);
                            break;
                        default:
                            returnDateTime = tranDateTime.AddYears(10);
                            break;
                    }

                    DateTime currentDateTime = System.DateTime.UtcNow;
                    if (currentDateTime > returnDateTime)
                    {
                        reminderDisplaying = true;
                        ActivityReminderPopup reminderForm = new ActivityReminderPopup(pParent);
                        reminderForm.ShowDialog();
                        reminderForm.Dispose();
                        reminderDisplaying = false;
                        reminderTimer.Dispose();
                        reminderTimer = null;
                    }
                }
            }
        }
        #endregion
    }
}
