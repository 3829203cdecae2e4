using QBXMLRP2Lib;

namespace QuickbooksConnector
{
	/// <summary>
	/// ListItem class performs operations against QuickBooks ListItem objects
	/// </summary>
	internal class ListItem
	{
		private QBXMLRP2Lib.RequestProcessor2 _requestProcessor = null;
		private string _ticket = null;

		#region Constructors
		private ListItem()
		{
		}
		internal ListItem(QBXMLRP2Lib.RequestProcessor2 requestProcessor, string ticket)
		{
			this._requestProcessor = requestProcessor;
			this._ticket = ticket;
		}
		#endregion
	}
}
