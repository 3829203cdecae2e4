/*
 * Progress of creating the ticked back-office records as contacts. The bar follows the statistics
 * the back-office framework broadcasts (InterAppMessageHandler.IncrementImportProgress, raised on
 * the messaging thread and passed to this form's thread); each broadcast is also written to the
 * import log. ImportDone, posted when the records are loaded, completes the bar and enables Done,
 * which closes with OK so the caller runs its clean-up. Stop opens CancelImportOptionsDialog,
 * which writes its answer to DialogExitStatus; Cancel or Abort there closes this form with Cancel.
 * The handle is made in the constructor, so the form can take BeginInvoke as soon as it exists.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace ERPAdaptor
{
    public class ImportProgress : Form
    {
        private ERPAdaptor framework;
        private ResourceManager rm;
        private TransactionLog log;
        private System.IO.TextWriter logWriter;
        private bool logOpen;
        private DialogResult dialogExitStatus = DialogResult.None;
        private Label IDC_Total;
        private Label IDC_Status;
        private ProgressBar IDC_Progress;
        private Button IDC_Stop;
        private Button IDC_Done;

        /// <summary>
        /// The choice made in CancelImportOptionsDialog: None to go on, Cancel to stop, Abort to
        /// stop after viewing the log.
        /// </summary>
        public DialogResult DialogExitStatus
        {
            get { return dialogExitStatus; }
            set { dialogExitStatus = value; }
        }

        public ImportProgress(ERPAdaptor framework, int count)
        {
            this.framework = framework;
            rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
            InitializeComponent();
            IDC_Total.Text = string.Format(rm.GetString("ImportTotalCount"), count);
            IDC_Progress.Maximum = Math.Max(count, 1);

            log = new TransactionLog(framework);
            logWriter = log.CreateLog(this.Text, "ImportTransactions.htm");
            logOpen = true;

            InterAppMessageHandler.IncrementImportProgress += new InterAppMessageHandler.UpdateImportProgress(OnImportProgress);
            IntPtr handle = this.Handle;
        }

        private void OnImportProgress(object sender, ImportProgressArgs args)
        {
            if (this.IsHandleCreated)
                this.BeginInvoke(new InterAppMessageHandler.UpdateImportProgress(ShowProgress), new object[] { sender, args });
        }

        private void ShowProgress(object sender, ImportProgressArgs args)
        {
            if (args.TotalRecords > 0)
                IDC_Progress.Maximum = args.TotalRecords;
            IDC_Progress.Value = Math.Min(args.Current + args.Failed, IDC_Progress.Maximum);
            IDC_Status.Text = string.Format(rm.GetString("ImportCountStatus"), args.Current, args.TotalRecords, args.Failed);
            if (logOpen)
                logWriter.WriteLine(IDC_Status.Text + "<br>");
        }

        public void ImportDone()
        {
            IDC_Progress.Value = IDC_Progress.Maximum;
            IDC_Status.Text = rm.GetString("ImportComplete");
            CloseLog();
            IDC_Stop.Enabled = false;
            IDC_Done.Enabled = true;
            IDC_Done.Focus();
        }

        private void CloseLog()
        {
            if (logOpen)
            {
                logOpen = false;
                log.CloseLog();
            }
        }

        private void IDC_Stop_Click(object sender, EventArgs e)
        {
            new CancelImportOptionsDialog(this, log).ShowDialog(this);
            if (dialogExitStatus == DialogResult.Cancel || dialogExitStatus == DialogResult.Abort)
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        private void ImportProgress_FormClosed(object sender, FormClosedEventArgs e)
        {
            InterAppMessageHandler.IncrementImportProgress -= new InterAppMessageHandler.UpdateImportProgress(OnImportProgress);
            CloseLog();
        }

        private void InitializeComponent()
        {
            this.IDC_Total = new Label();
            this.IDC_Status = new Label();
            this.IDC_Progress = new ProgressBar();
            this.IDC_Stop = new Button();
            this.IDC_Done = new Button();
            this.SuspendLayout();

            this.IDC_Total.Location = new Point(12, 12);
            this.IDC_Total.Size = new Size(360, 18);

            this.IDC_Progress.Location = new Point(12, 36);
            this.IDC_Progress.Size = new Size(360, 20);

            this.IDC_Status.Location = new Point(12, 62);
            this.IDC_Status.Size = new Size(360, 18);
            this.IDC_Status.Text = rm.GetString("ImportCurrentCount");

            this.IDC_Stop.Location = new Point(216, 90);
            this.IDC_Stop.Size = new Size(75, 23);
            this.IDC_Stop.Text = rm.GetString("Stop");
            this.IDC_Stop.Click += new EventHandler(this.IDC_Stop_Click);

            this.IDC_Done.DialogResult = DialogResult.OK;
            this.IDC_Done.Enabled = false;
            this.IDC_Done.Location = new Point(297, 90);
            this.IDC_Done.Size = new Size(75, 23);
            this.IDC_Done.Text = rm.GetString("ImportDone");

            this.AcceptButton = this.IDC_Done;
            this.ClientSize = new Size(384, 125);
            this.ControlBox = false;
            this.Controls.Add(this.IDC_Total);
            this.Controls.Add(this.IDC_Progress);
            this.Controls.Add(this.IDC_Status);
            this.Controls.Add(this.IDC_Stop);
            this.Controls.Add(this.IDC_Done);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = framework.BrandingManager.OemBrandString(rm.GetString("ImportMessageBoxCaption"));
            this.TopMost = true;
            this.FormClosed += new FormClosedEventHandler(this.ImportProgress_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
