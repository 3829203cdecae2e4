/*
 * Runs a modal dialog that collects a record selection and one of three link actions. It sends
 * transaction XML to the back office, reads the acknowledgements back from that same document and
 * stores a link for each acknowledged record. Load builds the record-type list, which the
 * selection dialog and the type-to-entity lookup both read. Select Records keeps the selection
 * dialog in cerd, and its LinkDataManager later builds every transaction, so the action widgets
 * stay disabled until a selection with a non-zero count exists. Each action ends by closing the
 * form, and OK then refreshes the views on a separate thread.
 */
using System;
using System.Xml;
using System.Data;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Resources;
using Act.Shared;
using Act.Framework;
using Act.Framework.BusinessLink;
using Act.Framework.BusinessLink.LinkConnector;
using Act.Framework.BusinessLink.Synchronization;
using Act.UI;
using Act.UI.Core;
using Act.Shared.Windows.Forms;

namespace ERPAdaptor
{
    /// <summary>
    /// Summary description for CreateLinkDialog.
    /// </summary>
    public class CreateLinkDialog : System.Windows.Forms.Form
    {

        #region Private Member should be in order below

        /// <summary>
        /// Looks up the localized captions and messages shown in every message box.
        /// </summary>
        private System.Resources.ResourceManager rm;
        private ERPAdaptor  ERPAdaptor;
        /// <summary>
        /// Built in Load from the connector's types plus added entries; read by the selection
        /// dialog and by GetEntityForType, so both see the same list.
        /// </summary>
        private Act.Framework.BusinessLink.SummaryRecordType[] recordTypes;
        private System.Guid BOID;
        /// <summary>
        /// Assigned in Load; ProcessAcknowledgements uses it to create links and the actions use it
        /// to run integration procs.
        /// </summary>
        private Act.Framework.BusinessLink.BusinessLinkManager blm;  
 
        /// <summary>
        /// Stays null until Select Records is clicked; OK relies on the disabled widgets to
        /// guarantee it is set before any action reads LinkDataManager.
        /// </summary>
        private CreateEditRecordsDialog cerd;
        
        /// <summary>
        /// Replaced only when the filter dialog returns OK, then handed to the link-to-existing
        /// transaction builders.
        /// </summary>
        private System.Collections.Hashtable Filters;
        private delegate void ReloadSchemaDelegate(bool bEvent);

        private Thread refreshThread;
        private delegate void RefreshDelegate(bool bevents);

        private delegate void RefreshViewsDelegate();
        #endregion


 
        #region Widgets 
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label IDC_RecordCountLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button IDC_SelectRecords;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton IDC_LinkMultipleToMatching;
        private System.Windows.Forms.RadioButton IDC_LinkSingleToExisting;
        private System.Windows.Forms.RadioButton IDC_CreateNew;
        private System.Windows.Forms.Button IDC_Cancel;
        private System.Windows.Forms.Button IDC_OK;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Ctor

        /// <summary>
        /// The constructor reads CurrentConnector at once, so the adaptor must already have a
        /// connector.
        /// </summary>
        public CreateLinkDialog(ERPAdaptor ERPAdaptor)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.ERPAdaptor = ERPAdaptor;
            
             rm = new System.Resources.ResourceManager("ERPAdaptor.ERPStrings", System.Reflection.Assembly.GetExecutingAssembly());
            // The Guid of the connector for addressing purposes.
            this.BOID = ERPAdaptor.CurrentConnector.ConnectorID;

        }
        #endregion
        #region Events
        private void IDC_Cancel_Click(object sender, System.EventArgs e)
        {
            // Only closes; no transaction is built or sent.
            Close();
        }

