namespace QuickbooksConnector {

    /// <summary>
    /// Represents data returned by a specified Quickbooks InvoiceQuery.
    /// </summary>
    public class InvoiceQueryRs : Response<InvoiceTransaction> {

        protected override string ResponseName {
            get { return "InvoiceQueryRs"; }
        }

        protected override string ElementName {
            get { return "InvoiceRet"; }
        }
    }
}
