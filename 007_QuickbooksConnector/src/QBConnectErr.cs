namespace QuickbooksConnector
{
    /// <summary>
    /// BeginSession failure codes: the low 16 bits of the HRESULT (see ComError.HResultCode),
    /// e.g. 0x80040418 gives 0x418.
    /// </summary>
    internal sealed class QBConnectErr
    {
        private QBConnectErr()
        {
        }

        internal const int QB_QBAUTH_DENIED = 0x417;                // the application is not authorized (invalid AppID)
        internal const int QB_COULD_NOT_ACCESS = 0x418;             // the user may not log into the company file
        internal const int QB_INVALID_FILE_FORMAT = 0x419;          // company file version does not match QuickBooks
        internal const int QB_NEVER_BACKED_UP = 0x41B;              // QuickBooks must be run once and restarted
        internal const int QB_NO_COMPANY_OPEN = 0x41D;              // no company file is open
        internal const int QB_NEED_SINGLEUSER_MODE = 0x41E;         // the file is open in multi-user mode
        internal const int QB_DIALOG_SHOWING = 0x41F;               // QuickBooks shows a modal dialog
        internal const int QB_USER_NOT_LOGGED_IN = 0x421;           // the user closed QuickBooks
        internal const int QB_USER_DIDNOT_LOGIN = 0x422;            // the user declined the login
        internal const int QB_PROBLEM_RETRIEVING_QBDATA = 0x423;    // login, password or company path is wrong
    }
}
