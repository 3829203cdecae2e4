using System;
using System.Text;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

using Act.Framework.BusinessLink.Synchronization.Logging;

using QBXMLRP2Lib;

namespace QuickbooksConnector
{
    public class QuickbooksConnection : IDisposable
    {
        private Guid _debugId = Guid.NewGuid();

        RotatingTracer _tracer;
        private static bool _connected = false;
        private static DateTime _lastDisconnect = DateTime.MinValue;
        private RequestProcessor2 _rp;
        private String _ticket;
        private ResourceManager _strings;
        private ConnectingForm _connectingForm = null;
        private string _databaseName;
        private string _lastConnectedDatabase;

        internal QuickbooksConnection(string databaseName)
        {
            if (!string.IsNullOrEmpty(databaseName))
            {
                _strings = new ResourceManager("QuickbooksConnector.Properties.Resources", Assembly.GetExecutingAssembly());
                _tracer = RotatingTracer.Instance;

                _databaseName = databaseName;
            }
            else
                throw new QuickbooksConnectorException("Cannot instantiate QuickbooksConnection.  Database name invalid");
        }

        internal string ConnectedDatabaseName
        {
            get { return _lastConnectedDatabase; }
        }

        internal bool Connect()
        {
            return Connect(false);
        }
        internal bool Connect(bool showConnectingForm)
        {
            DateTime waitForDisconnect = (DateTime.Now).AddSeconds(2);
            while (_connected == true || _lastDisconnect.AddMilliseconds(1000) > DateTime.Now)
            {
                Thread.Sleep(250);
                System.Windows.Forms.Application.DoEvents();
                if (DateTime.Now > waitForDisconnect)
                    break;
            }

            bool retVal = false;

            if (string.IsNullOrEmpty(_databaseName))
            {
                throw new QuickbooksConnectorException("Unable to connect to Quickbooks.  Database name invalid");
            }

            Session.IsCanadian = false;

            if (showConnectingForm)
            {
                _connectingForm = new ConnectingForm();
                _connectingForm.Show();
                _connectingForm.BringToFront();
                _connectingForm.Refresh();
            }

            int hr = 0;
            try
            {
                _rp = new RequestProcessor2Class();

                if (_rp != null)
                {
                    OpenConnection();
                    hr = BeginSession();
                    if (!ComError.HResultFailed(hr))
                        retVal = true;
                }
            }
            finally
            {
                if (showConnectingForm)
                {        //this little stunt causes the MessageBox to show up on top in the next ShowDialog() call below
                    _connectingForm.SendToBack();
                    _connectingForm.Close();
                    _connectingForm = null;
                }
            }

            if (ComError.HResultFailed(hr))
            {
                throw new QuickbooksConnectorException("BeginSession error number " + hr, ComError.HResultCode(hr));
            }

            if (_rp == null)
            {
                throw new QuickbooksConnectorException("Can't instantiate RequestProcessor");
            }

            return retVal;
        }

        private void OpenConnection()
        {
            try
            {
                _rp.OpenConnection2("<QB_APP_ID>", "ACT!", QBXMLRPConnectionType.localQBD);
                _connected = true;
            }
            catch (COMException ex)
            {
                RotatingTracer.Instance.WriteException(ComError.FormatErrorText(ex.Message, ex.ErrorCode));
                throw new QuickbooksConnectorException(ex.Message, ex.ErrorCode);
            }
        }

