namespace QuickbooksConnector {

    /// <summary>
    /// Represents data returned by a specified Quickbooks CustomerQuery.
    /// </summary>
    public class CustomerQueryRs : Response<Customer> {

        protected override string ResponseName {
            get { return "CustomerQueryRs"; }
        }

        protected override string ElementName {
            get { return "CustomerRet"; }
        }
    }
}
