/*
 * Connects the host application's session, view, layout and contact events to the accounting-link
 * adaptor held in the parent ERPAdaptor, which owns the shared state: connector list, current
 * connector, menu, tab and business link. SubscribeToActLoadEvents must run before the user logs
 * on. OnAfterLogon then builds the connector list, may convert an older link driver, logs on to
 * the active connector, starts a timer-driven sync and creates the menus and the tab. It also
 * attaches permission, schema and tab handlers that RemoveActEventSubscription later detaches.
 * Other handlers add a linked-status icon column to the company and contact lists and fill the
 * contact tab with HTML fetched from the connector through an inter-application message.
 */
namespace ERPAdaptor
{
	using System;
	using System.Collections;
	using Act.UI;
	using Act.UI.Core;
	using Act.UI.LayoutDesigner;
    using Microsoft.Win32;
    using System.Xml;
	using System.Linq;    
	using Act.Framework;
	using System.IO;
	using System.Diagnostics;
	using Act.Framework.MetaData;
	using Act.Framework.MutableEntities;
	using Act.Framework.BusinessLink;
	using Act.Framework.BusinessLink.LinkConnector;	
	using Act.Framework.Users;
	using Act.Framework.Entities;	
	using Act.Framework.Companies;
	using Act.Framework.Contacts;
	using Act.Shared.Collections.DataList;
	using System.Text;
	using System.Reflection;
	using System.Threading;
	using Act.Framework.BusinessLink.Synchronization;
	using System.Windows.Forms;
	using System.Drawing;
    using System.Collections.Generic;

	/// <summary>
	/// Holds one host application and one parent adaptor for its lifetime. The only mutable state
	/// of its own is the tab-loaded flag and the auto-sync thread and timer; everything else is
	/// read from or written to the parent.
	/// </summary>
	public class ActMessageHandler
	{		
		/// <summary>
		/// The host application whose events are subscribed. Most handlers reach the framework,
		/// current lists and views through this field.
		/// </summary>
		private ActApplication actApp = null;
        /// <summary>
        /// Receives the formatted text of the last caught exception. It is written to the trace
        /// only when tracing is on, so with tracing off an error leaves no record beyond this
        /// field.
        /// </summary>
        string strExceptionErrorMsg;
        ERPAdaptor parent = null;
		
		/// <summary>
		/// Resource manager for error texts such as the missing-driver message shown at logon.
		/// </summary>
		private System.Resources.ResourceManager rmErrors;
		/// <summary>
		/// Resource manager for general strings, such as the login-failure text and the keys that
		/// select automatic sync.
		/// </summary>
		private System.Resources.ResourceManager rm;

		/// <summary>
		/// AddCustomColumns is the delegate type used with BeginInvoke, so that column
		/// configuration runs on the UI thread after the list-change event has returned.
		/// </summary>
		private delegate void ReloadSchemaDelegate(bool bEvent);

		private delegate void RefreshDelegate(bool bevents);
		private delegate void AddCustomColumns();

        /// <summary>
        /// Public handler signatures for plugins that want to follow the accounting menu. The
        /// events below are static, so every instance raises to the same subscribers.
        /// </summary>
        public delegate void AsyncEventHandler(object sender, AccountingPluginEventArgs e);
        public delegate void AsyncMenuEventHandler(object sender, AccountingMenuPluginEventArgs  e);

		/// <summary>
		/// Raised by RefreshActivityMenu with the connector's branding name, vendor, the menu
		/// button (passed by reference), the connection string, entity ID and help object.
		/// </summary>
		public static event AsyncEventHandler PluginEventHandler;

		/// <summary>
		/// Raised with a MenuState whenever the accounting menu state is set here: on permission
		/// change, on refresh (Enabled) and on removal (HelpAndSetupOnly).
		/// </summary>
		public static event AsyncMenuEventHandler PluginMenuEventHandler;

		/// <summary>
		/// True once the accounting tab has been added to the contact detail layout. Checking it
		/// keeps the tab from being added twice; it is reset when the tab is disposed on logoff or
		/// replaced after a layout load.
		/// </summary>
		private bool bTabLoaded = false;
		private bool bCompanyListViewRegistered = false;
		private bool bContactListViewRegistered = false;
		/// <summary>
		/// Created by CheckForAutoUpdate but not started there. A null value is what lets
		/// StartAutoUpdateThread know that auto update has not been set up.
		/// </summary>
		private Thread syncThread;
		/// <summary>
		/// Periodic timer that calls RunSync. It is replaced on each CheckForAutoUpdate call and
		/// disposed by KillAutoUpdateThread.
		/// </summary>
		private System.Threading.Timer syncTimer;        

		/// <summary>
		/// Builds a new Connection on every read and stores its string when the cache is empty or
		/// differs. In effect the getter always returns the framework's current connection string,
		/// and the cache only holds the last value seen.
		/// </summary>
		private string ConnectionString
		{
			get
			{
				Connection conn = new Connection(parent.ActApp.ActFramework);
				if (connectionString == string.Empty || connectionString != conn.ConnectionString)
				{
					connectionString = conn.ConnectionString;
				}

				return connectionString;
			}
		}

		private string connectionString = string.Empty;

		#region Constructor

		/// <summary>
		/// Keeps the parent and host application and loads the two resource sets embedded in this
		/// assembly. Nothing is subscribed here; SubscribeToActLoadEvents does that.
		/// </summary>
		public ActMessageHandler(ERPAdaptor parent, ActApplication actApp)
		{
			this.actApp = actApp;
			this.parent = parent;			
	
			rmErrors = new System.Resources.ResourceManager("ERPAdaptor.ERPErrorMessages", Assembly.GetExecutingAssembly());
			rm = new System.Resources.ResourceManager("ERPAdaptor.ERPStrings", System.Reflection.Assembly.GetExecutingAssembly());

		}

		#endregion

		/// <summary>
		/// Attaches the handlers that must exist before logon. The permission-changed,
		/// schema-changed and tab visibility handlers are attached later, in OnAfterLogon, because
		/// they need a logged-on framework and an existing tab.
		/// </summary>
		public void SubscribeToActLoadEvents()
		{	
            try
            {
			    actApp.AfterLogon += new EventHandler(OnAfterLogon);
			    actApp.BeforeLogoff += new EventHandler(OnBeforeLogoff);
			    actApp.BeforeLogon += new EventHandler(OnBeforeLogon);
			    actApp.AfterLogoff += new EventHandler(OnAfterLogoff);
			    actApp.Shutdown += new EventHandler(OnShutdown);
			    actApp.ActFramework.Connect += new Act.Framework.ConnectionEventHandler(ActFramework_Connect);
			    actApp.CurrentContactChanged += new EventHandler(OnContactChange);
			    actApp.CurrentContactListChanged += new EventHandler(OnContactListChange);
			    actApp.CurrentCompanyChanged += new EventHandler(OnCurrentCompanyChange);
			    actApp.CurrentCompanyListChanged += new EventHandler(OnCurrentCompanyListChange);
			
			    actApp.ApplicationState.LayoutChanged +=
				    new ActApplicationState.LayoutChangeHandler(OnLayoutChanged);			    
				actApp.ApplicationState.LayoutLoaded +=
                    new ActApplicationState.LayoutChangeHandler(OnLayoutLoaded);			    

                actApp.CurrentViewChanged += 
					new EventHandler(OnCurrentViewChanged);

                // A failure on any line stops the remaining subscriptions. The exception is
                // swallowed and traced only when tracing is on, so a partly wired handler set is
                // possible.
                actApp.ActFramework.Converted +=
                    new Act.Framework.ActFramework.ConversionHandler(OnActFrameworkConverted);
            }
            catch(Exception err)
            {
                strExceptionErrorMsg = string.Format("Error in SubscribeToActLoadEvents {0} ", err.Message);
				if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(strExceptionErrorMsg);
                }
            }
            finally
            {
                if(ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("\r\nLeaving SubscribeToActLoadEvents method");
                }
            }
		}

		/// <summary>
		/// Only traces. The connection string is read on demand through the ConnectionString
		/// property rather than captured here.
		/// </summary>
		private void ActFramework_Connect(
			object sender,
			Act.Framework.ConnectionEventArgs e)
		{
			if(ERPAdaptor.OPCOTrace)
			{
				ERPAdaptor.ALFTrace.WriteLine("\r\nLeaving Connect method");
			}
		}
		
		/// <summary>
		/// Reloads the business link's schema metadata whenever the framework reports a schema
		/// change, so that later mappings see the new fields. The argument passed to Reload is
		/// false.
		/// </summary>
		private void SchemaMetaData_SchemaChanged()
		{
			if(ERPAdaptor.OPCOTrace)
			{
				ERPAdaptor.ALFTrace.WriteLine("\r\nIn Schema medata data change handler");
			}
			parent.BusinessLink.GetSchemaMetaData().Reload(false);			
		}

