namespace QuickbooksConnector {
    /// <summary>
    /// Represents data returned by a specified Quickbooks BillQuery.
    /// </summary>
    public class BillQueryRs : Response<BillTransaction> {

        protected override string ResponseName {
            get { return "BillQueryRs"; }
        }

        protected override string ElementName {
            get { return "BillRet"; }
        }
    }
}
