/*
 * Acts as the plugin object the host application loads, and as a static singleton through which
 * the other classes reach shared services. The constructor reads the installed version and path
 * from the registry, sets the UI culture from the host's config file and turns tracing on or off
 * from registry settings. OnLoad then caches the ActApplication and builds the message handlers
 * and XmlHelper, so members that use ActApp, MessageHandler or XMLHelper need OnLoad to have run
 * first. The refresh methods pause the calling thread and queue schema reloads, view refreshes and
 * contact-list refreshes through ActApp.BeginInvoke. OnUnLoad removes event subscriptions, stops
 * the auto-update thread and closes the shared trace log.
 */
using System;
using System.Windows.Forms;
using System.Data;

using System.IO;
using System.Globalization;
using System.Resources;

using System.Xml;
using Act.UI;
using Microsoft.Win32;

using Act.Framework ;
using Act.Framework.BusinessLink;
using Act.Framework.BusinessLink.Synchronization;
using Act.Framework.BusinessLink.LinkConnector;
using Act.Shared.Collections;
using ERPAdaptor.Diagnostics ;

using System.Reflection;
using System.Security.Permissions;
using System.Xml.XPath;



namespace ERPAdaptor
{
    /// <summary>
    /// Summary description for Plugin.
    /// </summary>
	public class ERPAdaptor : IPlugin
	{
        /// <summary>
        /// OpCO trace
        /// </summary>
        private static bool bOpCoTrace = false;
        /// <summary>
        /// TraceListener for Plugin logging
        /// </summary>
        private static ERPTraceListener traceLog;

        System.Resources.ResourceManager errorRM;

        private string strExceptionErrorMsg = "";

        private static string strLogLocation = string.Empty;

        /// <summary>
        /// The private singleton
        /// </summary>
        private static ERPAdaptor erpAdaptor = null;

        /// <summary>
        /// Static, so every instance shares the same handlers; both are assigned only in OnLoad and
        /// stay null until then.
        /// </summary>
        private static ActMessageHandler actMessageHandler = null;

        private static InterAppMessageHandler messageHandler = null;

        // Prevents multiple instances of plugin from running
        private static bool bAssemblyLoaded = false;

		private string actVersion = string.Empty;
		private string actInstalPath = string.Empty ;

        internal bool bLoggingIn = true;

        private bool m_isImportRunning = false;

        internal string m_databaseName = "" ;
        internal string m_actAppName = "" ;
        internal string m_vowelActAppName = "" ;

        /// <summary>
        /// A private Act app object
        /// </summary>
        private ActApplication actApp;

        private ConnectorFacade currentConnector;

        private ConnectorFacadeList connectorList;
        
        internal MenuHandler menuHandler;
		
        private BusinessLinkManager businessLinkManager;

          private Branding brandingManager;
        /// <summary>
        /// Our custom tab object
        /// </summary>
        private ERPLinkTab tab;

        private ERPHelp help;

		private XmlHelper xmlHelper;
        
		/// <summary>
        /// Constructor
        /// </summary>
        public ERPAdaptor()
        {

        //Bug 1377554         
            ERPTraceListener.OPCOTrace = false;

            // This code was added to prevent more than one instance of the plugin from running.
            if (bAssemblyLoaded)
            {
                // A repeat construction stops here with no side effects, so the static singleton
                // and handlers from the earlier instance stay as they were.
                return;
            }
         
            // To preserve the previous behavior, wrap this call in a try/catch block
            // so any errors will just cause the constructor to stop executing.
            try
            {
				// GetActVersion must run before OnLoad, because OnLoad passes actInstalPath to
				// InterAppMessageHandler; if the registry key is missing, the null key throws and
				// the catch below shows the message.
				GetActVersion();
				
				SetCurrentCulture();

                // The singleton is set only after version and culture succeed, so if either
                // throws, Instance() keeps returning null.
                erpAdaptor = this;
                
                help = new ERPHelp(this);
                
                // Logging is configured last; bOpCoTrace starts false, so the trace calls in the
                // steps above do nothing on a first load.
                SetLogging();
            }
            catch (Exception e)
            {
                if (OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(e.Message);
                }
                MessageBox.Show(e.Message);
            }
        }

