/*
 * Stand-in for the CRM host's accounting-link connectors. A connector is one back-office plug-in (ID: the
 * plug-in GUID its messages are routed by) set up against one company file, saved as a row of
 * TBL_BL_CONNECTOR (EntityID) with its credentials, preferences, branding and field map. The factory
 * hands out each registered plug-in's saved connectors, or a new one when the plug-in has none yet.
 */
using System;
using System.Collections;
using System.Xml;
using Act.Framework.BusinessLink.LinkConnector.Connectors;
using Act.Framework.BusinessLink.LinkConnector.Content;
using Act.Framework.BusinessLink.Synchronization.Logging;
using Mono.Data.Sqlite;

namespace Act.Framework.BusinessLink.LinkConnector
{
    public enum ConnectorType
    {
        Erp
    }

    /// <summary>Named settings of a connector (LINK = AUTO or MANUAL, SYNC_CONFLICT_RULE...).</summary>
    public class PreferenceCollection : Hashtable
    {
        internal string ToXml()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("Preferences"));
            foreach (DictionaryEntry entry in this)
            {
                XmlElement pref = doc.CreateElement("Pref");
                pref.SetAttribute("Name", (string)entry.Key);
                pref.InnerText = Convert.ToString(entry.Value);
                doc.DocumentElement.AppendChild(pref);
            }
            return doc.OuterXml;
        }

        internal void Load(string xml)
        {
            Clear();
            foreach (XmlElement pref in XMLUtilities.Load(xml).SelectNodes("Preferences/Pref"))
                this[pref.GetAttribute("Name")] = pref.InnerText;
        }
    }

    /// <summary>How the connector reaches the back office: the company file and its parameters.</summary>
    public class Credentials
    {
        internal Credentials()
        {
            ConnectionString = string.Empty;
            DatabaseName = string.Empty;
            Parm1 = string.Empty;
            Parm2 = string.Empty;
            LastSyncTime = DateTime.Now;
            PrefCollection = new PreferenceCollection();
        }

        public string ConnectionString { get; set; }

        public string DatabaseName { get; set; }

        public string Parm1 { get; set; }

        public string Parm2 { get; set; }

        public bool IsActive { get; set; }

        public DateTime LastSyncTime { get; set; }

        public PreferenceCollection PrefCollection { get; private set; }
    }

    /// <summary>The back office's names as its connector information (CONNECTOR_INFO) gives them.</summary>
    public class BrandingInfo
    {
        internal BrandingInfo()
        {
            ProductName = Vendor = Version = DisplayInfo = string.Empty;
        }

        public string ProductName { get; private set; }

        public string Vendor { get; private set; }

        public string Version { get; private set; }

        public string DisplayInfo { get; private set; }

        /// <summary>The document last read, kept with the saved connector.</summary>
        internal string Xml { get; private set; }

        public void Initialize(XmlDocument doc)
        {
            ProductName = XMLUtilities.Text(doc, "Connector/ConnectorInformation/PRODUCT-NAME");
            Vendor = XMLUtilities.Text(doc, "Connector/ConnectorInformation/VENDOR");
            Version = XMLUtilities.Text(doc, "Connector/ReleaseInformation/VERSION");
            DisplayInfo = XMLUtilities.Text(doc, "Connector/ADDITIONALDISPLAYINFO");
            Xml = doc == null ? null : doc.OuterXml;
        }

        /// <summary>True when the connector information names the same product, vendor and version.</summary>
        public bool Equals(XmlDocument doc)
        {
            return ProductName == XMLUtilities.Text(doc, "Connector/ConnectorInformation/PRODUCT-NAME") &&
                Vendor == XMLUtilities.Text(doc, "Connector/ConnectorInformation/VENDOR") &&
                Version == XMLUtilities.Text(doc, "Connector/ReleaseInformation/VERSION") &&
                DisplayInfo == XMLUtilities.Text(doc, "Connector/ADDITIONALDISPLAYINFO");
        }
    }

    public abstract class BaseConnector
    {
        private readonly BusinessLinkManager manager;

        internal BaseConnector(BusinessLinkManager manager, Guid id, Guid entityId)
        {
            this.manager = manager;
            ID = id;
            EntityID = entityId;
            Credentials = new Credentials();
            BrandingInfo = new BrandingInfo();
            ContentMapper = new ERPContentMapper(manager);
        }

        /// <summary>The back-office plug-in's GUID.</summary>
        public Guid ID { get; private set; }

        /// <summary>The saved connector's key.</summary>
        public Guid EntityID { get; set; }

        public bool IsNew { get; set; }

        public bool Active
        {
            get { return Credentials.IsActive; }
            set { Credentials.IsActive = value; }
        }

        public Credentials Credentials { get; private set; }

        public BrandingInfo BrandingInfo { get; private set; }

        public ERPContentMapper ContentMapper { get; private set; }

        /// <summary>Reads the saved connector again: credentials, preferences, branding and field map.</summary>
        public void Initialize(Guid entityId)
        {
            EntityID = entityId;
            manager.Database.Read("SELECT CONNECTIONSTRING, DATABASENAME, PARM1, PARM2, ISACTIVE, LASTSYNCTIME, PREFERENCES, BRANDING, FIELDMAP " +
                "FROM TBL_BL_CONNECTOR WHERE ENTITYID = @ID", new object[] { "@ID", entityId }, r =>
            {
                Credentials.ConnectionString = r.GetString(0);
                Credentials.DatabaseName = r.GetString(1);
                Credentials.Parm1 = r.GetString(2);
                Credentials.Parm2 = r.GetString(3);
                Credentials.IsActive = r.GetBoolean(4);
                Credentials.LastSyncTime = r.GetDateTime(5);
                Credentials.PrefCollection.Load(r.GetString(6));
                BrandingInfo.Initialize(XMLUtilities.Load(r.IsDBNull(7) ? null : r.GetString(7)));
                ContentMapper.Load(XMLUtilities.Load(r.IsDBNull(8) ? null : r.GetString(8)));
                IsNew = false;
            });
        }

        /// <summary>Takes the credentials of a connection document.</summary>
        public void Initialize(XmlDocument doc)
        {
            InitializeCredentials(doc);
        }

        /// <summary>Takes the company file, database name and parameters of a connection document (CONNECTION).</summary>
        public void InitializeCredentials(XmlDocument doc)
        {
            Credentials.DatabaseName = XMLUtilities.Text(doc, "Connection/ConnectionInformation/DATABASE");
            Credentials.ConnectionString = XMLUtilities.Text(doc, "Connection/ConnectionInformation/CONNECTION_STRING");
            XmlElement parms = (XmlElement)doc.SelectSingleNode("Connection/ConnectionInformation/CONNECTION_STRING_PARMS");
            if (parms != null)
            {
                Credentials.Parm1 = parms.GetAttribute("PARM1");
                Credentials.Parm2 = parms.GetAttribute("PARM2");
            }
        }

        public void InitializeBrandingInfo(XmlDocument doc)
        {
            BrandingInfo.Initialize(doc);
        }

        /// <summary>Builds the content mapper from the back office's field map (the GET_FIELDMAPPING reply).</summary>
        public void InitializeContentMapper(XmlDocument doc)
        {
            ContentMapper.Load(doc);
        }

        public bool IsMapped()
        {
            return ContentMapper.BackOfficeRecordTypes.Count > 0;
        }

        public bool IsConfigured()
        {
            return Credentials.ConnectionString.Length > 0;
        }

        public bool Save()
        {
            return Save(true);
        }

        /// <summary>
        /// Saves the connector; a new one keeps its field map unsaved unless saveMappingsIfNew. An active
        /// connector leaves every other saved connector inactive.
        /// </summary>
        public bool Save(bool saveMappingsIfNew)
        {
            try
            {
                string map = (!IsNew || saveMappingsIfNew) && ContentMapper.Map != null ? ContentMapper.Map.OuterXml : null;
                using (SqliteConnection connection = manager.Database.Open())
                using (SqliteTransaction transaction = connection.BeginTransaction())
                {
                    if (Active)
                        Database.Execute(connection, "UPDATE TBL_BL_CONNECTOR SET ISACTIVE = 0 WHERE ENTITYID <> @ID", "@ID", EntityID);
                    Database.Execute(connection, "INSERT OR REPLACE INTO TBL_BL_CONNECTOR (ENTITYID, PLUGINID, CONNECTIONSTRING, DATABASENAME, " +
                        "PARM1, PARM2, ISACTIVE, LASTSYNCTIME, PREFERENCES, BRANDING, FIELDMAP) VALUES (@ID, @PLUGIN, @CONNECTION, @DATABASE, " +
                        "@PARM1, @PARM2, @ACTIVE, @SYNC, @PREFS, @BRANDING, COALESCE(@MAP, (SELECT FIELDMAP FROM TBL_BL_CONNECTOR WHERE ENTITYID = @ID)))",
                        "@ID", EntityID, "@PLUGIN", ID, "@CONNECTION", Credentials.ConnectionString ?? string.Empty,
                        "@DATABASE", Credentials.DatabaseName ?? string.Empty, "@PARM1", Credentials.Parm1 ?? string.Empty,
                        "@PARM2", Credentials.Parm2 ?? string.Empty, "@ACTIVE", Active, "@SYNC", Credentials.LastSyncTime,
                        "@PREFS", Credentials.PrefCollection.ToXml(), "@BRANDING", BrandingInfo.Xml, "@MAP", map);
                    transaction.Commit();
                }
                IsNew = false;
                return true;
            }
            catch (Exception ex)
            {
                RotatingTracer.Instance.WriteException(ex);
                return false;
            }
        }

        /// <summary>Deletes the saved connector with its links.</summary>
        public void Delete()
        {
            manager.RemoveConnectorEntity(EntityID);
        }
    }

    public class ConnectorFactory
    {
        private readonly BusinessLinkManager manager;

        internal ConnectorFactory(BusinessLinkManager manager)
        {
            this.manager = manager;
        }

        /// <summary>The saved connectors of each registered plug-in (keyed by its GUID), or a new one for a plug-in without any.</summary>
        public ERPConnectorList GetConnectorList(ConnectorType type, Hashtable plugins)
        {
            ERPConnectorList list = new ERPConnectorList();
            foreach (Guid plugin in plugins.Keys)
            {
                ArrayList saved = new ArrayList();
                manager.Database.Read("SELECT ENTITYID FROM TBL_BL_CONNECTOR WHERE PLUGINID = @PLUGIN", new object[] { "@PLUGIN", plugin },
                    r => saved.Add(r.GetGuid(0)));
                foreach (Guid entityId in saved)
                {
                    ERPConnector connector = new ERPConnector(manager, plugin, entityId);
                    connector.Initialize(entityId);
                    list.Add(connector);
                }
                if (saved.Count == 0)
                    list.Add(CreateNewConnector(type, plugin));
            }
            return list;
        }

        public BaseConnector CreateNewConnector(ConnectorType type, object pluginId)
        {
            return new ERPConnector(manager, (Guid)pluginId, Guid.NewGuid()) { IsNew = true };
        }
    }
}

namespace Act.Framework.BusinessLink.LinkConnector.Connectors
{
    public class ERPConnector : BaseConnector
    {
        internal ERPConnector(BusinessLinkManager manager, Guid id, Guid entityId)
            : base(manager, id, entityId)
        {
        }
    }

    public class ERPConnectorList : ArrayList
    {
    }
}
