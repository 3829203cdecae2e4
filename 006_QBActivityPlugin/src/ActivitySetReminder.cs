/*
 * Lets the user pick a reminder interval or turn reminders off, and stores the choice through the
 * parent's security manager. The constructor fills the interval combo with five resource strings
 * and selects the stored index, or a default with reminders off when nothing is stored. OK saves
 * the combo index and a UTC timestamp and then calls CheckForReminder, or removes both values when
 * reminders are off. Cancel asks for confirmation only when bDirty was set by a combo or radio
 * change, and the Closing handler keeps the form open when that answer is No.
 */
namespace QBActivityPlugin
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
    /// Lets the user choose how often to be reminded.
	/// </summary>
	public class ActivitySetReminder : System.Windows.Forms.Form
	{
        /// <summary>
        /// Reminder intervals, in the order of the interval list
        /// </summary>
        public enum enumReminders
        {
            None,
            FourHours,
            EightHours,
            OneDay,
            TwoDays,
            FiveDays
        };
		private System.ComponentModel.Container components;
		#region Members

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button IDC_OK;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button IDC_CANCEL;
		private System.Windows.Forms.ComboBox ICD_CMB_INTERVAL;
		private System.Windows.Forms.RadioButton IDC_RB_REMIND;
		private System.Windows.Forms.RadioButton IDC_RB_DONTREMIND;
        
		private QBActivityPlugin pParent;
		/// <summary>
		/// Set when the user changes the interval or the radios, and Cancel prompts only when it is
		/// true.
		/// </summary>
		private bool	bDirty;
		/// <summary>
		/// The index selected once loading ends; it stays -1 during setup so the combo events
		/// raised then do not set bDirty.
		/// </summary>
		private int iInitialIndex = -1;
		#endregion

		#region Constructor

		public ActivitySetReminder(QBActivityPlugin pParent)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// Add a handler for help
			this.HelpRequested +=new HelpEventHandler(ReminderOptions_HelpRequested);
						
			// Center the form
			StartPosition = FormStartPosition.CenterScreen;

			// Set the parent
			this.pParent = pParent;

			// Set dirty value
			bDirty = false;

			// Set the values for the interval list
			System.Resources.ResourceManager resources = pParent.Resources;

			// The list order fixes the stored value, because OnSave stores the selected index:
			// index 0 is FourHours and 2 is OneDay.
			ArrayList alist								= new ArrayList();
			alist.Add(resources.GetString("FourHours"));
			alist.Add(resources.GetString("EightHours"));
			alist.Add(resources.GetString("OneDay"));
			alist.Add(resources.GetString("TwoDays"));
            alist.Add(resources.GetString("FiveDays"));
        	ICD_CMB_INTERVAL.DataSource		= alist;

			// Get the stored time interval
			string sreminder = String.Empty;
			try
			{
                //Get the information for the combo box and pull up the reminder
                if (!pParent.SecurityManager.ReminderSettingExists(ref sreminder))
                {
                    // With no stored setting and an empty or "0" value, this selects index 1 and
                    // checks the don't-remind radio.
                    if (sreminder == null || sreminder == String.Empty || sreminder == "0")
                    {
                        //Set the default interval
                        this.ICD_CMB_INTERVAL.SelectedIndex = 1;
                        //Set the button when you initalize
                        this.IDC_RB_DONTREMIND.Checked = true;
                    }
                }
                else
                {
                    // A stored "2" selects OneDay, while text that is not a number or an index
                    // past 4 throws; the catch below reports it, and iInitialIndex stays -1.
                    int value = Convert.ToInt32(sreminder);
                    ICD_CMB_INTERVAL.SelectedIndex = value;
                }

				//Get the value
				iInitialIndex = ICD_CMB_INTERVAL.SelectedIndex;
				// Clears the flag that checking the don't-remind radio has just set through
				// IDC_RB_REMIND_CheckedChanged.
				bDirty = false;
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}
		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit dispose releases the components and removes the help handler.
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}

				// Disconnect Help request handler
				this.HelpRequested -=new HelpEventHandler(ReminderOptions_HelpRequested);			
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Generated Code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivitySetReminder));
			this.label1 = new System.Windows.Forms.Label();
			this.IDC_RB_REMIND = new System.Windows.Forms.RadioButton();
			this.IDC_RB_DONTREMIND = new System.Windows.Forms.RadioButton();
			this.ICD_CMB_INTERVAL = new System.Windows.Forms.ComboBox();
			this.IDC_OK = new System.Windows.Forms.Button();
			this.IDC_CANCEL = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// IDC_RB_REMIND
			// 
			this.IDC_RB_REMIND.Checked = true;
			resources.ApplyResources(this.IDC_RB_REMIND, "IDC_RB_REMIND");
			this.IDC_RB_REMIND.Name = "IDC_RB_REMIND";
			this.IDC_RB_REMIND.TabStop = true;
			this.IDC_RB_REMIND.CheckedChanged += new System.EventHandler(this.IDC_RB_REMIND_CheckedChanged);
			// 
			// IDC_RB_DONTREMIND
			// 
			resources.ApplyResources(this.IDC_RB_DONTREMIND, "IDC_RB_DONTREMIND");
			this.IDC_RB_DONTREMIND.Name = "IDC_RB_DONTREMIND";
			this.IDC_RB_DONTREMIND.TabStop = true;
			// 
			// ICD_CMB_INTERVAL
			// 
			resources.ApplyResources(this.ICD_CMB_INTERVAL, "ICD_CMB_INTERVAL");
			this.ICD_CMB_INTERVAL.Name = "ICD_CMB_INTERVAL";
			this.ICD_CMB_INTERVAL.SelectedIndexChanged += new System.EventHandler(this.ICD_CMB_INTERVAL_SelectedIndexChanged);
			// 
			// IDC_OK
			// 
			this.IDC_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.IDC_OK, "IDC_OK");
			this.IDC_OK.Name = "IDC_OK";
			this.IDC_OK.Click += new System.EventHandler(this.IDC_OK_Click);
			// 
			// IDC_CANCEL
			// 
			this.IDC_CANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.IDC_CANCEL, "IDC_CANCEL");
			this.IDC_CANCEL.Name = "IDC_CANCEL";
			this.IDC_CANCEL.Click += new System.EventHandler(this.IDC_CANCEL_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// ActivitySetReminder
			// 
			this.AcceptButton = this.IDC_OK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.IDC_CANCEL;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.IDC_CANCEL);
			this.Controls.Add(this.IDC_OK);
			this.Controls.Add(this.ICD_CMB_INTERVAL);
			this.Controls.Add(this.IDC_RB_DONTREMIND);
			this.Controls.Add(this.IDC_RB_REMIND);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActivitySetReminder";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ActivitySetReminder_Closing);
			this.Load += new System.EventHandler(this.ActivitySetReminder_Load);
			this.ResumeLayout(false);
			
		}
		#endregion

		#region Event handlers


		private void IDC_OK_Click(object sender, System.EventArgs e)
		{
			
			// The result is set first so that the catch in OnSave can reset it to None and keep
			// the dialog open after a failed save.
			DialogResult = DialogResult.OK;
			
			OnSave();
		}

		private void OnSave()
		{
            try
            {
                string sReminder = String.Empty;
                string sNow = String.Empty;
                if (IDC_RB_REMIND.Checked)
                {
                    //Save the option
                    sReminder = ICD_CMB_INTERVAL.SelectedIndex.ToString();
                    // Stored in UTC with the sortable yyyy-MM-dd HH:mm:ss format.
                    sNow = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                    // The interval index and its start time are both stored before
                    // CheckForReminder is called.
                    pParent.SecurityManager.InsertReminder(sReminder);
                    pParent.SecurityManager.ReminderTime(ref sNow);
                    //Now need to start the Timer for the polling
                    pParent.SecurityManager.CheckForReminder();     //refresh timer

                }
                else //Clean up that resource
                {
                    // Turning reminders off removes both the interval and its start time.
                    pParent.SecurityManager.RemoveReminder();
                    pParent.SecurityManager.RemoveReminderTime();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                DialogResult = DialogResult.None;
            }
		}

		private void IDC_CANCEL_Click(object sender, System.EventArgs e)
		{
            // The button's Cancel result is replaced with Yes so that Closing lets the form close,
            // and a No from the prompt keeps the dialog open.
            DialogResult = DialogResult.Yes;
			if (bDirty)
			{
				// Get the strings
				System.Resources.ResourceManager resources = pParent.Resources;
				string sMessage	= resources.GetString("AreYouSure");
				string sTitle	= resources.GetString("Discard");

				// Confirm the discard
                DialogResult = MessageBox.Show(sMessage, sTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);			
			}
		}


		private void ICD_CMB_INTERVAL_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Selecting the initial index again does not clear a flag that is already set.
			if (iInitialIndex > -1 && iInitialIndex != ICD_CMB_INTERVAL.SelectedIndex)
			{
				bDirty = true;
			}
		}

		private void IDC_RB_REMIND_CheckedChanged(object sender, System.EventArgs e)
		{
			// Fires on both checking and unchecking, since the two radios toggle each other, so
			// any radio change marks the form dirty.
			bDirty = true;
		}

		private void ActivitySetReminder_Load(object sender, System.EventArgs e)
		{
		}
        #endregion

        #region help

        private void ReminderOptions_HelpRequested(object sender, HelpEventArgs hlpevent)
		{

		}

        #endregion

        private void ActivitySetReminder_Closing(object sender, CancelEventArgs e)
        {
            // We do not want to close when the discard was refused
            e.Cancel = false;
            // No comes only from the discard prompt in IDC_CANCEL_Click, so refusing the discard
            // cancels the close.
            if (DialogResult == DialogResult.No)
            {
                e.Cancel = true;
            }
        }
	}
}
