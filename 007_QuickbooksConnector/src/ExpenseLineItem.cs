/*
 * Reads one expense line from response XML. The constructor deserializes at once from the reader
 * it is given. Deserialize walks the direct child elements and takes the line ID, amount, memo and
 * billable status as values. From the account, customer and class references it keeps only the
 * full name. SetDefaultValues then runs on the result, with "N/A" as the fallback for the line ID,
 * empty strings for the other text fields and zero for the amount.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
	public class ExpenseLineItem : IXmlSerializedClass
	{
		private string _lineId;
		private string _accountRefName;
		private double _amount;
		private string _memo;
		private string _customerRefName;
		private string _classRefName;
		private string _billable;
		private string _type;

		/// <summary>
		/// The line can only be built from a reader. Passing null gives a line that holds only the
		/// fallback values.
		/// </summary>
		public ExpenseLineItem(XmlReader reader)
		{
			Deserialize(reader);
		}

		public string LineId
		{
			get { return _lineId; }
			set { _lineId = value; }
		}

		public string AccountRefName
		{
			get { return _accountRefName; }
			set { _accountRefName = value; }
		}

		public double Amount
		{
			get { return _amount; }
			set { _amount = value; }
		}

		public string Memo
		{
			get { return _memo; }
			set { _memo = value; }
		}

		public string CustomerRefName
		{
			get { return _customerRefName; }
			set { _customerRefName = value; }
		}

		public string ClassRefName
		{
			get { return _classRefName; }
			set { _classRefName = value; }
		}

		public string Billable
		{
			get { return _billable; }
			set { _billable = value; }
		}

		#region IXmlSerializedClass Members

		public void Serialize(System.Xml.XmlWriter writer)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void Deserialize(System.Xml.XmlReader reader)
		{
			if (reader == null || reader.EOF || reader.ReadState == ReadState.Error)
			{
				// Simply return- we're done there's no data
			}
			else
			{
				// parentDepth is one level below the start element. For example, a line element at
				// depth 3 has its fields at depth 4, and nested values inside a reference sit at
				// depth 5 and are skipped here.
				int parentDepth = reader.Depth + 1;
				string parentName = reader.Name;

				bool endElementReached = false;
				while (!endElementReached && reader.Read())
				{
					// Only process if it's one level in
					if (reader.Depth == parentDepth)
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							// There is no default branch, so child elements with other names are
							// ignored rather than passed on.
							switch (reader.Name)
							{
								case "TxnLineID":
								{
									ResponseHandler.ReadElementAsString(ref _lineId, reader);
									break;
								}
								case "AccountRef":
								{
									// ObjectRef reads the whole reference element, and only its
									// FullName is kept. A ListID inside the reference is not
									// stored.
									ObjectRef objectRef = new ObjectRef(reader);
									_accountRefName = objectRef.FullName;
									break;
								}
								case "Amount":
								{
									ResponseHandler.ReadElementAsDouble(ref _amount, reader);
									break;
								}
								case "Memo":
								{
									ResponseHandler.ReadElementAsString(ref _memo, reader);
									break;
								}
								case "CustomerRef":
								{
									ObjectRef objectRef = new ObjectRef(reader);
									_customerRefName = objectRef.FullName;
									break;
								}
								case "ClassRef":
								{
									ObjectRef objectRef = new ObjectRef(reader);
									_classRefName = objectRef.FullName;
									break;
								}
								case "BillableStatus":
								{
									ResponseHandler.ReadElementAsString(ref _billable, reader);
									break;
								}
							}
						}
					}
					else if (reader.Depth < parentDepth)
					{
						// The loop ends at the end tag that matches the start element's name.
						// Without that end tag, reading continues until the reader runs out.
						if (reader.NodeType == XmlNodeType.EndElement && reader.Name == parentName)
						{
							endElementReached = true;
						}
					}
				}
			}
			// This runs on the no-data path too, so a missing reader still yields "N/A" and empty
			// strings.
			SetDefaultValues();
		}

		public void SetDefaultValues()
		{
			ResponseHandler.SetDefaultValue<string>(ref _lineId, "N/A");
			ResponseHandler.SetDefaultValue<string>(ref _accountRefName, string.Empty);
			ResponseHandler.SetDefaultValue<double>(ref _amount, 0);
			ResponseHandler.SetDefaultValue<string>(ref _memo, string.Empty);
			ResponseHandler.SetDefaultValue<string>(ref _customerRefName, string.Empty);
			ResponseHandler.SetDefaultValue<string>(ref _classRefName, string.Empty);
			ResponseHandler.SetDefaultValue<string>(ref _billable, string.Empty);
		}

		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}

		#endregion
	}
}
