using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using ERPAdaptor.Diagnostics;
using Act.Shared.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Drawing;
using Act.Shared;
using Act.Framework;
using Act.Framework.BusinessLink.LinkConnector;
using Act.Framework.BusinessLink.Synchronization;

namespace ERPAdaptor
{
	/// <summary>
	/// Summary description for SetupFrameHandler.
	/// </summary>
	public class SetupFrameHandler
	{
		internal static DialogResult dialogResult = DialogResult.Ignore;
		private static ERPAdaptor framework = null;

		private static ArrayList formWindows = new ArrayList();
		private static ArrayList initialized = new ArrayList();

		
		public static ConnectorFacade SavedDrivertoConvert = null;
		public static bool ConversionSuccessful = false;
		public static string ConversionResultsMessage = String.Empty;

        internal static bool isCancelled = false;

		private static  BaseEventInterface eventInterface = null;
		private static bool cancelConnectionTester = false;

		/// <summary>
		///  Consants Used by the Link Frame Handler to identify the active window
		/// </summary>
		public enum WindowID
		{
			/// <summary>
			/// Welcome Page
			/// </summary>
			WELCOME = 0,
			/// <summary>
			/// Driver Setup Page
			/// </summary>
			DRIVER = 1,
			/// <summary>
			///  Link Behavior Page
			/// </summary>
			BEHAVIOR = 2,
			/// <summary>
			/// Field Mapping Page
			/// </summary>
			MAPPING = 3,
			/// <summary>
			/// Summary Page 
			/// </summary>
			SUMMARY = 4
		}

		private static WindowID activeWindow;


		private static ResourceManager errorMessages;

		/// <summary>
		/// Constructor
		/// </summary>
		public SetupFrameHandler(ERPAdaptor framework)
		{
			if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");

			isCancelled = false;
			cancelConnectionTester = false;

			SetupFrameHandler.framework = framework;

			//First thing to do is check to see that syncrhonization is enabled on our
			// ALF engine instance.  If sync is not enabled, then we do not continue!
			if (!SyncEnabledCheck())
			{
				return;
			}
			
			// Instantiate the the new interface and set the owner
			eventInterface = new BaseEventInterface();
			eventInterface.Owner = (Form)framework.ActApp;
			
			// Load Each of the forms needed for the setup wizard
			// order of the forms is outlined in the enumeration defined above
			formWindows.Add(new Setup_Welcome(framework));
			formWindows.Add(new Setup_DriverSelection(framework));
			formWindows.Add(new Setup_LinkBehavior(framework));
			formWindows.Add(new Setup_FieldMapping(framework));
			formWindows.Add(new Setup_Summary(framework));


			// Set the Intialize State of each form not loaded just yet
			initialized.Add(false);
			initialized.Add(false);
			initialized.Add(false);
			initialized.Add(false);
			initialized.Add(false);
			
			// Subscribe to the eventInterface to manage the wizard
			eventInterface.OnBack += new BaseEventInterface.OnBackHandler(OnBack);
			eventInterface.OnCancel += new BaseEventInterface.OnCancelHandler(OnCancel);
			eventInterface.OnNext += new BaseEventInterface.OnNextHandler(OnNext);
			eventInterface.OnClosing += new BaseEventInterface.OnClosingHandler(OnClosing);
			
			// set the active window
			activeWindow = WindowID.WELCOME;
			
			// initialize the first window and show it
			initialized[(int)activeWindow] = true;
			((Form)(formWindows[(int)activeWindow])).Enabled = true;
			errorMessages = new ResourceManager("ERPAdaptor.ERPErrorMessages", Assembly.GetExecutingAssembly());
			((Form)(formWindows[(int)activeWindow])).ShowDialog(eventInterface);

			if (formWindows.Count > (int) activeWindow)
			{
				//HAVE TO DO THIS FOR DIRTY FORMS!! (NOT AN ODD EVENT)
				((Form)formWindows[(int)activeWindow]).Focus();
			}

			//Initialize the error message resource
			errorMessages = new ResourceManager("ERPAdaptor.ERPErrorMessages", Assembly.GetExecutingAssembly());
		}

