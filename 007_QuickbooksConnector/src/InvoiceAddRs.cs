namespace QuickbooksConnector {
    /// <summary>
    /// Represents data returned by a Quickbooks Invoice Add.
    /// </summary>
    public class InvoiceAddRs : Response<InvoiceTransaction> {
        protected override string ResponseName {
            get { return "InvoiceAddRs"; }
        }

        protected override string ElementName {
            get { return "InvoiceRet"; }
        }
    }
}
