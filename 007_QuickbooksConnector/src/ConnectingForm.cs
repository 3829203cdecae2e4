/*
 * Shows a fixed, always-on-top 300 by 80 box with no control box, whose single label fills it and
 * asks the user to wait.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QuickbooksConnector
{
    /// <summary>
    /// Shown, without waiting, while QuickbooksConnection opens a session with QuickBooks.
    /// </summary>
    public class ConnectingForm : Form
    {
        private Label MessageLabel;

        public ConnectingForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.MessageLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // MessageLabel
            // 
            this.MessageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Text = "Connecting to QuickBooks, please wait...";
            this.MessageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ConnectingForm
            // 
            this.ClientSize = new System.Drawing.Size(300, 80);
            this.ControlBox = false;
            this.Controls.Add(this.MessageLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ConnectingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QuickBooks";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
