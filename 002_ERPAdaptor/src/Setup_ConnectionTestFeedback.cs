/*
 * Shown after a failed connection test step: the likely causes and what to do about them. Retry
 * runs the test again; OK leaves it failed.
 */
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace ERPAdaptor
{
    public class Setup_ConnectionTestFeedback : Form
    {
        public Setup_ConnectionTestFeedback(string cause, string solution)
        {
            ResourceManager rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
            Label causeHeading = new Label();
            Label causeText = new Label();
            Label solutionHeading = new Label();
            Label solutionText = new Label();
            Button retry = new Button();
            Button close = new Button();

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
            retry.Location = new Point(292, 228);
            retry.Size = new Size(75, 23);
            retry.Text = "&Retry";
            close.DialogResult = DialogResult.OK;
            close.Location = new Point(373, 228);
            close.Size = new Size(75, 23);
            close.Text = rm.GetString("OK");

            this.AcceptButton = retry;
            this.CancelButton = close;
            this.ClientSize = new Size(460, 263);
            this.Controls.AddRange(new Control[] { causeHeading, causeText, solutionHeading, solutionText, retry, close });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = rm.GetString("QBTestPanelTitle");
            this.TopMost = true;
        }
    }
}
