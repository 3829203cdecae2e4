namespace QBActivityPlugin 
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Data.SqlClient;
	using System.Windows.Forms;
	using AccountingActivityPlugin;
	using Act.Framework.Users;
	/// <summary>
	/// The class that represents a single Activity
	/// </summary>
	public class Activity 
	{
		#region Const Variables
		private const int DEFAULT_ALARM_TIME = 5;
		#endregion
		#region Private variables
		private string m_id;
		private string m_activityName;
		private string m_queryValue;
		private string m_defaultQueryValue;
		private string m_displayQueryString;
		private int m_activityType = 2;
		private int m_priority = 2;
		private bool m_alarm = true;
		private int m_alarmLeadTime  = DEFAULT_ALARM_TIME - 1;
		private int m_lagDays = DEFAULT_ALARM_TIME;
		private string m_connectionString;
		private Guid m_LoggedInUser;
		private string m_regarding;
		private ArrayList m_scheduledFor;
		private User m_schedForUser;
		private bool m_selected;
		private int m_BannerColor = System.Drawing.Color.Black.ToArgb();
		#endregion
		#region Public Methods
		/// <summary>
		/// Constructor for a single Activity to use to display/add/modify.
		/// </summary>
		/// <param name="driverId">Guid of the driver/connector that the activity is scheduled for.</param>
		/// <param name="id">the Driver ActivityId</param>
		/// <param name="activityName">The activities "friendly" name</param>
		/// <param name="queryVal">Default value to be used in Driver Query.</param>
		/// <param name="user">User Object of the logged in user.</param>
		/// <param name="users">UserManager object the user.</param>
		/// <param name="displayQuery"></param>
		/// <remarks>This will look to see if this specific activity has already been saved, and read
		/// the data out of the db to be set as the current data.
		/// 
		/// ID's are driver specific, since they are really ID's in a specific driver's execution API (data methods)
		/// 
		/// </remarks>
		public Activity(Guid driverId, string id, string activityName, string queryVal
			, string displayQuery, User user, UserManager users) 
		{
			if (AccountingPluginBase.OPCOTrace)
			{
				object[] traceParms = {driverId, id, activityName, queryVal, displayQuery};
				AccountingPluginBase.ALFTrace.WriteLine(traceParms);
			}
			m_connectionString = QBActivityPlugin.ConnectionString;
			Hashtable tempCommands = (Hashtable)QBActivityPlugin.QueryLoader.Commands.Clone();
			m_LoggedInUser = user.ID;
			SqlCommand cmd = null;
			try 
			{
				using(SqlConnection connection = new SqlConnection (m_connectionString))
				{
					connection.Open();
					{
						#region get all the data for this activity
						Command theCommand = (Command)tempCommands["SelectAllDataForActivityType"];
						ParameterCollection parms = theCommand.Parameters;
						parms["CONNECTOR_ENTITYID"].Value = driverId.ToString();
						parms["DRIVERACTIVITYTYPE"].Value = Convert.ToInt32(id);
						string cmdText = theCommand.Text;
					
						cmd = new SqlCommand(cmdText, connection);
						QBActivityPlugin.QueryLoader.MapParameters(theCommand, cmd);
						SqlDataReader dr = cmd.ExecuteReader();
						if (dr.Read())
						{
							m_id = id;
							m_activityName = activityName;
							m_defaultQueryValue = queryVal;
							m_displayQueryString = displayQuery;
							int ABLActivityIdOrdinal = dr.GetOrdinal("ABL_ACTIVITYID");
							int queryValueOrdinal = dr.GetOrdinal("QueryValue");
							int regardingOrdinal = dr.GetOrdinal("Regarding");
							int activityTypeOrdinal = dr.GetOrdinal("ActivityTypeID");
							int isSelectedOrdinal = dr.GetOrdinal("IsSelected");
							int activityPriorityOrdinal = dr.GetOrdinal("ActivityPriorityID");
							int isAlarmedOrdinal = dr.GetOrdinal("IsAlarmed");
							int alarmLeadMinutesOrdinal = dr.GetOrdinal("AlarmLeadMinutes");
							int lagDaysOrdinal = dr.GetOrdinal("LagDays");
							int bannerColorOrdinal = dr.GetOrdinal("BannerColor");
							int organizeUserIdOrdinal = dr.GetOrdinal("Organizeuserid");

							Guid ablActivityId = dr.GetGuid(ABLActivityIdOrdinal);
							m_queryValue = dr.GetString(queryValueOrdinal);
							m_regarding = dr.IsDBNull(regardingOrdinal) ? string.Empty : dr.GetString(regardingOrdinal);
							m_activityType = dr.GetInt16(activityTypeOrdinal);
							m_selected = dr.GetBoolean(isSelectedOrdinal);
							m_priority = dr.GetByte(activityPriorityOrdinal);
							m_alarm = dr.GetBoolean(isAlarmedOrdinal);
							m_alarmLeadTime = dr.GetInt32(alarmLeadMinutesOrdinal);
							m_lagDays =  Math.Abs(dr.GetInt32(lagDaysOrdinal));
							m_BannerColor = dr.GetInt32(bannerColorOrdinal);								
							Guid scheduledById =  dr.GetGuid(organizeUserIdOrdinal);
							dr.Close();
							cmd.Dispose();
							m_scheduledFor = new ArrayList();

							theCommand = (Command) tempCommands["SelectActivityUsers"];
							parms = theCommand.Parameters;
							parms["ABL_ACTIVITYID"].Value = ablActivityId.ToString();

							cmdText = theCommand.Text;
							cmd = new SqlCommand(cmdText, connection);
							QBActivityPlugin.QueryLoader.MapParameters(theCommand, cmd);									  
							dr = cmd.ExecuteReader();
							while(dr.Read())
							{
								Guid userValue = dr.GetGuid(0);
								if (userValue != Guid.Empty) 
								{
									//We really don't care about the order of these.
									//It's either this list in this order, 
									//or the default order.
									m_scheduledFor.Add(users.GetUser(userValue));
									m_schedForUser =  users.GetUser(userValue);
								}
							}
							dr.Close();
						}
						else
						{
							dr.Close();
							SetDefaults(id, activityName, queryVal, displayQuery, users.GetUser(user.ID));
						}
						#endregion
					}
				}
			}
			catch (SqlException sqlEx) 
			{
				MessageBox.Show(sqlEx.Message);
				SetDefaults(id, activityName, queryVal, displayQuery, user);
				if (AccountingPluginBase.OPCOTrace) 
				{
					string errorMessage = String.Format("Error in LinkManager.GetLink {0}",
						sqlEx.Message);
					AccountingPluginBase.ALFTrace.WriteLine(errorMessage); 
				}
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ex.Message);
				SetDefaults(id, activityName, queryVal, displayQuery, user);
				if (AccountingPluginBase.OPCOTrace) 
				{
					string errorMessage = String.Format("Error in LinkManager.GetLink {0}",
						ex.Message);
					AccountingPluginBase.ALFTrace.WriteLine(errorMessage); 
				}
			} 
		}		
		
		private void SetDefaults(string id, string activityName, string queryVal, string displayQuery, User user)
		{
			m_id = id;
			m_activityName = activityName;
			m_queryValue = queryVal;
			m_defaultQueryValue = queryVal;
			m_displayQueryString = displayQuery;
			m_regarding = "";
			m_alarmLeadTime = DEFAULT_ALARM_TIME - 1;
			m_lagDays = DEFAULT_ALARM_TIME;
			m_alarm = false;
			m_scheduledFor = new ArrayList();
			m_schedForUser = user;
		}

		/// <summary>
		/// Saves the current instance of the link
		/// </summary>
		/// <param name="driverId">The entityId of the driver (Connector) involved</param>
		public void Save(Guid driverId)
		{
			m_connectionString = QBActivityPlugin.ConnectionString;
			Hashtable tempCommands = (Hashtable)QBActivityPlugin.QueryLoader.Commands.Clone();
			//Have to bring the cmd and transaction outside of the using, 
			//because it seems to mess up scope.
			SqlCommand cmd = null;
			SqlTransaction transaction = null;
			Command theCommand;
			ParameterCollection parms;
			string cmdText;
			try 
			{
				using(SqlConnection connection = new SqlConnection (m_connectionString))
				{
					connection.Open();
					transaction = connection.BeginTransaction();
					#region select out the activity id
					theCommand = (Command)tempCommands["SelectActivityID"];
					parms = theCommand.Parameters;
					parms["CONNECTOR_ENTITYID"].Value = driverId.ToString();
					parms["DRIVERACTIVITYTYPE"].Value = Convert.ToInt32(m_id);
					cmdText = theCommand.Text;

					cmd = new SqlCommand(cmdText, connection, transaction);
					QBActivityPlugin.QueryLoader.MapParameters(theCommand, cmd);
                    SqlDataReader dr = cmd.ExecuteReader();
					#endregion
					if (dr.Read())
					{
						Guid ablActivityId = dr.GetGuid(0);
						dr.Close();
						cmd.Dispose();
						if (ablActivityId != Guid.Empty)
						{
							#region We have one, so update
							theCommand = (Command)tempCommands["UpdateActivity"];
							parms = theCommand.Parameters;
							parms["SELECTED"].Value = m_selected;
							parms["QUERYVALUE"].Value = m_queryValue;
							parms["ACTIVITYTYPEID"].Value = m_activityType;
							parms["REGARDING"].Value = m_regarding;
							parms["PRIORITY"].Value = m_priority;
							parms["ALARM"].Value = m_alarm;
							parms["ALARMLEADMINUTES"].Value = m_alarmLeadTime;
							parms["LAGDAYS"].Value = m_lagDays;
							parms["BANNERCOLOR"].Value = m_BannerColor;
							parms["ABL_ACTIVITYID"].Value = ablActivityId.ToString();
							parms["CONNECTOR_ENTITYID"].Value = driverId.ToString();
							cmdText = theCommand.Text;
							cmd = new SqlCommand(cmdText, connection, transaction);
							QBActivityPlugin.QueryLoader.MapParameters(theCommand, cmd);
							cmd.ExecuteNonQuery();
							cmd.Dispose();
							#endregion

							#region Update the Scheduled For activities
							theCommand = (Command)tempCommands["DeleteScheduledForUser"];
							parms = theCommand.Parameters;
							parms["ID"].Value = ablActivityId.ToString();
							cmdText = theCommand.Text;
							cmd = new SqlCommand(cmdText, connection, transaction);
							QBActivityPlugin.QueryLoader.MapParameters(theCommand, cmd);
							cmd.ExecuteNonQuery();

							theCommand = (Command)tempCommands["InsertScheduledForUser"];
							parms = theCommand.Parameters;
							parms["ACTIVITYID"].Value = ablActivityId.ToString();
							parms["SCHEDULEDFORID"].Value = m_schedForUser.ID.ToString();
							cmdText = theCommand.Text;
							cmd = new SqlCommand(cmdText, connection, transaction);
							QBActivityPlugin.QueryLoader.MapParameters(theCommand, cmd);
							cmd.ExecuteNonQuery();
							#endregion
						}
						transaction.Commit();
					}
					else
					{
						dr.Close();
						Guid newId = Guid.NewGuid();
						#region no activitiy id, so add the record into the db.
						theCommand = (Command)tempCommands["InsertActivity"];
						parms = theCommand.Parameters;
						parms["ABL_ACTIVITYID"].Value = newId.ToString();
						parms["CONNECTOR_ENTITYID"].Value = driverId.ToString();
						parms["ISSELECTED"].Value = m_selected;
						parms["QUERYVALUE"].Value = m_queryValue;
						parms["DRIVERACTIVITY"].Value = Convert.ToInt32(m_id);
						parms["ACTIVITYTYPEID"].Value = m_activityType;
						parms["REGARDING"].Value = m_regarding;
						parms["ACTIVITYPRIORITYID"].Value = m_priority;
						parms["ISALARMED"].Value = m_alarm;
						parms["ALARMLEADMINUTES"].Value = m_alarmLeadTime;
						parms["LAGDAYS"].Value = m_lagDays > 120 ? 120 : m_lagDays;
						parms["BANNERCOLOR"].Value = m_BannerColor;
						parms["ORGANIZEUSERID"].Value = m_LoggedInUser.ToString();
						
						cmdText = theCommand.Text;
						cmd = new SqlCommand(cmdText, connection, transaction);
						QBActivityPlugin.QueryLoader.MapParameters(theCommand, cmd);
						cmd.ExecuteNonQuery();

						theCommand = (Command)tempCommands["InsertScheduledForUser"];
						parms = theCommand.Parameters;
						parms["ACTIVITYID"].Value = newId.ToString();
						parms["SCHEDULEDFORID"].Value = m_schedForUser.ID.ToString();
						cmdText = theCommand.Text;
						cmd = new SqlCommand(cmdText, connection, transaction);
						QBActivityPlugin.QueryLoader.MapParameters(theCommand, cmd);
						cmd.ExecuteNonQuery();
						transaction.Commit();
						cmd.Dispose();
						#endregion
					}
				}
			}
			catch (SqlException sqlEx) 
			{
				MessageBox.Show(sqlEx.Message);
				if (transaction != null && transaction.Connection != null)
				{
					transaction.Rollback();
				}
				if (AccountingPluginBase.OPCOTrace) 
				{
					string errorMessage = String.Format("Error in LinkManager.GetLink {0}",
						sqlEx.Message);
					AccountingPluginBase.ALFTrace.WriteLine(errorMessage); 
				}
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ex.Message);
				if (transaction != null && transaction.Connection != null)
				{
					transaction.Rollback();
				}
				if (AccountingPluginBase.OPCOTrace) 
				{
					string errorMessage = String.Format("Error in LinkManager.GetLink {0}",
						ex.Message);
					AccountingPluginBase.ALFTrace.WriteLine(errorMessage); 
				}
			} 
		}
		#endregion
		#region Public Properties
		/// <summary>
		/// Readonly property that contains the DriverActivityType
		/// </summary>
		public string Id
		{
			get {return m_id;}
		}

		/// <summary>
		/// Readonly property that contains the friendly name of the activity to 
		/// be displayed in the UI for this driver
		/// </summary>
		public string ActivityName
		{
			get {return m_activityName;}
		}

		/// <summary>
		/// Readwrite property that contains the value of the text to be 
		/// used in the sql query when getting to driver data
		/// </summary>
		public string QueryValue
		{
			get {return m_queryValue;}
			set {m_queryValue = value;}
		}

		/// <summary>
		/// Readonly property that contains the value of the text to be 
		/// used in the property Grid for the descriptions
		/// </summary>
		public string QueryDisplay
		{
			get {return m_displayQueryString;}
		}

		/// <summary>
		/// Gets the activity type that has been configured.
		/// </summary>
		public int ActivityType 
		{
			get {return m_activityType;}
			set {m_activityType = value;}
		}
	
		/// <summary>
		/// Gets the priority of the Activity
		/// </summary>
		public int Priority 
		{
			get {return m_priority;}
			set {m_priority = value;}
		}

		/// <summary>
		/// Gets/Sets if we trigger an alarm
		/// </summary>
		public bool Alarm 
		{
			get {return m_alarm;}
			set {m_alarm = value;}
		}

		/// <summary>
		/// Gets the time to activate an alarm
		/// </summary>
		public int AlarmLeadTime 
		{
			get {return m_alarmLeadTime;}
			set {m_alarmLeadTime = value;}
		}

		/// <summary>
		/// Gets the number of days to look back for tranasctions.
		/// </summary>
		public int ActivityLagDays 
		{
			get {return m_lagDays;}
			set {m_lagDays = value;}
		}

		/// <summary>
		/// Gets/Sets the Regarding value
		/// </summary>
		public string Regarding 
		{
			get {return m_regarding;}
			set {m_regarding = value;}
		}

		/// <summary>
		/// Gets the ScheduledFor List (DMTF)
		/// </summary>
		public ArrayList ScheduledFor 
		{
			get {return m_scheduledFor;}
		}

		/// <summary>
		/// Gets/Sets the user for the Scheduled For
		/// </summary>
		public User ScheduledForUser 
		{
			get {return m_schedForUser;}
			set {m_schedForUser = value;}
		}

		/// <summary>
		/// Gets the friendly name of the user (for DataGridView use)
		/// </summary>
		public string ScheduledForName
		{
			get {return m_schedForUser.DisplayName;}
		}

		/// <summary>
		/// Gets/Sets the Banner Color of the Activity.
		/// </summary>
		public System.Drawing.Color BannerColor 
		{
			get {return System.Drawing.Color.FromArgb(m_BannerColor);}
			set {m_BannerColor = value.ToArgb();}
		}

		/// <summary>
		/// Gets/Sets if we are going to save this activity
		/// </summary>
		public bool Selected
		{
			get{return m_selected;}
			set{m_selected = value;}
		}
		#endregion
		#region Object Override Methods
		/// <summary>
		/// Override of the ToString for a list box
		/// </summary>
		/// <returns>the activityName</returns>
		public override string ToString() 
		{
			return m_activityName;
		}
		#endregion
	}
}
