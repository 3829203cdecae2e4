/*
 * The progress window HotFixTasks shows while it works; it sets the label text and moves the bar
 * itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HotFixWrapper
{
    public class PBar : Form
    {
        /// <summary>
        /// Both controls are internal, so HotFixTasks in this assembly can set the text and move
        /// the bar directly. With ControlBox off, the window has no close button.
        /// </summary>
        internal Label label1;
        internal ProgressBar progressBar1;

        public PBar()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.progressBar1 = new ProgressBar();
            this.SuspendLayout();

            this.label1.Location = new Point(12, 12);
            this.label1.Size = new Size(320, 20);

            this.progressBar1.Location = new Point(12, 38);
            this.progressBar1.Size = new Size(320, 23);

            this.ClientSize = new Size(344, 73);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Properties.Resources.ActTitle;
            this.ResumeLayout(false);
        }
    }
}
