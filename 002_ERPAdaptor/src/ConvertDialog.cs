/*
 * Shows a progress form while Convert runs on a background thread, then reports the outcome as the
 * form's DialogResult. The Shown handler starts the thread and polls the bConvertComplete flag
 * once per second, advancing the bar as time passes. Convert sets that flag to end the wait. The
 * result is OK when bConvertSuccess is true and Cancel otherwise. ConversionErrorText hands the
 * ConvertResults string to the caller.
 */
using System;
using System.Text;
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
    public class ConvertDialog : Form
    {
        #region declarations

        private ERPAdaptor framework;
        private Guid DBID;
        private bool bConvertComplete = false;
        private bool bConvertSuccess = false;

        #endregion

        #region Control Declarations

        private System.ComponentModel.IContainer components = null;
        private ProgressBar ConvertProgressBar;
        private Label label1;

        #endregion

        public string ConversionErrorText { get { return ConvertResults; } }
        private string ConvertResults = string.Empty;

        public ConvertDialog(ERPAdaptor Framework, Guid BackOfficeID)
        {
            this.framework = Framework;
            this.DBID = BackOfficeID;


            InitializeComponent();
        }


        private void OnLoad(object sender, EventArgs e)
        {
            this.BringToFront();
            this.TopMost = true;
        }

        #region Convert

        /// <summary>
        /// Runs on the thread started in ConvertDialog_Shown; setting bConvertComplete is what
        /// releases the polling loop there.
        /// </summary>
        private void Convert()
        {

            bConvertComplete = true;

        }
        #endregion

        private void ConvertProgressBar_Click(object sender, EventArgs e)
        {

        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void ConvertDialog_Shown(object sender, EventArgs e)
        {

            this.BringToFront();
            this.TopMost = true;

            int iTime = 0;

            // When the flag is already set, no thread is started and the result is decided
            // straight away.
            if (this.bConvertComplete == false)
            {
                Thread convertThread = new Thread(new ThreadStart(this.Convert));

                //Change thread priority to highest to prevent create from timing out
                convertThread.Priority = ThreadPriority.Highest;
             
                // Two steps of 5 move the bar up 10 before the work starts, and Refresh paints
                // that at once.
                this.ConvertProgressBar.Step = 5;
                this.ConvertProgressBar.PerformStep();
                this.ConvertProgressBar.PerformStep();

                this.Refresh();

                // The loop below ends only when bConvertComplete becomes true; it pumps no
                // messages, so the bar is repainted through Refresh.
                convertThread.Start();

                //wait for conversion to complete
                while (!this.bConvertComplete)
                {
                    iTime = iTime + 1;
                    //sleep per loop
                    Thread.Sleep(1000);

                    //let user see progress bar move 
                    if (iTime % 5 == 0)
                    {
                        // Every fifth one-second tick adds another 5, so after ten seconds the bar
                        // stands 20 above where it started.
                        this.ConvertProgressBar.PerformStep();
                        this.Refresh();
                    }
                }


            } // End 'if bConvertComplete'

            //don't close because this is the start-up form for the entire adaptor.
            if(this.bConvertSuccess)
                this.DialogResult = DialogResult.OK;
            else
                this.DialogResult = DialogResult.Cancel;
        }
        
        #region Windows Form Designer generated code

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertDialog));
            this.ConvertProgressBar = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // ConvertProgressBar
            // 
            resources.ApplyResources(this.ConvertProgressBar, "ConvertProgressBar");
            this.ConvertProgressBar.Name = "ConvertProgressBar";
            this.ConvertProgressBar.Click += new System.EventHandler(this.ConvertProgressBar_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // ConvertDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ConvertProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ConvertDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Shown += new System.EventHandler(this.ConvertDialog_Shown);
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