		// ---------------------------------------------------------------------
		/// <summary>
		/// Tests the login/session opening to back office system
		/// </summary>
		internal static DialogResult CheckConnectionSettings(Form form, ERPAdaptor erpAdaptor, ConnectorFacade connector)
		{
			DialogResult dr = DialogResult.Cancel;
			DialogResult choice = DialogResult.Retry;
			while (choice == DialogResult.Retry)
			{
				//Dialog showing the details of the login/session opening test
				string[] responses = null;

				//For this ConnectionTester dialog it needs for us to press OK or Rerty in the
				//case where it fails.  This means we can't have the dialog remain open
				//when it interrupts it's authority.  We have to close it every time with the appropriate
				//DialogResult in order for us to be able to re-open it or close it accordingly.
				//THIS is the reason for this weird interation with the created setupframehandler topmost value.
				((Form)(formWindows[(int)activeWindow])).TopMost = false;
								
				dr = CheckConnectionSettingsDialog(form, erpAdaptor, 
					connector, out responses);

				((Form)(formWindows[(int)activeWindow])).TopMost = true;

				//NOTE: user cancelled connection test
				if (dr == DialogResult.Cancel)
				{
					//Doesn't make sense but this is how we continue finishing the process.
					// setting choice here to DialogResult.OK means we want to continue almost
					// like they don't care to even run the test.
					choice = DialogResult.OK;
				}
				// A failed test with a cause-solution pair lets the user decide how to go on.
				else if (dr != DialogResult.OK &&
						responses != null && responses.Length == 2)
				{
					choice = ConnectionSettingFeedbackDialog(form, responses[0], responses[1]);
				}
				else
				{
					if (dr != DialogResult.OK)
					{
						if (responses == null || responses.Length != 2)
						{
							if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine(
								"QB connection test failed but no causes were found.");

							dr = DialogResult.Abort;
							continue;
						}
					}

					choice = DialogResult.OK;
				}
			}
			
			return dr;
		}

		internal static void SetCurrentFormTopMost(bool topMost)
		{
			((Form)(formWindows[(int)activeWindow])).TopMost = topMost;
		}


		private static DialogResult ConnectionSettingFeedbackDialog(
			Form form, 
			string cause, 
			string solution)
		{
			Setup_ConnectionTestFeedback connTestFeedBackDialog = new Setup_ConnectionTestFeedback(
				cause, 
				solution);
			
			return connTestFeedBackDialog.ShowDialog(form);
		}

