/*
 * Lets the user pick which record of the same type a linked contact should be re-linked to. On
 * Load the grid gets two fill columns, then RetrieveDocs reads the first Record of the re-link
 * XML. Its RecordID and RecordType are used to fetch the current contact's name for the label and
 * every record of that type for the grid. Confirming a selected row writes that row's RecordID
 * into the static RelinkToRecordID and back into the caller's XmlDocument, then closes with OK.
 * Cancel clears the static field, so the caller checks DialogResult before reading either result.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Resources;

using Act.Framework.BusinessLink.Synchronization;
using Act.Framework.BusinessLink;

namespace QuickbooksConnector
{
    public class SelectLinkDlg : Form
    {
        /// <summary>
        /// The caller's document, held by reference; IDC_NEXT_Click overwrites its RecordID in
        /// place, so after OK the caller's own document carries the chosen id.
        /// </summary>
        private XmlDocument _relinkDoc;
        private string newLinkID;
        private string actID;

        private Session _session;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button IDC_CANCEL;
        private System.Windows.Forms.Button IDC_NEXT;
        private System.Windows.Forms.Panel IDC_TextPanel;
        private System.Windows.Forms.Panel ImagePanel;
        private DataGridView dataGridView1;
        /// <summary>
        /// Static, so the chosen id outlives this dialog instance; it is set on a confirmed choice,
        /// emptied on Cancel, and otherwise keeps whatever value it had before.
        /// </summary>
        internal static string RelinkToRecordID;
        private GroupBox groupBox1;
        private Label IDC_CONTACT_LABEL;

        public SelectLinkDlg(XmlDocument relinkDoc, Session session) : base()
        {
            InitializeComponent();
            this._relinkDoc = relinkDoc;
            this._session = session;
        }

        private void IDC_CANCEL_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            RelinkToRecordID = string.Empty;
            this.Close();
        }

        private void SelectLinkDlg_Load(object sender, EventArgs e)
        {
            // Each column is bound to the property of the bound item named by its
            // DataPropertyName.
            int i = this.dataGridView1.Columns.Add("name", "Name");
            this.dataGridView1.Columns[i].DataPropertyName = "name";
            i = this.dataGridView1.Columns.Add("contact", "Contact");
            this.dataGridView1.Columns[i].DataPropertyName = "contact";
            
            // Each column is kept at least half the grid width less 10 pixels, e.g. a 400-pixel
            // grid gives 190 per column, and Fill shares out any extra width.
            dataGridView1.Columns[0].MinimumWidth = dataGridView1.Width/2 - 10;
            dataGridView1.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridView1.Columns[1].MinimumWidth = dataGridView1.Width/2 - 10;
            dataGridView1.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            // Runs after the columns are added so they exist when the DataSource is bound.
            this.RetrieveDocs(_relinkDoc);
        }


        private void RetrieveDocs(XmlDocument doc)
        {
            // Only the first Record is used; if there is none, the label and the grid stay as the
            // designer left them.
            XmlNode rec = doc.SelectSingleNode("Transactions/Records/Record");
            if(rec != null)
            {
                string recId = rec.SelectSingleNode("RecordID").InnerText;
                string recordType = rec.SelectSingleNode("RecordType").InnerText;
                string actId = rec.SelectSingleNode("ACTRecordID").InnerText;

                RecordRetrievalHelper helper = new RecordRetrievalHelper(_session);
                ContactBase cn = helper.SelectSingleRecordByID(recId, recordType);
                // The label changes only when the current record is found; otherwise it keeps its
                // designer text.
                if (cn != null)
                {
                    this.IDC_CONTACT_LABEL.Text = cn.Name;
                }


                ArrayList qbResults = helper.SelectAllRecordsByType(recordType);
                ArrayList miniRecords = this.CreateDisplayRecords(qbResults);
                // Binding MiniRecord items lets IDC_NEXT_Click cast DataBoundItem straight back to
                // MiniRecord.
                dataGridView1.DataSource = miniRecords;

            }
        }

        private ArrayList CreateDisplayRecords(ArrayList records)
        {
            ArrayList results = new ArrayList();
            ContactBase cn;
            for (int i = 0; i < records.Count; ++i)
            {
                cn = (ContactBase) records[i];
                // Each record is reduced to its name, contact and ListId; that ListId is the id
                // later written into the re-link document.
                MiniRecord m = new MiniRecord(cn.Name, cn.Contact, cn.ListId);
                results.Add(m);
            }
            return results;
        }

        private void IDC_NEXT_Click(object sender, EventArgs e)
        {
            DataGridViewSelectedRowCollection coll = this.dataGridView1.SelectedRows;
            // MultiSelect is off and selection is by full row, so at most one row is selected;
            // with none, the click does nothing and the dialog stays open.
            if (coll.Count == 0)
                return;
            MiniRecord rec = (MiniRecord)coll[0].DataBoundItem;

            // A record whose Name is exactly "N/A" is shown by its Contact in the prompt instead.
            string recName = rec.Name != "N/A" ? rec.Name : rec.Contact;

            string rlMsg = "You are about to re-link " + this.IDC_CONTACT_LABEL.Text
               + " to " + recName + " \r\nIs this correct?";
            DialogResult dlg = MessageBox.Show(rlMsg, "ACT! Link to QuickBooks", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (dlg == DialogResult.Yes)
            {
                // Both results are set before the dialog closes, so the caller sees the same id
                // from either.
                SelectLinkDlg.RelinkToRecordID = rec.RecordID;
                // update the _relinkDoc with selected record id
                XmlNode recNode = _relinkDoc.SelectSingleNode("Transactions/Records/Record");
                recNode.SelectSingleNode("RecordID").InnerText = rec.RecordID;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// AcceptButton and CancelButton map Enter and Escape to IDC_NEXT and IDC_CANCEL, so
        /// pressing Escape also runs the handler that clears RelinkToRecordID.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectLinkDlg));
            this.panel2 = new System.Windows.Forms.Panel();
            this.IDC_CANCEL = new System.Windows.Forms.Button();
            this.IDC_NEXT = new System.Windows.Forms.Button();
            this.IDC_TextPanel = new System.Windows.Forms.Panel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.IDC_CONTACT_LABEL = new System.Windows.Forms.Label();
            this.ImagePanel = new System.Windows.Forms.Panel();
            this.panel2.SuspendLayout();
            this.IDC_TextPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.IDC_CANCEL);
            this.panel2.Controls.Add(this.IDC_NEXT);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // IDC_CANCEL
            // 
            this.IDC_CANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.IDC_CANCEL, "IDC_CANCEL");
            this.IDC_CANCEL.Name = "IDC_CANCEL";
            this.IDC_CANCEL.UseVisualStyleBackColor = true;
            this.IDC_CANCEL.Click += new System.EventHandler(this.IDC_CANCEL_Click);
            // 
            // IDC_NEXT
            // 
            resources.ApplyResources(this.IDC_NEXT, "IDC_NEXT");
            this.IDC_NEXT.Name = "IDC_NEXT";
            this.IDC_NEXT.UseVisualStyleBackColor = true;
            this.IDC_NEXT.Click += new System.EventHandler(this.IDC_NEXT_Click);
            // 
            // IDC_TextPanel
            // 
            this.IDC_TextPanel.Controls.Add(this.dataGridView1);
            this.IDC_TextPanel.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.IDC_TextPanel, "IDC_TextPanel");
            this.IDC_TextPanel.Name = "IDC_TextPanel";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.IDC_CONTACT_LABEL);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // IDC_CONTACT_LABEL
            // 
            resources.ApplyResources(this.IDC_CONTACT_LABEL, "IDC_CONTACT_LABEL");
            this.IDC_CONTACT_LABEL.Name = "IDC_CONTACT_LABEL";
            // 
            // ImagePanel
            // 
            this.ImagePanel.BackgroundImage = global::QuickbooksConnector.Properties.Resources.Framwork_Wizard_Billboard;
            resources.ApplyResources(this.ImagePanel, "ImagePanel");
            this.ImagePanel.Name = "ImagePanel";
            // 
            // SelectLinkDlg
            // 
            this.AcceptButton = this.IDC_NEXT;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.IDC_CANCEL;
            this.Controls.Add(this.ImagePanel);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.IDC_TextPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectLinkDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.SelectLinkDlg_Load);
            this.panel2.ResumeLayout(false);
            this.IDC_TextPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
