/*
 * Models an invoice on top of Transaction, adding addresses, terms, tax totals, payment state and
 * a bindable list of InvoiceLineItem rows. Serialize writes the invoice's child elements in a
 * fixed order and wraps each line in an InvoiceLineAdd element, delegating its contents to
 * InvoiceLineItem.Serialize. Deserialize reads a returned invoice, builds one InvoiceLineItem for
 * each InvoiceLineRet child and passes unhandled children to the inherited DeserializeElement.
 * Session.IsCanadian decides which tax elements are written and read. TotalAmount is computed from
 * the subtotal and the two tax amounts on each get.
 */
using System;
using System.Xml;
using System.ComponentModel;

namespace QuickbooksConnector
{
    public class InvoiceTransaction : Transaction, IXmlSerializedClass
    {
        private LinkAddress _billAddress;
        private LinkAddress _shipAddress;
        private string _terms;
        private string _job;
        private DateTime _shipDate;
        private double _subTotal;
        private string _salesTaxRefId;
        private string _salesTaxRefName;
        private double _taxPercent;
        /// <summary>
        /// First tax total: filled from Tax1Total in Canadian sessions and from SalesTaxTotal
        /// otherwise.
        /// </summary>
        private double _taxAmount;
        /// <summary>
        /// Second tax total, read from Tax2Total in any session.
        /// </summary>
        private double _tax2Amount;
        /// <summary>
        /// Written by the TotalAmount setter and SetDefaultValues, but the TotalAmount getter does
        /// not read it.
        /// </summary>
        private double _totalAmount;
        private double _appliedAmount;
        private double _balanceRemaining;
        private string _accountName;
        private bool _isPaid;
        private bool _isPending;
        private string _poNumber;
        /// <summary>
        /// Deserialize fills this list in document order, and Serialize writes it in list order.
        /// </summary>
        private BindingList<InvoiceLineItem> _lineItems;

        public InvoiceTransaction()
        {
            // AllowNew lets bound controls add rows; BindingList can create them because
            // InvoiceLineItem has a public parameterless constructor.
            _lineItems = new BindingList<InvoiceLineItem>();
            _lineItems.AllowNew = true;
        }

        public LinkAddress BillAddress 
        {
            get { return _billAddress; }
            set { _billAddress = value; }
        }

        public LinkAddress ShipAddress
        {
            get { return _shipAddress; }
            set { _shipAddress = value; }
        }

        public string Terms
        {
            get { return _terms; }
            set { _terms = value; }
        }

        public string Job
        {
            get { return _job; }
            set { _job = value; }
        }

        public DateTime ShipDate
        {
            get { return _shipDate; }
            set { _shipDate = value; }
        }

        public string AccountName
        {
            get { return _accountName; }
            set { _accountName = value; }
        }

        public bool IsPaid
        {
            get { return _isPaid; }
            set { _isPaid = value; }
        }

        public double Subtotal 
        {
            get { return _subTotal; }
            set { _subTotal = value; }
        }

        public string SalesTaxRefId 
        {
            get { return _salesTaxRefId; }
            set { _salesTaxRefId = value; }
        }
        public string SalesTaxRefName 
        {
            get { return _salesTaxRefName; }
            set { _salesTaxRefName = value; }
        }
        public double TaxPercent 
        {
            get { return _taxPercent; }
            set { _taxPercent = value; }
        }

        public double Tax1Amount
        {
            get { return _taxAmount; }
            set { _taxAmount = value; }
        }

        public double Tax2Amount
        {
            get { return _tax2Amount; }
            set { _tax2Amount = value; }
        }

        public double TotalAmount
        {
            // Sums the three stored parts on each call, e.g. a subtotal of 100 with Tax1 5 and
            // Tax2 7 gives 112.
            get 
            { 
                //Calculate using local values to ensure CA "Total" works.
                return _subTotal + _taxAmount + _tax2Amount; 
            }
            set { _totalAmount = value; }
        }

        public double AppliedAmount
        {
            get { return _appliedAmount; }
            set { _appliedAmount = value; }
        }

        public double BalanceRemaining
        {
            get { return _balanceRemaining; }
            set { _balanceRemaining = value; }
        }

        public bool IsPending
        {
            get { return _isPending; }
            set { _isPending = value; }
        }

        /// <summary>
        /// Gets or sets the PO number.
        /// </summary>
        /// <value>The PO number.</value>
        public string PONumber
        {
            get { return _poNumber; }
            set { _poNumber = value; }
        }

