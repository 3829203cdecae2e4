/*
 * Positions an XmlReader over a raw QBXML response and holds static helpers for reading element
 * values. The constructor advances to QBXMLMsgsRs and records the depth of its children.
 * LocateResponse moves forward to a named child and returns a subtree reader, so responses must be
 * located in document order. The ReadElementAs helpers overwrite a property only for non-empty
 * text and log read errors instead of throwing.
 */
namespace QuickbooksConnector {
    using System;
    using System.IO;
    using System.Xml;
    using Act.Framework.BusinessLink.Synchronization.Logging;

	/// <summary>
	/// Parses the raw xml returned from Quickbooks and populates data objects.
	/// </summary>
	public class ResponseHandler {
		private XmlReader _reader;
		private int _responseDepth;
		/// <summary>
		/// Dump folder under the application base directory, shared by SaveResponseToFile and
		/// DeleteResponseFiles.
		/// </summary>
		static string dumpDirectory = AppDomain.CurrentDomain.BaseDirectory + "\\Responses";

		/// <summary>
		/// Initializes a new instance of the <see cref="ResponseHandler"/> class.
		/// </summary>
		/// <param name="responseXml">The response XML.</param>
		public ResponseHandler(string responseXml) {
			if (!String.IsNullOrEmpty(responseXml)) {
				_reader = XmlReader.Create(new StringReader(responseXml));
				// If QBXMLMsgsRs never appears, the reader is left at the end of the document and
				// _responseDepth stays 0.
				while (!_reader.EOF && _reader.ReadState != ReadState.Error && _reader.Read()) {
					if (_reader.NodeType == XmlNodeType.Element && _reader.Name == "QBXMLMsgsRs") {
						// Response elements such as EstimateQueryRs sit one level below
						// QBXMLMsgsRs, and LocateResponse matches only at this depth.
						_responseDepth = _reader.Depth + 1;
						return;
					}
				}
			}else{
				throw new QuickbooksConnectorException("Empty response received");
			}
		}

		private void SaveResponseToFile(ref string responseXml) {
			if (!Directory.Exists(dumpDirectory)) {
				Directory.CreateDirectory(dumpDirectory);
			}
			// The file is named from the current time as a Windows file time. FileMode.CreateNew
			// throws if that name already exists.
			string filePath = dumpDirectory + "\\" + DateTime.Now.ToFileTime() + ".xml";

			using (FileStream fs = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write)) {
				StreamWriter sw = new StreamWriter(fs);
				sw.Write(responseXml);
				sw.Flush();
			}

		}

		/// <summary>
		/// Deletes the response files.
		/// </summary>
		public static void DeleteResponseFiles() {
			if (Directory.Exists(dumpDirectory)) {
				DirectoryInfo di = new DirectoryInfo(dumpDirectory);
				FileInfo[] fiArr = di.GetFiles();
				foreach (FileInfo fi in fiArr) {
					// Deletes every file directly in the folder, leaving subfolders and the folder
					// itself.
					fi.Delete();
				}
			}
		}


