/*
 * Shows the progress of one sync run and reports how it ended. On load the form subscribes to the
 * static SynchronizeLinks.SynchronizationProgress event. Each event is passed to the UI thread,
 * where Progress shows the tick for the stage that finished and enables the label for the next
 * stage. The Done button removes the subscription and closes the form. Its DialogResult tells the
 * caller whether the view-error-log box was ticked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Security.Principal;
using Act.Shared;
using Act.UI;
using ERPAdaptor.Diagnostics;
using TimeZone = System.TimeZone;

namespace ERPAdaptor
{
	public class UpdateDialog : System.Windows.Forms.Form
	{
		private ERPAdaptor parent;
		/// <summary>
		/// Set only in OnLoad, so the form must have loaded before a SYNC_COMPLETE event reaches
		/// Progress.
		/// </summary>
		private System.Resources.ResourceManager rm;

        /// <summary>
        /// Matches Progress, so that SyncProgress can pass Progress to Control.Invoke.
        /// </summary>
        public delegate void UpdateControls(SynchronizeArgs args);

        SynchronizeLinks syncLinks;

		private delegate void RunSync( System.Guid BOID);
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label IDC_BackOfficeLabel;
		private System.Windows.Forms.Label IDC_CompletionStatus;
		private System.Windows.Forms.Label IDC_ACKLabel;
		private System.Windows.Forms.Label IDC_FrontOfficeLabel;
		private System.Windows.Forms.CheckBox IDC_ViewErrorLog;
		private System.Windows.Forms.Button IDC_Done;
		private System.Windows.Forms.PictureBox IDC_FrontOfficeDone;
		private System.Windows.Forms.PictureBox IDC_AckDone;
		private System.Windows.Forms.PictureBox IDC_StatusDone;
		private System.Windows.Forms.PictureBox IDC_BackOfficeDone;

		public UpdateDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.parent = ERPAdaptor.Instance();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateDialog));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.IDC_FrontOfficeDone = new System.Windows.Forms.PictureBox();
			this.IDC_AckDone = new System.Windows.Forms.PictureBox();
			this.IDC_StatusDone = new System.Windows.Forms.PictureBox();
			this.IDC_BackOfficeDone = new System.Windows.Forms.PictureBox();
			this.IDC_CompletionStatus = new System.Windows.Forms.Label();
			this.IDC_ACKLabel = new System.Windows.Forms.Label();
			this.IDC_FrontOfficeLabel = new System.Windows.Forms.Label();
			this.IDC_BackOfficeLabel = new System.Windows.Forms.Label();
			this.IDC_ViewErrorLog = new System.Windows.Forms.CheckBox();
			this.IDC_Done = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.IDC_FrontOfficeDone)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.IDC_AckDone)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.IDC_StatusDone)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.IDC_BackOfficeDone)).BeginInit();
			this.SuspendLayout();
			
			this.groupBox1.Controls.Add(this.IDC_FrontOfficeDone);
			this.groupBox1.Controls.Add(this.IDC_AckDone);
			this.groupBox1.Controls.Add(this.IDC_StatusDone);
			this.groupBox1.Controls.Add(this.IDC_BackOfficeDone);
			this.groupBox1.Controls.Add(this.IDC_CompletionStatus);
			this.groupBox1.Controls.Add(this.IDC_ACKLabel);
			this.groupBox1.Controls.Add(this.IDC_FrontOfficeLabel);
			this.groupBox1.Controls.Add(this.IDC_BackOfficeLabel);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			
			resources.ApplyResources(this.IDC_FrontOfficeDone, "IDC_FrontOfficeDone");
			this.IDC_FrontOfficeDone.Name = "IDC_FrontOfficeDone";
			this.IDC_FrontOfficeDone.TabStop = false;
			
			resources.ApplyResources(this.IDC_AckDone, "IDC_AckDone");
			this.IDC_AckDone.Name = "IDC_AckDone";
			this.IDC_AckDone.TabStop = false;
			
			resources.ApplyResources(this.IDC_StatusDone, "IDC_StatusDone");
			this.IDC_StatusDone.Name = "IDC_StatusDone";
			this.IDC_StatusDone.TabStop = false;
			
			resources.ApplyResources(this.IDC_BackOfficeDone, "IDC_BackOfficeDone");
			this.IDC_BackOfficeDone.Name = "IDC_BackOfficeDone";
			this.IDC_BackOfficeDone.TabStop = false;
			
			resources.ApplyResources(this.IDC_CompletionStatus, "IDC_CompletionStatus");
			this.IDC_CompletionStatus.Name = "IDC_CompletionStatus";
			
			resources.ApplyResources(this.IDC_ACKLabel, "IDC_ACKLabel");
			this.IDC_ACKLabel.Name = "IDC_ACKLabel";
			
			resources.ApplyResources(this.IDC_FrontOfficeLabel, "IDC_FrontOfficeLabel");
			this.IDC_FrontOfficeLabel.Name = "IDC_FrontOfficeLabel";
			
			resources.ApplyResources(this.IDC_BackOfficeLabel, "IDC_BackOfficeLabel");
			this.IDC_BackOfficeLabel.Name = "IDC_BackOfficeLabel";
			
			resources.ApplyResources(this.IDC_ViewErrorLog, "IDC_ViewErrorLog");
			this.IDC_ViewErrorLog.Name = "IDC_ViewErrorLog";
			this.IDC_ViewErrorLog.UseVisualStyleBackColor = true;
			
			this.IDC_Done.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.IDC_Done, "IDC_Done");
			this.IDC_Done.Name = "IDC_Done";
			this.IDC_Done.UseVisualStyleBackColor = true;
			this.IDC_Done.Click += new System.EventHandler(this.IDC_Done_Click);
			
			this.AcceptButton = this.IDC_Done;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.IDC_Done;
			this.Controls.Add(this.IDC_Done);
			this.Controls.Add(this.IDC_ViewErrorLog);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "UpdateDialog";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.OnLoad);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.IDC_FrontOfficeDone)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.IDC_AckDone)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.IDC_StatusDone)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.IDC_BackOfficeDone)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void OnLoad(object sender, System.EventArgs e)
		{
			this.rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
			this.Text = parent.BrandingManager.OemBrandString(this.Text);

            // The static event holds a reference to this form until IDC_Done_Click or the closing
            // of the form removes the handler.
            SynchronizeLinks.SynchronizationProgress += new SynchronizeLinks.SyncProgress(SyncProgress);
            this.FormClosed += delegate { SynchronizeLinks.SynchronizationProgress -= new SynchronizeLinks.SyncProgress(SyncProgress); };
		}

        public void SyncProgress(object sender, SynchronizeArgs args)
        {
            UpdateControls updateControls = Progress;
            // The event may be raised on another thread, and controls must be changed on the
            // thread that owns them. Invoke runs Progress there and blocks the raising thread
            // until the update is done.
            Invoke(updateControls, new object[] { args });
        }

		public void Progress( SynchronizeArgs args )
		{
			// Each stage shows its own tick and enables the next label. Any other step only
			// repaints the form.
			switch( args.SyncStep )
			{
			case SyncAction.SYNC_BACKOFFICE_RECORDS:
				{
					this.IDC_BackOfficeDone.Visible = true;
					this.IDC_FrontOfficeLabel.Enabled = true;
					break;
				}
			case SyncAction.SYNC_FRONTOFFICE_RECORDS:
				{
					this.IDC_FrontOfficeDone.Visible = true;
					this.IDC_ACKLabel.Enabled = true;
					break;
				}
			case SyncAction.CHECK_FOR_BACKOFFICE_ERRORS:
				{
					this.IDC_AckDone.Visible = true;
					this.IDC_CompletionStatus.Enabled = true;
					break;
				}
			case SyncAction.SYNC_DONE:
				this.IDC_StatusDone.Visible = true;
				if( args.HasErrors )
				{
					this.IDC_CompletionStatus.Text = rm.GetString("UpdateWithErrors");
					// The log checkbox is enabled only when errors occurred, or later through the
					// Cancel branch of IDC_Done_Click.
					this.IDC_ViewErrorLog.Enabled = true;
				}
				else
				{
					this.IDC_CompletionStatus.Text = rm.GetString("UpdateSuccessfull");
				}
				this.IDC_Done.Text ="Done";
				this.IDC_Done.Focus();
				break;
			}
			this.Invalidate();
			// Refresh paints at once, so each tick appears while the sync is still running.
			this.Refresh();
		}

		private void IDC_Done_Click(object sender, System.EventArgs e)
		{
            // Removing a new delegate instance works because delegates compare equal by target and
            // method.
            SynchronizeLinks.SynchronizationProgress -= new SynchronizeLinks.SyncProgress(SyncProgress);

			this.DialogResult = DialogResult.OK;

			// Progress sets the text to "Done" at SYNC_COMPLETE, so after that this branch is
			// skipped.
			if( this.IDC_Done.Text == "Cancel" )
			{
				this.DialogResult = DialogResult.None;
				this.IDC_Done.Text = "Done";
				this.IDC_ViewErrorLog.Enabled = true;
			}
			else
			{
				// The checkbox state reaches the caller only through DialogResult: Cancel if
				// ticked, OK if not.
				if( this.IDC_ViewErrorLog.Checked )
					this.DialogResult = DialogResult.Cancel;
				this.Close();
			}
		}
	}
}
