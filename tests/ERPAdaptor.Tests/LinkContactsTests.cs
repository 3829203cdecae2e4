using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Act.Framework.Contacts;
using Xunit;
using static ERPAdaptor.Tests.AccountingMenuTests;

namespace ERPAdaptor.Tests
{
    /// <summary>Linking contacts (issue 12) on a copy of the sample company file, with a connector set up as the setup wizard's pages do.</summary>
    public class LinkContactsTests
    {
        private static readonly PropertyInfo Current = typeof(ERPAdaptor).GetProperty("CurrentConnector", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Waits for a modal window of the type (opened by an action posted to the UI thread) and returns it.</summary>
        private static T Modal<T>(Func<T, bool> which = null) where T : Form
        {
            T modal = null;
            for (int i = 0; i < 100 && modal == null; i++, Thread.Sleep(100))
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

        [Fact]
        public void CreateNewSendsTheTickedContactToTheBackOfficeAndLinksIt()
        {
            string company = Path.Combine(Path.GetTempPath(), "link-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleCompany.xml"), company);
            ERPAdaptor erp = ERPAdaptor.Instance();
            ConnectorFacade connector = null;
            try
            {
                // Company file chosen (driver page), connection test, field mapping, then saved as the active connector (summary page).
                Ui(() =>
                {
                    ConnectorFacadeList list = (ConnectorFacadeList)typeof(ERPAdaptor).GetProperty("ConnectorList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(erp, null);
                    connector = list.DriverBindingList.Single();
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

                Post(() => MenuItem(null, "&Link Contacts").DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "&Create Link...").PerformClick());
                CreateLinkDialog create = Modal<CreateLinkDialog>();
                Post(() => Button(create, "Select...").PerformClick());
                CreateEditRecordsDialog select = Modal<CreateEditRecordsDialog>();

                // The user clicks the check box of Robin Lee's row.
                DataGridView grid = Find<DataGridView>(select);
                int row = -1;
                Ui(() =>
                {
                    row = grid.Rows.Cast<DataGridViewRow>().Single(r => r.Cells.Cast<DataGridViewCell>().Any(c => "Robin Lee".Equals(c.FormattedValue))).Index;
                    System.Drawing.Rectangle box = grid.GetCellDisplayRectangle(0, row, false);
                    MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, box.X + box.Width / 2, box.Y + box.Height / 2, 0);
                    foreach (string handler in new[] { "OnMouseDown", "OnMouseUp", "OnClick", "OnMouseClick" })
                        typeof(DataGridView).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { click });
                });
                Ui(() => Assert.Equal(true, grid.Rows[row].Cells[0].EditedFormattedValue));
                Ui(() => Button(select, "OK").PerformClick());

                Post(() => Button(create, "OK").PerformClick());
                Form done = Modal<Form>(f => !(f is CreateLinkDialog)); // the message that the records were created and linked
                Ui(done.Close);

                Contact robin = App.ActFramework.Contacts.GetContacts(null).Cast<Contact>().Single(c => c.FullName == "Robin Lee");
                string listId = App.ActFramework.BusinessLinkManager.GetBackOfficeID(connector.EntityID.ToString(), robin.ID.ToString(), "CONTACT", "Customers");
                XmlDocument file = new XmlDocument();
                file.Load(company);
                Assert.Equal("Robin Lee", file.SelectSingleNode("//CustomerRet[ListID='" + listId + "']/Name").InnerText);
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
                        connector.Connector.Delete();
                    Current.SetValue(erp, null, null);
                });
                // Logging on again reads the connectors afresh, as at the start: none.
                Click("&File", "Log O&ff");
                Click("&File", "Log &On");
                File.Delete(company);
            }
            Assert.Equal(new[] { "Set&up Link...", "Accounting Link &Help" }, Enabled());
        }
    }
}
