/*
 * Parses one QBXML response element into typed items. Deserialize scans for the element named by
 * ResponseName and copies its status and iterator attributes. DeserializeClass then builds a new T
 * for each matching child element and adds it to Items. Subclasses only supply the two names.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

namespace QuickbooksConnector {
	/// <summary>
	/// Provides base class for response from quickbooks to specific queries.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public abstract class Response<T> : IResponse where T : IXmlSerializedClass, new() {
		private int _statusCode;
		private string _statusSeverity;
		private string _statusMessage;
		private int _returnedCount;
		private int _iteratorRemainingCount;
		private string _iteratorId;

		/// <summary>
		/// This may list several names separated by commas. Matching uses string Contains, so any
		/// reader name that is a substring of this text counts as a match.
		/// </summary>
		protected abstract string ElementName { get; }

		protected abstract string ResponseName { get; }

		private Collection<T> _items = new Collection<T>();

		/// <summary>
		/// Gets a collection of the request items.  Always check the StatusCode for success before using this collection
		/// </summary>
		/// <value>A collection of all resulting products</value>
		public Collection<T> Items{
			get{ return _items;}
		}

		public int StatusCode {
			get { return _statusCode; }
		}

		public string StatusSeverity {
			get { return _statusSeverity; }
		}

		public string StatusMessage {
			get { return _statusMessage; }
		}

		public int ReturnedCount {
			get { return _returnedCount; }
		}

		public int IteratorRemainingCount {
			get { return _iteratorRemainingCount; }
		}

		public string IteratorId {
			get { return _iteratorId; }
		}

		public void Deserialize(XmlReader reader) {
			if (reader == null) {
				throw new QuickbooksConnectorException("Unable to Deserialize response.  No valid Reader");
			}
			
			while (reader != null && !reader.EOF && reader.ReadState != ReadState.Error && reader.Read()) {
				if (reader.NodeType == XmlNodeType.Element && reader.Name == ResponseName) {
					// Missing attributes fall back to defaults: statusCode 0, retCount -1 and
					// iteratorRemainingCount 0. int.Parse still throws on an attribute that is
					// present but not numeric.
					_statusCode = int.Parse(ResponseHandler.GetXmlValue(reader.GetAttribute("statusCode"), "0"));
					_statusSeverity = ResponseHandler.GetXmlValue(reader.GetAttribute("statusSeverity"));
					_statusMessage = ResponseHandler.GetXmlValue(reader.GetAttribute("statusMessage"));
					_returnedCount = int.Parse(ResponseHandler.GetXmlValue(reader.GetAttribute("retCount"), "-1"));
					_iteratorRemainingCount = int.Parse(ResponseHandler.GetXmlValue(reader.GetAttribute("iteratorRemainingCount"), "0"));
					_iteratorId = ResponseHandler.GetXmlValue(reader.GetAttribute("iteratorID"));
					// DeserializeClass keeps reading the same reader until EOF or a read error.
					// Items are therefore gathered from everything after the response start tag,
					// and the outer loop ends with it.
					DeserializeClass(reader);
				}
			}
			// The reader is closed only when reading did not end in an error state.
			if (reader.ReadState != ReadState.Error) {
				reader.Close();
			}
		}

		public void DeserializeClass(XmlReader reader) {
			while (reader != null && !reader.EOF && reader.ReadState != ReadState.Error && reader.Read()) {

                // A new T is created per match; Type records which element name matched, e.g.
                // "ItemInventoryRet" for an ItemQueryRs.
                if (ElementName.Contains(reader.Name) && reader.NodeType == XmlNodeType.Element) {
					T item = new T();
					item.Type = reader.Name;
					item.Deserialize(reader);
					_items.Add(item);
				}

			}
		}
	}
}
