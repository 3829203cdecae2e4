/*
 * Drives the connector end to end through the messaging assembly by reflection: a static
 * constructor loads the plug-in once, and each test fills an XML template, posts it under a
 * message name and checks the reply's name and content. Template loads a resourced document by
 * enum name. Post wraps that document in a SinkMessage, hands it to the shared SinkEvent, and then
 * swaps the caller's document for the message's Content. Connect builds and posts a connection
 * request on top of both. Each test instance works on its own temporary copy of the sample company
 * file, which Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Act.Framework;
using Act.UI;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuickbooksConnector.Tests
{
    /// <summary>
    /// Posts the back-office messages through the messaging stand-in to the connector, as the front
    /// office does, against a temporary copy of the sample company file.
    /// </summary>
    public class MessageTests : IDisposable
    {
        /// <summary>
        /// Prefix of every type name looked up in the messaging assembly; each lookup below appends
        /// a type name to it, so a wrong prefix fails only at run time.
        /// </summary>
        private const string Ns = "Act.Framework.BusinessLink.Messaging.";
        /// <summary>
        /// Folder of the test binaries with any trailing forward slash removed; it is written as
        /// the install path, and the sample company file is copied from it.
        /// </summary>
        private static readonly string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        /// <summary>
        /// Taken from the plug-in once OnLoad has run; every messaging type is reached through it
        /// by name.
        /// </summary>
        private static readonly Assembly messaging;
        /// <summary>
        /// One SinkEvent shared by all tests and all posts.
        /// </summary>
        private static readonly object frontOffice;
        /// <summary>
        /// A new path per test instance, and xUnit creates an instance per test, so no two tests
        /// share a company file.
        /// </summary>
        private readonly string company = Path.Combine(Path.GetTempPath(), "qbc-" + Guid.NewGuid().ToString("N") + ".xml");

        /// <summary>
        /// Runs once, before the first test, in a fixed order: registry value, then a framework
        /// with a current user, then OnLoad, and only after that the messaging assembly is read
        /// from the plug-in.
        /// </summary>
        static MessageTests()
        {
            // As the host joins the plug-in: the messaging assembly is found through InstallPath.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ACT\Install"))
                key.SetValue("InstallPath", bin);
            ActFramework framework = new ActFramework();
            framework.CurrentUser = new Act.Framework.Users.User("Pat", framework.Roles.Role_Standard);
            new QuickbooksPlugin().OnLoad(new ActApplication(framework));
            messaging = Messages.instance.sinkHelper;
            // NonPublic is included so that a non-public constructor taking one string is found
            // too.
            frontOffice = Activator.CreateInstance(messaging.GetType(Ns + "SinkEvent"),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { "" }, null);
        }

        /// <summary>
        /// Every test starts from an unchanged copy, so records written by one test never show up
        /// in another.
        /// </summary>
        public MessageTests()
        {
            File.Copy(Path.Combine(bin, "SampleCompany.xml"), company);
        }

        public void Dispose()
        {
            // xUnit calls this after each test, even one whose assertion failed.
            File.Delete(company);
        }

        /// <summary>
        /// Enum.Parse throws on a name that isn't a ResourceFiles member, before any resource is
        /// looked up; the enum's integer value is what GetResourcedDoc receives.
        /// </summary>
        internal static XmlDocument Template(string name)
        {
            object file = Enum.Parse(messaging.GetType(Ns + "ResourceFiles"), name);
            return (XmlDocument)messaging.GetType(Ns + "Resources").GetMethod("GetResourcedDoc").Invoke(null, new object[] { (int)file });
        }

        /// <summary>Posts to the connector's id and returns the reply's name; doc becomes the reply.</summary>
        internal static string Post(string messageId, ref XmlDocument doc)
        {
            // The name must match a BusinessMessageEnum member exactly, because the parse is
            // case-sensitive.
            object id = Enum.Parse(messaging.GetType(Ns + "BusinessMessageEnum"), messageId);
            // Constructor arguments in order: the shared front office, null, the message's integer
            // id, the document, and the connector id as text.
            object message = Activator.CreateInstance(messaging.GetType(Ns + "SinkMessage"),
                new object[] { frontOffice, null, (int)id, doc, QuickbooksPlugin.PLUGIN_ID.ToString() });
            frontOffice.GetType().GetMethod("OnPostMessageToBackOffice").Invoke(frontOffice, new[] { message });
            doc = (XmlDocument)message.GetType().GetProperty("Content").GetValue(message, null);
            // MessageID now holds the reply's name, such as RETURN_CONNECTOR_INFO, and no longer
            // the message that was posted.
            return (string)message.GetType().GetProperty("MessageID").GetValue(message, null);
        }

        internal static string Connect(string path, string multiUser)
        {
            XmlDocument doc = Template("CONNECTION");
            doc.SelectSingleNode("Connection/CONNECTORID").InnerText = QuickbooksPlugin.PLUGIN_ID.ToString();
            doc.SelectSingleNode("Connection/ConnectionInformation/CONNECTION_STRING").InnerText = path;
            // PARM4 carries the multi-user flag as text, for example "false", or empty in the
            // refused-connection test.
            doc.SelectSingleNode("//CONNECTION_STRING_PARMS").Attributes["PARM4"].Value = multiUser;
            return Post("SEND_CONNECT_TO_BACKOFFICE", ref doc);
        }

        [Fact]
        public void ConnectorInfoNamesTheConnector()
        {
            XmlDocument doc = Template("CONNECTOR_INFO");
            // This message needs nothing beyond the bare template.
            Assert.Equal("RETURN_CONNECTOR_INFO", Post("GET_CONNECTOR_INFO", ref doc));
            Assert.Equal(QuickbooksPlugin.PLUGIN_ID.ToString(), doc.SelectSingleNode("//CONNECTORID").InnerText);
            Assert.Equal("QuickBooks", doc.SelectSingleNode("//PRODUCT-NAME").InnerText);
        }

        [Fact]
        public void ConnectToAMissingCompanyFileIsRefused()
        {
            // The connector tells the user in a message box; close it as the user would.
            List<string> shown = new List<string>();
            bool done = false;
            // Polls every 200 ms, records the title of each modal form and closes it on its own
            // thread through BeginInvoke, so that Connect can return.
            Thread closer = new Thread(delegate()
            {
                while (!done)
                {
                    Thread.Sleep(200);
                    try
                    {
                        // ToList copies the collection before any form is closed; the catch below
                        // covers a change that happens during the copy itself.
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        {
                            // BeginInvoke needs a created handle, so forms without one are left
                            // for a later pass.
                            if (form.Modal && form.IsHandleCreated)
                            {
                                // A form can be seen on two passes before it closes, which is why
                                // the assertion below compares distinct titles.
                                shown.Add(form.Text);
                                form.BeginInvoke((MethodInvoker)form.Close);
                            }
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // the list of open forms changed meanwhile: look again
                    }
                }
            });
            closer.Start();
            // The appended suffix names a file that doesn't exist; the multi-user flag is left
            // empty.
            string reply = Connect(company + ".missing", "");
            // Once the right file is named, the connector connects to it.
            string retry = Connect(company, "false");
            // The closer stops only after both connects have returned, and Join ensures the list
            // is no longer being written when it is read.
            done = true;
            closer.Join();

            Assert.Equal("ERROR_RETURN", reply);
            Assert.Equal(new[] { "ACT! Link to QuickBooks" }, shown.Distinct());
            Assert.Equal("BACKOFFICE_ONLINE", retry);
        }

        [Fact]
        public void FieldMappingListsCustomersAndVendors()
        {
            XmlDocument doc = Template("FIELD_MAPPING");
            doc.SelectSingleNode("Connector/CONNECTORID").InnerText = QuickbooksPlugin.PLUGIN_ID.ToString();
            // No connect precedes this; the company file path goes straight into
            // CONNECTION_STRING.
            doc.SelectSingleNode("Connector/CONNECTION_STRING").InnerText = company;
            Assert.Equal("RETURN_FIELDMAPPING", Post("GET_FIELDMAPPING", ref doc));
            // Address 1 in the front office maps to BillAddress/Addr1 for customers.
            Assert.Equal("BillAddress/Addr1", doc.SelectSingleNode("//RecordType[@Name='Customers']/Field[@FrontOfficeField='Address 1']/@Name").Value);
            Assert.NotNull(doc.SelectSingleNode("//RecordType[@Name='Vendors']/Field[@Name='VendorAddress/City']"));
        }

        [Fact]
        public void RecordsComeInBatchesUntilDone()
        {
            Assert.Equal("BACKOFFICE_ONLINE", Connect(company, "false"));
            XmlDocument doc = Template("IMPORT_TEMPLATE");
            // Both record types are requested at once, with STARTDATE and BATCHSIZE left empty.
            foreach (string type in new[] { "Customers", "Vendors" })
            {
                XmlElement element = doc.CreateElement("type");
                element.SetAttribute("ID", type);
                element.SetAttribute("STARTDATE", "");
                element.SetAttribute("BATCHSIZE", "");
                doc.SelectSingleNode("Import/Parms/ImportTypes").AppendChild(element);
            }

            List<string> ids = new List<string>();
            // Each reply is posted again as the next request, carrying its status forward; the
            // limit of 5 passes makes a missing DONE fail the assertion below instead of looping
            // forever.
            for (int batch = 0; batch < 5 && doc.SelectSingleNode("Import/Status").InnerText != "DONE"; batch++)
            {
                Assert.Equal("RETURN_RECORDS_TO_FRONTOFFICE", Post("GET_RECORDS_FROM_BACKOFFICE", ref doc));
                // Each ID is collected as "type id" across batches, so the expected list checks
                // order and catches repeated or skipped records.
                foreach (XmlNode record in doc.SelectNodes("Import/Records/Record"))
                    ids.Add(record.SelectSingleNode("RecordType").InnerText + " " + record.SelectSingleNode("RecordID").InnerText);
            }

            Assert.Equal("DONE", doc.SelectSingleNode("Import/Status").InnerText);
            // Customers are expected before vendors, the order in which the types were listed.
            Assert.Equal(new[] { "Customers 80000001-1767225600", "Customers 80000003-1767225600", "Customers 80000004-1767225600",
                "Vendors 80000005-1767225600", "Vendors 80000006-1767225600" }, ids);
        }

        [Fact]
        public void NewCustomerIsAddedAndAcknowledged()
        {
            Assert.Equal("BACKOFFICE_ONLINE", Connect(company, "false"));
            // A fresh front-office ID, so that the acknowledgement can be matched to this record.
            string actId = Guid.NewGuid().ToString();
            XmlDocument doc = Template("TRANSACTION_TEMPLATE");
            doc.DocumentElement.SetAttribute("Action", "Add");
            XmlElement record = doc.CreateElement("Record");
            record.SetAttribute("Action", "Add");
            // Field names use underscores where the mapping uses slashes, for example
            // BillAddress_Addr1 for BillAddress/Addr1.
            record.InnerXml = "<RecordType>Customers</RecordType><ACTRecordID>" + actId + "</ACTRecordID><Contact>Jane Doe</Contact>" +
                "<Company>Doe Farms</Company><CompanyName>Doe Farms</CompanyName><FirstName>Jane</FirstName><LastName>Doe</LastName>" +
                "<Phone>555-0100</Phone><BillAddress_Addr1>1 Farm Road</BillAddress_Addr1><BillAddress_City>Salem</BillAddress_City>";
            doc.SelectSingleNode("Transactions/Records").AppendChild(record);

            Assert.Equal("BACKOFFICE_ACK_ADD", Post("SEND_TRANSACTIONS_TO_BACK_OFFICE", ref doc));
            XmlNode ack = doc.SelectSingleNode("AddTransactionACK/Records/Record");
            Assert.Equal(actId, ack.SelectSingleNode("ACTRecordID").InnerText);
            Assert.Equal("ITEM_ADDED", ack.SelectSingleNode("SyncStatusCode").InnerText);

            XmlDocument file = new XmlDocument();
            file.Load(company);
            // The back-office ID from the acknowledgement is looked up as a ListID in the company
            // file, which shows the record was written to disk.
            XmlNode added = file.SelectSingleNode("//CustomerRet[ListID='" + ack.SelectSingleNode("RecordID").InnerText + "']");
            Assert.Equal("Doe Farms", added.SelectSingleNode("Name").InnerText);
            // The Addr1 that was sent lands in Addr2 on disk; the company name holds the first
            // address line, as the vendor test checks too.
            Assert.Equal("1 Farm Road", added.SelectSingleNode("BillAddress/Addr2").InnerText);
        }

        [Fact]
        public void VendorUpdateKeepsTheCompanyOnTheFirstAddressLine()
        {
            Assert.Equal("BACKOFFICE_ONLINE", Connect(company, "false"));
            XmlDocument doc = Template("TRANSACTION_TEMPLATE");
            XmlElement record = doc.CreateElement("Record");
            record.SetAttribute("Action", "Update");
            // Updates an existing vendor from the sample file by its RecordID; it is also the last
            // record the import test expects.
            record.InnerXml = "<RecordType>Vendors</RecordType><RecordID>80000006-1767225600</RecordID><ACTRecordID>" + Guid.NewGuid() + "</ACTRecordID><CompanyName>Metro Office Supply</CompanyName>" +
                "<Contact>Priya Shah</Contact><VendorAddress_Addr1>91 Commerce Way</VendorAddress_Addr1><VendorAddress_City>Seaside</VendorAddress_City>";
            doc.SelectSingleNode("Transactions/Records").AppendChild(record);

            // The reply's name is not checked here, only the status in the reply.
            Post("SEND_TRANSACTIONS_TO_BACK_OFFICE", ref doc);
            Assert.Equal("ITEM_UPDATED", doc.SelectSingleNode("//Record/SyncStatusCode").InnerText);
            XmlDocument file = new XmlDocument();
            file.Load(company);
            XmlNode address = file.SelectSingleNode("//VendorRet[ListID='80000006-1767225600']/VendorAddress");
            // The company stays on Addr1 and the sent Addr1 moves down to Addr2.
            Assert.Equal("Metro Office Supply", address.SelectSingleNode("Addr1").InnerText);
            Assert.Equal("91 Commerce Way", address.SelectSingleNode("Addr2").InnerText);
        }
    }
}
