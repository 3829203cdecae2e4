/*
 * Builds the XML for a contact add request. The outer element takes the concrete request class's
 * name, and CustomerAdd or VendorAdd is chosen by request type. The contact serializes its own
 * fields inside.
 */
using System.Xml;

namespace QuickbooksConnector.Requests
{
	public abstract class ContactAddRq : IRequest
	{
		private ContactBase _contact;

		public ContactBase Contact
		{
			get { return _contact; }
			set { _contact = value; }
		}

		#region IRequest Members

		public void Serialize(XmlWriter writer)
		{
			// A missing contact throws before the writer is checked, so a null writer does not
			// hide this error.
			if (_contact == null)
			{
				throw new QuickbooksConnectorException("Unable to construct add request.  Contact not set.");
			}
			if (writer != null)
			{
				writer.WriteStartElement(this.GetType().Name);

				if (this is CustomerAddRq)
				{
					writer.WriteStartElement("CustomerAdd");
				}
				else if (this is VendorAddRq)
				{
					writer.WriteStartElement("VendorAdd");
				}
				_contact.Serialize(writer);

				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}

		#endregion
	}
}
