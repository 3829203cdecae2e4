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
        /// record QuickBooks accepts is acknowledged with its ListID; a refused update is acknowledged
        /// as EXCEPTION with QuickBooks' reason in Error, a refused add only traced (no ListID to link).
        /// </summary>
        /// <returns>AddTransactionACK/Records/Record{RecordType, ACTRecordID, RecordID, SyncStatusCode[, Error]}</returns>
        internal XmlDocument ProcessIncomingRecords(Messages messages, XmlDocument doc)
        {
            XmlDocument ack = new XmlDocument();
            ack.LoadXml("<AddTransactionACK><Parms><info /></Parms><Records /></AddTransactionACK>");
            XmlNode ackRecords = ack.SelectSingleNode("AddTransactionACK/Records");

            foreach (XmlNode record in doc.SelectNodes("Transactions/Records/Record"))
            {
                XmlNode recordId = record.SelectSingleNode("RecordID");
                bool isAdd = recordId == null || recordId.InnerText.Length == 0;
                try
                {
                    string recordType = record.SelectSingleNode("RecordType").InnerText;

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

                    Acknowledge(ackRecords, record, saved.ListId, (isAdd ? SyncStatusCode.ITEM_ADDED : SyncStatusCode.ITEM_UPDATED).ToString());
                }
                catch (Exception ex)
                {
                    RotatingTracer.Instance.WriteException(ex.Message);
                    if (!isAdd)
                        Acknowledge(ackRecords, record, recordId.InnerText, SyncStatusCode.EXCEPTION.ToString()).AppendChild(ack.CreateElement("Error")).InnerText = ex.Message;
                }
            }

            return ack;
        }

        private static XmlElement Acknowledge(XmlNode ackRecords, XmlNode record, string listId, string syncStatusCode)
        {
            XmlDocument ack = ackRecords.OwnerDocument;
            XmlElement ackRecord = ack.CreateElement("Record");
            ackRecord.AppendChild(ack.CreateElement("RecordType")).InnerText = record.SelectSingleNode("RecordType").InnerText;
            ackRecord.AppendChild(ack.CreateElement("ACTRecordID")).InnerText = record.SelectSingleNode("ACTRecordID").InnerText;
            ackRecord.AppendChild(ack.CreateElement("RecordID")).InnerText = listId;
            ackRecord.AppendChild(ack.CreateElement("SyncStatusCode")).InnerText = syncStatusCode;
            return (XmlElement)ackRecords.AppendChild(ackRecord);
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
            if (contact is Customer)
                return isAdd ? Send(new CustomerAddRq((Customer)contact), ResponseType.CustomerAddRs, new CustomerAddRs())
                    : Send(new CustomerModRq(contact), ResponseType.CustomerModRs, new CustomerModRs());
            return isAdd ? Send(new VendorAddRq((Vendor)contact), ResponseType.VendorAddRs, new VendorAddRs())
                : Send(new VendorModRq(contact), ResponseType.VendorModRs, new VendorModRs());
        }

        private ContactBase Send<T>(IRequest rq, ResponseType responseType, Response<T> response) where T : ContactBase, new()
        {
            Request request = new Request(rq);
            response.Deserialize(new ResponseHandler(_session.ProcessRequest(request.GetXml())).LocateResponse(responseType));
            if (response.StatusCode != 0 || response.Items.Count == 0)
                throw new QuickbooksConnectorException(response.StatusMessage, response.StatusCode);
            return response.Items[0];
        }
    }
}
