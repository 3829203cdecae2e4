using System;
using System.Xml;

using Act.Framework.BusinessLink.Synchronization.Logging;
using QuickbooksConnector.Requests;

namespace QuickbooksConnector
{
    /// <summary>
    /// Carries customer and vendor changes between the front office and QuickBooks: incoming
    /// records become CustomerAdd/Mod or VendorAdd/Mod requests, and QuickBooks changes since the
    /// last synchronization go back as a transaction document.
    /// </summary>
    internal class AddModifyRecord
    {
        private Session _session;

        internal AddModifyRecord(Session session)
        {
            _session = session;
        }

        /// <summary>
        /// Sends every Transactions/Records/Record to QuickBooks. A record with a RecordID updates
        /// that customer or vendor (read first for its EditSequence); one without is added. Each
        /// record QuickBooks accepts is acknowledged with its ListID; a refused one is only traced.
        /// </summary>
        /// <returns>AddTransactionACK/Records/Record{RecordType, ACTRecordID, RecordID, SyncStatusCode}</returns>
        internal XmlDocument ProcessIncomingRecords(Messages messages, XmlDocument doc)
        {
            XmlDocument ack = new XmlDocument();
            ack.LoadXml("<AddTransactionACK><Parms><info /></Parms><Records /></AddTransactionACK>");
            XmlNode ackRecords = ack.SelectSingleNode("AddTransactionACK/Records");

            foreach (XmlNode record in doc.SelectNodes("Transactions/Records/Record"))
            {
                try
                {
                    string recordType = record.SelectSingleNode("RecordType").InnerText;
                    XmlNode recordId = record.SelectSingleNode("RecordID");
                    bool isAdd = recordId == null || recordId.InnerText.Length == 0;

                    ContactBase contact;
                    if (!isAdd)
                        contact = new RecordRetrievalHelper(_session).SelectSingleRecordByID(recordId.InnerText, recordType);
                    else if (recordType == "Customers")
                        contact = new Customer();
                    else
                        contact = new Vendor();

                    if (contact == null)
                        throw new QuickbooksConnectorException("No " + recordType + " record with ID " + recordId.InnerText);

                    contact.DeserializeToRecord(record.ChildNodes, isAdd);
                    ContactBase saved = Save(contact, isAdd);

                    XmlElement ackRecord = ack.CreateElement("Record");
                    AddElement(ackRecord, "RecordType", recordType);
                    AddElement(ackRecord, "ACTRecordID", record.SelectSingleNode("ACTRecordID").InnerText);
                    AddElement(ackRecord, "RecordID", saved.ListId);
                    AddElement(ackRecord, "SyncStatusCode", (isAdd ? SyncStatusCode.ITEM_ADDED : SyncStatusCode.ITEM_UPDATED).ToString());
                    ackRecords.AppendChild(ackRecord);
                }
                catch (Exception ex)
                {
                    RotatingTracer.Instance.WriteException(ex.Message);
                }
            }

            return ack;
        }

        /// <summary>
        /// Lists the customers (jobs left out) and vendors QuickBooks changed since the STARTDATE
        /// of the request; those created since then are marked Add, the others Update.
        /// </summary>
        internal XmlDocument ProcessOutgoingRecords(Messages messages, XmlDocument doc)
        {
            XmlNode info = doc.SelectSingleNode("Transactions/Parms/Identity/info");
            DateTime startDate = Convert.ToDateTime(info.Attributes.GetNamedItem("STARTDATE").InnerText);

            XmlDocument result = null;
            messages.GetTransactionTemplate(ref result);

            CustomerQueryRq customerQueryRq = new CustomerQueryRq();
            customerQueryRq.ModifiedFrom = startDate;
            customerQueryRq.ModifiedTo = DateTime.Now;
            VendorQueryRq vendorQueryRq = new VendorQueryRq();
            vendorQueryRq.ModifiedFrom = startDate;
            vendorQueryRq.ModifiedTo = DateTime.Now;

            Request request = new Request(customerQueryRq);
            request.AddQuery(vendorQueryRq);
            string response = _session.ProcessRequest(request.GetXml());

            CustomerQueryRs customers = new CustomerQueryRs();
            customers.Deserialize(new ResponseHandler(response).LocateResponse(ResponseType.CustomerQueryRs));
            foreach (Customer customer in customers.Items)
            {
                if (!customer.IsChild)
                    customer.DeserializeQBAddModifyToXML(ref result, customer.TimeCreated >= startDate);
            }

            VendorQueryRs vendors = new VendorQueryRs();
            vendors.Deserialize(new ResponseHandler(response).LocateResponse(ResponseType.VendorQueryRs));
            foreach (Vendor vendor in vendors.Items)
            {
                vendor.DeserializeQBAddModifyToXML(ref result, vendor.TimeCreated >= startDate);
            }

            // The front office reads the number of records sent from the info element.
            result.SelectSingleNode("Transactions/Parms/Identity/info").InnerText =
                result.SelectNodes("Transactions/Records/Record").Count.ToString();
            return result;
        }

        /// <summary>
        /// Sends the add or modify request and returns the record as QuickBooks stored it.
        /// </summary>
        private ContactBase Save(ContactBase contact, bool isAdd)
        {
            IRequest rq;
            ResponseType responseType;
            if (contact is Customer)
            {
                rq = isAdd ? (IRequest)new CustomerAddRq((Customer)contact) : new CustomerModRq(contact);
                responseType = isAdd ? ResponseType.CustomerAddRs : ResponseType.CustomerModRs;
            }
            else
            {
                rq = isAdd ? (IRequest)new VendorAddRq((Vendor)contact) : new VendorModRq(contact);
                responseType = isAdd ? ResponseType.VendorAddRs : ResponseType.VendorModRs;
            }

            Request request = new Request(rq);
            XmlReader reader = new ResponseHandler(_session.ProcessRequest(request.GetXml())).LocateResponse(responseType);

            switch (responseType)
            {
                case ResponseType.CustomerAddRs: return Read(new CustomerAddRs(), reader);
                case ResponseType.CustomerModRs: return Read(new CustomerModRs(), reader);
                case ResponseType.VendorAddRs: return Read(new VendorAddRs(), reader);
                default: return Read(new VendorModRs(), reader);
            }
        }

        private static ContactBase Read<T>(Response<T> response, XmlReader reader) where T : ContactBase, new()
        {
            response.Deserialize(reader);
            if (response.StatusCode != 0 || response.Items.Count == 0)
                throw new QuickbooksConnectorException(response.StatusMessage, response.StatusCode);
            return response.Items[0];
        }

        private static void AddElement(XmlElement parent, string name, string value)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            element.InnerText = value;
            parent.AppendChild(element);
        }
    }
}