		private static DialogResult CheckConnectionSettingsDialog(
			Form form, 
			ERPAdaptor erpAdaptor,
			ConnectorFacade connector, 
			out string[] responses)
		{
			responses = null;
			cancelConnectionTester = false;

			//Default return value.  If we hit an unexpected exception this will be the DialogResult.
			DialogResult result = DialogResult.Cancel;

			ThreadedActionBase threadIt = new ThreadedActionBase();

			SetupConnectionTester connTester = new SetupConnectionTester(erpAdaptor, connector);

            ResourceManager rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
           
            threadIt.ThreadParameters.Add(connTester);
						
			threadIt.NumStages = connTester.StepCount;

			threadIt.DialogDisplayProperties.NumVisibleStages = 5;
			
			threadIt.DialogDisplayProperties.ThreadDisplayType = ThreadDisplayType.Standard;
			threadIt.DialogDisplayProperties.CancelProperties.ShowCancel = true;
			threadIt.DialogDisplayProperties.CancelProperties.AllowCancel = true;
			threadIt.DialogDisplayProperties.CancelWidth = 0;

            threadIt.DialogDisplayProperties.CloseWhenFinished = true;
            threadIt.DialogDisplayProperties.DialogWidth = 500;
			
			threadIt.DialogDisplayProperties.DisplayProperties.DefaultMessageText = rm.GetString("QBTestPanelDefaultMessage");
          
			threadIt.DialogDisplayProperties.DisplayProperties.ProgressFrequency = 0;
			threadIt.DialogDisplayProperties.DisplayProperties.ShowMessageText = false;
			threadIt.DialogDisplayProperties.DisplayProperties.ShowProgressBar = false;
			threadIt.DialogDisplayProperties.DisplayProperties.ShowProgressText = false;
			threadIt.DialogDisplayProperties.StatusTextWidth = 0;

            threadIt.DialogTitle = rm.GetString("QBTestPanelTitle");

            threadIt.ProgressDialogType = ProgressDialogType.Standard;
			
			int i = 0;
			for(i = 0; i < connTester.StepCount; i++)
			{
				if (i > 0)
				{
					threadIt.get_Stage(i).DependentStage = (i - 1);
				}

				threadIt.get_Stage(i).CancelProperties.ShowCancel = false;
				threadIt.get_Stage(i).CancelProperties.AllowCancel = true;
				
				threadIt.get_Stage(i).HasSecondaryTasks = false;

				threadIt.get_Stage(i).PrimaryDisplayProperties.ShowMessageText = true;
				threadIt.get_Stage(i).PrimaryDisplayProperties.ShowProgressBar = true;
				threadIt.get_Stage(i).PrimaryDisplayProperties.ShowProgressText = false;

				threadIt.get_Stage(i).ShowThreadStageIcon = true;
				threadIt.get_Stage(i).ShowThreadStageText = false;
				
				threadIt.get_Stage(i).SpawnOwnThread = false;
				threadIt.get_Stage(i).TotalPrimaryItems = 0;
			}
			
			i = 0;
			threadIt.get_Stage(i).CancelProperties.AllowCancel = true;
			threadIt.get_Stage(i).CancelProperties.ShowCancel = false;

			threadIt.get_Stage(i).HasSecondaryTasks = false;

			threadIt.get_Stage(i).PrimaryDisplayProperties.ShowMessageText = true;
			threadIt.get_Stage(i).PrimaryDisplayProperties.ShowProgressBar = true;
			
			threadIt.get_Stage(i).ShowThreadStageIcon = true;
			threadIt.get_Stage(i).ShowThreadStageText = false;
			
			threadIt.get_Stage(i).SpawnOwnThread = true;
			threadIt.get_Stage(i).TotalPrimaryItems = 0;
			
			threadIt.get_Stage(i).DoWork += new ThreadStartHandler(ConnectionTesting_DoWork);

			threadIt.Events.Canceled += new ThreadHandler(connTester.Events_Canceled);
			threadIt.Events.CancelThreadStage += new CancelThreadedProgressHandler(connTester.Events_CancelThreadStage);

			//This done to circumvent our engine interface rollback issue.
			threadIt.Events.CancelThreadStage += new CancelThreadedProgressHandler(
				ConnectionTesting__CancelThreadStage);

			try
			{
				//This is a blocking call and will not return until the dialog is closed i.e. cancelled or completed
				threadIt.RunThread(form);
			}
			catch (Exception ex)
			{
				if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
				throw;
			}

			// NOTE: This counts on the sub-stages being processed sequentially.
			// OR each stage is meant to be sequential (otherwise see other example
			// where they are all sequential).
			result = DialogResult.OK;
			for (int loop = 0; loop < threadIt.NumStages; loop++)
			{
				if (threadIt.get_Stage(loop).ThreadStageStatus == ThreadStageStatus.Completed_Cancelled ||
					threadIt.get_Stage(loop).ThreadStageStatus == ThreadStageStatus.Started_Pending_Cancel)
				{
					result = DialogResult.Cancel;
					break;
				}
				else if (threadIt.get_Stage(loop).ThreadStageStatus != ThreadStageStatus.Completed_Success) 
				{
					// This will take care of the error conditions
					result = DialogResult.Abort;
					//but we still need to loop through all of them in case
					//a later subordinate thread got canceled.
				}
			}

			if (result != DialogResult.OK && threadIt.get_Stage(0).ReturnValue != null)
			{
				responses = (string[])threadIt.get_Stage(0).ReturnValue;
			}
			//Next case is kind of a fall-through that is probably used very rarely.
			else if (result != DialogResult.OK && threadIt.get_Stage(0).ReturnValue == null)
			{
				result = DialogResult.Cancel;
			}

			return result;
		}

		private static void ConnectionTesting__CancelThreadStage(
			Object sender, 
			CancelThreadedProgressEventArgs args)
		{
			cancelConnectionTester = true;
		}

