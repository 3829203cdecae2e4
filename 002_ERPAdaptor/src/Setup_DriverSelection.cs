/*
 * Setup page for the back office: which connector to link through, what it says about itself, and
 * its company file. The company file is chosen in the connector's own logon window (the UI method
 * it returns for a Connection document); the answer becomes the connector's credentials. Next runs
 * the connection test; a failed test shows its feedback, where the user goes on or stops here; a
 * cancelled test goes on.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace ERPAdaptor
{
    public class Setup_DriverSelection : SetupPage
    {
        private ComboBox IDC_Drivers;
        private Label IDC_DriverInfo;
        private TextBox IDC_CompanyFile;
        private Button IDC_Browse;

        /// <summary>
        /// The base constructor has already built the frame, so InitializeControls can add to it
        /// and set IDC_Heading.
        /// </summary>
        public Setup_DriverSelection(ERPAdaptor framework) : base(framework)
        {
            InitializeControls();
            // The field is static, so this choice is shared by every page of the wizard. It is
            // reset to the framework's current connector each time this page is built.
            connector = framework.CurrentConnector;
            foreach (ConnectorFacade cf in framework.ConnectorList.DriverBindingList)
            {
                // A connector whose branding fails is still listed; the failure is only traced.
                try
                {
                    cf.InitializeBranding();
                }
                catch (Exception ex)
                {
                    if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
                }
                IDC_Drivers.Items.Add(cf);
                // With no current connector, the first listed one becomes the choice.
                if (connector == null)
                    connector = cf;
            }
            // The selection is set before the handler is attached, so the initial choice does not
            // set IsDriverDirty.
            IDC_Drivers.SelectedItem = connector;
            IDC_Drivers.SelectedIndexChanged += new EventHandler(this.IDC_Drivers_SelectedIndexChanged);
            ShowDriver();
        }

        private void ShowDriver()
        {
            // With an empty connector list the page stays blank.
            if (connector == null)
                return;
            // Both properties take the same value, the connector's EntityID.
            this.BackOfficeID = connector.EntityID;
            this.EntityID = connector.EntityID;
            // The connector describes itself in RTF; only its text is shown. RTF is 7-bit: a character
            // beyond ASCII goes in as \uN? (read raw, it comes out as "?").
            using (RichTextBox rtf = new RichTextBox())
            {
                try
                {
                    rtf.Rtf = @"{\rtf1 " + Regex.Replace(connector.DriverConfigInfoBlock, @"[^\x00-\x7F]", m => "\\u" + (short)m.Value[0] + "?") + "}";
                    IDC_DriverInfo.Text = rtf.Text.Replace("\t", "  ");
                }
                catch (ArgumentException)
                {
                    // If the RTF is rejected, the raw block is shown instead.
                    IDC_DriverInfo.Text = connector.DriverConfigInfoBlock;
                }
            }
            IDC_CompanyFile.Text = connector.ConnectionString;
        }

        private void IDC_Drivers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the selection replaces the shared connector and marks the driver as
            // changed.
            connector = (ConnectorFacade)IDC_Drivers.SelectedItem;
            this.IsDriverDirty = true;
            ShowDriver();
        }

        private void IDC_Browse_Click(object sender, EventArgs e)
        {
            if (connector == null)
                return;
            XmlDocument doc = connector.ConnectionInfo;
            MethodInfo logon = null;
            object message = null;
            // The request carries the connector's ConnectionInfo document and ID. If it fails or
            // returns no method, Browse does nothing.
            if (!InterAppMessageHandler.PostMessage(ref logon, (int)InterAppMessageHandler.msgEnum["GET_BACK_OFFICE_UI_METHOD"], ref doc,
                    connector.ConnectorID.ToString(), ref message, (int)InterAppMessageHandler.msgEnum["RETURN_BACK_OFFICE_UI_METHOD"]) || logon == null)
                return;

            // The instance the logon method runs on comes from the returned message's
            // CallingAssembly property, read by reflection.
            object backOffice = message.GetType().GetProperty("CallingAssembly").GetValue(message, null);
            // The array is kept so that parameters[0] can be read after the call. Invoke writes a
            // by-ref argument back into this array, so a replaced document is picked up.
            object[] parameters = { doc };
            DialogResult result;
            // The page drops TopMost so the logon window can appear above it; the finally block
            // restores TopMost even if the call throws.
            SetupFrameHandler.SetCurrentFormTopMost(false);
            try
            {
                result = (DialogResult)logon.Invoke(backOffice, parameters);
            }
            finally
            {
                SetupFrameHandler.SetCurrentFormTopMost(true);
            }
            // Any result other than OK leaves the credentials and the page unchanged.
            if (result == DialogResult.OK)
            {
                connector.Connector.InitializeCredentials((XmlDocument)parameters[0]);
                this.IsDriverDirty = true;
                ShowDriver();
            }
        }

        protected override bool LeavePage()
        {
            // Without a connector the wizard stays on this page.
            if (connector == null)
                return false;
            // An empty connection string means no company file has been chosen yet, so the page
            // shows an error and keeps the wizard here.
            if (string.IsNullOrEmpty(connector.ConnectionString))
            {
                MessageBox.Show(this, Brand(rm.GetString("PageConnectionError")), rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            // A failed test returns Abort whatever was answered in its feedback.
            return SetupFrameHandler.CheckConnectionSettings(this, framework, connector) != DialogResult.Abort
                || Setup_ConnectionTestFeedback.Choice == DialogResult.OK;
        }

        private void InitializeControls()
        {
            Label driverLabel = new Label();
            Label fileLabel = new Label();
            this.IDC_Drivers = new ComboBox();
            this.IDC_DriverInfo = new Label();
            this.IDC_CompanyFile = new TextBox();
            this.IDC_Browse = new Button();

            driverLabel.Location = new Point(12, 87);
            driverLabel.Size = new Size(136, 18);
            driverLabel.Text = rm.GetString("BackOfficeNameField");
            // Each item is a ConnectorFacade, and the list shows its BackOfficeName property.
            this.IDC_Drivers.DisplayMember = "BackOfficeName";
            // DropDownList allows only the listed connectors, never typed text.
            this.IDC_Drivers.DropDownStyle = ComboBoxStyle.DropDownList;
            this.IDC_Drivers.Location = new Point(154, 84);
            this.IDC_Drivers.Size = new Size(240, 21);

            this.IDC_DriverInfo.BorderStyle = BorderStyle.Fixed3D;
            this.IDC_DriverInfo.Location = new Point(12, 114);
            this.IDC_DriverInfo.Size = new Size(496, 120);

            fileLabel.Location = new Point(12, 249);
            fileLabel.Size = new Size(136, 18);
            fileLabel.Text = rm.GetString("DBPreference");
            this.IDC_CompanyFile.Location = new Point(154, 246);
            this.IDC_CompanyFile.Size = new Size(273, 21);
            // The company file changes only through Browse, which updates the credentials and then
            // redraws the page.
            this.IDC_CompanyFile.ReadOnly = true;
            this.IDC_Browse.Location = new Point(433, 245);
            this.IDC_Browse.Size = new Size(75, 23);
            this.IDC_Browse.Text = "B&rowse...";
            this.IDC_Browse.Click += new EventHandler(this.IDC_Browse_Click);

            this.Controls.AddRange(new Control[] { driverLabel, this.IDC_Drivers, this.IDC_DriverInfo, fileLabel, this.IDC_CompanyFile, this.IDC_Browse });
            this.IDC_Heading.Text = rm.GetString("DriverChange");
        }
    }
}
