namespace QuickbooksConnector.Requests {
    using System.Xml;

    /// <summary>
    /// Specifies the criteria for a <see cref="CustomerQueryRq"/>.
    /// </summary>
    public class NameRangeFilter {
        private string _fromName;
        private string _toName;

        /// <summary>
        /// Gets or sets the lower bound for the a name (per QuickBooks' sort order).  When null, an open range is specified.
        /// </summary>
        /// <value>The name of the from.</value>
        public string FromName {
            get { return _fromName; }
            set { _fromName = value; }
        }

        /// <summary>
        /// Gets or sets the upper bound for the range (per QuickBooks' sort order).  When null, an open range is specified.
        /// </summary>
        /// <value>The name of to.</value>
        public string ToName {
            get { return _toName; }
            set { _toName = value; }
        }

        internal void Serialize(XmlWriter writer) {
            writer.WriteStartElement("NameRangeFilter");

            writer.WriteElementString("FromName", _fromName);

            writer.WriteElementString("ToName", _toName);

            writer.WriteEndElement();
        }
    }
}
