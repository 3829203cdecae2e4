/*
 * Runs the back-office logon behind a progress form and reports the outcome as the form's
 * DialogResult. The Load handler starts Logon on a background thread. It then keeps the UI thread
 * in a one-second polling loop that pumps messages, advances the bar and gives up after about two
 * minutes. Logon and the Cancel button reach that loop only through the bLogonCompleted and
 * canceled flags. Logon fills a resource XML template from the connector's credentials, posts it
 * and, on success, refreshes the connector's branding information.
 */
using System;
using Act.Framework.BusinessLink;//ERP Types

using System.Reflection;//Assembly(GetCodebase)

using System.Threading;//threading(for background processing), Thread
using System.Drawing;//Icon

using System.Windows.Forms;//FORM

using System.Xml;//XML Utilities

#region ERPClientAPI USINGS

using Act.Shared;
using Act.Framework.BusinessLink.Synchronization;
using Act.Framework.BusinessLink.LinkConnector;

using ERPAdaptor.Diagnostics;

using Act.Shared.Collections;


#endregion

namespace ERPAdaptor
{
    public class ConnectingDialog : Form
    {
        #region declarations

        private ERPAdaptor framework;
        private ConnectorFacade connector;
        /// <summary>
        /// Set only by the logon thread on success; it ends the polling loop in OnLoad, and it
        /// alone decides whether the result is OK.
        /// </summary>
        private bool bLogonCompleted = false;
        /// <summary>
        /// Set by the Cancel button, by the timeout in OnLoad and by Logon on failure; any of these
        /// ends the polling loop.
        /// </summary>
        private bool canceled = false;

        #endregion

        #region Control Declarations

        private System.ComponentModel.IContainer components = null;
        private Label ConnectingLabel;
        private ProgressBar IDC_LOGIN_PROGRESS;
        private Button IDC_CANCEL;

        #endregion

        public ConnectingDialog(ERPAdaptor framework, ConnectorFacade connector)
        {
            this.framework = framework;
            this.connector = connector;
            InitializeComponent();

            // The resource text carries a %BackOfficeName% placeholder that is replaced with the
            // connector's product name.
            this.ConnectingLabel.Text = this.ConnectingLabel.Text.Replace("%BackOfficeName%", connector.BrandingProductName);

        }

        private void OnLoad(object sender, EventArgs e)
        {

            IDC_LOGIN_PROGRESS.Step = 1;

            Thread logonThread = new Thread(new ThreadStart(this.Logon));
            logonThread.IsBackground = true;

            //Change thread priority to highest to prevent create from timing out
            logonThread.Priority = ThreadPriority.Highest;

            this.IDC_LOGIN_PROGRESS.Step = 1;
            this.IDC_LOGIN_PROGRESS.Minimum = 1;
            this.IDC_LOGIN_PROGRESS.Maximum = 120;

            // While logon runs, the form stays behind other windows; it is raised and made topmost
            // again once the loop ends.
            this.TopMost = false;

            this.SendToBack();

            logonThread.Start();

            //wait for logon to complete
            while (!bLogonCompleted && !canceled)
            {
                //sleep per loop
                Thread.Sleep(1000);

                // The UI thread is held in this loop, so pumping messages here is what lets a
                // Cancel click reach IDC_CANCEL_Click and lets the form repaint.
                Application.DoEvents();

                //let user see progress bar move
                IDC_LOGIN_PROGRESS.PerformStep();

                //Cancel if we make it onto the last tick (anything > 120 seconds is too long to wait)
                if (IDC_LOGIN_PROGRESS.Value >= IDC_LOGIN_PROGRESS.Maximum)
                {
                    // With Minimum 1, Step 1 and Maximum 120, the bar climbs from 1 and reaches
                    // 120 after 119 one-second ticks.
                    canceled = true;
                }
            }

            this.BringToFront();
            this.TopMost = true;


            //don't close because this is the start-up form for the entire adaptor.
            if (bLogonCompleted)
                this.DialogResult = DialogResult.OK;
            else
                this.DialogResult = DialogResult.Cancel;

        }

        #region LOGON

