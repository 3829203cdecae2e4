/*
 * Holds one estimate and moves it to and from request and response XML. Serialize writes the
 * customer reference, the header fields, one EstimateLineAdd element per line item and, for
 * Canadian sessions, two tax totals. Deserialize reads the direct children of the current element,
 * fills the estimate-specific fields and hands any other element name to the base class.
 * Deserialize always finishes by calling SetDefaultValues, which derives the tax amount and the
 * total from the parts when those are zero.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
	public class EstimateTransaction : Transaction, IXmlSerializedClass
	{
		private LinkAddress _billAddress;
		private string _job;
		private double _subTotal;
		private string _salesTaxRefName;
		private string _salesTaxRefId;
		private double _taxPercent;
		private double _taxAmount;
		private double _tax1Amount;
		private double _tax2Amount;
		private double _totalAmount;
		private bool _isActive;
		/// <summary>
		/// Line items are added both by Deserialize and by callers of LineItems. The list object is
		/// created once in the constructor and is never replaced.
		/// </summary>
		private System.ComponentModel.BindingList<InvoiceLineItem> _estimateLineItems;

		public EstimateTransaction()
		{
			// Create the binding list
			_estimateLineItems = new System.ComponentModel.BindingList<InvoiceLineItem>();
			// AllowNew lets BindingList.AddNew append a row, so a bound grid can create new line
			// items.
			_estimateLineItems.AllowNew = true;
		}

		public LinkAddress BillAddress
		{
			get { return _billAddress; }
			set { _billAddress = value; }
		}

		public string Job
		{
			get { return _job; }
			set { _job = value; }
		}

		public double Subtotal
		{
			get { return _subTotal; }
			set { _subTotal = value; }
		}

		public bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}

		public string SalesTaxRefName
		{
			get { return _salesTaxRefName; }
			set { _salesTaxRefName = value; }
		}

		public string SalesTaxRefId
		{
			get { return _salesTaxRefId; }
			set { _salesTaxRefId = value; }
		}

		public double TaxPercent
		{
			get { return _taxPercent; }
			set { _taxPercent = value; }
		}

		public double TaxAmount
		{
			get { return _taxAmount; }
			set { _taxAmount = value; }
		}

		public double Tax1Amount
		{
			get { return _tax1Amount; }
			set { _tax1Amount = value; }
		}

		public double Tax2Amount
		{
			get { return _tax2Amount; }
			set { _tax2Amount = value; }
		}

		public double TotalAmount
		{
			get { return _totalAmount; }
			set { _totalAmount = value; }
		}

		public System.ComponentModel.BindingList<InvoiceLineItem> LineItems
		{
			get { return _estimateLineItems; }
		}

		#region IXmlSerializedClass Members

		public void Serialize(System.Xml.XmlWriter writer)
		{
			#region Only send valid transactions

			// The check runs before anything is written, so an estimate with no line items leaves
			// no partial CustomerRef element in the writer.
			if (LineItems.Count < 1) { throw new QuickbooksConnectorException("Estimate must have at least one line item to save"); }

			#endregion

			#region Main fields

			// Customer
			writer.WriteStartElement("CustomerRef");

			// The ListID is preferred over the FullName. If both are empty, an empty CustomerRef
			// element is still written.
			if (!string.IsNullOrEmpty(Contact.ListId))
			{
				writer.WriteElementString("ListID", Contact.ListId);
			}
			else if (!string.IsNullOrEmpty(Contact.FullName))
			{
				writer.WriteElementString("FullName", Contact.FullName);
			}
			writer.WriteEndElement();

			// Estimate Date
			if (this.Date > DateTime.MinValue)
			{
				// An unset date (DateTime.MinValue) is left out of the XML. Date.Date drops the
				// time of day before the date is formatted.
				writer.WriteElementString("TxnDate", Utility.GetQuickbooksDateString(Date.Date));
			}

			// Estimate #
			if (!string.IsNullOrEmpty(RefNumber))
			{
				writer.WriteElementString("RefNumber", RefNumber);
			}

			// Bill Address
			if (BillAddress != null && !BillAddress.IsEmpty)
			{
				writer.WriteStartElement("BillAddress");
				BillAddress.Serialize(writer);
				writer.WriteEndElement();
			}

			// Tax Information
			if (!string.IsNullOrEmpty(_salesTaxRefId))
			{
				// Only the ListID of the tax item is sent. SalesTaxRefName is read from responses
				// but is not written back.
				writer.WriteStartElement("ItemSalesTaxRef");
				writer.WriteElementString("ListID", SalesTaxRefId);
				writer.WriteEndElement();
			}

			// Estimate Memo
			if (!string.IsNullOrEmpty(Memo))
			{
				writer.WriteElementString("Memo", Memo);
			}


			#endregion Main fields

			#region Line items

			foreach (InvoiceLineItem lineItem in LineItems)
			{
				writer.WriteStartElement("EstimateLineAdd");
				lineItem.Serialize(writer);
				writer.WriteEndElement();
			}

			#endregion

			#region Canadian Tax

			if (Session.IsCanadian)
			{
				// Invariant culture keeps the decimal separator a period whatever the machine's
				// locale, for example "7.5" rather than "7,5".
				writer.WriteElementString("Tax1Total", Tax1Amount.ToString(System.Globalization.CultureInfo.InvariantCulture));
				writer.WriteElementString("Tax2Total", Tax2Amount.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			#endregion Canadian Tax
		}

		public void Deserialize(System.Xml.XmlReader reader)
		{
			// A null, finished or failed reader skips parsing, but the defaults at the end still
			// run, so the fields are never left unset.
			if (reader == null || reader.EOF || reader.ReadState == ReadState.Error)
			{
				// Simply return- we're done there's no data
			}
			else
			{
				// parentDepth is the depth of the direct children. If the reader is on the
				// estimate element at depth 2, children sit at depth 3. Deeper nodes are passed
				// over, and the loop ends at the matching end tag at depth 2.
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
							switch (reader.Name)
							{
								case "BillAddress":
								{
									this._billAddress = new LinkAddress(reader);
									break;
								}
								case "CustomerRef":
								{
									ObjectRef objectRef = new ObjectRef(reader);
									// The job name is taken from the customer's full name, and the
									// reference itself becomes the transaction's Contact.
									_job = ResponseHandler.GetJobName(objectRef.FullName);
									this.Contact = objectRef;
									break;
								}
								case "Subtotal":
								{
									ResponseHandler.ReadElementAsDouble(ref _subTotal, reader);
									break;
								}
								case "ItemSalesTaxRef":
								{
									ObjectRef objectRef = new ObjectRef(reader);
									_salesTaxRefName = objectRef.FullName;
									_salesTaxRefId = objectRef.ListId;
									break;
								}
								case "SalesTaxPercentage":
								{
									ResponseHandler.ReadElementAsDouble(ref _taxPercent, reader);
									break;
								}
								case "Tax1Total":
								{
									ResponseHandler.ReadElementAsDouble(ref _tax1Amount, reader);
									break;
								}
								case "Tax2Total":
								{
									ResponseHandler.ReadElementAsDouble(ref _tax2Amount, reader);
									break;
								}
								case "SalesTaxTotal":
								{
									ResponseHandler.ReadElementAsDouble(ref _taxAmount, reader);
									break;
								}
								case "TotalAmount":
								{
									ResponseHandler.ReadElementAsDouble(ref _totalAmount, reader);
									break;
								}
								case "IsActive":
								{
									ResponseHandler.ReadElementAsBoolean(ref _isActive, reader);
									break;
								}
								case "EstimateLineRet":
								{
									// Each EstimateLineRet is appended to the existing list.
									// Calling Deserialize twice on the same instance therefore
									// accumulates line items from both reads.
									InvoiceLineItem eli = new InvoiceLineItem(reader);
									_estimateLineItems.Add(eli);
									break;
								}
								default:
								{
									// Element names not listed here, such as the shared
									// transaction fields, go to the base class's
									// DeserializeElement.
									DeserializeElement(reader);
									break;
								}
							}
						}
					}
					else if (reader.Depth < parentDepth)
					{
						// Only an end tag with the starting element's name stops the loop. Other
						// shallower end tags are ignored.
						if (reader.NodeType == XmlNodeType.EndElement && reader.Name == parentName)
						{
							endElementReached = true;
						}
					}
				}
			}
			SetDefaultValues();
		}

		public void SetDefaultValues()
		{
			// The base transaction fields are defaulted first, and then the estimate's own fields.
			base.SetDefaultValues();
			ResponseHandler.SetDefaultValue<LinkAddress>(ref _billAddress, new LinkAddress());
			ResponseHandler.SetDefaultValue<string>(ref _job, "N/A");
			ResponseHandler.SetDefaultValue<double>(ref _subTotal, 0);
			ResponseHandler.SetDefaultValue<string>(ref _salesTaxRefName, string.Empty);
			ResponseHandler.SetDefaultValue<double>(ref _taxPercent, 0);
			ResponseHandler.SetDefaultValue<double>(ref _tax1Amount, 0);
			ResponseHandler.SetDefaultValue<double>(ref _tax2Amount, 0);
			ResponseHandler.SetDefaultValue<double>(ref _taxAmount, _tax1Amount + _tax2Amount);
			// A zero tax amount is rebuilt from the two tax parts. For example, Tax1 5 and Tax2
			// 2.5 give 7.5.
			if (_taxAmount == 0)
				_taxAmount = _tax1Amount + _tax2Amount;
			ResponseHandler.SetDefaultValue<double>(ref _totalAmount, 0);
			ResponseHandler.SetDefaultValue<bool>(ref _isActive, false);
			
			// Add up total
			if (_totalAmount == 0)
			{
				// A zero total is rebuilt as the sum of the line amounts plus the tax. For
				// example, lines of 100 and 50 with tax 7.5 give 157.5. An estimate whose real
				// total is zero gets the same recalculation.
				foreach (InvoiceLineItem item in _estimateLineItems)
				{
					_totalAmount += item.Amount;
				}

				_totalAmount += _taxAmount;
			}
		}

		#endregion
	}
}
