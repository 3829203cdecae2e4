/*
 * Progress of loading back-office records for an import, shown while BackOfficeRecordImport
 * fetches them batch by batch. The window runs on the pool thread that shows it; UpdateProgressBar
 * and CloseDialog are called from other pool threads and pass themselves to that thread. Each
 * update advances the bar by one batch. The handle is made in the constructor, so the form can take
 * BeginInvoke as soon as it exists.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace ERPAdaptor
{
    public class PreFilterLoadProgress : Form
    {
        private ERPAdaptor framework;
        private int batchSize;
        private ProgressBar IDC_Progress;
        private Label IDC_Status;

        public PreFilterLoadProgress(ERPAdaptor framework, int batchSize)
        {
            this.framework = framework;
            this.batchSize = batchSize;
            InitializeComponent();
            IntPtr handle = this.Handle;
        }

        /// <summary>
        /// Sets the number of records the bar runs to.
        /// </summary>
        public void InitializeMax(int max)
        {
            IDC_Progress.Maximum = Math.Max(max, 1);
        }

        public void UpdateProgressBar()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(UpdateProgressBar));
                return;
            }
            IDC_Progress.Value = Math.Min(IDC_Progress.Value + batchSize, IDC_Progress.Maximum);
        }

        public void CloseDialog()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(CloseDialog));
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            ResourceManager rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
            this.IDC_Status = new Label();
            this.IDC_Progress = new ProgressBar();
            this.SuspendLayout();

            this.IDC_Status.Location = new Point(12, 12);
            this.IDC_Status.Size = new Size(360, 20);
            this.IDC_Status.Text = rm.GetString("LoadingData");

            this.IDC_Progress.Location = new Point(12, 38);
            this.IDC_Progress.Size = new Size(360, 20);
            this.IDC_Progress.Maximum = 100;

            this.ClientSize = new Size(384, 72);
            this.ControlBox = false;
            this.Controls.Add(this.IDC_Status);
            this.Controls.Add(this.IDC_Progress);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = framework.BrandingManager.OemBrandString(rm.GetString("ImportMessageBoxCaption"));
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
