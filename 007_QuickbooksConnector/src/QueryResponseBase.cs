namespace QuickbooksConnector
{
    /// <summary>
    /// Base of the classes that answer a front-office request by querying QuickBooks.
    /// </summary>
    internal abstract class QueryResponseBase
    {
        protected QueryResponseBase()
        {
        }
    }
}