        /// <summary>
        /// Runs on the background thread and reports only through the two flags, so every path must
        /// set one of them or the loop waits for the timeout.
        /// </summary>
        private void Logon()
        {

            MethodInfo lastMethod = null;
            bool bLogon = false;

            XmlDocument xmlConnection = CreateConnectDocument();

            // CreateConnectDocument returns an empty document when filling the template fails, so
            // a missing Connection root marks that failure.
            if (xmlConnection.SelectSingleNode("Connection") == null)
            {
                MessageBox.Show("Could not create Connection document");
                bLogonCompleted = false;
                canceled = true;

                return;
            }

            //Post a message and wait for a reply
            bLogon = InterAppMessageHandler.PostMessage(ref lastMethod,
                (int)InterAppMessageHandler.msgEnum["SEND_CONNECT_TO_BACKOFFICE"],
                ref xmlConnection,
                connector.ConnectorID.ToString(),
                (int)InterAppMessageHandler.msgEnum["BACKOFFICE_ONLINE"]);

            //only get branding information if sucesfull logon
            if (bLogon && !canceled)
            {
                XmlDocument ConnectorDoc = connector.ConnectorInfo;

                // Branding is reinitialized only when it differs from the connector information
                // just read.
                if (!connector.Connector.BrandingInfo.Equals(ConnectorDoc))
                    connector.Connector.BrandingInfo.Initialize(ConnectorDoc);

                // This is set after the branding refresh, so the polling loop ends only once that
                // refresh is done.
                bLogonCompleted = true;
            }
            else
                this.canceled = true;
        }
        #endregion

        private void IDC_CANCEL_Click(object sender, EventArgs e)
        {
            this.canceled = true;
        }

        private XmlDocument CreateConnectorDoc()
        {
            XMLUtilities xmlUtilities = framework.BusinessLink.XMLUtilities;
            return xmlUtilities.GetResourcedDoc("CONNECTOR_INFO");
        }

        /// <summary>
        /// Fills the CONNECTION template with the connector ID, database name, connection string
        /// and two parameters. Any missing node throws inside the try, and the catch turns that
        /// into an empty document instead of an exception.
        /// </summary>
        private XmlDocument CreateConnectDocument()
        {
            XMLUtilities xmlUtilities = framework.BusinessLink.XMLUtilities;
            XmlDocument doc = xmlUtilities.GetResourcedDoc("CONNECTION");

            try
            {
                XmlNode theNode = doc.SelectSingleNode("Connection/CONNECTORID");
                theNode.InnerText = connector.ConnectorID.ToString();

                XmlNode ConnInfo = doc.SelectSingleNode("Connection/ConnectionInformation");
                ConnInfo.SelectSingleNode("DATABASE").InnerText = connector.Connector.Credentials.DatabaseName;
                ConnInfo.SelectSingleNode("CONNECTION_STRING").InnerText = connector.Connector.Credentials.ConnectionString;

                ActToActInitialization(ConnInfo); // only affects Act!
            }
            catch
            {
                return new XmlDocument();
            }
            return doc;
        }

        /// <summary>
        /// Throws when CONNECTION_STRING_PARMS or its PARM1 or PARM2 attribute is absent; the
        /// caller's catch handles that.
        /// </summary>
        private void ActToActInitialization(XmlNode root)
        {
            XmlNode theNode = root.SelectSingleNode("CONNECTION_STRING_PARMS");

            theNode.Attributes.GetNamedItem("PARM1").InnerText = connector.Connector.Credentials.Parm1;
            theNode.Attributes.GetNamedItem("PARM2").InnerText = connector.Connector.Credentials.Parm2;

            return;
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// IDC_CANCEL is also the form's CancelButton, so pressing Esc clicks it and sets the
        /// canceled flag the same way.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectingDialog));
            this.ConnectingLabel = new System.Windows.Forms.Label();
            this.IDC_LOGIN_PROGRESS = new System.Windows.Forms.ProgressBar();
            this.IDC_CANCEL = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ConnectingLabel
            // 
            resources.ApplyResources(this.ConnectingLabel, "ConnectingLabel");
            this.ConnectingLabel.Name = "ConnectingLabel";
            // 
            // IDC_LOGIN_PROGRESS
            // 
            resources.ApplyResources(this.IDC_LOGIN_PROGRESS, "IDC_LOGIN_PROGRESS");
            this.IDC_LOGIN_PROGRESS.Name = "IDC_LOGIN_PROGRESS";
            // 
            // IDC_CANCEL
            // 
            this.IDC_CANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.IDC_CANCEL, "IDC_CANCEL");
            this.IDC_CANCEL.Name = "IDC_CANCEL";
            this.IDC_CANCEL.UseVisualStyleBackColor = true;
            this.IDC_CANCEL.Click += new System.EventHandler(this.IDC_CANCEL_Click);
            // 
            // ConnectingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.IDC_CANCEL;
            this.Controls.Add(this.IDC_CANCEL);
            this.Controls.Add(this.IDC_LOGIN_PROGRESS);
            this.Controls.Add(this.ConnectingLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectingDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            // Shown, not Load: the logon loop runs with the window on screen (during Load it is not yet shown).
            this.Shown += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
