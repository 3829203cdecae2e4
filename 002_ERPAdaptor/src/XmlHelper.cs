/*
 * Helpers for the XML documents the adaptor exchanges. Two static setters fill a "CURRENT_DRIVER"
 * template with the driver CLSID and the connection details. Other methods read the batch size and
 * application settings. GetHeader and GetContent flatten one XML record into semicolon-joined
 * field names or values, so the same record yields matching columns.
 */
using System;
using System.Xml;
using System.Reflection.Emit;
using System.Security.Permissions;

using Act.UI;
using Act.Framework;

namespace ERPAdaptor
{
	/// <summary>
	/// Summary description for XmlHelper.
	/// </summary>
    public class XmlHelper
    {
        private ERPAdaptor erpAdaptor;

        public XmlHelper(ERPAdaptor erpAdaptor)
        {
            this.erpAdaptor = erpAdaptor;
        }

	    /// <summary>
	    /// Any docType other than "CURRENT_DRIVER" leaves the document unchanged. Otherwise it
	    /// throws when the Driver/CLSID node, its attributes or its ID attribute is missing, and
	    /// overwrites the ID value.
	    /// </summary>
	    public static void SetDriverID(string docType, XmlDocument doc, string DriverCLSID)
		{
			if(docType == "CURRENT_DRIVER")
			{
                //<Driver>
                //    <CLSID ID="{E3CDFFC0-F18F-41FE-A2BE-46B0F23D22EC}" />
                XmlNode clsidnode = doc.SelectSingleNode(@"Driver/CLSID");
                if (clsidnode == null)
                {
                    throw new Exception("Mal formed xml template - could not locate node for CLSID.");
                }

                XmlAttributeCollection attributeCollection = clsidnode.Attributes;

                if (attributeCollection == null || attributeCollection.Count == 0)
                {
                    throw new Exception("Mal formed xml template - node does not contain attribute information.");
                }

                XmlNode idAttribute = attributeCollection.GetNamedItem("ID");

                if (idAttribute == null)
                {
                    throw new Exception("Mal formed xml template - node does not contain ID attribute.");
                }

                idAttribute.InnerText = DriverCLSID;
			}
		}

        /// <summary>
        /// Appends a new ConfigurationInfo element under Driver, holding CONNECTION_STRING and
        /// DATABASE. Each call adds another element rather than replacing one, and other doc types
        /// are not touched.
        /// </summary>
        public static void SetConnectionString(string docType, XmlDocument doc, string connectionString)
        {
            if(docType == "CURRENT_DRIVER")
            {
                //<CONNECTION_STRING>Provider=MSDASQL.1;Persist Security Info=False;Data Source=test</CONNECTION_STRING>
                XmlNode connectionNode = doc.SelectSingleNode(@"Driver");
                if (connectionNode == null)
                {
                    throw new Exception("Mal formed xml template - could not locate node for CLSID.");
                }

                XmlElement configInfoElement = null;
                XmlElement connectionElement = null;

                connectionElement = doc.CreateElement("ConfigurationInfo");
                connectionNode.AppendChild(connectionElement);

                configInfoElement = doc.CreateElement("CONNECTION_STRING");
                configInfoElement.InnerText = connectionString;
                connectionElement.AppendChild(configInfoElement);
                // Takes the text after the last backslash. With no backslash, LastIndexOf returns
                // -1 and the whole string is kept; "Data Source=C:\data\sales.mdb" gives
                // "sales.mdb".
                string dbsubstring = connectionString.Substring(connectionString.LastIndexOf("\\") + 1);

                configInfoElement = doc.CreateElement("DATABASE");
                configInfoElement.InnerText = dbsubstring;
                connectionElement.AppendChild(configInfoElement);

            }
        }

        /// <summary>
        /// Returns 0 when BatchSize/Records is absent. Any exception, such as a null document or
        /// non-numeric or empty text that Convert rejects, gives 1000; "144" gives 144.
        /// </summary>
        public int GetBatchSize(XmlDocument doc)
        {
            int batchSize = 0;
            try
            {
                // <BatchSize>
                //      <Records>144</Records>
                // </BatchSize>
                XmlNode batch = doc.SelectSingleNode(@"BatchSize/Records");

                if (batch != null)
                {
                    batchSize = Convert.ToInt32(batch.InnerText);
                }
            }
            catch (Exception e)
            {
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(e);
                }
                batchSize = 1000;
            }

            return batchSize;
        }
        /// <summary>
        /// Parses row, which throws on malformed XML. It joins the root's child names with ";" and
        /// appends "&lt;p&gt;": for
        /// &lt;Contact&gt;&lt;Name&gt;A&lt;/Name&gt;&lt;Phone&gt;1&lt;/Phone&gt;&lt;/Contact&gt;
        /// with root "Contact", the result is "Name;Phone&lt;p&gt;". A missing root yields just
        /// "&lt;p&gt;".
        /// </summary>
        public string GetHeader(string rootNodeName, string row)
        {
            string line = string.Empty;
            bool firstTime = true;
            XmlDocument doc = new XmlDocument();
            doc.InnerXml = row;
            XmlNode root = doc.SelectSingleNode(rootNodeName);

            if (root != null)
            {
                XmlNodeList fields = root.ChildNodes;
                
                foreach (XmlNode field in fields)
                {
                    if (firstTime)
                    {
                        firstTime = false;

                    }
                    else
                    {
                        line += ";"; 
                    }
                    line += field.Name;
                }
            }
            line += @"<p>";  
            return line;
        }

        /// <summary>
        /// Same walk as GetHeader but with values; "A;1&lt;p&gt;" for that record. Empty fields
        /// still get their separator, keeping the values aligned with the names.
        /// </summary>
        public string GetContent(string rootNodeName, string row)
        {
            string line = string.Empty;
            bool firstTime = true;
            XmlDocument doc = new XmlDocument();
            doc.InnerXml = row;
            XmlNode root = doc.SelectSingleNode(rootNodeName);

            if (root != null)
            {
                XmlNodeList fields = root.ChildNodes;

                foreach (XmlNode field in fields)
                {
                    if (firstTime)
                    {
                        firstTime = false;

                    }
                    else
                    {
                        line += ";";
                    }
                    line += field.InnerText;
                }
            }
            line += @"<p>";
            return line;
        }

        /// <summary>
        /// An application property from the Settings element of the application configuration
        /// file: Settings/name, or Settings/section/name when a section is given; empty when unset.
        /// </summary>
        public string GetAppProperty(string section, string name)
        {
            XmlDocument config = new XmlDocument();
            config.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            // An empty section gives "//Settings/name". The configuration file is reloaded on
            // every call, and section and name go into the XPath as written.
            XmlNode node = config.SelectSingleNode("//Settings/" + (section.Length > 0 ? section + "/" : "") + name);
            return node == null ? "" : node.InnerText;
        }
    }
}