        public BindingList<InvoiceLineItem> LineItems 
        {
            get { return _lineItems; }
            // Replaces the whole list; a list assigned here keeps its own AllowNew setting.
            set { _lineItems = value; }
        }

        /// <summary>
        /// Writes the invoice's child elements, and the caller supplies the surrounding element. An
        /// invoice with no lines throws before anything is written.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            if (LineItems.Count < 1) throw new QuickbooksConnectorException("Invoice must have at least one line item to save");
            writer.WriteStartElement("CustomerRef");
            // ListID wins over FullName; with neither set, CustomerRef is written with no child
            // element.
            if (!string.IsNullOrEmpty(Contact.ListId))
                writer.WriteElementString("ListID", Contact.ListId);
            else if (!string.IsNullOrEmpty(Contact.FullName))
                writer.WriteElementString("FullName", Contact.FullName);
            writer.WriteEndElement();
            // An unset Date (DateTime.MinValue) leaves out TxnDate; otherwise only the date part
            // is sent, formatted by Utility.GetQuickbooksDateString.
            if (Date > DateTime.MinValue)
                writer.WriteElementString("TxnDate", Utility.GetQuickbooksDateString(Date.Date));
            if (!string.IsNullOrEmpty(this.RefNumber))
                writer.WriteElementString("RefNumber", RefNumber);
            // The bill address is skipped when it is null or empty, while the ship address below
            // is written whenever it is not null, empty or not.
            if (BillAddress != null && !BillAddress.IsEmpty)
            {
                writer.WriteStartElement("BillAddress");
                BillAddress.Serialize(writer);
                writer.WriteEndElement();
            }
            if (ShipAddress != null)
            {
                writer.WriteStartElement("ShipAddress");
                ShipAddress.Serialize(writer);
                writer.WriteEndElement();
            }
            // IsPending is always written, as the literal true or false.
            writer.WriteElementString("IsPending", this.IsPending ? "true" : "false");
            if (!string.IsNullOrEmpty(this.PONumber))
                writer.WriteElementString("PONumber", this.PONumber);
            if (!string.IsNullOrEmpty(Terms))
            {
                writer.WriteStartElement("TermsRef");
                writer.WriteElementString("FullName", Terms);
                writer.WriteEndElement();
            }
            // DueDate is written every time, without the MinValue check that guards TxnDate.
            writer.WriteElementString("DueDate", Utility.GetQuickbooksDateString(DueDate));
            // Only the ListID of the sales tax item is sent; SalesTaxRefName is not written.
            if (!string.IsNullOrEmpty(_salesTaxRefId))
            {
                writer.WriteStartElement("ItemSalesTaxRef");
                writer.WriteElementString("ListID", this.SalesTaxRefId);
                writer.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(Memo)) writer.WriteElementString("Memo", Memo);
            // If a line has no ListID or FullName, InvoiceLineItem.Serialize throws partway
            // through, after earlier elements are already written.
            foreach (InvoiceLineItem item in LineItems)
            {
                writer.WriteStartElement("InvoiceLineAdd");
                item.Serialize(writer);
                writer.WriteEndElement();
            }
            // Canadian sessions also send both tax totals in the invariant culture, e.g. 5.5 is
            // written as 5.5 in any locale.
            if (Session.IsCanadian)
            {
                writer.WriteElementString("Tax1Total", Tax1Amount.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteElementString("Tax2Total", Tax2Amount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Uses the same child-walking loop as InvoiceLineItem.Deserialize: only direct children
        /// are matched, and the loop stops at the end tag with the starting name. Line items are
        /// appended to the existing list, so reading twice into one object gives duplicate lines.
        /// </summary>
        public void Deserialize(XmlReader reader)
        {
            if (reader == null || reader.EOF || reader.ReadState == ReadState.Error) return;
            int startDepth = reader.Depth + 1;
            string startName = reader.Name;
            bool endLoop = false;
            while (!endLoop && reader.Read())
            {
                if (reader.Depth == startDepth)
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "BillAddress":
                                _billAddress = new LinkAddress(reader);
                                break;
                            case "ShipAddress":
                                _shipAddress = new LinkAddress(reader);
                                break;
                            case "ShipDate":
                                ResponseHandler.ReadElementAsDateTime(ref _shipDate, reader);
                                break;
                            // A terms reference without a full name becomes N/A.
                            case "TermsRef":
                                ObjectRef terms = new ObjectRef(reader);
                                _terms = string.IsNullOrEmpty(terms.FullName) ? "N/A" : terms.FullName;
                                break;
                            // Job is derived from the customer's full name by
                            // ResponseHandler.GetJobName, and the whole reference becomes Contact.
                            case "CustomerRef":
                                ObjectRef customer = new ObjectRef(reader);
                                _job = ResponseHandler.GetJobName(customer.FullName);
                                Contact = customer;
                                break;
                            case "Subtotal":
                                ResponseHandler.ReadElementAsDouble(ref _subTotal, reader);
                                break;
                            case "IsPaid":
                                ResponseHandler.ReadElementAsBoolean(ref _isPaid, reader);
                                break;
                            case "ItemSalesTaxRef":
                                ObjectRef tax = new ObjectRef(reader);
                                _salesTaxRefId = tax.ListId;
                                _salesTaxRefName = tax.FullName;
                                break;
                            case "SalesTaxPercentage":
                                ResponseHandler.ReadElementAsDouble(ref _taxPercent, reader);
                                break;
                            // Tax1Total and SalesTaxTotal both fill _taxAmount; the session checks
                            // stop the element that does not match the session from overwriting
                            // it.
                            case "Tax2Total": //Canada Only
                                ResponseHandler.ReadElementAsDouble(ref _tax2Amount, reader);
                                break;
                            case "Tax1Total": //Canada
                                if (Session.IsCanadian)
                                    ResponseHandler.ReadElementAsDouble(ref _taxAmount, reader);
                                break;
                            case "SalesTaxTotal": //U.S.
                                if (!Session.IsCanadian)
                                    ResponseHandler.ReadElementAsDouble(ref _taxAmount, reader);
                                break;
                            case "AppliedAmount":
                                ResponseHandler.ReadElementAsDouble(ref _appliedAmount, reader);
                                break;
                            case "BalanceRemaining":
                                ResponseHandler.ReadElementAsDouble(ref _balanceRemaining, reader);
                                break;
                            case "ARAccountRef":
                                ObjectRef arAccount = new ObjectRef(reader);
                                _accountName = arAccount.FullName;
                                break;
                            // Each InvoiceLineRet builds one InvoiceLineItem, whose constructor
                            // reads up to that element's end tag before this loop continues.
                            case "InvoiceLineRet"://Has more then one
                                InvoiceLineItem li = new InvoiceLineItem(reader);
                                _lineItems.Add(li);
                                break;
                            case "IsPending":
                                ResponseHandler.ReadElementAsBoolean(ref _isPending, reader);
                                break;
                            case "PONumber":
                                ResponseHandler.ReadElementAsString(ref _poNumber, reader);
                                break;

                            // Elements not handled here go to the inherited DeserializeElement.
                            default:
                                DeserializeElement(reader);
                                break;
                        }
                    }
                }
                else if (reader.Depth < startDepth && reader.NodeType == XmlNodeType.EndElement)
                    if (reader.Name == startName)
                        endLoop = true;
            }

            SetDefaultValues();
        }

