namespace QuickbooksConnector {
	/// <summary>
	/// Represents data returned by a specified VendorQuery
	/// </summary>
	public class VendorQueryRs : Response<Vendor> {

		protected override string ResponseName {
			get { return "VendorQueryRs"; }
		}

		protected override string ElementName {
			get { return "VendorRet"; }
		}
	}
}
