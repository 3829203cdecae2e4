/*
 * Wraps an invoice in an add request: Serialize writes an element named after this request type
 * and an inner InvoiceAdd element. It adds the invoice's own serialized fields, then closes both
 * elements.
 */
using System.Xml;

namespace QuickbooksConnector.Requests
{
	/// <summary>
	/// Constructs the XML to use when adding an Invoice
	/// object to Quickbooks
	/// </summary>
	public class InvoiceAddRq: IRequest
	{
		#region Private Members
		private InvoiceTransaction _invoice;
		#endregion
	
		#region Properties
		public InvoiceTransaction Invoice
		{
			get { return this._invoice; }
			set{ this._invoice = value; }
		}
		#endregion

		#region IRequest Implementation
		public void Serialize(XmlWriter writer)
		{
			// With no invoice set this throws; with a null writer it writes nothing.
			if (this._invoice == null)
				throw new QuickbooksConnectorException("Unable to construct add request.  Contact not set.");
			else if (writer != null)
			{
				writer.WriteStartElement(this.GetType().Name);
				writer.WriteStartElement("InvoiceAdd");
				this._invoice.Serialize(writer);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}
		#endregion 
	}
}