        private int BeginSession()
        {
            //
            // If succeeded, the return value is a valid ticket. 
            // If failed the return value is an error code that indicates the reason for the failure. 
            // The valid error codes are -2147220472 through -2147220457. 
            // 
            // A valid ticket is a string greater than or equal to 13 characters in length. Ticket values 
            // shorter than 13 characters are error codes, thus indicating a failure. Here are the ticket error codes and their descriptions: 

            //      (brackets) indicate error names in the SDK.
            //				-2147220457 [?]  Invalid AppID
            //				-2147220456 [?]  The user does not have permission to log into the company file. [not sure]
            //				-2147220455 [QB_ERROR_WRONG_PRODUCTVERSION]  QB was not able to process the request because QB version mismatch (per fileversion identifier as described Section 5) (regardless of AppID) .
            //				-2147220454 [QB_ERROR_COMPANY_FILE_NOT_FOUND]  Company file specified by AppID was not found on disk.
            //				-2147220453 [QB_ERROR_NO_BACKUP]  QB communication error indicating to user to find and run QB and restart your application 
            //				-2147220452 [QB_ERROR_COMPANY_FILE_MIGHT_BE_CORRUPT]  A "banner" message is sent by qbw32.exe after a successful login to indicate if the file is corrupt. 
            //				-2147220451 [?]  Indicates no QB company file is currently open.
            //				-2147220450 [QB_ERROR_COULD_NOT_ACCESS]   Indicates QB company file is open under qbUserModeMultiUser, when qbFileOpenDoNotCare was specified. 
            //				-2147220449 [QB_ERROR_OPEN_FILE_DIALOG]  QB was displaying its modal file open dialog while this BeginSession call was processed. We recommend retrying to invoke BeginSession later.
            //				-2147220448 [QB_ERROR_OPEN_LOGIN_DIALOG]  QB was displaying its modal login dialog while this BeginSession call was processed. We recommend retrying to invoke BeginSession later.
            //				-2147220447 [QB_ERROR_USER_NOTLOGGEDIN]  User closed QB to end the QuickBooks session already. 
            //				-2147220446 [QB_ERROR_USER_DIDNOTLOGIN]  User clicked No of the QB login dialog to ignore the request. 
            //				-2147220445 [QB_PROBLEM_RETRIEVING_QBDATA] QB login name, password and/or the company file path is wrong. 

            //      Additionally, a pattern of HR=0x80040408 (E_FAIL) with real error info in the message box
            //			is returned by the BeginSession call when the user attempts to access a corrupt QuickBooks company data file.
            int hr = 0;
            string _hrErrorText = string.Empty;
            try
            {
                if (_connectingForm != null)
                    _connectingForm.TopMost = false;

                //unable to supress dialog box if mismatched versions - believe it's a modal stopper
                _ticket = _rp.BeginSession(_databaseName, QBFileMode.qbFileOpenDoNotCare);
                if (_connectingForm != null)
                {
                    _connectingForm.TopMost = true;
                    _connectingForm.BringToFront();
                    _connectingForm.Refresh();
                }
                _lastConnectedDatabase = _rp.GetCurrentCompanyFileName(_ticket);

                RotatingTracer.Instance.Write(string.Format("-- Begin Session --\r\n{0}\r\nTicket:  {1}\r\nDatabase:  {2}", 
                    System.DateTime.Now.ToString(), _ticket, _lastConnectedDatabase), TraceLevel.Info);
            }
            catch (COMException hrType)
            {
                RotatingTracer.Instance.WriteException(ComError.FormatErrorText(hrType.Message, hrType.ErrorCode));
                hr = hrType.ErrorCode;
                _hrErrorText = hrType.Message;
            }

            //--------
            // HANDLE ERRORS
            //--------
            if (ComError.HResultFailed(hr))
            {
                DialogResult result = DialogResult.Retry;

                string dialogMessageText;
                string dialogTitle = _strings.GetString("IDS_DIALOG_TITLE");

                //
                // Loop until BeginSession succeeds or until the user chooses not to retry
                // (the user gets to click on buttons for retry or cancel in the dialogs that come up)
                //
                while (result == DialogResult.Retry && ComError.HResultFailed(hr))
                {
                    switch (ComError.HResultCode(hr))
                    {
                        case QBConnectErr.QB_INVALID_FILE_FORMAT:
                            dialogMessageText = string.Format(_strings.GetString("IDS_INVALID_FILE_FORMAT"), _databaseName);
                            result = MessageBox.Show(null, dialogMessageText, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        case QBConnectErr.QB_NEVER_BACKED_UP:

                            dialogMessageText = string.Format(_strings.GetString("IDS_NEVER_ACCESSED"), _databaseName);
                            result = MessageBox.Show(null, dialogMessageText, dialogTitle, MessageBoxButtons.RetryCancel);
                            break;
                        case QBConnectErr.QB_PROBLEM_RETRIEVING_QBDATA:

                            dialogMessageText = string.Format(_strings.GetString("IDS_DIFFERENT_COMPANY_OPEN"));
                            result = MessageBox.Show(null, dialogMessageText, dialogTitle, MessageBoxButtons.RetryCancel);
                            break;
                        case QBConnectErr.QB_USER_DIDNOT_LOGIN:
                        case QBConnectErr.QB_USER_NOT_LOGGED_IN:
                        case QBConnectErr.QB_NO_COMPANY_OPEN:
                        case QBConnectErr.QB_QBAUTH_DENIED:

                            dialogMessageText = string.Format(_strings.GetString("IDS_CANT_AUTO_LOGIN"));
                            result = MessageBox.Show(null, dialogMessageText, dialogTitle, MessageBoxButtons.RetryCancel);
                            break;
                        case QBConnectErr.QB_DIALOG_SHOWING:

                            dialogMessageText = string.Format(_strings.GetString("IDS_MODAL_SHOWING"));
                            result = MessageBox.Show(null, dialogMessageText, dialogTitle, MessageBoxButtons.RetryCancel);
                            break;
                        case QBConnectErr.QB_NEED_SINGLEUSER_MODE:

                            dialogMessageText = string.Format(_strings.GetString("IDS_OPEN_SINGLEUSER"), _databaseName);
                            result = MessageBox.Show(null, dialogMessageText, dialogTitle, MessageBoxButtons.RetryCancel);
                            break;
                        case QBConnectErr.QB_COULD_NOT_ACCESS:

                            dialogMessageText = string.Format(_strings.GetString("IDS_DENIED_ACCESS"), _databaseName);
                            result = MessageBox.Show(null, dialogMessageText, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        default:

                            dialogMessageText = _strings.GetString("IDS_DEFAULT_CONNECT_ERROR") + "\r\n" + _hrErrorText +
                                "\r\n If you are trying to set up a link between ACT! and QuickBooks, you must first " +
                                "open QuickBooks, and then ACT!.  You must keep QuickBooks open until the link setup is complete.";
                            MessageBox.Show(null, dialogMessageText, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            result = DialogResult.Cancel;
                            break;
                    }

                    //
                    // Retry 
                    //
                    if (result == DialogResult.Retry)
                    {
                        try
                        {
                            hr = BeginSession();
                            if (ComError.HResultFailed(hr))
                                return hr;
                        }
                        catch (COMException hrType)
                        {
                            RotatingTracer.Instance.WriteException(ComError.FormatErrorText(hrType.Message, hrType.ErrorCode));
                            hr = hrType.ErrorCode;
                        }
                    }
                }

                //
                // Can't connect, release the session object
                //
                if (ComError.HResultFailed(hr))
                {
                    try
                    {
                        _rp.CloseConnection();
                        _rp = null;
                    }
                    catch (COMException ex)
                    {
                        _rp = null;
                        hr = ex.ErrorCode;
                    }
                }
            }
            else
            {
                Array versions = _rp.get_QBXMLVersionsForSession(_ticket);
                for (int i = 0; i < versions.Length; i++)
                {
                    if (versions.GetValue(i).ToString().Contains("CA"))
                    {
                        Session.IsCanadian = true;
                        break;
                    }
                }
            }

            return hr;
        }

        public void Disconnect()
        {
            RotatingTracer.Instance.Write("Session Disconnecting", TraceLevel.Info);
            QuickbooksConnectorException disconnectError = null;

            if (_rp != null)
            {
                if (!string.IsNullOrEmpty(_ticket))
                {
                    try
                    {
                        _rp.EndSession(_ticket);
                        RotatingTracer.Instance.Write(string.Format("== Session ended ==\r\n{0}\r\nTicket:  {1}\r\nDatabase:  {2}", 
                            System.DateTime.Now.ToString(), _ticket, _lastConnectedDatabase), TraceLevel.Info);
                    }
                    catch (COMException ex)
                    {
                        RotatingTracer.Instance.WriteException(ComError.FormatErrorText(ex.Message, ex.ErrorCode));
                        disconnectError = new QuickbooksConnectorException(ex.Message, ex.ErrorCode);
                    }
                }

                try
                {
                    _rp.CloseConnection();
                    RotatingTracer.Instance.Write("Connection closed", TraceLevel.Info);
                }
                catch (COMException ex)
                {
                    RotatingTracer.Instance.WriteException(ComError.FormatErrorText(ex.Message, ex.ErrorCode));
                    if (disconnectError == null)
                        disconnectError = new QuickbooksConnectorException(ex.Message, ex.ErrorCode);
                }
            }
            _rp = null;
            _ticket = string.Empty;
            _lastConnectedDatabase = string.Empty;
            _connected = false;
            _lastDisconnect = DateTime.Now;

            if (disconnectError != null)
                throw disconnectError;
        }

        public string ProcessRequest(string requestXml)
        {
            if (string.IsNullOrEmpty(_ticket))
            {
                throw new QuickbooksConnectorException("Unable to process request.  Not connected to Quickbooks");
            }
            try
            {
                return _rp.ProcessRequest(_ticket, requestXml);
            }
            catch (COMException ex)
            {
                RotatingTracer.Instance.WriteException(ex.Message);
            }
            return string.Empty;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            RotatingTracer.Instance.Write("Connection.Dispose() called", TraceLevel.Info);
        }

        #endregion IDisposable Members


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //
                // Dispose all the managed resources
                //
                Disconnect();
            }
        }
    }
}
