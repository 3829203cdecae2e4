/*
 * Builds one applied-to transaction record from an XML response. It reads the direct children of
 * the element the reader is on, copies each recognised one into a field, and then offers every
 * parsed field a fallback value. The constructor runs Deserialize at once, so the reader must
 * already be on the record's start element when an instance is made. Nothing is written back as
 * XML.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
    public class AppliedToTransaction : IXmlSerializedClass
    {
        private string _id;
        private string _transactionType;
        private DateTime _date;
        private string _refNumber;
        private double _balanceRemaining;
        private double _appliedAmount;
        private string _type;

        /// <summary>
        /// When the end tag is found, Deserialize leaves the shared reader on this record's closing
        /// tag, so a caller walking sibling records continues from there.
        /// </summary>
        internal AppliedToTransaction(XmlReader reader)
        {
            Deserialize(reader);
        }

        #region public properties

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string TransactionType
        {
            get { return _transactionType; }
            set { _transactionType = value; }
        }

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public string RefNumber
        {
            get { return _refNumber; }
            set { _refNumber = value; }
        }

        public double BalanceRemaining
        {
            get { return _balanceRemaining; }
            set { _balanceRemaining = value; }
        }

        public double AppliedAmount
        {
            get { return _appliedAmount; }
            set { _appliedAmount = value; }
        }

        #endregion

        /*Since deserializing only, we are not serializing.*/
        #region IXmlSerializedClass Interface

        public void Serialize(XmlWriter writer)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Deserialize(XmlReader reader)
        {

            if (reader != null && !reader.EOF && reader.ReadState != ReadState.Error)
            {
                // Suppose the reader is on the record at depth 3. Then only elements at depth 4
                // reach the switch, anything nested deeper is passed over, and the loop stops on
                // the record's end tag at depth 3.
                int elementDepth = reader.Depth + 1;
                // The name is kept so the loop stops only on this record's own end tag, not on the
                // end of a child with a different name.
                String startElementTag = reader.Name;
                bool stop = false;
                while (stop == false && reader.Read())
                {
                    //We've NOT hit the end of the class yet,
                    if (reader.Depth == elementDepth)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Child names not listed here fall to the default branch and are
                            // ignored, leaving their fields to SetDefaultValues.
                            switch (reader.Name)
                            {
                                case "TxnID":
                                    ResponseHandler.ReadElementAsString(ref _id, reader);
                                    break;
                                case "TxnType":
                                    ResponseHandler.ReadElementAsString(ref _transactionType, reader);
                                    break;
                                case "TxnDate":
                                    ResponseHandler.ReadElementAsDateTime(ref _date, reader);
                                    break;
                                case "RefNumber":
                                    ResponseHandler.ReadElementAsString(ref _refNumber, reader);
                                    break;
                                case "BalanceRemaining":
                                    ResponseHandler.ReadElementAsDouble(ref _balanceRemaining, reader);
                                    break;
                                case "Amount":
                                    ResponseHandler.ReadElementAsDouble(ref _appliedAmount, reader);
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
            // This also runs when the reader was null, at end of input or in an error state, so a
            // record built from no input still has each field passed through SetDefaultValues.
            SetDefaultValues();
        }

        public void SetDefaultValues()
        {
            ResponseHandler.SetDefaultValue<string>(ref _id, "N/A");
            ResponseHandler.SetDefaultValue<string>(ref _transactionType, "N/A");
            // The fallback date is DateTime.MaxValue and both amounts fall back to 0.0. Type is
            // handled neither here nor in Deserialize, so it stays null unless a caller sets it.
            ResponseHandler.SetDefaultValue<DateTime>(ref _date, DateTime.MaxValue);
            ResponseHandler.SetDefaultValue<string>(ref _refNumber, "N/A");
            ResponseHandler.SetDefaultValue<double>(ref _balanceRemaining, 0.0);
            ResponseHandler.SetDefaultValue<double>(ref _appliedAmount, 0.0);
        }
        #endregion
        public string Type
        {
            set { _type = value; }
            get { return _type; }
        }
    }
}
