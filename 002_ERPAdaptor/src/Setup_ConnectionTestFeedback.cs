/*
 * Shown after a failed connection test step: the likely causes and what to do about them. Retry
 * runs the test again; Go on (OK) leaves the setup page despite the failed test; Stop (Cancel)
 * keeps the wizard on the page. The answer is kept in Choice for the page to read.
 */
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace ERPAdaptor
{
    public class Setup_ConnectionTestFeedback : Form
    {
        /// <summary>
        /// The answer given the last time the feedback was closed.
        /// </summary>
        internal static DialogResult Choice = DialogResult.None;

        public Setup_ConnectionTestFeedback(string cause, string solution)
        {
            ResourceManager rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
            Label causeHeading = new Label();
            Label causeText = new Label();
            Label solutionHeading = new Label();
            Label solutionText = new Label();
            Button retry = new Button();
            Button goOn = new Button();
            Button stop = new Button();

            causeHeading.Font = new Font(this.Font, FontStyle.Bold);
            causeHeading.Location = new Point(12, 12);
            causeHeading.Size = new Size(436, 18);
            causeHeading.Text = "Possible causes";
            causeText.Location = new Point(12, 32);
            causeText.Size = new Size(436, 80);
            causeText.Text = cause;

            solutionHeading.Font = causeHeading.Font;
            solutionHeading.Location = new Point(12, 118);
            solutionHeading.Size = new Size(436, 18);
            solutionHeading.Text = "What to do";
            solutionText.Location = new Point(12, 138);
            solutionText.Size = new Size(436, 80);
            solutionText.Text = solution;

            retry.DialogResult = DialogResult.Retry;
            retry.Location = new Point(211, 228);
            retry.Size = new Size(75, 23);
            retry.Text = "&Retry";
            goOn.DialogResult = DialogResult.OK;
            goOn.Location = new Point(292, 228);
            goOn.Size = new Size(75, 23);
            goOn.Text = "&Go on";
            stop.DialogResult = DialogResult.Cancel;
            stop.Location = new Point(373, 228);
            stop.Size = new Size(75, 23);
            stop.Text = rm.GetString("Stop");

            this.AcceptButton = retry;
            this.CancelButton = stop;
            this.ClientSize = new Size(460, 263);
            this.Controls.AddRange(new Control[] { causeHeading, causeText, solutionHeading, solutionText, retry, goOn, stop });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = rm.GetString("QBTestPanelTitle");
            this.TopMost = true;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Choice = this.DialogResult;
            base.OnFormClosed(e);
        }
    }
}
