/*
 * Holds the fields every Quickbooks transaction shares and reads them from XML one element at a
 * time. A derived class walks the transaction's children and passes each element it does not
 * handle to DeserializeElement. DeserializeElement matches the element name and reads the value
 * into the matching field, and unknown names are left unread. Defaults are applied after each such
 * call.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
	public abstract class Transaction : IXmlSerializedBaseClass
	{
		private string _id;
		private DateTime _createDate;
		private DateTime _modifiedDate;
		private DateTime _dueDate;
		private int _number;
		private ObjectRef _contact;
		private DateTime _date;
		private string _refNumber;
		private string _memo;
		private string _type;

		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public DateTime CreateDate
		{
			get { return _createDate; }
			set { _createDate = value; }
		}

		public DateTime ModifiedDate
		{
			get { return _modifiedDate; }
			set { _modifiedDate = value; }
		}

		public int Number
		{
			get { return _number; }
			set { _number = value; }
		}

		public DateTime Date
		{
			get { return _date; }
			set { _date = value; }
		}

		/// <summary>
		/// The getter creates an empty ObjectRef on first access when none was set, so it never
		/// returns null.
		/// </summary>
		public ObjectRef Contact
		{
			get
			{
				if (_contact == null)
					_contact = new ObjectRef();
				return _contact;
			}
			set { _contact = value; }
		}

		public string RefNumber
		{
			get { return _refNumber; }
			set { _refNumber = value; }
		}

		public DateTime DueDate
		{
			get { return _dueDate; }
			set { _dueDate = value; }
		}

		public string Memo
		{
			get { return _memo; }
			set { _memo = value; }
		}

		public void DeserializeElement(XmlReader reader)
		{
			// Only element nodes are handled, so the reader must be positioned on a start element.
			if (reader != null && !reader.EOF && reader.ReadState != ReadState.Error && reader.NodeType == XmlNodeType.Element)
			{
				switch (reader.Name)
				{
					case "TxnID":
						ResponseHandler.ReadElementAsString(ref _id, reader);
						break;
					case "TimeCreated":
						ResponseHandler.ReadElementAsDateTime(ref _createDate, reader);
						break;
					case "TimeModified":
						ResponseHandler.ReadElementAsDateTime(ref _modifiedDate, reader);
						break;
					case "TxnNumber":
						ResponseHandler.ReadElementAsInt(ref _number, reader);
						break;
					case "DueDate":
						ResponseHandler.ReadElementAsDateTime(ref _dueDate, reader);
						break;
					// Customer and vendor references share one field; if both appear, the later
					// one in the document wins.
					case "CustomerRef":
						_contact = new ObjectRef(reader);
						break;
					case "VendorRef":
						_contact = new ObjectRef(reader);
						break;
					case "TxnDate":
						ResponseHandler.ReadElementAsDateTime(ref _date, reader);
						break;
					case "RefNumber":
						ResponseHandler.ReadElementAsString(ref _refNumber, reader);
						break;
					case "Memo":
						ResponseHandler.ReadElementAsString(ref _memo, reader);
						break;
				}
			}
			// The defaulting runs on every call, including when the guard above skips the element.
			SetDefaultValues();
		}

		/// <summary>
		/// DueDate is given DateTime.MaxValue as its default, while the other dates get
		/// DateTime.MinValue.
		/// </summary>
		public void SetDefaultValues()
		{
			ResponseHandler.SetDefaultValue(ref _id, string.Empty);
			ResponseHandler.SetDefaultValue(ref _createDate, DateTime.MinValue);
			ResponseHandler.SetDefaultValue(ref _modifiedDate, DateTime.MinValue);
			ResponseHandler.SetDefaultValue(ref _dueDate, DateTime.MaxValue);
			ResponseHandler.SetDefaultValue(ref _number, 0);
			ResponseHandler.SetDefaultValue(ref _contact, new ObjectRef());
			ResponseHandler.SetDefaultValue(ref _date, DateTime.MinValue);
			ResponseHandler.SetDefaultValue(ref _refNumber, string.Empty);
			ResponseHandler.SetDefaultValue(ref _memo, string.Empty);
		}

		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}
	}
}
