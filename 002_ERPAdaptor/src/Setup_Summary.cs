/*
 * Last setup page: the chosen back office, company file and update settings. Finish makes the
 * connector the active one, saves it with its credentials, preferences and field map, and makes it
 * the current connector; SetupFrameHandler then closes the wizard and connects to it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ERPAdaptor
{
    public class Setup_Summary : SetupPage
    {
        private TextBox IDC_Summary;

        public Setup_Summary(ERPAdaptor framework) : base(framework)
        {
            this.IDC_Summary = new TextBox();
            this.IDC_Summary.Location = new Point(12, 84);
            this.IDC_Summary.Multiline = true;
            this.IDC_Summary.ReadOnly = true;
            this.IDC_Summary.Size = new Size(496, 224);
            this.Controls.Add(this.IDC_Summary);
            this.IDC_Heading.Text = rm.GetString("UpdateReview");
            this.IDC_Next.Text = rm.GetString("Finish");
        }

        protected override void EnterPage()
        {
            var prefs = connector.Connector.Credentials.PrefCollection;
            string rule = (string)prefs[rm.GetString("SYNC_CONFLICT_RULE")];
            // Shown as on the link behaviour page, where an unknown rule selects the first one.
            int ruleIndex = System.Array.FindIndex(Setup_LinkBehavior.ruleKeys, key => rm.GetString(key) == rule);
            string ruleText = rm.GetString(Setup_LinkBehavior.ruleTextKeys[System.Math.Max(ruleIndex, 0)]);

            IDC_Description.Text = Brand(rm.GetString("SetupWizardImport"));
            IDC_Summary.Text = Brand(string.Join("\r\n\r\n", new string[] {
                rm.GetString("BackOfficeNameField") + " " + connector.BackOfficeName,
                rm.GetString("DBPreference") + " " + connector.ConnectionString,
                rm.GetString((string)prefs[rm.GetString("LINK")] == rm.GetString("AUTO") ? "LinkAllowsSync" : "LinkNoSync"),
                ruleText }));
        }

        protected override bool LeavePage()
        {
            framework.ConnectorList.MakeSelectedConnectorActive(connector);
            if (!connector.Save(true))
            {
                MessageBox.Show(this, Brand(rm.GetString("StartError")), rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            this.EntityID = connector.EntityID;
            framework.CurrentConnector = connector;
            if (this.StartAutoUpdate)
                framework.StartAutoUpdateThread();
            return true;
        }
    }
}
