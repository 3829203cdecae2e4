using System;

namespace AccountingActivityPlugin
{
	/// <summary>
	/// This interafce defines the information for Opportunity Accounting Plugin
	/// </summary>
	public interface IOpportunityPlugin
	{
		/// <summary>
		/// Retrieves the Type information of the Chosen type of Opportunity
		/// </summary>
		/// <returns>Opportunity Dispositin Code</returns>
		string Types();
	}
}
