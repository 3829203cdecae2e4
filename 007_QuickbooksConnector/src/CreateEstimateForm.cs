/*
 * Runs a modal dialog that either builds a new sales estimate for a customer or shows an existing
 * one, and hands the edited estimate back to the caller. The constructors set the session,
 * customer and estimate and localize the grid headers. Load then fills the job and tax combos and
 * binds the grid to the estimate's line items. Cell edits recompute each row's amount, and
 * Recalculate refreshes the subtotal, tax and total boxes. OK and Create Invoice first check the
 * estimate number against QuickBooks, copy the header fields into the estimate through
 * SetEstimateValues, and close the dialog; the caller then reads Estimate and CreateInvoice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Act.Framework.BusinessLink.Synchronization.Logging;
using QuickbooksConnector.Requests;

namespace QuickbooksConnector
{
    public partial class CreateEstimateForm : Form
    {
        #region Private Member Variables
        /// <summary>
        /// Supplies the company lists (items, sales tax items and groups, tax codes) and sends the
        /// qbXML query used for the duplicate-number check.
        /// </summary>
        private Session _session;
        /// <summary>
        /// Customer whose Jobs fill the job combo; in view mode it is loaded from QuickBooks by the
        /// estimate's contact list id.
        /// </summary>
        private CustomerInfo _contact;
        /// <summary>
        /// Number the estimate had when the dialog opened, so an unchanged number on an existing
        /// estimate is not reported as a duplicate of itself.
        /// </summary>
        private string _origRefNum = string.Empty;
        private ResourceManager _resMgr;
        /// <summary>
        /// True only when the estimate constructor is used; it makes Load take the job and tax
        /// selection from the estimate instead of from defaults.
        /// </summary>
        private bool _viewingExistingEstimate;
        /// <summary>
        /// The estimate being edited: its LineItems back the grid, and SetEstimateValues writes the
        /// header fields into this same object.
        /// </summary>
        private EstimateTransaction m_pEstimate;
        /// <summary>
        /// Set only in Load when the first job is picked by default; it is used there to choose the
        /// default tax item.
        /// </summary>
        private Job m_pJob;

        /// <summary>
        /// Set only by the Create Invoice button, just before the dialog closes.
        /// </summary>
        private bool _createInvoice;
        #endregion

        #region Public Properties

        /// <summary>
        /// Read by the caller after an OK result to decide whether to go on and build an invoice
        /// from Estimate.
        /// </summary>
        public bool CreateInvoice
        {
            get { return _createInvoice; }
        }

        /// <summary>
        /// In view mode this is the same instance that was passed in, changed in place by
        /// SetEstimateValues.
        /// </summary>
        public EstimateTransaction Estimate
        {
            get
            {
                return m_pEstimate;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Private default constructor
        /// </summary>
        private CreateEstimateForm()
        {
            // Both public constructors chain here, so the resource table exists before they call
            // InitGrid and before any message box needs a string.
            _resMgr = new ResourceManager("QuickbooksConnector.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());

            InitializeComponent();
        }

        /// <summary>
        /// Default conscructor for Create Estimate
        /// </summary>
        /// <param name="session"></param>
        /// <param name="contact"></param>
        public CreateEstimateForm(Session session, CustomerInfo contact)
            : this()
        {
            _session = session;
            _contact = contact;
            // A fresh estimate has no RefNumber, so Load defaults to the Next Available option.
            m_pEstimate = new EstimateTransaction();

            // For Canadian companies the subtotal box holds the GST (tax1) total and the tax box
            // the PST; see Recalculate.
            if (Session.IsCanadian)
            {
                LabelSubTotal.Text = "GST:";
            }
            else
            {
                LabelSubTotal.Text = "Subtotal";
            }

            InitGrid();
        }

        /// <summary>
        /// Default constructor for view estimate
        /// </summary>
        /// <param name="session"></param>
        /// <param name="estimate"></param>
        public CreateEstimateForm(Session session, EstimateTransaction estimate)
            : this()
        {
            _session = session;
            m_pEstimate = estimate;
            _viewingExistingEstimate = true;

            _origRefNum = m_pEstimate.RefNumber;

            if (estimate != null)
            {
                // The customer is reloaded by the estimate's contact list id so that its jobs are
                // available to Load.
                _contact = new CustomerInfo(_session);
                _contact.LoadFromQuickbooks(estimate.Contact.ListId);
            }

            if (Session.IsCanadian)
            {
                LabelSubTotal.Text = "GST:";
            }
            else
            {
                LabelSubTotal.Text = "Subtotal";
            }

            InitGrid();
        }
        #endregion

        /// <summary>
        /// Headers are set by column position, so the order here must match the designer's column
        /// order and the DataPropertyName mapping in SetCells.
        /// </summary>
        void InitGrid()
        {
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.Item].HeaderText = _resMgr.GetString("IDS_ITEM_HEADING");
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.Quantity].HeaderText = _resMgr.GetString("IDS_QUANTITY_HEADING");
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.Description].HeaderText = _resMgr.GetString("IDS_DESC_HEADING");
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.Rate].HeaderText = _resMgr.GetString("IDS_RATE_HEADING");
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.MarkupAmt].HeaderText = _resMgr.GetString("IDS_MARKUP_HEADING");
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.MarkupType].HeaderText = _resMgr.GetString("IDS_MARKUP_TYPE_HEADING");
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.Amount].HeaderText = _resMgr.GetString("IDS_AMT_HEADING");
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.Tax].HeaderText = _resMgr.GetString("IDS_TAX_HEADING");
        }

        #region Event Handlers
        /// <summary>
        /// Order matters here: the job combo is filled before the tax combo because the default tax
        /// item comes from the chosen job, and SetCells runs last so Recalculate sees the chosen
        /// tax item.
        /// </summary>
        private void CreateEstimateForm_Load(object sender, EventArgs e)
        {
            // An estimate that already has a number keeps it: both radios are cleared and
            // disabled, so SetEstimateValues never overwrites RefNumber.
            if (!string.IsNullOrEmpty(m_pEstimate.RefNumber))
            {
                RadioNext.Checked       = false;
                RadioNext.Enabled       = false;
                RadioNew.Checked        = false;
                RadioNew.Enabled        = false;
                TextEstimateNumber.ReadOnly = true;
            }
            else
            {
                // Checking Next Available fires RadioNext_CheckedChanged, which makes the number
                // box read-only.
                RadioNext.Checked = true;
            }


            // fill the job combo box
            IEnumerator<Job> jobEnum = _contact.Jobs.GetEnumerator();
            while (jobEnum.MoveNext())
            {
                ComboJob.Items.Add(jobEnum.Current);
            }

            // set the job combo selection
            bool foundJob = false;
            // In view mode, the job whose ListId matches the estimate's contact ListId is
            // selected; otherwise the first job is used.
            if (_viewingExistingEstimate)
            {
                foreach (Job j in ComboJob.Items)
                {
                    if (j.ListId == m_pEstimate.Contact.ListId)
                    {
                        foundJob = true;
                        ComboJob.SelectedItem = j;
                    }
                }
            }

            if (!foundJob && ComboJob.Items.Count > 0)
            {
                // Setting the index raises ComboJob_SelectedIndexChanged, which shows the address
                // and recalculates. The tax combo is still empty at that moment, so its tax lookup
                // matches nothing.
                ComboJob.SelectedIndex = 0;
                m_pJob = (Job)ComboJob.SelectedItem;
            }


            // fill the tax combo box
            if (!Session.IsCanadian)
            {
                // For US companies the combo lists single sales tax items first and then tax
                // groups.
                foreach (ItemSalesTax t in _session.Company.SalesTaxItems)
                {
                    ComboTax.Items.Add(t);
                }
                foreach (ItemSalesTaxGroup tg in _session.Company.SalesTaxItemGroups)
                {
                    ComboTax.Items.Add(tg);
                }

                if (ComboTax.Items.Count > 0)
                {
                    // The flag is reused here to mean that a tax item was found.
                    foundJob = false;
                    string taxRefId = string.Empty;

                    // An existing estimate keeps its own tax item; a new one takes the default
                    // job's tax item.
                    if (_viewingExistingEstimate)
                    {
                        taxRefId = m_pEstimate.SalesTaxRefId;
                    }
                    else if (m_pJob != null)
                    {
                        taxRefId = m_pJob.SalesTaxRefId;
                    }

                    // A stored id that matches nothing leaves the selection empty, and the next
                    // check falls back to the first entry.
                    if (taxRefId != null && taxRefId.Length > 0)
                    {
                        SetTaxCombo(taxRefId);
                        foundJob = ComboTax.SelectedItem != null;
                    }

                    if (!foundJob && ComboTax.Items.Count > 0)
                    {
                        ComboTax.SelectedIndex = 0;
                    }
                }
                else
                {
                    // With no tax items the controls are hidden; Recalculate then sees no
                    // selection and reports zero tax.
                    ComboTax.Visible = false;
                    LabelTax.Visible = false;
                    LabelPST.Visible = false;
                }
            }
            else
            {
                // Canadian tax comes from each line's tax code, so the combo is hidden and the PST
                // label is shown for the second total.
                ComboTax.Visible = false;
                LabelTax.Visible = false;
                LabelPST.Visible = true;
            }

            // With no jobs the address stays blank and the user is told; no job is selected in
            // that case.
            if (ComboJob.Items.Count > 0)
            {
                // set the text box address
                DisplayAddress(((Job)ComboJob.SelectedItem).BillAddress);
            }
            else
            {
                MessageBox.Show(_resMgr.GetString("IDS_NO_CUSTJOBS"));
            }


            // Set the Cell values for the grid view
            SetCells();

            // special accomodation for a blank row
            GridEstimate.AllowUserToAddRows = true;

            // also need to set window on top
            this.TopMost = true;
        }

        /// <summary>
        /// Given a taxListId, find the corresponding value in the combobox
        /// if its not found, select the first item in the list
        /// </summary>
        /// <param name="taxListId"></param>
        void SetTaxCombo(string taxListId)
        {
            // Matches on Id across every entry, and the last match wins. A non-empty id that
            // matches nothing leaves the current selection unchanged, so callers supply their own
            // fallback. An empty id selects the first entry.
            if (!string.IsNullOrEmpty(taxListId))
            {
                foreach (object o in ComboTax.Items)
                {
                    ItemSalesTax item = (ItemSalesTax)o;
                    if (item.Id == taxListId)
                    {
                        ComboTax.SelectedItem = o;
                    }
                }
            }

            else if (ComboTax.Items.Count > 0)
            {
                ComboTax.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Called on Create Form, ItemCombSelectionChanged, ClearGrid
        /// </summary>
        private void SetCells()
        {
            // clear the grid
            this.GridEstimate.Rows.Clear();

            // load the item array for combobox
            LoadItemArray();

            // Initialise the gridview
            this.GridEstimate.AutoGenerateColumns = false;
            // AutoGenerateColumns is turned off just before this, so binding adds no columns and
            // only the designer columns show, each mapped by index to a line-item property. The
            // grid is bound after the mapping: Mono's grid binds no column named later.
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.Item].DataPropertyName = "RefId";
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.Quantity].DataPropertyName = "Quantity";
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.Description].DataPropertyName = "Description";
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.Rate].DataPropertyName = "Rate";
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.MarkupAmt].DataPropertyName = "Markup";
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.MarkupType].DataPropertyName = "MarkupType";
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.Amount].DataPropertyName = "Amount";
            this.GridEstimate.Columns[(int)GridEstimateColumnIndexes.Tax].DataPropertyName = "Taxable";
            this.GridEstimate.DataSource = m_pEstimate.LineItems;
            // Cells enter edit mode as soon as they are entered, so the item combo's editing
            // control appears at once and EditingControlShowing can hook its selection change.
            this.GridEstimate.EditMode = DataGridViewEditMode.EditOnEnter;
            
            // recalculate
            Recalculate();
            GridEstimate.Invalidate();
        }

        /// <summary>
        /// Called on Create Form, Set Cells
        /// </summary>
        void LoadItemArray()
        {
            // item combobox
            DataGridViewComboBoxColumn comboColumn = (DataGridViewComboBoxColumn)GridEstimate.Columns[(int)GridEstimateColumnIndexes.Item];
            // The item cell displays RefName but stores RefId, which binds to the line item's
            // RefId. ComboBox_SelectedIndexChanged indexes this same list by combo position, so
            // both must use the same order.
            comboColumn.DataSource = _session.Company.Items;
            comboColumn.DisplayMember = "RefName";
            comboColumn.ValueMember = "RefId";

            // markup type combobox
            comboColumn = (DataGridViewComboBoxColumn)GridEstimate.Columns[(int)GridEstimateColumnIndexes.MarkupType];
            MarkupTypeComboHelper h = new MarkupTypeComboHelper();
            // The cell stores the helper's ValueMember, which GridEstimate_CellValueChanged casts
            // straight to MarkupType.
            comboColumn.DataSource = h.Items;
            comboColumn.DisplayMember = "DisplayMember";
            comboColumn.ValueMember = "ValueMember";
        }

        /// <summary>
        /// Sums the Amount column and derives tax from it. US example: a row of 100 marked "Tax", a
        /// row of 50 not taxed, and an 8 percent item give subtotal 150.00, tax 8.00 and total
        /// 158.00. Canadian example: a row of 200 whose code passes both rate checks at 5 and 7
        /// gives GST 10.00, PST 14.00 and total 224.00.
        /// </summary>
        void Recalculate()
        {
            double amount = 0;
            double amountTotal = 0;
            double tax = 0;
            double tax1 = 0;    // canadian federal tax accumulator
            double tax2 = 0;    // Canadian provincial tax accumulator

            // iterate through grid calculating subtotal
            foreach (DataGridViewRow row in GridEstimate.Rows)
            {
                object objAmt = row.Cells[(int)GridEstimateColumnIndexes.Amount].Value;
                if (objAmt != null)
                {
                    double amt = (double)objAmt;
                    amount += amt;

                    // if its taxable, add amt * tax % to tax.
                    // assuming all items apply the same tax

                    DataGridViewCell cell = row.Cells[(int)GridEstimateColumnIndexes.Tax];
                    if (cell != null && cell.Value != null)
                    {
                        // For US companies the text is compared with "Tax", ignoring case; for
                        // Canadian companies it is the name of a tax code.
                        string taxIndicator = row.Cells[(int)GridEstimateColumnIndexes.Tax].Value.ToString();
                        if (Session.IsCanadian)
                        {
                            // Only the first tax code with a matching name is used, because the
                            // loop breaks after it.
                            foreach (TaxCode t in _session.Company.TaxCodes)
                            {
                                if (taxIndicator == t.Name)
                                {
                                    double tax1Rate = t.Tax1Rate;
                                    double tax2Rate = t.Tax2Rate;

                                    if (!t.IsTax1Exempt && tax1Rate > 0)
                                    {
                                        // Rates are whole percents, so a rate of 5 adds 0.05 times
                                        // the amount.
                                        tax1 += amt * (tax1Rate / 100);
                                    }

                                    if (!t.IsTax2Exempt && tax2Rate > 0)
                                    {
                                        tax2 += amt * (tax2Rate / 100);
                                    }
                                    break;
                                }
                            }
                        }
                        else if (taxIndicator.Equals("Tax", StringComparison.OrdinalIgnoreCase))
                        {
                            tax += amt;
                        }
                    }
                }
            }

            if (Session.IsCanadian)
            {
                // The Canadian boxes show GST and PST rather than a plain subtotal; the total
                // still adds the line amounts.
                TextSubTotal.Text = tax1.ToString("F2");
                TextTaxTotal.Text = tax2.ToString("F2");
                amountTotal = tax1 + tax2 + amount;
            }
            else
            {
                TextSubTotal.Text = amount.ToString("F2");
                // The selected item's rate applies only to the taxable rows. Example: 100 taxable
                // at 8 gives 8.00.
                ItemSalesTax st = (ItemSalesTax)ComboTax.SelectedItem;
                double salesRate = 0.0;
                if (st != null)
                {
                    salesRate = tax * (st.TaxRate / 100);
                }

                // Values are shown to two decimals; for Canadian companies SetEstimateValues
                // parses these boxes back, so the saved taxes carry that rounding.
                TextTaxTotal.Text = salesRate.ToString("F2");
                amountTotal = amount + salesRate;
            }

            TextTotal.Text = amountTotal.ToString("F2");
        }

        /// <summary>
        /// Recomputes a row's Amount whenever its quantity, rate, markup or markup type changes,
        /// then refreshes the totals. Writing the Amount cell raises this event again, but column 6
        /// falls to the default case, so the update does not loop.
        /// </summary>
        private void GridEstimate_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // This even gets triggered on load
            if (e.RowIndex >= 0)
            {
                switch (e.ColumnIndex)
                {
                    case (int)GridEstimateColumnIndexes.Quantity:     // quantity heading
                    case (int)GridEstimateColumnIndexes.Rate:     // rate
                    case (int)GridEstimateColumnIndexes.MarkupAmt:     // markup amount
                    case (int)GridEstimateColumnIndexes.MarkupType:     // markup percentage
                        {
                            // recalculate the amount
                            double rate = 0;

                            object objRate = GridEstimate.Rows[e.RowIndex].Cells[(int)GridEstimateColumnIndexes.Rate].Value;
                            if (objRate != null)
                            {
                                // A missing or unparseable rate counts as 0, while a missing or
                                // unparseable quantity counts as 1.
                                bool result = Double.TryParse(objRate.ToString(), out rate);
                                if (!result)
                                {
                                    rate = 0;
                                }
                            }
                            double qty = 1;

                            object objQty = GridEstimate.Rows[e.RowIndex].Cells[(int)GridEstimateColumnIndexes.Quantity].Value;
                            if (objQty != null)
                            {
                                bool result = Double.TryParse(objQty.ToString(), out qty);
                                if (!result)
                                {
                                    qty = 1;
                                }
                            }

                            // With no type chosen the markup is treated as a flat amount.
                            MarkupType markupType = MarkupType.FlatAmount;

                            object objMarkupI = GridEstimate.Rows[e.RowIndex].Cells[(int)GridEstimateColumnIndexes.MarkupType].Value;
                            if (objMarkupI != null)
                            {
                                markupType = (MarkupType)objMarkupI;
                            }

                            double markup = 0;
                            object objMarkupAmt = GridEstimate.Rows[e.RowIndex].Cells[(int)GridEstimateColumnIndexes.MarkupAmt].Value;
                            if (objMarkupAmt != null)
                            {
                                string markupAmt = objMarkupAmt.ToString();
                                bool result = Double.TryParse(markupAmt, out markup);
                                if (!result)
                                {
                                    markup = 0;
                                }
                            }

                            double amt = 0.0;

                            // Example: rate 20 and quantity 3 with a markup of 10 give 60 * 1.10 =
                            // 66 as a percent, or 60 + 10 = 70 as a flat amount.
                            if (markupType == MarkupType.Percent)
                            {
                                amt = (rate * qty) * (1.0 + (markup / 100.0));
                            }
                            else
                            {
                                amt = (rate * qty) + markup;
                            }

                            GridEstimate.Rows[e.RowIndex].Cells[(int)GridEstimateColumnIndexes.Amount].Value = amt;

                            Recalculate();
                        }

                        break;

                    default:
                        break;
                }
            }
        }

        private void GridEstimate_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The handler is attached to the editing control itself, so choosing an item fills the
            // row at once instead of waiting for the cell to commit.
            if (GridEstimate.CurrentCell.ColumnIndex == (int)GridEstimateColumnIndexes.Item)
            {
                ((ComboBox)e.Control).SelectedIndexChanged -= ComboBox_SelectedIndexChanged;
                ((ComboBox)e.Control).SelectedIndexChanged += ComboBox_SelectedIndexChanged;
            }
        }

        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // item is being changed
            if (GridEstimate.CurrentCell.ColumnIndex == (int)GridEstimateColumnIndexes.Item)
            {

                // The combo position is used as an index into Company.Items, which relies on the
                // column's list being that same collection in that same order.
                int index = ((ComboBox)sender).SelectedIndex;
                if (index >= 0)
                {
                    Item combItem = _session.Company.Items[index];

                    if (combItem != null)
                    {
                        DataGridViewRow currRow = GridEstimate.CurrentRow;

                        // A newly picked item resets the row to quantity 1 at the item price, with
                        // the amount equal to the price and no markup.
                        currRow.Cells[(int)GridEstimateColumnIndexes.Quantity].Value = 1;                 // quantity
                        currRow.Cells[(int)GridEstimateColumnIndexes.Description].Value = combItem.Description; // description
                        currRow.Cells[(int)GridEstimateColumnIndexes.Rate].Value = combItem.Price;    // rate
                        currRow.Cells[(int)GridEstimateColumnIndexes.Amount].Value = combItem.Price;    // amount
                        // The item's Taxable value goes into the Tax column, which Recalculate
                        // reads.
                        currRow.Cells[(int)GridEstimateColumnIndexes.Tax].Value = combItem.Taxable;

                        Recalculate();
                    }
                }
            }
        }

        /// <summary>
        /// A number already in use asks the user to confirm. Choosing No leaves DialogResult unset,
        /// so the dialog stays open for another number.
        /// </summary>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // check for overlap
            if (IsEstimateNumberUsed() == false)
            {
                // quickbooks will throw an error in the case of a duplicate estimate number
                // this is just a preliminary check
                SetEstimateValues();
                // Setting DialogResult closes the modal dialog with this result.
                DialogResult = DialogResult.OK;
            }
            else
            {
                string msg = _resMgr.GetString("IDS_EST_NUM_IN_USE_MSG");
                string caption = _resMgr.GetString("IDS_DIALOG_TITLE");

                DialogResult result = MessageBox.Show(msg, caption, MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    SetEstimateValues();

                    DialogResult = DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// Quickbooks 2008 has a bug with querying for estimate number.  If the
        /// requested estimate number is blank (WARNING:  Document not found!) comes
        /// back.  I looked up the error status codes and nothing seems appropriate.
        /// I don't even think it would be a warning.
        /// </summary>
        /// <returns></returns>
        private bool IsEstimateNumberUsed()
        {
            bool result = false;
            // A blank number, as with Next Available, is never queried and counts as unused.
            if (!String.IsNullOrEmpty(TextEstimateNumber.Text))
            {
                // check to see if its already in use
                if (!_viewingExistingEstimate || _origRefNum != TextEstimateNumber.Text)
                {
                    GenericQueryRq q = new GenericQueryRq(QueryRqType.Estimate);
                    // Only metadata is requested, which is enough for ReturnedCount without
                    // fetching whole estimates.
                    q.MetaData = MetaDataValues.MetaDataOnly;
                    q.RefNumber = TextEstimateNumber.Text;
                    Request request = new Request(q);

                    string rsp = _session.ProcessRequest(request.GetXml());
                    ResponseHandler handler = new ResponseHandler(rsp);

                    System.Xml.XmlReader pSearchNode = handler.LocateResponse(ResponseType.EstimateQueryRs);

                    EstimateQueryRs estQuery = new EstimateQueryRs();
                    estQuery.Deserialize(pSearchNode);
                    // Any returned estimate with this RefNumber means the number is taken.
                    if (estQuery.ReturnedCount > 0)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        private void ComboTax_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the tax item only changes the rate applied to the taxable sum, so the
            // totals are rebuilt.
            Recalculate();
        }

        /// <summary>
        /// Job is being changed, set the address
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboJob_SelectedIndexChanged(object sender, EventArgs e)
        {
            Job pJob = (Job)ComboJob.SelectedItem;
            if (pJob != null)
            {
                // US companies also switch to the new job's tax item; if its id matches nothing,
                // the current tax item stays selected.
                DisplayAddress(pJob.BillAddress);
                if (Session.IsCanadian == false)
                {
                    SetTaxCombo(pJob.SalesTaxRefId);
                }
                Recalculate();
            }

        }

        private void RadioNext_CheckedChanged(object sender, EventArgs e)
        {
            // Next Available locks the number box and Create New unlocks it; for an existing
            // estimate Load disables both radios and locks the box.
            TextEstimateNumber.ReadOnly = RadioNext.Checked;
        }

        /// <summary>
        /// Follows the same duplicate check and confirmation as OK, but also flags the caller to
        /// build an invoice.
        /// </summary>
        private void ButtonCreateInvoice_Click(object sender, EventArgs e)
        {
            // check for overlap
            if (IsEstimateNumberUsed() == false)
            {
                SetEstimateValues();
                // The flag is set before DialogResult so it is already true when ShowDialog
                // returns.
                _createInvoice = true;
                DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult result = MessageBox.Show(_resMgr.GetString("IDS_EST_NUM_IN_USE_MSG"), _resMgr.GetString("IDS_DIALOG_TITLE"), MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    SetEstimateValues();
                    _createInvoice = true;

                    DialogResult = DialogResult.OK;
                }
            }
        }
        #endregion

        /// <summary>
        /// Private helper method to the update the address text box
        /// </summary>
        /// <param name="address"></param>
        private void DisplayAddress(LinkAddress address)
        {
            // The third address line is included only when it is non-empty; the second line is
            // always printed, even when blank. Example: "1 Main\r\nSuite 2\r\nSpringfield, IL
            // 62701".
            if (address.AddressLine3.Length > 0)
            {
                this.TextAddress.Text = string.Format("{0}\r\n{1}\r\n{2}\r\n{3}, {4} {5}",
                    address.AddressLine1,
                    address.AddressLine2,
                    address.AddressLine3,
                    address.City,
                    address.State,
                    address.PostalCode);
            }
            else
            {
                this.TextAddress.Text = string.Format("{0}\r\n{1}\r\n{2}, {3} {4}",
                    address.AddressLine1,
                    address.AddressLine2,
                    address.City,
                    address.State,
                    address.PostalCode);
            }
        }

        /// <summary>
        /// Dependant on non null GridEstimate
        /// </summary>
        private void SetEstimateValues()
        {
            // Copies the selected job's contact and address when a job is selected.
            Job job = (Job)ComboJob.SelectedItem;

            if (job != null)
            {
                m_pEstimate.Contact.ListId = job.ListId;
                m_pEstimate.Contact.FullName = job.FullName;
                m_pEstimate.BillAddress = job.BillAddress.Copy();
            }
            m_pEstimate.Date = DatePickerEstimate.Value;

            // RefNumber is written only when Create New is checked; otherwise the estimate keeps
            // whatever number it already had.
            if (RadioNew.Checked == true)
            {
                m_pEstimate.RefNumber = TextEstimateNumber.Text;
            }

            // The Canadian tax combo is never filled, so this is null there and the sales tax
            // fields are left unchanged.
            ItemSalesTax st = (ItemSalesTax)ComboTax.SelectedItem;
            if (st != null)
            {
                m_pEstimate.SalesTaxRefId = st.Id;
                m_pEstimate.SalesTaxRefName = st.FullName;
            }
            m_pEstimate.Memo = TextMemo.Text;

            // The Canadian GST and PST totals are read back from the two-decimal text boxes that
            // Recalculate filled.
            if (Session.IsCanadian)
            {
                double amt = 0.0;
                // TryParse sets amt to 0 when the text does not parse, so a bad value is saved as
                // zero tax.
                Double.TryParse(TextSubTotal.Text, out amt);
                m_pEstimate.Tax1Amount = amt;

                Double.TryParse(TextTaxTotal.Text, out amt);
                m_pEstimate.Tax2Amount = amt;

            }
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void GridEstimate_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Lets the user type a percent straight into the markup cell. For example, "15%" is
            // stored as "15" and the row's type becomes Percent. CancelEdit discards the typed
            // text first, so the stripped value written here is the one that stays in the cell.
            if(e.ColumnIndex == (int)GridEstimateColumnIndexes.MarkupAmt)
            {
                if (e.FormattedValue.ToString().Contains("%"))
                {
                    GridEstimate.CancelEdit();
                    GridEstimate.Rows[e.RowIndex].Cells[e.ColumnIndex].Value=e.FormattedValue.ToString().Substring(0, e.FormattedValue.ToString().IndexOf("%"));
                    // Setting the type raises CellValueChanged, which recomputes the row's amount
                    // with the percent markup.
                    GridEstimate.CurrentRow.Cells[(int)GridEstimateColumnIndexes.MarkupType].Value = QuickbooksConnector.MarkupType.Percent;
                }
            }
        }

        /// <summary>
        /// Handles when a data grid exception in thrown.
        /// This is called when unexpected data has been entered in the datagridview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridEstimate_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // The message names the failing row and column, is written to the rotating trace log,
            // and is then shown to the user.
            string error = "Grid Error - row (" + e.RowIndex + "), column(" + e.ColumnIndex + "):  " + e.Exception.Message;

            RotatingTracer.Instance.WriteException(error);
            MessageBox.Show(error);
        }
    }
}
