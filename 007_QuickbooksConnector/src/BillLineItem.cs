/*
 * Turns one bill line element of an XML response into a line-item object. The constructor calls
 * Deserialize, which walks the direct children of the element under the reader, stores recognised
 * values, and then calls SetDefaultValues to offer every parsed field a fallback. Plain values go
 * through ResponseHandler helpers, while the item, customer and class references are each parsed
 * by constructing an ObjectRef on the same reader. The item reference supplies both an id and a
 * name; the customer and class references keep only a full name. Serialize throws, so objects are
 * only built from XML.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
    public class BillLineItem : IXmlSerializedClass
    {
        #region fields
        private string _lineId;
        private string _refName;
        private string _refId;
        private string _description;
        private double _quantity;
        private double _cost;
        private double _amount;
        private string _customerRefName;
        private string _classRefName;
        private string _billable;
        private string _type;
        #endregion fields

        #region constructor
        /// <summary>
        /// This constructor is public, unlike the applied-to record's. Deserialize runs on the
        /// caller's reader before it returns, reading up to this line's own end tag when that tag
        /// is found.
        /// </summary>
        public BillLineItem(XmlReader reader)
        {
            Deserialize(reader);
        }
        #endregion constructor

        #region public properties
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
        public double Cost
        {
            get { return _cost; }
            set { _cost = value; }
        }
        public double Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }
        public string CustomerRefName
        {
            get { return _customerRefName; }
            set { _customerRefName = value; }
        }
        public string ClassRefName
        {
            get { return _classRefName; }
            set { _classRefName = value; }
        }
        public string Billable
        {
            get { return _billable; }
            set { _billable = value; }
        }
        #endregion

        #region IXmlSerializedClass Interface

        public void Serialize(XmlWriter writer)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Deserialize(XmlReader reader)
        {

            if (reader != null && !reader.EOF && reader.ReadState != ReadState.Error)
            {
                // Suppose the line element is at depth 4, so elementDepth is 5. Then TxnLineID at
                // depth 5 is matched, elements nested inside a child at depth 6 never reach the
                // switch, and the loop ends on the line's end tag at depth 4.
                int elementDepth = reader.Depth + 1;
                String startElementTag = reader.Name;
                bool stop = false;
                // The loop ends either on the record's end tag through the stop flag or when
                // reader.Read returns false at the end of input.
                while (stop == false && reader.Read())
                {
                    //We've NOT hit the end of the class yet,
                    if ((reader.Depth == elementDepth))
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "TxnLineID":
                                    ResponseHandler.ReadElementAsString(ref _lineId, reader);
                                    break;
                                case "ItemRef":
                                    // An ObjectRef is built on the same reader for the reference
                                    // element; its ListId becomes the item id and its FullName the
                                    // item name.
                                    ObjectRef objRef = new ObjectRef(reader);
                                    _refId = objRef.ListId; _refName = objRef.FullName;
                                    break;
                                case "Desc":
                                    ResponseHandler.ReadElementAsString(ref _description, reader);
                                    break;
                                case "Quantity":
                                    ResponseHandler.ReadElementAsDouble(ref _quantity, reader);
                                    break;
                                case "Cost":
                                    ResponseHandler.ReadElementAsDouble(ref _cost, reader);
                                    break;
                                case "Amount":
                                    ResponseHandler.ReadElementAsDouble(ref _amount, reader);
                                    break;
                                case "CustomerRef":
                                    // Each case uses its own variable name because all sections of
                                    // a C# switch share one declaration scope. For the customer
                                    // and class references only FullName is kept and the id is
                                    // dropped.
                                    ObjectRef custRef = new ObjectRef(reader);
                                    _customerRefName = custRef.FullName;
                                    break;
                                case "ClassRef":
                                    ObjectRef classRef = new ObjectRef(reader);
                                    _classRefName = classRef.FullName;
                                    break;
                                case "BillableStatus":
                                    ResponseHandler.ReadElementAsString(ref _billable, reader);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    else if (reader.Depth < elementDepth && reader.NodeType == XmlNodeType.EndElement && reader.Name == startElementTag)
                    {
                        stop = true;
                    }
                }
            }

            // This is reached also when the reader was null, at end of input or in an error state,
            // so every parsed field is still offered its fallback.
            SetDefaultValues();
        }

        public void SetDefaultValues()
        {
            // The line id falls back to "N/A", the text and reference fields to an empty string,
            // and the quantity, cost and amount to 0.0.
            ResponseHandler.SetDefaultValue<string>(ref _lineId, "N/A");
            ResponseHandler.SetDefaultValue<string>(ref _refName, string.Empty);
            ResponseHandler.SetDefaultValue<string>(ref _refId, string.Empty);
            ResponseHandler.SetDefaultValue<string>(ref _description, string.Empty);
            ResponseHandler.SetDefaultValue<double>(ref _quantity, 0.0);
            ResponseHandler.SetDefaultValue<double>(ref _cost, 0.0);
            ResponseHandler.SetDefaultValue<double>(ref _amount, 0.0);
            ResponseHandler.SetDefaultValue<string>(ref _customerRefName, string.Empty);
            ResponseHandler.SetDefaultValue<string>(ref _classRefName, string.Empty);
            ResponseHandler.SetDefaultValue<string>(ref _billable, string.Empty);
        }
        #endregion
        /// <summary>
        /// Neither Deserialize nor SetDefaultValues fills this field; it holds whatever a caller
        /// assigns and is null until then.
        /// </summary>
        public string Type
        {
            set { _type = value; }
            get { return _type; }
        }
    }
}
