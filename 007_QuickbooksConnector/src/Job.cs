/*
 * Holds one job record read from XML; nearly every property is read-only and is filled only by
 * Deserialize. Deserialize walks the direct children of the element the reader is on and copies
 * simple text fields. It hands reference and address sub-elements to ObjectRef and LinkAddress,
 * which read their own subtrees. It then calls SetDefaultValues, so the name fields and both
 * addresses get fallbacks even when the XML leaves them out.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
	#region Custom Create Code
	/// <summary>
	/// Summary description for Job.
	/// </summary>
	public class Job: IXmlSerializedClass
	{
		// Private Member Variables
		private string _listId;
		private string _name;
		private string _fullName; 
		private string _parentName;
		private LinkAddress _billAddress;
		private LinkAddress _shipAddress;
		private string _salesTaxRef;
		private string _salesTaxRefId;
		private string _type;

		#region Methods
		public override string ToString()
		{
			return this._fullName; 
		}
		#endregion

		#region Properties
		public string ListId
		{
			get { return this._listId; }
		}
		public string Name
		{
			get { return this._name; }
		}
		public string FullName
		{
			get { return this._fullName; }
		}
		public string ParentName
		{
			get { return this._parentName; }
		}
		public LinkAddress BillAddress
		{
			get { return this._billAddress; }
		}
		public LinkAddress ShipAddress
		{ 
			get { return this._shipAddress; }
		}
		public string SalesTaxRef
		{
			get { return this._salesTaxRef; }
		}
		public string SalesTaxRefId
		{
			get { return this._salesTaxRefId; }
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
				// Children of the current element sit one level deeper: if the reader starts on
				// the job element at depth 2, fields are read only at depth 3, and grandchildren
				// such as the lines inside an address are skipped by this loop.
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
								case "Name":
									ResponseHandler.ReadElementAsString(ref this._name, reader);
									break;
								case "FullName":
									ResponseHandler.ReadElementAsString(ref this._fullName, reader);
									break;
								case "ParentRef":
									// ObjectRef reads the whole ParentRef subtree and leaves the
									// reader on its end tag, which this loop then passes over
									// because it is not an Element; an empty or missing FullName
									// becomes "N/A".
									ObjectRef parentRef = new ObjectRef(reader);
                                    this._parentName = string.IsNullOrEmpty(parentRef.FullName) ? "N/A" : parentRef.FullName;
									break;
								case "BillAddress":
									this._billAddress = new LinkAddress(reader);
									break;
								case "ShipAddress":
									this._shipAddress = new LinkAddress(reader);
									break;
								case "ItemSalesTaxRef":
									ObjectRef salesTaxRef = new ObjectRef(reader);
									this._salesTaxRef = 
										String.IsNullOrEmpty(salesTaxRef.FullName) ? "N/A" : salesTaxRef.FullName;
									// The ListId is kept as read, with no "N/A" substitution,
									// unlike the tax item name above.
									this._salesTaxRefId = salesTaxRef.ListId;
									break;
							}
						}
					}
					else if (reader.Depth < depth && reader.NodeType == XmlNodeType.EndElement && reader.Name == elementName)
					{
						// Reached on the closing tag of the starting element; nested end tags with
						// the same name sit at depth or deeper, so they don't end the loop early.
						exit = true;
					}
				}
			}

			this.SetDefaultValues();
		}
		public void SetDefaultValues()
		{
			// After these checks BillAddress and ShipAddress are never null, so callers can read
			// their fields without a null check.
			if (this._billAddress == null)
				this._billAddress = new LinkAddress();
			if (this._shipAddress == null)
				this._shipAddress = new LinkAddress();

			ResponseHandler.SetDefaultValue(ref this._name, "N/A");
			ResponseHandler.SetDefaultValue(ref this._fullName, "N/A");
			ResponseHandler.SetDefaultValue(ref this._parentName, "N/A");
			ResponseHandler.SetDefaultValue(ref this._salesTaxRef, "N/A");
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
