using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml;
using System.Reflection;
using System.Resources;
using System.IO;

using Act.Framework.BusinessLink;
using Act.Shared.Windows.Forms;
using Act.Shared.Win32;
using Act.Shared.Collections;
using System.Threading;

namespace ERPAdaptor
{
    /// <summary>
    /// Test step-by-step the process that Framework does when launching the CCA,
    /// with Connect, Load/Launch QB, confirm it is open, and can do a query.
    /// </summary>
    internal class SetupConnectionTester
    {
        // Declarations for ShowWindow(nCmdShow) to see each window
        private const int SW_MINIMIZE = 6;
        private const int SW_MAXIMIZE = 3;
        private const int SW_RESTORE = 9;

        private ERPAdaptor erpAdaptor = null;
        private ConnectorFacade connector = null;
        private ResourceManager resourceMessages;

        private bool isCancelling = false;

        internal enum ConnectionTestingSteps
        {
            CompanyFile = 0,
            QbProcess = 1,
            QbConnect = 2,
            QbQuery = 3
        };

        internal enum ConnectionTestingStepStatus
        {
            Begin = 0,
            Complete = 1,
            Fail = 2,
            Skip = 3
        };

        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// The total number of steps in this tester
        /// </summary>
        public int StepCount
        {
            get
            {
                return Enum.GetValues(typeof(ConnectionTestingSteps)).Length;
            }
        }

        /// <summary>
        /// Constructor for tester
        /// </summary>
        /// <param name="erpAdaptor"></param>
        /// <param name="connector"></param>
        internal SetupConnectionTester(ERPAdaptor erpAdaptor, ConnectorFacade connector)
        {
            this.erpAdaptor = erpAdaptor;
            this.connector = connector;

            resourceMessages = new ResourceManager("ERPAdaptor.ERPStrings",
                System.Reflection.Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Called by the ThreadBlockProgress during Cancel button of the Progress Bar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal void Events_Canceled(object sender, ThreadStageEventArgs args)
        {
            // We handle what we need to do
            this.isCancelling = true;
        }

        /// <summary>
        /// Called by the ThreadBlockProgress during Cancel button of the Progress Bar
        /// When this event is called, the ProgressBar is still up (not closed) so it
        /// might be a good idea to ask for a confirm on cancel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal void Events_CancelThreadStage(object sender, CancelThreadedProgressEventArgs args)
        {
            this.isCancelling = true;
        }

        /// <summary>
        /// Run an individual step in the connection testing.
        /// This method is _not_ in the calling process so it must handle its
        /// own exceptions.
        /// </summary>
        /// <param name="step"></param>
        /// <returns>true for pass, false for fail</returns>
        internal bool RunStep(int step)
        {
            bool isOK = true;

            if (step >= this.StepCount || step < 0) return false;

            try
            {
                // Based on the step (which is the enum value) run the next function
                switch (step)
                {
                    case (int)ConnectionTestingSteps.CompanyFile:
                        isOK = System.IO.File.Exists(this.connector.ConnectionString);
                        // Slow down the process so the user can see the colors change
                        if (!this.isCancelling) Thread.Sleep(300);
                        break;
                    case (int)ConnectionTestingSteps.QbProcess:
                        isOK = this.CheckQbProcess();
                        break;
                    case (int)ConnectionTestingSteps.QbConnect:
                        isOK = this.AttemptQbConnect();
                        // Slow down the process so the user can see the colors change
                        if (!this.isCancelling) Thread.Sleep(300);
                        break;
                    case (int)ConnectionTestingSteps.QbQuery:
                        isOK = this.AttemptQbQuery();
                        // Slow down the process so the user can see the colors change
                        if (!this.isCancelling) Thread.Sleep(300);
                        break;
                }
            }
            catch (Exception ex)
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(ex);
                }

                return false;
            }

            return isOK;
        }

        /// <summary>
        /// Get the descripive message for a step (and its status)
        /// </summary>
        /// <param name="step"></param>
        /// <param name="stepStatus"></param>
        /// <returns></returns>
        internal string GetProgressMessage(int step, ConnectionTestingStepStatus stepStatus)
        {
            if (step >= this.StepCount) return string.Empty;

            string statusKey = string.Format("QBConnectionTest-Step{0}-{1}", step, stepStatus.ToString());
            return resourceMessages.GetString(statusKey);
        }

        /// <summary>
        /// Get the message which describes why a CCA connection failure could take place.
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        internal string GetCauseMessage(int step)
        {
            if (step >= this.StepCount) return string.Empty;

            return GetDiagMessage(step, "Causes");
        }

