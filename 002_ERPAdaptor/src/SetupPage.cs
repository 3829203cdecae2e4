/*
 * The frame shared by the setup wizard pages: a heading and description above the page's own
 * controls, and Back, Next and Cancel below. SetupFrameHandler shows and hides the pages; the
 * buttons call its handlers directly (the BaseEventInterface events can be raised only by that
 * class itself). Next first asks the page to take its input (LeavePage); a page refreshes what it
 * shows each time it becomes visible (EnterPage). The connector chosen on the driver page is shared
 * by all pages of the wizard.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ERPAdaptor
{
    public class SetupPage : BaseEventInterface
    {
        protected ERPAdaptor framework;
        protected static ConnectorFacade connector;
        private System.Collections.Generic.List<Form> disabledByDialog = new System.Collections.Generic.List<Form>();

        protected Label IDC_Heading;
        protected Label IDC_Description;
        protected Button IDC_Back;
        protected Button IDC_Next;
        protected Button IDC_Cancel;

        public SetupPage(ERPAdaptor framework)
        {
            this.framework = framework;
            InitializeComponent();
        }

        /// <summary>
        /// Runs each time the page is shown.
        /// </summary>
        protected virtual void EnterPage()
        {
        }

        /// <summary>
        /// Takes the page's input; false keeps the wizard on this page.
        /// </summary>
        protected virtual bool LeavePage()
        {
            return true;
        }

        /// <summary>
        /// Puts the chosen back office's name into a text.
        /// </summary>
        protected string Brand(string text)
        {
            return (text ?? string.Empty).Replace("%BackOfficeName%", connector != null ? connector.BackOfficeName : Branding.BackOfficeName);
        }

        private void SetupPage_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                if (this.Modal)
                {
                    foreach (Form form in Application.OpenForms)
                        if (form != this && !form.Enabled)
                            disabledByDialog.Add(form);
                }
                Run(new MethodInvoker(EnterPage));
            }
            else if (this.Modal)
            {
                // Hiding the first page ends its ShowDialog. Mono then leaves the windows that
                // ShowDialog disabled disabled (.NET enables them again itself).
                foreach (Form form in disabledByDialog)
                    form.Enabled = true;
                disabledByDialog.Clear();
            }
        }

        private void IDC_Next_Click(object sender, EventArgs e)
        {
            Run(delegate { if (LeavePage()) SetupFrameHandler.OnNext(this, EventArgs.Empty); });
        }

        private void IDC_Back_Click(object sender, EventArgs e)
        {
            Run(delegate { SetupFrameHandler.OnBack(this, EventArgs.Empty); });
        }

        private void IDC_Cancel_Click(object sender, EventArgs e)
        {
            Run(delegate { SetupFrameHandler.OnCancel(this, EventArgs.Empty); });
        }

        /// <summary>
        /// A failing step is reported to the user and the wizard stays where it is.
        /// </summary>
        private void Run(MethodInvoker step)
        {
            try
            {
                step();
            }
            catch (Exception ex)
            {
                if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
                MessageBox.Show(this, ex.Message, rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void InitializeComponent()
        {
            Label line = new Label();
            this.IDC_Heading = new Label();
            this.IDC_Description = new Label();
            this.IDC_Back = new Button();
            this.IDC_Next = new Button();
            this.IDC_Cancel = new Button();
            this.SuspendLayout();

            this.IDC_Heading.Font = new Font(this.Font, FontStyle.Bold);
            this.IDC_Heading.Location = new Point(12, 12);
            this.IDC_Heading.Size = new Size(496, 20);

            this.IDC_Description.Location = new Point(12, 36);
            this.IDC_Description.Size = new Size(496, 42);

            line.BorderStyle = BorderStyle.Fixed3D;
            line.Location = new Point(12, 318);
            line.Size = new Size(496, 2);

            this.IDC_Back.Location = new Point(265, 328);
            this.IDC_Back.Size = new Size(75, 23);
            this.IDC_Back.Text = "< &Back";
            this.IDC_Back.Click += new EventHandler(this.IDC_Back_Click);

            this.IDC_Next.Location = new Point(346, 328);
            this.IDC_Next.Size = new Size(75, 23);
            this.IDC_Next.Text = "&Next >";
            this.IDC_Next.Click += new EventHandler(this.IDC_Next_Click);

            this.IDC_Cancel.Location = new Point(433, 328);
            this.IDC_Cancel.Size = new Size(75, 23);
            this.IDC_Cancel.Text = rm.GetString("Cancel");
            this.IDC_Cancel.Click += new EventHandler(this.IDC_Cancel_Click);

            this.AcceptButton = this.IDC_Next;
            this.ClientSize = new Size(520, 363);
            this.ControlBox = false;
            this.Controls.AddRange(new Control[] { this.IDC_Heading, this.IDC_Description, line, this.IDC_Back, this.IDC_Next, this.IDC_Cancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = rm.GetString("SetupWizardTitle");
            this.TopMost = true;
            this.VisibleChanged += new EventHandler(this.SetupPage_VisibleChanged);
            this.ResumeLayout(false);
        }
    }
}
