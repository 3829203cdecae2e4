/*
 * Reads a reference element that holds a ListID and a FullName, used for the parent, customer,
 * terms and similar references in the other classes. Deserialize reads only those two direct
 * children and skips any others. It then gives both fields an empty-string fallback through
 * SetDefaultValues.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
	#region Custom Create Code
	/// <summary>
	/// Summary description for ObjectRef.
	/// </summary>
	public class ObjectRef : IXmlSerializedClass
	{
		// Private Member Variables
		private string _listId;
		private string _fullName;

		private string _type;

		/// <summary>
		/// A reference built without XML starts with the same fallbacks as one read from XML.
		/// </summary>
		public ObjectRef()
		{
			this.SetDefaultValues();
		}
		public ObjectRef(XmlReader reader)
		{
			this.Deserialize(reader);
		}

		#region Properties
		public string ListId
		{
			get { return this._listId; }
			set { this._listId = value; }
		}
		public string FullName
		{
			get { return this._fullName; }
			set { this._fullName = value; }
		}
		#endregion

		#region IXmlSerializedClass Implementation
		public void Serialize(XmlWriter writer)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		public void Deserialize(XmlReader reader)
		{
			if (reader != null && reader.EOF == false && reader.ReadState != ReadState.Error)
			{
				// Children of the reference element are read one level below the reader's starting
				// depth.
				int depth = reader.Depth + 1;
				string elementName = reader.Name;
				bool exit = false;

				while (exit == false && reader.Read())
				{
					if (reader.Depth == depth)
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							switch (reader.Name)
							{
								case "ListID":
									ResponseHandler.ReadElementAsString(ref this._listId, reader);
									break;
								case "FullName":
									ResponseHandler.ReadElementAsString(ref this._fullName, reader);
									break;
								default:
									break;
							}
						}
					}
					else if (reader.Depth == depth - 1 && reader.NodeType == XmlNodeType.EndElement && reader.Name == elementName)
					{
						// The loop stops on the end tag at the reference element's own depth and
						// with its name. That leaves the reader there for the calling Deserialize
						// loop, which skips it as a non-Element node.
						exit = true;
					}
				}
			}

			this.SetDefaultValues();
		}
		public void SetDefaultValues()
		{
			ResponseHandler.SetDefaultValue(ref this._fullName, String.Empty);
			ResponseHandler.SetDefaultValue(ref this._listId, String.Empty);
		}
		#endregion 

		#region Custom Serialization / Deserialization
		public string Type {
			get { return this._type; }
			set { this._type = value; }
		}
		#endregion
	}
	#endregion
}
