/*
 * Connects this plugin to a front-office messaging sink that is loaded by reflection, and answers
 * its messages against the back-office session. Init loads the messaging assembly and subscribes
 * OnReceiveMessage to the sink's event. It then builds name-to-value tables of message IDs and
 * resource files, which every later call relies on. OnReceiveMessage switches on the incoming
 * MessageID string, fills or replaces the message Content, and writes a reply MessageID back onto
 * the message object. The static PostMessage path goes the other way: it wraps an XML document in
 * a sink message and posts it through the static instance set by the constructor. It then maps the
 * reply name back to a number. The session is shared with ActivityInterface, and the export and
 * transaction-status state is carried between messages in fields.
 */
using System;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using QuickbooksConnector.ActivityInterface;
using System.Reflection;
using System.IO;
using QuickbooksConnector.Requests;
using Microsoft.Win32;
using Act.Framework.BusinessLink.Synchronization.Logging;

namespace QuickbooksConnector
{
    public class Messages
    {
        #region fields

        /// <summary>
        /// Owning plugin; only used here to reach the host application's status bar while tab
        /// content is fetched.
        /// </summary>
        QuickbooksPlugin _parent = null;

        /// <summary>
        /// Reflection handles filled by SubscribeToMessageSink; the sink object and its type are
        /// reused later to post messages and to look up OnPostMessageToFrontOffice.
        /// </summary>
        public object sinkEvent = null;
        public Type sinkEventType = null;
        public Assembly sinkHelper = null;
        public EventInfo handlerEvent = null;
        public Type handlerDelegate = null;
        public MethodInfo localMethod = null;
        public Delegate localDelegate = null;
        public MethodInfo addHandler = null;
        /// <summary>
        /// Shared scratch handles: InitializeMessageEnum sets these first, and
        /// InitializeXmlResources then overwrites them with the resource-files type.
        /// </summary>
        public Type enumList = null;
        public Object enumObject = null;
        /// <summary>
        /// Maps each public static field name of the sink's message enum type to its value; static
        /// so CreateMessage can translate reply names without an instance.
        /// </summary>
        public static Hashtable msgEnum = null;
        /// <summary>
        /// Instance of the sink's resource type and the table of its resource-file names, used by
        /// GetResourcedDoc and GetTransactionTemplate.
        /// </summary>
        public object resourceEvent = null;
        public Type resourceEventType = null;
        public Hashtable msgResourceEnum = null;
        public XmlDocument Acks;
        /// <summary>
        /// Holds the document produced by the last SEND_TRANSACTIONS_TO_BACK_OFFICE, so that
        /// GET_BACK_OFFICE_TRANSACTION_STATUS can hand it back later.
        /// </summary>
        public XmlDocument Status;
        /// <summary>
        /// Connection properties for a user
        /// </summary>
        private Session _session;

        /// <summary>
        /// Read-only view of the static message-name table; it stays null until
        /// InitializeMessageEnum has run.
        /// </summary>
        public static Hashtable MessageIDs
        {
            get { return msgEnum; }
        }

        /// <summary>
        /// The most recently constructed Messages; the static PostMessage and CreateMessage calls
        /// go through it to reach the sink.
        /// </summary>
        public static Messages instance = null;

        private string _assemblyPath = string.Empty;
        private string UserID = string.Empty;
        private string PassWord = string.Empty;
        private string ConnectionString = string.Empty;

        #endregion fields

        /// <summary>
        /// Export in progress; kept across GET_RECORDS_FROM_BACKOFFICE messages until it reports
        /// DONE, so records can be returned over several calls.
        /// </summary>
        private ExportCustomersAndVendors ecav = null;

        #region Constructor

        /// <summary>
        /// Creates a fresh session and publishes both this object and the session statically, so
        /// static message creation and ActivityInterface see the same state.
        /// </summary>
        public Messages(QuickbooksPlugin Parent)
        {
            _parent = Parent;
            _session = new Session();
            instance = this;
            ActivityInterface.ActivityInterface.Session = _session;
        }

        public Session Session
        {
            get { return _session; }
        }

        #endregion Constructor

        #region Initialization

        /// <summary>
        /// Order matters: the subscription loads sinkHelper, and both table builders read types
        /// from that assembly.
        /// </summary>
        public void Init()
        {
            SubscribeToMessageSink();
            InitializeMessageEnum();
            InitializeXmlResources();
        }

