/*
 * Setup page for how linked records are updated, kept in the connector's preferences: LINK is AUTO
 * (the timed update runs) or MANUAL, and SYNC_CONFLICT_RULE says which way records are updated and
 * which side wins when both changed: TWOWAYBO, TWOWAYACT, ONEWAYBO or ONEWAYACT. The resource
 * values of these names are what is stored.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ERPAdaptor
{
    public class Setup_LinkBehavior : SetupPage
    {
        /// <summary>
        /// ruleKeys, ruleTextKeys and IDC_Rules line up by index, and Setup_Summary reads both
        /// arrays the same way, so reordering one array means reordering all of them.
        /// </summary>
        internal static readonly string[] ruleKeys = { "TWOWAYBO", "TWOWAYACT", "ONEWAYBO", "ONEWAYACT" };
        internal static readonly string[] ruleTextKeys = { "UseBackOffice", "UseFrontOffice", "ToAct", "FromAct" };

        private RadioButton IDC_Auto;
        private RadioButton IDC_Manual;
        /// <summary>
        /// The length of 4 must match the two rule arrays, because both loops index those arrays
        /// with it.
        /// </summary>
        private RadioButton[] IDC_Rules = new RadioButton[4];

        public Setup_LinkBehavior(ERPAdaptor framework) : base(framework)
        {
            // Each group box forms its own radio group, so one update choice and one rule choice
            // can be checked at the same time.
            GroupBox when = new GroupBox();
            GroupBox direction = new GroupBox();
            this.IDC_Auto = new RadioButton();
            this.IDC_Manual = new RadioButton();

            when.Location = new Point(12, 84);
            when.Size = new Size(496, 72);
            when.Text = rm.GetString("UpdateLink");
            this.IDC_Auto.Location = new Point(12, 18);
            this.IDC_Auto.Size = new Size(476, 22);
            this.IDC_Manual.Location = new Point(12, 42);
            this.IDC_Manual.Size = new Size(476, 22);
            when.Controls.Add(this.IDC_Auto);
            when.Controls.Add(this.IDC_Manual);

            direction.Location = new Point(12, 164);
            direction.Size = new Size(496, 120);
            direction.Text = rm.GetString("UpdateBothDirections");
            for (int i = 0; i < IDC_Rules.Length; i++)
            {
                IDC_Rules[i] = new RadioButton();
                // Buttons are stacked 24 pixels apart. For example, i = 3 gives y = 90, which
                // still fits inside the 120-pixel box.
                IDC_Rules[i].Location = new Point(12, 18 + 24 * i);
                IDC_Rules[i].Size = new Size(476, 22);
                direction.Controls.Add(IDC_Rules[i]);
            }

            this.Controls.Add(when);
            this.Controls.Add(direction);
            this.IDC_Heading.Text = rm.GetString("SetupWizardLinkAct");
        }

        protected override void EnterPage()
        {
            var prefs = connector.Connector.Credentials.PrefCollection;
            IDC_Auto.Text = Brand(rm.GetString("LinkAllowsSync"));
            IDC_Manual.Text = Brand(rm.GetString("LinkNoSync"));
            // Any stored LINK value other than the AUTO resource value, including a missing one,
            // selects Manual.
            IDC_Auto.Checked = (string)prefs[rm.GetString("LINK")] == rm.GetString("AUTO");
            IDC_Manual.Checked = !IDC_Auto.Checked;

            string rule = (string)prefs[rm.GetString("SYNC_CONFLICT_RULE")];
            // The first rule is checked as a default. A matching stored rule then takes over,
            // because checking it unchecks the others in the same group, so an unknown or missing
            // rule leaves TWOWAYBO selected.
            IDC_Rules[0].Checked = true;
            for (int i = 0; i < IDC_Rules.Length; i++)
            {
                IDC_Rules[i].Text = Brand(rm.GetString(ruleTextKeys[i]));
                if (rule == rm.GetString(ruleKeys[i]))
                    IDC_Rules[i].Checked = true;
            }
        }

        protected override bool LeavePage()
        {
            var prefs = connector.Connector.Credentials.PrefCollection;
            // The resource value is stored, not the key name, which matches how EnterPage compares
            // it.
            string link = rm.GetString(IDC_Auto.Checked ? "AUTO" : "MANUAL");
            string rule = string.Empty;
            // Only one button in the group can be checked. Because EnterPage always checks one,
            // rule is left empty only if this runs without EnterPage.
            for (int i = 0; i < IDC_Rules.Length; i++)
            {
                if (IDC_Rules[i].Checked)
                    rule = rm.GetString(ruleKeys[i]);
            }
            // The flag is only set here, never cleared, so a change made on any visit keeps it
            // set.
            if ((string)prefs[rm.GetString("LINK")] != link || (string)prefs[rm.GetString("SYNC_CONFLICT_RULE")] != rule)
                this.IsBehaviorDirty = true;
            prefs[rm.GetString("LINK")] = link;
            prefs[rm.GetString("SYNC_CONFLICT_RULE")] = rule;
            // This records whether the timed update was chosen, alongside the stored LINK value.
            this.StartAutoUpdate = IDC_Auto.Checked;
            return true;
        }
    }
}