		private static void ConnectionTesting_DoWork(Object sender,
			ThreadStartEventArgs args)
		{
			int stepCount = 0;
			int loop;

			ThreadStage statusThreadStage = args.Stage;

			ThreadedActionBase threadIt = args.BaseThread;

			//We use this to tell us if plan to thrown an exception.
			bool success = false;

			string message = "Cleaning up memory..";

			SetupConnectionTester connTester = (SetupConnectionTester)threadIt.ThreadParameters[0];
						
			try
			{
				bool result = true;

				for (stepCount = 0; stepCount < connTester.StepCount; stepCount++)
				{
                    //Dialog has been closed, don't do any more logging in this thread

					if (cancelConnectionTester)
					{
						result = false;
						message = connTester.GetProgressMessage(stepCount, 
								SetupConnectionTester.ConnectionTestingStepStatus.Skip);

						statusThreadStage.ReportProgress(
								ProgressUpdatePriority.Normal, 
								stepCount, 
								2, 
								message);

						statusThreadStage.CompleteStage(stepCount, ThreadCompletionStatus.Cancel);

						return;
					}

					loop = 2;
					
					threadIt.get_Stage(stepCount).TotalPrimaryItems = loop;
					
					message = string.Empty;

					message = connTester.GetProgressMessage(stepCount, 
								SetupConnectionTester.ConnectionTestingStepStatus.Begin);

					statusThreadStage.ReportProgress(
								ProgressUpdatePriority.Normal, 
								stepCount, 
								1, 
								message);

					result = connTester.RunStep(stepCount);

					//If dialog has been closed, don't do any more logging in this thread
					if (cancelConnectionTester)
					{
						result = false;
						message = connTester.GetProgressMessage(stepCount, 
							SetupConnectionTester.ConnectionTestingStepStatus.Skip);

						statusThreadStage.ReportProgress(
							ProgressUpdatePriority.Normal, 
							stepCount, 
							2, 
							message);

						statusThreadStage.CompleteStage(stepCount, ThreadCompletionStatus.Cancel);

						return;
					}

					if (!result)
					{
						message = connTester.GetProgressMessage(stepCount, 
								SetupConnectionTester.ConnectionTestingStepStatus.Fail);
						
						statusThreadStage.ReportProgress(
								ProgressUpdatePriority.Normal, 
								stepCount, 
								2, 
								message);

						string[] statusIfSuccess = new List<string>( 
							new string[]{
								connTester.GetCauseMessage(stepCount),
								connTester.GetSolutionMessage(stepCount)
							}).ToArray();

						//This is the overall ReturnValue
						threadIt.get_Stage(0).ReturnValue = statusIfSuccess;

						statusThreadStage.CompleteStage(stepCount, 
														ThreadCompletionStatus.Cancel);
						
						success = false;

						return;
					}

					message = connTester.GetProgressMessage(
						stepCount,
						SetupConnectionTester.ConnectionTestingStepStatus.Complete);

					statusThreadStage.ReportProgress(
						ProgressUpdatePriority.Normal,
						stepCount, 
						2, 
						message);
					
					statusThreadStage.CompleteStage(stepCount, 
						ThreadCompletionStatus.OK);
				}

				System.Threading.Thread.Sleep(700);

				success = true;
			}
			finally
			{
				if (!success)
				{
					statusThreadStage.ReportProgress(ProgressUpdatePriority.Normal, stepCount, message, true);
					System.Threading.Thread.Sleep(1000);
					statusThreadStage.CompleteStage(stepCount, ThreadCompletionStatus.Cancel);
				}
			}
		}

		internal static void OnBack(Object sender, EventArgs args) 
		{
			if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine(activeWindow.ToString());
			
			dialogResult = DialogResult.Ignore;
			try
			{
				((Form)formWindows[(int)activeWindow]).TopMost = false;
				((Form)formWindows[(int)activeWindow]).Enabled = false;
				((Form)formWindows[(int)activeWindow]).Visible = false;
				((Form)formWindows[(int)activeWindow]).SendToBack();
				((Form)formWindows[(int)activeWindow]).ShowInTaskbar = false;
				
				if (activeWindow == WindowID.BEHAVIOR) 
				{
					activeWindow = WindowID.DRIVER;
				}
				else
				{
					activeWindow = (WindowID)(activeWindow-1);
				}

				((Form)formWindows[(int)activeWindow]).Enabled = true;
				((Form)formWindows[(int)activeWindow]).Visible = true;
				((Form)formWindows[(int)activeWindow]).TopMost = true;
				((Form)formWindows[(int)activeWindow]).BringToFront();
				((Form)formWindows[(int)activeWindow]).ShowInTaskbar = false;
			}
			catch(Exception ex)
			{
				if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
				throw new Exception(errorMessages.GetString("WizardPageError"));
			}
		}
	 


