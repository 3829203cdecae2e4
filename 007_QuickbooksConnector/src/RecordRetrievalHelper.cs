using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Data.SqlClient;
using System.Data;
using QuickbooksConnector;
using QuickbooksConnector.Requests;

namespace QuickbooksConnector
{
    /// <summary>
    /// Handles retrieval of records from the QuickBooks application using the Session object.
    /// </summary>
    class RecordRetrievalHelper
    {
        private Session _session;
        private DataSet ds;

        /// <summary>
        /// Constructor.  Is only given a Session object
        /// </summary>
        /// <param name="session">Connection to the QuickBooks application</param>
        internal RecordRetrievalHelper(Session session) 
        { 
            _session = session; 
        }

        /// <summary>
        /// Uses the record type and the record ID to select a specific record from the QuickBooks database
        /// </summary>
        /// <param name="recordID">The ListID of the record being retrieved</param>
        /// <param name="recordType">Either Customers or Vendors</param>
        /// <returns>Customer or Vendor record</returns>
        internal ContactBase SelectSingleRecordByID(string recordID, string recordType)
        {
            if (recordType == "Customers")
                return GetCustomerRecord(recordID);
            else
                return GetVendorRecord(recordID);
        }

        internal Dictionary<string, ContactBase> GetContactBaseMatches(Dictionary<string, string> uniqueMatchesForBatchFetch)
        {
            Dictionary<string, ContactBase> results = new Dictionary<string, ContactBase>();

            CustomerQueryRq cq = new CustomerQueryRq();
            VendorQueryRq vq = new VendorQueryRq();

            foreach (KeyValuePair<string, string> item in uniqueMatchesForBatchFetch)
            {
                string recordID = item.Key;
                string recordType = item.Value;
                if (recordType == "Customers")
                {
                    cq.ListIds.Add(recordID);
                }
                else
                {
                    vq.ListIds.Add(recordID);
                }
            }

            if ((cq.ListIds.Count == 0) && (vq.ListIds.Count == 0))
            {
                return results;
            }

            Request request = new Request();
            if (cq.ListIds.Count > 0)
            {
                request.AddQuery(cq);
            }
            if (vq.ListIds.Count > 0)
            {
                request.AddQuery(vq);
            }
            String requestXml = request.GetXml();
            String response = _session.ProcessRequest(requestXml);
            ResponseHandler handler = new ResponseHandler(response);
            CustomerQueryRs rsCustomer = new CustomerQueryRs();
            XmlReader reader = handler.LocateResponse(ResponseType.CustomerQueryRs);
            if (reader != null)
            {
                rsCustomer.Deserialize(reader);
            }

            handler = new ResponseHandler(response);
            VendorQueryRs rsVendor = new VendorQueryRs();
            reader = handler.LocateResponse(ResponseType.VendorQueryRs);
            if (reader != null)
            {
                rsVendor.Deserialize(reader);
            }

            foreach (ContactBase item in rsCustomer.Items)
            {
                results.Add(item.ListId, item);
            }
            foreach (ContactBase item in rsVendor.Items)
            {
                results.Add(item.ListId, item);
            }

            return results;
        }

        /// <summary>
        /// Selects specific customer record from the QucikBooks database
        /// </summary>
        /// <param name="recordID">The ListID of the customer record being retrieved</param>
        /// <returns>Contact</returns>
        private ContactBase GetCustomerRecord(string recordID)
        {
            CustomerQueryRq customerQueryRq = new CustomerQueryRq();
            customerQueryRq.ListIds.Add(recordID);

            Request request = new Request(customerQueryRq);
            ResponseHandler handler = new ResponseHandler(_session.ProcessRequest(request.GetXml()));
            CustomerQueryRs rs = new CustomerQueryRs();
            rs.Deserialize(handler.LocateResponse(ResponseType.CustomerQueryRs));

            if (rs.Items.Count == 0)
                return null;

            return rs.Items[0];
        }

        /// <summary>
        /// Selects specific vendor record from the QucikBooks database
        /// </summary>
        /// <param name="recordID">The ListID of the vendor record being retrieved</param>
        /// <returns>Contact</returns>
        private ContactBase GetVendorRecord(string recordID)
        {
            VendorQueryRq vendorQueryRq = new VendorQueryRq();
            vendorQueryRq.ListIds.Add(recordID);

            Request request = new Request(vendorQueryRq);
            ResponseHandler handler = new ResponseHandler(_session.ProcessRequest(request.GetXml()));
            VendorQueryRs rs = new VendorQueryRs();
            rs.Deserialize(handler.LocateResponse(ResponseType.VendorQueryRs));

            if (rs.Items.Count == 0)
                return null;

            return rs.Items[0];
        }

