namespace QuickbooksConnector {

	/// <summary>
	/// Represents data returned by a transaction delete response.
	/// </summary>
	public class TxnDelRs : Response<EstimateTransaction> {

		protected override string ResponseName {
			get { return "TxnDelRs"; }
		}

		protected override string ElementName {
			get { return "TxnDelRs"; }
		}
	}

}