		internal static void OnNext(Object sender, EventArgs args) 
		{	
			if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine(activeWindow.ToString());
			
			dialogResult = DialogResult.Ignore;
			try
			{
				if (activeWindow != WindowID.SUMMARY)
				{ 
					((Form)formWindows[(int)activeWindow]).Enabled = false;
					((Form)formWindows[(int)activeWindow]).Visible = false;
					((Form)formWindows[(int)activeWindow]).TopMost = false;
					((Form)formWindows[(int)activeWindow]).SendToBack();
					((Form)formWindows[(int)activeWindow]).ShowInTaskbar = false;

					if (activeWindow == WindowID.DRIVER) 
					{
						activeWindow = (WindowID)(activeWindow+1);
					}
					else
					{
						activeWindow = (WindowID)(activeWindow+1);
					}
				
					if (!(bool) initialized[(int)activeWindow]) 
					{
						initialized[(int)activeWindow] = true;
					}

					((Form)formWindows[(int)activeWindow]).Enabled = true;
					((Form)formWindows[(int)activeWindow]).Visible = true;
					((Form)formWindows[(int)activeWindow]).TopMost = true;
					((Form)formWindows[(int)activeWindow]).BringToFront();
					((Form)formWindows[(int)activeWindow]).ShowInTaskbar = false;
					((Form)formWindows[(int)activeWindow]).Owner = eventInterface;
					((Form)formWindows[(int)activeWindow]).Focus();
				}
				else
				{
					// Save the configXML to the driver registry setting, then
					// finialize the setup by closing all wizard windows.
					FinalizeIt();
				}
			}
			catch(Exception ex)
			{
				if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
				
				if (activeWindow == WindowID.SUMMARY)
				{
					return;
					//This doesn't have to be thrown, we are just finishing and
					//If we can't save it won't work again.  Which causes
					//user to be alerted.
				}

				throw new Exception(errorMessages.GetString("WizardPageError"));
			}
		}


		internal static void OnCancel(Object sender, EventArgs args) 
		{	
			if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");

			dialogResult = DialogResult.Cancel;

			//================================================================================
			// Get the form that needs to be closed
			//================================================================================
			FormClosingEventArgs e = new FormClosingEventArgs(CloseReason.UserClosing, false);
			
			//================================================================================
			// close the form to shut down the process
			//================================================================================
			OnClosing(sender, e);
		}
			
	 
		internal static void OnClosing(Object sender, FormClosingEventArgs args) 
		{
			if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");

			Form form = null;
			try
			{				
			 	form = (Form)sender;
			
			 	// Check if the user wants to force close the setup process, 
			 	// if so ask for confirmation
			 	if(dialogResult == DialogResult.Cancel)
			 	{
					ResourceManager rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());

					dialogResult = Setup_ConfirmationPrompt.PromptModal(
						form,
						rm.GetString("Caption"),
						eventInterface.RM.GetString("CancelSetup"),
						SystemIcons.Exclamation);
			 	
					//================================================================================
					// Actually CANCEL or close setup.
					//================================================================================
					if(dialogResult == DialogResult.Yes)
					{
						isCancelled = true;

						// Get the entity ID of the connector.
						Guid entityID = ((BaseEventInterface)sender).EntityID;

						// Remove a new connector, because we are about to close the window.
						// There may never have been a new connector added if we didn't get to Driver Selection.
						// In that case, skip this.
						// HOWEVER!!! until the onLeave method fo the driver combobox is fixed to correctly 
						// re-assign the connectorList to the same guid entityID of the DS line item or other
						// items (like previous testing etc.) "close window" will return an exception b/c
						// there are now duplicate entityIDs!!!! arrrggg.
						if(framework.ConnectorList.ContainsKey(entityID) &&
							framework.ConnectorList.Count > 
							framework.BusinessLink.GetRegisteredPlugins().Count &&
							framework.ConnectorList.FindByEntityID(entityID).IsNew)
						{
							framework.ConnectorList.Remove(entityID);
						}
				
						if(framework.ActApp.ActFramework.BusinessLinkManager != null) { }

						// If the connector has been delete, then delete the connection.
						// If the current ID of the mapped or connected driver is the same ID as the
						// current connection then delete the connection because it has been
						// deleted and needs to be removed while the other one is completely
						// wiped out so if we go to setup the other driver type it won't be in limbo.
						if(((BaseEventInterface)sender).BackOfficeID != Guid.Empty)
						{
							Guid boID = ((BaseEventInterface)sender).BackOfficeID;
							
							if(framework.CurrentConnector != null && 
								framework.CurrentConnector.EntityID != boID && 
								((BaseConnector)framework.CurrentConnector.Connector).IsMapped())
							{
								((BaseConnector)framework.CurrentConnector.Connector).Delete();
							}
							else 
							{			// You've not created the second driver of that type yet
							
								// If the current connector exists and the mapping is dirty, 
								// but also the connector has already been mapped from a previous
								// known good mapping, then ignore the fresh change and re-map from
								// the original mapping on save such that your last known good mapping
								// isn't dirtied from all kinds of bailing out.
								if(framework.CurrentConnector != null && 
									eventInterface.IsMappingDirty &&
									((BaseConnector)framework.CurrentConnector.Connector).IsMapped())
								{
									framework.CurrentConnector.InitializeMapping();
									framework.CurrentConnector.Save();
								}
							}
						}

						FinalizeIt();
					}
				}

				//================================================================================
				// Do we restore the original settings?
				//================================================================================
				if ((dialogResult == DialogResult.Abort || dialogResult == DialogResult.Cancel || dialogResult == DialogResult.Yes) && framework.ConnectorList.Count > 0 && framework.CurrentConnector != null && !framework.CurrentConnector.IsNew)
				{
				    ((BaseConnector)framework.CurrentConnector.Connector).Initialize(framework.CurrentConnector.Connector.EntityID);
				}

				// Figure out what to do now
				if(dialogResult == DialogResult.No)
				{
					// Nothing to do, but cancel setup
					args.Cancel = true;
				}
				else if(dialogResult == DialogResult.Yes ||dialogResult == DialogResult.Abort)
				{
					form.Dispose();
					FinalizeIt();
				}
				else
				{
					((Form)formWindows[(int)activeWindow]).BringToFront();
				}
			}
			catch(Exception ex)
			{
				if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);

