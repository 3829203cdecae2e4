/*
 * Wraps one ERPConnector and talks to its back office through message round trips. Each document
 * property loads an XML template from the adaptor's resources, writes the connector's ID and
 * credentials into it, and posts it through InterAppMessageHandler.PostMessage with a request
 * message and an expected reply message, returning the document that comes back. The Initialize
 * methods pass those replies to the connector to set up branding, credentials and field mapping.
 * LogOn, LogOff and IsOnLine post further messages and track the login state locally. LogOn and
 * IsOnLine resend whatever the last ConnectionInfo read left in connectionDoc, so credentials need
 * initializing before them.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Xml;

using System.Diagnostics;

using Act.Framework.BusinessLink.LinkConnector;
using Act.Framework.BusinessLink.LinkConnector.Connectors;
using Act.Framework.BusinessLink.Synchronization;
using ERPAdaptor.Diagnostics;

namespace ERPAdaptor
{
    public class ConnectorFacade
    {
        /// <summary>
        /// Per-facade GUID created in the constructor and used by ConnectorFacadeList as the
        /// hashtable key; it is separate from the connector's own ID.
        /// </summary>
        private Guid key;
        private ERPConnector connector;
        private Guid connectorID;
        private Guid entityID;
        private string backOfficeName;
        private string brandingBackOfficeName;
        private string brandingLinkName;
        private string brandingProductName;
        private string connectionString;
        private string driverVendor = "Accounting Link";
        private string databaseName;
        private string version;
        private string release;
        private string userSettings;
        private int batchSize = 1000;
        private string configDisplayBlock;
        private Array driverBitmap;
        private LoginState loginState;
        /// <summary>
        /// Each of these holds the last reply from its document property, and every read of that
        /// property replaces it; LogOn and IsOnLine send connectionDoc.
        /// </summary>
        private XmlDocument connectorDoc;
        private XmlDocument connectionDoc;
        private XmlDocument fieldMappingDoc;
        private XmlDocument batchSizeDoc;
        private ArrayList parameterArray;

        public Guid Key
        {
            get { return this.key; }
        }


        /// <summary>
        /// Reads connector.ID live on every call rather than the connectorID field.
        /// </summary>
        public Guid ConnectorID
        {            
            get {return connector.ID;}
        }


        public Guid EntityID
        {
            get { return connector.EntityID; }
            set { connector.EntityID = (Guid)value; }
        }



        /// <summary>
        /// BackOfficeName and the three Branding names all return BrandingInfo.ProductName, which
        /// InitializeBranding fills from the ConnectorInfo reply.
        /// </summary>
        public string BackOfficeName
        {
            get {return this.connector.BrandingInfo.ProductName;}
        }

        public string DriverVendor
        {
            get { return this.connector.BrandingInfo.Vendor; }
        }


        public string BrandingBackOfficeName
        {
            get { return this.connector.BrandingInfo.ProductName; }
        }

        public string BrandingLinkName
        {
            get { return this.connector.BrandingInfo.ProductName; }
        }

        public string BrandingProductName
        {
            get { return this.connector.BrandingInfo.ProductName; }
        }


        public string ConnectionString
        {
            get { return this.connector.Credentials.ConnectionString; }
            set { this.connector.Credentials.ConnectionString = (string)value; }
        }

        public string DatabaseName
        {
            get { return this.connector.Credentials.DatabaseName; }
            set { this.connector.Credentials.DatabaseName = (string)value; }
        }
        /// <summary>
        /// Becomes LoggedIn only after a successful LogOn, and NotLoggedIn after construction or
        /// any LogOff.
        /// </summary>
        public LoginState State
        {
            get { return loginState; }
            set { loginState = value; }
        }

        public Array DriverBitmap
        {
            get { return driverBitmap; }
        }

        public ERPConnector Connector
        {
            get { return connector; }
        }

        public bool IsNew
        {
            get { return connector.IsNew; }
            set { connector.IsNew = (bool)value; }
        }


        /// <summary>
        /// Every read is a full round trip that posts GET_FIELDMAPPING and waits for
        /// RETURN_FIELDMAPPING. The field itself is passed by ref, so the reply replaces
        /// fieldMappingDoc and is what gets returned.
        /// </summary>
        public XmlDocument FieldMapping
        {
            get
            {
                MethodInfo PostMethod = null;
                
                fieldMappingDoc = ERPAdaptor.Instance().BusinessLink.XMLUtilities.GetResourcedDoc("FIELD_MAPPING");

                // Set the Connector ID
                XmlNode srchNode = fieldMappingDoc.SelectSingleNode("Connector/CONNECTORID");
                // The check runs after the template has been loaded but before anything is sent,
                // so a connector whose ID is still Guid.Empty fails here instead of posting a
                // request with an empty ID.
                if (connector.ID == Guid.Empty)
                {
                    throw new Exception("Connector has not been initialized");
                }
                srchNode.InnerText = connector.ID.ToString();

                //Set the Connection String tp get the right backoffice file
                srchNode = fieldMappingDoc.SelectSingleNode("Connector/CONNECTION_STRING");
                srchNode.InnerText = connector.Credentials.ConnectionString;

                bool bPostResult = InterAppMessageHandler.PostMessage(ref PostMethod
                                                                , (int)InterAppMessageHandler.msgEnum["GET_FIELDMAPPING"]
                                                                , ref fieldMappingDoc
                                                                , connector.ID.ToString()
                                                                , (int)InterAppMessageHandler.msgEnum["RETURN_FIELDMAPPING"]);

                // A false post result becomes an exception, so InitializeMapping never receives a
                // half-filled template.
                if (!bPostResult)
                    throw new Exception("Could not retrive connector information");

                return this.fieldMappingDoc;
            }
        }

        /// <summary>
        /// Same round trip as FieldMapping, using the CONNECTOR_INFO template and the
        /// GET_CONNECTOR_INFO/RETURN_CONNECTOR_INFO pair, but without the Guid.Empty check;
        /// InitializeBranding consumes the result.
        /// </summary>
        public XmlDocument ConnectorInfo
        {
            get
            {
                MethodInfo PostMethod = null;
                connectorDoc = ERPAdaptor.Instance().BusinessLink.XMLUtilities.GetResourcedDoc("CONNECTOR_INFO");
                XmlNode srchNode = connectorDoc.SelectSingleNode("Connector/ConnectorInformation/CONNECTORID");
                srchNode.InnerText = connector.ID.ToString();

                bool bPostResult = InterAppMessageHandler.PostMessage(ref PostMethod
                                                                , (int)InterAppMessageHandler.msgEnum["GET_CONNECTOR_INFO"]
                                                                , ref connectorDoc  
                                                                , connector.ID.ToString()
                                                                , (int)InterAppMessageHandler.msgEnum["RETURN_CONNECTOR_INFO"]);

                if (!bPostResult)
                    throw new Exception("Could not retrive connector information");

                return this.connectorDoc;
            }
        }

        /// <summary>
        /// Sends the connector ID, database name and connection string, and InitializeCredentials
        /// loads the reply. The reply also stays in connectionDoc for later use by LogOn and
        /// IsOnLine.
        /// </summary>
        public XmlDocument ConnectionInfo
        {

            get
            {
                MethodInfo PostMethod = null;

                connectionDoc = ERPAdaptor.Instance().BusinessLink.XMLUtilities.GetResourcedDoc("CONNECTION");
                XmlNode srchNode = connectionDoc.SelectSingleNode("Connection/CONNECTORID");
                srchNode.InnerText = connector.ID.ToString();

                srchNode = connectionDoc.SelectSingleNode("Connection/ConnectionInformation/DATABASE");
                srchNode.InnerText = connector.Credentials.DatabaseName;

                srchNode = connectionDoc.SelectSingleNode("Connection/ConnectionInformation/CONNECTION_STRING");
                srchNode.InnerText = connector.Credentials.ConnectionString;  

                // Set the required values for the conection
                if (this.connector.Credentials.ConnectionString != null && this.connector.Credentials.ConnectionString.EndsWith("pad"))
                {
                    // Reached only for a non-null connection string ending in "pad", such as
                    // "Books.pad", and then copies Parm1 into the PARM1 attribute; any other
                    // ending leaves the template's attribute as it is.
                    srchNode = connectionDoc.SelectSingleNode("Connection/ConnectionInformation/CONNECTION_STRING_PARMS");
                    srchNode.Attributes.GetNamedItem("PARM1").InnerText = connector.Credentials.Parm1;
                }


                bool bPostResult = InterAppMessageHandler.PostMessage(ref PostMethod
                                                                , (int)InterAppMessageHandler.msgEnum["GET_CONNECTION_INFO"]
                                                                , ref connectionDoc
                                                                , this.ConnectorID.ToString()
                                                                , (int)InterAppMessageHandler.msgEnum["RETURN_CONNECTION_INFO"]);

                if (!bPostResult)
                    throw new Exception("Could not retrive connection information");

                return this.connectionDoc;
            }
        }

        /// <summary>
        /// Puts the connector ID and connection string as attributes on the BatchSize root, posts
        /// SET_BATCHSIZE_HINT and expects RETURN_BATCH_SIZE; a failed post throws.
        /// </summary>
        public XmlDocument BatchSizeDoc
        {
            get
            {
                MethodInfo PostMethod = null;

                batchSizeDoc = ERPAdaptor.Instance().BusinessLink.XMLUtilities.GetResourcedDoc("BATCH_SIZE_HINT");
                XmlNode srchNode = batchSizeDoc.SelectSingleNode("BatchSize");
                srchNode.Attributes.GetNamedItem("CONNECTORID").Value = this.connector.ID.ToString();
                srchNode.Attributes.GetNamedItem("CONNECTION_STRING").Value = this.connector.Credentials.ConnectionString;  

  
                bool bPostResult = InterAppMessageHandler.PostMessage(ref PostMethod
                                                                , (int)InterAppMessageHandler.msgEnum["SET_BATCHSIZE_HINT"]
                                                                , ref batchSizeDoc
                                                                , this.connector.ID.ToString()
                                                                , (int)InterAppMessageHandler.msgEnum["RETURN_BATCH_SIZE"]);

                if (!bPostResult)
                    throw new Exception("Could not retrive connection information");

                return this.batchSizeDoc;
            }
        }

        /// <summary>
        /// Nothing is cached, so every read triggers a new BatchSizeDoc round trip.
        /// </summary>
        public int BatchSize
        {
            get
            {
                XmlDocument batchDoc = this.BatchSizeDoc;

                XmlNode srchNode = batchDoc.SelectSingleNode("BatchSize/Records");
                if (srchNode != null)
                {
                    // Try to convert the text, if it fails exception is caught and default value is returned
                    try
                    {
                        // For example, "250" yields 250, while "abc" or "" throws FormatException
                        // and "99999999999" throws OverflowException; the catch turns all of these
                        // into 1000.
                        return Convert.ToInt32(srchNode.InnerText);
                    }
                    catch
                    {
                        return 1000;
                    }
                }
                else
                {
                    // A reply with no Records element gets the same default of 1000.
                    return 1000;
                }
            }
        }

        public string DriverConfigInfoBlock
        {
            get { return connector.BrandingInfo.DisplayInfo; }
        }

        public ArrayList ParameterArray
        {
            get { return this.parameterArray; }
        }

        public string Version
        {
            get { return connector.BrandingInfo.Version; }
        }


        /// <summary>
        /// Only stores the connector and a new Key and sends no message, so branding, credentials
        /// and mapping stay unset until the Initialize methods are called.
        /// </summary>
        public ConnectorFacade(ERPConnector connector)
        {

            // BEGIN TRACE
            if (ERPAdaptor.OPCOTrace)
            {
                object[] a = new object[] { connector };
                ERPAdaptor.ALFTrace.WriteLine(a);
            }
            // END TRACE

            key = Guid.NewGuid();
            this.connector = connector;
            loginState = LoginState.NotLoggedIn;
        }

        
        /// <summary>
        /// Reading ConnectorInfo posts a message, so this throws if the back office does not
        /// answer.
        /// </summary>
        public void InitializeBranding()
        {
            // Configure the branding items of the connector
            connector.InitializeBrandingInfo(ConnectorInfo);
        }

        /// <summary>
        /// Through ConnectionInfo this also refreshes connectionDoc, which LogOn and IsOnLine send
        /// afterwards.
        /// </summary>
        public void InitializeCredentials()
        {
            connector.InitializeCredentials(ConnectionInfo);
        }


        /// <summary>
        /// Goes through FieldMapping, so it throws while the connector ID is still Guid.Empty.
        /// </summary>
        public void InitializeMapping()
        {
            connector.InitializeContentMapper(FieldMapping);
        }


        public bool DriverConfigured()
        {
            return connector.IsMapped();
        }

        public bool IsBackofficeConfigured()
        {
            return connector.IsConfigured();
        }


        public bool IsActiveDriver()
        {
            return connector.Credentials.IsActive;
        }

        /// <summary>
        /// No message is posted here; only the flag on connector.Credentials changes.
        /// </summary>
        public void SetAsActive()
        {
            connector.Credentials.IsActive = true;
        }

        public void SetInactive()
        {
            connector.Credentials.IsActive = false;
        }

        /// <summary>
        /// Test if backoffce is online for the selected connector
        /// </summary>
        /// <returns>boolean - backoffice online</returns>
        public bool IsOnLine()
        {
            // Ask adapter
            MethodInfo PostMethod = null;
            // The local only copies the reference, so the reply does not replace connectionDoc.
            // Before any ConnectionInfo read, the field is still null. The method returns only
            // whether the post succeeded.
            XmlDocument srcDoc = this.connectionDoc;

            // Send messages to the backoffice
            bool bPostResult = InterAppMessageHandler.PostMessage(ref PostMethod
                                        , (int)InterAppMessageHandler.msgEnum["CHECK_BACKOFFICE_ONLINE_STATUS"]
                                        , ref srcDoc
                                        , this.ConnectorID.ToString()
                                        , (int)InterAppMessageHandler.msgEnum["BACKOFFICE_ONLINE"]);

            return bPostResult;
        }

        public bool Save()
        {
            return connector.Save();
        }

        public bool Save(bool saveMappingsIfNew)
        {
            return connector.Save(saveMappingsIfNew);
        }


        /// <summary>
        /// Logs off first if already logged in, so a repeated LogOn always starts a new connection.
        /// </summary>
        public bool LogOn()
        {
            // Remove any active connection to bakcoffice
            if (this.loginState == LoginState.LoggedIn)
            {
                // Remove previous connection to backofficce
                this.LogOff();
            }

            // Only the empty string stops here; a null connection string is not equal to
            // string.Empty and goes on to the post.
            if (this.connector.Credentials.ConnectionString == string.Empty)
            {
                return false;
            }

            MethodInfo PostMethod = null;
            // Sends the document from the last ConnectionInfo read, and the reply lands only in
            // the local connDoc.
            XmlDocument connDoc = this.connectionDoc;

            bool result = InterAppMessageHandler.PostMessage(ref PostMethod
                                                , (int)InterAppMessageHandler.msgEnum["SEND_CONNECT_TO_BACKOFFICE"]
                                                , ref connDoc
                                                , this.ConnectorID.ToString()
                                                , (int)InterAppMessageHandler.msgEnum["BACKOFFICE_ONLINE"]);
            // A failed post leaves loginState as it was.
            if (result)
            {
                this.loginState = LoginState.LoggedIn;
            }
            return result;
        }


        public bool LogOff()
        {
            MethodInfo PostMethod = null;
            // The disconnect request carries an empty document, and the connector ID is passed
            // beside it.
            XmlDocument tmpDoc = new XmlDocument() ;

            bool result = InterAppMessageHandler.PostMessage(ref PostMethod
                                                        , (int)InterAppMessageHandler.msgEnum["SEND_DISCONNECT_TO_BACKOFFICE"]
                                                        , ref tmpDoc
                                                        , this.ConnectorID.ToString()
                                                        , (int)InterAppMessageHandler.msgEnum["BACKOFFICE_DISCONNECTED"]);
            //Regardless if it worked, then mark the status as not connected
            this.loginState = LoginState.NotLoggedIn;
            // The returned value is the post result, even though the state has already been reset.
            return result;
        }
    }
}