        /// <summary>
        /// Selects all records of a given record type from the QuickBooks database
        /// </summary>
        /// <param name="recordType">Either Customers or Vendors</param>
        /// <returns>An array list of matching Customer or Vendor records</returns>
        internal ArrayList SelectAllRecordsByType(string recordType)
        {
            if (recordType == "Customers")
                return GetCustomerRecords();
            else
                return GetVendorRecords();
        }

        /// <summary>
        /// Selects all customer records from the QuickBooks database and returns them in a list of customer records
        /// </summary>
        /// <returns>ArrayList contianing CustomerRecords</returns>
        private ArrayList GetCustomerRecords()
        {
            ArrayList customers = new ArrayList();

            string iterationID;
            CustomerQueryRs rs;

            CustomerQueryRq rq = new CustomerQueryRq();
            rq.IteratorValue = "Start";
            
            do
            {
                Request request = new Request(rq);
                string requestXml = request.GetXml();
                string responseXml = _session.ProcessRequest(requestXml);

                ResponseHandler handler = new ResponseHandler(responseXml);
                rs = new CustomerQueryRs();
                System.Xml.XmlReader reader = handler.LocateResponse(ResponseType.CustomerQueryRs);
                rs.Deserialize(reader);
                iterationID = rs.IteratorId;

                foreach (Customer customer in rs.Items)
                {
                    if (!customer.IsChild)
                    {
                        customers.Add(customer);
                    }
                }                

                rq = new CustomerQueryRq();
                rq.IteratorValue = "Continue";
                rq.IteratorID = iterationID;
            }
            while (Convert.ToInt32(rs.IteratorRemainingCount) > 0);

            return customers;
        }

        /// <summary>
        /// Selects all vendor records from the QuickBooks database and returns them in a list of vendor records
        /// </summary>
        /// <returns>ArrayList contianing Vendors</returns>
        private ArrayList GetVendorRecords()
        {
            ArrayList vendors = new ArrayList();

            string iterationID;
            VendorQueryRs rs;
            VendorQueryRq rq = new VendorQueryRq();
            rq.IteratorValue = "Start";

            do
            {
                Request request = new Request(rq);
                string requestXml = request.GetXml();
                string responseXml = _session.ProcessRequest(requestXml);

                ResponseHandler handler = new ResponseHandler(responseXml);
                rs = new VendorQueryRs();
                System.Xml.XmlReader reader = handler.LocateResponse(ResponseType.VendorQueryRs);
                rs.Deserialize(reader);
                iterationID = rs.IteratorId;

                foreach (Vendor vendor in rs.Items)
                {
                    vendors.Add(vendor);
                }

                rq = new VendorQueryRq();
                rq.IteratorValue = "Continue";
                rq.IteratorID = iterationID;
            }
            while (Convert.ToInt32(rs.IteratorRemainingCount) > 0);

            return vendors;
        }

