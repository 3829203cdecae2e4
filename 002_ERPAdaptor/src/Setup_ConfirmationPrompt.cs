/*
 * A Yes/No question that stays above the setup wizard's topmost pages. No is the default answer.
 */
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace ERPAdaptor
{
    public class Setup_ConfirmationPrompt : Form
    {
        /// <summary>
        /// The constructor is private, so each prompt is made through PromptModal and disposed
        /// there.
        /// </summary>
        private Setup_ConfirmationPrompt(string caption, string text, Icon icon)
        {
            ResourceManager rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
            PictureBox picture = new PictureBox();
            Label message = new Label();
            Button yes = new Button();
            Button no = new Button();

            picture.Location = new Point(12, 12);
            picture.Size = new Size(32, 32);
            // A null icon leaves the picture box empty.
            picture.Image = icon != null ? icon.ToBitmap() : null;
            message.Location = new Point(56, 12);
            message.Size = new Size(300, 60);
            message.Text = text;

            // Because each button has a DialogResult, a click ends ShowDialog with that value and
            // no click handler is needed.
            yes.DialogResult = DialogResult.Yes;
            yes.Location = new Point(200, 80);
            yes.Size = new Size(75, 23);
            yes.Text = rm.GetString("Yes");
            no.DialogResult = DialogResult.No;
            no.Location = new Point(281, 80);
            no.Size = new Size(75, 23);
            no.Text = rm.GetString("No");

            // Both Enter and Esc answer No.
            this.AcceptButton = no;
            this.CancelButton = no;
            this.ClientSize = new Size(368, 115);
            this.ControlBox = false;
            this.Controls.AddRange(new Control[] { picture, message, yes, no });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = caption;
            this.TopMost = true;
            // Focus also starts on No, so a key press does not reach Yes by default.
            this.ActiveControl = no;
        }

        public static DialogResult PromptModal(Form parent, string caption, string text, Icon icon)
        {
            using (Setup_ConfirmationPrompt prompt = new Setup_ConfirmationPrompt(caption, text, icon))
            {
                // The result is read before the using block disposes the form.
                return prompt.ShowDialog(parent);
            }
        }
    }
}
