namespace QuickbooksConnector.Requests
{
	/// <summary>
	/// Constructs the XML to use when adding a Customer
	/// object to Quickbooks
	/// </summary>
	public class CustomerAddRq : ContactAddRq
	{
		public CustomerAddRq()
		{
		}
		public CustomerAddRq(Customer newCustomer) 
		{
			this.Contact = newCustomer;
		}
	}
}
