namespace QuickbooksConnector {
    /// <summary>
    /// Represents data returned by a Quickbooks Estimate Add.
    /// </summary>
    public class EstimateAddRs : Response<EstimateTransaction> {
        protected override string ResponseName {
            get { return "EstimateAddRs"; }
        }

        protected override string ElementName {
            get { return "EstimateRet"; }
        }
    }
}
