/*
 * Asks whether to stop a running import and writes the answer to the parent ImportProgress's
 * DialogExitStatus before the form disposes itself. OK and Cancel set a flag and call the
 * FormClosing handler directly. Closing with the window button reaches the same handler with
 * neither flag set. Only OK with the stop option chosen gives a value other than None: Abort when
 * the log box is also ticked, otherwise Cancel.
 */
using System;
using System.Windows.Forms;

namespace ERPAdaptor
{
    public partial class CancelImportOptionsDialog : Form
    {
        TransactionLog log = null;
        /// <summary>
        /// Set by the button handlers so the closing handler can tell which way the dialog was
        /// left.
        /// </summary>
        bool bOKClicked = false;
        bool bCancelClicked = false;

        ImportProgress parent = null;

        public CancelImportOptionsDialog(ImportProgress parent, TransactionLog log)
        {
            InitializeComponent();
            this.log = log;
            this.parent = parent;
        }

        private void CancelImportOptionsDialog_Load(object sender, EventArgs e)
        {
            // The log box starts disabled and is enabled only while the stop option is selected.
            IDC_ViewImportLog.Enabled = false;
            
            // Force it to be ontop of every thing else
            TopMost = true;
            this.BringToFront();
        }

        private void IDC_OK_Click(object sender, EventArgs e)
        {
            bOKClicked = true;
            System.Windows.Forms.FormClosingEventArgs ev = new System.Windows.Forms.FormClosingEventArgs(CloseReason.None, true);
            // Runs the closing logic directly; the handler ends with Dispose, which takes the form
            // down.
            CancelImportOptionsDialog_FormClosing(this, ev);
        }

        private void IDC_Yes_CheckedChanged(object sender, EventArgs e)
        {
            if (IDC_Yes.Checked == true)
            {
                IDC_ViewImportLog.Enabled = true;
            }
            else
            {
                // Deselecting leaves any tick in place, but the closing handler reads the box only
                // when the stop option is selected.
                IDC_ViewImportLog.Enabled = false;
            }
        }

        private void IDC_ViewImportLog_CheckedChanged(object sender, EventArgs e)
        {
            if (IDC_ViewImportLog.Checked == true)
            {
                // Opens the log as soon as the box is ticked, not when OK is pressed.
                log.ViewLog();
            }
        }

        private void IDC_CANCEL_Click(object sender, EventArgs e)
        {
            bCancelClicked = true;
            System.Windows.Forms.FormClosingEventArgs ev = new System.Windows.Forms.FormClosingEventArgs(CloseReason.None, true);
            CancelImportOptionsDialog_FormClosing(this, ev);
        }
 
        private void CancelImportOptionsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!bCancelClicked && !bOKClicked )
            {
                // Then user closed window with close winodw button
                // Nothing will be done
                parent.DialogExitStatus = DialogResult.None;
            }
            else if (bCancelClicked)
            {
                // Nothing will be done
                parent.DialogExitStatus = DialogResult.None;
            }
            else if ((bOKClicked) && (IDC_Yes.Checked))
            {
                if( IDC_ViewImportLog.Checked )
                {
                    parent.DialogExitStatus = DialogResult.Abort;
                }
                else
                {
                    parent.DialogExitStatus = DialogResult.Cancel;
                }
            }
            else
            {
                // Nothing will be done = continue
                parent.DialogExitStatus = DialogResult.None;
            }
            this.Dispose();
        }
    }
}
