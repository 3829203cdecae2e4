/*
 * Starts a synchronization run for the adaptor's current connector while a modal status dialog is
 * shown on a separate thread. Run creates a new SynchronizeLinks and starts ShowStatusDialog
 * asynchronously on a thread-pool thread. It then queues SynchronizeLinks.Run onto the ActApp
 * thread through ISynchronizeInvoke. If the dialog closes with Cancel, the sync log is opened back
 * on that same thread.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Act.UI;
using Act.Framework.BusinessLink.LinkConnector.Connectors;

namespace ERPAdaptor
{
    public class DataSyncronization
    {
        #region constructor

        /// <summary>
        /// Initializes a new instance of the DataSyncronization class.
        /// </summary>

        public DataSyncronization(ERPAdaptor ERPAdaptor)
        {
            this.ERPAdaptor = ERPAdaptor;
        }

        #endregion
        public delegate void SyncIt(object sender, EventArgs args);
        public static event SyncIt DoSyncWork;

        public delegate void RunSync(ERPConnector Connector);

        public void Run()
        {
            syncLinks = new SynchronizeLinks(global::ERPAdaptor.ERPAdaptor.Instance().ActApp);
            MethodInvoker InvokeUpdateStatus = new MethodInvoker(ShowStatusDialog);
            InvokeUpdateStatus.BeginInvoke(delegate(IAsyncResult ar)
            {
                // EndInvoke rethrows here any exception from ShowStatusDialog, and it is written
                // to the trace only when OPCOTrace is set.
                try { InvokeUpdateStatus.EndInvoke(ar); }
                catch (Exception ex) { if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex); }
            }, null);
            RunSync runIt = syncLinks.Run;
            ISynchronizeInvoke isi = (ISynchronizeInvoke)ERPAdaptor.ActApp;
            isi.BeginInvoke(runIt,new object[] { ERPAdaptor.CurrentConnector.Connector });
        }
        public void ShowStatusDialog()
        {
            using (UpdateDialog updateDialog = new UpdateDialog())
            {
                DialogResult result = updateDialog.ShowDialog();
                if (result == DialogResult.Cancel)
                {
                    // Copied to a local so that the queued delegate uses this run's instance even
                    // if Run assigns syncLinks again before the delegate executes.
                    SynchronizeLinks links = syncLinks;
                    ISynchronizeInvoke isi = (ISynchronizeInvoke)ERPAdaptor.ActApp;
                    isi.BeginInvoke(new MethodInvoker(delegate { links.ViewLog(); }), null);
                }
            }
        }

        private ERPAdaptor ERPAdaptor;
        
        private SynchronizeLinks syncLinks;
    }
}
