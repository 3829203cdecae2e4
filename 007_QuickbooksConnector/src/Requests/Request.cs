namespace QuickbooksConnector.Requests {
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Represents a simple or compound request to be sent to Quickbooks.
    /// </summary>
    public class Request {
        private List<IRequest> _queryRequests;

        /// <summary>
        /// Initializes a new instance of the <see cref="Request"/> class.
        /// </summary>
        public Request() {
            _queryRequests = new List<IRequest>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Request"/> class.
        /// </summary>
        /// <param name="query">The query.</param>
        public Request (IRequest query)
            : this(){
            this.AddQuery(query);
        }

        /// <summary>
        /// Adds the query.
        /// </summary>
        /// <param name="query">The query.</param>
        public void AddQuery(IRequest query) {
            if (query != null) {
                _queryRequests.Add(query);
            }
        }

        /// <summary>
        /// Returns the full request XML plus the required QBXML schema parts
        /// </summary>
        /// <returns></returns>
        public string GetXml() {
            MemoryStream memStream = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(memStream);
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;

            writer = XmlWriter.Create(memStream, settings);

            writer.WriteStartDocument();
            writer.WriteProcessingInstruction("qbxml", "version=\"5.0\"");
            writer.WriteStartElement("QBXML");
            writer.WriteStartElement("QBXMLMsgsRq");
            writer.WriteAttributeString("onError", "stopOnError");
            foreach (IRequest queryRequest in _queryRequests) {
                queryRequest.Serialize(writer);
            }
            try {
                writer.WriteEndElement();
                writer.WriteEndElement();
            } catch {
                // don't really care; just trying to end if it's not ended yet
            }
            writer.Flush();
            writer.Close();

            memStream.Seek(0, SeekOrigin.Begin);
            StreamReader reader = new StreamReader(memStream);
            return reader.ReadToEnd();
        }

        /// <summary>
        /// Serializes a collection of objects as child elements of the current XML element.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="writer">The writer.</param>
        /// <param name="itemList">The item list.</param>
        /// <param name="elementName">Element name.</param>
        public static void SerializeList<T>(XmlWriter writer, Collection<T> itemList, string elementName) {
            foreach ( T item in itemList) {
                writer.WriteElementString(elementName, item.ToString());
            }
        }
    }
}
