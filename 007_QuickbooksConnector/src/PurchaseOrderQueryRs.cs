namespace QuickbooksConnector {

    /// <summary>
    /// Represents data returned by a specified Quickbooks PurchaseOrderQuery
    /// </summary>
    public class PurchaseOrderQueryRs : Response<PurchaseOrderTransaction> {

        protected override string ResponseName {
            get { return "PurchaseOrderQueryRs"; }
        }

        protected override string ElementName {
            get { return "PurchaseOrderRet"; }
        }
    }
}