        /// <summary>
        /// Declared with 'new', so a call through a Transaction reference runs only the base
        /// version. This version runs the base first and then sets an empty contact full name to
        /// N/A. It then passes each listed field with a fallback to
        /// ResponseHandler.SetDefaultValue. PO number, pending flag, ship date, sales tax ID and
        /// line items are not passed.
        /// </summary>
        public new void SetDefaultValues()
        {
            base.SetDefaultValues();
            if (string.IsNullOrEmpty(Contact.FullName)) Contact.FullName = "N/A";
            ResponseHandler.SetDefaultValue(ref _billAddress, new LinkAddress());
            ResponseHandler.SetDefaultValue(ref _shipAddress, new LinkAddress());
            ResponseHandler.SetDefaultValue(ref _terms, "N/A");
            ResponseHandler.SetDefaultValue(ref _job, string.Empty);
            ResponseHandler.SetDefaultValue(ref _subTotal, 0.0);
            ResponseHandler.SetDefaultValue(ref _salesTaxRefName, string.Empty);
            ResponseHandler.SetDefaultValue(ref _taxPercent, 0.0);
            ResponseHandler.SetDefaultValue(ref _taxAmount, 0.0);
            ResponseHandler.SetDefaultValue(ref _tax2Amount, 0.0);
            ResponseHandler.SetDefaultValue(ref _totalAmount, 0.0);
            ResponseHandler.SetDefaultValue(ref _appliedAmount, 0.0);
            ResponseHandler.SetDefaultValue(ref _balanceRemaining, 0.0);
            ResponseHandler.SetDefaultValue(ref _accountName, string.Empty);
            ResponseHandler.SetDefaultValue(ref _isPaid, false);
        }
    }
}
