/*
 * The invoice counterpart of CreateEstimateForm: a modal dialog that builds a new invoice for a
 * customer, or completes one made from an estimate, and hands it back through Invoice. Load fills
 * the job and tax combos and binds the grid to the invoice's line items; choosing an item fills
 * its row, cell edits recompute the row amount, and Recalculate refreshes the totals. OK refuses
 * an invoice without line items, asks before reusing an invoice number QuickBooks already has,
 * copies the header fields into the invoice and closes the dialog.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Act.Framework.BusinessLink.Synchronization.Logging;
using QuickbooksConnector.Requests;

namespace QuickbooksConnector
{
    public class CreateInvoiceForm : Form
    {
        #region Private Member Variables
        /// <summary>
        /// Answers the invoice-number query and supplies the Company lists: items, sales tax items
        /// and groups, and tax codes.
        /// </summary>
        private Session _session;
        /// <summary>
        /// Supplies the jobs listed in ComboJob, each with the bill address and default sales tax
        /// id that the form shows and applies.
        /// </summary>
        private CustomerInfo _contact;
        /// <summary>
        /// Looks up the dialog's messages and grid headings in the assembly's Resources.
        /// </summary>
        private ResourceManager _resMgr;
        /// <summary>
        /// The invoice being edited; its LineItems back the grid and SetInvoiceValues writes the
        /// header fields into it.
        /// </summary>
        private InvoiceTransaction m_pInvoice;
        #endregion

        /// <summary>
        /// Read by the caller after an OK result and sent to QuickBooks as an InvoiceAdd.
        /// </summary>
        public InvoiceTransaction Invoice
        {
            get { return m_pInvoice; }
        }

        #region Constructors
        /// <summary>
        /// New invoice for the customer
        /// </summary>
        public CreateInvoiceForm(Session session, CustomerInfo contact)
            : this(session, contact, new InvoiceTransaction())
        {
        }

        /// <summary>
        /// Invoice prepared by the caller (e.g. from an estimate); its job, tax item and lines are
        /// preselected.
        /// </summary>
        public CreateInvoiceForm(Session session, CustomerInfo contact, InvoiceTransaction invoice)
        {
            // InitializeComponent has to run before the headings below are set, because it creates
            // the grid columns that they index by position.
            _resMgr = new ResourceManager("QuickbooksConnector.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
            InitializeComponent();

            _session = session;
            _contact = contact;
            m_pInvoice = invoice;

            // In Canada the two total boxes show GST and PST instead of subtotal and tax, and
            // Recalculate fills them to match these labels.
            LabelSubTotal.Text = Session.IsCanadian ? "GST:" : "Subtotal:";
            LabelTax.Text = Session.IsCanadian ? "PST:" : "Tax:";

            // Headers by position, in the order of GridInvoiceColumnIndexes.
            GridInvoice.Columns[(int)GridInvoiceColumnIndexes.Item].HeaderText = _resMgr.GetString("IDS_ITEM_HEADING");
            GridInvoice.Columns[(int)GridInvoiceColumnIndexes.Quantity].HeaderText = _resMgr.GetString("IDS_QUANTITY_HEADING");
            GridInvoice.Columns[(int)GridInvoiceColumnIndexes.Description].HeaderText = _resMgr.GetString("IDS_DESC_HEADING");
            GridInvoice.Columns[(int)GridInvoiceColumnIndexes.Rate].HeaderText = _resMgr.GetString("IDS_RATE_HEADING");
            GridInvoice.Columns[(int)GridInvoiceColumnIndexes.Amount].HeaderText = _resMgr.GetString("IDS_AMT_HEADING");
            GridInvoice.Columns[(int)GridInvoiceColumnIndexes.Tax].HeaderText = _resMgr.GetString("IDS_TAX_HEADING");
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// As in CreateEstimateForm: jobs first, then the tax items (the default comes from the
        /// job), then the grid so Recalculate sees the chosen tax item.
        /// </summary>
        private void CreateInvoiceForm_Load(object sender, EventArgs e)
        {
            // A prepared invoice shows its reference number; if the box is left blank,
            // IsInvoiceNumberUsed skips the check and QuickBooks numbers the invoice.
            TextInvoiceNumber.Text = m_pInvoice.RefNumber;

            foreach (Job job in _contact.Jobs)
            {
                ComboJob.Items.Add(job);
                // Each matching job becomes the selection, so the last match wins. Each change
                // fires ComboJob_SelectedIndexChanged, which shows the address; ComboTax is still
                // empty at that point, so the tax choice is left alone.
                if (job.ListId == m_pInvoice.Contact.ListId)
                    ComboJob.SelectedItem = job;
            }
            // Without a match the customer's first job is taken, which is how a new invoice gets
            // its job.
            if (ComboJob.SelectedItem == null && ComboJob.Items.Count > 0)
                ComboJob.SelectedIndex = 0;

            // Canadian tax comes from each line's tax code, so the tax combo stays empty and
            // disabled there.
            if (!Session.IsCanadian)
            {
                // Single tax items are listed before tax groups.
                foreach (ItemSalesTax t in _session.Company.SalesTaxItems)
                    ComboTax.Items.Add(t);
                foreach (ItemSalesTaxGroup tg in _session.Company.SalesTaxItemGroups)
                    ComboTax.Items.Add(tg);

                // The tax id comes from the invoice's own SalesTaxRefId if it has one, otherwise
                // from the selected job's default, otherwise null. SetTaxCombo turns null into the
                // first entry.
                string taxRefId = !string.IsNullOrEmpty(m_pInvoice.SalesTaxRefId) ? m_pInvoice.SalesTaxRefId
                    : (ComboJob.SelectedItem != null ? ((Job)ComboJob.SelectedItem).SalesTaxRefId : null);
                SetTaxCombo(taxRefId);
                // Covers an id that matched no entry, since SetTaxCombo then leaves nothing
                // selected.
                if (ComboTax.SelectedItem == null && ComboTax.Items.Count > 0)
                    ComboTax.SelectedIndex = 0;
            }
            // The combo is also disabled when the company has no sales tax items; SelectedItem
            // then stays null and Recalculate computes no US tax.
            ComboTax.Enabled = !Session.IsCanadian && ComboTax.Items.Count > 0;

            // A non-empty job list always has a selection by now, so the cast yields a job. With
            // no jobs the address stays blank and the user is warned.
            if (ComboJob.Items.Count > 0)
                DisplayAddress(((Job)ComboJob.SelectedItem).BillAddress);
            else
                MessageBox.Show(_resMgr.GetString("IDS_NO_CUSTJOBS"));

            // The item column lists Company.Items by RefName and stores RefId in each line.
            // ComboBox_SelectedIndexChanged relies on the combo position matching the position in
            // Company.Items.
            DataGridViewComboBoxColumn comboColumn = (DataGridViewComboBoxColumn)GridInvoice.Columns[(int)GridInvoiceColumnIndexes.Item];
            comboColumn.DataSource = _session.Company.Items;
            comboColumn.DisplayMember = "RefName";
            comboColumn.ValueMember = "RefId";

            // The columns from InitializeComponent already carry their DataPropertyName, so this
            // has to be off before binding, or the line item properties would add extra columns.
            GridInvoice.AutoGenerateColumns = false;
            GridInvoice.DataSource = m_pInvoice.LineItems;
            // After binding, as in CreateEstimateForm: set before, Mono's grid begins the first item cell's edit
            // while binding, its combo on the list's first item, which OK then commits over the line's item.
            GridInvoice.EditMode = DataGridViewEditMode.EditOnEnter;
            // Fills the totals for any lines that a prepared invoice already carries.
            Recalculate();
            this.TopMost = true;
        }

        /// <summary>
        /// As in CreateEstimateForm: selects the tax item with this id; an unknown id keeps the
        /// selection, an empty one selects the first item.
        /// </summary>
        private void SetTaxCombo(string taxListId)
        {
            // A change of selection raises ComboTax_SelectedIndexChanged, which recalculates the
            // totals.
            foreach (ItemSalesTax item in ComboTax.Items)
            {
                if (!string.IsNullOrEmpty(taxListId) && item.Id == taxListId)
                    ComboTax.SelectedItem = item;
            }
            if (string.IsNullOrEmpty(taxListId) && ComboTax.Items.Count > 0)
                ComboTax.SelectedIndex = 0;
        }

        private void ComboJob_SelectedIndexChanged(object sender, EventArgs e)
        {
            Job job = (Job)ComboJob.SelectedItem;
            // Switching jobs moves the tax choice to the new job's default, or to the first entry
            // if the job has none, and so replaces a tax item picked by hand.
            if (job != null)
            {
                DisplayAddress(job.BillAddress);
                // The combo is empty in Canadian mode and before Load fills it, so the tax choice
                // is not touched then.
                if (ComboTax.Items.Count > 0)
                    SetTaxCombo(job.SalesTaxRefId);
            }
        }

        private void ComboTax_SelectedIndexChanged(object sender, EventArgs e)
        {
            Recalculate();
        }

        private void GridInvoice_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Only the item column's combo gets the handler. It is removed before being added so
            // that an editing control the grid reuses does not fire the handler twice.
            if (GridInvoice.CurrentCell.ColumnIndex == (int)GridInvoiceColumnIndexes.Item)
            {
                ((ComboBox)e.Control).SelectedIndexChanged -= ComboBox_SelectedIndexChanged;
                ((ComboBox)e.Control).SelectedIndexChanged += ComboBox_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// A newly picked item resets the row to quantity 1 at the item price.
        /// </summary>
        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = ((ComboBox)sender).SelectedIndex;
            // Events are skipped while the current cell is in another column; an index of -1 means
            // nothing is selected.
            if (GridInvoice.CurrentCell.ColumnIndex == (int)GridInvoiceColumnIndexes.Item && index >= 0)
            {
                // The combo position is used as an index into Company.Items, which works because
                // that list is the column's DataSource.
                Item item = _session.Company.Items[index];
                DataGridViewRow row = GridInvoice.CurrentRow;
                // Setting Quantity and Rate raises GridInvoice_CellValueChanged, which sets Amount
                // to rate times quantity; that is the same price written to Amount just below.
                row.Cells[(int)GridInvoiceColumnIndexes.Quantity].Value = 1;
                row.Cells[(int)GridInvoiceColumnIndexes.Description].Value = item.Description;
                row.Cells[(int)GridInvoiceColumnIndexes.Rate].Value = item.Price;
                row.Cells[(int)GridInvoiceColumnIndexes.Amount].Value = item.Price;
                // The item's taxable value lands in the line's Taxable property, which Recalculate
                // reads as the line's tax indicator.
                row.Cells[(int)GridInvoiceColumnIndexes.Tax].Value = item.Taxable;
                Recalculate();
            }
        }

        /// <summary>
        /// Quantity or rate changed: the amount becomes rate * quantity (a missing quantity is 1).
        /// </summary>
        private void GridInvoice_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex -1 is the header row. Example: rate "12.50" and quantity "4" give an Amount
            // of 50, and a rate of "abc" counts as 0, which gives 0.
            if (e.RowIndex >= 0 && (e.ColumnIndex == (int)GridInvoiceColumnIndexes.Quantity || e.ColumnIndex == (int)GridInvoiceColumnIndexes.Rate))
            {
                DataGridViewRow row = GridInvoice.Rows[e.RowIndex];
                double rate, qty;
                if (!Double.TryParse(Convert.ToString(row.Cells[(int)GridInvoiceColumnIndexes.Rate].Value), out rate))
                    rate = 0;
                if (!Double.TryParse(Convert.ToString(row.Cells[(int)GridInvoiceColumnIndexes.Quantity].Value), out qty))
                    qty = 1;
                // Writing Amount raises this handler again, but the column check above stops it
                // there.
                row.Cells[(int)GridInvoiceColumnIndexes.Amount].Value = rate * qty;
                Recalculate();
            }
        }

        private void GridInvoice_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // The grid raises this when a cell value cannot be converted to its bound property,
            // such as text typed into a numeric column. Handling it replaces the grid's default
            // error dialog with a log entry and a message.
            string error = "Grid Error - row (" + e.RowIndex + "), column(" + e.ColumnIndex + "):  " + e.Exception.Message;
            RotatingTracer.Instance.WriteException(error);
            MessageBox.Show(_resMgr.GetString("IDS_INVALID_NUMERIC"));
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // This check comes first, so an empty invoice never sends a query to QuickBooks.
            if (m_pInvoice.LineItems.Count == 0)
            {
                MessageBox.Show(_resMgr.GetString("IDS_EMPTY_INVOICE_MSG"), _resMgr.GetString("IDS_EMPTY_INVOICE_CAP"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The Yes/No question appears only when the number is already taken; answering No
            // leaves the dialog open so another number can be entered.
            if (!IsInvoiceNumberUsed() || MessageBox.Show(_resMgr.GetString("IDS_INV_NUM_IN_USE"), _resMgr.GetString("IDS_DIALOG_TITLE"), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                SetInvoiceValues();
                // Setting DialogResult closes the modal dialog, and the caller then reads Invoice.
                DialogResult = DialogResult.OK;
            }
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        #endregion

        /// <summary>
        /// A typed number that QuickBooks already has on an invoice; blank lets QuickBooks number it.
        /// </summary>
        private bool IsInvoiceNumberUsed()
        {
            if (String.IsNullOrEmpty(TextInvoiceNumber.Text))
                return false;

            GenericQueryRq q = new GenericQueryRq(QueryRqType.Invoice);
            // Asking for metadata only makes QuickBooks return just the count of matching
            // invoices, which is all ReturnedCount needs.
            q.MetaData = MetaDataValues.MetaDataOnly;
            q.RefNumber = TextInvoiceNumber.Text;
            ResponseHandler handler = new ResponseHandler(_session.ProcessRequest(new Request(q).GetXml()));

            InvoiceQueryRs invQuery = new InvoiceQueryRs();
            invQuery.Deserialize(handler.LocateResponse(ResponseType.InvoiceQueryRs));
            return invQuery.ReturnedCount > 0;
        }

        /// <summary>
        /// Sums the line amounts; US tax applies the chosen item's rate to the rows marked "Tax",
        /// Canadian GST/PST come from each row's tax code as in CreateEstimateForm.
        /// </summary>
        private void Recalculate()
        {
            // tax collects the taxable US line amounts. At the end tax1 and tax2 hold GST and PST
            // in Canada, or the US tax and 0 in the US.
            double amount = 0, tax = 0, tax1 = 0, tax2 = 0;
            foreach (InvoiceLineItem line in m_pInvoice.LineItems)
            {
                amount += line.Amount;
                // A null indicator is treated as empty, which matches no tax code and does not
                // equal "Tax".
                string taxIndicator = line.Taxable ?? string.Empty;
                if (Session.IsCanadian)
                {
                    foreach (TaxCode t in _session.Company.TaxCodes)
                    {
                        // Only the first tax code with the line's name counts. Example: a line of
                        // 200.00 under a code with Tax1Rate 5 and Tax2Rate 7 adds 10.00 GST and
                        // 14.00 PST.
                        if (taxIndicator == t.Name)
                        {
                            if (!t.IsTax1Exempt && t.Tax1Rate > 0) tax1 += line.Amount * (t.Tax1Rate / 100);
                            if (!t.IsTax2Exempt && t.Tax2Rate > 0) tax2 += line.Amount * (t.Tax2Rate / 100);
                            break;
                        }
                    }
                }
                else if (taxIndicator.Equals("Tax", StringComparison.OrdinalIgnoreCase))
                {
                    // Example: taxable lines of 100 and 50 give 150 here, and a selected rate of 8
                    // turns that into a tax1 of 12.00 below.
                    tax += line.Amount;
                }
            }

            ItemSalesTax st = (ItemSalesTax)ComboTax.SelectedItem;
            if (!Session.IsCanadian)
            {
                tax1 = st != null ? tax * (st.TaxRate / 100) : 0;
                tax2 = 0;
            }
            // The totals are stored on the invoice as well as shown, so the caller receives them
            // through Invoice.
            m_pInvoice.Subtotal = amount;
            m_pInvoice.Tax1Amount = tax1;
            m_pInvoice.Tax2Amount = tax2;

            // US example: an amount of 150 with a tax of 12 shows 150.00, 12.00 and a total of
            // 162.00. In Canada the first two boxes hold GST and PST instead.
            TextSubTotal.Text = (Session.IsCanadian ? tax1 : amount).ToString("F2");
            TextTaxTotal.Text = (Session.IsCanadian ? tax2 : tax1).ToString("F2");
            TextTotal.Text = (amount + tax1 + tax2).ToString("F2");
        }

        /// <summary>
        /// The address and its AddressLine3 must be non-null, because Length is read; an empty
        /// second line still shows as a blank line.
        /// </summary>
        private void DisplayAddress(LinkAddress address)
        {
            // As in CreateEstimateForm: the third line only when there is one.
            TextAddress.Text = string.Format(address.AddressLine3.Length > 0 ? "{0}\r\n{1}\r\n{2}\r\n{3}, {4} {5}" : "{0}\r\n{1}\r\n{3}, {4} {5}",
                address.AddressLine1, address.AddressLine2, address.AddressLine3, address.City, address.State, address.PostalCode);
        }

        /// <summary>
        /// Copies the header fields into the invoice, and the selected job's contact and address when a job is selected.
        /// </summary>
        private void SetInvoiceValues()
        {
            // With no job selected, the invoice keeps the contact and bill address it was prepared
            // with.
            Job job = (Job)ComboJob.SelectedItem;
            if (job != null)
            {
                m_pInvoice.Contact.ListId = job.ListId;
                m_pInvoice.Contact.FullName = job.FullName;
                m_pInvoice.BillAddress = job.BillAddress.Copy();
            }
            m_pInvoice.Date = DatePickerInvoice.Value;
            m_pInvoice.DueDate = DatePickerInvoice.Value;
            m_pInvoice.RefNumber = TextInvoiceNumber.Text;
            m_pInvoice.Memo = TextMemo.Text;
            // With no tax item selected, as in Canadian mode or when none exist, the invoice keeps
            // any SalesTaxRefId it came with.
            ItemSalesTax st = (ItemSalesTax)ComboTax.SelectedItem;
            if (st != null)
            {
                m_pInvoice.SalesTaxRefId = st.Id;
                m_pInvoice.SalesTaxRefName = st.FullName;
            }
        }

        #region Designer
        /// <summary>
        /// The grid's column order set in InitializeComponent must match GridInvoiceColumnIndexes,
        /// which every handler uses to index cells.
        /// </summary>
        private ComboBox ComboJob;
        private DateTimePicker DatePickerInvoice;
        private TextBox TextAddress;
        private TextBox TextInvoiceNumber;
        private DataGridView GridInvoice;
        private TextBox TextMemo;
        private ComboBox ComboTax;
        private TextBox TextSubTotal;
        private TextBox TextTaxTotal;
        private TextBox TextTotal;
        private Label LabelTax;
        private Label LabelSubTotal;
        private Button ButtonOK;
        private Button ButtonCancel;

        /// <summary>
        /// The layout of CreateEstimateForm without the markup columns and the Create Invoice button.
        /// </summary>
        private void InitializeComponent()
        {
            this.ComboJob = new ComboBox();
            this.DatePickerInvoice = new DateTimePicker();
            this.TextAddress = new TextBox();
            this.TextInvoiceNumber = new TextBox();
            this.GridInvoice = new DataGridView();
            this.TextMemo = new TextBox();
            this.ComboTax = new ComboBox();
            this.TextSubTotal = new TextBox();
            this.TextTaxTotal = new TextBox();
            this.TextTotal = new TextBox();
            this.LabelTax = new Label();
            this.LabelSubTotal = new Label();
            this.ButtonOK = new Button();
            this.ButtonCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.GridInvoice)).BeginInit();
            this.SuspendLayout();

            AddLabel("Job:", 12, 12);
            this.ComboJob.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboJob.SetBounds(12, 28, 341, 21);
            this.ComboJob.SelectedIndexChanged += new EventHandler(this.ComboJob_SelectedIndexChanged);
            AddLabel("Invoice Date:", 12, 64);
            this.DatePickerInvoice.SetBounds(12, 80, 200, 20);
            AddLabel("Address:", 359, 12);
            this.TextAddress.Multiline = true;
            this.TextAddress.ReadOnly = true;
            this.TextAddress.SetBounds(359, 28, 245, 72);
            AddLabel("Invoice #", 626, 12);
            this.TextInvoiceNumber.SetBounds(626, 28, 110, 20);

            this.GridInvoice.Columns.AddRange(new DataGridViewColumn[] {
                new DataGridViewComboBoxColumn { DataPropertyName = "RefId", Width = 150 },
                new DataGridViewTextBoxColumn { DataPropertyName = "Quantity", Width = 75 },
                new DataGridViewTextBoxColumn { DataPropertyName = "Description", Width = 230 },
                new DataGridViewTextBoxColumn { DataPropertyName = "Rate", Width = 75 },
                new DataGridViewTextBoxColumn { DataPropertyName = "Amount", Width = 75 },
                new DataGridViewTextBoxColumn { DataPropertyName = "Taxable", Width = 75, ReadOnly = true }});
            this.GridInvoice.SetBounds(12, 126, 728, 226);
            this.GridInvoice.CellValueChanged += new DataGridViewCellEventHandler(this.GridInvoice_CellValueChanged);
            this.GridInvoice.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.GridInvoice_EditingControlShowing);
            this.GridInvoice.DataError += new DataGridViewDataErrorEventHandler(this.GridInvoice_DataError);

            AddLabel("Memo:", 12, 381);
            this.TextMemo.SetBounds(12, 397, 280, 20);
            this.LabelTax.AutoSize = this.LabelSubTotal.AutoSize = true;
            this.LabelTax.Location = new System.Drawing.Point(307, 381);
            this.ComboTax.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboTax.SetBounds(310, 397, 250, 21);
            this.ComboTax.SelectedIndexChanged += new EventHandler(this.ComboTax_SelectedIndexChanged);
            this.LabelSubTotal.Location = new System.Drawing.Point(570, 374);
            this.TextSubTotal.SetBounds(636, 371, 100, 20);
            this.TextTaxTotal.SetBounds(636, 397, 100, 20);
            AddLabel("Total:", 594, 426);
            this.TextTotal.SetBounds(636, 423, 100, 20);
            this.TextSubTotal.ReadOnly = this.TextTaxTotal.ReadOnly = this.TextTotal.ReadOnly = true;

            this.ButtonOK.SetBounds(586, 461, 75, 23);
            this.ButtonOK.Text = "&OK";
            this.ButtonOK.Click += new EventHandler(this.ButtonOK_Click);
            this.ButtonCancel.DialogResult = DialogResult.Cancel;
            this.ButtonCancel.SetBounds(667, 461, 75, 23);
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.Click += new EventHandler(this.ButtonCancel_Click);

            this.Controls.AddRange(new Control[] { this.ComboJob, this.DatePickerInvoice, this.TextAddress, this.TextInvoiceNumber,
                this.GridInvoice, this.TextMemo, this.LabelTax, this.ComboTax, this.LabelSubTotal, this.TextSubTotal,
                this.TextTaxTotal, this.TextTotal, this.ButtonOK, this.ButtonCancel });
            this.AcceptButton = this.ButtonOK;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(754, 496);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateInvoiceForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Create Invoice";
            this.Load += new EventHandler(this.CreateInvoiceForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.GridInvoice)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Labels whose text never changes go straight into Controls; LabelTax and LabelSubTotal
        /// are fields because the constructor changes their text.
        /// </summary>
        private void AddLabel(string text, int x, int y)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Text = text;
            label.Location = new System.Drawing.Point(x, y);
            this.Controls.Add(label);
        }
        #endregion
    }
}
