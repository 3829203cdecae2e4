using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using QuickbooksConnector;
using Xunit;
using static ERPAdaptor.Tests.AccountingMenuTests;
using static ERPAdaptor.Tests.SetupConnectionTests;

namespace ERPAdaptor.Tests
{
    /// <summary>Linking contacts on a copy of the sample company file, with a connector set up as the setup wizard's pages do.</summary>
    public class LinkContactsTests
    {
        private const string Bayside = "80000001-1767225600", CedarRidge = "80000003-1767225600", HarborLight = "80000004-1767225600", Pinecrest = "80000005-1767225600";
        private static readonly PropertyInfo Current = typeof(ERPAdaptor).GetProperty("CurrentConnector", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Waits for a modal window of the type (opened by an action posted to the UI thread) and returns it.</summary>
        private static T Modal<T>(Func<T, bool> which = null) where T : Form
        {
            T modal = null;
            for (int i = 0; i < 600 && modal == null; i++, Thread.Sleep(100))
                Ui(() => modal = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal && (which == null || which(f))));
            Assert.NotNull(modal);
            return modal;
        }

        private static void Post(Action action)
        {
            App.BeginInvoke((MethodInvoker)(() => action()));
        }

        private static Button Button(Control form, string text)
        {
            return AllControls(form).OfType<Button>().Single(b => b.Text.Replace("&", "") == text);
        }