        /// <summary>
        /// Populates a temporary dataset that the Link Manager will search against.  The reason for using 
        /// the temporary dataset for the link manager is to extend the amount of time between QuickBooks queries.
        /// QuickBooks has a check built into it that requires a certain amount of time pass between queries.
        /// The Link Manager seems to grab access to QuickBooks for queries more frequently than the allotted time,
        /// resulting in queries being thrown out, so the Link Manager will populate
        /// a temporary dataset that it will search against, and only hit QuickBooks to refresh that dataset if
        /// a request times out.
        /// </summary>
        internal void PopulateDataSet()
        {
            ds = new DataSet("QBRecords");

            DataTable tableParent = new DataTable("Parent");
            DataColumn colDataType = new DataColumn();
            DataColumn colRecordKey = new DataColumn();
            DataColumn colName = new DataColumn();
            DataColumn colContact = new DataColumn();
            DataColumn colCompany = new DataColumn();
            DataColumn colPhone = new DataColumn();
            DataColumn colListID = new DataColumn();

            colDataType.DataType = System.Type.GetType("System.String");
            colDataType.ColumnName = "RecordType";
            colDataType.ReadOnly = true;
            tableParent.Columns.Add(colDataType);

            colRecordKey.DataType = System.Type.GetType("System.String");
            colRecordKey.ColumnName = "RecordKey";
            colRecordKey.ReadOnly = true;
            tableParent.Columns.Add(colRecordKey);

            colName.DataType = System.Type.GetType("System.String");
            colName.ColumnName = "Name";
            colName.ReadOnly = true;
            tableParent.Columns.Add(colName);

            colContact.DataType = System.Type.GetType("System.String");
            colContact.ColumnName = "Contact";
            colContact.ReadOnly = true;
            tableParent.Columns.Add(colContact);

            colCompany.DataType = System.Type.GetType("System.String");
            colCompany.ColumnName = "Company";
            colCompany.ReadOnly = true;
            tableParent.Columns.Add(colCompany);

            colPhone.DataType = System.Type.GetType("System.String");
            colPhone.ColumnName = "Phone";
            colPhone.ReadOnly = true;
            tableParent.Columns.Add(colPhone);

            colListID.DataType = System.Type.GetType("System.String");
            colListID.ColumnName = "ListID";
            colListID.ReadOnly = true;
            tableParent.Columns.Add(colListID);

            ds.Tables.Add(tableParent);

            ArrayList customers = SelectAllRecordsByType("Customers");

            FillTable(tableParent, customers);

            ArrayList vendors = SelectAllRecordsByType("Vendors");

            FillTable(tableParent, vendors);
        }

