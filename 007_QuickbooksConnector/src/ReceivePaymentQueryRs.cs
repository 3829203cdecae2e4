namespace QuickbooksConnector {
    /// <summary>
    /// Represents data returned by a specified Quickbooks PaymentQuery.
    /// </summary>
    public class ReceivePaymentQueryRs : Response<PaymentTransaction> {

        protected override string ResponseName {
            get { return "ReceivePaymentQueryRs"; }
        }

        protected override string ElementName {
            get { return "ReceivePaymentRet"; }
        }
    }
}
