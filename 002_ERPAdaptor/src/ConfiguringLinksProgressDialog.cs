/*
 * Displays a fixed-size notice that links are being configured; it holds one label and has no
 * control box or buttons, so closing it is left to the code that shows it.
 */
using Act.Framework.BusinessLink;//ERP Types

using System.Reflection;//Assembly(GetCodebase)

using System.Threading;//threading(for background processing), Thread
using System.Drawing;//Icon

using System.Windows.Forms;//FORM

using System.Xml;//XML Utilities

#region ERPClientAPI USINGS

using Act.Shared;
using Act.Framework.BusinessLink.Synchronization;
using Act.Framework.BusinessLink.LinkConnector;

using ERPAdaptor.Diagnostics;

using Act.Shared.Collections;


#endregion

namespace ERPAdaptor
{
    public class ConfiguringLinksProgressDialog : Form
    {
        #region Control Declarations

        private System.ComponentModel.IContainer components = null;
        private Label label1;

        #endregion

        public ConfiguringLinksProgressDialog()
        {
            InitializeComponent();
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

        /// <summary>
        /// The label text, the form caption and all sizes come from the form's resource file
        /// through ApplyResources, so wording and layout are changed there.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfiguringLinksProgressDialog));
            label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            label1.UseCompatibleTextRendering = true;
            // 
            // ConfiguringLinksProgressDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ConfiguringLinksProgressDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
