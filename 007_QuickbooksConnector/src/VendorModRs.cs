namespace QuickbooksConnector {
	/// <summary>
	/// Represents data returned by a Quickbooks vendor Modify.
	/// </summary>
	public class VendorModRs : Response<Vendor> {
		protected override string ResponseName {
			get { return "VendorModRs"; }
		}

		protected override string ElementName {
			get { return "VendorRet"; }
		}
	}
}
