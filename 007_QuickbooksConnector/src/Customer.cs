/*
 * Defines a contact that reports its type as "Customer" and is set to its default values when
 * constructed.
 */
namespace QuickbooksConnector
{
	public class Customer : ContactBase
	{
		public Customer()
		{
			SetDefaultValues();
		}

		public override string ContactType
		{
			get { return "Customer"; }
		}
	}
}
