/*
 * Stand-in for the CRM host's smaller business-link types: the record types a connector links, the
 * helper gathering front-office/back-office pairs, a user's settings per connector (TBL_BL_ACCESSOR),
 * the conversion of an older accounting-link driver (none exists in this host), and the message
 * templates of the messaging assembly with the import document's bookkeeping.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using Act.Framework.BusinessLink.LinkConnector;
using Act.Framework.BusinessLink.LinkConnector.Connectors;
using Act.Framework.BusinessLink.Messaging;
using Mono.Data.Sqlite;

namespace Act.Framework.BusinessLink
{
    /// <summary>A back-office record type and the front-office type its records are linked to.</summary>
    public class SummaryRecordType
    {
        public SummaryRecordType(string backOfficeType, string frontOfficeType, Guid id)
        {
            BackOfficeType = backOfficeType;
            FrontOfficeType = frontOfficeType;
            ID = id;
        }

        public string BackOfficeType { get; private set; }

        public string FrontOfficeType { get; private set; }

        public Guid ID { get; private set; }
    }

    /// <summary>Front-office records with the back-office record (or type) they are or are to be linked to.</summary>
    public class EntityRetrievalHelper
    {
        private readonly Guid entityId;
        private readonly BusinessLinkManager manager;

        public EntityRetrievalHelper(string entityId, BusinessLinkManager manager)
        {
            this.entityId = new Guid(entityId);
            this.manager = manager;
            RecordArray = new ArrayList();
        }

        /// <summary>The ElementShells added.</summary>
        public ArrayList RecordArray { get; private set; }

        public void Add(string frontOfficeId, string frontOfficeType, string backOfficeType)
        {
            Add(frontOfficeId, frontOfficeType, null, backOfficeType);
        }

        public void Add(string frontOfficeId, string frontOfficeType, string backOfficeId, string backOfficeType)
        {
            RecordArray.Add(new ElementShell
            {
                FrontOfficeID = frontOfficeId,
                FrontOfficeType = frontOfficeType,
                BackOfficeID = backOfficeId,
                BackOfficeType = backOfficeType
            });
        }

        /// <summary>Removes the link of each record added as its back-office type.</summary>
        public void RemoveLinks()
        {
            foreach (ElementShell shell in RecordArray)
                manager.RemoveLink(entityId, shell.FrontOfficeID, shell.FrontOfficeType, shell.BackOfficeType);
        }

        public class ElementShell
        {
            public string FrontOfficeID { get; internal set; }

            public string FrontOfficeType { get; internal set; }

            public string BackOfficeID { get; internal set; }

            public string BackOfficeType { get; internal set; }
        }
    }

    /// <summary>A user's named settings for a connector.</summary>
    public class AccessorConfig : Hashtable
    {
        private readonly BusinessLinkManager manager;
        private readonly Guid entityId;
        private readonly Guid userId;

        internal AccessorConfig(BusinessLinkManager manager, Guid entityId, Guid userId)
        {
            this.manager = manager;
            this.entityId = entityId;
            this.userId = userId;
            manager.Database.Read("SELECT NAME, VALUE FROM TBL_BL_ACCESSOR WHERE CONNECTORID = @ID AND USERID = @USER",
                new object[] { "@ID", entityId, "@USER", userId }, r => this[r.GetString(0)] = r.GetString(1));
        }

        public void Save()
        {
            using (SqliteConnection connection = manager.Database.Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                Database.Execute(connection, "DELETE FROM TBL_BL_ACCESSOR WHERE CONNECTORID = @ID AND USERID = @USER", "@ID", entityId, "@USER", userId);
                foreach (DictionaryEntry entry in this)
                    Database.Execute(connection, "INSERT INTO TBL_BL_ACCESSOR (CONNECTORID, USERID, NAME, VALUE) VALUES (@ID, @USER, @NAME, @VALUE)",
                        "@ID", entityId, "@USER", userId, "@NAME", (string)entry.Key, "@VALUE", Convert.ToString(entry.Value));
                transaction.Commit();
            }
        }
    }

    /// <summary>
    /// Conversion of an accounting link set up with an older driver. This host keeps no older driver
    /// settings, so there is never one to convert.
    /// </summary>
    public class BusinessLinkConversion
    {
        private const string NoDriver = "No accounting link driver of an earlier version is set up.";

        public BusinessLinkConversion(ActFramework framework)
        {
        }

        public bool HasConvertableDriver(out Guid? driverId, out string backOfficeName, out string connectionString, out string[] problems)
        {
            driverId = null;
            backOfficeName = null;
            connectionString = null;
            problems = null;
            return false;
        }

        public bool CanConvertDriver(Guid? driverId, ERPConnector connector, out string[] problems)
        {
            problems = new[] { NoDriver };
            return false;
        }

        public bool RunDriverConversion(Guid? driverId, ERPConnector connector, out string[] problems)
        {
            problems = new[] { NoDriver };
            return false;
        }

        public void ConvertRenameDriver_Cancelled(Guid driverId)
        {
        }

        public void ConvertRenameDriver_Failed(Guid driverId)
        {
        }
    }

    /// <summary>The messaging assembly's templates, and the bookkeeping of the import document.</summary>
    public class XMLUtilities
    {
        internal XMLUtilities()
        {
        }

        /// <summary>A fresh template named by its ResourceFiles name (CONNECTION, FIELD_MAPPING...).</summary>
        public XmlDocument GetResourcedDoc(string resourceFile)
        {
            return GetResourcedDoc((int)Enum.Parse(typeof(ResourceFiles), resourceFile));
        }

        public XmlDocument GetResourcedDoc(int resourceFile)
        {
            return Messaging.Resources.GetResourcedDoc(resourceFile);
        }

        /// <summary>The import request: one ImportTypes/type per record type (ID, STARTDATE) with the batch size.</summary>
        public XmlDocument InitializeImportTemplate(Hashtable recordTypes, int batchSize, BaseConnector connector)
        {
            XmlDocument doc = GetResourcedDoc((int)ResourceFiles.IMPORT_TEMPLATE);
            doc.DocumentElement.SetAttribute("CONNECTORID", connector.ID.ToString());
            doc.DocumentElement.SetAttribute("CONNECTION_STRING", connector.Credentials.ConnectionString);
            XmlNode types = doc.SelectSingleNode("Import/Parms/ImportTypes");
            foreach (DictionaryEntry recordType in recordTypes)
            {
                XmlElement type = doc.CreateElement("type");
                type.SetAttribute("ID", (string)recordType.Key);
                type.SetAttribute("STARTDATE", ((DateTime)recordType.Value).ToString(CultureInfo.InvariantCulture));
                type.SetAttribute("BATCHSIZE", batchSize.ToString());
                types.AppendChild(type);
            }
            return doc;
        }

        /// <summary>True while the back office says more records are to come (Import/Status MORE).</summary>
        public bool UpdateRetrieveCount(ref XmlDocument doc)
        {
            return Text(doc, "Import/Status") == "MORE";
        }

        /// <summary>The records still to come, summed over the record types.</summary>
        public int GetImportRecordCount(XmlDocument doc)
        {
            int count = 0, typeCount;
            foreach (XmlNode type in doc.SelectNodes("Import/Parms/ImportTypes/type"))
                if (int.TryParse(type.InnerText, out typeCount))
                    count += typeCount;
            return count;
        }

        /// <summary>The document of the XML text, or null for none.</summary>
        internal static XmlDocument Load(string xml)
        {
            if (xml == null)
                return null;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        /// <summary>The text of the node at the path, empty when there is none.</summary>
        internal static string Text(XmlNode node, string path)
        {
            XmlNode found = node == null ? null : node.SelectSingleNode(path);
            return found == null ? string.Empty : found.InnerText;
        }
    }
}
