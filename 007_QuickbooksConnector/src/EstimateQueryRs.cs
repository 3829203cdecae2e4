namespace QuickbooksConnector {
	/// <summary>
	/// Represents data returned by a specified EstimateQuery
	/// </summary>
    public class EstimateQueryRs : Response<EstimateTransaction> {

        protected override string ResponseName {
            get { return "EstimateQueryRs"; }
        }

        protected override string ElementName {
            get { return "EstimateRet"; }
        }
    }
}
