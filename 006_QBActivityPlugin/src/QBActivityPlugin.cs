/*
 * Hosts an accounting add-in that, once the host reports a QuickBooks driver, builds its menus and
 * helper objects and answers activity queries by turning XML query results into transactions.
 * QBActivityPlugin keeps the connection string, query loader and activity generator in static
 * fields, so the dialogs in this namespace can reach them without holding a plugin reference.
 * OnEvent must run before List, GetTransactions or Activities, because it creates the XML helper
 * they use. ActivityReminderPopup lets the user schedule pending activities right away.
 * ActivityScheduleFor lets the user pick a user contact with accounting-link access, and it tracks
 * a changed choice so that cancelling can ask before discarding it.
 */
namespace QBActivityPlugin
{
	using System;
	using System.Collections;
	using Act.Shared;
	using Act.Shared.Collections;
	using Act.Framework;
	using Act.Framework.Users;
	using Act.Framework.Contacts;
	using Act.UI;
	using Act.UI.Core;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Resources;

	using System.Reflection;
	using System.Data;
	using ERPAdaptor;
	using ERPAdaptor.Diagnostics;

	/// <summary>
	/// Summary description for QBActivityPlugin.
	/// </summary>
	public class QBActivityPlugin : AccountingActivityPlugin.AccountingPluginBase, AccountingActivityPlugin.IActivityPlugin
	{
		/// <summary>
		/// Stays null until LoadMenus runs, and menu-state events are ignored while it is null.
		/// </summary>
		ActivityMenuHandler menuHandler;

		/// <summary>
		/// Static, like the query loader and generator below, so every instance shares one value
		/// and each initialization overwrites it.
		/// </summary>
		private static string strConnectionString;
		private System.Guid	  m_guidCurrentDriver;
		private QBActivityDriver m_ActivityCoClassWrapper;
		private XMLHelper m_XMLHelper;
		private ResourceManager rm = null;

		private static ActivityQueryLoader m_ActivityQueryLoader;
		private static QBActActivityGenerator m_ActivityGenerator;
		/// <summary>
		/// Guards OnEvent so the helpers and menus are built only once per load; RemoveMenus clears
		/// it so a later event can rebuild them.
		/// </summary>
		bool bInitialized;
		private QBActivitySecurity m_ActivitySecurity;
		/// <summary>
		/// Cached on first read of Activities and never refreshed afterwards.
		/// </summary>
		ArrayList m_activityList = null;

		public QBActivityPlugin()
		{
			if(OPCOTrace) ((System.Diagnostics.TraceListener)ALFTrace).WriteLine("");

			bInitialized = false;
		}

		/// <summary>
		/// Creates the driver wrapper lazily on first access, so Types and List work without any
		/// setup step for it.
		/// </summary>
		public QBActivityDriver ActivityInterface
		{
			get
			{
				if(m_ActivityCoClassWrapper == null)
					m_ActivityCoClassWrapper = new QBActivityDriver();
				return m_ActivityCoClassWrapper;
			}
		}

		#region Echo Framework event handling

		/// <summary>
		/// A read menu state enables the menus; any other state, or a null argument, unloads them.
		/// </summary>
		public override void OnMenuStateChangeEvent(object sender, AccountingMenuPluginEventArgs e)
		{
			if(OPCOTrace) ((System.Diagnostics.TraceListener)ALFTrace).WriteLine("");

			if ( null == menuHandler )
				// Plugin has been unloaded, no need to handle events.
				return;

			if ( null != e && e.enumMenuState == MenuState.Enabled )
				menuHandler.EnableMenus();
			else
				menuHandler.UnloadActivityMenus();
		}

