/*
 * Stand-in for the CRM host's business-link import and update.
 * Import: the back office's records arrive in batches (Import/Records/Record) and are kept in the
 * pre-filter store TBL_BL_PREFILTER; linked ones are not offered. The ones the user ticks are tagged,
 * taken into the import queue and, when the import is finished (not stopped), created as contacts or
 * companies through the field map, each linked to its back-office record. A contact's first and last
 * name, when the record leaves them empty, come from its full name, as when the user types a name.
 * Update: back-office changes are written into the linked records; linked records edited in the front
 * office since their SYNCDATE are queued, sent in batches as Update transactions and marked in step
 * when the back office has acknowledged them. The connector's SYNC_CONFLICT_RULE preference limits the
 * direction (ONEWAYBO: back office to front office only, ONEWAYACT: the other way) or, with
 * TWOWAYACT, keeps a front-office edit over a back-office change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading;
using System.Xml;
using Act.Framework.BusinessLink.LinkConnector;
using Act.Framework.BusinessLink.LinkConnector.Content;
using Act.Framework.BusinessLink.Messaging;
using Act.Framework.BusinessLink.Synchronization.Logging;
using Mono.Data.Sqlite;

namespace Act.Framework.BusinessLink
{
    public partial class BusinessLinkManager
    {
        private const int TransactionBatchSize = 50;

        private readonly object importLock = new object();
        private readonly Dictionary<Guid, ERPContentMapper> preFilterMappers = new Dictionary<Guid, ERPContentMapper>();
        private readonly List<KeyValuePair<DateTime, string>> syncErrors = new List<KeyValuePair<DateTime, string>>();
        private int pendingImports;
        private SinkEvent hostSink;

        #region Import

        /// <summary>Drops the import queue an earlier (stopped) import left.</summary>
        public void PreImportCleanup(BaseConnector connector)
        {
            Database.Execute("DELETE FROM TBL_BL_PREFILTER WHERE TAGGED > 0");
        }

        /// <summary>Starts the connector's update queue afresh.</summary>
        public void InitializeSyncQueues(BaseConnector connector)
        {
            Database.Execute("UPDATE TBL_BUSINESSLINK SET QUEUED = 0 WHERE CONNECTORID = @ID", "@ID", connector.EntityID);
        }

        public void CleanupPrefilterQueue()
        {
            Database.Execute("DELETE FROM TBL_BL_PREFILTER");
        }

        /// <summary>Stores one batch of back-office records; the document is copied first, as the caller reuses it.</summary>
        public void Import(XmlDocument doc)
        {
            lock (importLock)
                pendingImports++;
            try
            {
                XmlDocument batch = (XmlDocument)doc.Clone();
                lock (importLock)
                {
                    using (SqliteConnection connection = Database.Open())
                    using (SqliteTransaction transaction = connection.BeginTransaction())
                    {
                        foreach (XmlNode record in batch.SelectNodes("Import/Records/Record"))
                            Database.Execute(connection, "INSERT OR REPLACE INTO TBL_BL_PREFILTER (RECORDTYPE, RECORDID, RECORDXML, TAGGED) " +
                                "VALUES (@TYPE, @ID, @XML, 0)", "@TYPE", XMLUtilities.Text(record, "RecordType"),
                                "@ID", XMLUtilities.Text(record, "RecordID"), "@XML", record.OuterXml);
                        transaction.Commit();
                    }
                }
            }
            finally
            {
                lock (importLock)
                {
                    pendingImports--;
                    Monitor.PulseAll(importLock);
                }
            }
        }

        /// <summary>Returns when every batch handed to Import is stored.</summary>
        public void ImportLoadComplete()
        {
            lock (importLock)
            {
                while (pendingImports > 0)
                    Monitor.Wait(importLock);
            }
        }

        /// <summary>Takes the connector's field map as the columns of its pre-filter data.</summary>
        public void CreateExplodedPreFilterViews(BaseConnector connector)
        {
            preFilterMappers[connector.EntityID] = connector.ContentMapper;
        }

        /// <summary>
        /// The stored records of a type that are not linked yet (LoadImportData takes no linked record),
        /// one column per linked field (named by ConnectorLinkID) and RecordID; with a query (a
        /// DataView.RowFilter expression over those columns) only the records meeting it, with their type
        /// in ImportRecordType.
        /// </summary>
        public DataSet GetExplodedPreFilterData(Guid entityId, string recordType, string query)
        {
            DataTable table = new DataTable(recordType);
            List<Link> links = new List<Link>();
            foreach (Link link in preFilterMappers[entityId].LinkableFieldList)
            {
                if (link.BackOfficeRecordType == recordType && link.IsLinked && !table.Columns.Contains(link.ConnectorLinkID))
                {
                    table.Columns.Add(link.ConnectorLinkID);
                    links.Add(link);
                }
            }
            table.Columns.Add("RecordID");
            bool advanced = !string.IsNullOrEmpty(query);
            if (advanced)
                table.Columns.Add("ImportRecordType");

            Database.Read("SELECT RECORDXML FROM TBL_BL_PREFILTER P WHERE RECORDTYPE = @TYPE AND NOT EXISTS (SELECT 1 FROM TBL_BUSINESSLINK L " +
                "WHERE L.CONNECTORID = @ID AND L.BACKOFFICEID = P.RECORDID AND L.BACKOFFICETYPE = P.RECORDTYPE) ORDER BY ROWID",
                new object[] { "@TYPE", recordType, "@ID", entityId }, r =>
            {
                XmlElement record = XMLUtilities.Load(r.GetString(0)).DocumentElement;
                DataRow row = table.NewRow();
                foreach (Link link in links)
                    row[link.ConnectorLinkID] = XMLUtilities.Text(record, link.ElementName);
                row["RecordID"] = XMLUtilities.Text(record, "RecordID");
                if (advanced)
                    row["ImportRecordType"] = recordType;
                table.Rows.Add(row);
            });
            if (advanced)
                table = new DataView(table, query, null, DataViewRowState.CurrentRows).ToTable(recordType);

            DataSet data = new DataSet();
            data.Tables.Add(table);
            return data;
        }

        /// <summary>Tags the stored records with these record IDs for import.</summary>
        public void MoveTaggedListToImportQueue(BaseConnector connector, ArrayList recordIds)
        {
            using (SqliteConnection connection = Database.Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                foreach (object recordId in recordIds)
                    Database.Execute(connection, "UPDATE TBL_BL_PREFILTER SET TAGGED = 1 WHERE RECORDID = @ID", "@ID", Convert.ToString(recordId));
                transaction.Commit();
            }
        }

        /// <summary>
        /// Takes the tagged records into the import queue (TAGGED = 2); a record linked already is not
        /// imported again. Progress goes to the front office as BROADCAST_SYNC_PROGRESS_UPDATE (SyncStatistics).
        /// </summary>
        public void LoadImportData(BaseConnector connector)
        {
            List<XmlElement> records = new List<XmlElement>();
            Database.Read("SELECT RECORDXML FROM TBL_BL_PREFILTER WHERE TAGGED = 1 ORDER BY ROWID", null,
                r => records.Add(XMLUtilities.Load(r.GetString(0)).DocumentElement));
            int succeeded = 0, failed = 0;
            foreach (XmlElement record in records)
            {
                string backOfficeType = XMLUtilities.Text(record, "RecordType");
                string backOfficeId = XMLUtilities.Text(record, "RecordID");
                if (GetFrontOfficeLinks(connector.EntityID, backOfficeId, backOfficeType).Count > 0)
                {
                    RotatingTracer.Instance.WriteException(backOfficeType + " " + backOfficeId + " is linked already.");
                    failed++;
                }
                else
                {
                    Database.Execute("UPDATE TBL_BL_PREFILTER SET TAGGED = 2 WHERE RECORDTYPE = @TYPE AND RECORDID = @ID",
                        "@TYPE", backOfficeType, "@ID", backOfficeId);
                    succeeded++;
                }
                PostImportProgress(records.Count, succeeded, failed);
            }
        }

        /// <summary>
        /// Creates a contact or company from each record of the import queue through the field map, links
        /// it, and drops the queue. The import calls this only when its progress window closes with Done,
        /// so an import stopped there creates nothing.
        /// </summary>
        public void AfterImportQueueCleanup(BaseConnector connector)
        {
            List<XmlElement> records = new List<XmlElement>();
            Database.Read("SELECT RECORDXML FROM TBL_BL_PREFILTER WHERE TAGGED = 2 ORDER BY ROWID", null,
                r => records.Add(XMLUtilities.Load(r.GetString(0)).DocumentElement));
            foreach (XmlElement record in records)
            {
                try
                {
                    string backOfficeType = XMLUtilities.Text(record, "RecordType");
                    string frontOfficeType = FrontOfficeTypeOf(connector, backOfficeType);
                    Guid frontOfficeId = Guid.NewGuid();
                    Dictionary<string, object> values = Values(connector, record, backOfficeType, frontOfficeType);
                    values["RECORDMANAGERID"] = framework.CurrentUser.ID;
                    values["EDITDATE"] = DateTime.Now;
                    values[frontOfficeType + "ID"] = frontOfficeId;
                    List<object> parameters = new List<object>();
                    foreach (KeyValuePair<string, object> value in values)
                        parameters.AddRange(new[] { "@" + value.Key, value.Value });
                    Database.Execute("INSERT INTO TBL_" + frontOfficeType + " (" + string.Join(", ", new List<string>(values.Keys).ToArray()) + ") VALUES (@" +
                        string.Join(", @", new List<string>(values.Keys).ToArray()) + ")", parameters.ToArray());
                    CreateLink(connector.EntityID, frontOfficeId.ToString(), XMLUtilities.Text(record, "RecordID"), frontOfficeType, backOfficeType);
                }
                catch (Exception ex)
                {
                    RotatingTracer.Instance.WriteException(ex);
                }
            }
            Database.Execute("DELETE FROM TBL_BL_PREFILTER WHERE TAGGED > 0");
        }

        private void PostImportProgress(int total, int succeeded, int failed)
        {
            if (hostSink == null)
                hostSink = new SinkEvent(string.Empty);
            XmlDocument statistics = new XmlDocument();
            statistics.LoadXml(string.Format("<SyncStatistics><TotalExpectedRecords>{0}</TotalExpectedRecords><GrandTotalSucceeded>{1}" +
                "</GrandTotalSucceeded><GrandTotalFailed>{2}</GrandTotalFailed></SyncStatistics>", total, succeeded, failed));
            hostSink.OnPostMessageToFrontOffice(new SinkMessage(this, null, (int)BusinessMessageEnum.BROADCAST_SYNC_PROGRESS_UPDATE, statistics, string.Empty));
        }

        #endregion

        #region Update

        /// <summary>
        /// Writes the back-office records of a transaction document (Transactions/Records/Record) into the
        /// front-office records linked to them; a link whose record is gone is reported as a sync error.
        /// </summary>
        public void LoadBackOfficeTransactions(BaseConnector connector, XmlDocument doc)
        {
            string rule = (string)connector.Credentials.PrefCollection["SYNC_CONFLICT_RULE"];
            if (rule == "ONEWAYACT")
                return;
            foreach (XmlNode record in doc.SelectNodes("Transactions/Records/Record"))
            {
                string backOfficeType = XMLUtilities.Text(record, "RecordType");
                string backOfficeId = XMLUtilities.Text(record, "RecordID");
                foreach (object[] link in GetFrontOfficeLinks(connector.EntityID, backOfficeId, backOfficeType))
                {
                    string frontOfficeType = (string)link[1];
                    object[] key = { "@ID", connector.EntityID, "@FO", link[0], "@BOTYPE", backOfficeType };
                    string linkCondition = "FROM TBL_BUSINESSLINK L WHERE L.CONNECTORID = @ID AND L.FRONTOFFICEID = @FO AND L.BACKOFFICETYPE = @BOTYPE";
                    if (rule == "TWOWAYACT" && Count("SELECT COUNT(*) " + linkCondition + " AND " + ChangedSinceSync(frontOfficeType), key) > 0)
                        continue;
                    Dictionary<string, object> values = Values(connector, record, backOfficeType, frontOfficeType);
                    values["EDITDATE"] = DateTime.Now;
                    List<object> parameters = new List<object> { "@RECORDID", link[0] };
                    List<string> assignments = new List<string>();
                    foreach (KeyValuePair<string, object> value in values)
                    {
                        assignments.Add(value.Key + " = @" + value.Key);
                        parameters.AddRange(new[] { "@" + value.Key, value.Value });
                    }
                    if (Database.Execute("UPDATE TBL_" + frontOfficeType + " SET " + string.Join(", ", assignments.ToArray()) + " WHERE " + frontOfficeType +
                        "ID = @RECORDID", parameters.ToArray()) == 0)
                    {
                        AddSyncError(record, "The linked " + frontOfficeType.ToLowerInvariant() + " record no longer exists.");
                        continue;
                    }
                    Database.Execute("UPDATE TBL_BUSINESSLINK SET SYNCDATE = @NOW WHERE CONNECTORID = @ID AND FRONTOFFICEID = @FO AND BACKOFFICETYPE = @BOTYPE",
                        "@NOW", DateTime.Now, "@ID", connector.EntityID, "@FO", link[0], "@BOTYPE", backOfficeType);
                }
            }
        }

        /// <summary>Queues the connector's linked records edited in the front office since they were last in step.</summary>
        public void RunSync(BaseConnector connector)
        {
            if ((string)connector.Credentials.PrefCollection["SYNC_CONFLICT_RULE"] == "ONEWAYBO")
                return;
            foreach (string frontOfficeType in new[] { "CONTACT", "COMPANY" })
                Database.Execute("UPDATE TBL_BUSINESSLINK SET QUEUED = 1 WHERE ROWID IN (SELECT L.ROWID FROM TBL_BUSINESSLINK L WHERE L.CONNECTORID = @ID " +
                    "AND L.QUEUED = 0 AND L.FRONTOFFICETYPE = @FOTYPE AND " + ChangedSinceSync(frontOfficeType) + ")",
                    "@ID", connector.EntityID, "@FOTYPE", frontOfficeType);
        }

        /// <summary>The sync errors (Record@Action XML) reported since the UTC time (yyyy-MM-dd HH:mm:ss).</summary>
        public ArrayList GetSyncErrorTransactions(BaseConnector connector, string sinceUtc)
        {
            DateTime since = DateTime.ParseExact(sinceUtc, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            ArrayList errors = new ArrayList();
            lock (syncErrors)
            {
                foreach (KeyValuePair<DateTime, string> error in syncErrors)
                    if (error.Key >= since)
                        errors.Add(error.Value);
            }
            return errors;
        }

        /// <summary>
        /// The next batch of queued records as Update transactions (TRANSACTION_TEMPLATE, the fields of
        /// the field map), marked sent; true while more are queued.
        /// </summary>
        public bool CreateFrontOfficeTransactions(BaseConnector connector, ref XmlDocument doc)
        {
            doc = XMLUtilities.GetResourcedDoc((int)ResourceFiles.TRANSACTION_TEMPLATE);
            XmlNode records = doc.SelectSingleNode("Transactions/Records");
            List<object[]> queued = new List<object[]>();
            Database.Read("SELECT FRONTOFFICEID, FRONTOFFICETYPE, BACKOFFICEID, BACKOFFICETYPE FROM TBL_BUSINESSLINK WHERE CONNECTORID = @ID " +
                "AND QUEUED = 1 ORDER BY SYNCDATE LIMIT " + TransactionBatchSize, new object[] { "@ID", connector.EntityID },
                r => queued.Add(new object[] { r.GetGuid(0), r.GetString(1), r.GetString(2), r.GetString(3) }));
            foreach (object[] link in queued)
            {
                string frontOfficeType = (string)link[1], backOfficeType = (string)link[3];
                Dictionary<string, string> row = null;
                Database.Read("SELECT * FROM TBL_" + frontOfficeType + " WHERE " + frontOfficeType + "ID = @FO", new object[] { "@FO", link[0] }, r =>
                {
                    row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < r.FieldCount; i++)
                        row[r.GetName(i)] = r.IsDBNull(i) ? string.Empty : Convert.ToString(r.GetValue(i));
                });
                if (row != null)
                {
                    XmlElement record = doc.CreateElement("Record");
                    record.SetAttribute("Action", "Update");
                    AddElement(record, "RecordType", backOfficeType);
                    AddElement(record, "RecordID", (string)link[2]);
                    AddElement(record, "ACTRecordID", link[0].ToString());
                    foreach (Link field in connector.ContentMapper.LinkableFieldList)
                    {
                        string column = field.IsLinked && field.BackOfficeRecordType == backOfficeType && field.FrontOfficeType == frontOfficeType
                            ? ColumnOf(frontOfficeType, field.FrontOfficeName) : null;
                        if (column != null && record.SelectSingleNode(field.ElementName) == null)
                            AddElement(record, field.ElementName, row[column]);
                    }
                    records.AppendChild(record);
                }
                Database.Execute("UPDATE TBL_BUSINESSLINK SET QUEUED = 2 WHERE CONNECTORID = @ID AND FRONTOFFICEID = @FO AND BACKOFFICETYPE = @BOTYPE",
                    "@ID", connector.EntityID, "@FO", link[0], "@BOTYPE", backOfficeType);
            }
            doc.SelectSingleNode("Transactions/Parms/Identity/info").InnerText = records.ChildNodes.Count.ToString();
            return Count("SELECT COUNT(*) FROM TBL_BUSINESSLINK WHERE CONNECTORID = @ID AND QUEUED = 1", new object[] { "@ID", connector.EntityID }) > 0;
        }

        /// <summary>
        /// Takes the back office's transaction status (TransactionStatus/Records/Record): a record it added is
        /// linked; then the records sent are marked in step.
        /// </summary>
        public void ProcessBOACKs(BaseConnector connector, ref XmlDocument doc)
        {
            foreach (XmlNode ack in doc.SelectNodes("TransactionStatus/Records/Record"))
            {
                string backOfficeType = XMLUtilities.Text(ack, "RecordType");
                if (XMLUtilities.Text(ack, "SyncStatusCode") == "ITEM_ADDED" && XMLUtilities.Text(ack, "RecordID").Length > 0 &&
                    XMLUtilities.Text(ack, "ACTRecordID").Length > 0)
                    CreateLink(connector.EntityID, XMLUtilities.Text(ack, "ACTRecordID"), XMLUtilities.Text(ack, "RecordID"),
                        FrontOfficeTypeOf(connector, backOfficeType), backOfficeType);
            }
            Database.Execute("UPDATE TBL_BUSINESSLINK SET QUEUED = 0, SYNCDATE = @NOW WHERE CONNECTORID = @ID AND QUEUED = 2",
                "@NOW", DateTime.Now, "@ID", connector.EntityID);
        }

        /// <summary>SQL testing whether the record of link L was edited since L's SYNCDATE.</summary>
        private static string ChangedSinceSync(string frontOfficeType)
        {
            return "EXISTS (SELECT 1 FROM TBL_" + frontOfficeType + " R WHERE R." + frontOfficeType + "ID = L.FRONTOFFICEID COLLATE NOCASE " +
                "AND julianday(R.EDITDATE) > julianday(L.SYNCDATE))";
        }

        private void AddSyncError(XmlNode record, string error)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Record");
            root.SetAttribute("Action", record.Attributes["Action"] == null ? "Update" : record.Attributes["Action"].Value);
            doc.AppendChild(root);
            AddElement(root, "RecordType", XMLUtilities.Text(record, "RecordType"));
            AddElement(root, "RecordID", XMLUtilities.Text(record, "RecordID"));
            AddElement(root, "Error", error);
            lock (syncErrors)
                syncErrors.Add(new KeyValuePair<DateTime, string>(DateTime.UtcNow, doc.OuterXml));
        }

        #endregion

        /// <summary>
        /// The front-office columns and values the field map takes from a back-office record; a contact's
        /// empty first and last name are split from its full name (the last word the last name).
        /// </summary>
        private Dictionary<string, object> Values(BaseConnector connector, XmlNode record, string backOfficeType, string frontOfficeType)
        {
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (Link link in connector.ContentMapper.LinkableFieldList)
            {
                if (!link.IsLinked || link.BackOfficeRecordType != backOfficeType || link.FrontOfficeType != frontOfficeType)
                    continue;
                XmlNode element = record.SelectSingleNode(link.ElementName);
                string column = ColumnOf(frontOfficeType, link.FrontOfficeName);
                if (element != null && column != null)
                    values[column] = element.InnerText;
            }
            object fullName, first, last;
            values.TryGetValue("FIRSTNAME", out first);
            values.TryGetValue("LASTNAME", out last);
            if (frontOfficeType == "CONTACT" && values.TryGetValue("FULLNAME", out fullName) && Convert.ToString(first) + Convert.ToString(last) == string.Empty)
            {
                string name = Convert.ToString(fullName).Trim();
                values["FIRSTNAME"] = name.LastIndexOf(' ') < 0 ? string.Empty : name.Substring(0, name.LastIndexOf(' ')).Trim();
                values["LASTNAME"] = name.Substring(name.LastIndexOf(' ') + 1);
            }
            return values;
        }

        private int Count(string sql, object[] parameters)
        {
            int count = 0;
            Database.Read(sql, parameters, r => count = r.GetInt32(0));
            return count;
        }

        private static void AddElement(XmlElement parent, string name, string value)
        {
            parent.AppendChild(parent.OwnerDocument.CreateElement(name)).InnerText = value;
        }
    }
}
