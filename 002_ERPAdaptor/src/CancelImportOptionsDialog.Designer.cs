namespace ERPAdaptor
{
    partial class CancelImportOptionsDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CancelImportOptionsDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.IDC_ViewImportLog = new System.Windows.Forms.CheckBox();
            this.IDC_OK = new System.Windows.Forms.Button();
            this.IDC_Yes = new System.Windows.Forms.RadioButton();
            this.IDC_Continue = new System.Windows.Forms.RadioButton();
            this.IDC_CANCEL = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.UseCompatibleTextRendering = true;
            // 
            // IDC_ViewImportLog
            // 
            resources.ApplyResources(this.IDC_ViewImportLog, "IDC_ViewImportLog");
            this.IDC_ViewImportLog.Name = "IDC_ViewImportLog";
            this.IDC_ViewImportLog.UseVisualStyleBackColor = true;
            this.IDC_ViewImportLog.CheckedChanged += new System.EventHandler(this.IDC_ViewImportLog_CheckedChanged);
            // 
            // IDC_OK
            // 
            resources.ApplyResources(this.IDC_OK, "IDC_OK");
            this.IDC_OK.Name = "IDC_OK";
            this.IDC_OK.UseVisualStyleBackColor = true;
            this.IDC_OK.Click += new System.EventHandler(this.IDC_OK_Click);
            // 
            // IDC_Yes
            // 
            resources.ApplyResources(this.IDC_Yes, "IDC_Yes");
            this.IDC_Yes.Name = "IDC_Yes";
            this.IDC_Yes.TabStop = true;
            this.IDC_Yes.UseVisualStyleBackColor = true;
            this.IDC_Yes.CheckedChanged += new System.EventHandler(this.IDC_Yes_CheckedChanged);
            // 
            // IDC_Continue
            // 
            resources.ApplyResources(this.IDC_Continue, "IDC_Continue");
            this.IDC_Continue.Name = "IDC_Continue";
            this.IDC_Continue.TabStop = true;
            this.IDC_Continue.UseVisualStyleBackColor = true;
            // 
            // IDC_CANCEL
            // 
            resources.ApplyResources(this.IDC_CANCEL, "IDC_CANCEL");
            this.IDC_CANCEL.Name = "IDC_CANCEL";
            this.IDC_CANCEL.UseVisualStyleBackColor = true;
            this.IDC_CANCEL.Click += new System.EventHandler(this.IDC_CANCEL_Click);
            // 
            // CancelImportOptionsDialog
            // 
            this.AcceptButton = this.IDC_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.IDC_CANCEL;
            this.Controls.Add(this.IDC_CANCEL);
            this.Controls.Add(this.IDC_OK);
            this.Controls.Add(this.IDC_ViewImportLog);
            this.Controls.Add(this.IDC_Yes);
            this.Controls.Add(this.IDC_Continue);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CancelImportOptionsDialog";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CancelImportOptionsDialog_FormClosing);
            this.Load += new System.EventHandler(this.CancelImportOptionsDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox IDC_ViewImportLog;
        private System.Windows.Forms.Button IDC_OK;
        private System.Windows.Forms.RadioButton IDC_Yes;
        private System.Windows.Forms.RadioButton IDC_Continue;
        private System.Windows.Forms.Button IDC_CANCEL;
    }
}