        /// <summary>
        /// Populates a dataTable with information returned from the QuickBooks database
        /// </summary>
        /// <param name="table">A local dataTable being used for looking up an account link</param>
        /// <param name="customerRecords">The customerRecords retrieved from the QuickBooks database</param>
        private void FillTable(DataTable table, ArrayList customerRecords)
        {
            foreach (ContactBase item in customerRecords)
            {
                DataRow row = table.NewRow();
                if (item is Vendor)
                    row["RecordType"] = "Vendors";
                else //it should never be anything other than just a Customer
                    row["RecordType"] = "Customers";

                row["RecordKey"] = item.Name;
                row["Name"] = item.FirstName + " " + item.LastName;
                row["Contact"] = item.Contact;

                if (item.CompanyName == "N/A" && item.Name != null && item.Name.Length > 2 && (string)row["RecordType"] == "Vendors")
                {
                    row["Company"] = item.Name.Replace("'", " ");
                }
                else
                {
                    row["Company"] = item.CompanyName.Replace("'", " ");
                }

                row["Phone"] = item.Phone;
                row["ListID"] = item.ListId;

                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Takes the record from the Act! LinkRecord class and converts it into a select statement to
        /// perform a user request against the QuickBooks database.
        /// </summary>
        /// <param name="amlr">ActMassLink Record</param>
        /// <returns>A string containing the query</returns>
        internal string GetMatchLinkQuery(ActMassLinkRecord amlr)
        {
            if (amlr.RecordType == string.Empty)
                amlr.SetRecordType("Customers");

            string recordType = amlr.RecordType;
            
            string query = "RecordType = '" + recordType + "'";

            if (amlr.ActContact != null && amlr.ActContact != string.Empty && !(amlr.ActContact.ToLower() == "unknown") && amlr.FilterContactName)
            {
                query = query + " and (Name = '" + amlr.ActContact.Replace("'", "''") + "'" +
                    " or Contact = '" + amlr.ActContact.Replace("'", "''") + "'" +
                    " or RecordKey = '" + amlr.ActContact.Replace("'", "''") + "'" +
                    ")";
            }

            if (amlr.FilterCompany)
            {
                bool bCompanyIsUnknown = (amlr.ActCompany == null || amlr.ActCompany == string.Empty || amlr.ActCompany.ToUpper() == "UNKNOWN");
                if (bCompanyIsUnknown)
                {
                    query = query + " and ( Company = 'N/A' )";
                }
                else
                {
                    query = query + " and ( Company = '" + amlr.ActCompany.Replace("'", " ") + "')";
                }
            }

            if (amlr.ActPhone != null && amlr.ActPhone != string.Empty && amlr.FilterPhone)
                query = query + " and Phone = '" + amlr.ActPhone.Replace("'", "''") + "'";

            return query;
        }


        /// <summary>
        /// Searches the temporary dataset for records matching the given link record. If none are found
        /// for its record type, the other record type is tried as well.
        /// </summary>
        /// <returns>A list of matches, each holding the ListID and the record type.</returns>
        internal List<string[]> GetMatchingLinkRecords(ActMassLinkRecord amlr)
        {
            List<string[]> allLinkedRecordStrings = new List<string[]>();

            string query = GetMatchLinkQuery(amlr);
            DateTime start = DateTime.Now;

            start = DateTime.Now;

            DataRow[] foundRows = ds.Tables[0].Select(query);

            TimeSpan ts = DateTime.Now.Subtract(start);
            LogQueryCall(amlr.ActRecordID.ToString(), query, ts);

            if (foundRows.Length == 0)
            {
                string origRecordType = amlr.RecordType;
               
                if (amlr.RecordType == "Customers")
                {
                    amlr.SetRecordType("Vendors");
                    amlr.SetFilterContactName(false); //vendors don't have contact name so filtering by contact doesn't work
                    
                }
                else
                {
                    amlr.SetRecordType("Customers");
                    amlr.SetFilterContactName(true);

                    
                }

                query = GetMatchLinkQuery(amlr);
               
                start = DateTime.Now;

                foundRows = ds.Tables[0].Select(query);
                             
                ts = DateTime.Now.Subtract(start);
                LogQueryCall(amlr.ActRecordID.ToString(), query, ts);

                if (foundRows.Length == 0)
                {
                    
                    amlr.SetRecordType(origRecordType);
                }
            }

            if (foundRows != null)
            {
                Utility.LogQueryCall(String.Format("Retrieval: Adding {0} matches", foundRows.Length));
            }
            else
            {
                Utility.LogQueryCall("Retrieval: Adding 0 matches");
            }

            foreach (DataRow row in foundRows)
            {

                List<string> tmpRecord = new List<string>();

                string ListID = (string)row["ListID"];
                tmpRecord.Add(ListID);
                tmpRecord.Add(amlr.RecordType);


                allLinkedRecordStrings.Add(tmpRecord.ToArray());
            }

            Utility.LogQueryCall("Retrieval: done adding matches");

            return allLinkedRecordStrings;
        }

        private void LogQueryCall(string id, string query, TimeSpan tsQuery)
        {
            Utility.LogQueryCall(id, query, tsQuery);
        }        
    }

    #region Declaration of MiniRecord Class

    /// <summary>
    /// A Minirecord that is used by the Act Add On to store retrieved records from QuickBooks.
    /// Creating a small class like this allows us to have accessors for the objects instead 
    /// of exposing the objects themselves.
    /// </summary>
    public class MiniRecord
    {
        internal string name;
        internal string contact;
        internal string recordID;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Customer's Quickbooks name</param>
        /// <param name="contact">Quickbooks Contact</param>
        /// <param name="recordID">Quickbooks ListID</param>
        internal MiniRecord(string name, string contact, string recordID)
        {
            this.name = name;
            this.contact = contact;
            this.recordID = recordID;
        }
        
        /// <summary>
        /// The name of the customer or vendor
        /// </summary>
        public string Name { get { return name; } }

        /// <summary>
        /// The contact assosiated with a customer or vendor
        /// </summary>
        public string Contact { get { return contact; } }

        /// <summary>
        /// The record id for the customer or vendor in the QuickBooks database.
        /// </summary>
        internal string RecordID { get { return recordID; } }
    }
    #endregion

    #region MarkupTypeComboHelper
    internal class MarkupTypeComboHelper
    {
        private List<MarkupTypeComboHelperItem> _items;

        public MarkupTypeComboHelper()
        {
            _items = new List<MarkupTypeComboHelperItem>();
            
            Type t = typeof(MarkupType);
            System.Reflection.FieldInfo[] fields = t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

            foreach(System.Reflection.FieldInfo f in fields)
            {
                _items.Add(new MarkupTypeComboHelperItem(f.Name, (MarkupType)f.GetRawConstantValue()));
            }
        }

        public List<MarkupTypeComboHelperItem> Items
        {
            get { return _items; }
        }
    }
    #endregion

    #region MarkupTypeComboHelperItem
    internal class MarkupTypeComboHelperItem
    {
        private string _display;
        private MarkupType _value;

        public MarkupTypeComboHelperItem( string display, MarkupType value)
        {
            _display = display;
            _value = value;
        }

        public string DisplayMember
        {
            get { return _display; }
            set { _display = value; }
        }

        public MarkupType ValueMember
        {
            get { return _value; }
            set { _value = value; }
        }
    }
    #endregion

}
