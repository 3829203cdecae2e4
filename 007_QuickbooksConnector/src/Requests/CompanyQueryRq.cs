/*
 * Writes an empty request element named after the runtime type, here CompanyQueryRq.
 */
using System.Xml;

namespace QuickbooksConnector.Requests
{
	public class CompanyQueryRq : IRequest
	{

		#region IRequest Members

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement(GetType().Name);
			writer.WriteEndElement();
		}

		#endregion
	}
}
