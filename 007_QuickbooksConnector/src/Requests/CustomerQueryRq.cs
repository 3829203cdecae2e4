/*
 * Builds a customer query element whose content depends on which options are set. Serialize picks
 * one mode: a count-only metadata request, a name filter, an explicit ListID or FullName list, or
 * the general filters written by SerializeFilter. Return-element and owner-ID lists are added
 * after either of the last two modes. Properties only store values; nothing is written until
 * Serialize runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

namespace QuickbooksConnector.Requests
{
	/// <summary>
	/// Constructs the XML to use when querying for Customers
	/// in QuickBooks.
	/// </summary>
	public class CustomerQueryRq: IRequest
	{
		#region Private Members
		private Collection<string> _listIds;
		private Collection<string> _fullNames;
		private Collection<string> _returnElements;
		private Collection<string> _ownerIds;
		private NameRangeFilter _nameRangeFilter;
		private DateTime _modifiedFrom;
		private DateTime _modifiedTo;
		private bool _itemCountOnly;
		private string _iteratorValue = String.Empty;
		private string _iteratorID = String.Empty;
		private string _companyName = string.Empty;
		private string _phone = string.Empty;
		private int _maxBatchSize = 1000;
		#endregion

		#region Constructors and Destructors
		public CustomerQueryRq()
		{
			this._listIds = new Collection<string>();
			this._fullNames = new Collection<string>();
			this._returnElements = new Collection<string>();
			this._ownerIds = new Collection<string>();
			// MaxValue for the start and MinValue for the end mark the date range as unset.
			// SerializeFilter writes it only when both have been changed, so setting ModifiedFrom
			// alone sends no date filter.
			this._modifiedFrom = DateTime.MaxValue;
			this._modifiedTo = DateTime.MinValue;
		}
		#endregion

		#region Methods
		#endregion

		#region Properties
		public int MaxBatchSize
		{
			set { this._maxBatchSize = value; }
		}
		public string IteratorValue
		{
			set { this._iteratorValue = value; }
		}
		public string IteratorID
		{
			set { this._iteratorID = value; }
		}
		public bool ItemCountOnly
		{
			get { return this._itemCountOnly; }
			set { this._itemCountOnly = value; }
		}
		public Collection<string> ListIds
		{
			get { return this._listIds; }
			set { this._listIds = value; }
		}
		public Collection<string> FullNames
		{
			get { return this._fullNames; }
		}
		public Collection<string> ReturnElements
		{
			get { return this._returnElements; }
		}
		public Collection<string> OwnerIds
		{
			get { return this._ownerIds; }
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

		public string CompanyName
		{ 
			get { return this._companyName; }
			set { this._companyName = value; }
		}
		public string Phone
		{ 
			get { return this._phone; }
			set { this._phone = value; }
		}

		/// <summary>
		/// Reading this property creates the filter, and SerializeFilter writes any non-null
		/// filter. Merely reading NameRangeFilter therefore adds it to the request whenever the
		/// filter path is taken.
		/// </summary>
		public NameRangeFilter NameRangeFilter
		{
			get
			{
				if (this._nameRangeFilter == null)
					this._nameRangeFilter = new NameRangeFilter();

				return this._nameRangeFilter;
			}
		}

		private NameFilter _nameFilter;
		/// <summary>
		/// Also created on first read, but unlike NameRangeFilter it takes effect only once
		/// MatchName is non-empty.
		/// </summary>
		public NameFilter NameFilter
		{
			get
			{
				if (this._nameFilter == null)
					this._nameFilter = new NameFilter();

				return this._nameFilter;
			}
		}
		#endregion
	
		#region IRequest Implementation
		private void SerializeFilter(XmlWriter writer)
		{
			// Iterator attributes come first because XmlWriter accepts attributes only before any
			// child element is written, which is why SerializeFilter runs straight after the start
			// tag. MaxReturned goes out only with an iterator, 1000 by default.
			if (_iteratorValue != string.Empty)
            {
				writer.WriteAttributeString("requestID", "2");
				writer.WriteAttributeString("iterator", _iteratorValue);
				if (_iteratorID != string.Empty)
					writer.WriteAttributeString("iteratorID", _iteratorID);
				writer.WriteElementString("MaxReturned", _maxBatchSize.ToString());
			}

			if (this._modifiedFrom != DateTime.MaxValue && this._modifiedTo != DateTime.MinValue)
			{
				writer.WriteElementString("FromModifiedDate", Utility.GetQuickbooksDateTimeString((this._modifiedFrom)));
				writer.WriteElementString("ToModifiedDate", Utility.GetQuickbooksDateTimeString(this._modifiedTo));
			}

			// An empty string means unset for Phone and CompanyName, and both start empty.
			if (this._phone != string.Empty)
				writer.WriteElementString("Phone", this._phone);

			if (this._companyName != string.Empty)
				writer.WriteElementString("CompanyName", this._companyName);

			if (this._nameRangeFilter != null)
				this._nameRangeFilter.Serialize(writer);
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement(this.GetType().Name);
			// Count-only requests carry just attributes, so every filter and list below is
			// skipped.
			if (this.ItemCountOnly)
			{
				writer.WriteAttributeString("requestID", "2");
				writer.WriteAttributeString("metaData", "MetaDataOnly");
			}
            else if (this._nameFilter != null && null != this._nameFilter.MatchName && this._nameFilter.MatchName.Length > 0)
			{
				// A non-empty MatchName takes precedence over ID lists and filters, and the
				// NameFilter element is then the only content.
				this._nameFilter.Serialize(writer);
			}
            else
			{
				// ListIds win over FullNames, and either list replaces the filters: with two
				// ListIDs and a phone number set, only the two ListID elements are sent. ListIds
				// must not be null here, since Count is read directly.
				if (this._listIds.Count > 0)
				{
					Request.SerializeList(writer, this._listIds, "ListID");
				}
				else if (this._fullNames.Count > 0)
				{
					Request.SerializeList(writer, this._fullNames, "FullName");
				}
				else
				{
					SerializeFilter(writer);
				}
				if (this._returnElements.Count > 0)
				{
					Request.SerializeList(writer, this._returnElements, "IncludeRetElement");
				}
				if (this._ownerIds.Count > 0)
				{
					Request.SerializeList(writer, this._ownerIds, "OwnerID");
				}
			}
			writer.WriteEndElement();
		}
		#endregion
	}
}
