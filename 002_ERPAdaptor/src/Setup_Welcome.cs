/*
 * First page of the setup wizard: what the wizard will do. There is no page to go back to.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ERPAdaptor
{
    public class Setup_Welcome : SetupPage
    {
        public Setup_Welcome(ERPAdaptor framework) : base(framework)
        {
            Label introduction = new Label();
            introduction.Location = new Point(12, 84);
            introduction.Size = new Size(496, 224);
            introduction.Text = rm.GetString("SetupWizardIntroduction");
            this.Controls.Add(introduction);

            this.IDC_Heading.Text = rm.GetString("SetupWizardTitle");
            this.IDC_Back.Enabled = false;
        }
    }
}
