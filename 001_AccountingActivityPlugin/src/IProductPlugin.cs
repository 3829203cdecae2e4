using System;

namespace AccountingActivityPlugin
{
	/// <summary>
	/// This interafce defines the information for Product Accounting Plugin
	/// </summary>
	public interface IProductPlugin
	{
		/// <summary>
		/// Retrieves the Type information of the Chosen type of Product
		/// </summary>
		string Types();
	}
}
