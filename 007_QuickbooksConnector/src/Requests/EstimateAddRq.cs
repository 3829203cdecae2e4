/*
 * Wraps an estimate in an add request: Serialize writes an element named after this request type
 * and an inner EstimateAdd element. It adds the estimate's own serialized fields, then closes both
 * elements.
 */
using System.Xml;

namespace QuickbooksConnector.Requests
{
	/// <summary>
	/// Constructs the XML to use when adding an Estimate
	/// object to Quickbooks
	/// </summary>
	public class EstimateAddRq: IRequest
	{
		#region Private Members
		private EstimateTransaction _estimate;
		#endregion
	
		#region Properties
		public EstimateTransaction Estimate
		{
			get { return this._estimate; }
			set{ this._estimate = value; }
		}
		#endregion

		#region IRequest Implementation
		public void Serialize(XmlWriter writer)
		{
			// With no estimate set this throws; with a null writer it writes nothing.
			if (this._estimate == null)
				throw new QuickbooksConnectorException("Unable to construct add request.  Contact not set.");
			else if (writer != null)
			{
				writer.WriteStartElement(this.GetType().Name);
				writer.WriteStartElement("EstimateAdd");
				this._estimate.Serialize(writer);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}
		#endregion 
	}
}
