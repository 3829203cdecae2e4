/*
 * Builds and manages the accounting menu in the host application's "Connected Menus" bar, and
 * routes its commands to dialogs, background sync and import. One MenuHandler is kept in a static
 * field: GetMenuHandler creates it on first use, and its constructor puts the root button just
 * before the help menu, then calls BuildContactMenu to register each command id and hang a button
 * for it under the root. EnableAccountingMenus turns items on and off by registering or revoking
 * their command ids, and RefreshMenus picks that state from the current user and connector.
 * CleanUp removes the root button from the bar, and ShutDown drops the cached instance.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Resources;

using System.Reflection;

using Act.UI;
using Act.UI.Core;
using System.Threading;
using System.Data;

namespace ERPAdaptor
{
	/// <summary>
	/// This class holds information about the menu for accounting system integration
	/// </summary>
		public class MenuHandler
		{
			#region local vars 
			/// <summary>
			/// Host adaptor that gives access to the application, branding manager, current
			/// connector and message handler; every handler here goes through it.
			/// </summary>
			private ERPAdaptor framework;
			/// <summary>
			/// Cached handler. It is only set on the last line of the constructor, so if
			/// construction throws, the next GetMenuHandler call tries to build a new one.
			/// </summary>
			static private MenuHandler instance;
			/// <summary>
			/// Root button of the accounting menu. It is assigned only when the "Connected Menus"
			/// bar is found, and BuildContactMenu hangs every sub item on it.
			/// </summary>
			private CommandBarButton accountingMenu;
			/// <summary>
			/// Supplies localized menu labels and the branded menu name from the
			/// ERPAdaptor.ERPStrings resources in this assembly.
			/// </summary>
			private ResourceManager rm;
			#endregion //local vars

			#region constructor and properties
			/// <summary>
			/// 
			/// </summary>
			public CommandBarButton AccountingMenu
			{
				// Gives the same button the constructor created and filled, or null if it was
				// never built.
				get { return accountingMenu; }
			}

			/// <summary>
			/// 
			/// </summary>
			/// <param name="fw"></param>
			/// <returns></returns>
			static public MenuHandler GetMenuHandler(ERPAdaptor fw)
			{
				// The new handler's constructor stores itself in instance, so later calls skip
				// this branch and return the cached one. While a handler is cached, the fw
				// argument is ignored.
				if (instance == null)
				{
					return new MenuHandler(fw);
				}

				return instance;
			}
			#endregion
			/// <summary>
			/// 
			/// </summary>
			private MenuState menuState = MenuState.HelpAndSetupOnly;

			/// <summary>
			/// 
			/// </summary>
			/// <param name="fw"></param>
			private MenuHandler(ERPAdaptor fw)
			{
				this.framework= fw;

				if (ERPAdaptor.OPCOTrace)
				{
					object[] msgCollection = {fw};
					ERPAdaptor.ALFTrace.WriteLine(msgCollection );
				}

				// Must be created before the branding lookup and BuildContactMenu, because both
				// read their labels through rm.
				rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly() );

				String strCache;

				//Now actually build it
				// remove help menu and add it later so that it is still visible last in the list
				//  find current entry and store it
				strCache= "act-ui://com.act/application/menu/help";

				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: get CommandBarControl");
				}
				// Keeps a reference to the existing help menu so it can be taken out and added
				// back after the accounting menu, which keeps help last in the bar.
				CommandBarControl  HelpMenu = this.framework.ActApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[strCache];

				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: get handle to top level menu");
				}
				CommandBar menuBar = this.framework.ActApp.Explorer.CommandBarCollection["Connected Menus"];

				if (ERPAdaptor.OPCOTrace && menuBar == null)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: menuBar is null");
				}

				if (menuBar != null)
				{
					if (ERPAdaptor.OPCOTrace)
					{
						ERPAdaptor.ALFTrace.WriteLine("menu bar is not null");
					}
					//make the accounting link menu
					if (ERPAdaptor.OPCOTrace)
					{
						ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: set branding name");
					}

					if (ERPAdaptor.OPCOTrace && this.framework.BrandingManager == null)
					{
						ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: BrandingManager is null");
					}

					if (ERPAdaptor.OPCOTrace && rm== null)
					{
						ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: rm is null");
					}
					// The branding manager picks the menu caption, using the "AccountingMenu"
					// resource entry as its key.
					string name = this.framework.BrandingManager.OemBrandString("AccountingMenu",rm);

					if (ERPAdaptor.OPCOTrace && name == null)
					{
						ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: name is null");
					}

					// Appends the registered mark to branded captions that start with
					// "&QuickBooks". For example, "&QuickBooks" becomes "&QuickBooks®".
					if (name.StartsWith("&QuickBooks")){
						name += "®"; //[PPCR050336723]Shortcut keys on "&behaviour"
					}

					//protect against this menu being added twice
					strCache = "ACCOUNTINGMENU";

					if (ERPAdaptor.OPCOTrace)
					{
						ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: check whether menu already exists");
					}

					// Looks for a root menu left by an earlier handler, so that creating a handler
					// twice never shows two accounting menus.
					CommandBarControl ExistingAcccountingMenu = framework.ActApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[strCache];

					if (ExistingAcccountingMenu != null)
					{
						if (ERPAdaptor.OPCOTrace)
						{
							ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: removing previous menu bar");
						}

						if (ERPAdaptor.OPCOTrace)
						{
							ERPAdaptor.ALFTrace.WriteLine("ExistingAcccountingMenu is null");
						}
						menuBar.ControlCollection.Remove(ExistingAcccountingMenu);
					}


					if (ERPAdaptor.OPCOTrace)
					{
						ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: creating new menubar control");
					}

					// The command id "AccountingMenu" is the key RefreshMenus later uses to find
					// this button in the bar's control collection.
					accountingMenu = new CommandBarButton
						(name,"",(EventHandler)null,"AccountingMenu",(Image)null,(Image)null,default(CommandBarControl.ItemDisplayStyle),false,"ABL");

				}

				if (HelpMenu != null)
				{
					if (ERPAdaptor.OPCOTrace)
					{
						ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: remove help menu");
					}
				
					// Removing help before the add below makes the accounting menu land ahead of
					// it, since Add places the control at the end.
					menuBar.ControlCollection.Remove(HelpMenu);
				}


				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: add the accounting menu to to menubar control collection");
				}

				menuBar.ControlCollection.Add(accountingMenu);
						

				if (HelpMenu != null)
				{

					if (ERPAdaptor.OPCOTrace)
					{
						ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: replace the help menu");
					}

					// Re-adding help after the accounting menu moves it back to the last position.
					menuBar.ControlCollection.Add(HelpMenu);
				}
						
				//set up the menu commands.  They are built here, but enabled and disabled in
				// EnableAccountingMenus
				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("Building contact menu");
				}

				// Sub items need accountingMenu to exist, so this runs only after the root button
				// has been created and added to the bar.
				BuildContactMenu();

				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.ctor: done building contact menu");
				}

				// Caching at the very end means a handler is only reused once the whole menu has
				// been built.
				instance = this;
			}

			/// <summary>
			/// 
			/// </summary>
			public void handleRemove(String target)
			{
				if (ERPAdaptor.OPCOTrace)
				{
					object[] msgCollection = {target};
					ERPAdaptor.ALFTrace.WriteLine(msgCollection);
				}

				try
				{
					// Shows the remove-connection dialog modally. It is disposed right after it
					// closes.
					Remove_SelectConnection rcm = new Remove_SelectConnection(this.framework);
				
					rcm.Enabled = true;
					rcm.TopMost = true;
					rcm.Visible = false;
					rcm.ShowDialog();
					rcm.Dispose();

				}
				catch (Exception ex)
				{
					// Failures are shown to the user as a stack trace and only written to the
					// trace when OPCOTrace is on. The exception does not go past this handler.
					MessageBox.Show(ex.StackTrace);
					if (ERPAdaptor.OPCOTrace) 
					{
						string  strcmEx = String.Format("Error in \tMenuHandler.handleRemove {0}", ex.Message);
                        ERPAdaptor.ALFTrace.WriteException(strcmEx);
					}
				}
			}

			/// <summary>
			/// 
			/// </summary>
			public void handleSetup(String target)
			{


				if (ERPAdaptor.OPCOTrace)
				{
					object[] msgCollection = {target};
					ERPAdaptor.ALFTrace.WriteLine(msgCollection);
				}

				try
				{
					// Only constructs the setup handler and does not keep the reference. This
					// method is also called by handleUpdate and handleImport when no connector is
					// configured.
					new SetupFrameHandler(this.framework);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.StackTrace);
					if (ERPAdaptor.OPCOTrace) 
					{
						string  strcmEx = String.Format("Error in \tMenuHandler.handleSetup {0}", ex.Message);
                        ERPAdaptor.ALFTrace.WriteException(strcmEx);
					}
				}
			
			}    

			/// <summary>
			/// 
			/// </summary>
			/// <param name="target"></param>
			public void handleCreateEditMenu(String target)
			{
				//not used yet
			}

			/// <summary>
			/// 
			/// </summary>
			/// <param name="target"></param>
			public void handleCreateLink(String target)
			{
				string strMessage;

				if (ERPAdaptor.OPCOTrace)
				{
					object[] msgCollection = {target};
					ERPAdaptor.ALFTrace.WriteLine(msgCollection);
				}
				// Views that don't implement IEnsureValidEntity skip the check. For the others, a
				// record that fails to save stops the command before the dialog opens.
				IEnsureValidEntity iEv = this.framework.ActApp.CurrentView as IEnsureValidEntity;
				if ( iEv  != null && iEv.EnsureValidEntity()==false  )
				{
					strMessage="Error saving ACT! data, correct first then try again";
					MessageBox.Show(strMessage);
					
					if ( ERPAdaptor.OPCOTrace)
					{
						ERPAdaptor.ALFTrace.WriteLine(strMessage);
					}

					return;
				} //done EnsureValidEntity


				// Modal dialog owned by the host window. It is disposed as soon as ShowDialog
				// returns.
				CreateLinkDialog createDialog = new CreateLinkDialog(framework);
				createDialog.ShowDialog(framework.ActApp);
				createDialog.Dispose();

				//reload the contact links in case they created a new link
				try 
				{
					// Reloads contact lookups so that a newly created link shows up. A failure
					// here is only traced and does not undo the link.
					framework.ActApp.UILookupManager.LookupAllContacts();
				}
				catch(Exception ex) 
				{
					if ( ERPAdaptor.OPCOTrace)
						ERPAdaptor.ALFTrace.WriteLine(string.Format("IDC_Cancel_Click: error - {0}",  ex.Message));
				}
				
			}    

			/// <summary>
			/// 
			/// </summary>
			/// <param name="target"></param>
			public void handleEditLink(String target)
			{
				string strMessage;

				if (ERPAdaptor.OPCOTrace)
				{
					object[] msgCollection = {target};
					ERPAdaptor.ALFTrace.WriteLine(msgCollection);
				}

				// Same save check as handleCreateLink: an unsaved, invalid record blocks the edit
				// dialog.
				IEnsureValidEntity iEv = this.framework.ActApp.CurrentView as IEnsureValidEntity;
				if ( iEv  != null && iEv.EnsureValidEntity()==false  )
				{
					strMessage="Error saving ACT! data, correct first then try again";
					MessageBox.Show(strMessage);
					if ( ERPAdaptor.OPCOTrace)
					{
						ERPAdaptor.ALFTrace.WriteLine(strMessage);
					}

					return;
				} //done EnsureValidEntity

			
				EditLinkDialog showLinkDialog = new EditLinkDialog(framework);
				showLinkDialog.ShowDialog(framework.ActApp);
				showLinkDialog.Dispose();

				//reload the contact links in case they opened and closed the edit link dialog.
				try 
				{
					// Lookups are reloaded even if the user changed nothing, because the dialog's
					// result is not checked.
					framework.ActApp.UILookupManager.LookupAllContacts();
				}
				catch(Exception ex) 
				{
					if ( ERPAdaptor.OPCOTrace)
						ERPAdaptor.ALFTrace.WriteLine(string.Format("IDC_Cancel_Click: error - {0}", ex.Message));
				}
			}

			/// <summary>
			/// 
			/// </summary>
			/// <param name="target"></param>
			public void handleLinkedContactsReport(String target)
			{
				if (ERPAdaptor.OPCOTrace)
				{
					object[] msgCollection = {target};
					ERPAdaptor.ALFTrace.WriteLine(msgCollection);
				}

				// Modal report dialog that is disposed when closed. No save check or connector
				// check is done first.
				LinkedContacts contactLinks = new LinkedContacts(framework);
				contactLinks.ShowDialog(framework.ActApp);
				contactLinks.Dispose();
			}		

			/// <summary>
			/// 
			/// </summary>
			/// <param name="target"></param>
			public void handleContactUpdateSummary(String target)
			{
				if (ERPAdaptor.OPCOTrace)
				{
					object[] msgCollection = {target};
					ERPAdaptor.ALFTrace.WriteLine(msgCollection);
				}

				LastUpdateDialog ld = new LastUpdateDialog(framework);
				// Unlike the other dialogs, this one is shown modelessly and is not disposed here.
				// The method returns while it is still open.
				ld.Show(framework.ActApp);
			}		

			/// <summary>
			/// 
			/// </summary>
			/// <param name="target"></param>
			public void handleUpdate(String target)
			{
				if (ERPAdaptor.OPCOTrace)
				{
					object[] msgCollection = {target};
					ERPAdaptor.ALFTrace.WriteLine(msgCollection); 
				}

				//make sure we're not in the middle of adding anything
				IEnsureValidEntity iEv = this.framework.ActApp.CurrentView as IEnsureValidEntity;
				// Validates the current record first, because a sync started during an unfinished
				// add or edit would work on data that has not been saved.
				if ( iEv  != null && iEv.EnsureValidEntity()==false  )
				{
					System.Windows.Forms.MessageBox.Show("Error saving ACT! data, correct first then try again");
					return;
				} //done EnsureValidEntity

				// With no connector there is nothing to sync against, so the setup path runs
				// instead and no sync starts.
				if (framework.CurrentConnector == null)
				{
					//sync requires a Backoffice connection, so 
					//if they select "update" but they don't have a driver configured, we'll
					//pop the settings dialog and ask them to select one first.
					handleSetup("");
					return;
				}

				// Refuses to start a second sync while SynchronizeLinks reports one in progress.
				if (SynchronizeLinks.ExecutionState == SyncState.RUNNING)
				{
					MessageBox.Show("Sync is already running.  Please try again later");
					return;
				}

					DataSyncronization runner = new DataSyncronization(this.framework);
				
					// The sync runs on its own thread, so this handler returns at once and the
					// host UI stays responsive.
					Thread runThread = new Thread(new ThreadStart( runner.Run ));

					// Set before Start, as SetApartmentState requires. Single-threaded apartment
					// lets the sync thread use Windows Forms and COM objects.
					runThread.SetApartmentState(ApartmentState.STA);
					runThread.Start();
			
			}


			/// <summary>
			/// 
			/// </summary>
			/// <param name="target"></param>
			public void handleImport(String target)
			{
				if (ERPAdaptor.OPCOTrace)
				{
					object[] msgCollection = {target};
					ERPAdaptor.ALFTrace.WriteLine(msgCollection); 
				}

				// make sure they have a driver they can talk to
				if (framework.CurrentConnector == null)
				{
					//import requires a Backoffice connection, so 
					//if they don't have a driver configured, we'll
					//pop the settings dialog and ask them to select one first.
					handleSetup("");
					return;
				}

				// Unlike handleUpdate, import does not run the save check on the current view
				// first.
				BackOfficeRecordImport boImp = new BackOfficeRecordImport(framework);
	
				// Disables every accounting command except help before the import thread starts.
				// The menus stay that way until something calls EnableAccountingMenus or
				// RefreshMenus again.
				this.EnableAccountingMenus(MenuState.HelpOnly);

				Thread boImpThread = new Thread(new ThreadStart( boImp.Run ));
				// STA for the same reason as the sync thread: the import may show forms from that
				// thread.
				boImpThread.SetApartmentState(ApartmentState.STA);
				boImpThread.Start();
			}

			private delegate void RunImport();

			/// <summary>
			/// 
			/// </summary>
			/// <param name="target"></param>
			public void handleAccountingHelp(String target)
			{
				if (ERPAdaptor.OPCOTrace)
				{
					object[] msgCollection = {target};
					ERPAdaptor.ALFTrace.WriteLine(msgCollection);
				}

				// A new help manager is created on each call, and its table of contents is shown
				// from it.
				ERPHelp help = new ERPHelp(framework);
				help.ShowAccountingHelpTOC();
			}

			/**** event handlers for the accouting menu ****/

			
			/// <summary>
			/// this builds the whole menu structure.  It's really not that hard since we already have some
			/// components to use through the Act API.  This is all enabled or disabled through EnableAccountingMenus
			/// </summary>
			public void BuildContactMenu()
			{
				if (ERPAdaptor.OPCOTrace)
				{
					object[] msgCollection = {accountingMenu, rm};
					ERPAdaptor.ALFTrace.WriteLine(msgCollection); 
				}
				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.BuildContactMenu: create/edit menu");
				}

				//create/edit link menu
				this.framework.ActApp.RegisterCommand("AccountingLink-CreateEditLink", new CommandHandler(handleCreateEditMenu), default(RegisterType));
				// Parent of the create and edit link items. Its handler, handleCreateEditMenu,
				// does nothing, so it only serves as a submenu. SetContactLinkFunction relies on
				// it being the first sub item.
				CommandBarButton createEditLinkMenu = new CommandBarButton(rm.GetString("CreateEditLinkMenuItem"), rm.GetString("CreateEditLinkMenuItem"), (EventHandler)null, "AccountingLink-CreateEditLink", (Image)null, (Image)null, default(CommandBarControl.ItemDisplayStyle), false);

				accountingMenu.AddSubItem(createEditLinkMenu);

				//create link
				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.BuildContactMenu: adding create link menu item");
				}
				this.framework.ActApp.RegisterCommand("AccountingLink-CreateLink", new CommandHandler(handleCreateLink), default(RegisterType));
				CommandBarButton createLinkMenu = new CommandBarButton(rm.GetString("CreateLinkMenuItem"), rm.GetString("CreateLinkMenuItem"), (EventHandler)null, "AccountingLink-CreateLink", (Image)null, (Image)null, default(CommandBarControl.ItemDisplayStyle), false);

				// Create and edit link are nested under the create/edit parent, not added to the
				// root.
				createEditLinkMenu.AddSubItem(createLinkMenu);
				
				//edit link
				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.BuildContactMenu: add edit link menu item");
				}
				this.framework.ActApp.RegisterCommand("AccountingLink-EditLink", new CommandHandler(handleEditLink), default(RegisterType));
				CommandBarButton editLinkMenu = new CommandBarButton(rm.GetString("EditLinkMenuItem"), rm.GetString("EditLinkMenuItem"), (EventHandler)null, "AccountingLink-EditLink", (Image)null, (Image)null, default(CommandBarControl.ItemDisplayStyle), false);
				createEditLinkMenu.AddSubItem(editLinkMenu);

				//linked contacts summary
				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.BuildContactMenu: add view linked summary menu item");
				}
				this.framework.ActApp.RegisterCommand("AccountingLink-LinkedContactsSummary", new CommandHandler(handleLinkedContactsReport), default(RegisterType));
				CommandBarButton linkedContactsSummary = new CommandBarButton(rm.GetString("LinkedContactsSummaryMenuItem"), rm.GetString("LinkedContactsSummaryMenuItem"), (EventHandler)null, "AccountingLink-LinkedContactsSummary", (Image)null, (Image)null, default(CommandBarControl.ItemDisplayStyle), false);
				// The remaining items go directly under the root, in this order: linked contacts
				// summary, update, contact update summary, import, setup, remove and help.
				accountingMenu.AddSubItem(linkedContactsSummary);

				//synchronize
				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.BuildContactMenu: add update link menu item");
				}
				this.framework.ActApp.RegisterCommand("AccountingLink-Update", new CommandHandler(handleUpdate), default(RegisterType));
				CommandBarButton updateMenu= new CommandBarButton(rm.GetString("UpdateMenuItem"), rm.GetString("UpdateMenuItem"), (EventHandler)null, "AccountingLink-Update", (Image)null, (Image)null, default(CommandBarControl.ItemDisplayStyle), true);
				accountingMenu.AddSubItem(updateMenu);
				
				//contact update summary
				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.BuildContactMenu: add contact update summary menu item");
				}
				this.framework.ActApp.RegisterCommand("AccountingLink-ContactUpdateSummary", new CommandHandler(handleContactUpdateSummary), default(RegisterType));
				CommandBarButton contactUpdateSummary = new CommandBarButton(rm.GetString("ContactUpdateSummaryMenuItem"), rm.GetString("ContactUpdateSummaryMenuItem"), (EventHandler)null, "AccountingLink-ContactUpdateSummary", (Image)null, (Image)null, default(CommandBarControl.ItemDisplayStyle), false);
				accountingMenu.AddSubItem(contactUpdateSummary);

				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.BuildContactMenu: add import menu item");
				}
				this.framework.ActApp.RegisterCommand("AccountingLink-Import", new CommandHandler(handleImport), default(RegisterType));
				CommandBarButton importMenu = new CommandBarButton(rm.GetString("ImportMenuItem"), rm.GetString("ImportMenuItem"), (EventHandler)null, "AccountingLink-Import", (Image)null, (Image)null, default(CommandBarControl.ItemDisplayStyle), true);
				accountingMenu.AddSubItem(importMenu);

				//setup
				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.BuildContactMenu: add setup menu item");
				}
				this.framework.ActApp.RegisterCommand("AccountingLink-Setup", new CommandHandler(handleSetup), default(RegisterType));
				CommandBarButton setupMenu = new CommandBarButton(rm.GetString("SetupMenuItem"), rm.GetString("SetupMenuItem"), (EventHandler)null, "AccountingLink-Setup", (Image)null, (Image)null, default(CommandBarControl.ItemDisplayStyle), false);
				accountingMenu.AddSubItem(setupMenu);

				//remove link
				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.BuildContactMenu: add remove link menu item");
				}
				this.framework.ActApp.RegisterCommand("AccountingLink-Remove", new CommandHandler(handleRemove), default(RegisterType));
				CommandBarButton removeLinkMenu = new CommandBarButton(rm.GetString("RemoveMenuItem"), rm.GetString("RemoveMenuItem"), (EventHandler)null, "AccountingLink-Remove", (Image)null, (Image)null, default(CommandBarControl.ItemDisplayStyle), false);
				accountingMenu.AddSubItem(removeLinkMenu);

				//help
				if (ERPAdaptor.OPCOTrace)
				{
					ERPAdaptor.ALFTrace.WriteLine("MenuHandler.BuildContactMenu: add help item");
				}
				this.framework.ActApp.RegisterCommand("AccountingLink-Help", new CommandHandler(handleAccountingHelp), default(RegisterType));
				// Help is registered here only. EnableAccountingMenus never revokes it, so help
				// stays available in every menu state.
				CommandBarButton helpMenu = new CommandBarButton(rm.GetString("HelpMenuItem"), rm.GetString("HelpMenuItem"), (EventHandler)null, "AccountingLink-Help", (Image)null, (Image)null, default(CommandBarControl.ItemDisplayStyle), true); 
				accountingMenu.AddSubItem(helpMenu);

				// Marks the menu as fully enabled, since all commands were just registered.
				menuState = MenuState.Enabled;
			}

			/// <summary>
			/// this is the handler to enable and disable the accounting menu structure.
			/// </summary>
			/// <param name="state"></param>
			public void EnableAccountingMenus(MenuState state)
			{
				if (ERPAdaptor.OPCOTrace)
				{
					object[] msgCollection = {state};
					ERPAdaptor.ALFTrace.WriteLine(msgCollection);
				}

				// Items are switched on and off by registering or revoking their command ids, not
				// by changing the buttons' Enabled property. The create link, edit link and help
				// ids are never touched here.
				switch (state)
				{
					// Registers the same seven ids that HelpOnly revokes, restoring their
					// handlers, for example after an import.
					case MenuState.Enabled:
						//full version support
						this.framework.ActApp.RegisterCommand("AccountingLink-CreateEditLink", new CommandHandler(handleCreateEditMenu), default(RegisterType));
						this.framework.ActApp.RegisterCommand("AccountingLink-LinkedContactsSummary", new CommandHandler(handleLinkedContactsReport), default(RegisterType));
						this.framework.ActApp.RegisterCommand("AccountingLink-ContactUpdateSummary", new CommandHandler(handleContactUpdateSummary), default(RegisterType));
						this.framework.ActApp.RegisterCommand("AccountingLink-Update", new CommandHandler(handleUpdate), default(RegisterType));
						this.framework.ActApp.RegisterCommand("AccountingLink-Import", new CommandHandler(handleImport), default(RegisterType));
						this.framework.ActApp.RegisterCommand("AccountingLink-Setup", new CommandHandler(handleSetup), default(RegisterType));
						this.framework.ActApp.RegisterCommand("AccountingLink-Remove", new CommandHandler(handleRemove), default(RegisterType));

						break;

					// Leaves help and setup usable, so a user without a working connection can
					// still open setup and enter credentials.
					case MenuState.HelpAndSetupOnly:
						//everything disabled but help and setup
						//revoke the custom commands
						this.framework.ActApp.RevokeCommand("AccountingLink-CreateEditLink");
						this.framework.ActApp.RevokeCommand("AccountingLink-LinkedContactsSummary");
						this.framework.ActApp.RevokeCommand("AccountingLink-ContactUpdateSummary");
						this.framework.ActApp.RevokeCommand("AccountingLink-Update");
						this.framework.ActApp.RevokeCommand("AccountingLink-Import");
					
						//re-bind the accountinglink setup so that it pops the dialog when they
						//select it
						this.framework.ActApp.RegisterCommand("AccountingLink-Setup", new CommandHandler(handleSetup), default(RegisterType));
						//revoke the custom commands
						this.framework.ActApp.RevokeCommand("AccountingLink-Remove");

						break;

					// Revokes all seven ids, setup included, so only help and the create and edit
					// link items keep their handlers.
					case MenuState.HelpOnly:
						//everything disabled				
						this.framework.ActApp.RevokeCommand("AccountingLink-CreateEditLink");
						this.framework.ActApp.RevokeCommand("AccountingLink-LinkedContactsSummary");
						this.framework.ActApp.RevokeCommand("AccountingLink-ContactUpdateSummary");
						this.framework.ActApp.RevokeCommand("AccountingLink-Update");
						this.framework.ActApp.RevokeCommand("AccountingLink-Import");
						this.framework.ActApp.RevokeCommand("AccountingLink-Setup");
						this.framework.ActApp.RevokeCommand("AccountingLink-Remove");

						break;

	
					// An unknown state changes no commands, but it is still recorded as the
					// current state below.
					default:
						break;
				}

				//record the state of the menu
				this.menuState = state;

			}


			/// <summary>
			/// Called from Connector.AccountingMenuEnabled to get correct state for 
			/// accounting link menu and update the state if needed
			/// (also called from BackofficeRecordImport finish)
			/// </summary>
			public void RefreshMenus()
			{
				if (ERPAdaptor.OPCOTrace)
				{
                    ERPAdaptor.ALFTrace.WriteLine("");
				}

				//This forces the driver to set branding.

				string backOfficeName;

				// A null connector means no back office is configured. It leads to a branding
				// reset and, further down, to help and setup only.
				ConnectorFacade conn = framework.CurrentConnector;

				try 
				{
					if (conn == null)
					{
						this.framework.BrandingManager.Reset();
					}
					else
					{
						// Branding is rebuilt from the current connector, which sets the static
						// BackOfficeName read next.
						this.framework.BrandingManager = new Branding(framework, framework.CurrentConnector);
					} 



					// Falls back to "Accounting Link" when no name is set. For example,
					// "QuickBooks Pro" becomes "QuickBooks®", so the caption below is
					// "&QuickBooks®".
					backOfficeName =  Branding.BackOfficeName;

					if(backOfficeName == null)
					{
						if (ERPAdaptor.OPCOTrace)
						{
							ERPAdaptor.ALFTrace.WriteLine("backOfficeName is null");
						}

						backOfficeName = "Accounting Link";
					}

					//make sure we get the back office name correct
					if(backOfficeName.Contains("QuickBooks"))
					{
						backOfficeName = "QuickBooks®";
					}

					CommandBar menuBar = this.framework.ActApp.Explorer.CommandBarCollection["Connected Menus"];
					// Finds the root button by the command id "AccountingMenu" it was created
					// with. If it is missing, the exception below skips the whole state update.
					CommandBarButton accMenu = menuBar.ControlCollection["AccountingMenu"] as CommandBarButton;

					if (accMenu == null)
					{
						throw new Exception("accounting menu is null");
					}

					// The leading "&" makes the first letter the menu's access key. The text is
					// written only when it has changed.
					if (accMenu.Text != ("&" + backOfficeName) )
					{
						accMenu.Text = ("&" + backOfficeName);
					}

					// Only users with accounting link turned on and a role other than browse or
					// restricted get more than help.
					if (framework.ActApp.ActFramework.CurrentUser.UseAccountingLink &&
						(framework.ActApp.ActFramework.CurrentUser.Role != framework.ActApp.ActFramework.Roles.Role_Browse) &&
						(framework.ActApp.ActFramework.CurrentUser.Role != framework.ActApp.ActFramework.Roles.Role_Restricted))
					{
						// The null test comes first, so the later member accesses on conn are
						// skipped when there is no connector. An empty connector id, an empty
						// vendor or a canceled login all count as not connected.
						if (conn == null
							|| conn.ConnectorID == Guid.Empty
							|| conn.Connector.BrandingInfo.Vendor == string.Empty
							|| conn.State == LoginState.LoginCanceled)
						{	
							//need to be able to open setup to enter login credentials
							if (ERPAdaptor.OPCOTrace)
							{
								ERPAdaptor.ALFTrace.WriteLine("Enabling Accounting Menu MenuState.HelpAndSetupOnly");
							}
							this.EnableAccountingMenus(MenuState.HelpAndSetupOnly);
						}
						else 
						{
							//show most functionality
							this.EnableAccountingMenus(MenuState.Enabled);

							//refresh the Activity menu after BOI so that it'll let us update if they
							//    store the update in a field we're using. We're doing this because it's
							//    easier than trying to code into each driver.
							this.framework.MessageHandler.RefreshActivityMenu();

							if (ERPAdaptor.OPCOTrace)
							{
								ERPAdaptor.ALFTrace.WriteLine("Enabling Accounting Menu MenuState.Enabled");
							}
						}
					} 
					else

					{	//Restricted user, only show help
						if (ERPAdaptor.OPCOTrace)
						{
							ERPAdaptor.ALFTrace.WriteLine("Enabling Accounting Menu MenuState.HelpOnly");
						}
						// Users who fail the role or setting check get help only, whatever the
						// connector state is.
						this.EnableAccountingMenus(MenuState.HelpOnly);
					}

				} 
				catch (Exception openDbEx) 
				{
					// Any failure, including a missing root button, leaves the menus in their
					// previous state. It is only traced when OPCOTrace is on.
					if (ERPAdaptor.OPCOTrace) 
					{
						ERPAdaptor.ALFTrace.WriteException(openDbEx);
					}
				}
			} // end RefreshMenus



			/// <summary>
			/// 
			/// </summary>
			/// <param name="accountingMenu"></param>
			/// <param name="bEnabled"></param>
			public void SetContactLinkFunction(CommandBarButton accountingMenu, bool bEnabled)
			{
				// The parameter hides the field of the same name, so the button passed in is used.
				// An empty SubItems array would make the index below throw.
				CommandBarControl[] Controls = accountingMenu.SubItems;

				//the contact link menu is the top button
				CommandBarControl contactMenu = Controls[0];

				// Unlike EnableAccountingMenus, this toggles the control's Enabled flag directly.
				// With the layout from BuildContactMenu, index 0 is the create/edit link parent.
				contactMenu.Enabled = bEnabled;
			}

			/// <summary>
			/// 
			/// </summary>
			public void CleanUp()
			{

				String strCache = "ACCOUNTINGMENU";

				// Looks up the root by the same key the constructor checks, and removes it only if
				// it is present.
				CommandBarControl ExistingAcccountingMenu = framework.ActApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[strCache];
				CommandBar menuBar = this.framework.ActApp.Explorer.CommandBarCollection["Connected Menus"];

				if (ExistingAcccountingMenu != null)
				{
					if (ERPAdaptor.OPCOTrace)
					{
						ERPAdaptor.ALFTrace.WriteLine("ExistingAcccountingMenu is not null");
					}

					// Only the button is removed. Registered commands and the cached instance stay
					// as they are.
					menuBar.ControlCollection.Remove(ExistingAcccountingMenu);
				}
			}

			/// <summary>
			/// 
			/// </summary>
			public void ShutDown()
			{
				// After this, the next GetMenuHandler call builds a new handler. Its constructor
				// removes any accounting menu still in the bar before adding a new one.
				instance = null;
			}
			
		} // end class MenuHandler

}
