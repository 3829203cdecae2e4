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
            MethodInvoker InvokeUpdateStatus = new MethodInvoker(ShowStatusDialog);
            InvokeUpdateStatus.BeginInvoke(null, null);
            syncLinks = new SynchronizeLinks(global::ERPAdaptor.ERPAdaptor.Instance().ActApp);
            RunSync runIt = syncLinks.Run;
            ISynchronizeInvoke isi = (ISynchronizeInvoke)ERPAdaptor.ActApp;
            isi.BeginInvoke(runIt,new object[] { ERPAdaptor.CurrentConnector.Connector });
        }
        public void ShowStatusDialog()
        {
            UpdateDialog updateDialog = new UpdateDialog();
            DialogResult result = updateDialog.ShowDialog();
            if (result == DialogResult.Cancel)
            {
                syncLinks.ViewLog();
            }
        }

        private ERPAdaptor ERPAdaptor;
        
        private SynchronizeLinks syncLinks;
    }
}
