/*
 * Shows a modal editor for one Activity. Load fills the widgets from the activity and from the Act
 * framework's type and priority lists. OK copies the widgets back in OnSave, saves through the
 * parent's driver and, for an active activity, generates transactions at once. Cancel asks for
 * confirmation only when HasChanged finds a widget that differs from the activity, and the Closing
 * handler keeps the form open when that answer is No. The schedule-for picker and the color dialog
 * park their picks in fields that OnSave reads.
 */
namespace QBActivityPlugin
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	
	using Act.Framework;
	using Act.Shared.Collections;
	using Act.Framework.Users;
	using Act.Framework.Contacts;
	using Act.Framework.Activities;
	
	/// <summary>
	/// Summary description for ActivityScheduling.
	/// </summary>
	public class ActivitySchedulingOptions : System.Windows.Forms.Form
	{
		#region Members

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox IDC_TransactionTB;
		private System.Windows.Forms.RadioButton IDC_InactiveRB;
		private System.Windows.Forms.RadioButton IDC_ActiveRB;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button IDC_OK;
		private System.Windows.Forms.Button IDC_Cancel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.Button IDC_ColorDialog;
		private System.Windows.Forms.Label IDC_ColorLabelSpot;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox IDC_RegardingTB;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox IDC_ScheduleForTB;
		private System.Windows.Forms.Button IDC_ScheduleForButton;
		private System.Windows.Forms.CheckBox IDC_RingAlarmChkBx;
		private System.Windows.Forms.ComboBox IDC_ActivityTypeCB;
		private System.Windows.Forms.NumericUpDown IDC_DaysNumericUpDown;

		private System.ComponentModel.Container components;
		private System.Windows.Forms.Label IDC_WhenLabel;
		private System.Windows.Forms.ComboBox IDC_PriorityCB;

		/// <summary>
		/// Supplies the Act framework, the resource strings, the security manager and the driver
		/// used to save.
		/// </summary>
		private QBActivityPlugin pParent;
		/// <summary>
		/// The activity being edited; Load reads it and OnSave writes into this same object before
		/// saving it.
		/// </summary>
		private Activity activity;
		/// <summary>
		/// Set by the schedule-for picker; OnSave checks it to decide whether to fall back to the
		/// current user.
		/// </summary>
		private Guid contactID;
		/// <summary>
		/// The user returned by the schedule-for picker, or null until one is picked.
		/// </summary>
		private User aUser;
		/// <summary>
		/// Holds the last color confirmed in the color dialog; OnSave takes the color from
		/// IDC_ColorLabelSpot instead.
		/// </summary>
		private Color bannerColor;
        #endregion

		#region Constructor

		public ActivitySchedulingOptions(QBActivityPlugin pParent, ref Activity activity)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			StartPosition = FormStartPosition.CenterScreen;

			// Set local activity and parent's copy
			this.pParent = pParent;
			this.activity = activity;

			// Add a handler for help
			this.HelpRequested +=new HelpEventHandler(SchedulingOptions_HelpRequested);

		}
		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit dispose releases the components and removes the help handler that
			// the constructor attached.
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}

				// Disconnect Help request handler
				this.HelpRequested -=new HelpEventHandler(SchedulingOptions_HelpRequested);			
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Generated Code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivitySchedulingOptions));
			this.label1 = new System.Windows.Forms.Label();
			this.IDC_TransactionTB = new System.Windows.Forms.TextBox();
			this.IDC_InactiveRB = new System.Windows.Forms.RadioButton();
			this.IDC_ActiveRB = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.IDC_RingAlarmChkBx = new System.Windows.Forms.CheckBox();
			this.IDC_ScheduleForButton = new System.Windows.Forms.Button();
			this.IDC_ScheduleForTB = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.IDC_RegardingTB = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.IDC_ColorLabelSpot = new System.Windows.Forms.Label();
			this.IDC_ColorDialog = new System.Windows.Forms.Button();
			this.IDC_PriorityCB = new System.Windows.Forms.ComboBox();
			this.IDC_ActivityTypeCB = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.IDC_WhenLabel = new System.Windows.Forms.Label();
			this.IDC_DaysNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.IDC_OK = new System.Windows.Forms.Button();
			this.IDC_Cancel = new System.Windows.Forms.Button();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.IDC_DaysNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// IDC_TransactionTB
			// 
			this.IDC_TransactionTB.CausesValidation = false;
			resources.ApplyResources(this.IDC_TransactionTB, "IDC_TransactionTB");
			this.IDC_TransactionTB.Name = "IDC_TransactionTB";
			this.IDC_TransactionTB.ReadOnly = true;
			// 
			// IDC_InactiveRB
			// 
			this.IDC_InactiveRB.Checked = true;
			resources.ApplyResources(this.IDC_InactiveRB, "IDC_InactiveRB");
			this.IDC_InactiveRB.Name = "IDC_InactiveRB";
			this.IDC_InactiveRB.TabStop = true;
			// 
			// IDC_ActiveRB
			// 
			resources.ApplyResources(this.IDC_ActiveRB, "IDC_ActiveRB");
			this.IDC_ActiveRB.Name = "IDC_ActiveRB";
			this.IDC_ActiveRB.CheckedChanged += new System.EventHandler(this.IDC_ActiveRB_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.IDC_RingAlarmChkBx);
			this.groupBox1.Controls.Add(this.IDC_ScheduleForButton);
			this.groupBox1.Controls.Add(this.IDC_ScheduleForTB);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.IDC_RegardingTB);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.IDC_ColorLabelSpot);
			this.groupBox1.Controls.Add(this.IDC_ColorDialog);
			this.groupBox1.Controls.Add(this.IDC_PriorityCB);
			this.groupBox1.Controls.Add(this.IDC_ActivityTypeCB);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.IDC_WhenLabel);
			this.groupBox1.Controls.Add(this.IDC_DaysNumericUpDown);
			this.groupBox1.Controls.Add(this.label2);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// IDC_RingAlarmChkBx
			// 
			this.IDC_RingAlarmChkBx.Checked = true;
			this.IDC_RingAlarmChkBx.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.IDC_RingAlarmChkBx, "IDC_RingAlarmChkBx");
			this.IDC_RingAlarmChkBx.Name = "IDC_RingAlarmChkBx";
			// 
			// IDC_ScheduleForButton
			// 
			resources.ApplyResources(this.IDC_ScheduleForButton, "IDC_ScheduleForButton");
			this.IDC_ScheduleForButton.Name = "IDC_ScheduleForButton";
			this.IDC_ScheduleForButton.Click += new System.EventHandler(this.IDC_ScheduleForButton_Click);
			// 
			// IDC_ScheduleForTB
			// 
			resources.ApplyResources(this.IDC_ScheduleForTB, "IDC_ScheduleForTB");
			this.IDC_ScheduleForTB.Name = "IDC_ScheduleForTB";
			this.IDC_ScheduleForTB.ReadOnly = true;
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// IDC_RegardingTB
			// 
			resources.ApplyResources(this.IDC_RegardingTB, "IDC_RegardingTB");
			this.IDC_RegardingTB.Name = "IDC_RegardingTB";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// IDC_ColorLabelSpot
			// 
			this.IDC_ColorLabelSpot.BackColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.IDC_ColorLabelSpot, "IDC_ColorLabelSpot");
			this.IDC_ColorLabelSpot.Name = "IDC_ColorLabelSpot";
			// 
			// IDC_ColorDialog
			// 
			resources.ApplyResources(this.IDC_ColorDialog, "IDC_ColorDialog");
			this.IDC_ColorDialog.Name = "IDC_ColorDialog";
			this.IDC_ColorDialog.Click += new System.EventHandler(this.IDC_ColorDialog_Click);
			// 
			// IDC_PriorityCB
			// 
			resources.ApplyResources(this.IDC_PriorityCB, "IDC_PriorityCB");
			this.IDC_PriorityCB.Name = "IDC_PriorityCB";
			// 
			// IDC_ActivityTypeCB
			// 
			resources.ApplyResources(this.IDC_ActivityTypeCB, "IDC_ActivityTypeCB");
			this.IDC_ActivityTypeCB.Name = "IDC_ActivityTypeCB";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// IDC_WhenLabel
			// 
			resources.ApplyResources(this.IDC_WhenLabel, "IDC_WhenLabel");
			this.IDC_WhenLabel.Name = "IDC_WhenLabel";
			// 
			// IDC_DaysNumericUpDown
			// 
			resources.ApplyResources(this.IDC_DaysNumericUpDown, "IDC_DaysNumericUpDown");
			this.IDC_DaysNumericUpDown.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
			this.IDC_DaysNumericUpDown.Name = "IDC_DaysNumericUpDown";
			this.IDC_DaysNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.IDC_DaysNumericUpDown.Validating += new System.ComponentModel.CancelEventHandler(this.IDC_DaysNumericUpDown_Validating);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// IDC_OK
			// 
			this.IDC_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.IDC_OK, "IDC_OK");
			this.IDC_OK.Name = "IDC_OK";
			this.IDC_OK.Click += new System.EventHandler(this.IDC_OK_Click);
			// 
			// IDC_Cancel
			// 
			this.IDC_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.IDC_Cancel, "IDC_Cancel");
			this.IDC_Cancel.Name = "IDC_Cancel";
			this.IDC_Cancel.Click += new System.EventHandler(this.IDC_Cancel_Click);
			// 
			// ActivitySchedulingOptions
			// 
			this.AcceptButton = this.IDC_OK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.IDC_Cancel;
			this.Controls.Add(this.IDC_Cancel);
			this.Controls.Add(this.IDC_OK);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.IDC_ActiveRB);
			this.Controls.Add(this.IDC_InactiveRB);
			this.Controls.Add(this.IDC_TransactionTB);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActivitySchedulingOptions";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ActivitySchedulingOptions_Closing);
			this.Load += new System.EventHandler(this.ActivitySchedulingOptions_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.IDC_DaysNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Event handlers

		private void ActivitySchedulingOptions_Load(object sender, System.EventArgs e)
		{	
			// Catch unknown types
			ActivityType[] typeList = pParent.Framework.Activities.GetActivityTypes(/* addBlank */ true);
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( ActivitySchedulingOptions ) );

			// Keeps only the types whose ActivityTypeId is 0, 1 or 2, and every other id is left
			// out of the dropdown.
			for (int i = 0; i < typeList.Length; i++)
			{
				ActivityType aType = typeList[i];

				switch (aType.ActivityTypeId)
				{
					case 0:
					case 1:
					case 2:
					
						IDC_ActivityTypeCB.Items.Add(aType);
						break;
				}
			}

			// Add priorities to priority dropdown
			ActivityPriority[] priorityList = pParent.Framework.Activities.GetActivityPriorities(/* addblank */ true);
			// The priority list includes the blank entry requested above, so positions in this
			// combo count that entry.
			this.IDC_PriorityCB.DataSource = priorityList;

			// Now add in the widget content
			IDC_TransactionTB.Text		= activity.ActivityName;
			// Setting this to true raises IDC_ActiveRB_CheckedChanged while IDC_ScheduleForTB
			// still holds its designer text.
			IDC_ActiveRB.Checked		=	activity.Selected;
			IDC_DaysNumericUpDown.Value	=	activity.ActivityLagDays;
			// SelectedIndex is set straight from the stored ActivityType, which OnSave writes back
			// from the same SelectedIndex, so the value is a position in the filtered dropdown.
			IDC_ActivityTypeCB.SelectedIndex	=	activity.ActivityType;
			IDC_PriorityCB.SelectedIndex		=	activity.Priority;
			IDC_RegardingTB.Text				=	activity.Regarding == null? "": activity.Regarding;
			// An empty stored name shows the current user's display name, and HasChanged applies
			// the same fallback so an untouched dialog compares equal.
			IDC_ScheduleForTB.Text			=	activity.ScheduledForName == String.Empty ? pParent.Framework.CurrentUser.DisplayName : activity.ScheduledForName; 

			IDC_RingAlarmChkBx.Checked		=	activity.Alarm;
			IDC_ColorLabelSpot.BackColor	=	activity.BannerColor;

			// Save the color in the color Dialog
			colorDialog1.Color = activity.BannerColor;

			// Id "1" labels the day count with the Before string and ids "2" to "4" with After;
			// any other id keeps the resource text.
			switch (activity.Id)
			{
				case "1":
					IDC_WhenLabel.Text = pParent.Resources.GetString("Before");
					break;
					
				case "2":
				case "3":
				case "4":
					IDC_WhenLabel.Text = pParent.Resources.GetString("After");
					break;
			}

			// Applied explicitly because CheckedChanged fires only on a change, so an inactive
			// activity would otherwise leave the designer-enabled widgets usable.
			SetWidgetViewState(IDC_ActiveRB.Checked);

		}
		
		private void IDC_ActiveRB_CheckedChanged(object sender, System.EventArgs e)
		{
	
			// Disable all if Inactive is checked
			SetWidgetViewState(IDC_ActiveRB.Checked);		
    
 			// Need to make sure it is still yourself
			if (IDC_ActiveRB.Checked && IDC_ScheduleForTB.Text != pParent.Framework.CurrentUser.DisplayName)
			{
				// Only a scheduled user with the Browse or Restricted role is replaced by the
				// current user; other roles keep their name even when it differs.
				if (activity.ScheduledForUser.Role == pParent.Framework.Roles.Role_Browse || 
					activity.ScheduledForUser.Role == pParent.Framework.Roles.Role_Restricted)
                {
                    //Need to check for user changes beofre scheduling
                    this.pParent.SecurityManager.CheckForChange();
					// Don't want to schedule for Restricted type users
					IDC_ScheduleForTB.Text = pParent.Framework.CurrentUser.DisplayName; 
					activity.ScheduledForUser = pParent.Framework.CurrentUser;
				}
			}
		}

		/// <summary>
		/// Enables or disables the editable widgets together, while the active/inactive radios, OK
		/// and Cancel stay usable.
		/// </summary>
		private void SetWidgetViewState(bool bEnabled)
		{
			IDC_DaysNumericUpDown.Enabled	= bEnabled;
			IDC_RingAlarmChkBx.Enabled
				= bEnabled;
			IDC_ActivityTypeCB.Enabled
				= bEnabled;
			IDC_PriorityCB.Enabled
				= bEnabled;
			IDC_RegardingTB.Enabled
				= bEnabled;
			IDC_ColorDialog.Enabled
				= bEnabled;
			IDC_ScheduleForButton.Enabled	= bEnabled;
		}

		private void IDC_Cancel_Click(object sender, System.EventArgs e)
		{
			// The button's Cancel result is replaced with Yes so that Closing lets the form close;
			// with pending changes the prompt's answer replaces it, and No keeps the dialog open.
			DialogResult = DialogResult.Yes;
			if (HasChanged())
			{
				// Get the strings
				System.Resources.ResourceManager resources = pParent.Resources;
				string sMessage	= resources.GetString("AreYouSure");
				string sTitle	= resources.GetString("Discard");

				// Confirm the discard
				DialogResult = MessageBox.Show(sMessage, sTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);			
			}
		}

		private void IDC_OK_Click(object sender, System.EventArgs e)
		{
			OnSave();
			DialogResult = DialogResult.OK;
		}

		private void OnSave()
		{
			activity.Selected					= IDC_ActiveRB.Checked;
			
			// The cast drops any fraction, and the control's maximum keeps the count at 120 or
			// less.
			int days			= (int) IDC_DaysNumericUpDown.Value;			
			activity.ActivityLagDays		= days;
			
			activity.ActivityType	= IDC_ActivityTypeCB.SelectedIndex;		    
			activity.Priority		= IDC_PriorityCB.SelectedIndex;		    

			activity.Regarding				= IDC_RegardingTB.Text;
			activity.BannerColor			= IDC_ColorLabelSpot.BackColor;
			
			// The first branch applies only while nothing was picked; after a pick, an empty
			// contactID falls back to the current user and a non-empty one keeps the picked user.
			if (aUser == null && activity.ScheduledForUser != null)
			{
				aUser = activity.ScheduledForUser;
			}
			else if (contactID == Guid.Empty)
			{
				aUser = pParent.Framework.CurrentUser;
			}
			activity.ScheduledForUser		= aUser;

			activity.Alarm					= IDC_RingAlarmChkBx.Checked;
			// Runs only after every field above is copied, so the saved record holds all the
			// edits.
			activity.Save(pParent.CurrentDriver);

			// Generate transactions right awat
			if (activity.Selected == true)
			{
				// Reached only for an active activity, and the stored reminder and its time are
				// removed right after transactions are generated.
				QBActActivityGenerator generator = new QBActActivityGenerator(this.pParent);
				generator.GenerateTransactions();
				//Put in here since this is called first then the reminder menu
                this.pParent.SecurityManager.RemoveReminder();
                this.pParent.SecurityManager.RemoveReminderTime();
			}
		}



		private void IDC_ColorDialog_Click(object sender, System.EventArgs e)
		{
			// Get the curent selection
			colorDialog1.Color = activity.BannerColor;

			// Only OK changes the spot, so closing the color dialog any other way leaves the
			// previous pick.
			if (colorDialog1.ShowDialog() == DialogResult.OK)
			{
				IDC_ColorLabelSpot.BackColor = colorDialog1.Color;
				bannerColor = colorDialog1.Color;
			}
		}

		private void IDC_ScheduleForButton_Click(object sender, System.EventArgs e)
		{
			// The picker opens on the current name; on OK the name, contact id and user all come
			// from it, and the picker is disposed either way.
			ActivityScheduleFor scheduleFor = new ActivityScheduleFor(pParent, IDC_ScheduleForTB.Text);
			if (scheduleFor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				IDC_ScheduleForTB.Text	= scheduleFor.ScheduleForName;
				contactID				= scheduleFor.ContactID;
				aUser					= scheduleFor.ScheduleForUser;
 			}
			scheduleFor.Dispose();

		}

		/// <summary>
		/// Check to see if the user checked somehting.
		/// </summary>
		/// <returns>True if changes occurred.</returns>
		private bool HasChanged()
		{
			bool changed = false;
			
			int days	= (int) IDC_DaysNumericUpDown.Value;

			// Any one widget that differs from the activity makes this true, and the text fields
			// use the same null and empty fallbacks as Load.
			if (IDC_RingAlarmChkBx.Checked != activity.Alarm ||
				IDC_RegardingTB.Text != (activity.Regarding == null ? "" : activity.Regarding)	||
				IDC_PriorityCB.SelectedIndex != activity.Priority ||	
				IDC_ActivityTypeCB.SelectedIndex != activity.ActivityType ||
				IDC_ActiveRB.Checked != activity.Selected ||

				IDC_ColorLabelSpot.BackColor != activity.BannerColor ||

				IDC_ScheduleForTB.Text != (activity.ScheduledForName == String.Empty ? pParent.Framework.CurrentUser.DisplayName : activity.ScheduledForName) ||

				activity.ActivityLagDays != days)
			{
				changed = true;
			}

			return changed;
		}

		private void IDC_DaysNumericUpDown_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Is there something?
			string sValue = IDC_DaysNumericUpDown.Text;

			// Clearing the box sets the value to 0 instead of leaving it empty.
			if (sValue.Length == 0)
			{
				IDC_DaysNumericUpDown.Value = 0;
				return;
			}

			// Avoid going too far
			decimal value;
			// Text that does not parse as a number is left to the control's own handling.
			if (!Decimal.TryParse(sValue, out value))
			{
				return;
			}

			// For example, typing 500 is set back to 120, the control's maximum.
			if (value > 120)
			{
				IDC_DaysNumericUpDown.Value = 120;
				return;
			}
		}

		#endregion

        #region help

        private void SchedulingOptions_HelpRequested(object sender, HelpEventArgs hlpevent)
		{

		}

        #endregion

        private void ActivitySchedulingOptions_Closing(object sender, CancelEventArgs e)
        {
            // We do not want to close when the discard was refused
            e.Cancel = false;
            // No comes only from the discard prompt in IDC_Cancel_Click, so refusing the discard
            // cancels the close while OK, Cancel and Yes all close.
            if (DialogResult == DialogResult.No)
            {
                e.Cancel = true;
            }
        }
    }
}