        /// <summary>
        /// Get the diagnostic message which describes a solution for the given failure
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        internal string GetSolutionMessage(int step)
        {
            if (step >= this.StepCount) return string.Empty;

            return GetDiagMessage(step, "Solutions");
        }

        /// <summary>
        /// Common method to get Diag Messages
        /// </summary>
        /// <param name="step"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private string GetDiagMessage(int step, string type)
        {
            if (step >= this.StepCount) return string.Empty;

            string statusKey = string.Format("QBConnectionTest-Step{0}-Diag-{1}", step, type);
            return resourceMessages.GetString(statusKey);
        }

        /// <summary>
        /// Find the process, if not running, start it.
        /// </summary>
        /// <returns></returns>
        private bool CheckQbProcess()
        {
            try
            {
                // If we were canceled, forget it and return true
                if (this.isCancelling) return true;

                bool isLoaded = false;
                // This is the online case, it will be ON and we only need to do the query (and that will logon if need be)
                if (this.FindQBProcess(false) && this.Logon())
                {
                    isLoaded = this.AttemptQbQuery();
                }

                // We loaded have a successful query, return that info
                if (isLoaded) return isLoaded;

                // If we cancalled, return
                if (this.isCancelling) return true;

                // If QB is running, but doesn't belong to CCA, kill it and start another
                this.FindQBProcess(true);

                // If we cancalled, return
                if (this.isCancelling) return true;

                // Startup QB
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = this.connector.ConnectionString;
                    p.Start();
                }

                Thread.Sleep(10000); // sleep 10 secs to allow for process loading to get on screen
                Process qp = this.GetQBProcess();
                SetForegroundWindow(qp.MainWindowHandle);

                if (!this.isCancelling) Thread.Sleep(10000); // sleep 10 secs so the person knows XX is going to happen

                // If we cancalled, return
                if (this.isCancelling) return true;

                // Now, when we return to the main testing process, we can continue anyway
                ShowWindow(qp.MainWindowHandle, SW_MINIMIZE); // minimize so we can handle the next section more easily

                // Check one last time
                return this.FindQBProcess(false);
            }
            catch (Exception ex)
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(ex);
                }

