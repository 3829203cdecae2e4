namespace QuickbooksConnector {
    /// <summary>
    /// Represents data returned by a specified Quickbooks SalesReceiptQuery.
    /// </summary>
    public class SalesReceiptQueryRs : Response<SalesTransaction> {

        protected override string ResponseName {
            get { return "SalesReceiptQueryRs"; }
        }

        protected override string ElementName {
            get { return "SalesReceiptRet"; }
        }
    }
}
