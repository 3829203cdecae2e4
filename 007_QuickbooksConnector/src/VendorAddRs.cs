namespace QuickbooksConnector {

	/// <summary>
	/// Represents data returned by a new Vendor add.
	/// </summary>
	public class VendorAddRs : Response<Vendor> {
		protected override string ResponseName {
			get { return "VendorAddRs"; }
		}

		protected override string ElementName {
			get { return "VendorRet"; }
		}
	}
}
