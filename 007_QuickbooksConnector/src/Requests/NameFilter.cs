/*
 * Holds a match criterion and a name and writes them as a NameFilter element, using the
 * criterion's enum member name as its text.
 */
using System.Xml;

namespace QuickbooksConnector.Requests
{
	/// <summary>
	/// Summary description for NameFilter.
	/// </summary>
	public class NameFilter
	{
		#region Private Members
		private MatchCriterion _matchCriterion;
		private string _matchName;
		#endregion

		#region Methods
		/// <summary>
		/// CustomerQueryRq calls this only when MatchName is non-empty, so from there the Name
		/// element always has text.
		/// </summary>
		internal void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("NameFilter");
			writer.WriteElementString("MatchCriterion", this._matchCriterion.ToString());
			writer.WriteElementString("Name", this._matchName);
			writer.WriteEndElement();
		}
		#endregion
	
		#region Properties
		public MatchCriterion MatchCriterion
		{
			get { return this._matchCriterion; }
			set { this._matchCriterion = value; }
		}

		public string MatchName
		{
			get { return this._matchName; }
			set { this._matchName = value; }
		}
		#endregion
	}
}
