namespace QuickbooksConnector
{
	/// <summary>
	/// Summary description for Vendor.
	/// </summary>
	public class Vendor: ContactBase
	{
		public override string ContactType { get { return "Vendor"; } }
		#region Constructors
		public Vendor() 
		{
			this.SetDefaultValues();
		}
		#endregion
	}
}