		/// <summary>
		/// Detaches handlers only while the framework is still logged on, because several of them
		/// hang off logged-on objects such as Users and SchemaMetaData. Removing a newly built
		/// delegate works because delegates compare equal when they share target and method.
		/// </summary>
		public void RemoveActEventSubscription()
		{		
		    if(ERPAdaptor.OPCOTrace)
		    {
			    ERPAdaptor.ALFTrace.WriteLine("");
		    }
            try
            {
                if (actApp.ActFramework.IsLoggedOn)
                {
                    actApp.BeforeLogon -= new EventHandler(OnBeforeLogon);
                    actApp.AfterLogon -= new EventHandler(OnAfterLogon);
                    actApp.BeforeLogoff -= new EventHandler(OnBeforeLogoff);
                    actApp.AfterLogoff -= new EventHandler(OnAfterLogoff);
                    actApp.ActFramework.Converted -= new ActFramework.ConversionHandler(OnActFrameworkConverted);

                    actApp.CurrentViewChanged -= new EventHandler(OnCurrentViewChanged);

                    actApp.ApplicationState.LayoutChanged -=
                        new ActApplicationState.LayoutChangeHandler(OnLayoutChanged);
                    actApp.ApplicationState.LayoutLoaded -=
                        new ActApplicationState.LayoutChangeHandler(OnLayoutLoaded);

                    actApp.Shutdown -= new EventHandler(OnShutdown);

                    actApp.ActFramework.Users.OnAccountingPermissionChanged -=
                        new UserManager.AccountingPermissionChanged(OnAccountingPermissionChanged);
                    parent.Tab.VisibleChanged -= new EventHandler(TabVisibleChanged);

                    actApp.CurrentContactChanged -= new EventHandler(OnContactChange);
                    actApp.CurrentContactListChanged -= new EventHandler(OnContactListChange);
                    actApp.CurrentCompanyChanged -= new EventHandler(OnCurrentCompanyChange);
                    actApp.CurrentCompanyListChanged -= new EventHandler(OnCurrentCompanyListChange);

                    // A failure here abandons the rest of the removals, but the finally block
                    // below still closes the trace.
                    actApp.ActFramework.SchemaMetaData.SchemaChanged -= new SchemaMetaData.SchemaChangedHandler(SchemaMetaData_SchemaChanged);
                }
            }
            catch (Exception err)
            {
                strExceptionErrorMsg = string.Format("Error in RemoveActEventSubscription {0} ", err.Message);
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(strExceptionErrorMsg);
                }
            }
            finally
            {
                // Ends the trace session and turns tracing off, so every later OPCOTrace check in
                // this class skips its trace call. Errors while closing are ignored.
                try
                {
                    if (ERPAdaptor.OPCOTrace)
                    {
                        //end the trace
                        ERPAdaptor.ALFTrace.WriteLine("\r\n*************************  SESSION END *******************\r\n");
                        ERPAdaptor.ALFTrace.Close();
                        ERPAdaptor.OPCOTrace = false;
                    }
                }
                catch (Exception)
                {

                } 
            }
		}
		
		private void OnBeforeLogon(object sender, EventArgs e)
		{
			if(ERPAdaptor.OPCOTrace)
			{
				Object [] oo = {sender, e};
				ERPAdaptor.ALFTrace.WriteLine(oo);
			}			
		}
	


		/// <summary>
		/// Runs the logon start-up in order: build connectors, attach handlers, handle driver
		/// conversion, choose and log on to the active connector, start auto update, then create
		/// menus and the tab. Any exception skips the remaining steps and is only traced.
		/// </summary>
		public void OnAfterLogon(object sender, EventArgs args)
		{
			if(ERPAdaptor.OPCOTrace)
			{
				Object [] oo = {sender, args};
				ERPAdaptor.ALFTrace.WriteLine(oo);
				ERPAdaptor.ALFTrace.WriteLine("OnAfterLogon() called");
			}

			try
			{
				if(ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("get the connector list");
				}

				// The list must be stored on the parent before anything else runs, because later
				// steps and other classes read parent.ConnectorList.
				ConnectorFacadeList connectorList = new ConnectorFacadeList(parent);
				connectorList.InitializeFacade();
				parent.ConnectorList = connectorList;

				// These subscriptions are made only after logon because they attach to framework
				// objects that need a logged-on session. RemoveActEventSubscription removes them.
				actApp.ActFramework.Users.OnAccountingPermissionChanged +=
					new UserManager.AccountingPermissionChanged(OnAccountingPermissionChanged);				

	            actApp.ActFramework.SchemaMetaData.SchemaChanged +=
                    new SchemaMetaData.SchemaChangedHandler(SchemaMetaData_SchemaChanged);

						
				// With no connectors the user is told and the method returns early, so no
				// branding, menu or tab is created for this session.
				if(parent.ConnectorList.Count == 0)
				{
					if(ERPAdaptor.OPCOTrace)
					{
						ERPAdaptor.ALFTrace.WriteLine("no connectors in connectorList");
					}					
					MessageBox.Show(parent.ActApp, 
						rmErrors.GetString("NoDrivers"),
						rmErrors.GetString("AccountingLink"), 
						MessageBoxButtons.OK,
						MessageBoxIcon.Hand);					
					
					return;
				}								
				
				if(ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("At least on connector to start ");
				}

				string [] problems = null;
				if(ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("conversion check: instantiate the conversion manager");
				}
				// The conversion manager checks whether an older accounting-link driver exists
				// that can be moved onto one of the installed connectors.
				BusinessLinkConversion blc = new BusinessLinkConversion(actApp.ActFramework);
				
				if(ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("conversion check: see if there is something to convert");
				}
				Guid? currentID;
				string currentBackOfficeName; 
				string currentBackOfficeConnectionString;							
				// When this returns true, currentID is expected to hold the driver's ID, because
				// the code below reads currentID.Value. The problems array is only used for
				// tracing.
				bool convertable = blc.HasConvertableDriver(out currentID, 
					out currentBackOfficeName, out currentBackOfficeConnectionString, out problems);				
				if(ERPAdaptor.OPCOTrace)
				{
					if(convertable)
					{
						ERPAdaptor.ALFTrace.WriteLine("found convertable accounting link driver");
					}
					else if (problems != null && problems.Length > 0)
					{	
						System.Text.StringBuilder sb = new StringBuilder(); 
						sb.Append("convertable driver check failed for this reason(s):" + System.Environment.NewLine);
						foreach (string s in problems)
						{
							sb.Append(string.Format("{0}{1}{2}", "\t", s, System.Environment.NewLine));
						}
						ERPAdaptor.ALFTrace.WriteLine(sb.ToString());
					}
				}
				if(convertable)
				{
					// Conversion needs synchronization. SyncEnabled tries to turn it on when it is
					// off, and the conversion is cancelled only if that attempt fails.
					bool synchEnabled = SyncEnabled();

					if(!synchEnabled)
					{
						if(ERPAdaptor.OPCOTrace)
						{
							ERPAdaptor.ALFTrace.WriteLine("synch not enabled. cancelling conversion.");
						}
						blc.ConvertRenameDriver_Cancelled(currentID.Value);
					}
					else
					{
						if(ERPAdaptor.OPCOTrace)
						{
							ERPAdaptor.ALFTrace.WriteLine("looking for matching plugin & connector facade");
						}
						ConnectorFacade existing = null; 
						// Picks the first connector facade whose ConnectorID equals the old
						// driver's ID. If none matches, nothing further happens for the conversion
						// and the method moves on to the active-connector check.
						foreach(System.Collections.DictionaryEntry de in connectorList)
						{
							ConnectorFacade check = (ConnectorFacade)de.Value;
							if(check.ConnectorID == currentID.Value)
							{
								existing = check; 
								break;
							}
						}

						if(existing != null)
						{
							if(ERPAdaptor.OPCOTrace)
							{
								ERPAdaptor.ALFTrace.WriteLine("found matching connector facade. building new facade");																											
							}
							// The connector is initialized again with its own entity ID before
							// fresh credentials are built from the stored connection XML below.
							existing.Connector.Initialize(existing.Connector.EntityID);							

							//this XML doc will have the meta data needed to initailize the
							//connector					
							XmlDocument doc_1 = existing.ConnectionInfo;
							// Writes the old driver's connection string into the facade's
							// connection template. The template must contain this node, or
							// SelectSingleNode returns null and the assignment throws.
							doc_1.SelectSingleNode("Connection/ConnectionInformation/CONNECTION_STRING" ).InnerText = currentBackOfficeConnectionString;

                            string database;
                            // The database name is the text after the last backslash. For example,
                            // "C:\Files\Ledger.dat" gives "Ledger.dat"; a string with no backslash
                            // is used whole.
                            if (currentBackOfficeConnectionString.IndexOf('\\') > -1)
                            {
                                database = currentBackOfficeConnectionString.Substring(currentBackOfficeConnectionString.LastIndexOf('\\') + 1);
                            }
                            else
                            {
                                database = currentBackOfficeConnectionString;
                            }

                            doc_1.SelectSingleNode("Connection/ConnectionInformation/DATABASE" ).InnerText = database;
							// Credentials are built from the edited XML and marked active before
							// branding is initialized, so that branding sees the new connection.
							existing.Connector.InitializeCredentials(doc_1);																					
							existing.Connector.Credentials.IsActive = true;
							existing.InitializeBranding();							
							if(ERPAdaptor.OPCOTrace)
							{
								ERPAdaptor.ALFTrace.WriteLine("checking if conversion will work");
							}
							// A second, stricter check, now run against the initialized connector
							// rather than only the stored driver data.
							convertable = blc.CanConvertDriver(currentID, existing.Connector, out problems);
							if(ERPAdaptor.OPCOTrace)
							{
								if(convertable)
								{
									ERPAdaptor.ALFTrace.WriteLine("accounting link driver can be converted");
								}
								else if (problems != null && problems.Length > 0)
								{	
									System.Text.StringBuilder sb = new StringBuilder(); 
									sb.Append("accounting link driver conversion check failed for this reason(s):" + System.Environment.NewLine);
									foreach (string s in problems)
									{
										sb.Append(string.Format("{0}{1}{2}", "\t", s, System.Environment.NewLine));
									}
									ERPAdaptor.ALFTrace.WriteLine(sb.ToString() );
								}						
							}
							if(convertable)
							{
								if(ERPAdaptor.OPCOTrace)
								{
									ERPAdaptor.ALFTrace.WriteLine("attempting to convert old accounting links..");
								}
								// Marks the facade as new before the conversion runs.
								existing.IsNew = true;								
								// Runs the conversion itself. The result overwrites convertable,
								// so a failure here leads to the failed-driver marking and the
								// inactive connector below.
								convertable = blc.RunDriverConversion(currentID, existing.Connector, out problems);
								if(ERPAdaptor.OPCOTrace)
								{
									if(convertable)
									{
										ERPAdaptor.ALFTrace.WriteLine("accounting link driver was converted");
									}
									else if (problems != null && problems.Length > 0)
									{	
										System.Text.StringBuilder sb = new StringBuilder(); 
										sb.Append("accounting link driver conversion failed for this reason(s):\r\n");
										foreach (string s in problems)
										{
											sb.Append(string.Format("{0}{1}\r\n", "\t", s));
										}
										ERPAdaptor.ALFTrace.WriteLine(sb.ToString() );
										//we will fail at after everything is set so we make sure that
										//its failed
										if(ERPAdaptor.OPCOTrace)
										{
											ERPAdaptor.ALFTrace.WriteLine("conversion failed.");
										}
									}																		
								}
								
								if(!convertable)
								{
									blc.ConvertRenameDriver_Failed(currentID.Value);
								}

								// One timestamp is used for both the credentials and the business
								// link manager, so the two records of the last sync agree.
								DateTime lastSycTime = DateTime.Now;
								try							
								{
								    if(ERPAdaptor.OPCOTrace)
								    {
									    ERPAdaptor.ALFTrace.WriteLine("Setting Last sync time for Credentials");
								    }
								
									// Saving the credentials with the last sync time, and checking
									// the company file path first, make up one unit. Any exception
									// from it sets convertable to false, and the connector is then
									// left inactive below.
									existing.Connector.Credentials.LastSyncTime =
                                        lastSycTime;
								    CheckCompanyFile(existing);
                                    existing.Connector.Save();
								}
								catch(Exception err)
								{
									if(ERPAdaptor.OPCOTrace)
									{
										ERPAdaptor.ALFTrace.WriteException(err);
									}
									convertable = false;
								}

								try
								{
									if(ERPAdaptor.OPCOTrace)
									{
										ERPAdaptor.ALFTrace.WriteLine("Calling UpdateLastSyncTime");
									}

                                    // Sent as text in the form four-digit year, month, day, then
                                    // 24-hour time, for example year-month-day followed by
                                    // hours:minutes:seconds. Errors from this update are ignored.
                                    string formattedLastSyncTime =
                                        lastSycTime.ToString("yyyy-MM-dd HH:mm:ss");

									actApp.ActFramework.BusinessLinkManager.UpdateLastSyncTime(
                                        existing.Connector, formattedLastSyncTime);
								}
								catch
								{
								}

                                try 
                                {
                                    if(ERPAdaptor.OPCOTrace)
                                    {
                                        ERPAdaptor.ALFTrace.WriteLine("Calling BLMan.ResetQueues");
                                    }

                                    // Queues are reset after conversion; errors are ignored so a
                                    // failed reset does not stop the connector from being
                                    // activated.
                                    actApp.ActFramework.BusinessLinkManager.ResetQueues(); 
                                }
                                catch
                                {
                                }
                                if(ERPAdaptor.OPCOTrace)
								{
									ERPAdaptor.ALFTrace.WriteLine("Set the active connector");
								}																
								//we only want to have one connector active
								if(convertable)
								{
									parent.ConnectorList.MakeSelectedConnectorActive(existing);
								}
								else
								{
									existing.Connector.Active = false;
								}
								// The content mapper is initialized for the facade's entity
								// whether or not the connector was activated.
								existing.Connector.ContentMapper.Initialize(existing.EntityID);

								if(ERPAdaptor.OPCOTrace)
								{
									ERPAdaptor.ALFTrace.WriteLine("execute integration procs");
								}
								actApp.ActFramework.BusinessLinkManager.ExcuteIntegrationProcs();								
								if(ERPAdaptor.OPCOTrace)
								{
									ERPAdaptor.ALFTrace.WriteLine("BeginInvoke of the MetaData refresh");
								}											
								// Metadata refresh runs on its own thread so that logon does not
								// wait for it.
								Thread refreshThread= new Thread(ERPAdaptor.Instance().RefreshMetaData);
								refreshThread.Start();
							}
							else
							{
								// The pre-conversion check failed: the old driver is marked failed
								// and the connector is reset from the resourced CONNECTION
								// template and made inactive. With no current connector, the check
								// below may then find none active.
								if(ERPAdaptor.OPCOTrace)
								{
									ERPAdaptor.ALFTrace.WriteLine("Marking driver as failed because pre-conversion test failed");
								}	
								blc.ConvertRenameDriver_Failed(currentID.Value);

                                XmlDocument doc2 = this.actApp.ActFramework.BusinessLinkManager.XMLUtilities.GetResourcedDoc("CONNECTION");
                                existing.Connector.Initialize(doc2);
                                existing.Connector.BrandingInfo.Initialize(doc2);
                                existing.Connector.Active = false;
                                parent.CurrentConnector = null;
							}
						}//end if existing != null
					}//end !synchEnabled != null
				}//end if convertable

				if(ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("check if there is an active connector");
				}				
                // Whichever connector is active after the conversion step becomes current and gets
                // branding. Logon and auto update only happen when one exists; otherwise branding
                // is built with no connector.
                if (parent.ConnectorList.ActiveConnector() != null)
                {
                    parent.CurrentConnector = parent.ConnectorList.ActiveConnector();
                    parent.BrandingManager = new Branding(parent, parent.CurrentConnector);
                    if (ERPAdaptor.OPCOTrace)
                    {
                        ERPAdaptor.ALFTrace.WriteLine("attempt connector logon");
                    }
                    // Shows the modal connecting dialog, so the rest of OnAfterLogon waits until
                    // the user has finished with it.
                    Logon();

                    if (ERPAdaptor.OPCOTrace)
                    {
                        ERPAdaptor.ALFTrace.WriteLine("check for auto update");
                    }

                    CheckForAutoUpdate();

                }
                else
                {
                    parent.BrandingManager = new Branding(parent, null);
                }

				
				if(ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("Creating menu handler");
				}

				// Menus and the tab are created last, after the current connector is settled, so
				// their initial state reflects it. The tab's VisibleChanged handler is attached
				// here and removed on unsubscribe.
				parent.Menu = MenuHandler.GetMenuHandler(parent);								
				parent.Menu.RefreshMenus();
				parent.ERPTab = new ERPLinkTab(parent);
				parent.Tab.VisibleChanged += new EventHandler(TabVisibleChanged);
							
			}
			catch(Exception err)
			{
                strExceptionErrorMsg = string.Format("Error in On Load {0} ", err.Message);
				if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(strExceptionErrorMsg);
                }
			}
			finally
			{
				if(ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("Leaving OnAfterLogon method");
				}
			}
		}

		/// <summary>
		/// Treats the connection string as a file path. When that file is missing and an older
		/// version of the accounting package is registered, it looks for a file of the same name in
		/// the latest version's data folder and switches the connection string to it only if that
		/// file exists.
		/// </summary>
		private void CheckCompanyFile(ConnectorFacade connectorFacade)
		{
			//somebody could have gotten here without a company file...
			//it is up to the connector to ensure that the company file exists
			//we are just using this to prevent the exception that the quickbooks sdk hands us
			//"failed to connect" which tells the customer nothing
			//but just because it exists doesn't mean it is correct, only that it is there
			//and a connection can be established
			if(connectorFacade == null || connectorFacade.ConnectionString == null)
			{
				return;
			}

			//it exists, we can leave. that is all we know...
			if(File.Exists(connectorFacade.ConnectionString))
			{
				return; 
			}
			
			//it does not exist, prevent a crash
			if(!HadOlderQBVersion())
			{
				return;
			}

			// May return null or an empty string. In either case the concatenation below yields
			// just the file name, which is then tested relative to the current directory.
			string defaultPath = GetQbDataPath();

			// The data folder and the file name are joined with no separator added. For example, a
			// DataPath of "D:\Shared\" and a connection string "C:\Old\Ledger.dat" give
			// "D:\Shared\Ledger.dat".
			string maybeOtherPath = defaultPath + connectorFacade.ConnectionString.Substring(
				connectorFacade.ConnectionString.LastIndexOf("\\")+1); 

			if(!File.Exists(maybeOtherPath))
			{
				return;
			}

			connectorFacade.ConnectionString = maybeOtherPath;			
		}

		/// <summary>
		/// Reads the numeric version subkeys and sorts them ascending, so the loop decides on the
		/// smallest one only. For example, subkeys 15.0 and 19.0 give true, while 18.0 and 20.0
		/// give false. A missing key or no numeric names also gives false.
		/// </summary>
		private bool HadOlderQBVersion()
		{			
			RegistryKey intuitKey = Registry.LocalMachine.OpenSubKey(
				@"SOFTWARE\Intuit\QuickBooks");

			if(intuitKey == null)
			{
				return false;
			}

			string [] versions = intuitKey.GetSubKeyNames();	
			List<double>versionList = GetKeysAsList(versions);
			if(versionList.Count == 0)
			{
				return false;
			}

			versionList.Sort();

			foreach(double d in versionList)
			{
				if(d <= 16)
				{
					return true; 
				}
				else if(d> 16)
				{
					break;
				}
			}

			return false;
		}

		private List<double> GetKeysAsList(string [] keys)
		{
			List<double>versionList = new List<double>();
			foreach(string s in keys)
			{
				try
				{
					versionList.Add(Convert.ToDouble(s));
				}
				catch
				{
				}
			}
			return versionList;
		}

		/// <summary>
		/// Walks from the latest numeric version key to its first preferred edition key and reads
		/// that key's DataPath value. It returns null when no version parses, an empty string when
		/// no preferred edition exists, and null when DataPath is absent.
		/// </summary>
		private string GetQbDataPath()
		{
			//this method is called where the default path for the company file is not found
			//likely the upgrade from quickbooks to an older version was ignored and has not been completed
			//so we will go to the registry and get the default path for the latest version
			//the driver will replace the path in the connection string directly prior to the connect call
			//to ensure that there are no errors that make the customer unable to use the link.
			RegistryKey intuitKey = Registry.LocalMachine.OpenSubKey(
				@"SOFTWARE\Intuit\QuickBooks");

			string [] versions = intuitKey.GetSubKeyNames();						
			string version = GetLatestVersionKey(versions);
			if(version == null)
			{
				intuitKey.Close();
				return null;
			}
			
			RegistryKey versionKey = intuitKey.OpenSubKey(version);
			intuitKey.Close();

			string editionNode = GetEditionNodeName(versionKey);
			if(editionNode == null)
			{
				versionKey.Close();
				return string.Empty;
			}

			// Each parent key is closed as soon as its child has been opened, so only one key
			// stays open at a time.
			RegistryKey editionKey = versionKey.OpenSubKey(editionNode);
			versionKey.Close();

			object value = editionKey.GetValue("DataPath");
			editionKey.Close();
			return (string)value;
		}

		/// <summary>
		/// Preference follows the order of desiredEditions, not the order of the subkeys. For
		/// example, subkeys "server" and "pro" give "pro". Matching is exact and case-sensitive,
		/// and null is returned when none match.
		/// </summary>
		private string GetEditionNodeName(RegistryKey versionKey)
		{			
			string [] desiredEditions = { "pro", "accountant", "superpro", "server"};			
			string [] editions = versionKey.GetSubKeyNames();
			string editionNode = null; 
			foreach(string edition in desiredEditions)
			{
				bool matched = false;
				foreach(string editionnode in editions)
				{
					if(editionnode == edition)
					{
						matched = true; 
						editionNode = editionnode; 
						break; 
					}					
				}
				if(matched)
				{
					break;
				}
			}

			return editionNode;
		}

		/// <summary>
		/// Finds the largest numeric value, then returns the original subkey spelling that parses
		/// to it, so that OpenSubKey receives the real name. For example, "18.0", "20.0" and "abc"
		/// give "20.0".
		/// </summary>
		private string GetLatestVersionKey(string [] keys)
		{
			List<double>versionList = this.GetKeysAsList(keys);
			if(versionList.Count == 0)
			{
				return null;
			}

			versionList.Sort();

			double latest = (double)versionList[versionList.Count-1];
			string key = null;
			foreach(string s in keys)
			{				
				try
				{
					if(Convert.ToDouble(s) == latest)
					{
						key = s; 
						break;
					}
				}
				catch
				{
				}
			}
			return key;
		}

		/// <summary>
		/// Has a side effect: when sync is off, it tries to enable it on the local machine and
		/// returns whether that worked. The error text is discarded.
		/// </summary>
		private bool SyncEnabled()
		{
			if(actApp.ActFramework.SynchronizationManager.IsSyncEnabled)
			{
				return true; 
			}

			string error; 
			return actApp.ActFramework.SynchronizationManager.EnableDisableSyncOnLocal(true, out error);
		}

		/// <summary>
		/// Only an OK result from the connecting dialog counts as logged on. Any other result shows
		/// the failure message and sets NotLoggedIn, which OnBeforeLogoff relies on to skip LogOff.
		/// </summary>
		private void Logon()
		{	
		
            ConnectingDialog c = new ConnectingDialog(parent, parent.CurrentConnector);
            c.ShowDialog();
            if (c.DialogResult != DialogResult.OK)
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("Could not log into back office database");
                }

                MessageBox.Show(rm.GetString("LoginFailed"), 
                    rm.GetString("ACT"));
                parent.CurrentConnector.State = LoginState.NotLoggedIn;
                return;
			}
			else				
            {
                parent.CurrentConnector.State = LoginState.LoggedIn;
            }
		}

		/// <summary>
		/// Logs off only a connector in the LoggedIn state, then disposes the tab and clears
		/// bTabLoaded so that the next contact detail view adds a fresh tab. Menu cleanup runs
		/// last.
		/// </summary>
		private void OnBeforeLogoff(object sender, EventArgs e)
		{
			if(ERPAdaptor.OPCOTrace)
			{
				Object [] oo = {sender, e};
				ERPAdaptor.ALFTrace.WriteLine(oo);
			}

			if (parent != null &&
				parent.CurrentConnector != null &&
				parent.CurrentConnector.State == LoginState.LoggedIn)
			{
				parent.CurrentConnector.LogOff();
				parent.CurrentConnector = null;
			}

			if(parent != null && parent.Tab != null)
			{
				parent.Tab.Dispose();
				parent.ERPTab = null;
				bTabLoaded = false;
			}

			if(parent != null && parent.Menu != null)
			{
				parent.Menu.CleanUp();
			}	
		}


		/// <summary>
		/// Runs after the host session ends: releases the link manager, shuts the menu down and
		/// clears the business link and current connector. OnBeforeLogoff has already dealt with
		/// the tab.
		/// </summary>
		private void OnAfterLogoff(object sender, EventArgs e)
		{
			if(ERPAdaptor.OPCOTrace)
			{
				Object [] oo = {sender, e};
				ERPAdaptor.ALFTrace.WriteLine(oo);
			}

			if (parent != null)
			{
				parent.ReleaseLinkManager(); 

				if(parent.Menu != null)
				{
					parent.Menu.ShutDown();
				}		
				
				parent.BusinessLink = null;
				parent.CurrentConnector = null;
			}
		}
		
		private void OnShutdown(object sender, EventArgs e)
		{
			if(ERPAdaptor.OPCOTrace)
			{
				Object [] oo = {sender, e};
				ERPAdaptor.ALFTrace.WriteLine(oo);
			}

		}

        private void OnActFrameworkConverted(object sender, EventArgs e)
        {
            if(ERPAdaptor.OPCOTrace)
			{
                Object[] oo = { sender };
                ERPAdaptor.ALFTrace.WriteLine(oo);
			}

        }

        /// <summary>
        /// Decides by the view's interface name. On the contact detail view it makes sure the menu
        /// exists and adds the tab once. Any view change also checks the company or contact list
        /// columns, and every exception, including one from a missing menu, is caught and only
        /// traced.
        /// </summary>
        private void OnCurrentViewChanged(object sender, EventArgs e)
		{
			if(ERPAdaptor.OPCOTrace)
			{
                Object[] oo = { sender};
                ERPAdaptor.ALFTrace.WriteLine(oo);
				ERPAdaptor.ALFTrace.WriteLine(actApp.CurrentViewName);
			}
	
			try 
			{

                // The contact list column check also runs for the detail view so that the linked
                // column is present when the user returns to the list.
                if ("Act.UI.IContactDetailView".Equals(actApp.CurrentViewName))
                {
                    
                    ConfigureContactListViewColumnHeaders();
					// no reason to hvae to sync to get a tab & menu on the contact view
					if (parent.Menu != null)
					{
						
                        parent.Menu.SetContactLinkFunction(parent.Menu.AccountingMenu, true);
					}
					else
					{
						parent.Menu = MenuHandler.GetMenuHandler(parent);
						parent.Menu.SetContactLinkFunction(parent.Menu.AccountingMenu, true);
					}

					// Adds the existing tab only if it is not already loaded. When the tab is
					// null, a new one is built, its VisibleChanged handler is removed and added
					// again so exactly one copy is attached, and then it is added.
					if(parent.Tab != null &&  !this.bTabLoaded)
					{
						if(ERPAdaptor.OPCOTrace)
						{
							ERPAdaptor.ALFTrace.WriteLine(string.Format("\t adding new tab \r\n TabLoaded: {0} \r\n Stack Trace {0}", 
								bTabLoaded, System.Environment.StackTrace));
						}
						parent.Tab.Add();
						this.bTabLoaded = true;
					}
					else if(parent.Tab == null)
					{
						if(ERPAdaptor.OPCOTrace)
						{
							ERPAdaptor.ALFTrace.WriteLine(string.Format("\t disposing and adding new tab \r\n TabLoaded: {0} \r\n Stack Trace {0}", 
								bTabLoaded, System.Environment.StackTrace));
						}
						parent.ERPTab = new ERPLinkTab(parent);
                        parent.Tab.VisibleChanged -= new EventHandler(TabVisibleChanged);
                        parent.Tab.VisibleChanged += new EventHandler(TabVisibleChanged);
						parent.Tab.Add();
						this.bTabLoaded = true;
					}
				}
				else
				{
                    parent.Menu.SetContactLinkFunction(parent.Menu.AccountingMenu, true);
				}

				if ("Act.UI.ICompanyListView".Equals(actApp.CurrentViewName ))
				{
					this.ConfigureCompanyListViewColumnHeaders();
				}
				
				if ("Act.UI.IContactListView".Equals(actApp.CurrentViewName))
				{
					this.ConfigureContactListViewColumnHeaders();
				}
			}
			catch(Exception err)
			{
				if(ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteException(err);
				}
			}
		}

		/// <summary>
		/// Adds the linked-status icon column at position 0 of the current company list, unless the
		/// list is missing, has no columns, or already has such a column. The view is reactivated
		/// so the new column is drawn.
		/// </summary>
		private void ConfigureCompanyListViewColumnHeaders()
		{
			
			CompanyList l = actApp.ApplicationState.CurrentCompanyList;			
			if (l == null)
			{
				if(ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("ConfigureCompanyListViewColumnHeaders() - company list is null");
				}				

				return; 

			}

			DataDescriptorCollection columnDescriptors = l.FieldDescriptors;			
			if(columnDescriptors.Count == 0)
			{
				if(ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("ConfigureCompanyListViewColumnHeaders() - descriptor list is empty");
				}
				
				return;
			}

			if(CompanyListviewContainsHeaders())
			{
				if(ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("ConfigureCompanyListViewColumnHeaders() - already has linked columns");
				}
				
				return;
			}

			MutableEntityFieldDescriptor[] fieldDescriptors = 
				actApp.ActFramework.Companies.GetMutableEntityFieldDescriptors();

			if(ERPAdaptor.OPCOTrace && fieldDescriptors == null)
			{
				ERPAdaptor.ALFTrace.WriteLine("ConfigureCompanyListViewColumnHeaders() - field descriptors is null");				
			}
			else if(ERPAdaptor.OPCOTrace)
			{
				ERPAdaptor.ALFTrace.WriteLine(string.Format( "ConfigureCompanyListViewColumnHeaders() - field descriptors contains {0} items",
					fieldDescriptors.Length));				
			}


			// Picks framework descriptors whose text is "Backoffice Linked". The array has one
			// slot written at index 0, so when several match, the last one wins.
			IEnumerator fieldDescriptorEnum = fieldDescriptors.GetEnumerator();		
			MutableEntityFieldDescriptor [] companyDescriptors = new MutableEntityFieldDescriptor[1];
			
			int i = 0; 
			while(fieldDescriptorEnum.MoveNext())
			{
				switch(fieldDescriptorEnum.Current.ToString())
				{
					case "Backoffice Linked":
						if(ERPAdaptor.OPCOTrace)
						{
							ERPAdaptor.ALFTrace.WriteLine("need to add linked icon column to company list view");
						}
						companyDescriptors[i] = CreateLinkedCompanyMutableEntityDescriptor((MutableEntityFieldDescriptor)fieldDescriptorEnum.Current);
						break; 
				}			
			}
			if(companyDescriptors[0] == null)
			{
				return;
			}
			columnDescriptors.BeginEdit();
			columnDescriptors.Insert(0, companyDescriptors[0]);
			columnDescriptors.EndEdit();
			
            this.actApp.CurrentView.OnViewActivate();			
		}

		/// <summary>
		/// Like the company version, but the icon column goes into position 2. For example, a list
		/// with two columns gets it appended as the third, while a list with five columns has it
		/// inserted before the old third.
		/// </summary>
		private void ConfigureContactListViewColumnHeaders()
		{
            ContactList l = actApp.ApplicationState.CurrentContactList;
            if (l == null)
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("ConfigureContactListViewColumnHeaders() - field descriptors is empty");
                }
                return;
            }

            DataDescriptorCollection columnDescriptors = l.FieldDescriptors;

            if (columnDescriptors.Count == 0)
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("ConfigureContactListViewColumnHeaders() - field descriptors is empty");
                }
                return;
            }

            if (ContactListviewContainsHeaders())
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("ConfigureContactListViewColumnHeaders() - already has linked columns");
                }
                return;
            }

            MutableEntityFieldDescriptor[] fieldDescriptors =
				actApp.ActFramework.Contacts.GetMutableEntityFieldDescriptors();

			if(ERPAdaptor.OPCOTrace && fieldDescriptors == null)
			{
				ERPAdaptor.ALFTrace.WriteLine("ConfigureContactListViewColumnHeaders() - field descriptors is null");				
			}
			else if(ERPAdaptor.OPCOTrace)
			{
				ERPAdaptor.ALFTrace.WriteLine(string.Format( "ConfigureContactListViewColumnHeaders() - field descriptors contains {0} items",
					fieldDescriptors.Length));				
			}
			
			IEnumerator fieldDescriptorEnum = fieldDescriptors.GetEnumerator();		
			
			MutableEntityFieldDescriptor [] contactDescriptors = new MutableEntityFieldDescriptor[1];

			int i = 0;
			while(fieldDescriptorEnum.MoveNext())
			{
				switch(fieldDescriptorEnum.Current.ToString())
				{
					case "Backoffice Linked":
						if(ERPAdaptor.OPCOTrace)
						{
							ERPAdaptor.ALFTrace.WriteLine("need to add linked icon column to contact list view");
						}
						contactDescriptors[i++] = CreateLinkedMutableEntityDescriptor((MutableEntityFieldDescriptor)fieldDescriptorEnum.Current);
						break; 
				}			
			}

			if(contactDescriptors[0] == null)
			{
				return;
			}
			columnDescriptors.BeginEdit();
			if(columnDescriptors.Count <= 2)
			{
				columnDescriptors.Add(contactDescriptors[0]);
			}
			else
			{
				columnDescriptors.Insert(2, contactDescriptors[0]);
			}
			columnDescriptors.EndEdit();			

			this.actApp.CurrentView.OnViewActivate();			
		}

		/// <summary>
		/// Wraps the field descriptor in the company linked type and gives it a 16 by 16 linked
		/// icon as its only image.
		/// </summary>
		private LinkedCompanyMutableEntityDescriptor CreateLinkedCompanyMutableEntityDescriptor(
			MutableEntityFieldDescriptor descriptor)
		{
			LinkedCompanyMutableEntityDescriptor linked =
				new LinkedCompanyMutableEntityDescriptor(descriptor);

			if(ERPAdaptor.OPCOTrace)
			{
				ERPAdaptor.ALFTrace.WriteLine("CreateLinkedCompanyMutableEntityDescriptor(): getting linked_contact.ico embedded image");
			}

            Image bm = GetImageFromIcon("linked_contact.ico");

            bm = bm.GetThumbnailImage(16,16,null,System.IntPtr.Zero);				
			linked.Images = new Image [] {bm} ;			
			return linked;
		}

		/// <summary>
		/// Same as the company version but builds the contact linked type.
		/// ContactListviewContainsHeaders also uses it to upgrade a plain descriptor in place.
		/// </summary>
		private LinkedMutableEntityDescriptor CreateLinkedMutableEntityDescriptor(
			MutableEntityFieldDescriptor descriptor)
		{
			LinkedMutableEntityDescriptor linked =
				new LinkedMutableEntityDescriptor(descriptor);

			if(ERPAdaptor.OPCOTrace)
			{
				ERPAdaptor.ALFTrace.WriteLine("CreateLinkedMutableEntityDescriptor(): getting linked_contact.ico embedded image");
			}

            Image bm = GetImageFromIcon("linked_contact.ico");

            bm = bm.GetThumbnailImage(16,16,null,System.IntPtr.Zero);				
			linked.Images = new Image [] {bm} ;			
			return linked;
		}

		/// <summary>
		/// Builds the editable descriptor type with the editable icon, sized the same way as the
		/// linked ones.
		/// </summary>
		private EditableMutableEntityDescriptor CreateEditableMutableEntityDescriptor(
			MutableEntityFieldDescriptor descriptor)
		{
			EditableMutableEntityDescriptor editable =
				new EditableMutableEntityDescriptor(descriptor);
			
			if(ERPAdaptor.OPCOTrace)
			{
				ERPAdaptor.ALFTrace.WriteLine("CreateEditableMutableEntityDescriptor(): getting editable_contact.ico embedded image");
			}

            Image bm = GetImageFromIcon("editable_contact.ico");
															
			bm = bm.GetThumbnailImage(16, 16, null, System.IntPtr.Zero);
			editable.Images = new Image [] {bm} ;
			return editable;
		}

        /// <summary>
        /// Loads the named icon from this assembly's manifest resources under the "ERPAdaptor."
        /// prefix and draws it at 16 by 16 onto a new 16-bit bitmap. The icon and graphics objects
        /// are disposed; the bitmap is returned to the caller.
        /// </summary>
        private Image GetImageFromIcon(string iconName)
        {
            Icon bi = null;
            // Get the alg logo
            int size = 16;

            Assembly Assem = Assembly.GetAssembly(typeof(ERPAdaptor));
            string imageSource = "ERPAdaptor." + iconName;
            Stream sourceStream = Assem.GetManifestResourceStream(imageSource);
            bi = new Icon(sourceStream, size, size);

            // Draw image onto memstream
            Bitmap bmStream = new Bitmap(size, size,
        System.Drawing.Imaging.PixelFormat.Format16bppRgb555);
            bmStream.MakeTransparent();

            Image bm = bmStream;
            Graphics g = Graphics.FromImage(bm);
            g.DrawIcon(bi, 0, 0);
            g.Dispose();
            bi.Dispose();

            return bm;
        }

		/// <summary>
		/// Returns true as soon as any column's text is "Backoffice Linked". The caller must
		/// already have checked that the current company list is not null.
		/// </summary>
		private bool CompanyListviewContainsHeaders()
		{
            CompanyList l = actApp.ApplicationState.CurrentCompanyList;
           DataDescriptorCollection columnDescriptors = l.FieldDescriptors;
		   IEnumerator dcEnum = columnDescriptors.GetEnumerator();
		   ArrayList sourceData = new ArrayList();

			if(ERPAdaptor.OPCOTrace && columnDescriptors == null)
			{
				ERPAdaptor.ALFTrace.WriteLine("CompanyListviewContainsHeaders() - field descriptor list is null");
			}
			else	if(ERPAdaptor.OPCOTrace && columnDescriptors != null)
			{
				ERPAdaptor.ALFTrace.WriteLine(
					string.Format("CompanyListviewContainsHeaders() - field descriptor count {0}", columnDescriptors.Count));
			}
		
            while (dcEnum.MoveNext())
            {
                switch (dcEnum.Current.ToString())
                {
                    case "Backoffice Linked":
						if(ERPAdaptor.OPCOTrace)
						{
							ERPAdaptor.ALFTrace.WriteLine("CompanyListviewContainsHeaders() - found backoffice linked field");
						}
						return true;
                }
            }
			return false; 
		}

		/// <summary>
		/// Besides reporting whether the linked column exists, it upgrades a plain descriptor found
		/// there to the linked type at the same index and reactivates the view. The flag b stops
		/// the loop after the first match, so the enumerator is not advanced after the edit.
		/// </summary>
		private bool ContactListviewContainsHeaders()
		{
		    bool b = false;

		   ContactList l = actApp.ApplicationState.CurrentContactList;
           DataDescriptorCollection columnDescriptors = l.FieldDescriptors;
		   IEnumerator dcEnum = columnDescriptors.GetEnumerator();
		   ArrayList sourceData = new ArrayList();

			if(ERPAdaptor.OPCOTrace && columnDescriptors == null)
			{
				ERPAdaptor.ALFTrace.WriteLine("ContactListviewContainsHeaders() - field descriptor list is null");
			}
			else	if(ERPAdaptor.OPCOTrace && columnDescriptors != null)
			{
				ERPAdaptor.ALFTrace.WriteLine(
					string.Format("ContactListviewContainsHeaders() - field descriptor count {0}", columnDescriptors.Count));
			}

			// index counts the enumerated columns, so it gives the position of the match for
			// RemoveAt and Insert.
			int index = 0;
		
            while (!b && dcEnum.MoveNext())
            {
                switch (dcEnum.Current.ToString())
                {
                    case "Backoffice Linked":
						if(ERPAdaptor.OPCOTrace)
						{
							ERPAdaptor.ALFTrace.WriteLine("ContactListviewContainsHeaders() - found backoffice linked field");
						}

						MutableEntityFieldDescriptor descriptor =
							(MutableEntityFieldDescriptor)dcEnum.Current;
						
						b = true;
						
						int updateIndex = index;  

						if(descriptor != null && !(descriptor is LinkedMutableEntityDescriptor))
						{							
							columnDescriptors.BeginEdit();																					
							columnDescriptors.RemoveAt(updateIndex);							
							columnDescriptors.Insert(updateIndex, CreateLinkedMutableEntityDescriptor(descriptor));	
							columnDescriptors.EndEdit();
							this.actApp.CurrentView.OnViewActivate();																								
						}

						break; 
				}
				index++;
			}
			dcEnum.Reset();			
			return b;
		}

		/// <summary>
		/// When the layout that changed is a contact detail layout, temporary or not, and the tab
		/// is not yet loaded, the tab is added once.
		/// </summary>
		private void OnLayoutChanged(LayoutFileInfo layoutFileInfo)
		{
			if(ERPAdaptor.OPCOTrace)
			{
				Object [] oo = {layoutFileInfo};
				ERPAdaptor.ALFTrace.WriteLine(oo);
			}

			if(layoutFileInfo.layoutType == LayoutType.ContactDetailPlugin || 
				layoutFileInfo.layoutType == LayoutType.TemporaryContactDetailPlugin )
			{			
				if(parent.Tab != null &&  !this.bTabLoaded)
				{
					if(ERPAdaptor.OPCOTrace)
					{
						ERPAdaptor.ALFTrace.WriteLine(string.Format("\t adding tab \r\n TabLoaded: {0} \r\n Stack Trace {0}", 
							bTabLoaded, System.Environment.StackTrace));
					}
					parent.Tab.Add();
					this.bTabLoaded = true;
				}				
			}
		}

		/// <summary>
		/// After a contact detail layout loads, the old tab is removed, disposed and cleared, and a
		/// new tab is built. The new tab is added straight away only when the contact detail view
		/// is showing; otherwise the view-change handler adds it later.
		/// </summary>
		private void OnLayoutLoaded(LayoutFileInfo layoutFileInfo)
		{			
			if(ERPAdaptor.OPCOTrace)
			{
				Object [] oo = {layoutFileInfo};
				ERPAdaptor.ALFTrace.WriteLine(oo);
			}
			if(parent.Tab != null)
			{
				if(ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine(string.Format("\t disposing tab and adding new one \r\n TabLoaded: {0} \r\n Stack Trace {0}", 
						bTabLoaded, System.Environment.StackTrace));
				}

				if(layoutFileInfo.layoutType == LayoutType.ContactDetailPlugin || 
					layoutFileInfo.layoutType == LayoutType.TemporaryContactDetailPlugin )
				{					
					
					parent.Tab.Remove();
					parent.Tab.Dispose();
					parent.SetTabToNull(); 
					this.bTabLoaded = false;

					parent.ERPTab = new ERPLinkTab(parent);
					
					if("Act.UI.IContactDetailView".Equals(actApp.CurrentViewName))
					{
						parent.Tab.Add();
						this.bTabLoaded = true;
					}
				}
			}
		}
		
		private void OnConverted(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Acts only on the logged-on user. When allowed, a missing connector, the generic
		/// "Accounting Link" vendor or a cancelled login all give HelpAndSetupOnly, and any other
		/// connector gives Enabled; when not allowed, the menu gives HelpOnly. The user's stored
		/// flag is written only when it differs.
		/// </summary>
		private void OnAccountingPermissionChanged(string userName, bool allowed)
		{			
            if(ERPAdaptor.OPCOTrace)
            {
                Object [] oo = {userName, allowed};
                ERPAdaptor.ALFTrace.WriteLine(oo);
            }
			if(actApp.ActFramework.CurrentUser.UserLogOn == userName)
			{						
                MenuState state; 
                if (allowed)
                {                    
                    if(parent.CurrentConnector == null || parent.CurrentConnector.DriverVendor == "Accounting Link" || 
						parent.CurrentConnector.State == LoginState.LoginCanceled)
                    {
                        state = MenuState.HelpAndSetupOnly;
                    }
                    else
                    {
                        state = MenuState.Enabled;
                    }
                }
				else
				{
                    state = MenuState.HelpOnly;
				}

                parent.Menu.EnableAccountingMenus(state);

                // Plugins hear the same menu state that was applied to the accounting menu.
                if (PluginMenuEventHandler != null)
				{
                    AccountingMenuPluginEventArgs e  = 
                            new AccountingMenuPluginEventArgs(state);
                    PluginMenuEventHandler(this, e);
				}
				
				if (actApp.ActFramework.CurrentUser.UseAccountingLink != allowed)
				{
					actApp.ActFramework.CurrentUser.SetUseAccountingLink(
						actApp.ActFramework.Users, allowed);
				}
			}		    
		}
		
		/// <summary>
		/// Refreshes the menus whenever the tab's visibility changes, provided a menu exists.
		/// </summary>
		private void TabVisibleChanged(object sender, EventArgs args)
		{
			if(ERPAdaptor.OPCOTrace)
			{
				// this is frequently second in the sequence of events from
				// on contact change etc.  but it get called twice
				// once because its visibility has changed tom a hidden state
				// the second time it is called because the controls dimensions have
				// changed due the windows message PAINT we will no allow it to refresh
				// both times
				
				ERPAdaptor.ALFTrace.WriteLine("");
				
			}
			if(parent.Menu != null)
			{       
				parent.Menu.RefreshMenus();
			}
		}

        /// <summary>
        /// Each change of the current contact reloads the tab's HTML from the connector.
        /// </summary>
        public void OnContactChange(object sender, EventArgs args)
        {
            if (ERPAdaptor.OPCOTrace)
            {
                Object[] oo = { sender, args };
                ERPAdaptor.ALFTrace.WriteLine(oo);
            }

            ShowTabDataForContact();
        }

        /// <summary>
        /// The column check is queued with BeginInvoke so it runs on the UI thread after the list
        /// change has finished. Errors from queuing are written to the trace.
        /// </summary>
        public void OnContactListChange(object sender, EventArgs args)
        {
            if (ERPAdaptor.OPCOTrace)
            {
                Object[] oo = { sender, args };
                ERPAdaptor.ALFTrace.WriteLine(oo);
            }

            ShowTabDataForContact();

            try
            {
                this.actApp.BeginInvoke(new AddCustomColumns(ConfigureContactListViewColumnHeaders));					
            }
            catch (Exception err)
            {
                ERPAdaptor.ALFTrace.WriteLine(err.Message);
            }
        }
		
        public void OnCurrentCompanyChange(object sender, EventArgs args)
        {
            if (ERPAdaptor.OPCOTrace)
            {                
                Object[] oo = { sender, args };
                ERPAdaptor.ALFTrace.WriteLine(oo);
            }
        }
        
        /// <summary>
        /// Queues the company column check the same way as the contact list handler.
        /// </summary>
        public void OnCurrentCompanyListChange(object sender, EventArgs args)
        {
            if (ERPAdaptor.OPCOTrace)
            {
                Object[] oo = { sender, args };
                ERPAdaptor.ALFTrace.WriteLine(oo);
            }

			try
			{
				this.actApp.BeginInvoke(new AddCustomColumns(ConfigureCompanyListViewColumnHeaders));					
			}
			catch (Exception err)
			{
				ERPAdaptor.ALFTrace.WriteLine(err.Message);
			}
            
        }

        /// <summary>
        /// Returns an empty string when no contact is current, and a fixed HTML message when there
        /// is no connector. Otherwise it sends a filled HTML_CONTENT message to the connector and
        /// returns the first returned Record's text, or an empty string when the post fails or no
        /// record comes back.
        /// </summary>
        public string GetContentFromConnector(string URL, string PostData, ref string MIMEType)
        {
            string sDocument = string.Empty; 

            // Get the current contact
            Contact contact = actApp.ApplicationState.CurrentContact;
            string recordID = string.Empty; 
            string Type =  string.Empty; 
                 
            if (contact == null)
                return string.Empty ;

			if(parent.CurrentConnector == null)
			{
				return this.TabContentNoConnector(); 
			}

			// When the contact is linked, the list is expected to hold the back-office record ID
			// at index 0 and its type at index 1. An unlinked contact sends empty values for both.
			ArrayList al = parent.BusinessLink.GetBackOfficeID(parent.CurrentConnector.EntityID.ToString(), contact.ID.ToString(), "CONTACT");
			if(al.Count > 0)
			{
				recordID = (string)al[0];
				Type = (string)al[1]; 

			}
            // Get the Remote HTML
            // Get the document for messaging

            MethodInfo delegateMethod = null;
            XmlDocument xmlDocModel = parent.BusinessLink.XMLUtilities.GetResourcedDoc((int) InterAppMessageHandler.msgResourceEnum["HTML_CONTENT"]);

            // This check only confirms that the template has a Records node; the new Record
            // element below is appended under the identity info node.
            XmlNode node = xmlDocModel.SelectSingleNode("HTMLContent/Records");
            if (node == null)
                throw new Exception("Mal formed XML in HTML_CONTENT template");

            // Set Connection Info
            node = xmlDocModel.SelectSingleNode("HTMLContent/Parms/Identity/info");
            node.Attributes.GetNamedItem("CONNECTORID").Value = parent.CurrentConnector.ConnectorID.ToString();
            node.Attributes.GetNamedItem("CONNECTION_STRING").Value = parent.CurrentConnector.ConnectionString;

            // Add the data
            XmlElement elt = xmlDocModel.DocumentElement;
            elt = xmlDocModel.CreateElement("Record");
            elt.SetAttribute("RecordID", recordID);
            elt.SetAttribute("Type", Type);
            elt.SetAttribute("URL", URL);
            elt.SetAttribute("PostData", PostData);
            node.AppendChild(elt);
            
            // Posts the document under the outgoing message ID and waits for the named return
            // message. The reply is read back from the same document passed by reference.
            bool result = InterAppMessageHandler.PostMessage(ref delegateMethod,
                (int) InterAppMessageHandler.msgEnum["GET_XML_PACKET_FROM_BACK_OFFICE"],
                ref xmlDocModel, parent.CurrentConnector.ConnectorID.ToString(),
                (int) InterAppMessageHandler.msgEnum["RETURN_XML_PACKET_TO_FRONT_OFFICE"]);

            if (result)
            {
                if (xmlDocModel.SelectSingleNode("HTMLContent/Records/Record") != null)
                    sDocument = xmlDocModel.SelectSingleNode("HTMLContent/Records/Record").InnerText;
            }

            return sDocument;
        }

		/// <summary>
		/// Fetches the content first, then pushes it into the tab's browser when the parent and tab
		/// exist.
		/// </summary>
		private void ShowTabDataForContact()
		{
			string mimeType = string.Empty;
			string s = this.GetContentFromConnector(null, null, ref mimeType);
			
			if(parent == null )
			{
				ERPAdaptor.ALFTrace.WriteLine("ShowTabDataForContact: parent is null");
				return;
			}
			
			if(parent.Tab == null)
			{
				ERPAdaptor.ALFTrace.WriteLine("ShowTabDataForContact: parent.Tab is null");
				return;
			}

			parent.Tab.RefreshBrowser(s);
		}


		/// <summary>
		/// Reads the NoConnector text through a local resource manager and wraps it in the tab's
		/// HTML page.
		/// </summary>
		private string TabContentNoConnector()
		{
			if (ERPAdaptor.OPCOTrace)
			{
				ERPAdaptor.ALFTrace.WriteLine("");
			}

			System.Resources.ResourceManager rm;
			rm = new System.Resources.ResourceManager("ERPAdaptor.ERPStrings", System.Reflection.Assembly.GetExecutingAssembly());
			string noConnector = rm.GetString("NoConnector");

			return TabContentHtml(noConnector);
		}
		
		/// <summary>
		/// Builds a small styled page: a body style plus one header-styled table row whose last
		/// cell holds the message as a paragraph. The message text is inserted as is.
		/// </summary>
		private string TabContentHtml(string message)
		{
			System.Text.StringBuilder MyString = new System.Text.StringBuilder("<html><head><title></title>\n");
			MyString.Append("<style type=\"text/css\">\n");
			MyString.Append("<!--\n");
			MyString.Append("BODY\n");
			MyString.Append("{\n");
			MyString.Append("    FONT-FAMILY: Verdana, Arial, Helvetica;\n");
			MyString.Append("    FONT-SIZE: 8pt;\n");
			MyString.Append("    COLOR: black;\n");
			MyString.Append("    BACKGROUND-COLOR: #F4F5FB;\n");
			MyString.Append("}\n");
			MyString.Append(".TableHeader\n");
			MyString.Append("{\n");
			MyString.Append("    FONT-FAMILY: Verdana, Arial, Helvetica;\n");
			MyString.Append("    FONT-SIZE: 8pt;\n");
			MyString.Append("    FONT-WEIGHT: Bold;\n");
			MyString.Append("    TEXT-ALIGN: Left;\n");
			MyString.Append("    COLOR: white;\n");
			MyString.Append("    BACKGROUND-COLOR: #8DA2CA;\n");
			MyString.Append("}\n");
			MyString.Append("-->\n");
			MyString.Append("</style>\n");
			MyString.Append("</head>\n");
			MyString.Append("<body>\n");
			MyString.Append("  <table border=\"0\" width=\"100%\" class=\"TableHeader\">\n");
			MyString.Append("  <tbody class=\"TableHeader\">\n");
			MyString.Append("    <tr>\n");
			MyString.Append("      <td width=\"32\"></td>\n");
			MyString.Append("      <td width=\"5\">\n");
			MyString.Append("      <td>\n");
			MyString.Append("        <p align=\"left\">" + message + "</p>\n");
			MyString.Append("      </td>\n");
			MyString.Append("    </tr>\n");
			MyString.Append("  </tbody>\n");
			MyString.Append("  </table>\n");
			MyString.Append("</body>\n");
			MyString.Append("</html>");

			return MyString.ToString();
			
		}

		/// <summary>
		/// Runs only when the connector's LINK preference equals the AUTO string. The interval in
		/// minutes comes from AutoTimer.xml in the workgroup folder, which is created with 30 when
		/// absent; values under 10 become 10. A Setting of "5" gives 600000 ms; a missing or
		/// non-numeric value keeps 1800000 ms.
		/// </summary>
		private void CheckForAutoUpdate()
		{
			string linkSync = rm.GetString("LINK");
			string auto = rm.GetString("AUTO");

			long syncTimerInterval = 1800000;

			PreferenceCollection prefCollection =
				parent.CurrentConnector.Connector.Credentials.PrefCollection;

			if((string)prefCollection[linkSync] == auto)
			{							
				string workGroupDirName = actApp.ActFramework.SupplementalFileManager.Workgroup.Path;
				string directoryAndFileName = string.Format("{0}\\{1}", workGroupDirName, "AutoTimer.xml");

				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				string syncSetting = string.Empty;

				if(!File.Exists(directoryAndFileName))
				{
					// A newly created file leaves syncSetting empty, so the default interval of
					// 1800000 ms (30 minutes) applies on this run.
					doc.InnerXml = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><SyncTimer><Timer Setting =\"30\"/> </SyncTimer>";
					doc.Save(directoryAndFileName);
				}
				else
				{
					doc.Load(directoryAndFileName);
					XmlNode node = doc.SelectSingleNode ("SyncTimer/Timer");

					if(node.Attributes.GetNamedItem("Setting") != null)
					{
						syncSetting = node.Attributes.GetNamedItem("Setting").InnerText;
					}
				}
				
				if(syncSetting != string.Empty )
				{
					int syncInterval = 30;
					try
					{
						syncInterval = Convert.ToInt32(syncSetting);
						if(syncInterval < 10 )
						{
							syncInterval = 10;
						}
					}
					catch(Exception)
					{
						// its not a number
					}
					syncTimerInterval = syncInterval * 60 * 1000;
				}
			
				// The thread is only created here; the timer calls RunSync directly. The old timer
				// is disposed first so that two timers never run at once.
				syncThread = new Thread(new ParameterizedThreadStart(RunSync));
				syncThread.Priority = ThreadPriority.AboveNormal;

				if(syncTimer != null)
				{
					syncTimer.Dispose();
				}

				syncTimer = new System.Threading.Timer(new TimerCallback(RunSync), 
					null, syncTimerInterval, syncTimerInterval);
			}
		}

		#region Event Handlers

		/// <summary>
		/// Starts the prepared sync thread if one exists.
		/// </summary>
		private void SyncThreadStart(object state)
		{	
			if (syncThread != null)
			{
				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("Starting auto update thread");					
				}
				syncThread.Start();
			}
		}

		/// <summary>
		/// Skips the run while a sync is already executing, judged by the static execution state,
		/// and also when there is no current connector.
		/// </summary>
		private void RunSync(object state)
		{			
			if (ERPAdaptor.OPCOTrace)
			{
				ERPAdaptor.ALFTrace.WriteLine("");
			}
			SynchronizeLinks sl = new SynchronizeLinks(parent.ActApp);
			if(SynchronizeLinks.ExecutionState == SyncState.RUNNING)
			{ 
				return;
			}

			if(parent.CurrentConnector != null)
			{
				sl.Run(parent.CurrentConnector.Connector);
			}
		}

		#endregion

		/// <summary>
		/// Waits in 30-second steps until no sync is running, then aborts the sync thread and
		/// disposes the timer. Clearing syncThread lets StartAutoUpdateThread set auto update up
		/// again.
		/// </summary>
		internal void KillAutoUpdateThread()
		{		
			while(SynchronizeLinks.ExecutionState == SyncState.RUNNING)
			{
				Thread.Sleep(30000);
			}
            if(syncThread != null)
			    syncThread.Abort();
			syncThread = null;
			if(syncTimer != null)
			{
				syncTimer.Dispose();
				syncTimer = null;
			}
		}

		/// <summary>
		/// Sets up auto update only when no sync thread exists. CheckForAutoUpdate reads the
		/// current connector's credentials, so a current connector is needed.
		/// </summary>
		internal void StartAutoUpdateThread()
		{
			if (syncThread == null)
			{
				CheckForAutoUpdate();
			}
		}
		
		/// <summary>
		/// Looks up the accounting button in the "Connected Menus" command bar and gives it by
		/// reference to plugin subscribers along with details of the current connector, which must
		/// not be null. A menu event with Enabled is raised afterward.
		/// </summary>
		internal void RefreshActivityMenu()
		{
			CommandBar commandBar = parent.ActApp.Explorer.CommandBarCollection["Connected Menus"];
			CommandBarButton actmenu = commandBar.ControlCollection["AccountingMenu"] as CommandBarButton;
			if (PluginEventHandler != null)
			{
				PluginEventHandler(this, 
					new AccountingPluginEventArgs(parent.CurrentConnector.BrandingBackOfficeName, 
					parent.CurrentConnector.DriverVendor, ref actmenu, ConnectionString,
					parent.CurrentConnector.EntityID, parent.Help));
			}

			if (PluginMenuEventHandler != null)
			{
                AccountingMenuPluginEventArgs e =
                    new AccountingMenuPluginEventArgs(MenuState.Enabled);
					PluginMenuEventHandler(this, e);
			}

		}

		/// <summary>
		/// Tells menu plugins to fall back to HelpAndSetupOnly.
		/// </summary>
		internal void RemoveActivityMenu()
		{
			CommandBar commandBar = parent.ActApp.Explorer.CommandBarCollection["Connected Menus"];
			CommandBarButton actmenu = commandBar.ControlCollection["AccountingMenu"] as CommandBarButton;
			if (PluginMenuEventHandler != null)
			{
                AccountingMenuPluginEventArgs e =
                    new AccountingMenuPluginEventArgs(MenuState.HelpAndSetupOnly);
					PluginMenuEventHandler(this, e);
			}
		}
		


    }
}
