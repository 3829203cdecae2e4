/*
 * Lets the user pick linked contact or company records and then either relink one record to a
 * different back-office record or remove the links of all picked records. The constructor and Load
 * read the current connector from the ERPAdaptor and build the record-type list, adding an
 * advanced-query entry. The pick step keeps its CreateEditRecordsDialog in cerd, and the OK
 * actions later use that dialog's LinkDataManager. OK and both actions stay disabled until a pick
 * returns a nonzero count. After OK, integration procedures run and the views are refreshed on a
 * separate thread.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Threading;

using Act.UI;
using Act.Framework;
using Act.Framework.BusinessLink;
using Act.Framework.BusinessLink.LinkConnector;
using Act.Framework.BusinessLink.LinkConnector.Content;

using ERPAdaptor;


namespace ERPAdaptor
{
    public class EditLinkDialog : Form
    {
        /// <summary>
        /// Adaptor passed to the constructor; it supplies the connector, host application, branding
        /// and tracing used throughout.
        /// </summary>
        private ERPAdaptor ERPAdaptor;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button IDC_SelectRecords;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label IDC_RecordCountLabel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton IDC_RemoveLink;
        private System.Windows.Forms.RadioButton IDC_DifferentRecord;
        private System.Windows.Forms.Button IDC_Cancel;
        private System.Windows.Forms.Button IDC_OK;
        private ResourceManager rm;
        /// <summary>
        /// Summary record types from the BusinessLinkManager plus the appended advanced-query
        /// entry; each new CreateEditRecordsDialog receives this array.
        /// </summary>
        private SummaryRecordType[] recordTypes;
        /// <summary>
        /// Connector ID of the current connector, passed as a string argument with the relink
        /// message.
        /// </summary>
        Guid BOID;

        BusinessLinkManager blm;
        /// <summary>
        /// Set only by IDC_SelectRecords_Click. RelinkSingleRecord and RemoveLink read its
        /// LinkDataManager, so a pick must have run first; Load keeps OK disabled until then.
        /// </summary>
        private CreateEditRecordsDialog cerd;

        public EditLinkDialog(ERPAdaptor ERPAdaptor)
        {
            InitializeComponent();

            this.ERPAdaptor = ERPAdaptor;
            BOID = ERPAdaptor.CurrentConnector.ConnectorID;
            ERPContentMapper cm = (ERPContentMapper)((BaseConnector)
                                ERPAdaptor.CurrentConnector.Connector).ContentMapper;

            ERPAdaptor.BusinessLink.ExcuteIntegrationProcs();
        }

        private void EditLinkDialog_Load(object sender, EventArgs e)
        {
            rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
            IDC_DifferentRecord.Text = ERPAdaptor.BrandingManager.OemBrandString(IDC_DifferentRecord.Text);

            blm = ERPAdaptor.ActApp.ActFramework.BusinessLinkManager;
            recordTypes = blm.GetLinkRecordSummaryTypes((BaseConnector)ERPAdaptor.CurrentConnector.Connector);
            ArrayList recordTypesList = new ArrayList(recordTypes);

            // Appends an entry named by the AdvancedQuery resource string with Guid.Empty as its
            // ID. The ArrayList round trip is needed because the returned array is fixed-size.
            recordTypesList.Add(new SummaryRecordType(rm.GetString("AdvancedQuery"), rm.GetString("AdvancedQuery"), Guid.Empty));
            recordTypes = (SummaryRecordType[])recordTypesList.ToArray(typeof(SummaryRecordType));

            // OK and both action radio buttons start disabled.
            SetWidgetState(false);
        }
        private void IDC_SelectRecords_Click(object sender, EventArgs e)
        {
            if (ERPAdaptor.OPCOTrace)
            {
                ((TraceListener)ERPAdaptor.ALFTrace).WriteLine("");
            }

            // Captured before the picker opens, so the refresh afterwards is chosen by the view
            // that was active when the button was clicked.
            IView view = ERPAdaptor.ActApp.CurrentView;

            CreateEditRecordsDialog picker = new CreateEditRecordsDialog(ERPAdaptor);
            picker.Linked = true;
            picker.RecordTypes = recordTypes;
            DialogResult result = picker.ShowDialog(ERPAdaptor.ActApp);
            if (result != DialogResult.OK)
                picker.Dispose();
            else
            {
                if (cerd != null)
                    cerd.Dispose();
                cerd = picker;
                // The picker reports its count as text. Only a count other than "0" enables OK and
                // the actions.
                this.IDC_RecordCountLabel.Text = cerd.SelectedRecordCount;
                if (IDC_RecordCountLabel.Text != "0")
                    SetWidgetState(true);
            }
            // Switches the matching manager to its detail view and back to its list view. Any view
            // whose display name does not start with "Company" goes to the contact manager.
            if(view.InterfaceDisplayName().StartsWith("Company"))
            {
                ERPAdaptor.ActApp.UICompanyManager.ShowDetailView();
                ERPAdaptor.ActApp.UICompanyManager.ShowListView();
            }
            else
            {
                ERPAdaptor.ActApp.UIContactManager.ShowDetailView();
                ERPAdaptor.ActApp.UIContactManager.ShowListView();
            }
        }

        private void IDC_OK_Click(object sender, EventArgs e)
        {
            // Convert.ToInt32 parses the label text, so the label must hold a number set by the
            // picker.
            int recordCount = Convert.ToInt32(this.IDC_RecordCountLabel.Text);

            // Example: a count of 3 with the relink option checked shows the single-select error
            // and returns before any integration run or refresh. A count of 1 relinks.
            if (this.IDC_DifferentRecord.Checked && recordCount > 1)
            {
                ShowSingleSelectErrorMessageBox();
                return;
            }
            else if (this.IDC_DifferentRecord.Checked && recordCount == 1)
                RelinkSingleRecord();
            
            // The two radio buttons share groupBox2, so they are mutually exclusive and at most
            // one of the two actions runs.
            if (this.IDC_RemoveLink.Checked)
                RemoveLink();
		
            ERPAdaptor.Instance().ActApp.ActFramework.BusinessLinkManager.ExcuteIntegrationProcs();
			
            // RefreshViews runs on a new thread, so this handler returns at once. By then the
            // action methods may already have closed the dialog.
            Thread thread =  new Thread(new ThreadStart(ERPAdaptor.Instance().RefreshViews));
            thread.Start();
        }
        private void IDC_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void SetWidgetState(bool bState)
        {
            this.IDC_OK.Enabled = bState;
            this.IDC_DifferentRecord.Enabled = bState;
            this.IDC_RemoveLink.Enabled = bState;
        }	
        private void ShowSingleSelectErrorMessageBox()
        {
            MessageBox.Show(rm.GetString("SingleSelectText"), rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void RelinkSingleRecord()
        {
            try
            {
                // Builds the relink request from the picked records. A null result skips all steps
                // and leaves the dialog open.
                XmlDocument Transaction = cerd.LinkDataManager.GetRelinkTransaction();

                MethodInfo mi = null;
                object RetObject = new object();

                if (Transaction != null)
                {
                    // On success, mi holds the back-office UI method. RetObject holds an object
                    // whose CallingAssembly property is the instance the method is invoked on.
                    bool bMethodExists = InterAppMessageHandler.PostMessage(ref mi,
						(int)InterAppMessageHandler.msgEnum["GET_BACK_OFFICE_UI_METHOD"],
                        ref Transaction, BOID.ToString(), ref RetObject,
                        (int)InterAppMessageHandler.msgEnum["RETURN_BACK_OFFICE_UI_METHOD"]);

                    if (bMethodExists && mi != null)
                    {
                        // TopMost is cleared while the back-office dialog runs, so that dialog is
                        // not kept beneath this form. It is restored afterwards.
                        this.TopMost = false;
                        Type RetType = RetObject.GetType();
                        PropertyInfo pi = RetType.GetProperty("CallingAssembly");
                        Object CallingAssembly = pi.GetValue(RetObject, null);
                        // The result is cast to DialogResult. Transaction is then passed on to
                        // ProcessBORelink.
                        DialogResult _result = (DialogResult)mi.Invoke(CallingAssembly, new object[] { Transaction });
                        this.TopMost = true;
                        if (_result == DialogResult.OK)
                        {
                            if (Transaction != null)
                                bMethodExists = blm.ProcessBORelink((BaseConnector)ERPAdaptor.CurrentConnector.Connector, Transaction);

                            if (bMethodExists)
                            {
                                blm.ExcuteIntegrationProcs();

                                MessageBox.Show("Record has been re-linked", rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            else
                            {
                                MessageBox.Show("The record is already linked.  Please select an un-linked record.", rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }

                            // Closes only after OK from the back-office dialog; any other outcome
                            // leaves this dialog open.
                            this.Close();
                        }
                    }

                }

            }
            catch (Exception er)
            {
                // Exceptions are shown to the user, and logged only when tracing is on.
                MessageBox.Show(er.Message, rm.GetString("Caption"), MessageBoxButtons.OK);
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(er);
                }
            }
        }

        private void RemoveLink()
        {
            try
            {
                // Removes the links of every record picked through cerd.
                cerd.LinkDataManager.UnLinkTransactions();
                MessageBox.Show(this, rm.GetString("RemovedLinks"), rm.GetString("Caption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message, rm.GetString("Caption"), MessageBoxButtons.OK);
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(er);
                }
            }
            finally
            {
                // The dialog closes whether unlinking succeeded or failed.
                Close();
            }
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing )
        {
            if( disposing )
            {
                if(cerd != null)
                {
                    cerd.Dispose();
                }
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditLinkDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.IDC_SelectRecords = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.IDC_RecordCountLabel = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.IDC_RemoveLink = new System.Windows.Forms.RadioButton();
            this.IDC_DifferentRecord = new System.Windows.Forms.RadioButton();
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
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.IDC_RemoveLink);
            this.groupBox2.Controls.Add(this.IDC_DifferentRecord);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // IDC_RemoveLink
            // 
            resources.ApplyResources(this.IDC_RemoveLink, "IDC_RemoveLink");
            this.IDC_RemoveLink.Name = "IDC_RemoveLink";
            this.IDC_RemoveLink.TabStop = true;
            this.IDC_RemoveLink.UseVisualStyleBackColor = true;
            // 
            // IDC_DifferentRecord
            // 
            resources.ApplyResources(this.IDC_DifferentRecord, "IDC_DifferentRecord");
            this.IDC_DifferentRecord.Checked = true;
            this.IDC_DifferentRecord.Name = "IDC_DifferentRecord";
            this.IDC_DifferentRecord.TabStop = true;
            this.IDC_DifferentRecord.UseVisualStyleBackColor = true;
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
            // EditLinkDialog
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
            this.Name = "EditLinkDialog";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.EditLinkDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

    }
}