                return false;
            }

        }

        /// <summary>
        /// Get the name of the company file as the CCA would view it
        /// </summary>
        /// <param name="companyfile"></param>
        /// <returns></returns>
        private string GetCompanyNameFromFile(string companyfile)
        {
            if (!System.IO.File.Exists(companyfile)) return null;

            System.IO.FileInfo fi = new System.IO.FileInfo(companyfile);

            // modify name to make sure it has same case as original CCA to allow for comparision later
            string name = fi.Name.ToLower();
            return name.Replace(".qbw", string.Empty);
        }
        
        /// <summary>
        /// Emulate the search process for loading QB in Framework
        /// </summary>
        /// <param name="killit"></param>
        /// <returns></returns>
        private bool FindQBProcess(bool killit)
        {
            bool isLoaded = false;

            Process p = this.GetQBProcess();

            if (p != null)
            {
                isLoaded = true;
                // Kill it if you want, if your searching for a _new_ QB window, you want to get rid of the old one.
                if (killit) p.Kill(); 
            }

            return isLoaded;
        }

        /// <summary>
        /// Replicates the search Framework does to load QB. Specifically: iterate through the 
        /// GetProcesses looking for a valid main handle and and a 'qbw32' application
        /// </summary>
        /// <returns>Null for no QB loaded, a reference to the QB process</returns>
        private Process GetQBProcess()
        {
            // If any processes are found, this is set to that process, else Null
            Process retVal = null;
            // Get the currently running processes, and see if we have already started QB
            Process[] allProcesses = Process.GetProcesses();
            for (int i = 0; i < allProcesses.Length; i++)
            {
                if (allProcesses[i].MainWindowHandle != IntPtr.Zero && allProcesses[i].ProcessName.ToLower() == "qbw32")
                {
                    // Found one!
                    retVal = allProcesses[i];
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// CCA attempts to connect
        /// </summary>
        /// <returns></returns>
        private bool AttemptQbConnect()
        {
            // If we were canceled, forget it and return true
            if (this.isCancelling) return true;

            return this.Logon();
        }

        private XmlDocument CreateConnectDocument()
        {
            XMLUtilities xml = erpAdaptor.BusinessLink.XMLUtilities;
            XmlDocument doc = xml.GetResourcedDoc("CONNECTION");

            try
            {
                XmlNode connectorNode = doc.SelectSingleNode("Connection/CONNECTORID");
                connectorNode.InnerText = connector.ConnectorID.ToString();

                XmlNode connectionNode = doc.SelectSingleNode("Connection/ConnectionInformation");
                connectionNode.SelectSingleNode("DATABASE").InnerText =
                    connector.Connector.Credentials.DatabaseName;
                connectionNode.SelectSingleNode("CONNECTION_STRING").InnerText =
                    connector.Connector.Credentials.ConnectionString;

                this.ActToActInitialization(connectionNode);

                return doc;
            }
            catch
            {
                return new XmlDocument();
            }
        }

        private void ActToActInitialization(XmlNode root)
        {
            XmlNode cspNode = root.SelectSingleNode("CONNECTION_STRING_PARMS");
            cspNode.Attributes.GetNamedItem("PARM1").InnerText = connector.Connector.Credentials.Parm1;
            cspNode.Attributes.GetNamedItem("PARM2").InnerText = connector.Connector.Credentials.Parm2;
        }

        /// <summary>
        /// Take the CCA, LOGIN, and ask for the enterprise and the database
        /// </summary>
        /// <returns></returns>
        private bool Logon()
        {
            MethodInfo setMethod = null;
            bool success = false;

            XmlDocument requestDoc = this.CreateConnectDocument();

            // If we were canceled, forget it and return true
            if (this.isCancelling) return true;

            if (requestDoc.SelectSingleNode("Connection") == null)
            {
                MessageBox.Show("Could not create Connection document");
                return false;
            }

            // Initialize PARM4 to 'false' don't create the database, just try logging in.
            requestDoc.SelectSingleNode("//CONNECTION_STRING_PARMS").Attributes["PARM4"].Value = "false";

            // Send the request message
            success = InterAppMessageHandler.PostMessage(ref setMethod,
                (int)InterAppMessageHandler.msgEnum["SEND_CONNECT_TO_BACKOFFICE"],
                ref requestDoc,
                connector.ConnectorID.ToString(),
                (int)InterAppMessageHandler.msgEnum["BACKOFFICE_ONLINE"]);

            // If we were canceled, forget it and return true
            if (this.isCancelling) return true;

            if (success)
            {
                XmlDocument cci = connector.ConnectorInfo;
                if (!connector.Connector.BrandingInfo.Equals(cci))
                {
                    // If we were canceled, forget it and return true
                    if (this.isCancelling) return true;

                    connector.Connector.BrandingInfo.Initialize(cci);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// From the methods launched when the CCA is started, ask for a Logon, but don't display anything.
        /// </summary>
        /// <returns></returns>
        private bool AttemptQbQuery()
        {
            bool success = false;

            XMLUtilities xml = erpAdaptor.BusinessLink.XMLUtilities;

            XmlDocHelper xmlHelper = new XmlDocHelper(ERPAdaptor.Instance());

            try
            {
                // If we were canceled, forget it and return true
                if (this.isCancelling) return true;
                
                XmlDocument requestDoc = xml.GetResourcedDoc("CURRENT_DRIVER");
                MethodInfo setMethod = null;
                success = InterAppMessageHandler.PostMessage(ref setMethod,
                    (int)InterAppMessageHandler.msgEnum["CHECK_BACKOFFICE_ONLINE_STATUS"],
                    ref requestDoc,
                    connector.ConnectorID.ToString(),
                    (int)InterAppMessageHandler.msgEnum["BACKOFFICE_ONLINE"]);
                
                // If we were canceled, forget it and return true
                if (this.isCancelling) return true;

                if (success)
                {
                    Object backOfficeUI = new Object();
                    requestDoc = xmlHelper.CreateCustomerCountQueryDocument(connector);
                    if (requestDoc != null)
                    {
                        // If we were canceled, forget it and return true
                        if (this.isCancelling) return true;

                        success = InterAppMessageHandler.PostMessage(ref setMethod,
                            (int)InterAppMessageHandler.msgEnum["GET_BACK_OFFICE_UI_METHOD"],
                            ref requestDoc,
                            connector.ConnectorID.ToString(),
                            ref backOfficeUI,
                            (int)InterAppMessageHandler.msgEnum["RETURN_BACK_OFFICE_UI_METHOD"]);

                        // If we were canceled, forget it and return true
                        if (this.isCancelling) return true;

                        if (success && setMethod != null)
                        {
                            Type boType = backOfficeUI.GetType();
                            PropertyInfo boPropInfo = boType.GetProperty("CallingAssembly");
                            Object boPropValue = boPropInfo.GetValue(backOfficeUI, null);

                            // If we were canceled, forget it and return true
                            if (this.isCancelling) return true;

                            DialogResult dr = (DialogResult)setMethod.Invoke(boPropValue, new Object[] { requestDoc });
                            if (dr != DialogResult.OK)
                            {
                                success = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(ex);
                }

                return false;
            }

            return success;
        }
    }
}