        private void CreateLinkDialog_Load(object sender, System.EventArgs e)
        {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
            rm = new System.Resources.ResourceManager("ERPAdaptor.ERPStrings", System.Reflection.Assembly.GetExecutingAssembly());
			IDC_CreateNew.Text = this.ERPAdaptor.BrandingManager.OemBrandString(IDC_CreateNew.Text);
			IDC_LinkMultipleToMatching.Text = this.ERPAdaptor.BrandingManager.OemBrandString(IDC_LinkMultipleToMatching.Text);
			IDC_LinkSingleToExisting.Text = this.ERPAdaptor.BrandingManager.OemBrandString(IDC_LinkSingleToExisting.Text);


            // Load must finish before any action, because blm and recordTypes are set only here.
            blm = ERPAdaptor.ActApp.ActFramework.BusinessLinkManager;
 
            recordTypes = blm.GetLinkRecordSummaryTypes(this.ERPAdaptor.CurrentConnector.Connector);
            ArrayList recTypes = new ArrayList(recordTypes);

            // Scans for a Customers back-office type, so the Customers entry is added at most
            // once.
            bool hasCustomer = false;
            foreach (SummaryRecordType t in recTypes)
            {
                if (t.BackOfficeType == "Customers")
                {
                    hasCustomer = true;
                }
            }

            if(!hasCustomer)
            {
                // Puts a Customers-to-CONTACT entry first, e.g. connector types {Invoices} become
                // {Customers, Invoices} before the next step.
                recTypes.Insert(0, new SummaryRecordType("Customers", "CONTACT", System.Guid.Empty));
            }

            // Appends an advanced-query entry whose back- and front-office names are the same
            // localized string, giving {Customers, Invoices, AdvancedQuery} in the example.
            recTypes.Add(new SummaryRecordType(rm.GetString("AdvancedQuery"), rm.GetString("AdvancedQuery"), System.Guid.Empty));
            recordTypes = (SummaryRecordType[])recTypes.ToArray(typeof(SummaryRecordType));


            // Keeps OK and the radio buttons disabled until a selection exists.
            SetWidgetState(false);
             
        }

        private void IDC_SelectRecords_Click(object sender, System.EventArgs e)
        {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
            // Takes the view before the modal dialog opens, so the refresh below follows the view
            // that was active when the user clicked.
            IView view = this.ERPAdaptor.ActApp.CurrentView;

            CreateEditRecordsDialog selectionDialog = new CreateEditRecordsDialog(this.ERPAdaptor);
    
            selectionDialog.Linked = false;
            selectionDialog.RecordTypes = recordTypes;
            DialogResult dr = selectionDialog.ShowDialog(this.ERPAdaptor.ActApp);
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                cerd = selectionDialog;
                // The label is the only store of the count; OK parses it back into an integer.
                IDC_RecordCountLabel.Text = cerd.SelectedRecordCount;
                if (IDC_RecordCountLabel.Text != "0")
                {
                    SetWidgetState(true);
                }
                else
                {
                    SetWidgetState(false);
                }
            }
            else
            {
                // A cancelled selection keeps an earlier non-zero selection usable and disables
                // the widgets only when nothing was selected yet.
                if (IDC_RecordCountLabel.Text == "0" || IDC_RecordCountLabel.Text == String.Empty)
                    SetWidgetState(false);
            }
            
