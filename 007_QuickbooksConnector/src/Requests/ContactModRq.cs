/*
 * Writes a modify request for a customer or vendor contact. Serialize opens an element named after
 * the concrete request type, then an inner CustomerMod or VendorMod element. It writes ListID and
 * EditSequence ahead of the contact's own fields and then closes both elements.
 */
using System.Xml;
using QBXMLRP2Lib;
using Act.Framework.BusinessLink.Synchronization;

namespace QuickbooksConnector.Requests
{
	/// <summary>
	/// Summary description for ContactModRq.
	/// </summary>
	public abstract class ContactModRq : IRequest
	{
		#region Private Members
		private ContactBase _contact;
		#endregion
	
		#region Properties
		public ContactBase Contact
		{
			get { return this._contact; }
			set{ this._contact = value; }
		}
		#endregion

		#region IRequest Implementation
		public void Serialize(XmlWriter writer)
		{
			// A missing contact throws, while a null writer makes Serialize write nothing.
			if (this._contact == null)
				throw new QuickbooksConnectorException("Unable to construct add request.  Contact not set.");
			else if (writer != null)
			{
				writer.WriteStartElement(this.GetType().Name);
				if (this is CustomerModRq)
					writer.WriteStartElement("CustomerMod");
				else if (this is VendorModRq)
					writer.WriteStartElement("VendorMod");
				writer.WriteElementString("ListID", _contact.ListId);
				writer.WriteElementString("EditSequence", _contact.EditSequence);
				this._contact.Serialize(writer);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}
		#endregion 
	}
}
