namespace QuickbooksConnector {
	/// <summary>
	/// Represents data returned by a TermsQueryRequest.
	/// </summary>
	public class TermsQueryRs : Response<Terms> {

		protected override string ResponseName {
			get { return "TermsQueryRs"; }
		}

		protected override string ElementName {
			get { return "StandardTermsRet"; }
		}
	}
}
