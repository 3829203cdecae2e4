namespace QuickbooksConnector {
    /// <summary>
    /// Represents data returned by a Quickbooks Customer Modify.
    /// </summary>
    public class CustomerModRs : Response<Customer> {
        protected override string ResponseName {
            get { return "CustomerModRs"; }
        }

        protected override string ElementName {
            get { return "CustomerRet"; }
        }
    }
}
