/*
 * Modal introduction window with an OK button and a "don't remind me again" checkbox. Each
 * checkbox toggle raises the static RemindMeEvent with Visible set to the checked state, so
 * ImportDialog saves the preference immediately rather than on close. Its title is branded at
 * load.
 */
namespace ERPAdaptor
{
    using System;
    using System.Drawing;
    using System.Resources;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class ImportIntroductionDialog : System.Windows.Forms.Form
    {
        private ERPAdaptor ERPAdaptor;

        public delegate void RemindMe(object sender, RemindMeArgs e);
        /// <summary>
        /// Shared by all instances. On static accessors, Synchronized locks on the type, so
        /// concurrent subscribes and unsubscribes do not lose delegates.
        /// </summary>
        private static RemindMe remindMeHandlers;
        public static event RemindMe RemindMeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { remindMeHandlers+=value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { remindMeHandlers-=value; }
        }
 
        private void IDC_DontRemindMeChkBx_CheckedChanged(object sender, EventArgs e)
        {
            RemindMeArgs rma = new RemindMeArgs();
            // Visible carries the checkbox state, so true means do not show the intro again.
            rma.Visible = this.IDC_DontRemindMeChkBx.Checked;
            // With no subscribers the toggle has no effect.
            if(remindMeHandlers != null)
                remindMeHandlers(sender, rma);

        }
        /// <summary>
        /// The adaptor is kept only so Load can brand the title.
        /// </summary>
        public ImportIntroductionDialog(ERPAdaptor ERPAdaptor)
        {
            InitializeComponent();
            this.ERPAdaptor = ERPAdaptor;
        }
        private void ImportIntroductionDialog_Load(object sender, EventArgs e)
        {
            this.Text = this.ERPAdaptor.BrandingManager.OemBrandString(this.Text);

        }

        
        private void IDC_OK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportIntroductionDialog));
            this.IDC_DontRemindMeChkBx = new System.Windows.Forms.CheckBox();
            this.IDC_OK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // IDC_DontRemindMeChkBx
            // 
            this.IDC_DontRemindMeChkBx.AutoSize = true;
            this.IDC_DontRemindMeChkBx.Location = new System.Drawing.Point(12, 121);
            this.IDC_DontRemindMeChkBx.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.IDC_DontRemindMeChkBx.Name = "IDC_DontRemindMeChkBx";
            this.IDC_DontRemindMeChkBx.Size = new System.Drawing.Size(131, 17);
            this.IDC_DontRemindMeChkBx.TabIndex = 0;
            this.IDC_DontRemindMeChkBx.Text = "&Don't remind me again";
            this.IDC_DontRemindMeChkBx.UseVisualStyleBackColor = true;
            this.IDC_DontRemindMeChkBx.CheckedChanged += new System.EventHandler(this.IDC_DontRemindMeChkBx_CheckedChanged);
            // 
            // IDC_OK
            // 
            this.IDC_OK.Location = new System.Drawing.Point(302, 118);
            this.IDC_OK.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.IDC_OK.Name = "IDC_OK";
            this.IDC_OK.Size = new System.Drawing.Size(56, 23);
            this.IDC_OK.TabIndex = 1;
            this.IDC_OK.Text = "&OK";
            this.IDC_OK.UseVisualStyleBackColor = true;
            this.IDC_OK.Click += new System.EventHandler(this.IDC_OK_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 11);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(349, 91);
            this.label1.TabIndex = 2;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // ImportIntroductionDialog
            // 
            this.AcceptButton = this.IDC_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 150);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.IDC_OK);
            this.Controls.Add(this.IDC_DontRemindMeChkBx);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportIntroductionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "%ProductName% - Import Accounting Records";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ImportIntroductionDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox IDC_DontRemindMeChkBx;
        private System.Windows.Forms.Button IDC_OK;
        private System.Windows.Forms.Label label1;
    }
}