        public static ERPTraceListener ALFTrace
        {
            get
            {
                // The listener is created lazily on first access and shared through a static
                // field, so strLogLocation must already be filled in by SetLogging for a
                // configured folder to take effect.
                if (traceLog == null)
                {
                    string fullpath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    // Strips the file name from the assembly path, e.g.
                    // C:\X\Plugins\ERPAdaptor.dll gives C:\X\Plugins and so
                    // C:\X\Plugins\ERPDiagnostics.log.
                    string directory = fullpath.Substring(0, fullpath.LastIndexOf(Path.DirectorySeparatorChar));
                    string logLocation ;
                    if (string.IsNullOrEmpty(strLogLocation ))
                    {
                        if (directory != string.Empty)
                        {
                            logLocation = directory + "\\ERPDiagnostics.log";
                        }
                        else
                        {
                            logLocation = @"c:\Program Files\ACT\Act for Windows\Plugins\ERPDiagnostics.log";
                        }
                    }
                    else
                    {
                        // Adds a separator only when one is missing, so both D:\Logs and D:\Logs\
                        // give D:\Logs\ERPDiagnostics.log.
                        logLocation = strLogLocation.EndsWith(@"\") ? strLogLocation + "ERPDiagnostics.log" : strLogLocation + @"\ERPDiagnostics.log";
                    }
                    // File.Create overwrites any existing file, so each session starts with an
                    // empty log.
                    Stream myFile = File.Create(logLocation);
                    traceLog = new ERPTraceListener(myFile);
                    ERPTraceListener.OPCOTrace = false;
                    traceLog.WriteLine("\r\n*************************  SESSION START *******************\r\n");
                }

                return traceLog;
            }
        }

        public static bool OPCOTrace
        {
            get
            {
                return bOpCoTrace;
            }
            set
            {
                bOpCoTrace = value;
            }
        }

        public string ExceptionErrorMsg
        {
            get
            {
                return strExceptionErrorMsg;
            }
            set
            {
                strExceptionErrorMsg = value;
            }
        }

        public bool IsImportRunning
        {
            get
            {
                return m_isImportRunning;
            }
            set
            {
                m_isImportRunning = value;
            }
        }

        
        public ActApplication ActApp
        {
            get
            {
                return actApp;
            }
        }


        internal ActMessageHandler MessageHandler
        {
            get
            {
                return actMessageHandler;
            }
        }
        
        
        public string ActPath
        {
            get
            {
                return actInstalPath ;
            }
        }

        internal ConnectorFacade CurrentConnector
        {
            get
            {
                return currentConnector;
            }
            set
            {
                currentConnector = value;
            }
        }

        internal ConnectorFacadeList ConnectorList
        {
            get
            {
                return connectorList;
            }
            set
            {
                connectorList = value;
            }
        }

        
        internal MenuHandler Menu
        {
            get
            {
                return menuHandler;
            }
            set
            {
                menuHandler=value;
            }
        }

        internal BusinessLinkManager BusinessLink
        {
            get
            {
                // Fetched lazily from the framework, but only once actApp exists; before OnLoad
                // this returns null, and after ReleaseLinkManager the next read fetches it again.
                if (businessLinkManager == null )
                {
                    if(actApp != null)
                    {
                        businessLinkManager = actApp.ActFramework.BusinessLinkManager;
                    }
                }
                return businessLinkManager;
            }
            set
            {
                businessLinkManager = value;
            }
        }
        
        internal Branding BrandingManager
        {
            get
            {
                return brandingManager;
            }
            set
            {
                brandingManager = value;
            }
        }

        public static ERPAdaptor Instance()
        {
            return erpAdaptor;
        }

        public ERPLinkTab Tab
        {
            get
            {
                return tab;
            }
        }

        /// <summary>
        /// Goes through the write-only ERPTab setter, which is the only shown way to change the tab
        /// field.
        /// </summary>
        internal void SetTabToNull()
        {
            ERPTab = null;
        }
        internal ERPLinkTab ERPTab
        {
            set
            {
                tab = value;
            }
        }

		internal ERPHelp Help
		{
			get	
			{
				return help;
			}
		}

		internal XmlHelper XMLHelper
		{
			get	
			{
				return xmlHelper;
			}
		}

		delegate void ReceiveMessageDelegate(object sender, object args);

        delegate void RefreshDelegate();

        /// <summary>
        /// Matches the signature of SchemaMetaData.Reload, which takes a bool, while
        /// RefreshDelegate fits the parameterless refresh methods.
        /// </summary>
        delegate void RefreshMetaDelegate( bool bevents );

        public string Navigate(string URL, string PostData, ref string MIMEType)
        {
            // Passes the request straight to the message handler, so this needs OnLoad to have
            // created actMessageHandler.
            return actMessageHandler.GetContentFromConnector(URL, PostData, ref MIMEType);
        }

     
        internal void RefreshMetaData()
        {
            // Sleep blocks whichever thread calls this; the reload and the view refresh are then
            // queued asynchronously, in that order.
            System.Threading.Thread.Sleep(3000);

            ActApp.BeginInvoke(new RefreshMetaDelegate(ActApp.ActFramework.SchemaMetaData.Reload), new object[] { true });

            ActApp.BeginInvoke( new RefreshDelegate( ActApp.RefreshLoadedViews )); 
        }

        internal void RefreshDataAndViews()
        {
            ActApp.BeginInvoke(new RefreshMetaDelegate(ActApp.ActFramework.SchemaMetaData.Reload), new object[] { true });

            ActApp.BeginInvoke( new RefreshDelegate( ActApp.RefreshLoadedViews ));

            // Waits between queuing the view refresh and queuing the contact-list refresh, so the
            // contact list is handled after the earlier queued work.
            System.Threading.Thread.Sleep(8000);
 
            ActApp.BeginInvoke( new RefreshDelegate( RefreshContactList )); 
        }

        internal void RefreshViews()
        {
            ActApp.BeginInvoke( new RefreshDelegate( ActApp.RefreshLoadedViews ));

            System.Threading.Thread.Sleep(5000);

            ActApp.BeginInvoke( new RefreshDelegate( RefreshContactList )); 
        }

		// This callback is used on import or RefreshDataAndViews method immediately after refreshing the contacts view
        private void RefreshContactList( )
        {
            // With a current list, a lookup of all contacts replaces what is shown; without one,
            // the state is reset from the current list and current query values.
            if ( ActApp.ApplicationState.CurrentContactList != null )
            {
                // Bug 1606498 After an Import the contact list reverts back to the original 
                //             display and doesn't show the contacts from the import.
                ActApp.UILookupManager.LookupAllContacts();
            }
            else
            {
                ActApp.ApplicationState.SetCurrentContactList(
                    ActApp.ApplicationState.CurrentContactList,
                    ActApp.ApplicationState.CurrentContactQuery);
            }
        }

        /// <summary>
        /// Called by 'Act' application as it starts this plugin
        /// </summary>
        public void OnLoad( ActApplication actApp )
        {            
            // ALFTrace.WriteLine receives the ActApplication object itself rather than a message
            // string.
            if (OPCOTrace)
            {
                ALFTrace.WriteLine(actApp);
            }

            try
            {
                // Cache the passed-in ActApplication for use later.
                this.actApp = actApp;

                // moved to OnLoad to get a valid Act App object 							
                messageHandler = new InterAppMessageHandler(this, actApp.ActFramework, actInstalPath);
                // Init runs right after construction and before the host event subscription below,
                // so the inter-app handler is ready before events arrive.
                messageHandler.Init();

                actMessageHandler = new ActMessageHandler(this, actApp);

                actMessageHandler.SubscribeToActLoadEvents();

				// Initialize the XMLHelper object
				xmlHelper = new XmlHelper(this);
            }
            catch (Exception e)
            {
                // Failures are not rethrown; the message is kept for ExceptionErrorMsg, and any
                // object not created before the failure stays null, with xmlHelper last.
                strExceptionErrorMsg = String.Format("Error in On Load {0} ", e.Message);
                if (OPCOTrace)
                {
                    ALFTrace.WriteException(strExceptionErrorMsg);
                }
            }
            finally
            {
                if (OPCOTrace)
                {
                    ALFTrace.WriteLine("\r\nLeaving OnLoad method");
                }
            }
        }
        
        /// <summary>
        /// Called by 'Act' application as it is about to shut down
        /// </summary>
        public void OnUnLoad()
        {
            if (OPCOTrace)
            {
                ALFTrace.WriteLine("");
            }

            try
            {
                // The event subscription is removed before the auto-update thread is stopped; if
                // the first call throws, the thread is not stopped.
                actMessageHandler.RemoveActEventSubscription();

                actMessageHandler.KillAutoUpdateThread();
            }
            catch (Exception e)
            {
                if (OPCOTrace)
                {
                    ALFTrace.WriteException(e);
                }
            }
            finally
            {
                if (OPCOTrace)
                {
                    ALFTrace.WriteLine("\r\nLeaving OnUnLoad method");


                    if (OPCOTrace)
                    {
                        ALFTrace.WriteLine("\r\n*************************  SESSION END *******************\r\n");
                        // The log is closed and both flags are cleared only when tracing was on,
                        // so later trace checks skip the closed listener.
                        ALFTrace.Close();
                        OPCOTrace = false;
                        ERPTraceListener.OPCOTrace = false;
                    }
                }
            }
        }



		/// <summary>
		/// Releases the Business Link Manager
		/// </summary>
		internal void ReleaseLinkManager()
		{
			// Clearing the cached manager makes the BusinessLink getter read it again from the
			// framework on its next use.
			CurrentConnector = null;
			businessLinkManager = null;
		}
		
		/// <summary>
		/// Retrieves the version & install path from registry.  
		/// </summary>
		internal void GetActVersion()
        {
            if (OPCOTrace)
            {
                ALFTrace.WriteLine("");
            }

			RegistryKey LocalKey = Registry.LocalMachine;
			RegistryKey actApp = LocalKey.OpenSubKey(@"SOFTWARE\ACT\Install");
			// The version comes from the loaded framework assembly, not from the registry, e.g.
			// version 20.1.x gives "20.1".
			Version CurrentVersion = System.Reflection.Assembly.GetAssembly(typeof(Act.Framework.ActFramework)).GetName().Version;
			actVersion = Convert.ToString(CurrentVersion.Major) + "." + Convert.ToString(CurrentVersion.Minor);
			// Throws if the Install key or its InstallPath value is missing, since neither is
			// checked for null.
			actInstalPath = actApp.GetValue("InstallPath").ToString();
			actApp.Close();
		}
        
		/// <summary>
        /// Retrieves the installed language from the application configuration file and uses it as the current UI culture.
        /// </summary>
        internal void SetCurrentCulture()
        {
            if (OPCOTrace)
            {
                ALFTrace.WriteLine("");
            }

            const string DEFAULT_LANGUAGE = "en-us";
            string strSelectedLanguage = DEFAULT_LANGUAGE;

            // retrieve language from config file
            string strConfigPath = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

            if (!File.Exists(strConfigPath))
            {
                string strErr = "Could not locate file " + strConfigPath + "ComBridgePlugin assembly is terminating.";
                if (OPCOTrace)
                {
                    ALFTrace.WriteException(strErr);
                }
                throw new Exception(strErr);
                
            }

            XmlDocument xmlInstallConfig = new XmlDocument();
            xmlInstallConfig.Load(strConfigPath);
            // Takes the first Installation element anywhere in the document; if it or its
            // installedLanguage attribute is missing, the resulting exception reaches the
            // constructor's catch.
            XmlNode installationNode = xmlInstallConfig.SelectSingleNode("//Installation");
            strSelectedLanguage = installationNode.Attributes.GetNamedItem("installedLanguage").InnerText.ToString();
            // Only the current thread's UI culture changes; ResourceManager lookups, such as the
            // branding strings, use this culture when none is passed.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(strSelectedLanguage);
        }
		
        void SetLogging()
        {
            RegistryKey LocalKey = Registry.LocalMachine;

            if (LocalKey != null)
            {
                try
                {
                    RegistryKey actFramework = LocalKey.OpenSubKey(@"Software\Act\Framework");

                    if (actFramework != null)
                    {
                        // Both values are read from HKLM; a missing value comes back as null,
                        // which leaves tracing off and the log in the assembly folder.
                        string traceSetting = (string)actFramework.GetValue("TraceLog");
                        strLogLocation = (string)actFramework.GetValue("LogLocation");

                        // The comparison is exact and case-sensitive, so only "On" turns tracing
                        // on; "on" or "ON" leave it off.
                        ERPAdaptor.OPCOTrace = ((traceSetting == "On") ? true : false);
                        actFramework.Close();
                    }
                }
                catch (Exception Err)
                {
                    Console.WriteLine(Err.Message);
                    if (OPCOTrace)
                    {
                        ALFTrace.WriteException(Err.Message);
                    }
                }
                finally
                {
                    // Runs whether or not the read succeeded, closing the root key handle after
                    // the subkey has been closed inside the try.
                    LocalKey.Close();
                }
            }

            if (OPCOTrace)
            {
                // When tracing is on, this is usually the first trace access, so the log file is
                // created here using the location just read.
                ALFTrace.WriteLine("");
            }
        }

        internal void KillAutoUpdateThread()
        {
            // Both auto-update methods forward to the message handler and need OnLoad to have
            // created it.
            actMessageHandler.KillAutoUpdateThread();
        }

        internal void StartAutoUpdateThread()
        {
            actMessageHandler.StartAutoUpdateThread();
        }
	}
}
