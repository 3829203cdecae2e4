/*
 * Stand-in for Decrypt.Shim, the installer's registration page (a COM object of the installer that
 * cannot be had here). It shows a window with a serial field and Back / Next / Cancel. It validates
 * no serial, so it never reports completion: Back returns 2, anything else 0.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Decrypt
{
    public class Shim
    {
        public long ShowDialog(int parentWindow)
        {
            using (Form page = new Form())
            {
                page.Text = "Registration";
                page.ClientSize = new Size(360, 130);
                page.FormBorderStyle = FormBorderStyle.FixedDialog;
                page.StartPosition = FormStartPosition.CenterScreen;
                Label label = new Label { Text = "Serial number:", Location = new Point(12, 20), AutoSize = true };
                TextBox serial = new TextBox { Name = "serial", Location = new Point(110, 17), Width = 235 };
                Button back = new Button { Name = "back", Text = "< Back", Location = new Point(108, 90), DialogResult = DialogResult.Retry };
                Button next = new Button { Name = "next", Text = "Next >", Location = new Point(188, 90), DialogResult = DialogResult.OK };
                Button cancel = new Button { Name = "cancel", Text = "Cancel", Location = new Point(272, 90), DialogResult = DialogResult.Cancel };
                page.Controls.AddRange(new Control[] { label, serial, back, next, cancel });
                page.AcceptButton = next;
                page.CancelButton = cancel;
                return page.ShowDialog() == DialogResult.Retry ? 2 : 0;
            }
        }
    }
}
