namespace QBActivityPlugin
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Shown by the activity generator while a scheduling run takes longer than a few seconds; the
	/// generator steps IDC_progressBar once a second.
	/// </summary>
	public class ActivityTransactionProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.ProgressBar IDC_progressBar;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ActivityTransactionProgress()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			this.label1 = new System.Windows.Forms.Label();
			this.IDC_progressBar = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(296, 20);
			this.label1.Text = "Scheduling activities from the accounting transactions...";
			// 
			// IDC_progressBar
			// 
			this.IDC_progressBar.Location = new System.Drawing.Point(12, 40);
			this.IDC_progressBar.Name = "IDC_progressBar";
			this.IDC_progressBar.Size = new System.Drawing.Size(296, 20);
			this.IDC_progressBar.Step = 1;
			// 
			// ActivityTransactionProgress
			// 
			this.ClientSize = new System.Drawing.Size(320, 72);
			this.ControlBox = false;
			this.Controls.Add(this.IDC_progressBar);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActivityTransactionProgress";
			this.ShowInTaskbar = false;
			this.Text = "Schedule Activities";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
