/*
 * Stand-in for the CRM host's business-link manager: the back-office plug-ins registered with the
 * messaging assembly, their connectors, and the links between front-office records (contacts,
 * companies) and back-office records, kept in TBL_BUSINESSLINK under the connector's EntityID:
 * FRONTOFFICEID/TYPE, BACKOFFICEID/TYPE, SYNCDATE (when the pair was last in step) and QUEUED (the
 * update queue: 1 waiting to go to the back office, 2 sent and not yet acknowledged).
 * Import and update are in BusinessLinkManager.Transfer.cs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Act.Framework.BusinessLink;
using Act.Framework.BusinessLink.LinkConnector;
using Act.Framework.BusinessLink.Messaging;
using Act.Framework.MetaData;
using Act.Framework.MutableEntities;
using Mono.Data.Sqlite;

namespace Act.Framework
{
    public partial class ActFramework
    {
        private BusinessLinkManager businessLinkManager;

        public BusinessLinkManager BusinessLinkManager
        {
            get { return businessLinkManager ?? (businessLinkManager = new BusinessLinkManager(this)); }
        }
    }
}

namespace Act.Framework.BusinessLink
{
    public partial class BusinessLinkManager
    {
        private readonly ActFramework framework;

        internal BusinessLinkManager(ActFramework framework)
        {
            this.framework = framework;
            XMLUtilities = new XMLUtilities();
            ConnectFactory = new ConnectorFactory(this);
        }

        public XMLUtilities XMLUtilities { get; private set; }

        public ConnectorFactory ConnectFactory { get; private set; }

        internal Database Database
        {
            get { return framework.Database; }
        }

        /// <summary>The back-office sinks registered with the messaging assembly, keyed by plug-in GUID.</summary>
        public Hashtable GetRegisteredPlugins()
        {
            return SinkEvent.GetRegisteredPlugins();
        }

        public SchemaMetaData GetSchemaMetaData()
        {
            return framework.SchemaMetaData;
        }

        public void UpdateLastSyncTime(BaseConnector connector, string lastSyncTime)
        {
            connector.Credentials.LastSyncTime = DateTime.Parse(lastSyncTime);
            Database.Execute("UPDATE TBL_BL_CONNECTOR SET LASTSYNCTIME = @SYNC WHERE ENTITYID = @ID",
                "@SYNC", connector.Credentials.LastSyncTime, "@ID", connector.EntityID);
        }

        /// <summary>Empties the update queue and the import store.</summary>
        public void ResetQueues()
        {
            Database.Execute("UPDATE TBL_BUSINESSLINK SET QUEUED = 0");
            Database.Execute("DELETE FROM TBL_BL_PREFILTER");
        }

        /// <summary>
        /// Brings the link-derived data up to date after links change. Here the linked flag and type of
        /// the VWT_*_BUSINESSLINK views are read from TBL_BUSINESSLINK at each lookup, so nothing is kept
        /// apart that would need it.
        /// </summary>
        public void ExcuteIntegrationProcs()
        {
        }

        /// <summary>Deletes a saved connector with its links and its users' settings.</summary>
        public void RemoveConnectorEntity(Guid entityId)
        {
            using (SqliteConnection connection = Database.Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                Database.Execute(connection, "DELETE FROM TBL_BUSINESSLINK WHERE CONNECTORID = @ID", "@ID", entityId);
                Database.Execute(connection, "DELETE FROM TBL_BL_ACCESSOR WHERE CONNECTORID = @ID", "@ID", entityId);
                Database.Execute(connection, "DELETE FROM TBL_BL_CONNECTOR WHERE ENTITYID = @ID", "@ID", entityId);
                transaction.Commit();
            }
        }

        /// <summary>The record types of the connector's field map, each with the front-office type it links to.</summary>
        public SummaryRecordType[] GetLinkRecordSummaryTypes(BaseConnector connector)
        {
            List<SummaryRecordType> types = new List<SummaryRecordType>();
            foreach (DictionaryEntry type in connector.ContentMapper.SortedBackOfficeRecordTypes)
                types.Add(new SummaryRecordType((string)type.Value, FrontOfficeTypeOf(connector, (string)type.Value), connector.EntityID));
            return types.ToArray();
        }

        /// <summary>
        /// The columns of VWT_COMPANY_BUSINESSLINK and VWT_CONTACT_BUSINESSLINK holding the back-office
        /// type a company or contact is linked as.
        /// </summary>
        public ArrayList GetVirtualColumnNames(Guid entityId)
        {
            return new ArrayList { "BACKOFFICETYPE", "BACKOFFICETYPE" };
        }

        /// <summary>Links the front-office record to the back-office record, replacing its link of that back-office type.</summary>
        public void CreateLink(Guid entityId, string frontOfficeId, string backOfficeId, string frontOfficeType, string backOfficeType)
        {
            object[] parameters = { "@ID", entityId, "@FO", new Guid(frontOfficeId), "@FOTYPE", frontOfficeType, "@BO", backOfficeId,
                "@BOTYPE", backOfficeType, "@NOW", DateTime.Now };
            using (SqliteConnection connection = Database.Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                if (Database.Execute(connection, "UPDATE TBL_BUSINESSLINK SET BACKOFFICEID = @BO, SYNCDATE = @NOW, QUEUED = 0 " +
                    "WHERE CONNECTORID = @ID AND FRONTOFFICEID = @FO AND FRONTOFFICETYPE = @FOTYPE AND BACKOFFICETYPE = @BOTYPE", parameters) == 0)
                    Database.Execute(connection, "INSERT INTO TBL_BUSINESSLINK (CONNECTORID, FRONTOFFICEID, FRONTOFFICETYPE, BACKOFFICEID, " +
                        "BACKOFFICETYPE, CREATEDATE, SYNCDATE, QUEUED) VALUES (@ID, @FO, @FOTYPE, @BO, @BOTYPE, @NOW, @NOW, 0)", parameters);
                transaction.Commit();
            }
        }

        /// <summary>The back-office ID and type of the record's first link, or an empty list.</summary>
        public ArrayList GetBackOfficeID(string entityId, string frontOfficeId, string frontOfficeType)
        {
            ArrayList link = new ArrayList();
            Database.Read("SELECT BACKOFFICEID, BACKOFFICETYPE FROM TBL_BUSINESSLINK WHERE CONNECTORID = @ID AND FRONTOFFICEID = @FO " +
                "AND FRONTOFFICETYPE = @FOTYPE ORDER BY CREATEDATE LIMIT 1",
                new object[] { "@ID", new Guid(entityId), "@FO", new Guid(frontOfficeId), "@FOTYPE", frontOfficeType },
                r => link.AddRange(new[] { r.GetString(0), r.GetString(1) }));
            return link;
        }

        /// <summary>The back-office ID the record is linked to as the back-office type, or null.</summary>
        public string GetBackOfficeID(string entityId, string frontOfficeId, string frontOfficeType, string backOfficeType)
        {
            string backOfficeId = null;
            Database.Read("SELECT BACKOFFICEID FROM TBL_BUSINESSLINK WHERE CONNECTORID = @ID AND FRONTOFFICEID = @FO " +
                "AND FRONTOFFICETYPE = @FOTYPE AND BACKOFFICETYPE = @BOTYPE",
                new object[] { "@ID", new Guid(entityId), "@FO", new Guid(frontOfficeId), "@FOTYPE", frontOfficeType, "@BOTYPE", backOfficeType },
                r => backOfficeId = r.GetString(0));
            return backOfficeId;
        }

        /// <summary>
        /// Moves the link of the relink document's record (Transactions/Records/Record: RecordID the new
        /// back-office record, RecordType, ACTRecordID) to the new record; false when that one is linked already.
        /// </summary>
        public bool ProcessBORelink(BaseConnector connector, XmlDocument doc)
        {
            XmlNode record = doc.SelectSingleNode("Transactions/Records/Record");
            string backOfficeId = XMLUtilities.Text(record, "RecordID");
            string backOfficeType = XMLUtilities.Text(record, "RecordType");
            if (GetFrontOfficeLinks(connector.EntityID, backOfficeId, backOfficeType).Count > 0)
                return false;
            Database.Execute("UPDATE TBL_BUSINESSLINK SET BACKOFFICEID = @BO, SYNCDATE = @NOW, QUEUED = 0 WHERE CONNECTORID = @ID " +
                "AND FRONTOFFICEID = @FO AND BACKOFFICETYPE = @BOTYPE", "@BO", backOfficeId, "@NOW", DateTime.Now, "@ID", connector.EntityID,
                "@FO", new Guid(XMLUtilities.Text(record, "ACTRecordID")), "@BOTYPE", backOfficeType);
            return true;
        }

        internal void RemoveLink(Guid entityId, string frontOfficeId, string frontOfficeType, string backOfficeType)
        {
            Database.Execute("DELETE FROM TBL_BUSINESSLINK WHERE CONNECTORID = @ID AND FRONTOFFICEID = @FO AND FRONTOFFICETYPE = @FOTYPE " +
                "AND BACKOFFICETYPE = @BOTYPE", "@ID", entityId, "@FO", new Guid(frontOfficeId), "@FOTYPE", frontOfficeType, "@BOTYPE", backOfficeType);
        }

        /// <summary>The front-office records (ID, type, SYNCDATE) linked to the back-office record.</summary>
        private List<object[]> GetFrontOfficeLinks(Guid entityId, string backOfficeId, string backOfficeType)
        {
            List<object[]> links = new List<object[]>();
            Database.Read("SELECT FRONTOFFICEID, FRONTOFFICETYPE, SYNCDATE FROM TBL_BUSINESSLINK WHERE CONNECTORID = @ID AND BACKOFFICEID = @BO " +
                "AND BACKOFFICETYPE = @BOTYPE", new object[] { "@ID", entityId, "@BO", backOfficeId, "@BOTYPE", backOfficeType },
                r => links.Add(new object[] { r.GetGuid(0), r.GetString(1), r.GetDateTime(2) }));
            return links;
        }

        public AccessorConfig GetAccessorConfigInfo(Guid entityId, Guid userId)
        {
            return new AccessorConfig(this, entityId, userId);
        }

        /// <summary>The front-office type the connector's record type links to (CONTACT when the map does not say).</summary>
        internal static string FrontOfficeTypeOf(BaseConnector connector, string backOfficeType)
        {
            string type = (string)connector.ContentMapper.FrontOfficeTypes[backOfficeType];
            return string.IsNullOrEmpty(type) ? "CONTACT" : type;
        }

        /// <summary>The column of the contact (CONTACT) or company (COMPANY) field with this display name, or null.</summary>
        internal string ColumnOf(string frontOfficeType, string displayName)
        {
            MutableEntityFieldDescriptor[] fields = frontOfficeType == "COMPANY"
                ? framework.Companies.GetMutableEntityFieldDescriptors()
                : framework.Contacts.GetMutableEntityFieldDescriptors();
            MutableEntityFieldDescriptor field = Array.Find(fields, f => f.DisplayName == displayName && f.TableName == "TBL_" + frontOfficeType);
            return field == null ? null : field.ColumnName;
        }
    }
}
