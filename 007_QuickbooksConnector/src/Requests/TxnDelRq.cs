/*
 * Builds a transaction-delete request: Serialize writes an element named after this class, holding
 * the delete type and the transaction id, and writes nothing when the writer is null.
 */
using System.Xml;

namespace QuickbooksConnector.Requests {
    internal class TxnDelRq : IRequest {
        private TxnDeleteTypes _type;
        private string _id;

        public TxnDeleteTypes TxnType {
            get { return _type; }
            set { _type = value; }
        }

        public string TxnId {
            get { return _id; }
            set { _id = value; }
        }

        public void Serialize(XmlWriter writer) {
            if (writer != null) {
                // GetType().Name yields "TxnDelRq", so renaming the class changes the element
                // name.
                writer.WriteStartElement(GetType().Name);
                writer.WriteElementString("TxnDelType", _type.ToString());
                writer.WriteElementString("TxnID", _id);
                writer.WriteEndElement();
            }
        }
    }
}
