namespace QuickbooksConnector {
    /// <summary>
    /// Represents Customer Job data returned in a CustomerQueryRequest response.
    /// </summary>
	public class JobsQueryRs : Response<Job> {

		protected override string ResponseName {
			get { return "CustomerQueryRs"; }
		}

		protected override string ElementName {
			get { return "CustomerRet"; }
		}
	}
}