        private static Control[] AllControls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c))).ToArray();
        }

        private static T Named<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>Waits for the message box with the button and clicks it, as the user answers it.</summary>
        private static void Answer(string button)
        {
            Form box = Modal<Form>(f => f.GetType().Name == "MessageBoxForm" && AllControls(f).OfType<Button>().Any(b => b.Text.Replace("&", "") == button));
            Post(() => Button(box, button).PerformClick());
        }

        /// <summary>The index of the grid's row with a cell showing the text, or -1.</summary>
        private static int Row(DataGridView grid, string text)
        {
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells.Cast<DataGridViewCell>().Any(c => text.Equals(c.FormattedValue)));
            return row == null ? -1 : row.Index;
        }

        /// <summary>The ID of the customer the contact is linked to in the host's link table, or null.</summary>
        private static string Customer(ConnectorFacade connector, string contact)
        {
            return App.ActFramework.BusinessLinkManager.GetBackOfficeID(connector.EntityID.ToString(), LinkedCompany.Contact(contact).ID.ToString(), "CONTACT", "Customers");
        }

        private static void Link(ConnectorFacade connector, string contact, string record, string type = "Customers")
        {
            App.ActFramework.BusinessLinkManager.CreateLink(connector.EntityID, LinkedCompany.Contact(contact).ID.ToString(), record, "CONTACT", type);
        }

        /// <summary>
        /// Chooses the item of the Link Contacts menu, clicks Select... in the dialog it opens, clicks the check box of the
        /// contact's row and OK, and returns the dialog.
        /// </summary>
        private static T Pick<T>(string item, string contact) where T : Form
        {
            Post(() => MenuItem(null, "&Link Contacts").DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == item).PerformClick());
            T dialog = Modal<T>();
            Post(() => Named<Button>(dialog, "IDC_SelectRecords").PerformClick());
            CreateEditRecordsDialog select = Modal<CreateEditRecordsDialog>();
            DataGridView grid = null;
            int row = -1;
            // The dialog fills its grids on a worker thread: a tick given before it is done may be lost in a refill.
            for (int i = 0; i < 600 && (row < 0 || select.LinkDataManager.Loading); i++, Thread.Sleep(100))
                Ui(() => row = Row(grid = Find<DataGridView>(select), contact));
            Ui(() =>
            {
                System.Drawing.Rectangle box = grid.GetCellDisplayRectangle(0, row, false);
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, box.X + box.Width / 2, box.Y + box.Height / 2, 0);
                foreach (string handler in new[] { "OnMouseDown", "OnMouseUp", "OnClick", "OnMouseClick" })
                    typeof(DataGridView).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { click });
            });
            Ui(() => Assert.Equal(true, grid.Rows[row].Cells[0].EditedFormattedValue));
            Ui(() => Button(select, "OK").PerformClick());
            // The dialog has taken the selection once its OK is enabled.
            return Modal<T>(d => Named<Button>(d, "IDC_OK").Enabled);
        }

        /// <summary>
        /// Sets up a connector to a temporary copy of the sample company file as the setup wizard's pages do, runs the
        /// job with it and the file, then removes the connector, so that the shared host has none, as other tests expect.
        /// </summary>
        private static void OnCompany(Action<ConnectorFacade, string> job)
        {
            string company = Path.Combine(Path.GetTempPath(), "link-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleCompany.xml"), company);
            ERPAdaptor erp = null;
            ConnectorFacade connector = null;
            try
            {
                // Company file chosen (driver page), connection test, field mapping, then saved as the active connector (summary page).
                Ui(() =>
                {
                    erp = ERPAdaptor.Instance(); // the host starts with the first Ui call
                    ConnectorFacadeList list = (ConnectorFacadeList)typeof(ERPAdaptor).GetProperty("ConnectorList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(erp, null);
                    connector = list.DriverBindingList.Single();
                    connector.InitializeBranding(); // the menus need the driver's branding
                    XmlDocument doc = connector.ConnectionInfo;
                    doc.SelectSingleNode("Connection/ConnectionInformation/CONNECTION_STRING").InnerText = company;
                    connector.Connector.InitializeCredentials(doc);
                    Assert.True(connector.LogOn());
                    connector.InitializeMapping();
                    list.MakeSelectedConnectorActive(connector);
                    Assert.True(connector.Save(true));
                    Current.SetValue(erp, connector, null);
                    MenuHandler.GetMenuHandler(erp).RefreshMenus();
                });
                job(connector, company);
            }
            finally
            {
                Ui(() =>
                {
                    foreach (Form open in Application.OpenForms.OfType<Form>().Where(f => f.Modal).ToArray())
                        open.Close();
                });
                Ui(() =>
                {
                    if (connector != null)
                    {
                        connector.Connector.Delete();
                        Current.SetValue(erp, null, null);
                    }
                });
                // Logging on again reads the connectors afresh, as at the start: none.
                Click("&File", "Log O&ff");
                Click("&File", "Log &On");
                File.Delete(company);
            }
            Assert.Equal(new[] { "Set&up Link...", "Accounting Link &Help" }, Enabled());
        }

        [Fact]
        public void CreateNewSendsTheTickedContactToTheBackOfficeAndLinksIt()
        {
            OnCompany((connector, company) =>
            {
                CreateLinkDialog create = Pick<CreateLinkDialog>("&Create Link...", "Robin Lee");
                // A later pick that is cancelled leaves the accepted one to act on.
                Post(() => Named<Button>(create, "IDC_SelectRecords").PerformClick());
                CreateEditRecordsDialog cancelled = Modal<CreateEditRecordsDialog>();
                for (int i = 0; i < 600 && cancelled.LinkDataManager.Loading; i++)
                    Thread.Sleep(100);
                // The Advanced Query tab, which follows the Contacts tab as Vendors get none, shows its grid.
                TabControl tabs = Named<TabControl>(cancelled, "IDC_RecordsTab");
                Ui(() => tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(t => t.Text == "Advanced Query"));
                Ui(() => Assert.Single(tabs.SelectedTab.Controls.OfType<DataGridView>()));
                Ui(() => Button(cancelled, "Cancel").PerformClick());
                Modal<CreateLinkDialog>(d => d.Visible);
                Post(() => Button(create, "OK").PerformClick());
                Answer("OK"); // the records were created and linked

                XmlDocument file = new XmlDocument();
                file.Load(company);
                Assert.Equal("Robin Lee", file.SelectSingleNode("//CustomerRet[ListID='" + Customer(connector, "Robin Lee") + "']/Name").InnerText);
            });
        }

        [Fact]
        public void LinkToMatchingLinksTheTickedContactToTheRecordChosenInTheMatchWindow()
        {
            OnCompany((connector, company) =>
            {
                // The back office has Dana Whitfield as the contact of Cedar Ridge Dental: her name matches, her company and phone do not.
                XDocument file = XDocument.Load(company);
                file.Root.Elements("CustomerRet").Single(c => (string)c.Element("ListID") == CedarRidge).Element("Contact").Value = "Dana Whitfield";
                file.Save(company);
                CreateLinkDialog create = Pick<CreateLinkDialog>("&Create Link...", "Dana Whitfield");
                Ui(() => Named<RadioButton>(create, "IDC_LinkMultipleToMatching").Checked = true);
                Post(() => Button(create, "OK").PerformClick());
                MassLinkFilter filter = Modal<MassLinkFilter>();
                Ui(() => Named<CheckBox>(filter, "IDC_ContactCompany").Checked = Named<CheckBox>(filter, "IDC_ContactPhoneNumber").Checked = false);
                Post(() => Button(filter, "OK").PerformClick());
                // 007's windows fill their grids while connecting to the back office, which lets other messages run.
                MassLinkDlg match = Modal<MassLinkDlg>(d => Find<DataGridView>(d).Rows.Count > 0);
                Ui(() => Assert.Equal("Cedar Ridge Dental", Find<DataGridView>(match).Rows[0].Cells[2].Value));
                Post(() => Button(match, "OK").PerformClick());
                Answer("OK"); // the links were created
                Assert.Equal(CedarRidge, Customer(connector, "Dana Whitfield"));
            });
        }

        [Fact]
        public void RelinkMovesTheLinkToTheRecordChosenInTheBackOfficesList()
        {
            OnCompany((connector, company) =>
            {
                Link(connector, "Dana Whitfield", CedarRidge);
                EditLinkDialog edit = Pick<EditLinkDialog>("&Edit Link...", "Dana Whitfield");
                Post(() => Button(edit, "OK").PerformClick()); // with "Link to a different record" chosen
                SelectLinkDlg relink = Modal<SelectLinkDlg>(d => Find<DataGridView>(d).Rows.Count > 0);
                Ui(() =>
                {
                    Assert.Equal("Cedar Ridge Dental", Named<Label>(relink, "IDC_CONTACT_LABEL").Text);
                    DataGridView grid = Find<DataGridView>(relink);
                    grid.Rows[Row(grid, "Harbor Light Consulting")].Selected = true;
                });
                Post(() => Button(relink, "Re-link").PerformClick());
                Answer("Yes");
                Answer("OK"); // the record has been re-linked
                Assert.Equal(HarborLight, Customer(connector, "Dana Whitfield"));
            });
        }

        [Fact]
        public void RemoveLinkUnlinksOnlyTheTickedContact()
        {
            OnCompany((connector, company) =>
            {
                Link(connector, "Dana Whitfield", CedarRidge);
                Link(connector, "Elena Park", Bayside);
                EditLinkDialog edit = Pick<EditLinkDialog>("&Edit Link...", "Dana Whitfield");
                Ui(() => Named<RadioButton>(edit, "IDC_RemoveLink").Checked = true);
                Post(() => Button(edit, "OK").PerformClick());
                Answer("OK"); // the links were removed
                Assert.Null(Customer(connector, "Dana Whitfield"));
                Assert.Equal(Bayside, Customer(connector, "Elena Park"));
            });
        }

        [Fact]
        public void CancelledSetupKeepsTheSavedConnectorAndItsLinks()
        {
            OnCompany((connector, company) =>
            {
                Link(connector, "Dana Whitfield", CedarRidge);
                string before = SavedConnection();
                // Cancelled on the mapping page, after another update choice was made on the behaviour page.
                Press(ClickToModal(null, "Set&up Link..."), "Next >");
                Press(Await<Setup_DriverSelection>(), "Next >");
                Press(Await<Setup_ConnectionTestFeedback>(), "Go on");
                Setup_LinkBehavior behavior = Await<Setup_LinkBehavior>();
                Ui(() => All<RadioButton>(behavior).First(r => !r.Checked).Checked = true);
                Press(behavior, "Next >");
                Press(Await<Setup_FieldMapping>(), "Cancel");
                Press(Await<Setup_ConfirmationPrompt>(), "Yes");
                WizardClosed();
                Assert.Equal(before, SavedConnection());
                Assert.Equal(CedarRidge, Customer(connector, "Dana Whitfield"));
            });
        }

        /// <summary>The active connector as saved, read afresh: its key, company file and preferences.</summary>
        private static string SavedConnection()
        {
            ConnectorFacade saved = SavedConnector();
            Hashtable prefs = saved.Connector.Credentials.PrefCollection;
            return saved.EntityID + saved.ConnectionString + string.Join(";", prefs.Keys.Cast<string>().OrderBy(k => k).Select(k => k + "=" + prefs[k]));
        }

        [Fact]
        public void LinkedSummaryListsTheLinkedContactsPerRecordType()
        {
            OnCompany((connector, company) =>
            {
                Link(connector, "Dana Whitfield", CedarRidge);
                Link(connector, "Tom Fischer", Pinecrest, "Vendors");
                Post(() => MenuItem(null, "Linked Contacts &Summary...").PerformClick());
                LinkedContacts summary = Modal<LinkedContacts>();
                foreach (string[] tab in new[] { new[] { "Customers", "Dana Whitfield" }, new[] { "Vendors", "Tom Fischer" } })
                    Ui(() =>
                    {
                        TabControl tabs = Named<TabControl>(summary, "IDC_RecordsTab");
                        tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(t => t.Text == "Contacts/" + tab[0]);
                        Assert.Equal("Contacts/" + tab[0] + ": 1 linked records", Named<Label>(summary, "IDC_CountLabel").Text);
                        Assert.Equal(0, Row(Find<DataGridView>(tabs.SelectedTab), tab[1]));
                    });
            });
        }
    }
}