            // Re-shows detail then list view of the company or contact manager, chosen by whether
            // the view's display name starts with "Company".
            if(view.InterfaceDisplayName().StartsWith("Company"))
            {
                this.ERPAdaptor.ActApp.UICompanyManager.ShowDetailView();
                this.ERPAdaptor.ActApp.UICompanyManager.ShowListView();
            }
            else
            {
                this.ERPAdaptor.ActApp.UIContactManager.ShowDetailView();
                this.ERPAdaptor.ActApp.UIContactManager.ShowListView();
            }
        }

        /// <summary>
        /// One switch for OK and all three action choices, so they are always enabled or disabled
        /// together.
        /// </summary>
        private void SetWidgetState(bool bState)
        {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
            IDC_OK.Enabled = bState;
            IDC_CreateNew.Enabled = bState;
            IDC_CreateNew.Enabled = bState;
            IDC_LinkMultipleToMatching.Enabled = bState;
            IDC_LinkSingleToExisting.Enabled = bState;
        }

        private void IDC_OK_Click(object sender, System.EventArgs e)
        {

            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
            int selectedRecords = Convert.ToInt32(IDC_RecordCountLabel.Text);
            // A relink with e.g. 3 records selected shows a warning and returns with the dialog
            // still open so the user can change the choice.
            if (IDC_LinkSingleToExisting.Checked && selectedRecords > 1)
            {
                ShowSingleSelectErrorMessageBox();
                return;
                    
            }

            // The radio buttons share groupBox2, so at most one of these branches runs.
            if (IDC_CreateNew.Checked)
            {
                CreateNewLinks();
            }

            if (IDC_LinkSingleToExisting.Checked && selectedRecords == 1)
            {
                RelinkSingleRecord();
            }

            if (IDC_LinkMultipleToMatching.Checked)
            {
                LinkMultipleToExisting();
            }

            // Runs after every branch, including one that returned early when the filter dialog
            // was cancelled.
            ERPAdaptor.Instance().ActApp.ActFramework.BusinessLinkManager.ExcuteIntegrationProcs();

            // Views are refreshed through the adaptor instance on a new thread, so this handler
            // returns without waiting for the refresh.
            Thread refreshThread = new Thread(new ThreadStart(ERPAdaptor.Instance().RefreshViews));
            refreshThread.Start();   
        }

        private void ShowSingleSelectErrorMessageBox()
        {
            // Uses an exclamation icon, unlike the asterisk used by the outcome messages.
            MessageBox.Show(rm.GetString("SingleSelectText"),
               rm.GetString("Caption"), 
               MessageBoxButtons.OK,
               MessageBoxIcon.Exclamation);
        }
        #endregion

        #region methods


        /// <summary>
        /// When the link data manager returns no document nothing is sent and the form stays open.
        /// </summary>
        private void CreateNewLinks()
        {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
            XmlDocument doc = cerd.LinkDataManager.GetAddLinkTransactions();

            MethodInfo miBOAssembly = null;
            object obBO = new Object();

            bool result = true;

            if (doc != null)
            {
                if (doc != null)
                {
                    // doc is passed by ref so the back office's reply can come back through it;
                    // ProcessAcknowledgements reads the AddTransactionACK content from that same
                    // variable.
                    result = InterAppMessageHandler.PostMessage(ref miBOAssembly, (int)InterAppMessageHandler.msgEnum["SEND_TRANSACTIONS_TO_BACK_OFFICE"], ref doc, this.BOID.ToString(), (int)InterAppMessageHandler.msgEnum["BACKOFFICE_ACK_ADD"]);
                 
                }
                // A failed post ends the whole operation: message, close, no links created.
                if (!result)
                {
                    MessageBox.Show(rm.GetString("LinkOperationFailed"),
                        rm.GetString("Caption"), MessageBoxButtons.OK ,MessageBoxIcon.Asterisk);
                    Close();
                    return;
                }

                // Acknowledgements are read only after a successful post; false means no record
                // list came back or the back office reported info with an empty list.
                bool acknowledged;
                try
                {
                    acknowledged = ProcessAcknowledgements(doc);
                }
                catch (Exception ex)
                {
                    if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
                    acknowledged = false;
                }
                if (!acknowledged)
                {
                    MessageBox.Show(rm.GetString("LinkRecordsNotCreated"),
                        rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    Close();
                    return;
                }

                MessageBox.Show(rm.GetString("LinkRecordsCreated"),
                    rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                // Integration procs run here and again in IDC_OK_Click after this returns.
                blm.ExcuteIntegrationProcs();
                ERPAdaptor.ActApp.RefreshLoadedViews();

                Close();

            }
        }

        /// <summary>
        /// Asks the back office for a UI method, invokes it on the single-record transaction and,
        /// on OK, stores the acknowledged link.
        /// </summary>
        private void RelinkSingleRecord()
        {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
            try
            {
                // This return is inside try, so the finally block still refreshes and closes the
                // form even when the filter dialog is cancelled.
                if (ShowFilterDialog() == DialogResult.Cancel)
                    return;

                XmlDocument doc = cerd.LinkDataManager.GetSingleLinkToExistingTransaction(Filters);

                MethodInfo miBOAssembly = null;
                object obBO = new Object();

                if (doc != null)
                {
                    // On success PostMessage fills miBOAssembly with the method to call and obBO
                    // with the object that supplies its target.
                    bool result = InterAppMessageHandler.PostMessage(ref miBOAssembly, (int)InterAppMessageHandler.msgEnum["GET_BACK_OFFICE_UI_METHOD"], ref doc, this.BOID.ToString(), ref obBO, (int)InterAppMessageHandler.msgEnum["RETURN_BACK_OFFICE_UI_METHOD"]);
                    if (result && miBOAssembly != null)
                    {
                        // The invocation target is read through reflection from obBO's
                        // CallingAssembly property, not from obBO itself.
                        Type constructor = obBO.GetType();
                        PropertyInfo pi = constructor.GetProperty("CallingAssembly");
                        object instance = pi.GetValue(obBO, null);

                        Object o = instance;
                        object[] parameters = new object[] { doc };

                        // The method gets doc as its only argument and must return a DialogResult
                        // for this cast to succeed.
                        DialogResult r = (DialogResult)miBOAssembly.Invoke(o, parameters);


                        // Any result other than OK skips acknowledgement processing and falls
                        // through to the finally block without a message.
                        if (r == DialogResult.OK)
                        {
                            if (!ProcessAcknowledgements(doc))
                            {
                                MessageBox.Show(rm.GetString("LinkRecordNotRelinked"),
                                    rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                Close();
                                return;
                            }

                            blm.ExcuteIntegrationProcs();


                            MessageBox.Show(rm.GetString("LinkRecordRelinked"),
                                rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed and written only when tracing is on; the finally block
                // still closes the form.
                if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
            }
            finally
            {
                
                // Runs on every path, whether success, cancel, failure or exception.
                ERPAdaptor.ActApp.RefreshLoadedViews();
                Close();
            }
        }

        /// <summary>
        /// Same back-office UI flow as RelinkSingleRecord, but for all selected records and without
        /// its own integration-proc call.
        /// </summary>
        private void LinkMultipleToExisting()
        {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
            // Unlike the single relink, this cancel returns before try, so the form stays open.
            if (ShowFilterDialog() == DialogResult.Cancel)
                return;

            // Built outside try, so an exception here reaches the OK handler instead of being
            // logged here.
            XmlDocument doc = cerd.LinkDataManager.GetMultipleLinkToExistingTransactions(Filters);

            MethodInfo miBOAssembly = null;
            object obBO = new Object();
            try
            { 
                if (doc != null)
                {
                    bool result = InterAppMessageHandler.PostMessage(ref miBOAssembly, (int)InterAppMessageHandler.msgEnum["GET_BACK_OFFICE_UI_METHOD"], ref doc, this.BOID.ToString(), ref obBO, (int)InterAppMessageHandler.msgEnum["RETURN_BACK_OFFICE_UI_METHOD"]);
                    if (result && miBOAssembly != null)
                    {
                        Type constructor = obBO.GetType();
                        PropertyInfo pi = constructor.GetProperty("CallingAssembly");
                        object instance = pi.GetValue(obBO, null);


                        Object o = instance;
                        object[] parameters = new object[] { doc };

                        DialogResult r = (DialogResult)miBOAssembly.Invoke(o, parameters);


                        // A non-OK result from the back-office UI closes the form through finally
                        // without a message.
                        if (r == DialogResult.OK)
                        {
                            if (!ProcessAcknowledgements(doc))
                            {
                                MessageBox.Show(rm.GetString("LinkOperationNotCompleted"),
                                    rm.GetString("Caption"), MessageBoxButtons.OK ,MessageBoxIcon.Asterisk);
                                Close();
                                return;
                            }
                             
                            MessageBox.Show(rm.GetString("LinkOperationCompleted"),
                                rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
                MessageBox.Show(rm.GetString("LinkOperationNotCompleted"),
                    rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                ERPAdaptor.ActApp.RefreshLoadedViews();
                Close();
            }
        }

        /// <summary>
        /// Creates a link for every acknowledged record that maps to a front-office entity; any
        /// exception aborts the loop and leaves links already created in place.
        /// </summary>
        private bool ProcessAcknowledgements(XmlDocument doc)
        {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
            // An info node with an empty Records list means the back office refused the whole set.
            if (doc.SelectSingleNode("AddTransactionACK/Parms/info") != null && doc.SelectSingleNode("AddTransactionACK/Records") != null && !doc.SelectSingleNode("AddTransactionACK/Records").HasChildNodes)
            {
                return (false);
            }

            // A document without AddTransactionACK/Records, such as one the back office never
            // answered, also counts as failure.
            XmlNode recordRoot = doc.SelectSingleNode("AddTransactionACK/Records");
            if (recordRoot == null)
            {
                return (false);
            }

            XmlNodeList nodes = recordRoot.ChildNodes;
            foreach (XmlNode node in nodes)
            {
                string rType = string.Empty;
                if (node.SelectSingleNode("RecordType") == null)
                {
                    throw(new Exception("Record type node was incomplete"));
                }
                
                rType = node.SelectSingleNode("RecordType").InnerText;
                // Maps the back-office type to its front-office entity, with unknown types
                // becoming CONTACT.
                string entity = GetEntityForType(rType);

                if (entity != null && entity != string.Empty)
                {
                    string ACTRID = node.SelectSingleNode("ACTRecordID").InnerText;
                    string BOID = node.SelectSingleNode("RecordID").InnerText;

                    // A record missing its Act! ID or back-office ID stops processing with an
                    // exception rather than being skipped.
                    if (rType == null || rType == string.Empty ||
                        ACTRID == null || ACTRID == string.Empty ||
                        BOID == null || BOID == string.Empty)
                    {
                        throw(new Exception("Not enough data to create link"));
                    }

                    // Records the pair under the connector's entity, e.g. ACTRecordID a1 and
                    // RecordID C100 of type Customers become a CONTACT link.
                    blm.CreateLink(this.ERPAdaptor.CurrentConnector.EntityID, ACTRID, BOID, entity, rType);                    
                }
            }
            // Also true when Records exists but has no children and no info node.
            return (true);
        }

        /// <summary>
        /// Linear search where the first match wins; a type absent from recordTypes falls back to
        /// CONTACT.
        /// </summary>
        private string GetEntityForType(string BackOfficeType)
        {
            foreach (SummaryRecordType sr in recordTypes)
            {
                if (sr.BackOfficeType == BackOfficeType)
                {
                    return sr.FrontOfficeType;
                }
            }
            return "CONTACT";
        }

        private DialogResult ShowFilterDialog()
        {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
            // TopMost keeps the filter dialog above the host window, since it is shown without an
            // owner.
            MassLinkFilter mlf = new MassLinkFilter();
            mlf.TopMost = true;
            DialogResult dr = mlf.ShowDialog();
            if (dr == DialogResult.OK)
            {
                // On cancel Filters keeps its previous value, and the callers return without
                // building a transaction.
                Filters = mlf.Filters;
            }

            return dr;
        }
        #endregion

        #region dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Designer components are disposed only on explicit disposal, not during finalization.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateLinkDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.IDC_RecordCountLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.IDC_SelectRecords = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.IDC_LinkMultipleToMatching = new System.Windows.Forms.RadioButton();
            this.IDC_LinkSingleToExisting = new System.Windows.Forms.RadioButton();
            this.IDC_CreateNew = new System.Windows.Forms.RadioButton();
            this.IDC_Cancel = new System.Windows.Forms.Button();
            this.IDC_OK = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.UseCompatibleTextRendering = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.IDC_RecordCountLabel);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.IDC_SelectRecords);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // IDC_RecordCountLabel
            // 
            resources.ApplyResources(this.IDC_RecordCountLabel, "IDC_RecordCountLabel");
            this.IDC_RecordCountLabel.Name = "IDC_RecordCountLabel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // IDC_SelectRecords
            // 
            resources.ApplyResources(this.IDC_SelectRecords, "IDC_SelectRecords");
            this.IDC_SelectRecords.Name = "IDC_SelectRecords";
            this.IDC_SelectRecords.UseVisualStyleBackColor = true;
            this.IDC_SelectRecords.Click += new System.EventHandler(this.IDC_SelectRecords_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.IDC_LinkMultipleToMatching);
            this.groupBox2.Controls.Add(this.IDC_LinkSingleToExisting);
            this.groupBox2.Controls.Add(this.IDC_CreateNew);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // IDC_LinkMultipleToMatching
            // 
            resources.ApplyResources(this.IDC_LinkMultipleToMatching, "IDC_LinkMultipleToMatching");
            this.IDC_LinkMultipleToMatching.Name = "IDC_LinkMultipleToMatching";
            this.IDC_LinkMultipleToMatching.UseVisualStyleBackColor = true;
            // 
            // IDC_LinkSingleToExisting
            // 
            resources.ApplyResources(this.IDC_LinkSingleToExisting, "IDC_LinkSingleToExisting");
            this.IDC_LinkSingleToExisting.Name = "IDC_LinkSingleToExisting";
            this.IDC_LinkSingleToExisting.UseVisualStyleBackColor = true;
            // 
            // IDC_CreateNew
            // 
            resources.ApplyResources(this.IDC_CreateNew, "IDC_CreateNew");
            this.IDC_CreateNew.Checked = true;
            this.IDC_CreateNew.Name = "IDC_CreateNew";
            this.IDC_CreateNew.TabStop = true;
            this.IDC_CreateNew.UseVisualStyleBackColor = true;
            // 
            // IDC_Cancel
            // 
            resources.ApplyResources(this.IDC_Cancel, "IDC_Cancel");
            this.IDC_Cancel.Name = "IDC_Cancel";
            this.IDC_Cancel.UseVisualStyleBackColor = true;
            this.IDC_Cancel.Click += new System.EventHandler(this.IDC_Cancel_Click);
            // 
            // IDC_OK
            // 
            resources.ApplyResources(this.IDC_OK, "IDC_OK");
            this.IDC_OK.Name = "IDC_OK";
            this.IDC_OK.UseVisualStyleBackColor = true;
            this.IDC_OK.Click += new System.EventHandler(this.IDC_OK_Click);
            // 
            // CreateLinkDialog
            // 
            this.AcceptButton = this.IDC_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.IDC_Cancel;
            this.Controls.Add(this.IDC_OK);
            this.Controls.Add(this.IDC_Cancel);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateLinkDialog";
            this.Load += new System.EventHandler(this.CreateLinkDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

   }
}
