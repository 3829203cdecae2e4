using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace QuickbooksConnector.Tests
{
    /// <summary>
    /// The contact detail view's link tab: pages asked for as 002 asks (GET_XML_PACKET_FROM_BACK_OFFICE
    /// with the record's link and the actlink: URL and post data the page's navigation starts), and the estimate
    /// and invoice dialogs those links open, worked as the user would, on a temporary copy of the company file.
    /// </summary>
    public class LinkTabTests : IDisposable
    {
        private const string Bayside = "80000001-1767225600", CedarRidge = "80000003-1767225600";
        private static readonly ResourceManager Strings = new ResourceManager("QuickbooksConnector.Properties.Resources", typeof(QuickbooksPlugin).Assembly);
        private readonly string company = Path.Combine(Path.GetTempPath(), "qbtab-" + Guid.NewGuid().ToString("N") + ".xml");

        public LinkTabTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleCompany.xml"), company);
            Assert.Equal("BACKOFFICE_ONLINE", MessageTests.Connect(company, "false"));
        }

        public void Dispose()
        {
            File.Delete(company);
        }

        /// <summary>The tab's page for the linked record (no type: an unlinked contact) at the URL with the post data.</summary>
        private static string Page(string type, string recordId, string url = "", string postData = "")
        {
            XmlDocument doc = MessageTests.Template("HTML_CONTENT");
            XmlElement record = doc.CreateElement("Record");
            record.SetAttribute("RecordID", recordId);
            record.SetAttribute("Type", type);
            record.SetAttribute("URL", url);
            record.SetAttribute("PostData", postData);
            doc.SelectSingleNode("HTMLContent/Parms/Identity/info").AppendChild(record);
            Assert.Equal("RETURN_XML_PACKET_TO_FRONT_OFFICE", MessageTests.Post("GET_XML_PACKET_FROM_BACK_OFFICE", ref doc));
            return doc.SelectSingleNode("HTMLContent/Records/Record").InnerText;
        }

        /// <summary>What the accounts receivable page's form posts with the estimate's id (EditEstimate, CreateInvoice).</summary>
        private static string EstimatePost(string txnId)
        {
            return "refresh=&estimateId=" + txnId + "&selView=AccountsReceivable&selDate=ALL&ckInvoices=ON&ckEstimates=ON&ckPayments=ON&ckSales=ON";
        }

        private XmlDocument Company()
        {
            XmlDocument file = new XmlDocument();
            file.Load(company);
            return file;
        }

        private static string Money(double value)
        {
            return value.ToString("C");
        }

        /// <summary>
        /// Answers each modal window that shows, in turn, with the next step (on the window's thread); a window
        /// beyond the steps is closed and reported. Returns what was seen when the page came back.
        /// </summary>
        private static List<string> AsTheUser(Func<string> page, out string html, params Action<Form>[] steps)
        {
            List<string> seen = new List<string>();
            bool done = false;
            Thread user = new Thread(() =>
            {
                Form last = null;
                for (int step = 0; !done; Thread.Sleep(200))
                {
                    Form form = null;
                    try
                    {
                        // The estimate and invoice dialogs' Load reads the company file, whose connect pumps messages
                        // (QuickbooksConnection.Connect): they are answered once Load has ended, with TopMost set.
                        form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != last && f.Modal && f.Visible && f.IsHandleCreated
                            && (f.TopMost || !(f is CreateEstimateForm || f is CreateInvoiceForm)));
                    }
                    catch (InvalidOperationException)
                    {
                        // the list of open forms changed meanwhile: look again
                    }
                    if (form == null)
                        continue;
                    last = form;
                    Action<Form> answer = step < steps.Length ? steps[step++] : f => { seen.Add("unexpected"); f.Close(); };
                    form.Invoke((MethodInvoker)delegate
                    {
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        seen.Add(text == null ? form.GetType().Name : (string)text.GetValue(form));
                        try { answer(form); }
                        catch (Exception e) { seen.Add(e.ToString()); form.Close(); }
                    });
                }
            });
            user.IsBackground = true;
            user.Start();
            html = page();
            done = true;
            user.Join();
            return seen;
        }

        private static T Control<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>
        /// A new line: the item picked in the item cell (the form fills the row from it), then the quantity typed.
        /// Mono 6.8's bound grid adds two list items from one entry into its new-row line and throws when it is left,
        /// and its combo cell commits the item's name: the line is added to the grid's list, and the cell takes the
        /// item's id as the combo cell does on Windows.
        /// </summary>
        private static void AddLine(DataGridView grid, string item, int quantity)
        {
            grid.AllowUserToAddRows = false;
            ((BindingList<InvoiceLineItem>)grid.DataSource).Add(new InvoiceLineItem());
            int row = grid.Rows.Count - 1;
            grid.CurrentCell = grid.Rows[row].Cells[0];
            grid.BeginEdit(false);
            ComboBox items = (ComboBox)grid.EditingControl;
            items.SelectedIndex = items.FindStringExact(item);
            grid.CancelEdit();
            grid.Rows[row].Cells[0].Value = ((Item)items.SelectedItem).RefId;
            grid.CurrentCell = grid.Rows[row].Cells[1];
            grid.Rows[row].Cells[1].Value = quantity;
        }

        /// <summary>Create New with the number, two of the item Installation.</summary>
        private static void NewEstimate(Form form, string number)
        {
            Control<RadioButton>(form, "RadioNew").Checked = true;
            Control<TextBox>(form, "TextEstimateNumber").Text = number;
            AddLine(Control<DataGridView>(form, "GridEstimate"), "Installation", 2);
        }

        private static void Click(Form form, string button)
        {
            Control<Button>(form, button).PerformClick();
        }

        [Fact]
        public void PagesForACustomerAVendorAndAnUnlinkedContact()
        {
            // The customer summary: sales since the customer was created, this fiscal (calendar) year and this
            // month are the totals of its and its jobs' invoices (the sample has no sales receipt for it).
            XmlDocument file = Company();
            List<XmlNode> invoices = file.SelectNodes("//InvoiceRet[CustomerRef/ListID='" + Bayside + "' or CustomerRef/ListID='80000002-1767225600']").Cast<XmlNode>().ToList();
            Func<Func<DateTime, bool>, double> total = when => invoices.Where(i => when(DateTime.Parse(i["TxnDate"].InnerText, CultureInfo.InvariantCulture)))
                .Sum(i => double.Parse(i["Subtotal"].InnerText, CultureInfo.InvariantCulture) + double.Parse(i["SalesTaxTotal"].InnerText, CultureInfo.InvariantCulture));
            // Asked for as the page's Refresh link asks: the tab keeps the last customer's figures until then.
            string summary = Page("Customers", Bayside, "actlink:CustomerSummary", "refresh=true&selView=Refresh");
            Assert.Contains("<b>Since Customer Creation</b></td>\n      <td width=\"13%\" align=\"right\">" + Money(total(d => true)), summary);
            Assert.Contains("<b>Current Fiscal Year to Date:</b></td>\n      <td width=\"13%\" align=\"right\">" + Money(total(d => d.Year == DateTime.Today.Year)), summary);
            Assert.Contains("<b>Current Month:</b></td>\n      <td width=\"13%\" align=\"right\">"
                + Money(total(d => d.Year == DateTime.Today.Year && d.Month == DateTime.Today.Month)), summary);
            Assert.Contains("<b>Purchases:</b></td>\n      <td width=\"13%\" align=\"right\">" + Money(total(d => true) / invoices.Count), summary);
            Assert.Contains("location = \"actlink:AccountsReceivable\"", summary);

            string receivable = Page("Customers", Bayside, "actlink:AccountsReceivable");
            foreach (string reference in new[] { "\"Invoice\", \"1001\"", "\"Invoice\", \"1002\"", "\"Payment\", \"4521\"" })
                Assert.Contains(reference, receivable);

            string vendor = Page("Vendors", "80000005-1767225600");
            Assert.Contains("Pinecrest Lumber Co.", vendor);
            Assert.Contains("<b>Balance Due:</b></td>\n      <td width=\"13%\" align=\"right\">" + Money(805), vendor);
            Assert.Contains("location = \"actlink:AccountsPayable\"", vendor);
            string payable = Page("Vendors", "80000005-1767225600", "actlink:AccountsPayable");
            Assert.Contains("\"Purchase Order\", \"5001\"", payable);
            Assert.Contains("\"Bill\", \"PL-88213\"", payable);

            Assert.Contains(Strings.GetString("IDS_NO_LINK"), Page("", ""));
        }

        [Fact]
        public void EstimateIsAddedAndEdited()
        {
            string page;
            List<string> seen = AsTheUser(() => Page("Customers", CedarRidge, "actlink:CreateEstimate"), out page, form =>
            {
                NewEstimate(form, "2002");
                Click(form, "ButtonOK");
            });
            Assert.Equal(new[] { "CreateEstimateForm" }, seen);
            XmlNode added = Company().SelectSingleNode("//EstimateRet[RefNumber='2002']");
            Assert.Equal(CedarRidge, added.SelectSingleNode("CustomerRef/ListID").InnerText);
            Assert.Equal("Installation", added.SelectSingleNode("EstimateLineRet/ItemRef/FullName").InnerText);
            Assert.Equal("2", added.SelectSingleNode("EstimateLineRet/Quantity").InnerText);
            Assert.Contains("\"Estimate\", \"2002\"", page); // the accounts receivable page follows

            // Edited from that page: the estimate is deleted and added again with the change.
            string id = added["TxnID"].InnerText;
            seen = AsTheUser(() => Page("Customers", CedarRidge, "actlink:CreateEstimate", EstimatePost(id)), out page, form =>
            {
                DataGridView grid = Control<DataGridView>(form, "GridEstimate");
                grid.CurrentCell = grid.Rows[0].Cells[1];
                grid.Rows[0].Cells[1].Value = 5;
                Click(form, "ButtonOK");
            });
            Assert.Equal(new[] { "CreateEstimateForm" }, seen);
            XmlDocument file = Company();
            Assert.Null(file.SelectSingleNode("//EstimateRet[TxnID='" + id + "']"));
            XmlNode edited = file.SelectSingleNode("//EstimateRet[RefNumber='2002']");
            Assert.Equal("5", edited.SelectSingleNode("EstimateLineRet/Quantity").InnerText);
            Assert.Contains("\"Estimate\", \"2002\"", page);
        }

        [Fact]
        public void UsedEstimateNumberIsRefused()
        {
            string page;
            List<string> seen = AsTheUser(() => Page("Customers", CedarRidge, "actlink:CreateEstimate"), out page, form =>
            {
                NewEstimate(form, "2001");
                form.BeginInvoke((MethodInvoker)(() => Click(form, "ButtonOK")));
            }, box => box.DialogResult = DialogResult.No, form => Click(form, "ButtonCancel"));

            Assert.Equal(new[] { "CreateEstimateForm", Strings.GetString("IDS_EST_NUM_IN_USE_MSG"), "CreateEstimateForm" }, seen);
            Assert.Single(Company().SelectNodes("//EstimateRet"));
        }

        [Fact]
        public void InvoiceIsAdded()
        {
            // The customer has no third address line; its job has a tax item the tax list lacks.
            XmlDocument file = Company();
            XmlNode address = file.SelectSingleNode("//CustomerRet[ListID='" + Bayside + "']/BillAddress");
            address.RemoveChild(address["Addr3"]);
            file.SelectSingleNode("//CustomerRet[Name='Kitchen Remodel']/ItemSalesTaxRef/ListID").InnerText = "800000FF-1767225600";
            file.Save(company);
            Page("Customers", Bayside, "actlink:CustomerSummary", "refresh=true&selView=Refresh");

            string page, shown = null, tax = null;
            List<string> seen = AsTheUser(() => Page("Customers", Bayside, "actlink:CreateInvoice"), out page, form =>
            {
                shown = Control<TextBox>(form, "TextAddress").Text;
                ComboBox jobs = Control<ComboBox>(form, "ComboJob");
                jobs.SelectedItem = jobs.Items.Cast<Job>().Single(j => j.ListId == "80000002-1767225600");
                tax = Convert.ToString(Control<ComboBox>(form, "ComboTax").SelectedItem);
                AddLine(Control<DataGridView>(form, "GridInvoice"), "Delivery", 1);
                Click(form, "ButtonOK");
            });
            Assert.Equal(new[] { "CreateInvoiceForm" }, seen);
            // As in the estimate dialog: no empty third address line; a tax item not in the list keeps the one chosen.
            Assert.Equal(new[] { "Bayside Bakery", "Maria Lopez", "Monterey, CA 93940" }, shown.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None));
            Assert.StartsWith("Combined Tax", tax);
            XmlNode added = Company().SelectSingleNode("//InvoiceRet[RefNumber='1004']");
            Assert.Equal("80000002-1767225600", added.SelectSingleNode("CustomerRef/ListID").InnerText);
            Assert.Equal("Delivery", added.SelectSingleNode("InvoiceLineRet/ItemRef/FullName").InnerText);
            Assert.Contains("\"Invoice\", \"1004\"", page);
        }

        [Fact]
        public void InvoiceFromEstimateIsAddedOnFirstOK()
        {
            Page("Customers", CedarRidge, "actlink:AccountsReceivable");
            string page;
            List<string> seen = AsTheUser(() => Page("Customers", CedarRidge, "actlink:CreateInvoice", EstimatePost("80000018-1767225600")), out page, form =>
            {
                Control<Button>(form, "ButtonOK").Focus(); // the mouse's click takes the focus from the grid
                Click(form, "ButtonOK");
            });
            Assert.Equal(new[] { "CreateInvoiceForm" }, seen);
            XmlNodeList lines = Company().SelectNodes("//InvoiceRet[RefNumber='1004']/InvoiceLineRet/ItemRef/FullName");
            Assert.Equal(new[] { "Oak Panel", "Installation" }, lines.Cast<XmlNode>().Select(n => n.InnerText));
        }
    }
}
