/*
 * Stand-in for the CRM host's business-link message templates: each call returns a fresh document of the
 * template named by a ResourceFiles value.
 */
using System.Xml;

namespace Act.Framework.BusinessLink.Messaging
{
    public enum ResourceFiles
    {
        CONNECTION,
        CONNECTOR_INFO,
        FIELD_MAPPING,
        BATCH_SIZE_HINT,
        CURRENT_DRIVER,
        HTML_CONTENT,
        TRANSACTION_TEMPLATE,
        TRANSACTIONSTATUS_TEMPLATE,
        IMPORT_TEMPLATE
    }

    public class Resources
    {
        // In the order of ResourceFiles.
        private static readonly string[] templates =
        {
            "<Connection><CONNECTORID/><ConnectionInformation><DATABASE/><CONNECTION_STRING/>" +
                "<CONNECTION_STRING_PARMS PARM1=\"\" PARM2=\"\" PARM3=\"\" PARM4=\"\"/></ConnectionInformation></Connection>",
            "<Connector><ConnectorInformation><CONNECTORID/><CONNECTORTYPE/><HELP-FILE/><PRODUCT-NAME/><VENDOR/></ConnectorInformation>" +
                "<ReleaseInformation><VERSION/><RELEASE/></ReleaseInformation><ADDITIONALDISPLAYINFO/></Connector>",
            "<Connector><CONNECTORID/><CONNECTION_STRING/></Connector>",
            "<BatchSize CONNECTORID=\"\" CONNECTION_STRING=\"\"><Records/></BatchSize>",
            "<Driver><CLSID ID=\"\"/><CONNECTION_STRING/></Driver>",
            "<HTMLContent><Parms><Identity><info CONNECTORID=\"\" CONNECTION_STRING=\"\"/></Identity></Parms><Records/></HTMLContent>",
            "<Transactions CONNECTORID=\"\" CONNECTION_STRING=\"\"><Parms><Identity><info STARTDATE=\"\"/></Identity></Parms><Records/></Transactions>",
            "<TransactionStatus CONNECTORID=\"\" CONNECTION_STRING=\"\"><Records/></TransactionStatus>",
            "<Import CONNECTORID=\"\" CONNECTION_STRING=\"\"><Parms><ImportTypes/></Parms><Records/><Status/></Import>"
        };

        private Resources()
        {
        }

        public static XmlDocument GetResourcedDoc(int resourceFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(templates[resourceFile]);
            return doc;
        }
    }
}