		/// <summary>
		/// Ignores events from other drivers and every event after the first accepted one, so the
		/// connection data and helpers keep their first values until RemoveMenus resets the flag.
		/// </summary>
		public override void OnEvent(Object sender, AccountingPluginEventArgs e)
		{
			if(OPCOTrace) ((System.Diagnostics.TraceListener)ALFTrace).WriteLine("");

			// The null check keeps a missing driver name from reaching the string comparison, and
			// the flag check stops re-initialization.
			if ( e.DriverName == null || e.DriverName != "QuickBooks" || bInitialized )
				return;

			// Set before any work, so an exception further down still leaves the plugin marked as
			// initialized.
			bInitialized = true;

			if ( e.ConnectionString != null )
				strConnectionString = e.ConnectionString;
		
			if ( e.CurrentDriver != System.Guid.Empty )
				m_guidCurrentDriver = e.CurrentDriver;

			if ( e.Menu != null )
				LoadMenus(e.Menu);

			// These helpers receive this plugin, and m_XMLHelper must exist before List or
			// Activities is called.
			m_XMLHelper = new XMLHelper(this);
			m_ActivityGenerator = new QBActActivityGenerator( this );
			m_ActivitySecurity = new QBActivitySecurity( this );
			m_ActivityQueryLoader = new ActivityQueryLoader();

			// Runs only after all four helpers exist.
			m_ActivitySecurity.CheckForChange();
			m_ActivitySecurity.CheckForReminder();
		}

		public override void LoadMenus(Act.UI.Core.CommandBarButton accountingMenu)
		{
			if(OPCOTrace) ALFTrace.WriteLine( new object[]{accountingMenu});

			menuHandler = new ActivityMenuHandler(this, actApplication);
			menuHandler.BuildActivityMenus(accountingMenu);
		}

		/// <summary>
		/// Does nothing unless OnEvent has initialized the plugin; menuHandler is kept, so later
		/// menu-state events still reach it.
		/// </summary>
		public override void RemoveMenus()
		{	
			if(!bInitialized)
				return;

			if ( null != menuHandler )
				menuHandler.UnloadActivityMenus();

			bInitialized = false;
		}

		#endregion
		
		/// <summary>
		/// Any exception from the security manager is swallowed, so removing a user never fails in
		/// the host.
		/// </summary>
		public override void RemoveUser(User user)
		{
			try
			{
				if (m_ActivitySecurity == null)
					return;
				
				m_ActivitySecurity.RemoveUser(user);
			}
			catch (Exception)
			{
			}
		}
		#region Accounting stuff

		internal System.Guid CurrentDriver
		{
			get { return m_guidCurrentDriver; }
		}

		internal static string ConnectionString
		{
			get { return strConnectionString; }
		}

		internal static ActivityQueryLoader QueryLoader
		{
			get { return m_ActivityQueryLoader; }
		}

		internal static QBActActivityGenerator ActivityGenerator
		{
			get { return m_ActivityGenerator; }
		}

		internal QBActivitySecurity SecurityManager
		{
			get{ return m_ActivitySecurity; }
		}

		/// <summary>
		/// Builds the resource manager for this assembly's QBActivityPlugin resources on first use
		/// and reuses it afterwards.
		/// </summary>
		internal ResourceManager Resources
		{
			get 
			{
				if(rm == null)
				{
					Assembly srcDll = Assembly.GetExecutingAssembly();

					rm = new ResourceManager("QBActivityPlugin.QBActivityPlugin", srcDll);
				}
				return rm; 
			}
		}

		public void ShowHelp(uint uId)
		{
		}

		#endregion

		#region Activity UI

		public string Types()
		{
			return ActivityInterface.XMLTypes;
		}
		
		/// <summary>
		/// Turns the query value and day offset into an XML request and returns the driver's reply
		/// through the ref string, which stays empty if the driver writes nothing.
		/// </summary>
		public string List(int iQueryValue, int iDayOffset)
		{
			string bstrXMLQuery = m_XMLHelper.GenerateXMLQuery(iQueryValue, iDayOffset);

			string bstrResults = string.Empty;
			// The result comes back through the ref parameter, not as a return value.
			ActivityInterface.AccountingInterface.AccountingQuery(bstrXMLQuery, ref bstrResults);
			return bstrResults;
		}

		/// <summary>
		/// Uses the activity's driver type as the query value and its lag days as the day offset,
		/// then lets the XML helper parse the reply.
		/// </summary>
		public ActivityTransaction GetTransactions(ActivityData qbActivityTypes)
		{
			return m_XMLHelper.Transactions(qbActivityTypes, List(qbActivityTypes.DriverActivityType, qbActivityTypes.LagDays));
		}

