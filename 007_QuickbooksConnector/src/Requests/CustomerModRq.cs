namespace QuickbooksConnector.Requests
{
	/// <summary>
	/// Constructs the XML to use in modifying a Customer
	/// object in Quickbooks.
	/// </summary>
	public class CustomerModRq : ContactModRq
	{
		public CustomerModRq()
		{
		}
		public CustomerModRq(ContactBase contact) 
		{
			this.Contact = contact;
		}
	}
}
