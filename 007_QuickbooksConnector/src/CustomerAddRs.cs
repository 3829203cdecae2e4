namespace QuickbooksConnector {
    /// <summary>
    /// Represents data returned by a new Quickbooks Customer Add.
    /// </summary>
    public class CustomerAddRs : Response<Customer> {
        protected override string ResponseName {
            get { return "CustomerAddRs"; }
        }

        protected override string ElementName {
            get { return "CustomerRet"; }
        }
    }
}