		/// <summary>
		/// Primes the XmlReader iterator to the element of a specific response type (i.e. the EstimateRs element.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		public XmlReader LocateResponse(ResponseType type) {
			while (!_reader.EOF && _reader.ReadState != ReadState.Error && _reader.Read()) {	
				if (_reader.NodeType == XmlNodeType.Element && _reader.Depth == _responseDepth && _reader.Name == type.ToString()) {
					// Closing the subtree reader, as Response.Deserialize does, leaves _reader on
					// this element's end tag, so the next call continues past it.
					return _reader.ReadSubtree();
				}
			}
			// Null when no matching element remains after the current position.
			return null;
		}

		internal static void ReadToEndOfElement(XmlReader reader){
			if(reader != null){
				string elementName = reader.Name;
				if(!String.IsNullOrEmpty(elementName)){
					// An empty element has no end tag, so this returns at once. Otherwise it reads
					// until the end tag with the same name and depth, and throws if the document
					// ends first.
					if(reader.IsEmptyElement){
						return;
					}
					int depth = reader.Depth;
					while(!reader.EOF  && reader.ReadState != ReadState.Error && reader.Read()){
						if(reader.Depth == depth && reader.Name == elementName && reader.NodeType == XmlNodeType.EndElement){
							return;
						}
					}
					throw new QuickbooksConnectorException("Unable to find end tag for:  " + elementName);
				}
			}
		}

		/// <summary>
		/// Returns the node value if not null.  Otherwise returns the default value specified.
		/// </summary>
		/// <param name="xmlValue"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		internal static string GetXmlValue(string xmlValue, string defaultValue){
			return xmlValue != null ? xmlValue : defaultValue;
		}

		/// <summary>
		/// Returns the node value if not null.  Otherwise returns an empty string.
		/// </summary>
		/// <param name="xmlValue"></param>
		/// <returns></returns>
		internal static string GetXmlValue(string xmlValue){
			return xmlValue != null ? xmlValue : string.Empty;
		}

		/// <summary>
		/// Sets a default value.  This should never be called with null values.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="property">The storage for the value to be defaulted</param>
		/// <param name="defaultValue">The default value</param>
		internal static void SetDefaultValue<T>(ref T property, T defaultValue) {
			// For a value type T this comparison is always false, so only reference-typed
			// properties are ever defaulted.
			if (property == null) {
				property = defaultValue;
			}
		}

		internal static string GetJobName(string customerFullName){
			// Null or empty input gives null. Otherwise the result is the text after the first
			// colon when the colon is not the first character, and an empty string if not. For
			// example, "Smith:Kitchen" gives "Kitchen" and "Smith" gives "".
			string name = null;
			if (customerFullName != null && customerFullName.Length > 0) {
				name = string.Empty;
				int idx = customerFullName.IndexOf(":");
				if (idx > 0 && idx + 1 <= customerFullName.Length) {
					name = customerFullName.Substring(idx + 1);
				}
			}
			return name;
		}

		internal static void ReadElementAsDateTime(ref DateTime dateProperty, XmlReader reader) {
            try {
                var temp = string.Empty;
                ReadElementAsString(ref temp, reader);
                if (!string.IsNullOrEmpty(temp)) {
                    // TryParse writes straight into the property, so non-empty text that fails to
                    // parse sets it to DateTime.MinValue instead of keeping the old value.
                    DateTime.TryParse(temp, out dateProperty);
                }
            } catch (Exception ex) {
                RotatingTracer.Instance.WriteException("Error reading " + reader.Name + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
            }

		}

		internal static void ReadElementAsInt(ref int intProperty, XmlReader reader) {
            try {
                var temp = string.Empty;
                ReadElementAsString(ref temp, reader);
                if (!string.IsNullOrEmpty(temp)) {
                    // Unparsable non-empty text sets the property to 0.
                    int.TryParse(temp, out intProperty);
                }
            } catch (Exception ex) {
                RotatingTracer.Instance.WriteException("Error reading " + reader.Name + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
            }

		}

		internal static void ReadElementAsDouble(ref double doubleProperty, XmlReader reader) {
            try {
                var temp = string.Empty;
                ReadElementAsString(ref temp, reader);
                if (!string.IsNullOrEmpty(temp)) {
                    // Unparsable non-empty text sets the property to 0.
                    double.TryParse(temp, out doubleProperty);
                }
            } catch (Exception ex) {
                RotatingTracer.Instance.WriteException("Error reading " + reader.Name + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
            }

		}

		internal static void ReadElementAsString(ref string stringProperty, XmlReader reader) {
            try {
                var temp = string.Empty;
                // ReadElementContentAsString consumes the whole element and moves past its end
                // tag. It throws when the reader is not on an element, and that exception is
                // caught and logged below.
                temp = reader.ReadElementContentAsString();
                if (!string.IsNullOrEmpty(temp)) {
                    stringProperty = temp;
                }
            } catch (Exception ex) {
                RotatingTracer.Instance.WriteException("Error reading " + reader.Name + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
            }

		}

		internal static void ReadElementAsBoolean(ref bool booleanProperty, XmlReader reader) {
            try {
                var temp = string.Empty;
                ReadElementAsString(ref temp, reader);
                if (!string.IsNullOrEmpty(temp)) {
                    // Text other than a true or false value, such as "1", sets the property to
                    // false.
                    bool.TryParse(temp, out booleanProperty);
                }
            } catch (Exception ex) {
                RotatingTracer.Instance.WriteException("Error reading " + reader.Name + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
            }
		}
	}
}
