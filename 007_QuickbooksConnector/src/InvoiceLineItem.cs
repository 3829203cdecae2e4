/*
 * Holds one invoice line and converts it to and from QuickBooks XML elements. Serialize writes the
 * item reference, description, quantity, rate, amount, an optional tax code and an optional markup
 * as child elements, which the caller wraps. Deserialize walks the children of a returned line
 * element and fills the fields. It then calls SetDefaultValues, which passes each field with a
 * fallback to ResponseHandler and turns a zero quantity into 1. Session.IsCanadian chooses the tax
 * code element name when writing, while reading accepts either name.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
    public class InvoiceLineItem : IXmlSerializedClass
    {
        private string _lineId;
        private string _refName;
        private string _refId;
        private string _description;
        private double _quantity;
        private double _rate;
        private double _amount;
        /// <summary>
        /// Holds a tax code full name, not a yes/no flag; it is written under TaxCodeRef or
        /// SalesTaxCodeRef depending on the session.
        /// </summary>
        private string _taxable;
        /// <summary>
        /// Treated as a percentage when _markupType is Percent and as a flat amount otherwise; a
        /// value of zero means Serialize writes no markup element.
        /// </summary>
        private double _markup;
        private MarkupType _markupType;
        private string _type;

        public InvoiceLineItem() { }

        /// <summary>
        /// Fills the line at once from a reader positioned on the line's element; Deserialize
        /// consumes the reader up to that element's end tag.
        /// </summary>
        public InvoiceLineItem(XmlReader reader)
        {
            Deserialize(reader);
        }

        public string LineId
        {
            get { return _lineId; }
            set { _lineId = value; }
        }

        public string RefName
        {
            get { return _refName; }
            set { _refName = value; }
        }

        public string RefId
        {
            get { return _refId; }
            set { _refId = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public double Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public double Rate
        {
            get { return _rate; }
            set { _rate = value; }
        }

        public double Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        public string Taxable
        {
            get { return _taxable; }
            set { _taxable = value; }
        }

        public double Markup
        {
            get { return _markup; }
            set { _markup = value; }
        }

        public MarkupType MarkupType
        {
            get { return _markupType; }
            set { _markupType = value; }
        }
        
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Writes only the line's child elements; the caller supplies the wrapping element, as
        /// InvoiceTransaction does with InvoiceLineAdd.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("ItemRef");
            // ListID is preferred over FullName when both are set; with neither, a
            // QuickbooksConnectorException is thrown after the ItemRef start tag has already been
            // written.
            if (!string.IsNullOrEmpty(_refId))
                writer.WriteElementString("ListID", _refId);
            else if (!string.IsNullOrEmpty(_refName))
                writer.WriteElementString("FullName", _refName);
            else throw new QuickbooksConnectorException("Invalid InvoiceLineItem.  No ListID or FullName.");
            writer.WriteEndElement();
            writer.WriteElementString("Desc", _description);
            // Quantity uses the invariant culture, so a decimal point is written in any locale;
            // Rate and Amount use F2, rounding to two decimals, e.g. 19.999 becomes 20.00.
            writer.WriteElementString("Quantity", _quantity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString("Rate", _rate.ToString("F2"));
            writer.WriteElementString("Amount", _amount.ToString("F2"));

            // Canadian sessions send the tax code as TaxCodeRef and others as SalesTaxCodeRef; an
            // empty _taxable writes neither.
            if (Session.IsCanadian)
            {
                if (!string.IsNullOrEmpty(_taxable))
                {
                    writer.WriteStartElement("TaxCodeRef");
                    writer.WriteElementString("FullName", _taxable);
                    writer.WriteEndElement();
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(_taxable))
                {
                    writer.WriteStartElement("SalesTaxCodeRef");
                    writer.WriteElementString("FullName", _taxable);
                    writer.WriteEndElement();
                }
            }
            
            // Zero markup writes nothing. FlatAmount writes MarkupRate with two decimals, and any
            // other type writes MarkupRatePercent in F format, e.g. 12.5 becomes 12.50.
            if(_markup != 0)
                if(_markupType == MarkupType.FlatAmount)
                    writer.WriteElementString("MarkupRate", _markup.ToString("F2"));
                else writer.WriteElementString("MarkupRatePercent", _markup.ToString("F"));
        }

        /// <summary>
        /// Reads the children of the element the reader is on. startDepth is one below that
        /// element, so only direct children are matched, and child elements with unhandled names
        /// are skipped. The loop stops at the end tag that has the starting name and a shallower
        /// depth, or when the reader runs out.
        /// </summary>
        public void Deserialize(XmlReader reader)
        {
            if (reader == null || reader.EOF || reader.ReadState==ReadState.Error) return;
            int startDepth = reader.Depth + 1;
            string startName = reader.Name;
            bool endLoop = false;
            while (!endLoop && reader.Read())
            {
                if (reader.Depth == startDepth && reader.NodeType == XmlNodeType.Element)
                    switch (reader.Name)
                    {
                        case "TxnLineID":
                            ResponseHandler.ReadElementAsString(ref _lineId, reader);
                            break;
                        // Both the ListID and the FullName are kept; Serialize later prefers the
                        // ListID.
                        case "ItemRef":
                            ObjectRef refer = new ObjectRef(reader);
                            _refId = refer.ListId;
                            _refName = refer.FullName;
                            break;
                        case "Desc":
                            ResponseHandler.ReadElementAsString(ref _description, reader);
                            break;
                        case "Quantity":
                            ResponseHandler.ReadElementAsDouble(ref _quantity, reader);
                            break;
                        case "Rate":
                            ResponseHandler.ReadElementAsDouble(ref _rate, reader);
                            break;
                        case "Amount":
                            ResponseHandler.ReadElementAsDouble(ref _amount, reader);
                            break;
                        // Both tax code element names fill _taxable, so a line read from either
                        // kind of session keeps its code name.
                        case "TaxCodeRef":
                            ObjectRef tref = new ObjectRef(reader);
                           _taxable = tref.FullName;
                            break;
                        case "SalesTaxCodeRef":
                            ObjectRef taxer = new ObjectRef(reader);
                            _taxable = taxer.FullName;
                            break;
                        // The element name decides the markup type: MarkupRatePercent gives
                        // Percent and MarkupRate gives FlatAmount.
                        case "MarkupRatePercent":
                            ResponseHandler.ReadElementAsDouble(ref _markup, reader);
                            _markupType = MarkupType.Percent;
                            break;
                        case "MarkupRate":
                            ResponseHandler.ReadElementAsDouble(ref _markup, reader);
                            _markupType = MarkupType.FlatAmount;
                            break;

                    }
                else if (reader.Depth < startDepth && reader.NodeType == XmlNodeType.EndElement)
                    if (reader.Name == startName)
                        endLoop = true;
            }

            SetDefaultValues();
        }
        /// <summary>
        /// Public, so a line built in code can be normalized the same way as one that was read.
        /// Each field is passed with a fallback value to ResponseHandler.SetDefaultValue. Two
        /// explicit checks then turn a quantity of 0 into 1 and give a zero markup the FlatAmount
        /// type.
        /// </summary>
        public void SetDefaultValues()
        {
            ResponseHandler.SetDefaultValue(ref _lineId, "N/A");
            ResponseHandler.SetDefaultValue(ref _refName, string.Empty);
            ResponseHandler.SetDefaultValue(ref _refId, string.Empty);
            ResponseHandler.SetDefaultValue(ref _description, string.Empty);
            ResponseHandler.SetDefaultValue(ref _quantity, 0.0);
            // If quantity is 0 (zero) the item will not be billed
            // so 0 (zero) should be changed to 1.
            if (_quantity == 0) _quantity = 1;
            ResponseHandler.SetDefaultValue(ref _rate, 0.0);
            ResponseHandler.SetDefaultValue(ref _amount, 0.0);
            ResponseHandler.SetDefaultValue(ref _taxable, string.Empty);
            ResponseHandler.SetDefaultValue(ref _markup, 0.0);
            // A zero markup takes FlatAmount whichever element was read, e.g. a MarkupRatePercent
            // of 0 ends as FlatAmount 0.
            if (_markup == 0) _markupType = MarkupType.FlatAmount;
        }
    }
}
