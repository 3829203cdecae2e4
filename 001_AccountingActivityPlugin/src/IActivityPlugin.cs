using System;

namespace AccountingActivityPlugin
{
	/// <summary>
	/// This interafce defines the information for Activity Accounting Plugin
	/// </summary>
	public interface IActivityPlugin
	{
		/// <summary>
		/// Retrieves the Type information of the Chosen type of Activity
		/// </summary>
		/// <returns>String containing Activity Rseult and Activity Type</returns>
		string Types();
	}
}
