/*
 * Reads a payment record from XML into a Transaction subclass. Deserialize handles the payment
 * children itself: the customer, amount, method, deposit account and applied transactions. It
 * sends every other direct child to the inherited DeserializeElement, so base fields are filled in
 * the same pass. It ends with this class's SetDefaultValues, which runs the base defaults first
 * and then the payment ones.
 */
using System;
using System.Xml;
using System.Collections.ObjectModel;

namespace QuickbooksConnector
{
	#region Custom Create Code
	/// <summary>
	/// Summary description for PaymentTransaction.
	/// </summary>
	public class PaymentTransaction: Transaction, IXmlSerializedClass
	{
		private string _job;
		private double _totalAmount;
		private string _paymentMethod;
		private string _depositToAccount;
		/// <summary>
		/// Created empty in the constructor and only appended to, so calling Deserialize twice on
		/// one object adds the applied transactions again.
		/// </summary>
		private Collection<AppliedToTransaction> _appliedToTransactions;

		public PaymentTransaction()
		{
			this._appliedToTransactions = new Collection<AppliedToTransaction>();
		}

		#region Properties
		public string Job
		{
			get { return this._job; }
			set { this._job = value; }
		}
		public double TotalAmount
		{
			get { return this._totalAmount; }
			set { this._totalAmount = value; }
		}
		public string PaymentMethod
		{ 
			get { return this._paymentMethod; }
			set { this._paymentMethod = value; }
		}

		public string DepositToAccount
		{ 
			get { return this._depositToAccount; }
			set { this._depositToAccount = value; }
		}

		public Collection<AppliedToTransaction> AppliedToTransactions
		{
			get { return this._appliedToTransactions; }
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
								case "CustomerRef":
									// The customer reference feeds two fields: Job is derived from
									// its FullName by ResponseHandler.GetJobName, and the whole
									// reference is stored as Contact.
									ObjectRef customerRef = new ObjectRef(reader);
									this._job = ResponseHandler.GetJobName(customerRef.FullName);
									this.Contact = customerRef;
									break;
								case "TotalAmount":
									ResponseHandler.ReadElementAsDouble(ref this._totalAmount, reader);
									break;
								case "PaymentMethodRef":
									ObjectRef paymentMethodRef = new ObjectRef(reader);
                                    this._paymentMethod = string.IsNullOrEmpty(paymentMethodRef.FullName) ? "N/A" : paymentMethodRef.FullName;
									break;
								case "DepositToAccountRef":
									ObjectRef depositRef = new ObjectRef(reader);
                                    this._depositToAccount = string.IsNullOrEmpty(depositRef.FullName) ? "N/A" : depositRef.FullName;
									break;
								case "AppliedToTxnRet":
									// Each AppliedToTxnRet child becomes one entry, in document
									// order; a payment applied to three transactions yields three
									// entries.
									AppliedToTransaction appliedTo = new AppliedToTransaction(reader);
									this._appliedToTransactions.Add(appliedTo);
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
		/// <summary>
		/// Declared with new, so it hides the base method rather than overriding it. A call through
		/// a Transaction reference runs only the base defaults, while Deserialize here calls this
		/// version, which also covers the payment fields.
		/// </summary>
		public new void SetDefaultValues()
		{
			base.SetDefaultValues();
            ResponseHandler.SetDefaultValue(ref this._job, string.Empty);
            ResponseHandler.SetDefaultValue(ref this._totalAmount, 0.00);
            ResponseHandler.SetDefaultValue(ref this._paymentMethod, "N/A");
            ResponseHandler.SetDefaultValue(ref this._depositToAccount, "N/A");
		}
		#endregion 
	}
	#endregion
}
