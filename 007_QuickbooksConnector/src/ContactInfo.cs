/*
 * Base for contact loaders that share a session and load one contact by list ID.
 */
namespace QuickbooksConnector
{
	public abstract class ContactInfo
	{
		protected Session _session;

		public abstract ContactBase Contact { get; }
		public abstract void LoadFromQuickbooks(string listId);

		public ContactInfo(Session session)
		{
			_session = session;
		}
	}
}
