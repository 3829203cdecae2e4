using System;

namespace QuickbooksConnector
{
    /// <summary>
    /// Raised by the connector when QuickBooks cannot be reached or answers with an error.
    /// </summary>
    public class QuickbooksConnectorException : Exception
    {
        public QuickbooksConnectorException(string message)
            : base(message)
        {
        }

        /// <param name="code">the HRESULT or error code QuickBooks returned</param>
        public QuickbooksConnectorException(string message, int code)
            : base(message)
        {
            HResult = code;
        }
    }
}
