/*
 * Sets up an import connector through LinkedCompany, then drives the import dialogs from the test
 * thread while they run on the host's threads. LinkedCompany must be constructed (connector saved,
 * user logged off and on) before the accounting menu offers Import Records, and disposed
 * afterwards so the shared host returns to having no connector. The helpers poll
 * Application.OpenForms through Ui, up to 600 checks 100 ms apart (about a minute), because each
 * dialog appears asynchronously after a click. The second test hooks the static progress event to
 * pause the import while it is stopped, and unhooks it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Act.Framework.BusinessLink;
using Act.Framework.Contacts;
using Act.Framework.BusinessLink.LinkConnector;
using Act.Framework.BusinessLink.Messaging;
using QuickbooksConnector;
using Xunit;
using static ERPAdaptor.Tests.AccountingMenuTests;

namespace ERPAdaptor.Tests
{
    /// <summary>
    /// A connector to a temporary copy of the sample company file, saved as the setup wizard saves it; the user logs
    /// off and on so that 002 connects to it. Disposing removes the connector (with its links) and logs off and on
    /// again, leaving the shared host without a connector as the other tests expect.
    /// </summary>
    internal sealed class LinkedCompany : IDisposable
    {
        /// <summary>
        /// A fresh Guid per instance gives each fixture its own copy, so File.Copy never meets an
        /// existing destination; Dispose deletes it.
        /// </summary>
        internal readonly string File = Path.Combine(Path.GetTempPath(), "erp-company-" + Guid.NewGuid().ToString("N") + ".xml");
        internal readonly BaseConnector Connector;
        /// <summary>
        /// Reading App runs AccountingMenuTests' static initializer, so the host is started and Pat
        /// logged on before any connector is made.
        /// </summary>
        internal readonly BusinessLinkManager Manager = App.ActFramework.BusinessLinkManager;

        internal LinkedCompany()
        {
            // The field named File hides the System.IO.File type inside this class, hence the full
            // name here and in Dispose.
            System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleCompany.xml"), File);
            Connector = Manager.ConnectFactory.CreateNewConnector(ConnectorType.Erp, QuickbooksPlugin.PLUGIN_ID);
            Connector.Credentials.ConnectionString = File;
            Connector.Credentials.PrefCollection["LINK"] = "MANUAL";
            Connector.Credentials.PrefCollection["SYNC_CONFLICT_RULE"] = "TWOWAYBO";
            Connector.Active = true;
            // The branding and field mapping come from the plug-in's replies and must be in place
            // before Save.
            Connector.InitializeBrandingInfo(Post("GET_CONNECTOR_INFO", ResourceFiles.CONNECTOR_INFO));
            Connector.InitializeContentMapper(Post("GET_FIELDMAPPING", ResourceFiles.FIELD_MAPPING));
            Assert.True(Connector.Save());
            Click("&File", "Log O&ff");
            Click("&File", "Log &On");
        }

        /// <summary>
        /// Posts the named message to the QuickBooks plug-in and returns the document as it stands
        /// after the call; the reply ID comes from the name, e.g. GET_FIELDMAPPING is answered by
        /// RETURN_FIELDMAPPING.
        /// </summary>
        private XmlDocument Post(string message, ResourceFiles template)
        {
            MethodInfo method = null;
            XmlDocument doc = Resources.GetResourcedDoc((int)template);
            InterAppMessageHandler.PostMessage(ref method, (int)InterAppMessageHandler.MessageIDs[message], ref doc,
                QuickbooksPlugin.PLUGIN_ID.ToString(), (int)InterAppMessageHandler.MessageIDs[message.Replace("GET_", "RETURN_")]);
            return doc;
        }

        /// <summary>The contact with this full name, or null.</summary>
        internal static Contact Contact(string fullName)
        {
            // Scans every contact in turn; the first exact FullName match wins.
            return App.ActFramework.Contacts.GetContacts(null).Cast<Contact>().FirstOrDefault(c => c.FullName == fullName);
        }

        internal static string Field(Contact contact, string column)
        {
            // The column is prefixed with its table, e.g. "CITY" reads "TBL_CONTACT.CITY".
            return (string)contact.Fields["TBL_CONTACT." + column, true];
        }

        internal static bool Linked(Contact contact)
        {
            // An unboxing cast, so a null field value throws rather than reading as false.
            return (bool)contact.Fields["VWT_CONTACT_BUSINESSLINK.IS_ABL_LINKED", true];
        }

        /// <summary>Waits for an open window of the type (on any thread) and returns it.</summary>
        internal static T WaitFor<T>(Func<T, bool> ready = null) where T : Form
        {
            T form = null;
            // The sleep sits in the loop's increment, so it runs only after a check that found
            // nothing.
            for (int i = 0; i < 600 && form == null; i++, Thread.Sleep(100))
                Ui(() => form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (ready == null || ready(f))));
            Assert.NotNull(form);
            return form;
        }

        /// <summary>Runs the action on the window's own thread.</summary>
        internal static void On(Control control, Action action)
        {
            // Invoke blocks until the action ends, and an exception thrown inside is rethrown here
            // on the test thread.
            control.Invoke((MethodInvoker)(() => action()));
        }

        public void Dispose()
        {
            // The connector and its links go first; the log off and on then let 002 drop its
            // connection before the company file is deleted.
            Manager.RemoveConnectorEntity(Connector.EntityID);
            Click("&File", "Log O&ff");
            Click("&File", "Log &On");
            System.IO.File.Delete(File);
        }
    }

    /// <summary>Import of back-office customers and vendors (the accounting menu's Import Records).</summary>
    public class ImportTests
    {
        /// <summary>
        /// Bayside is linked in advance by the first test; Metro is the record actually imported.
        /// </summary>
        private const string Bayside = "80000001-1767225600", Metro = "80000006-1767225600";

        /// <summary>Opens the import dialog (closing its introduction) once its record types are loaded.</summary>
        private static ImportDialog OpenImport()
        {
            // BeginInvoke rather than Ui: the click opens the modal introduction, which would hold
            // the UI thread and make Ui time out.
            App.BeginInvoke((MethodInvoker)(() => MenuItem(null, "&Import Records...").PerformClick()));
            Form intro = LinkedCompany.WaitFor<ImportIntroductionDialog>();
            Ui(intro.Close);
            // Until Loading clears, the grids may not yet hold their rows.
            return LinkedCompany.WaitFor<ImportDialog>(d => !d.ImportManager.Loading);
        }

        /// <summary>Shows the record type's tab, ticks the rows of the records, clicks Import.</summary>
        private static void Import(ImportDialog dialog, int tab, params string[] recordIds)
        {
            LinkedCompany.On(dialog, () =>
            {
                ((TabControl)dialog.Controls.Find("IDC_RecordsTab", true)[0]).SelectedIndex = tab;
                // Tab 0 is customers; any other index is taken as vendors.
                DataGridView grid = dialog.ImportManager[tab == 0 ? "Customers" : "Vendors"];
                foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().Where(r => recordIds.Contains(r.Cells["RecordID"].Value)))
                {
                    // Each matching row is selected on its own, then a left click on its first
                    // cell is raised through the dialog's handler, as a user's click would tick
                    // it.
                    grid.ClearSelection();
                    row.Selected = true;
                    dialog.OnCellMouseClick(grid, new DataGridViewCellMouseEventArgs(0, row.Index, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
                }
                ((Button)dialog.Controls.Find("IDC_IMPORT_BUTTON", true)[0]).PerformClick();
            });
        }

        [Fact]
        public void TickedRecordsBecomeLinkedContactsWithTheirMappedFields()
        {
            using (LinkedCompany company = new LinkedCompany())
            {
                // A customer already linked to a contact must not be offered for import, which the
                // next assertion checks.
                company.Manager.CreateLink(company.Connector.EntityID, LinkedCompany.Contact("Robin Lee").ID.ToString(), Bayside, "CONTACT", "Customers");
                ImportDialog dialog = OpenImport();
                LinkedCompany.On(dialog, () => Assert.DoesNotContain(Bayside,
                    dialog.ImportManager["Customers"].Rows.Cast<DataGridViewRow>().Select(r => r.Cells["RecordID"].Value)));
                Import(dialog, 1, Metro);
                // The accept button is clicked only once it reports OK and is enabled.
                ImportProgress progress = LinkedCompany.WaitFor<ImportProgress>(p => p.AcceptButton.DialogResult == DialogResult.OK && ((Button)p.AcceptButton).Enabled);
                LinkedCompany.On(progress, ((Button)progress.AcceptButton).PerformClick);
                Contact priya = null;
                // Contacts are created in the background, so this polls for up to about a minute.
                for (int i = 0; i < 600 && priya == null; i++, Thread.Sleep(100))
                    priya = LinkedCompany.Contact("Priya Shah");
                Assert.True(LinkedCompany.Linked(priya));
                Assert.Equal(new[] { "Priya", "Shah", "Metro Office Supply", "831-555-0120", "90 Commerce Way", "Seaside" },
                    new[] { "FIRSTNAME", "LASTNAME", "COMPANY", "PHONE", "ADDRESS1", "CITY" }.Select(c => LinkedCompany.Field(priya, c)));
                Assert.Null(LinkedCompany.Contact("Dale Jensen"));
                // The open contact list shows the imported contact without a log off (002 looks up all contacts 8 s
                // after the import).
                Thread.Sleep(9000);
                Ui(() => Assert.Contains(App.ApplicationState.CurrentContactList.Cast<Contact>(), c => c.ID == priya.ID));
            }
        }

        [Fact]
        public void StoppingTheImportCreatesNothing()
        {
            using (LinkedCompany company = new LinkedCompany())
            using (ManualResetEvent stopped = new ManualResetEvent(false))
            {
                // The count before the import is the baseline the stopped import must leave
                // unchanged.
                int contacts = App.ActFramework.Contacts.GetContacts(null).Count;
                // The first progress report holds the import until the user has chosen to stop it.
                InterAppMessageHandler.UpdateImportProgress hold = (sender, args) => stopped.WaitOne(20000);
                // While this handler waits on the event, the import cannot pass its first progress
                // report, so the stop is chosen before anything is created.
                InterAppMessageHandler.IncrementImportProgress += hold;
                try
                {
                    Import(OpenImport(), 1, Metro);
                    ImportProgress progress = LinkedCompany.WaitFor<ImportProgress>();
                    // BeginInvoke because the other button opens the modal cancel options; Single
                    // requires exactly one button besides the accept button.
                    progress.BeginInvoke((MethodInvoker)(() => progress.Controls.OfType<Button>().Single(b => b != progress.AcceptButton).PerformClick()));
                    CancelImportOptionsDialog options = LinkedCompany.WaitFor<CancelImportOptionsDialog>();
                    LinkedCompany.On(options, () =>
                    {
                        ((RadioButton)options.Controls.Find("IDC_Yes", true)[0]).Checked = true;
                        ((Button)options.Controls.Find("IDC_OK", true)[0]).PerformClick();
                    });
                }
                finally
                {
                    // Set in finally so a held import thread is released even when a step fails,
                    // and unhooked so later imports are not held.
                    stopped.Set();
                    InterAppMessageHandler.IncrementImportProgress -= hold;
                }
                // Gives the stopped import time to finish before the count is compared.
                Thread.Sleep(2000);
                Assert.Equal(contacts, App.ActFramework.Contacts.GetContacts(null).Count);
            }
        }
    }
}