		public ArrayList Activities
		{
			get
			{
				if(m_activityList == null)
					m_activityList = m_XMLHelper.Activities;
				return m_activityList;
			}
		}

		#endregion
	}

	public class ActivityListViewItem : ListViewItem
	{
		/// <summary>
		/// Shows two columns: the activity text and a localized Active or Inactive label that
		/// depends on Selected.
		/// </summary>
		public ActivityListViewItem(Activity activity) 
			: base(new string[]{activity.ToString(),activity.Selected ? resources.GetString("Active") : resources.GetString("Inactive")}) 
		{
			m_activity = activity;
		}

		private Activity m_activity;
		public Activity Activity
		{
			get { return m_activity; }
		}

		/// <summary>
		/// Static and shared by all items; the strings come from the ActivityTransactionTypes
		/// resources.
		/// </summary>
		public static ResourceManager resources = new System.Resources.ResourceManager( typeof(ActivityTransactionTypes) );
	}

	public class ActivityReminderPopup : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button IDC_OK;
		private System.Windows.Forms.RadioButton IDC_RB_SCHEDULE;
		private System.Windows.Forms.RadioButton IDC_RB_DONTSCHEDULE;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private QBActivityPlugin pParent;

		public ActivityReminderPopup(QBActivityPlugin pParent)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.pParent = pParent;
			this.HelpRequested += new HelpEventHandler(this.Reminder_HelpRequested);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				this.HelpRequested -= new HelpEventHandler(this.Reminder_HelpRequested);
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivityReminderPopup));
			this.label1 = new System.Windows.Forms.Label();
			this.IDC_RB_SCHEDULE = new System.Windows.Forms.RadioButton();
			this.IDC_RB_DONTSCHEDULE = new System.Windows.Forms.RadioButton();
			this.IDC_OK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// IDC_RB_SCHEDULE
			// 
			this.IDC_RB_SCHEDULE.Checked = true;
			resources.ApplyResources(this.IDC_RB_SCHEDULE, "IDC_RB_SCHEDULE");
			this.IDC_RB_SCHEDULE.Name = "IDC_RB_SCHEDULE";
			this.IDC_RB_SCHEDULE.TabStop = true;
			// 
			// IDC_RB_DONTSCHEDULE
			// 
			resources.ApplyResources(this.IDC_RB_DONTSCHEDULE, "IDC_RB_DONTSCHEDULE");
			this.IDC_RB_DONTSCHEDULE.Name = "IDC_RB_DONTSCHEDULE";
			// 
			// IDC_OK
			// 
			resources.ApplyResources(this.IDC_OK, "IDC_OK");
			this.IDC_OK.Name = "IDC_OK";
			this.IDC_OK.Click += new System.EventHandler(this.IDC_OK_Click);
			// 
			// ActivityReminderPopup
			// 
			this.AcceptButton = this.IDC_OK;
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.IDC_OK);
			this.Controls.Add(this.IDC_RB_DONTSCHEDULE);
			this.Controls.Add(this.IDC_RB_SCHEDULE);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActivityReminderPopup";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// With Schedule checked, which is the default, pending transactions are generated and both
		/// the reminder and its time are removed; with the other choice the dialog only closes, so
		/// the reminder stays.
		/// </summary>
		private void IDC_OK_Click(object sender, System.EventArgs e)
		{
			if ( IDC_RB_SCHEDULE.Checked )
			{
				QBActivityPlugin.ActivityGenerator.GenerateTransactions();
				pParent.SecurityManager.RemoveReminder();
				pParent.SecurityManager.RemoveReminderTime();
			}
			this.Close();
		}

		private void Reminder_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
		}
	}


	
	public class ActivityScheduleFor : System.Windows.Forms.Form
	{
		#region Designer code
			private System.Windows.Forms.Label label1;
			private System.Windows.Forms.Label label2;
			private System.Windows.Forms.Button IDC_OK;
			private System.Windows.Forms.Button IDC_CANCEL;
			private System.Windows.Forms.ComboBox IDC_ContactCB;

			/// <summary>
			/// Required designer variable.
			/// </summary>
			private System.ComponentModel.Container components = null;
			private QBActivityPlugin pParent;
		
			/// <summary>
			/// Filled on load and again on OK; if no listed user matches, it falls back to the
			/// current user's ID.
			/// </summary>
			private System.Guid contactID;
			public    System.Guid ContactID {get{ return contactID;}}
		
			private string scheduleForName;
			public    string ScheduleForName {get{ return scheduleForName;}}

			private Act.Framework.Contacts.ContactList cList;

			private User user;
			public User ScheduleForUser {get {return user;}}

			#region Designer code
			/// <summary>
			/// Required method for Designer support - do not modify
			/// the contents of this method with the code editor.
			/// </summary>
			private void InitializeComponent()
			{
				System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ActivityScheduleFor));
				this.label1 = new System.Windows.Forms.Label();
				this.label2 = new System.Windows.Forms.Label();
				this.IDC_ContactCB = new System.Windows.Forms.ComboBox();
				this.IDC_OK = new System.Windows.Forms.Button();
				this.IDC_CANCEL = new System.Windows.Forms.Button();
				this.SuspendLayout();
				// 
				// label1
				// 
				this.label1.AccessibleDescription = resources.GetString("label1.AccessibleDescription");
				this.label1.AccessibleName = resources.GetString("label1.AccessibleName");
				this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label1.Anchor")));
				this.label1.AutoSize = ((bool)(resources.GetObject("label1.AutoSize")));
				this.label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label1.Dock")));
				this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
				this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
				this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
				this.label1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.ImageAlign")));
				this.label1.ImageIndex = ((int)(resources.GetObject("label1.ImageIndex")));
				this.label1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label1.ImeMode")));
				this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
				this.label1.Name = "label1";
				this.label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label1.RightToLeft")));
				this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
				this.label1.TabIndex = ((int)(resources.GetObject("label1.TabIndex")));
				this.label1.Text = resources.GetString("label1.Text");
				this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
				this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
				// 
				// label2
				// 
				this.label2.AccessibleDescription = resources.GetString("label2.AccessibleDescription");
				this.label2.AccessibleName = resources.GetString("label2.AccessibleName");
				this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label2.Anchor")));
				this.label2.AutoSize = ((bool)(resources.GetObject("label2.AutoSize")));
				this.label2.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label2.Dock")));
				this.label2.Enabled = ((bool)(resources.GetObject("label2.Enabled")));
				this.label2.Font = ((System.Drawing.Font)(resources.GetObject("label2.Font")));
				this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
				this.label2.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label2.ImageAlign")));
				this.label2.ImageIndex = ((int)(resources.GetObject("label2.ImageIndex")));
				this.label2.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label2.ImeMode")));
				this.label2.Location = ((System.Drawing.Point)(resources.GetObject("label2.Location")));
				this.label2.Name = "label2";
				this.label2.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label2.RightToLeft")));
				this.label2.Size = ((System.Drawing.Size)(resources.GetObject("label2.Size")));
				this.label2.TabIndex = ((int)(resources.GetObject("label2.TabIndex")));
				this.label2.Text = resources.GetString("label2.Text");
				this.label2.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label2.TextAlign")));
				this.label2.Visible = ((bool)(resources.GetObject("label2.Visible")));
				// 
				// IDC_ContactCB
				// 
				this.IDC_ContactCB.AccessibleDescription = resources.GetString("IDC_ContactCB.AccessibleDescription");
				this.IDC_ContactCB.AccessibleName = resources.GetString("IDC_ContactCB.AccessibleName");
				this.IDC_ContactCB.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("IDC_ContactCB.Anchor")));
				this.IDC_ContactCB.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("IDC_ContactCB.BackgroundImage")));
				this.IDC_ContactCB.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("IDC_ContactCB.Dock")));
				this.IDC_ContactCB.Enabled = ((bool)(resources.GetObject("IDC_ContactCB.Enabled")));
				this.IDC_ContactCB.Font = ((System.Drawing.Font)(resources.GetObject("IDC_ContactCB.Font")));
				this.IDC_ContactCB.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("IDC_ContactCB.ImeMode")));
				this.IDC_ContactCB.IntegralHeight = ((bool)(resources.GetObject("IDC_ContactCB.IntegralHeight")));
				this.IDC_ContactCB.ItemHeight = ((int)(resources.GetObject("IDC_ContactCB.ItemHeight")));
				this.IDC_ContactCB.Location = ((System.Drawing.Point)(resources.GetObject("IDC_ContactCB.Location")));
				this.IDC_ContactCB.MaxDropDownItems = ((int)(resources.GetObject("IDC_ContactCB.MaxDropDownItems")));
				this.IDC_ContactCB.MaxLength = ((int)(resources.GetObject("IDC_ContactCB.MaxLength")));
				this.IDC_ContactCB.Name = "IDC_ContactCB";
				this.IDC_ContactCB.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("IDC_ContactCB.RightToLeft")));
				this.IDC_ContactCB.Size = ((System.Drawing.Size)(resources.GetObject("IDC_ContactCB.Size")));
				this.IDC_ContactCB.TabIndex = ((int)(resources.GetObject("IDC_ContactCB.TabIndex")));
				this.IDC_ContactCB.Text = resources.GetString("IDC_ContactCB.Text");
				this.IDC_ContactCB.Visible = ((bool)(resources.GetObject("IDC_ContactCB.Visible")));
				this.IDC_ContactCB.SelectedIndexChanged += new System.EventHandler(this.IDC_ContactCB_SelectedIndexChanged);
				// 
				// IDC_OK
				// 
				this.IDC_OK.AccessibleDescription = resources.GetString("IDC_OK.AccessibleDescription");
				this.IDC_OK.AccessibleName = resources.GetString("IDC_OK.AccessibleName");
				this.IDC_OK.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("IDC_OK.Anchor")));
				this.IDC_OK.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("IDC_OK.BackgroundImage")));
				this.IDC_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
				this.IDC_OK.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("IDC_OK.Dock")));
				this.IDC_OK.Enabled = ((bool)(resources.GetObject("IDC_OK.Enabled")));
				this.IDC_OK.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("IDC_OK.FlatStyle")));
				this.IDC_OK.Font = ((System.Drawing.Font)(resources.GetObject("IDC_OK.Font")));
				this.IDC_OK.Image = ((System.Drawing.Image)(resources.GetObject("IDC_OK.Image")));
				this.IDC_OK.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_OK.ImageAlign")));
				this.IDC_OK.ImageIndex = ((int)(resources.GetObject("IDC_OK.ImageIndex")));
				this.IDC_OK.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("IDC_OK.ImeMode")));
				this.IDC_OK.Location = ((System.Drawing.Point)(resources.GetObject("IDC_OK.Location")));
				this.IDC_OK.Name = "IDC_OK";
				this.IDC_OK.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("IDC_OK.RightToLeft")));
				this.IDC_OK.Size = ((System.Drawing.Size)(resources.GetObject("IDC_OK.Size")));
				this.IDC_OK.TabIndex = ((int)(resources.GetObject("IDC_OK.TabIndex")));
				this.IDC_OK.Text = resources.GetString("IDC_OK.Text");
				this.IDC_OK.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_OK.TextAlign")));
				this.IDC_OK.Visible = ((bool)(resources.GetObject("IDC_OK.Visible")));
				this.IDC_OK.Click += new System.EventHandler(this.IDC_OK_Click);
				// 
				// IDC_CANCEL
				// 
				this.IDC_CANCEL.AccessibleDescription = resources.GetString("IDC_CANCEL.AccessibleDescription");
				this.IDC_CANCEL.AccessibleName = resources.GetString("IDC_CANCEL.AccessibleName");
				this.IDC_CANCEL.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("IDC_CANCEL.Anchor")));
				this.IDC_CANCEL.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("IDC_CANCEL.BackgroundImage")));
				this.IDC_CANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				this.IDC_CANCEL.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("IDC_CANCEL.Dock")));
				this.IDC_CANCEL.Enabled = ((bool)(resources.GetObject("IDC_CANCEL.Enabled")));
				this.IDC_CANCEL.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("IDC_CANCEL.FlatStyle")));
				this.IDC_CANCEL.Font = ((System.Drawing.Font)(resources.GetObject("IDC_CANCEL.Font")));
				this.IDC_CANCEL.Image = ((System.Drawing.Image)(resources.GetObject("IDC_CANCEL.Image")));
				this.IDC_CANCEL.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_CANCEL.ImageAlign")));
				this.IDC_CANCEL.ImageIndex = ((int)(resources.GetObject("IDC_CANCEL.ImageIndex")));
				this.IDC_CANCEL.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("IDC_CANCEL.ImeMode")));
				this.IDC_CANCEL.Location = ((System.Drawing.Point)(resources.GetObject("IDC_CANCEL.Location")));
				this.IDC_CANCEL.Name = "IDC_CANCEL";
				this.IDC_CANCEL.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("IDC_CANCEL.RightToLeft")));
				this.IDC_CANCEL.Size = ((System.Drawing.Size)(resources.GetObject("IDC_CANCEL.Size")));
				this.IDC_CANCEL.TabIndex = ((int)(resources.GetObject("IDC_CANCEL.TabIndex")));
				this.IDC_CANCEL.Text = resources.GetString("IDC_CANCEL.Text");
				this.IDC_CANCEL.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_CANCEL.TextAlign")));
				this.IDC_CANCEL.Visible = ((bool)(resources.GetObject("IDC_CANCEL.Visible")));
				this.IDC_CANCEL.Click += new System.EventHandler(this.IDC_CANCEL_Click);
				// 
				// ActivityScheduleFor
				// 
				this.AcceptButton = this.IDC_OK;
				this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
				this.AccessibleName = resources.GetString("$this.AccessibleName");
				this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
				this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
				this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
				this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
				this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
				this.CancelButton = this.IDC_CANCEL;
				this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
				this.Controls.Add(this.IDC_CANCEL);
				this.Controls.Add(this.IDC_OK);
				this.Controls.Add(this.IDC_ContactCB);
				this.Controls.Add(this.label2);
				this.Controls.Add(this.label1);
				this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
				this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
				this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
				this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
				this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
				this.MaximizeBox = false;
				this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
				this.MinimizeBox = false;
				this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
				this.Name = "ActivityScheduleFor";
				this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
				this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
				this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
				this.Text = resources.GetString("$this.Text");
				this.Closing += new System.ComponentModel.CancelEventHandler(this.ActivityScheduleFor_Closing);
				this.Load += new System.EventHandler(this.ActivityScheduleFor_Load);
				this.ResumeLayout(false);

			}
			#endregion


		#endregion
		/// <summary>
		/// Stays at -1 until loading finishes, so the SelectedIndexChanged events raised while the
		/// list is bound never mark the form dirty.
		/// </summary>
		private int iInitialIndex = -1;
		/// <summary>
		/// Set only by a user change away from the initial selection, and read by cancel to decide
		/// whether to ask before discarding.
		/// </summary>
		private bool bDirty = false;
		public 	ActivityScheduleFor(QBActivityPlugin pParent, string strName)
		{
			if(OPCOTrace) ALFTrace.WriteLine( new object[]{pParent, strName} );

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.pParent = pParent;
			this.scheduleForName = strName;
			this.HelpRequested += new HelpEventHandler(this.ScheduleFor_HelpRequested);
			
		}

		/// <summary>
		/// Forward to the base plugin's static trace switch and listener, so this form traces just
		/// as the plugin does.
		/// </summary>
		private static bool OPCOTrace
		{
			get { return AccountingActivityPlugin.AccountingPluginBase.OPCOTrace; }
		}

		private static ALFTraceListener ALFTrace
		{
			get { return AccountingActivityPlugin.AccountingPluginBase.ALFTrace; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				this.HelpRequested -= new HelpEventHandler(this.ScheduleFor_HelpRequested);
			}
			base.Dispose( disposing );
		}

		#region cancel and Load
		
		private void IDC_CANCEL_Click(object sender, System.EventArgs e)
		{
			// DialogResult is set to Yes first, so the test depends only on bDirty; with no change
			// the form closes through the button's Cancel result.
			if ( (this.DialogResult = DialogResult.Yes) == DialogResult.Yes && bDirty == true )
			{
				System.Resources.ResourceManager resources = pParent.Resources;
				
				// ask if we want to discard the changes we've made
				string title = resources.GetString("Discard");
				string query = resources.GetString("AreYouSure");

				// A No answer makes the Closing handler cancel the close, so the user stays in the
				// dialog.
				this.DialogResult = MessageBox.Show(query, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			}
		}

		/// <summary>
		/// Selects the given name first, then the current user's display name; for example, if the
		/// name is not listed, FindString returns -1 and the current user is tried next.
		/// </summary>
		private void ActivityScheduleFor_Load(object sender, System.EventArgs e)
		{
			this.IDC_ContactCB.DataSource = this.GetUserListSorted();
			this.IDC_ContactCB.SelectedIndex = this.IDC_ContactCB.FindString(this.scheduleForName);
			if(this.IDC_ContactCB.SelectedIndex < 0)
				this.IDC_ContactCB.SelectedIndex = this.IDC_ContactCB.FindString(pParent.Framework.CurrentUser.DisplayName);
			// Recorded only after both lookups, which is what lets later selection changes count
			// as edits.
			this.iInitialIndex = this.IDC_ContactCB.SelectedIndex;

			// The bounds check guards against a failed lookup or a shorter list, and in that case
			// the current user's ID is used.
			if(this.IDC_ContactCB.SelectedIndex > -1 && this.cList != null && this.cList.Count > this.IDC_ContactCB.SelectedIndex)
				this.contactID = this.cList[this.IDC_ContactCB.SelectedIndex].ID;
			else
				this.contactID = pParent.Framework.CurrentUser.ID;
		}

		/// <summary>
		/// Lists contacts linked to users, sorted by last name and then first name, keeping only
		/// users that are not browse or restricted and that have the accounting link enabled.
		/// </summary>
		public ContactList GetUserListSorted()
		{
			ContactFieldDescriptor cL = pParent.Framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.LASTNAME", true);
			ContactFieldDescriptor cF = pParent.Framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FIRSTNAME", true);

			SortCriteria[] sortCriteria = new SortCriteria[]{
																new SortCriteria(cL, ListSortDirection.Ascending),
																new SortCriteria(cF, ListSortDirection.Ascending)
															};

			ContactList users = pParent.Framework.Contacts.GetContactsUsers(sortCriteria);
			// Sized for every contact user, so it has room even when none are filtered out; j
			// counts the kept entries.
			Guid[] ids = new Guid[users.Count];
			int j = 0;
			// Walks the users from the end, so ids holds the kept users in reverse of the sorted
			// order.
			for(int i=users.Count-1;i>=0;i--)
			{
				User user = pParent.Framework.Users.GetUser(users[i].ID);
				if ( user != null && 
					!(user.Role == pParent.Framework.Roles.Role_Browse) && 
					!(user.Role == pParent.Framework.Roles.Role_Restricted) && 
					user.UseAccountingLink ) ids[j++] = user.ID;
			}
			// Uses the same sort criteria for the final list and keeps it in cList, so combo box
			// positions line up with cList indexes.
			this.cList = pParent.Framework.Contacts.GetContactsByID(sortCriteria, ids);
			return this.cList;
			
		}
		#endregion

		#region User Operations

		/// <summary>
		/// Copies the selected contact's ID, full name and user from cList at the combo box's
		/// selected position.
		/// </summary>
		private void IDC_OK_Click(object sender, System.EventArgs e)
		{
			// Relies on cList being the combo box's DataSource, so a selected index maps straight
			// to a cList entry.
			int index = this.IDC_ContactCB.SelectedIndex;
			if(index < 0)
				return;
			this.contactID = this.cList[index].ID;
			this.scheduleForName = this.cList[index].FullName;
			this.user = pParent.Framework.Users.GetUser(this.cList[index].ID);
	
		}

		#endregion

		#region Help

		private void ScheduleFor_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
		}

		#endregion

		/// <summary>
		/// Marks the form dirty only after loading has set iInitialIndex and only when the
		/// selection moves away from it.
		/// </summary>
		private void IDC_ContactCB_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(iInitialIndex > -1 && iInitialIndex != this.IDC_ContactCB.SelectedIndex)
				this.bDirty = true;
		}

		/// <summary>
		/// Keeps the form open only when the discard prompt was answered No; every other result
		/// lets it close.
		/// </summary>
		private void ActivityScheduleFor_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = false;
			if(this.DialogResult == DialogResult.No)
				e.Cancel = true;
		}
	}
}
