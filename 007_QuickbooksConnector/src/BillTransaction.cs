/*
 * Holds a bill read from a Quickbooks XML response: terms, amount due, paid flag, and its item and
 * expense lines, on top of the transaction fields shared through Transaction. Deserialize walks
 * the direct children of the current element. It fills the bill fields and line lists itself and
 * hands every other child element to the base DeserializeElement. Bill defaults are applied after
 * the walk, even when the reader was null or unusable.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

namespace QuickbooksConnector
{
	public class BillTransaction : Transaction, IXmlSerializedClass
	{
		private string _terms;
		private double _amountDue;
		private bool _isPaid;
		private Collection<BillLineItem> _billLineItems;
		private Collection<ExpenseLineItem> _expenseLineItems;

		public BillTransaction()
		{
			_billLineItems = new Collection<BillLineItem>();
			_expenseLineItems = new Collection<ExpenseLineItem>();
		}

		public string Terms
		{
			get { return _terms; }
			set { _terms = value; }
		}

		public double AmountDue
		{
			get { return _amountDue; }
			set { _amountDue = value; }
		}

		public bool IsPaid
		{
			get { return _isPaid; }
			set { _isPaid = value; }
		}

		public Collection<BillLineItem> BillLineItems
		{
			get { return _billLineItems; }
		}

		public Collection<ExpenseLineItem> ExpenseLineItems
		{
			get { return _expenseLineItems; }
		}

		#region IXmlSerializedClass Members

		public void Serialize(XmlWriter writer)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void Deserialize(XmlReader reader)
		{
			if (reader != null && !reader.EOF && reader.ReadState != ReadState.Error)
			{
				// The reader is expected on the bill's start element, and only nodes one level
				// deeper are treated as fields. Grandchildren of unhandled elements are stepped
				// over by the loop. The walk ends at the end tag bearing the starting element's
				// name, or when the reader runs out.
				var originalDepth = reader.Depth + 1;
				var elementName = reader.Name;
				var finished = false;
				while (!finished && reader.Read())
				{
					if (reader.Depth == originalDepth && reader.NodeType == XmlNodeType.Element)
					{
						switch (reader.Name)
						{
							case "TermsRef":
								ObjectRef tempObjectRef = new ObjectRef(reader);
								// An empty or missing name in the terms reference is stored as
								// N/A.
								_terms = !string.IsNullOrEmpty(tempObjectRef.FullName) ? tempObjectRef.FullName : "N/A";
								break;
							case "AmountDue":
								ResponseHandler.ReadElementAsDouble(ref _amountDue, reader);
								break;
							case "IsPaid":
								ResponseHandler.ReadElementAsBoolean(ref _isPaid, reader);
								break;
							case "ItemLineRet":
								BillLineItem billLineItem = new BillLineItem(reader);
								// The line lists are never cleared, so a second Deserialize on the
								// same instance adds to the lines already held.
								_billLineItems.Add(billLineItem);
								break;
							case "ExpenseLineRet":
								ExpenseLineItem expenseLineItem = new ExpenseLineItem(reader);
								_expenseLineItems.Add(expenseLineItem);
								break;
							default:
								DeserializeElement(reader);
								break;
						}
					}
					else if (reader.Depth < originalDepth && reader.NodeType == XmlNodeType.EndElement && reader.Name == elementName)
						finished = true;
				}
			}
			SetDefaultValues();
		}

		public void SetDefaultValues()
		{
			ResponseHandler.SetDefaultValue(ref _terms, "N/A");
			ResponseHandler.SetDefaultValue(ref _amountDue, 0.0);
			ResponseHandler.SetDefaultValue(ref _isPaid, false);
		}

		#endregion IXmlSerializedClass Members
	}
}
