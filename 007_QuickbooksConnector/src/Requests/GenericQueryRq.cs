/*
 * Builds the query element for one kind of transaction or list, chosen by QueryRqType in the
 * constructor. Serialize writes that element with an optional metaData attribute. Unless only
 * metadata is requested, it then writes a date macro filter, a modified-date range, either a
 * RefNumber or an entity filter, and an IncludeLineItems flag. Each part appears only when its
 * field is set.
 */
using System;
using System.Xml;

namespace QuickbooksConnector.Requests
{
	/// <summary>
	/// Constructs the XML to use when querying for transactions
	/// and lists in QuickBooks.
	/// </summary>
	public class GenericQueryRq: IRequest
	{
		#region Private Members
		private string _queryName;
		private string _fullName;
		private string _listId;
		private string _refNumber;
		/// <summary>
		/// None means no TxnDateRangeFilter is written; the name of any other member becomes the
		/// DateMacro text.
		/// </summary>
		private TransactionDateRangeType _dateRangeType;
		/// <summary>
		/// DateTime.MinValue, the default for both date fields, marks a bound as unset, so either
		/// bound can be sent alone.
		/// </summary>
		private DateTime _modifiedFrom;
		private DateTime _modifiedTo;
		private QueryRqType _type;
		private MetaDataValues _metaData;
		#endregion

		#region Constructors and Destructors
		public GenericQueryRq(QueryRqType type)
		{
			this._type = type;
			// A QueryRqType missing from this switch leaves _queryName null, so QueryName must be
			// set before Serialize for such a type.
			switch(type)
			{
				case QueryRqType.Invoice:
					this._queryName = "InvoiceQueryRq";
					break;
				case QueryRqType.Payment:
					this._queryName = "ReceivePaymentQueryRq";
					break;
				case QueryRqType.Estimate:
					this._queryName = "EstimateQueryRq";
					break;
				case QueryRqType.Sales:
					this._queryName = "SalesReceiptQueryRq";
					break;
				case QueryRqType.PurchaseOrder:
					this._queryName = "PurchaseOrderQueryRq";
					break;
				case QueryRqType.Bill:
					this._queryName = "BillQueryRq";
					break;
				case QueryRqType.Item:
					this._queryName = "ItemQueryRq";
					break;
				case QueryRqType.Terms:
					this._queryName = "TermsQueryRq";
					break;
				case QueryRqType.SalesTaxCode:
					this._queryName = "SalesTaxCodeQueryRq";
					break;
			}
		}
		#endregion

		#region Methods
		#endregion

		#region Properties
		public MetaDataValues MetaData
		{
			get { return _metaData; }
			set { _metaData = value; }
		}
		public string QueryName
		{
			get { return this._queryName; }
			set { this._queryName = value; }
		}
		public string FullName
		{
			get { return this._fullName; }
			set { this._fullName = value; }
		}
		public string ListId
		{
			get { return this._listId; }
			set { this._listId = value; }
		}
		public string RefNumber
		{
			get { return this._refNumber; }
			set { this._refNumber = value; }
		}
		public DateTime ModifiedFrom
		{
			get { return this._modifiedFrom; }
			set { this._modifiedFrom = value; }
		}
		public DateTime ModifiedTo
		{
			get { return this._modifiedTo; }
			set { this._modifiedTo = value; }
		}
		public TransactionDateRangeType TransactionDateRangeType
		{
			get { return this._dateRangeType; }
			set { this._dateRangeType = value; }
		}
		#endregion
	
		#region IRequest Implementation
		public void Serialize(XmlWriter writer)
		{
			if (writer != null)
			{
				writer.WriteStartElement(this._queryName);
				// The attribute text is the enum member name, written for both metadata modes.
				if (_metaData == MetaDataValues.MetaDataOnly || _metaData == MetaDataValues.MetaDataAndResponseData)
					writer.WriteAttributeString("metaData", _metaData.ToString());
				// In MetaDataOnly mode RefNumber is the only element that can be written, and
				// every filter below is skipped.
				if (_metaData == MetaDataValues.MetaDataOnly && !string.IsNullOrEmpty(this._refNumber))
					writer.WriteElementString("RefNumber", this._refNumber);
				if (_metaData != MetaDataValues.MetaDataOnly)
				{
					if (this._dateRangeType != TransactionDateRangeType.None)
					{
						writer.WriteStartElement("TxnDateRangeFilter");
						writer.WriteStartElement("DateMacro");
						writer.WriteValue(this._dateRangeType.ToString());
						writer.WriteEndElement();
						writer.WriteEndElement();
					}
					// With ModifiedFrom set and ModifiedTo left at MinValue, the range element
					// holds only FromModifiedDate.
					if (this._modifiedFrom != DateTime.MinValue || this._modifiedTo != DateTime.MinValue)
					{
						writer.WriteStartElement("ModifiedDateRangeFilter");
						if (this._modifiedFrom != DateTime.MinValue)
							writer.WriteElementString("FromModifiedDate", Utility.GetQuickbooksDateTimeString(this._modifiedFrom));
						if (this._modifiedTo != DateTime.MinValue)
							writer.WriteElementString("ToModifiedDate", Utility.GetQuickbooksDateTimeString(this._modifiedTo));
						writer.WriteEndElement();
					}
					// RefNumber takes precedence over the entity filter, and inside that filter
					// FullName takes precedence over ListId. With RefNumber "1001" and FullName
					// "Customer A" both set, only RefNumber is written.
					if (!string.IsNullOrEmpty(this._refNumber))
					{
						writer.WriteElementString("RefNumber", this._refNumber);
					}
					else if (!string.IsNullOrEmpty(this._fullName) || !String.IsNullOrEmpty(this._listId))
					{
						writer.WriteStartElement("EntityFilter");
						if (!String.IsNullOrEmpty(this._fullName))
							writer.WriteElementString("FullNameWithChildren", this._fullName);
						else
							writer.WriteElementString("ListIDWithChildren", this._listId);
						writer.WriteEndElement();
					}

					// These three types get no IncludeLineItems element, and every other type
					// sends it as true.
					if (this._type != QueryRqType.Item && this._type != QueryRqType.Terms && this._type != QueryRqType.SalesTaxCode)
					{
						writer.WriteElementString("IncludeLineItems", "true");
					}
				}
				writer.WriteEndElement();
			}
		}
		#endregion 
	}
}
