/*
 * Carries out one complete two-way transaction exchange between the ACT business link and a
 * back-office accounting system for a given connector. Run is guarded by a static Mutex and
 * exposes a static ExecutionState. It first pulls back-office transactions and loads them, then
 * runs the outbound sync, sends front-office transactions in batches and asks the back office for
 * the status of what it received. It finishes with the integration procedures. After each stage,
 * UpdateStatus raises the static SynchronizationProgress event with a cumulative error flag.
 * Failures go to an HTML error log whose header is written lazily and whose footer is written when
 * the run ends or ViewLog is called.
 */
using System;
using Act.UI;
using Act.Framework.BusinessLink;
using Act.Shared.Windows.Forms;
using Act.Framework;
using System.Data;
using System.Xml;
using System.Reflection;
using Act.Framework.BusinessLink.LinkConnector.Connectors;
using System.IO;
using System.Collections;
using Act.Shared;


namespace ERPAdaptor
{
    internal class SynchronizeLinks
    {
        #region constructor

        /// <summary>
        /// Initializes a new instance of the SynchronizeLinks class.
        /// </summary>

        public SynchronizeLinks(ActApplication actApp)
        {
            this.actApp = actApp;
        }
        #endregion

        #region methods
        /// <summary>
        /// Each exchange goes through InterAppMessageHandler.PostMessage, which takes the XML
        /// document by ref together with a request message ID and an expected reply message ID; the
        /// reply is then read from the same variable. bFuncStatus holds the latest step's result,
        /// while bStatusErr stays true for the rest of the run once it is set.
        /// </summary>
        public void Run(ERPConnector connector)
        {
            try
            {
                // Blocks while another thread holds the static mutex. The release happens in
                // finally, so the mutex is released on both success and failure.
                mutex.WaitOne();
                executionState = SyncState.RUNNING;


                // Recorded before any work so that GetSyncErrorTransactions below returns only
                // errors raised during this run. It is converted to UTC there and formatted as
                // yyyy-MM-dd HH:mm:ss.
                startTime = DateTime.Now;

                bool bFuncStatus = false;
                bool bStatusErr = false;

                // open the log file
                log = new ActErrorStatusLog(this.actApp);
                // Creating the log does not write its header; bLogOpen stays false until one of
                // the Parse methods writes the header.
                logFile = log.CreateLog("SYNC ERROR STATUS TRANSACTIONS", "SyncErrorStatusTransactions.htm");

                MethodInfo synchMethods = null;				// Function handle for invoked functions

                blm = this.actApp.ActFramework.BusinessLinkManager;

                // The template is looked up by name in msgResourceEnum. SetConnectorInfo then
                // stamps the connector ID, connection string and last sync time into it, and
                // throws if the template lacks those nodes, which ends the run through the catch
                // below.
                XmlDocument transactionList = blm.XMLUtilities.GetResourcedDoc(
                                   (int)InterAppMessageHandler.msgResourceEnum["TRANSACTION_TEMPLATE"]);

                SetConnectorInfo(connector, ref transactionList);

                if (transactionList != null)
                {
                    bFuncStatus = InterAppMessageHandler.PostMessage(
                                     ref synchMethods,
                                     (int)InterAppMessageHandler.msgEnum["GET_TRANSACTIONS_FROM_BACKOFFICE"],
                                     ref transactionList,
                                     connector.ID.ToString(),
                                     (int)InterAppMessageHandler.msgEnum["BACKOFFICE_SENT_TRANSACTIONS"]);
                }
                // A failed fetch is only recorded and the run goes on with outbound work.
                // Transactions are loaded only when the fetch succeeded and RecordCount reports at
                // least one.
                if (bFuncStatus == false)
                {
                    bStatusErr = true;
                }
                // see if we got any
                if (bFuncStatus && (RecordCount(transactionList) > 0))
                {
                    // process them
                    blm.LoadBackOfficeTransactions(connector, transactionList);
                }
                
                // now process any outbound transactions
                // these include transactions for items and categories
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("Calling RunSync");
                }

                // The metadata reload is queued right after the outbound sync, so the application
                // reloads its schema once the current UI work is done.
                blm.RunSync(connector);

                RefreshMetaData();

                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("Back from RunSync");
                }
                // see if any failed
                ArrayList syncError = blm.GetSyncErrorTransactions(connector,startTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));

                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("Getting front office status transactions");
                }
                // Any sync errors since startTime are written to the log. That parse always
                // returns true, so it is bStatusErr that carries the failure into the status
                // report.
                if (syncError.Count > 0)
                {
                    // if errors then check them and print them
                    bFuncStatus = ParseForFrontOfficeErrors(syncError);
                    bStatusErr = true;
                }

                UpdateStatus(SyncAction.SYNC_BACKOFFICE_RECORDS, bStatusErr);

                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("Sending Front office transactions to accounting system");
                }
                bool more = false;

                XmlDocument frontOfficeTransactionList;

                // The loop runs at least once. Each pass builds a fresh document, and
                // CreateFrontOfficeTransactions fills it and returns true while more batches
                // remain. Three batches, for example, give two true returns and a final false, so
                // PostMessage is called three times. A failed batch sets bStatusErr, but later
                // batches are still sent.
                do
                {

                    frontOfficeTransactionList = new XmlDocument();

                    more = blm.CreateFrontOfficeTransactions(connector, ref frontOfficeTransactionList);

                    SetConnectorInfo(connector, ref frontOfficeTransactionList);

                    synchMethods = null;

                    if(frontOfficeTransactionList != null)
                    {
                        bFuncStatus = InterAppMessageHandler.PostMessage(
                                            ref synchMethods,
                                            (int)InterAppMessageHandler.msgEnum["SEND_TRANSACTIONS_TO_BACK_OFFICE"],
                                            ref frontOfficeTransactionList,
                                            connector.ID.ToString(),
                                            (int)InterAppMessageHandler.msgEnum["BACKOFFICE_ACK_ADD"]);
                    }

                    if (bFuncStatus == false)
                    {
                        bStatusErr = true;
                    }
                    if (ERPAdaptor.OPCOTrace)
                    {
                        ERPAdaptor.ALFTrace.WriteLine("Back from updating back office records");
                    }
                } while (more);

                UpdateStatus(SyncAction.SYNC_FRONTOFFICE_RECORDS, bStatusErr);

                // now we must check to see if there were any transactions that the accounting system
                // rejected.
                transactionList = blm.XMLUtilities.GetResourcedDoc(
                                    (int)InterAppMessageHandler.msgResourceEnum["TRANSACTIONSTATUS_TEMPLATE"]);
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteLine("Getting back office status transactions");
                }

                synchMethods = null;

                // This request uses the status template as loaded, without SetConnectorInfo; the
                // connector ID reaches the back office only as a PostMessage argument.
                bFuncStatus = InterAppMessageHandler.PostMessage(
                                ref synchMethods,
                                (int)InterAppMessageHandler.msgEnum["GET_BACK_OFFICE_TRANSACTION_STATUS"],
                                ref transactionList,
                                 connector.ID.ToString(),
                                (int)InterAppMessageHandler.msgEnum["BACK_OFFICE_TRANSACTION_STATUS_SENT"]);

                if (bFuncStatus == false)
                {
                    bStatusErr = true;
                }

                UpdateStatus(SyncAction.CHECK_FOR_BACKOFFICE_ERRORS, bStatusErr);

                // A false result from logging the back-office rows marks the run as having errors.
                // The acknowledgements below are still processed whenever a document is present.
                bFuncStatus = ParseForBackOfficeErrors(transactionList);
                if (bFuncStatus == false)
                {
                    bStatusErr = true;
                }
                if (transactionList != null)
                {
                    // we still want to do this like close things
                    blm.ProcessBOACKs(connector, ref transactionList);
                }
                blm.ExcuteIntegrationProcs();

                // done
                UpdateStatus(SyncAction.SYNC_DONE, bStatusErr);

                // LastSyncTime is advanced only on this success path, in local time.
                // SetConnectorInfo writes it as STARTDATE on the next run, so a run that throws
                // keeps the previous value and the next run starts from the same point.
                DateTime now = DateTime.Now;
                connector.Credentials.LastSyncTime = now;

                // Closing the log here leaves bLogOpen false, so the finally block below does not
                // write a second footer.
                if (bLogOpen == true)
                {
                    log.WriteFooter();
                    log.CloseLog();
                    bLogOpen = false;
                }
            }
            catch (Exception e)
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(e);
                }

                // Listeners still receive a final SYNC_DONE, flagged with errors, when any step
                // throws.
                UpdateStatus(SyncAction.SYNC_DONE, true);
            }
            finally
            {
                // Runs on every exit: it sets the state back to IDLE, releases the mutex, saves
                // the connector so a new LastSyncTime persists, and closes the log if an exception
                // left it open.
                executionState = SyncState.IDLE;
                mutex.ReleaseMutex();
                connector.Save();
                if (bLogOpen == true)
                {
                    log.WriteFooter();
                    log.CloseLog();
                    bLogOpen = false;
                }
            }
        }
        private delegate void ReloadMetaDataDelegate (bool refresh);

        /// <summary>
        /// BeginInvoke queues SchemaMetaData.Reload(true) for the application thread instead of
        /// running it inline. Any exception while queuing is discarded, so the sync continues.
        /// </summary>
        internal void RefreshMetaData()
        {
            try
            {
                actApp.BeginInvoke(
                    new ReloadMetaDataDelegate(actApp.ActFramework.SchemaMetaData.Reload),
                     new object[] { true });
            }
            catch{}
        }

        void ResetTransactionContent(ref XmlDocument doc)
        {

            XmlNode transRecords = doc.SelectSingleNode(@"Transactions/Records");
            if (transRecords != null)
            {
                transRecords.Value = "";
            }
        }

        void SetConnectorInfo(ERPConnector connector, ref XmlDocument doc)
        {
            XmlNode transactions = doc.SelectSingleNode(@"Transactions");
            transactions.Attributes.GetNamedItem("CONNECTORID").Value =
                connector.ID.ToString();
            transactions.Attributes.GetNamedItem("CONNECTION_STRING").Value = 
                connector.Credentials.ConnectionString;

            XmlNode syncTimeNode =  doc.SelectSingleNode(
                        @"Transactions/Parms/Identity/info");

            syncTimeNode.Attributes.GetNamedItem("STARTDATE").Value = 
                 connector.Credentials.LastSyncTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Returns 0 for a null document, a missing info node (the resulting exception is caught)
        /// or text that is not a number. For example, InnerText "12" gives 12 and an empty string
        /// gives 0.
        /// </summary>
        int RecordCount(XmlDocument doc)

        {
            if (doc == null)
            {
                return 0;
            }
            XmlNode addCnt = doc.SelectSingleNode(
                @"Transactions/Parms/Identity/info");
            int recordCount = 0;
            try
            {
                recordCount = Convert.ToInt32(addCnt.InnerText);
            }
            catch(Exception e)
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(e);
                }
                recordCount = 0;
            }
            return recordCount;
        }

        /// <summary>
        /// A new SynchronizeArgs is built for each step. Because the event is static, every handler
        /// registered on the class is notified, and the call does nothing when there are none.
        /// </summary>
        void UpdateStatus(SyncAction action, bool bErrors)
        {

            syncArgs = new SynchronizeArgs();
            syncArgs.SyncStep = action;
            syncArgs.HasErrors = bErrors;

            if (SynchronizationProgress != null)
            {
                SynchronizationProgress(this, this.syncArgs);
            }
        }

        /// <summary>
        /// Writes the log header on first use and then appends one HTML table row per record; the
        /// result is always true.
        /// </summary>
        private bool ParseForFrontOfficeErrors(ArrayList records)
        {
            bool bStatus = true;

            if (bLogOpen == false)
            {
                log.WriteHeader();
                bLogOpen = true;
            }
            // record the errors in our log file
            log.RecordArrayToHtmlTableRows("Record", "Act Syncronization Errors", records);

            return bStatus;
        }

        private bool ParseForBackOfficeErrors(XmlDocument doc)
        {
            // open the log file
            if (bLogOpen == false)
            {
                log.WriteHeader();
                bLogOpen = true;
            }
            // record the errors in our log file

            bool bStatus = log.XmlToHtmlTableRows(
                                    "Records",
                                    "BackOffice Syncronization Errors",
                                    doc);

            return bStatus;
        }

        /// <summary>
        /// Writes the footer and closes the log first if it is still open, so the viewer shows a
        /// complete file.
        /// </summary>
        public void ViewLog()
        {
            if (bLogOpen == true)
            {
                log.WriteFooter();
                log.CloseLog();
                bLogOpen = false;
            }
            log.ViewLog();
        }
        #endregion

        #region events

        public delegate void SyncProgress(object sender, SynchronizeArgs args);

        public static event SyncProgress SynchronizationProgress;

        #endregion
        #region variables

        /// <summary>
        /// Static, so it is shared by all instances and only one thread at a time can be inside
        /// Run. A thread that already owns a Mutex can acquire it again.
        /// </summary>
        internal static System.Threading.Mutex mutex = new System.Threading.Mutex();
        /// <summary>
        /// Static like the mutex: it reads RUNNING from the start of Run until its finally block,
        /// and IDLE otherwise.
        /// </summary>
        private static SyncState executionState = SyncState.IDLE; // we start at idle;

        public static SyncState ExecutionState
        {
            get
            {
                return executionState;
            }
        }

        private ActApplication actApp;
        private BusinessLinkManager blm;
        private ActErrorStatusLog log;
        /// <summary>
        /// True between the header and the footer; both Run and ViewLog check it so that the footer
        /// is written only once per header.
        /// </summary>
        private bool bLogOpen;
        private SynchronizeArgs syncArgs;
        private DateTime startTime;
        private TextWriter logFile;

        #endregion
    }
}
