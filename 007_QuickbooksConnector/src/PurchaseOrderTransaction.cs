/*
 * Reads a purchase order from XML: its vendor and ship-to addresses, terms, expected date, total
 * and line items. Deserialize fills these fields itself and builds nested LinkAddress, ObjectRef
 * and InvoiceLineItem objects from their subtrees. It passes any other direct child to the
 * inherited DeserializeElement. SetDefaultValues then hands the addresses, terms, expected date
 * and total to ResponseHandler.SetDefaultValue with their fallbacks.
 */
using System;
using System.Xml;
using System.Collections.ObjectModel;

namespace QuickbooksConnector
{
	#region Custom Create Code
	/// <summary>
	/// Summary description for Purchase Order.
	/// </summary>
	public class PurchaseOrderTransaction: Transaction, IXmlSerializedClass
	{
		private LinkAddress _vendorAddress;
		private LinkAddress _shipAddress;
		private string _terms;
		/// <summary>
		/// DateTime.MaxValue is passed as the fallback when no date is read, so check for it before
		/// showing or comparing the date.
		/// </summary>
		private DateTime _expectedDate;
		private double _totalAmount;
		/// <summary>
		/// Purchase order lines are stored as InvoiceLineItem objects, and the collection is only
		/// appended to during Deserialize.
		/// </summary>
		private Collection<InvoiceLineItem> _poLineItems;

		public PurchaseOrderTransaction()
		{
			this._poLineItems = new Collection<InvoiceLineItem>();
		}

		#region Properties
		public LinkAddress VendorAddress 
		{
			get { return this._vendorAddress; }
			set { this._vendorAddress = value; }
		}
		public LinkAddress ShipAddress 
		{
			get { return this._shipAddress; }
			set { this._shipAddress = value; }
		}
		public string Terms
		{
			get { return this._terms; }
			set { this._terms = value; }
		}
		public DateTime ExpectedDate
		{ 
			get { return this._expectedDate; }
			set { this._expectedDate = value; }
		}
		public double TotalAmount
		{
			get { return this._totalAmount; }
			set { this._totalAmount = value; }
		}
		public Collection<InvoiceLineItem> LineItems
		{
			get { return this._poLineItems; }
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
								case "VendorAddress":
									this._vendorAddress = new LinkAddress(reader);
									break;
								case "ShipAddress":
									this._shipAddress = new LinkAddress(reader);
									break;
								case "TermsRef":
									ObjectRef termsRef = new ObjectRef(reader);
									// The terms name is taken as read, without the "N/A"
									// substitution other reference fields get at this point;
									// SetDefaultValues later passes "N/A" as its fallback.
									this._terms = termsRef.FullName;
									break;
								case "ExpectedDate":
									ResponseHandler.ReadElementAsDateTime(ref this._expectedDate, reader);
									break;
								case "TotalAmount":
									ResponseHandler.ReadElementAsDouble(ref this._totalAmount, reader);
									break;
								case "PurchaseOrderLineRet":
									// Each PurchaseOrderLineRet child becomes one item, in
									// document order.
									InvoiceLineItem newLineItem = new InvoiceLineItem(reader);
									this._poLineItems.Add(newLineItem);
									break;
								default:
									this.DeserializeElement(reader);
									break;
							}
						}
					}
					else if (reader.Depth < depth && reader.NodeType == XmlNodeType.EndElement && reader.Name == elementName)
					{
						exit = true;
					}
				}
			}

			this.SetDefaultValues();
		}
		public void SetDefaultValues()
		{
			// The new LinkAddress() argument is built on every call, before SetDefaultValue runs,
			// whether or not the field is already set.
			ResponseHandler.SetDefaultValue(ref this._vendorAddress, new LinkAddress());
			ResponseHandler.SetDefaultValue(ref this._shipAddress, new LinkAddress());
			ResponseHandler.SetDefaultValue(ref this._terms, "N/A");
			ResponseHandler.SetDefaultValue(ref this._expectedDate, DateTime.MaxValue);
			ResponseHandler.SetDefaultValue(ref this._totalAmount, 0.00);
		}
		#endregion 
	}
	#endregion
}
