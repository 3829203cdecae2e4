/*
 * Runs a back-office record import for the current connector in three stages. First it fetches
 * records in batches into the link manager. Then the user picks records in an import dialog.
 * Finally it imports the picked records, sends front-office transactions back and syncs. Run
 * drives the first stage on the calling thread, posting inter-app messages and running each
 * blm.Import on a short-lived thread that it joins. The progress windows open on pool threads, so
 * preFilterLoadProgress, ip and importDialog are fields written by one thread and read by another.
 * framework.IsImportRunning is set at the start of Run and cleared either by Run's finally, when
 * no import was started, or by ShowImportProgress.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using System.Reflection;

using Act.Framework;
using Act.Framework.BusinessLink;
using Act.Framework.BusinessLink.Synchronization;
using Act.Framework.BusinessLink.LinkConnector;
using Act.Framework.BusinessLink.LinkConnector.Content;
using Act.Shared.Collections;

using ERPAdaptor.Diagnostics;
using System.Collections.Generic;

namespace ERPAdaptor
{
    public class BackOfficeRecordImport
    {
        private delegate void ImportComplete();
        private delegate void InitMaxDelegate(int max);
        private delegate DialogResult ShowImportDialogDelegate();
        private ERPAdaptor framework;
        private ActFramework actFramework = null;
        private BusinessLinkManager blm;
        /// <summary>
        /// Sorted copy of the content mapper's back-office record types, built once in the
        /// constructor; each Run seeds recordTypes from its keys.
        /// </summary>
        SortedList linkRecordTypes;
        /// <summary>
        /// Rebuilt at the start of every Run, mapping each record type key to DateTime.MinValue
        /// before it is handed to InitializeImportTemplate.
        /// </summary>
        Hashtable recordTypes;
        ConnectorFacade currentConnector;
        /// <summary>
        /// Assigned on a thread-pool thread by ShowProgress, so Run may still find it null, and
        /// then it skips its progress updates.
        /// </summary>
        PreFilterLoadProgress preFilterLoadProgress;
        /// <summary>
        /// Assigned by ShowImportProgress on a pool thread; ImportRecords polls until it exists and
        /// has a window handle.
        /// </summary>
        ImportProgress ip;
        /// <summary>
        /// Set by ShowImportDialog and read afterwards by ImportRecords and ShowImportProgress to
        /// get the selected records and their count.
        /// </summary>
        ImportDialog importDialog;

        public BackOfficeRecordImport(ERPAdaptor framework)
        {
            if (ERPAdaptor.OPCOTrace)       
            {
               ERPAdaptor.ALFTrace.WriteLine(TraceConstants.TraceLocation);
            }
            this.framework = framework;
            actFramework = framework.ActApp.ActFramework;
            currentConnector = framework.CurrentConnector;
            blm = actFramework.BusinessLinkManager;
            // The casts require the connector to be a BaseConnector whose content mapper is an
            // ERPContentMapper; any other type throws InvalidCastException and the object is not
            // created.
            ERPContentMapper contentMapper = (ERPContentMapper)((BaseConnector)currentConnector.Connector).ContentMapper;  
            this.linkRecordTypes = CreateSortedList(contentMapper.BackOfficeRecordTypes);
        }

        #region Public Methods

        public void Run()
        {
            if (ERPAdaptor.OPCOTrace)       
            {
               ERPAdaptor.ALFTrace.WriteLine(TraceConstants.TraceLocation);
            }
            // A Thread object cannot be started twice, so each later batch import creates a new
            // one.
            System.Threading.Thread t = new System.Threading.Thread(RunImport);
            framework.IsImportRunning = true;
            bool importStarted = false;

            try
            {
                MethodInfo caller = null;
                object originatingObj = new object();
                
                // Keys come from a SortedList and are therefore unique, so Hashtable.Add cannot
                // throw for a duplicate here.
                recordTypes = new Hashtable();

                foreach (DictionaryEntry linkRecordType in linkRecordTypes)
                {
                    recordTypes.Add(linkRecordType.Key, DateTime.MinValue);
                }

                int batchSize = GetBatchSize();

                // Queue cleanup and initialization come before the template is built, so the
                // queues are prepared before any records are requested.
                blm.PreImportCleanup(currentConnector.Connector);

                blm.InitializeSyncQueues(currentConnector.Connector);         

                XmlDocument xmlD = blm.XMLUtilities.InitializeImportTemplate(recordTypes, batchSize, currentConnector.Connector);

                // Asks the back office for a UI method; when posted is true and caller is set,
                // originatingObj's CallingAssembly property gives the instance that the method is
                // invoked on, with no arguments.
                bool posted = InterAppMessageHandler.PostMessage(ref caller, (int)InterAppMessageHandler.msgEnum["GET_BACK_OFFICE_UI_METHOD"],
                        ref xmlD, currentConnector.ConnectorID.ToString(), ref originatingObj,
                        (int)InterAppMessageHandler.msgEnum["RETURN_BACK_OFFICE_UI_METHOD"]);

                if (posted && caller != null)
                {
                    Type t1 = originatingObj.GetType();
                    PropertyInfo callingAssemblymember = t1.GetProperty("CallingAssembly");
                    object callInstance = callingAssemblymember.GetValue(originatingObj, null);

                    DialogResult result = (DialogResult)caller.Invoke(callInstance,  new object[] { });
                }

                //show filter progress status
                MethodInvoker showProgress = new MethodInvoker(ShowProgress);
                // BeginInvoke on a delegate runs ShowProgress on a thread-pool thread, so its
                // modal dialog does not block the fetching below.
                showProgress.BeginInvoke(null,null);

                if (ERPAdaptor.OPCOTrace)       
                {
                   ERPAdaptor.ALFTrace.WriteLine("** Begin getting backoffice records **");
                }

                // First batch request; xmlD is passed by ref, so the same document carries the
                // request, the reply and the retrieve counts through every later step.
                posted = InterAppMessageHandler.PostMessage(ref caller, (int)InterAppMessageHandler.msgEnum["GET_RECORDS_FROM_BACKOFFICE"],
                    ref xmlD, currentConnector.ConnectorID.ToString(), (int)InterAppMessageHandler.msgEnum["RETURN_RECORDS_TO_FRONTOFFICE"]);

                // The prefilter queue is cleaned after the first batch is requested and before any
                // batch is imported.
                CleanUpQueue();

                t.Start(xmlD);
                // Join makes each batch import finish before the retrieve count is checked, so
                // batches never overlap.
                t.Join();
                // A true result means more documents remain to fetch, and it drives the loop
                // below.
                bool importDocuments = blm.XMLUtilities.UpdateRetrieveCount(ref xmlD);

                if (ERPAdaptor.OPCOTrace)       
                {
                   ERPAdaptor.ALFTrace.WriteLine("Importing documents " + importDocuments.ToString());
                }

                int totalNumberOfRecords = blm.XMLUtilities.GetImportRecordCount(xmlD);

                if (preFilterLoadProgress != null)
                {
                    InitMaxDelegate i = new InitMaxDelegate(preFilterLoadProgress.InitializeMax);
                    // The bar's maximum is the record total plus one batch: 950 records with a
                    // batch size of 100 gives 1050. InitializeMax is marshalled to the window's
                    // own thread.
                    preFilterLoadProgress.BeginInvoke(i, new object[] { totalNumberOfRecords + batchSize });

                    MethodInvoker push = new MethodInvoker(preFilterLoadProgress.UpdateProgressBar);
                    push.BeginInvoke(null, null);
                }

                // Each pass requests the next batch, advances the bar, imports the batch on a new
                // joined thread and checks again whether more remain.
                while (importDocuments)
                {                
                    if (ERPAdaptor.OPCOTrace)       
                    {
                       ERPAdaptor.ALFTrace.WriteLine("Getting another batch of backoffice records");
                    }

                    posted = InterAppMessageHandler.PostMessage(ref caller, (int)InterAppMessageHandler.msgEnum["GET_RECORDS_FROM_BACKOFFICE"],
                        ref xmlD, currentConnector.ConnectorID.ToString(), (int)InterAppMessageHandler.msgEnum["RETURN_RECORDS_TO_FRONTOFFICE"]);

                    if (preFilterLoadProgress != null)
                    {
                        MethodInvoker push = new MethodInvoker(preFilterLoadProgress.UpdateProgressBar);
                        push.BeginInvoke(null, null);
                    }

                    t = new System.Threading.Thread(RunImport);
                    t.Start(xmlD);
                    t.Join();
                    importDocuments = blm.XMLUtilities.UpdateRetrieveCount(ref xmlD);                 
                }

                if (ERPAdaptor.OPCOTrace)       
                {
                   ERPAdaptor.ALFTrace.WriteLine("** Done getting backoffice records **");
                }

                // Tells the link manager that all batches are loaded, before the progress window
                // closes and the user picks records.
                blm.ImportLoadComplete();

                if (preFilterLoadProgress != null)
                {
                    MethodInvoker closeDialog = new MethodInvoker(preFilterLoadProgress.CloseDialog);
                    closeDialog.BeginInvoke(null, null);
                }

                DialogResult dr = DialogResult.Ignore;
                // The import dialog has to be created on the application's UI thread; Run may be
                // called from another thread, so the call is marshalled through ISynchronizeInvoke
                // when needed.
                ISynchronizeInvoke sync = framework.ActApp;
                if (sync.InvokeRequired)
                {
                    ShowImportDialogDelegate sid = new ShowImportDialogDelegate(ShowImportDialog);
                    dr = (DialogResult)sync.Invoke(sid, new object[] { });
                }
                else
                {
                    dr = ShowImportDialog();
                }

                // Only a Cancel result stops the import; the accounting menus are re-enabled
                // either way.
                if (dr != DialogResult.Cancel)
                {
                    MethodInvoker showImport = new MethodInvoker(ShowImportProgress);
                    showImport.BeginInvoke(null, null);
                    // From here ShowImportProgress is responsible for clearing IsImportRunning, so
                    // the finally block leaves it set.
                    importStarted = true;

                    t = new System.Threading.Thread(ImportRecords);
                    t.Start();

                    // Waits in 500 ms steps until the ImportRecords thread has left the Unstarted
                    // state before Run goes on.
                    while (t.ThreadState == System.Threading.ThreadState.Unstarted)
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }

                framework.menuHandler.EnableAccountingMenus(MenuState.Enabled);
            }
            catch (Exception ex)
            {
                if (ERPAdaptor.OPCOTrace)       
                {
                   ERPAdaptor.ALFTrace.WriteException(ex);
                }
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Clears the running flag when an exception or a cancelled dialog means no import
                // thread was started.
                if (!importStarted)
                {
                    framework.IsImportRunning = false;
                }
            }
        }  
 
        /// <summary>
        /// Creates the prefilter progress window and shows it modally on the calling thread; Run
        /// calls this through BeginInvoke, so only a pool thread blocks until the dialog closes.
        /// </summary>
        public void ShowProgress()
        {
            preFilterLoadProgress = new PreFilterLoadProgress(framework,currentConnector.BatchSize);
            preFilterLoadProgress.ShowDialog();
        }

        public void CleanUpQueue()
        {
            if (ERPAdaptor.OPCOTrace)       
            {
               ERPAdaptor.ALFTrace.WriteLine("Cleaning Prefilter Queue");
            }
            blm.CleanupPrefilterQueue();
            if (ERPAdaptor.OPCOTrace)       
            {
               ERPAdaptor.ALFTrace.WriteLine("Finishing Cleaning Prefilter Queue");
            }
        }

        /// <summary>
        /// Thread entry point for one batch; doc must be an XmlDocument, or the cast throws on the
        /// import thread.
        /// </summary>
        public void RunImport(object doc)
        {
            if (ERPAdaptor.OPCOTrace)       
            {
               ERPAdaptor.ALFTrace.WriteLine("Starting Import");
            }
            blm.Import((XmlDocument)doc);
            if (ERPAdaptor.OPCOTrace)       
            {
               ERPAdaptor.ALFTrace.WriteLine("Finishing Import");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Must run on the UI thread, where Run marshals it; the dialog is kept in a field for
        /// ImportRecords and ShowImportProgress.
        /// </summary>
        private DialogResult ShowImportDialog()
        {
            importDialog = new ImportDialog( framework);
            return importDialog.ShowDialog();
        }

        private void ImportRecords()
        {
            // The selected IDs are read as soon as the thread starts, after the dialog has closed
            // but possibly before the progress window exists.
            ArrayList taggedRecordIDs = importDialog.ImportManager.GetSelectedRecordIDS();
            Guid connectorID = currentConnector.ConnectorID;

            // The progress window is shown by another thread: the records may be loaded before it exists.
            while (ip == null || !ip.IsHandleCreated)
            {
                System.Threading.Thread.Sleep(100);
            }

            try
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("** Move import record queues **");
                }
                blm.MoveTaggedListToImportQueue(currentConnector.Connector, taggedRecordIDs);
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("** load import data **");
                }

                blm.LoadImportData(currentConnector.Connector);

                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("** done loading import data **");
                }
                // ImportDone is invoked asynchronously on the progress window's thread, because ip
                // was created on another thread.
                ImportComplete ip1 = new ImportComplete(ip.ImportDone);

                ip.BeginInvoke(ip1);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(ex);
                }
                // The window is closed only if its handle exists, because Control.BeginInvoke
                // throws when no handle has been created.
                if (ip.IsHandleCreated)
                {
                    ip.BeginInvoke(new MethodInvoker(ip.Close));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs on a pool thread via BeginInvoke and blocks on the modal progress window until it
        /// closes; a Cancel result skips the integration procedures and RunCleanup.
        /// </summary>
        private void ShowImportProgress()
        {
            try
            {
                DialogResult result = DialogResult.Cancel;
                int count = importDialog.ImportManager.SelectedCount;
                ip = new ImportProgress(framework,count);
                result = ip.ShowDialog();

                if (result != DialogResult.Cancel)
                {
                    blm.ExcuteIntegrationProcs();
                    RunCleanup();
                }
            }
            finally
            {
                // Clears the running flag whether the window closes normally, is cancelled or
                // throws.
                framework.IsImportRunning = false;
            }
        }

        /// <summary>
        /// Sends front-office transactions to the back office round by round until
        /// CreateFrontOfficeTransactions reports that none remain. Then it runs queue cleanup, a
        /// sync and a data refresh. Errors are shown in a message box, not thrown.
        /// </summary>
        internal void RunCleanup()
        {
            bool moreHistoricalTransactions = false;
            MethodInfo caller = null;

            Guid connectorID = framework.CurrentConnector.ConnectorID;
            try
            {
                do
                {
                    // A fresh document for each round; if CreateFrontOfficeTransactions leaves it
                    // null, nothing is posted that round but the loop still honours its return
                    // value.
                    XmlDocument xml = new XmlDocument();
                    moreHistoricalTransactions = blm.CreateFrontOfficeTransactions(framework.CurrentConnector.Connector, ref xml);
                    caller = null;

                    if (xml != null)
                    {
                        InterAppMessageHandler.PostMessage(ref caller,
                            (int)InterAppMessageHandler.msgEnum["SEND_TRANSACTIONS_TO_BACK_OFFICE"], ref xml,
                            connectorID.ToString(), (int)InterAppMessageHandler.msgEnum["BACKOFFICE_ACK_ADD"]);                      
                    }
                    if (ERPAdaptor.OPCOTrace)
                    {
                        ERPAdaptor.ALFTrace.WriteLine("Back from updating back office records");
                    }

                }
                while (moreHistoricalTransactions);

                blm.AfterImportQueueCleanup(framework.CurrentConnector.Connector);                
                blm.RunSync(framework.CurrentConnector.Connector);                
                framework.RefreshDataAndViews();
            }
            catch (Exception ex)
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(ex);
                }
                MessageBox.Show(ex.Message);
            }
        }

        private int GetBatchSize()
        {
            return framework.CurrentConnector.BatchSize;
        }

        /// <summary>
        /// Create a sorted list of object types. The key is the display name, and the value the object type system name.
        /// </summary>
        private SortedList CreateSortedList(Hashtable recordTypes)
        {
            // SortedList orders entries by key; the source Hashtable's keys are already unique, so
            // Add does not throw.
            SortedList retVal = new SortedList();
            foreach (DictionaryEntry recordType in recordTypes)
            {
                retVal.Add(recordType.Key, recordType.Value);
            }

            return retVal;
        }

        #endregion
    }
}
