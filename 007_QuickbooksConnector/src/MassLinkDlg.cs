/*
 * Lets the user link several front-office records to existing QuickBooks customers or vendors at
 * once. On Load every Record of the mass-link document is matched against the QuickBooks records
 * (RecordRetrievalHelper, using the record's filter flags) and each record with a match gets a
 * row: a Link check box, the front-office record and a combo of its matches' names, the first chosen.
 * OK turns the caller's document, in place, into the acknowledgement the front office reads:
 * AddTransactionACK/Records/Record{RecordType, ACTRecordID, RecordID} for every checked row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace QuickbooksConnector
{
    public class MassLinkDlg : Form
    {
        private Messages _messages;
        /// <summary>
        /// The caller's document, held by reference: OK replaces its root element in place, so the
        /// caller reads the acknowledgement from the same object it passed in.
        /// </summary>
        private XmlDocument _massLinkDoc;
        private Session _session;
        /// <summary>
        /// One helper per grid row, in row order.
        /// </summary>
        private List<MassLinkHelper> _rows = new List<MassLinkHelper>();

        private Label IDC_TextLabel;
        private DataGridView dataGridView1;
        private Panel panel2;
        private Button IDC_OK;
        private Button IDC_CANCEL;

        /// <summary>
        /// The ref parameter is never reassigned; the dialog only edits the document object it
        /// points to.
        /// </summary>
        public MassLinkDlg(Messages messages, ref XmlDocument massLinkDoc, Session session) : base()
        {
            InitializeComponent();
            this._messages = messages;
            this._massLinkDoc = massLinkDoc;
            this._session = session;
        }

        /// <summary>
        /// Matches are gathered in two passes so that each distinct QuickBooks id is read once,
        /// however many records share it.
        /// </summary>
        private void MassLinkDlg_Load(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            RecordRetrievalHelper helper = new RecordRetrievalHelper(_session);
            helper.PopulateDataSet();

            // First find the matching ids of every record, then read all matches in one request.
            List<MassLinkHelper> helpers = new List<MassLinkHelper>();
            List<List<string[]>> matches = new List<List<string[]>>();
            // Keyed by match[0]; an id found for several records is stored once, its value taken
            // from the last record that found it.
            Dictionary<string, string> uniqueMatches = new Dictionary<string, string>();
            foreach (XmlNode record in _massLinkDoc.SelectNodes("Transactions/Records/Record"))
            {
                ActMassLinkRecord actRecord = new ActMassLinkRecord(record);
                List<string[]> found = helper.GetMatchingLinkRecords(actRecord);
                foreach (string[] match in found)
                {
                    uniqueMatches[match[0]] = match[1];
                }
                helpers.Add(new MassLinkHelper(actRecord));
                matches.Add(found);
            }
            // The lookup below indexes this result with every match[0] collected above, so it
            // expects a key for each of those ids.
            Dictionary<string, ContactBase> contacts = helper.GetContactBaseMatches(uniqueMatches);

            // helpers and matches are parallel lists: index i in both is the same Record.
            for (int i = 0; i < helpers.Count; i++)
            {
                foreach (string[] match in matches[i])
                {
                    helpers[i].AddMatch(contacts[match[0]]);
                }
                // Records without a match get no row and are not linked.
                if (helpers[i].MatchList == null)
                    continue;

                // Rows.Add fills the columns in order: Link checked, then the record text. The
                // combo column is left empty and filled from the matches below.
                int row = dataGridView1.Rows.Add(true, helpers[i].ActDisplayInfo);
                DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)dataGridView1.Rows[row].Cells[2];
                foreach (ContactBase match in helpers[i].MatchList)
                {
                    cell.Items.Add(match.Name);
                }
                // Each match name was added in MatchList order, so the first item is the first
                // match.
                cell.Value = cell.Items[0];
                // Only records that got a row are kept, so _rows[i] belongs to grid row i; the
                // grid lets the user neither add nor delete rows.
                _rows.Add(helpers[i]);
            }
            Cursor = Cursors.Default;
        }

        private void IDC_OK_Click(object sender, EventArgs e)
        {
            // Commits a check box or combo edit that is still in progress, so its value is read
            // below.
            dataGridView1.EndEdit();

            // Built from the caller's document, so it can replace that document's root.
            XmlElement ack = _massLinkDoc.CreateElement("AddTransactionACK");
            ack.AppendChild(_massLinkDoc.CreateElement("Parms")).AppendChild(_massLinkDoc.CreateElement("info"));
            XmlNode records = ack.AppendChild(_massLinkDoc.CreateElement("Records"));
            for (int i = 0; i < _rows.Count; i++)
            {
                DataGridViewRow row = dataGridView1.Rows[i];
                // A cleared Link check box leaves that record out of the acknowledgement.
                if (!(bool)row.Cells[0].Value)
                    continue;

                DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)row.Cells[2];
                // The index of the chosen name in the combo is its index in MatchList, because
                // both were filled in the same order. IndexOf returns the first equal item, so of
                // two matches named "Smith" the first is always taken.
                ContactBase chosen = (ContactBase)_rows[i].MatchList[cell.Items.IndexOf(cell.Value)];

                XmlNode record = records.AppendChild(_massLinkDoc.CreateElement("Record"));
                // Any match that is not a Vendor is reported as "Customers".
                record.AppendChild(_massLinkDoc.CreateElement("RecordType")).InnerText = chosen is Vendor ? "Vendors" : "Customers";
                record.AppendChild(_massLinkDoc.CreateElement("ACTRecordID")).InnerText = _rows[i].ActInfo.ActRecordID;
                record.AppendChild(_massLinkDoc.CreateElement("RecordID")).InnerText = chosen.ListId;
            }
            // After this the root is AddTransactionACK, and the Transactions element read in Load
            // is gone.
            _massLinkDoc.ReplaceChild(ack, _massLinkDoc.DocumentElement);

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Leaves the caller's document unchanged.
        /// </summary>
        private void IDC_CANCEL_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #region Designer

        /// <summary>
        /// Column order matters: 0 is the Link check box, 1 the record text and 2 the combo, and
        /// Load and OK read the cells by these indexes.
        /// </summary>
        private void InitializeComponent()
        {
            this.IDC_TextLabel = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.IDC_OK = new System.Windows.Forms.Button();
            this.IDC_CANCEL = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // IDC_TextLabel
            // 
            this.IDC_TextLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.IDC_TextLabel.Name = "IDC_TextLabel";
            this.IDC_TextLabel.Padding = new System.Windows.Forms.Padding(6);
            this.IDC_TextLabel.Size = new System.Drawing.Size(584, 36);
            this.IDC_TextLabel.Text = "Choose the QuickBooks record each ACT! record is linked to. Clear Link to leave a record unlinked.";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.Columns.Add(new System.Windows.Forms.DataGridViewCheckBoxColumn());
            this.dataGridView1.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn());
            this.dataGridView1.Columns.Add(new System.Windows.Forms.DataGridViewComboBoxColumn());
            this.dataGridView1.Columns[0].HeaderText = "Link";
            this.dataGridView1.Columns[0].FillWeight = 15;
            this.dataGridView1.Columns[1].HeaderText = "ACT! record";
            this.dataGridView1.Columns[1].ReadOnly = true;
            this.dataGridView1.Columns[2].HeaderText = "QuickBooks record";
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.IDC_OK);
            this.panel2.Controls.Add(this.IDC_CANCEL);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(584, 40);
            // 
            // IDC_OK
            // 
            this.IDC_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.IDC_OK.Location = new System.Drawing.Point(416, 8);
            this.IDC_OK.Name = "IDC_OK";
            this.IDC_OK.Size = new System.Drawing.Size(75, 23);
            this.IDC_OK.Text = "&OK";
            this.IDC_OK.Click += new System.EventHandler(this.IDC_OK_Click);
            // 
            // IDC_CANCEL
            // 
            this.IDC_CANCEL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.IDC_CANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.IDC_CANCEL.Location = new System.Drawing.Point(497, 8);
            this.IDC_CANCEL.Name = "IDC_CANCEL";
            this.IDC_CANCEL.Size = new System.Drawing.Size(75, 23);
            this.IDC_CANCEL.Text = "Cancel";
            this.IDC_CANCEL.Click += new System.EventHandler(this.IDC_CANCEL_Click);
            // 
            // MassLinkDlg
            // 
            this.AcceptButton = this.IDC_OK;
            this.CancelButton = this.IDC_CANCEL;
            this.ClientSize = new System.Drawing.Size(584, 361);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.IDC_TextLabel);
            this.MinimizeBox = false;
            this.Name = "MassLinkDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ACT! Link to QuickBooks";
            this.Load += new System.EventHandler(this.MassLinkDlg_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
