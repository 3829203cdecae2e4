/*
 * Drives the plugin inside a live host window. The static constructor starts the host on its own
 * STA thread and loads three plugins into it. It then logs a user on to a fresh database in a
 * temporary folder, serves that database over a local TDS listener for direct SQL checks, connects
 * the accounting connector to a copy of the sample company file by reflection into the messaging
 * assembly, and hands the plugin the connection string and connector id. Tests run actions on the
 * UI thread through Ui, answer dialogs through OnWindow and read rows through Rows. Parallel runs
 * are off assembly-wide because every test shares this host, database and plugin.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Act.Framework;
using Act.Framework.Users;
using Act.UI;
using ERPAdaptor;
using Microsoft.Win32;
using QuickbooksConnector;
using SqlServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QBActivityPlugin.Tests
{
    /// <summary>
    /// The host with 002, 007 and 006 loaded and Pat logged on to a new database that the SQL Server stand-in serves;
    /// 007 connected to a copy of the sample company file; 006 told of the QuickBooks connector as 002 tells it.
    /// </summary>
    public class ActivityJobTests
    {
        /// <summary>
        /// Namespace prefix for the messaging types, which are looked up by name through reflection
        /// on the messaging assembly.
        /// </summary>
        private const string Ns = "Act.Framework.BusinessLink.Messaging.";
        /// <summary>
        /// A fresh connector id each run; Type and Save key the activity settings by it.
        /// </summary>
        private static readonly Guid Connector = Guid.NewGuid();
        private static readonly string ConnectionString;
        private static readonly ActApplication App;
        private static readonly QBActivityPlugin Plugin;

        static ActivityJobTests()
        {
            // TrimEnd drops a trailing slash from the base directory before it becomes the install
            // path and the source of the sample file.
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            string data = Path.Combine(Path.GetTempPath(), "qba-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            // The data folder is removed only at process exit because the shared host keeps using
            // it for the whole run; an IOException there is ignored.
            AppDomain.CurrentDomain.ProcessExit += delegate { try { Directory.Delete(data, true); } catch (IOException) { } };
            File.Copy(Path.Combine(bin, "SampleCompany.xml"), Path.Combine(data, "Company.xml"));
            ManualResetEvent shown = new ManualResetEvent(false);
            ActApplication app = null;
            QBActivityPlugin activities = new QBActivityPlugin(); // the UI thread may not touch this class's statics while they are being set
            // The host is built and run on this thread so that its message loop owns the host
            // window; the constructor waits for the Shown event and fails after 60 seconds.
            Thread ui = new Thread(() =>
            {
                using (RegistryKey install = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ACT\Install"))
                    install.SetValue("InstallPath", bin);
                app = new ActApplication(new ActFramework());
                foreach (IPlugin plugin in new IPlugin[] { new ERPAdaptor.ERPAdaptor(), new QuickbooksPlugin(), activities })
                    plugin.OnLoad(app);
                app.Shown += delegate { shown.Set(); };
                Application.Run(app);
            });
            // STA is required by Windows Forms, and IsBackground lets the process exit while the
            // message loop still runs.
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.WaitOne(60000));
            // The statics are assigned only after shown is signalled, by which point the thread
            // has set the local app.
            App = app;
            Plugin = activities;
            // LogOn goes through Ui so that it runs on the host's thread and any exception
            // surfaces here.
            Ui(() => app.LogOn(Path.Combine(data, "Test.db"), "Pat"));
            TdsListener sqlServer = new TdsListener(Path.Combine(data, "Test.db"));
            // Port 0 lets the listener pick a free port, which is read back from Port for the
            // connection string.
            sqlServer.Start(0);
            ConnectionString = "Data Source=127.0.0.1," + sqlServer.Port + ";User ID=Test;Password=Test;Encrypt=False";

            // 007 opens the company file (SEND_CONNECT_TO_BACKOFFICE through the messaging stand-in, as 002 sends it).
            Assembly messaging = Messages.instance.sinkHelper;
            // SinkEvent is created through its constructor taking one string, public or not, as
            // the binding flags allow.
            object frontOffice = Activator.CreateInstance(messaging.GetType(Ns + "SinkEvent"),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { "" }, null);
            // The CONNECTION resource template is filled with the connector id and the company
            // file path, with PARM4 set to false, before it is posted.
            XmlDocument doc = (XmlDocument)messaging.GetType(Ns + "Resources").GetMethod("GetResourcedDoc")
                .Invoke(null, new object[] { (int)Enum.Parse(messaging.GetType(Ns + "ResourceFiles"), "CONNECTION") });
            doc.SelectSingleNode("Connection/CONNECTORID").InnerText = QuickbooksPlugin.PLUGIN_ID.ToString();
            doc.SelectSingleNode("Connection/ConnectionInformation/CONNECTION_STRING").InnerText = Path.Combine(data, "Company.xml");
            doc.SelectSingleNode("//CONNECTION_STRING_PARMS").Attributes["PARM4"].Value = "false";
            object message = Activator.CreateInstance(messaging.GetType(Ns + "SinkMessage"), new object[] { frontOffice, null,
                (int)Enum.Parse(messaging.GetType(Ns + "BusinessMessageEnum"), "SEND_CONNECT_TO_BACKOFFICE"), doc, QuickbooksPlugin.PLUGIN_ID.ToString() });
            // The message is updated in place, so its MessageID is read afterwards to confirm the
            // back office came online.
            frontOffice.GetType().GetMethod("OnPostMessageToBackOffice").Invoke(frontOffice, new[] { message });
            Assert.Equal("BACKOFFICE_ONLINE", message.GetType().GetProperty("MessageID").GetValue(message, null));

            // Locals are captured instead of the static fields, so the lambda on the UI thread
            // reads no static of this class before the constructor ends.
            string connectionString = ConnectionString;
            Guid connector = Connector;
            Ui(() =>
            {
                Act.UI.Core.CommandBarButton menu = null;
                // The event args give the plugin its connection string and connector id; the menu
                // button is passed by ref as null.
                activities.OnEvent(null, new AccountingPluginEventArgs("QuickBooks", "Intuit", ref menu, connectionString, connector, null));
            });
        }

        /// <summary>
        /// Runs the action on the host's UI thread and waits for it; an exception thrown there is
        /// caught, carried back and rethrown wrapped, and a wait longer than 60 seconds fails the
        /// test.
        /// </summary>
        private static void Ui(Action action)
        {
            Exception error = null;
            IAsyncResult done = App.BeginInvoke((MethodInvoker)delegate
            {
                try { action(); }
                catch (Exception e) { error = e; }
            });
            Assert.True(done.AsyncWaitHandle.WaitOne(60000), "The UI thread is held, e.g. by a modal window.");
            if (error != null)
                throw new InvalidOperationException("Failed on the UI thread", error);
        }

        /// <summary>Waits for a window of the type to open (on any thread) and runs the action on its thread.</summary>
        private static void OnWindow<T>(Action<T> action) where T : Form
        {
            // Polls up to 600 times at 100 ms, about a minute, for a visible form of type T other
            // than the host window.
            T form = null;
            for (int i = 0; i < 600 && form == null; i++, Thread.Sleep(100))
                form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f != App);
            Assert.NotNull(form);
            Thread.Sleep(1000); // until it is shown: a button clicks only then
            // Invoke runs the action on the form's own thread, which need not be the thread that
            // opened it.
            form.Invoke((MethodInvoker)(() => action(form)));
        }

        /// <summary>Closes the summary box that scheduling shows on the host's UI thread.</summary>
        private static void CloseSummary()
        {
            // Waits up to ten seconds for any visible form other than the host to appear.
            for (int i = 0; i < 100 && !Application.OpenForms.OfType<Form>().Any(f => f != App && f.Visible); i++)
                Thread.Sleep(100);
            // A box closed before its window is up stays: close again until none is left.
            for (int i = 0; i < 50 && Application.OpenForms.OfType<Form>().Any(f => f != App); i++, Thread.Sleep(100))
                Ui(() => Application.OpenForms.OfType<Form>().Where(f => f != App).ToList().ForEach(f => f.Close()));
        }

        /// <summary>
        /// Parameters come as name, value pairs: index 0 is a name and index 1 its value, and so
        /// on. Each row is its columns converted to strings and joined with |, so two columns a and
        /// b give a|b. A statement with no result set returns an empty list, which lets inserts run
        /// through it too.
        /// </summary>
        private static List<string> Rows(string sql, params object[] parameters)
        {
            List<string> rows = new List<string>();
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < parameters.Length; i += 2)
                    command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(c => Convert.ToString(reader[c]))));
            }
            return rows;
        }

        /// <summary>
        /// Finds the listed type with exactly this id and builds a new Activity from its name and
        /// query; the tests read saved settings back through it.
        /// </summary>
        private static Activity Type(string id)
        {
            Activity type = Plugin.Activities.Cast<Activity>().Single(a => a.Id == id);
            return new Activity(Connector, id, type.ActivityName, type.QueryValue, type.QueryDisplay, App.ActFramework.CurrentUser, App.ActFramework.Users);
        }

        /// <summary>
        /// SecurityManager is a non-public property, so it is read by reflection.
        /// </summary>
        private static QBActivitySecurity Security
        {
            get { return (QBActivitySecurity)typeof(QBActivityPlugin).GetProperty("SecurityManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Plugin, null); }
        }

        [Fact]
        public void ManageSchedulingListsTheConnectorsTypesAndKeepsAnEditedOne()
        {
            // The connector offers four types, with ids 1 to 4 in that order.
            Assert.Equal(new[] { "1", "2", "3", "4" }, Plugin.Activities.Cast<Activity>().Select(a => a.Id));
            User sam = App.ActFramework.Users.GetUser("Sam");
            Activity type = Type("2");
            type.Selected = true;
            type.Priority = 3;
            type.Alarm = true;
            type.ActivityLagDays = 9;
            type.ScheduledForUser = sam;
            // Save and InsertReminder are checked by building the type again and reading the
            // reminder setting back.
            type.Save(Connector);
            Security.InsertReminder("2");

            Activity again = Type("2");
            Assert.Equal(new object[] { true, 3, true, 9, sam.ID },
                new object[] { again.Selected, again.Priority, again.Alarm, again.ActivityLagDays, again.ScheduledForUser.ID });
            string reminder = null;
            Assert.True(Security.ReminderSettingExists(ref reminder));
            Assert.Equal("2", reminder);
            // The reminder setting is removed so that later tests start without one.
            Security.RemoveReminder();

            // OK in the type's options, with no one picked in Schedule For, keeps the user it is scheduled for.
            App.BeginInvoke((MethodInvoker)(() => { Activity edited = Type("2"); new ActivitySchedulingOptions(Plugin, ref edited).ShowDialog(); }));
            // ShowDialog blocks the host's thread, so it is started with BeginInvoke, and the
            // dialog is answered from this thread through OnWindow.
            OnWindow<ActivitySchedulingOptions>(options => options.AcceptButton.PerformClick());
            Assert.Equal(sam.ID, Type("2").ScheduledForUser.ID);
        }

        [Fact]
        public void SchedulingCreatesActivitiesForNewTransactionsOnce()
        {
            // The contact is linked to a customer record; the expected rows put one invoice's
            // activity on that contact's id and the other's on the current user's id.
            Guid dana = App.ActFramework.Contacts.GetContacts(null).Cast<Act.Framework.Contacts.Contact>().Single(c => c.FullName == "Dana Whitfield").ID;
            App.ActFramework.BusinessLinkManager.CreateLink(Connector, dana.ToString(), "80000003-1767225600", "CONTACT", "Customers");
            Activity invoices = Type("3");
            invoices.Selected = true;
            invoices.Save(Connector);
            ActivityMenuHandler menu = new ActivityMenuHandler(Plugin, App);
            string sql = "SELECT EXTERNALID, CONTACTID FROM TBL_ACTIVITY WHERE EXTERNALID IN ('80000014-1767225600', '80000015-1767225600') ORDER BY EXTERNALID";

            // The second run must leave the same rows, so a transaction already scheduled is not
            // scheduled again; CloseSummary after each run dismisses the summary box.
            menu.handleActivities("");
            CloseSummary();
            List<string> created = Rows(sql);
            Assert.Equal(new[] { "80000014-1767225600|" + App.ActFramework.CurrentUser.ID, "80000015-1767225600|" + dana }, created);
            Assert.Equal(2, Rows("SELECT ABL_ACTIVITYID FROM TBL_ABL_ACTIVITY_LINK WHERE EXTERNALID IN ('80000014-1767225600', '80000015-1767225600')").Count);
            menu.handleActivities("");
            CloseSummary();
            Assert.Equal(created, Rows(sql));
        }

        [Fact]
        public void TheReminderComesWhenItsIntervalHasPassedAndItsOkSchedules()
        {
            QBActivitySecurity security = Security;
            // Stores the reminder setting and then a last reminder time the given hours back in
            // UTC; 3 gives a time inside the 4-hour interval, and 5 one hour past it.
            Action<double> remindAfter = hours =>
            {
                string time = DateTime.UtcNow.AddHours(-hours).ToString("yyyy-MM-dd HH:mm:ss");
                security.InsertReminder("0"); // every 4 hours
                security.ReminderTime(ref time);
            };
            remindAfter(3);
            // ReminderDialog runs on its own thread and must return within 20 seconds without
            // showing a popup, since 3 hours falls short of the interval.
            Thread early = new Thread(security.ReminderDialog) { IsBackground = true };
            early.Start();
            Assert.True(early.Join(20000), "No reminder before 4 hours have passed");
            Assert.Empty(Application.OpenForms.OfType<ActivityReminderPopup>());

            Activity bills = Type("4");
            bills.Selected = true;
            bills.ActivityLagDays = 365; // the sample bill, due at the month's end, is due for an activity
            bills.Save(Connector);
            remindAfter(5);
            // The timer's minute comes now: its callback shows the reminder.
            ((System.Threading.Timer)typeof(QBActivitySecurity).GetField("reminderTimer", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(security)).Change(0, 60000);
            // The popup's action runs with InvokeRequired false on the host, which shows that it
            // is on the host window's thread; clicking OK schedules the due bill.
            OnWindow<ActivityReminderPopup>(popup =>
            {
                Assert.False(App.InvokeRequired, "The reminder runs on the host window's thread");
                popup.AcceptButton.PerformClick();
            });
            CloseSummary();
            Ui(() => { }); // the window's thread answers
            // Exactly one activity exists for the bill after OK, and the reminder setting is gone.
            Assert.Single(Rows("SELECT ACTIVITYID FROM TBL_ACTIVITY WHERE EXTERNALID = '8000001A-1767225600'"));
            string setting = null;
            Assert.False(security.ReminderSettingExists(ref setting));
        }

        [Fact]
        public void ARemovedUsersScheduledActivitiesPassToTheCurrentUser()
        {
            User robin = App.ActFramework.Users.GetUser("Robin");
            Activity bills = Type("4");
            bills.ScheduledForUser = robin;
            bills.Save(Connector);
            string activity = Guid.NewGuid().ToString(), pat = App.ActFramework.CurrentUser.ID.ToString();
            // A bare activity row, organized by and accessible to the user about to be removed, is
            // inserted directly over SQL.
            Rows("INSERT INTO TBL_ACTIVITY (ACTIVITYID, ORGANIZERID) VALUES (@A, @R); INSERT INTO TBL_ACTIVITY_ACCESSOR (ACTIVITYID, USERID) VALUES (@A, @R)",
                "@A", activity, "@R", robin.ID.ToString());

            // The menu item opens a modal dialog on the host's thread, so it is clicked through
            // BeginInvoke.
            App.BeginInvoke((MethodInvoker)(() => App.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&Tools")
                .DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Manage &Users...").PerformClick()));
            OnWindow<Form>(dialog =>
            {
                CheckedListBox users = dialog.Controls.OfType<CheckedListBox>().Single();
                // The user is picked by the text that starts its list entry, then removed with the
                // panel's Remove User button.
                users.SelectedIndex = users.Items.Cast<object>().ToList().FindIndex(u => u.ToString().StartsWith("Robin Lee"));
                dialog.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "Remove User").PerformClick();
                dialog.Close();
            });
            // After removal, the bills type and the inserted activity's organizer and accessor all
            // pass to the current user.
            Assert.Null(App.ActFramework.Users.GetUser("Robin"));
            Assert.Equal(App.ActFramework.CurrentUser.ID, Type("4").ScheduledForUser.ID);
            Assert.Equal(new[] { pat + "|" + pat }, Rows("SELECT a.ORGANIZERID, x.USERID FROM TBL_ACTIVITY a JOIN TBL_ACTIVITY_ACCESSOR x ON x.ACTIVITYID = a.ACTIVITYID WHERE a.ACTIVITYID = @A", "@A", activity));
        }
    }
}
