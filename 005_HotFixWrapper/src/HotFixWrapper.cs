/*
 * The disclaimer window shown when the hotfix runs with a window. OK runs the hotfix tasks for the
 * chosen install or uninstall, with their progress window, and Cancel closes without doing
 * anything.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace HotFixWrapper
{
    public class HotFixWrapper : Form
    {
        /// <summary>
        /// Inside this namespace HotFixWrapper.Properties.Resources starts from this class, so the
        /// name is passed on here to the resources class.
        /// </summary>
        internal static class Properties { internal class Resources : global::HotFixWrapper.Properties.Resources { } }

        private bool install;

        private Label label1;
        private Label label2;
        private Button OKBtn;
        private Button CancelBtn;

        public HotFixWrapper(bool install)
        {
            this.install = install;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.OKBtn = new Button();
            this.CancelBtn = new Button();
            this.SuspendLayout();

            this.label1.Location = new Point(12, 12);
            this.label1.Size = new Size(370, 60);
            this.label1.Text = Properties.Resources.DisclaimerText1;

            this.label2.Location = new Point(12, 76);
            this.label2.Size = new Size(370, 40);
            this.label2.Text = Properties.Resources.DisclaimerText2;

            this.OKBtn.Location = new Point(226, 124);
            this.OKBtn.Size = new Size(75, 23);
            this.OKBtn.Text = Properties.Resources.OKBtn;
            this.OKBtn.Click += new EventHandler(this.OKBtn_Click);

            this.CancelBtn.Location = new Point(307, 124);
            this.CancelBtn.Size = new Size(75, 23);
            this.CancelBtn.Text = Properties.Resources.CancelBtn;
            this.CancelBtn.Click += new EventHandler(this.CancelBtn_Click);

            this.AcceptButton = this.OKBtn;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new Size(394, 159);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.CancelBtn);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = new Icon(new MemoryStream(Properties.Resources.hotfix));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Properties.Resources.DisclaimerTitle;
            this.ResumeLayout(false);
        }

        private void OKBtn_Click(object sender, EventArgs e)
        {
            // Run ends with Application.Exit only when it gets to the end, so the window closes
            // itself for the paths that return early.
            new HotFixTasks().Run(install, false);
            this.Close();
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