        /// <summary>
        /// Finds the install folder in the local-machine registry and loads the messaging assembly
        /// from it. It then creates the sink for this plugin's ID and binds OnReceiveMessage to the
        /// sink's event through its add accessor.
        /// </summary>
        private void SubscribeToMessageSink()
        {
            try
            {
                // When the key or its InstallPath value is absent, installPath stays empty and the
                // assembly path becomes relative.
                RegistryKey installKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\\\ACT\\\\Install");
                string installPath = "";
                if (installKey != null && installKey.GetValue("InstallPath") != null)
                    installPath = installKey.GetValue("InstallPath").ToString();
                if (installKey != null)
                    installKey.Close();

                string AssemblyPath = installPath + "\\Act.Framework.BusinessLink.Messaging.dll";

                // Load the ACT! message sync dll
                sinkHelper = Assembly.LoadFrom(AssemblyPath);
                string sinkEventTypeName = "Act.Framework.BusinessLink.Messaging.SinkEvent";

                // Get the type that represents the factory class that returns
                // an instance of the sink helper
                sinkEventType = sinkHelper.GetType(sinkEventTypeName);
                if (null == sinkEventType)
                {
                    throw new QuickbooksConnectorException("SinkMessage is null");
                }

                // The plugin ID is passed as a string, and non-public constructors are allowed,
                // because the sink is built by reflection.
                sinkEvent = Activator.CreateInstance(sinkEventType, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { QuickbooksPlugin.PLUGIN_ID.ToString() }, null);

				handlerEvent = sinkEventType.GetEvent("ACTBusinessMessageEventHandler");

                // now we get the Delegate part of it
                handlerDelegate = handlerEvent.EventHandlerType;

                // get a reference to the MethodInfo object for the local method we want to call
                localMethod = typeof(Messages).GetMethod("OnReceiveMessage", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);

                // create a new delegate using our eventHandler
                localDelegate = Delegate.CreateDelegate(handlerDelegate, this, localMethod);

                // get the AddEventHandler method to make us an event handler
                addHandler = handlerEvent.GetAddMethod();

                // finally, add an event handler
                addHandler.Invoke(sinkEvent, new object[] { localDelegate });
            }
            catch (Exception ex)
            {
                RotatingTracer.Instance.WriteException(ex.Message);
                // Only the message survives the rethrow; the inner stack trace is written to the
                // tracer first.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds msgEnum by reading every public static field of the message enum type; each field
        /// name becomes a key that is mapped to its boxed value.
        /// </summary>
        private void InitializeMessageEnum()
        {
            try
            {
                string enumTypeName = "Act.Framework.BusinessLink.Messaging.BusinessMessageEnum";
                enumList = sinkHelper.GetType(enumTypeName);
                enumObject = Activator.CreateInstance(enumList);
                FieldInfo[] FI = enumList.GetFields(BindingFlags.Static | BindingFlags.Public);
                msgEnum = new Hashtable();
                for (int i = 0; i < FI.Length; i++)
                    msgEnum.Add(FI[i].Name, FI[i].GetValue(null));
            }
            catch (Exception ex)
            {
                RotatingTracer.Instance.WriteException(ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Creates the sink's resource object and builds msgResourceEnum from the public static
        /// fields of the resource-files type. GetResourcedDoc relies on both.
        /// </summary>
        public void InitializeXmlResources()
        {
            try
            {
                string resourceTypeName = "Act.Framework.BusinessLink.Messaging.Resources";
                resourceEventType = sinkHelper.GetType(resourceTypeName);
                // Passing true lets Activator use a non-public parameterless constructor.
                resourceEvent = Activator.CreateInstance(resourceEventType, true);

                string resourceFilesTypeName = "Act.Framework.BusinessLink.Messaging.ResourceFiles";
                enumList = sinkHelper.GetType(resourceFilesTypeName);
                enumObject = Activator.CreateInstance(enumList);
                FieldInfo[] FI = enumList.GetFields(BindingFlags.Static | BindingFlags.Public);
                msgResourceEnum = new Hashtable();
                for (int i = 0; i < FI.Length; i++)
                    msgResourceEnum.Add(FI[i].Name, FI[i].GetValue(null));
            }
            catch (Exception ex)
            {
                RotatingTracer.Instance.WriteException(ex.Message);
                throw new Exception(ex.Message);
            }
        }

        #endregion Initialization

        #region Message Creation

        /// <param name="info">a MethodInfo to have the UI for the corresponding connector called</param>
        /// <param name="messageID">the number of the message you want to send to the connector's UI</param>
        /// <param name="doc">the xml to be sent to the connector's UI</param>
        /// <param name="clsid">the unique id that identifies the connector</param>
        public static bool PostMessage(ref MethodInfo info, int messageID, ref XmlDocument doc, string clsid, ref Object args, int expectedReturn)
        {
            // True only when the reply's message number equals expectedReturn; any failure inside
            // CreateMessage yields the ERROR_RETURN value instead.
            return (CreateMessage(ref info, messageID, ref doc, clsid, ref args) == expectedReturn);
        }

        /// <param name="info">a MethodInfo to have the UI for the corresponding connector called</param>
        /// <param name="messageID">the number of the message you want to send to the connector's UI</param>
        /// <param name="doc">the xml to be sent to the connector's UI</param>
        /// <param name="clsid">the unique id that identifies the connector</param>
        public static bool PostMessage(ref MethodInfo info, int messageID, ref XmlDocument doc, string clsid, int expectedReturn)
        {
            // Overload for callers that do not need the created sink message back.
            Object nullObject = null;
            return (CreateMessage(ref info, messageID, ref doc, clsid, ref nullObject) == expectedReturn);
        }

        /// <summary>
        /// Builds a sink message from the static instance, info, messageID, doc and clsid, and
        /// posts it synchronously to the front office. It then reads the reply back from the same
        /// object: doc and info are replaced by its Content and MethodToCall. The reply MessageID
        /// name is looked up in msgEnum to give the returned number. Init must have run on instance
        /// first.
        /// </summary>
        private static int CreateMessage(ref MethodInfo info, int messageID, ref XmlDocument doc, string clsid, ref Object args)
        {
            Object msg = null;
            string returnMsg = "RETURN_ERROR";

            try
            {
                string messageClassName = "Act.Framework.BusinessLink.Messaging.SinkMessage";

                // create the SinkMessage object
                Type messageClassType = Messages.instance.sinkHelper.GetType(messageClassName);
                // args receives the message object itself, so callers of the first PostMessage
                // overload can inspect it after the call.
                args = msg = Activator.CreateInstance(messageClassType, new Object[] { Messages.instance, info, messageID, doc, clsid });

                // send the sinkmessage to the front office via the sink object
                string methodName = "OnPostMessageToFrontOffice";
                object[] methodParams = new Object[] { msg };
                MethodInfo OnPostMessageToFrontOffice = Messages.instance.sinkEventType.GetMethod(methodName);
                // The front office handles the message during this call and writes its answer into
                // the message's properties.
                OnPostMessageToFrontOffice.Invoke(Messages.instance.sinkEvent, methodParams);
                Type t = msg.GetType();
                PropertyInfo pi = t.GetProperty("MessageID");

                returnMsg = (string)pi.GetValue(msg, null);
                pi = t.GetProperty("Content");
                doc = (XmlDocument)pi.GetValue(msg, null);

                pi = t.GetProperty("MethodToCall");
                info = (MethodInfo)pi.GetValue(msg, null);
            }
            catch (Exception ex)
            {
                string NoStackTrace = ex.ToString() + "\r\n";
                StackFrame frame = new StackFrame(1, true);
                System.Reflection.MethodBase method = frame.GetMethod();
                string fname = frame.GetFileName();
                if (fname == null)
                    fname = "unknown";
                NoStackTrace += String.Format("from {0}.{1}() in {2}:line {3}", method.DeclaringType.FullName, method.Name, frame.GetFileName(), frame.GetFileLineNumber());
                RotatingTracer.Instance.WriteException(ex.Message);
                // Any reflection or posting failure is logged and reported as the ERROR_RETURN
                // number rather than thrown.
                return (int)msgEnum["ERROR_RETURN"];
            }

            return (int)msgEnum[returnMsg];
        }
        #endregion Message Creation

        #region Message Processing

        /// <summary>
        /// Handler bound to the sink event. It switches on the MessageID string and answers each
        /// request by setting MessageID to a reply name, and usually Content to a result document.
        /// The reply name is taken from the enum value's ToString. Unknown IDs leave the message
        /// unchanged. Failures are logged and rethrown as QuickbooksConnectorException.
        /// </summary>
        public void OnReceiveMessage(object sender, object args)
        {
            try
            {
                // Re-create the session if it was closed while the application stayed open.
                if (_session == null)
                {
                    // LogOff nulls the session, so it is rebuilt here and republished to
                    // ActivityInterface before any case uses it.
                    _session = new Session();
                    ActivityInterface.ActivityInterface.Session = _session;
                }

                Type t = args.GetType();

                PropertyInfo pi = t.GetProperty("MessageID");
                string MessageID = (string)pi.GetValue(args, null);

                pi = t.GetProperty("Content");
                XmlDocument doc = (XmlDocument)pi.GetValue(args, null);

                // pi points at MessageID again; each case writes its reply ID through it before
                // switching pi to Content.
                pi = t.GetProperty("MessageID");

                switch (MessageID)
                {
                    case "GET_FIELDMAPPING":
                        GetSchema(ref doc);
                        pi.SetValue(args, ((Enum)msgEnum["RETURN_FIELDMAPPING"]).ToString(), null);
                        pi = t.GetProperty("Content");
                        pi.SetValue(args, doc, null);
                        break;

                    case "GET_CONNECTOR_INFO":
                        // GetConnectorInfo returns either RETURN_CONNECTOR_INFO or RETURN_ERROR,
                        // and that name is looked up in msgEnum as the reply.
                        string RetVal = GetConnectorInfo(ref doc);

                        pi.SetValue(args, ((Enum)msgEnum[RetVal]).ToString(), null);
                        pi = t.GetProperty("Content");
                        pi.SetValue(args, doc, null);
                        break;

                    case "GET_CONNECTION_INFO":
                        string ConnectionInfo = GetConnectionInfo(ref doc);
                        pi.SetValue(args, ((Enum)msgEnum[ConnectionInfo]).ToString(), null);
                        pi = t.GetProperty("Content");
                        pi.SetValue(args, doc, null);
                        break;

                    case "SEND_DISCONNECT_TO_BACKOFFICE":
                        LogOff();
                        pi.SetValue(args, ((Enum)msgEnum["BACKOFFICE_DISCONNECTED"]).ToString(), null);
                        break;

                    case "SEND_CONNECT_TO_BACKOFFICE":
                        // Logon returning false sends ERROR_RETURN, but the submitted document
                        // still goes back as Content.
                        if (Logon(doc))
                            pi.SetValue(args, ((Enum)msgEnum["BACKOFFICE_ONLINE"]).ToString(), null);
                        else
                            pi.SetValue(args, ((Enum)msgEnum["ERROR_RETURN"]).ToString(), null);
                        pi = t.GetProperty("Content");
                        pi.SetValue(args, doc, null);
                        break;

                    // Answers online unconditionally; no session check is made here.
                    case "CHECK_BACKOFFICE_ONLINE_STATUS":
                        pi.SetValue(args, ((Enum)msgEnum["BACKOFFICE_ONLINE"]).ToString(), null);
                        break;

                    case "SET_BATCHSIZE_HINT":
                        pi.SetValue(args, ((Enum)msgEnum["RETURN_BATCH_SIZE"]).ToString(), null);
                        pi = t.GetProperty("Content");
                        SetBatchSize(ref doc);
                        pi.SetValue(args, doc, null);
                        break;

                    case "GET_RECORDS_FROM_BACKOFFICE":
                        pi.SetValue(args, ((Enum)msgEnum["RETURN_RECORDS_TO_FRONTOFFICE"]).ToString(), null);

                        pi = t.GetProperty("Content");
                        // A new export starts only when none is pending; an unfinished one
                        // continues from where the last message left off.
                        if (ecav == null)
                            ecav = new ExportCustomersAndVendors(_session);

                        ecav.GetBackOfficeRecords(ref doc);
                        pi.SetValue(args, doc, null);

                        // Dropping the finished export makes the next request start from the
                        // beginning.
                        if (ecav.Status == "DONE")
                            ecav = null;

                        break;

                    case "SEND_TRANSACTIONS_TO_BACK_OFFICE":
                        pi.SetValue(args, ((Enum)msgEnum["BACKOFFICE_ACK_ADD"]).ToString(), null);
                        pi = t.GetProperty("Content");
                        AddModifyRecord amr = new AddModifyRecord(_session);
                        doc = amr.ProcessIncomingRecords(this, doc);
                        // Saved for a later GET_BACK_OFFICE_TRANSACTION_STATUS message, which
                        // returns this same document.
                        Status = doc;
                        pi.SetValue(args, doc, null);
                        break;

                    case "GET_TRANSACTIONS_FROM_BACKOFFICE":
                        pi.SetValue(args, ((Enum)msgEnum["BACKOFFICE_SENT_TRANSACTIONS"]).ToString(), null);
                        pi = t.GetProperty("Content");
                        AddModifyRecord amrOut = new AddModifyRecord(_session);
                        doc = amrOut.ProcessOutgoingRecords(this, doc);
                        pi.SetValue(args, doc, null);
                        break;

                    case "GET_BACK_OFFICE_TRANSACTION_STATUS":
                        pi.SetValue(args, ((Enum)msgEnum["BACK_OFFICE_TRANSACTION_STATUS_SENT"]).ToString(), null);
                        pi = t.GetProperty("Content");
                        // Returns whatever the last incoming-transaction batch produced; the value
                        // is still null if no such batch has run since construction.
                        doc = Status;
                        pi.SetValue(args, doc, null);
                        break;

                    case "GET_XML_PACKET_FROM_BACK_OFFICE":
                        pi.SetValue(args, ((Enum)msgEnum["RETURN_XML_PACKET_TO_FRONT_OFFICE"]).ToString(), null);
                        // Content is not reassigned here: GetTabContent appends its Record to the
                        // existing doc instead of replacing it.
                        GetTabContent(ref doc);
                        break;

                    // Picks a UI method on this class from the request's root element: Connection,
                    // Import, or Transactions with an Action attribute. An unmatched request
                    // returns a null method. CallingAssembly is set to this, so the front office
                    // can invoke the method on this instance.
                    case "GET_BACK_OFFICE_UI_METHOD":
                        pi.SetValue(args, ((Enum)msgEnum["RETURN_BACK_OFFICE_UI_METHOD"]).ToString(), null);
                        pi = t.GetProperty("MethodToCall");
                        MethodInfo mi = null;

                        if (doc.SelectSingleNode("Connection") != null)
                            mi = this.GetType().GetMethod("ShowDatabaseLogon");
                        else if (doc.SelectSingleNode("Import") != null)
                            mi = this.GetType().GetMethod("ShowPreImportFilter");
                        else if (doc.SelectSingleNode("Transactions") != null)
                        {
                            XmlNode Transactions = doc.SelectSingleNode("Transactions");
                            // A missing Action attribute leaves Action null, so no Transactions
                            // method is chosen.
                            string Action = Transactions.Attributes.GetNamedItem("Action") != null ? Transactions.Attributes.GetNamedItem("Action").InnerText : null;

                            if (Action != null)
                            {
                                if (Action == "ReLink") mi = this.GetType().GetMethod("ShowRelinkDialog");
                                if (Action == "MassLink") mi = this.GetType().GetMethod("ShowMassLinkDialog");
                                if (Action == "GetCustomerCount") mi = this.GetType().GetMethod("GetCustomerCount");
                            }
                        }

                        pi.SetValue(args, mi, null);

                        pi = t.GetProperty("CallingAssembly");
                        pi.SetValue(args, this, null);

                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                RotatingTracer.Instance.WriteException(ex.Message);
                throw new QuickbooksConnectorException(ex.Message);
            }
        }
        #region Processors

        /// <summary>
        /// Sends a customer query that asks only for the item count and parses the matching
        /// response. It then writes the count into the first info element of xmlDoc. Any failure
        /// along the way, including a missing info node, returns Abort.
        /// </summary>
        public DialogResult GetCustomerCount(ref XmlDocument xmlDoc)
        {
            CustomerQueryRq customerQueryRq;
            Request request;
            ResponseHandler responseHandler;
            CustomerQueryRs customerQueryRs;
            DialogResult result;

            try
            {
                customerQueryRq = new CustomerQueryRq();
                customerQueryRq.ItemCountOnly = true;

                request = new Request(customerQueryRq);
                responseHandler = new ResponseHandler(_session.ProcessRequest(request.GetXml()));

                customerQueryRs = new CustomerQueryRs();
                customerQueryRs.Deserialize(responseHandler.LocateResponse(ResponseType.CustomerQueryRs));

                xmlDoc.SelectSingleNode("//info").InnerText = customerQueryRs.ReturnedCount.ToString();

                result = DialogResult.OK;
            }
            catch
            {
                result = DialogResult.Abort;
            }

            return result;
        }

        /// <summary>
        /// GetSchema method is used to load the ServiceDescription.xml manifest resource of this assembly
        /// into the QB connector XML.
        /// </summary>
        /// <param name="doc">This param is used to store the returned resource file load.</param>
        protected void GetSchema(ref XmlDocument doc)
        {
            // Reads the ServiceDescription.xml embedded in this assembly and replaces doc with it.
            // A missing resource gives a null stream, which the finally block turns into an
            // ArgumentException.
            Stream resourceStream = null;

            Assembly executionAssembly = Assembly.GetExecutingAssembly();
            string[] mani = executionAssembly.GetManifestResourceNames();

            try
            {
                resourceStream = executionAssembly.GetManifestResourceStream("QuickbooksConnector.ServiceDescription.xml");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (resourceStream == null)
                {
                    throw new ArgumentException("Failed to locate resource");
                }
            }

            doc = GetDocumentFromStream(resourceStream);
        }

        /// <summary>
        /// GetDocumentFromStream method is used to create the return result of the GetSchema method.  This method
        /// retrieves the resource stream from the GetSchema method and creates an XmlTextReader object to load XML
        /// into the XmlDocument.
        /// </summary>
        /// <param name="memorySteam">This param contains the resource file load.</param>
        /// <returns>XmlDocument</returns>
        private XmlDocument GetDocumentFromStream(Stream memorySteam)
        {
            // Parses the stream through an XmlTextReader and closes the reader and then the
            // stream, whether or not the load succeeds.
            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                XmlTextReader xtr = null;
                try
                {
                    xtr = new XmlTextReader(memorySteam);
                    xmlDoc.Load(xtr);
                }
                finally
                {
                    if (xtr != null)
                    {
                        xtr.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                memorySteam.Close();
            }

            return xmlDoc;
        }

        /// <summary>
        /// Fills the identity and release nodes of the given connector document, then sets
        /// ADDITIONALDISPLAYINFO to a formatted text block wrapped in CDATA. A missing node throws
        /// and gives RETURN_ERROR, but edits made before that point stay in the document.
        /// </summary>
        protected string GetConnectorInfo(ref XmlDocument connectorInfo)
        {
            string myMessageID = "RETURN_CONNECTOR_INFO";

            try
            {
                XmlNode ci = connectorInfo.SelectSingleNode("Connector/ConnectorInformation");
                ci.SelectSingleNode("CONNECTORID").InnerText = QuickbooksPlugin.PLUGIN_ID.ToString();
                ci.SelectSingleNode("CONNECTORTYPE").InnerText = "ERP";
                ci.SelectSingleNode("HELP-FILE").InnerText = "Account.chm";
                ci.SelectSingleNode("PRODUCT-NAME").InnerXml = "QuickBooks";
                ci.SelectSingleNode("VENDOR").InnerXml = "Intuit";

                ci = connectorInfo.SelectSingleNode("Connector/ReleaseInformation");
                ci.SelectSingleNode("VERSION").InnerXml = "4.0";
                ci.SelectSingleNode("RELEASE").InnerXml = "";

                // Escaped backslashes put literal formatting control words into the text; the
                // CDATA wrapper keeps them from being parsed as XML.
                string warningMessage = "<![CDATA[\\deftab1080 \\tx1080 \\sl1000 Connector:\\tab \\b ACT! Link for use with QuickBooks 4.0\\b0\\par\n";
                warningMessage += "Provider:\\tab \\b Northwind Systems Ltd™ \\b0\\par\n";
                warningMessage += "Version:\\tab \\b 4.0 \\b0\\par\n";
                warningMessage += "\\deftab1080 \\tx1080 \\sl1000 Program:\\tab \\b QuickBooks Pro 2008 or QuickBooks Premier 2008\\b0\\par\n";
                warningMessage += "]]>";
                ci = connectorInfo.SelectSingleNode("Connector");
                ci.SelectSingleNode("ADDITIONALDISPLAYINFO").InnerXml = warningMessage;

            }
            catch (Exception ex)
            {
                RotatingTracer.Instance.WriteException(ex.Message);
                myMessageID = "RETURN_ERROR";
            }

            return myMessageID;
        }

        /// <summary>
        /// Copies the session's database name into the DATABASE and CONNECTION_STRING nodes; a
        /// missing node gives RETURN_ERROR instead of throwing.
        /// </summary>
        protected string GetConnectionInfo(ref XmlDocument connectorInfo)
        {
            string myMessageID = "RETURN_CONNECTION_INFO";

            try
            {
                XmlNode connectionInformation = connectorInfo.SelectSingleNode("Connection/ConnectionInformation");
                connectionInformation.SelectSingleNode("DATABASE").InnerText = Session.DatabaseName;
                connectionInformation.SelectSingleNode("CONNECTION_STRING").InnerText = Session.DatabaseName;
            }
            catch (Exception ex)
            {
                RotatingTracer.Instance.WriteException(ex.Message);
                myMessageID = "RETURN_ERROR";
            }

            return myMessageID;

        }

        /// <summary>
        /// Dropping the session ends the connection from this class's side; the next message
        /// handled by OnReceiveMessage creates a new one.
        /// </summary>
        public void LogOff()
        {
            _session = null;
        }

        /// <summary>
        /// Reads the connection string and the PARM4 flag from the document, then initialises the
        /// session. Only an exact "false" in PARM4 selects single-user mode; any other value keeps
        /// multi-user. An empty string returns false without touching the session. A missing node
        /// or attribute is logged and also returns false.
        /// </summary>
        public bool Logon(XmlDocument doc)
        {
            bool result = false;

            try
            {
                XmlNode connectionInformation = doc.SelectSingleNode("Connection/ConnectionInformation");
                XmlNode root = connectionInformation.SelectSingleNode("CONNECTION_STRING");

                bool MultiUserMode = true;

                if (doc.SelectSingleNode("//CONNECTION_STRING_PARMS").Attributes["PARM4"].Value == "false")
                {
                    MultiUserMode = false;
                }

                string connectionString = root.InnerText;
                if (connectionString.Length > 0)
                {
                    // if no sessions exist, create one
                    if (_session == null)
                    {
                        _session = new Session();
                        ActivityInterface.ActivityInterface.Session = _session;
                    }

                    // Session.Init is reached only for a non-empty string; a session removed by
                    // LogOff is recreated just before.
                    _session.Init(connectionString, MultiUserMode);

                    result = true;
                }
            }
            catch (Exception ex)
            {
                RotatingTracer.Instance.WriteException(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Replaces doc with the sink's TRANSACTION_TEMPLATE resource document;
        /// InitializeXmlResources must have run first.
        /// </summary>
        public void GetTransactionTemplate(ref XmlDocument doc)
        {
            doc = GetResourcedDoc((int)msgResourceEnum["TRANSACTION_TEMPLATE"]);
        }

        /// <summary>
        /// Calls the sink resource object's GetResourcedDoc through reflection, passing the
        /// resource-file number taken from msgResourceEnum.
        /// </summary>
        public XmlDocument GetResourcedDoc(int fileEnum)
        {
            string methodName = "GetResourcedDoc";
            object[] methodParams = new Object[] { fileEnum };
            MethodInfo GetResourcedDoc = resourceEventType.GetMethod(methodName);
            XmlDocument doc = (XmlDocument)GetResourcedDoc.Invoke(resourceEvent, methodParams);
            return doc;
        }

        /// <summary>
        /// Sets the batch size hint in the document
        /// </summary>
        /// <param name="doc"></param>
        private void SetBatchSize(ref XmlDocument doc)
        {
            // A document without a BatchSize/Records node is left unchanged.
            XmlNode root = doc.SelectSingleNode("BatchSize/Records");
            if (root != null)
            {
                root.InnerText = System.Convert.ToString(1000);
            }
        }

        /// <summary>
        /// Reads the record ID, type, URL and post data from the request's Record attributes; the
        /// type defaults to Customer. It then appends rendered HTML to the document while the
        /// status bar shows progress. On any failure it retries once with the URL set to Home. If
        /// the retry also fails, the first exception is logged and an error appears in the status
        /// bar.
        /// </summary>
        public void GetTabContent(ref XmlDocument doc)
        {
            string recordId = string.Empty;
            string recordType = "Customer";
            string url = string.Empty;
            string postData = string.Empty;
            bool Deleted = false;

            XmlNode root = doc.SelectSingleNode("HTMLContent/Parms/Identity/info/Record");

            try
            {
                _parent.ActApplication.StatusBarTextCenter = "Retrieving data from Quickbooks...";
                if (root.Attributes.GetNamedItem("RecordID") != null)
                    recordId = root.Attributes.GetNamedItem("RecordID").InnerText;
                if (root.Attributes.GetNamedItem("Type") != null)
                    recordType = root.Attributes.GetNamedItem("Type").InnerText;
                if (root.Attributes.GetNamedItem("URL") != null)
                    url = root.Attributes.GetNamedItem("URL").InnerText;
                if (root.Attributes.GetNamedItem("PostData") != null)
                    postData = root.Attributes.GetNamedItem("PostData").InnerText;

                GetHtml(doc, recordId, recordType, url, postData, ref Deleted, ref root);

                _parent.ActApplication.StatusBarTextCenter = string.Empty;

            }
            catch (Exception ex)
            {
                try
                {
                    url = "Home";
                    GetHtml(doc, recordId, recordType, url, postData, ref Deleted, ref root);
                    _parent.ActApplication.StatusBarTextCenter = string.Empty;
                }
                catch (Exception)
                {
                    RotatingTracer.Instance.WriteException(ex.Message);
                    _parent.ActApplication.StatusBarTextCenter = "Error retrieving data from Quickbooks.";
                }
            }
        }

        /// <summary>
        /// Uses the linked-record page when both an ID and a type are present, and the no-link page
        /// otherwise. Because the type defaults to Customer, the ID alone normally decides. The
        /// result is appended as a CDATA Record under HTMLContent/Records, and root is redirected
        /// to that Records node.
        /// </summary>
        private void GetHtml(XmlDocument doc, string recordId, string recordType, string url, string postData, ref bool isDeleted, ref XmlNode root)
        {
            string content;
            if (!string.IsNullOrEmpty(recordId) && !string.IsNullOrEmpty(recordType))
            {
                LinkTab tab = new LinkTab(recordType, recordId, _session);
                content = tab.GetPage(url, postData, ref isDeleted);
            }
            else
            {
                content = TabContentNoLink();
            }
            root = doc.SelectSingleNode("HTMLContent/Records");
            XmlElement record = doc.CreateElement("Record");
            record.InnerXml = string.Format("<![CDATA[{0}]]>", content);
            root.AppendChild(record);
        }

        /// <summary>
        /// Loads the IDS_NO_LINK text from this assembly's resources and wraps it in the tab's HTML
        /// page.
        /// </summary>
        private string TabContentNoLink()
        {
            System.Resources.ResourceManager mgr = new System.Resources.ResourceManager("QuickbooksConnector.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
            string content = mgr.GetString("IDS_NO_LINK");
            return TabContentHtml(content);
        }

        /// <summary>
        /// Builds a complete standalone HTML page with inline styles and a header row. The icon
        /// path is taken from the application base directory, and the message is inserted as-is
        /// into the header cell.
        /// </summary>
        private string TabContentHtml(string message)
        {
            StringBuilder sb = new StringBuilder("<html><head><title></title>\n");

            sb.Append("<style type=\"text/css\">\n");
            sb.Append("<!--\n");

            sb.Append("BODY\n");
            sb.Append("{\n");
            sb.Append("    FONT-FAMILY: Verdana, Arial, Helvetica;\n");
            sb.Append("    FONT-SIZE: 8pt;\n");
            sb.Append("    COLOR: black;\n");
            sb.Append("    BACKGROUND-COLOR: #F4F5FB;\n");
            sb.Append("}\n");
            sb.Append(".TableHeader\n");
            sb.Append("{\n");
            sb.Append("    FONT-FAMILY: Verdana, Arial, Helvetica;\n");
            sb.Append("    FONT-SIZE: 8pt;\n");
            sb.Append("    FONT-WEIGHT: Bold;\n");
            sb.Append("    TEXT-ALIGN: Left;\n");
            sb.Append("    COLOR: white;\n");
            sb.Append("    BACKGROUND-COLOR: #8DA2CA;\n");
            sb.Append("}\n");
            sb.Append("-->\n");
            sb.Append("</style>\n");
            sb.Append("</head>\n");
            sb.Append("<body>\n");
            sb.Append("  <table border=\"0\" width=\"100%\" class=\"TableHeader\">\n");
            sb.Append("  <tbody class=\"TableHeader\">\n");
            sb.Append("    <tr>\n");
            sb.Append(string.Format("      <td width=\"32\"><img src=\"{0}plugins\\button_32x32_green.bmp\" width=\"32\" height=\"32\" alt=\"QB Logo\"/></td>\n", AppDomain.CurrentDomain.BaseDirectory));
            sb.Append("      <td width=\"5\">\n");
            sb.Append("      <td>\n");
            sb.Append(string.Format("        <p align=\"left\">{0}</p>\n", message));
            sb.Append("      </td>\n");
            sb.Append("    </tr>\n");
            sb.Append("  </tbody>\n");
            sb.Append("  </table>\n");
            sb.Append("</body>\n");
            sb.Append("</html>");

            return sb.ToString();
        }

        /// <summary>
        /// Returns the trimmed ID attribute of Connector/CLSID, throwing when the CLSID element is
        /// absent.
        /// </summary>
        public string ParseForCLSID(XmlDocument doc)
        {
            string clsId = string.Empty;

            XmlNode clsidNode = doc.SelectSingleNode("Connector/CLSID");

            // check for null, throw if no CLSID
            if (clsidNode == null)
            {
                throw new QuickbooksConnectorException("Could not find clsid in document.");
            }

            XmlAttributeCollection attributes = clsidNode.Attributes;
            clsId = attributes.GetNamedItem("ID").InnerText;

            return clsId.Trim();
        }

        #endregion UI Processors

        #region Command Processors

        /// <summary>
        /// Shows the connection form prefilled from CONNECTION_STRING. On OK it writes the chosen
        /// path back as the connection string and its file-name part as DATABASE. For example,
        /// C:\Data\co.qbw gives co.qbw, and a value with no separator stays whole because
        /// LastIndexOfAny returns -1. An empty choice is logged and the document is left unchanged,
        /// and the dialog result is returned either way.
        /// </summary>
        public DialogResult ShowDatabaseLogon(ref XmlDocument connectionInfo)
        {
            ModifyConnectionForm dbOptions = new ModifyConnectionForm();

            XmlNode connectionInformation = connectionInfo.SelectSingleNode("Connection/ConnectionInformation");
            if ((connectionInformation != null) && (connectionInformation.SelectSingleNode("CONNECTION_STRING") != null))
                dbOptions.DatabaseName = connectionInformation.SelectSingleNode("CONNECTION_STRING").InnerXml;

            DialogResult result = dbOptions.ShowDialog();

            try
            {
                if (result == DialogResult.OK)
                {
                    string connectionString = dbOptions.DatabaseName;

                    if (connectionString.Length <= 0)
                    {
                        throw new QuickbooksConnectorException("Database connection string is not initialized");
                    }

                    connectionInformation.SelectSingleNode("CONNECTION_STRING").InnerXml = connectionString;
                    connectionInformation.SelectSingleNode("DATABASE").InnerXml = connectionString.Substring(connectionString.LastIndexOfAny(new char[] { '\\', Path.DirectorySeparatorChar }) + 1);
                }
            }
            catch (Exception ex)
            {
                RotatingTracer.Instance.WriteException(ex.Message);
            }

            dbOptions.Dispose();
            return result;
        }

        /// <summary>
        /// Shows the relink dialog modally over the request document and current session, and
        /// disposes it before returning its result.
        /// </summary>
        public DialogResult ShowRelinkDialog(ref XmlDocument relinkDoc)
        {
            SelectLinkDlg relinkDlg = new SelectLinkDlg(relinkDoc, _session);
            DialogResult result = relinkDlg.ShowDialog();
            relinkDlg.Dispose();

            return result;
        }

        /// <summary>
        /// Like the relink dialog, but the mass-link dialog also receives this object and the
        /// document by reference.
        /// </summary>
        public DialogResult ShowMassLinkDialog(ref XmlDocument massLinkDoc)
        {
            MassLinkDlg massLinkDlg = new MassLinkDlg(this, ref massLinkDoc, _session);
            DialogResult result = massLinkDlg.ShowDialog();
            massLinkDlg.Dispose();

            return result;
        }

        #endregion Command Processors
        #endregion Message Processing
    }
}