				((BaseEventInterface)sender).BackOfficeID = Guid.Empty;
				FinalizeIt();
				form.Dispose();

				throw new Exception(errorMessages.GetString("WizardPageError"));
			}
		}


		/// <summary>
		/// Should be called by onClosing exclusively.
		/// </summary>
		internal static void FinalizeIt()
		{
			if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");

			try
			{
				int count = 0;
				foreach( bool b in initialized ) 
				{
					// Close the forms that were initialized
					if(b)
					{
						((Form)formWindows[count]).Close();
					}
					count++;
				}

				formWindows = new ArrayList();
				initialized = new ArrayList();


				// remove the foreign interface
				if (eventInterface == null)
				{
					return;
				}
				eventInterface.OnBack -= new BaseEventInterface.OnBackHandler(OnBack);
				eventInterface.OnCancel -= new BaseEventInterface.OnCancelHandler(OnCancel);
				eventInterface.OnNext -= new BaseEventInterface.OnNextHandler(OnNext);
				eventInterface.OnClosing -= new BaseEventInterface.OnClosingHandler(OnClosing);

				eventInterface.IsDriverDirty = false;
				eventInterface.IsBehaviorDirty = false;
				eventInterface.IsMappingDirty = false;

				eventInterface.StartingFieldList = null;
				eventInterface.EditedFieldList = null;
				eventInterface.StartAutoUpdate = false;
				
				Guid connectorToReconnect = eventInterface.EntityID;
				eventInterface = null;  //besure and do this before the connectorlist section

				activeWindow = WindowID.WELCOME;
			
				ConnectorFacade cf = 
					framework.ConnectorList.FindByEntityID(connectorToReconnect);
			
				if(cf.State != LoginState.LoggedIn && !isCancelled)
				{
					ConnectingDialog cd = new ConnectingDialog(framework, cf);
					DialogResult result = cd.ShowDialog();
					
					if(result == DialogResult.OK)
					{
						framework.menuHandler.RefreshMenus();
						framework.Tab.TabText = 
							cf.Connector.BrandingInfo.ProductName;
						framework.Tab.Refresh();
					}
				}


			}
			catch(Exception ex)
			{
				// Note: don't let the finalize thrown an exception.. it will just overlap the
				// underlying process 

				if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
			}
		}


		private bool SyncEnabledCheck()
		{
			if (framework.ActApp.ActFramework.SynchronizationManager.IsSyncEnabled) 
			{
				return true;
			}

			string synchronizationConnectString = null;

			return framework.ActApp.ActFramework.SynchronizationManager.EnableDisableSyncOnLocal(true, out synchronizationConnectString);
		}

	}
}
