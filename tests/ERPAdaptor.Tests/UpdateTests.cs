/*
 * Tests of Update Linked Contacts: each test opens a LinkedCompany in a using block, links CRM
 * contacts to customers of its company file, then changes one side. Contacts are changed by a
 * direct SQL update through the framework's non-public Database, and customers by rewriting the
 * XML company file. The test then runs the update from the accounting menu and checks the other
 * side. Update waits for the progress window's IDC_Done button to read "Done" before clicking it,
 * so every assertion after it sees the finished synchronization.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Act.Framework;
using Act.Framework.Contacts;
using Xunit;
using static ERPAdaptor.Tests.AccountingMenuTests;

namespace ERPAdaptor.Tests
{
    /// <summary>Update Linked Contacts (SynchronizeLinks with the host and 007) and its results.</summary>
    public class UpdateTests
    {
        private const string Bayside = "80000001-1767225600", CedarRidge = "80000003-1767225600";

        /// <summary>Links the contact to the customer as the linking dialogs do; the pair is in step from now.</summary>
        private static Contact Link(LinkedCompany company, string contact, string customer)
        {
            Contact linked = LinkedCompany.Contact(contact);
            company.Manager.CreateLink(company.Connector.EntityID, linked.ID.ToString(), customer, "CONTACT", "Customers");
            return linked;
        }

        /// <summary>The customer of the company file, changed by the action when there is one (as the back office's user would).</summary>
        private static XElement Customer(LinkedCompany company, string listId, Action<XElement> change = null)
        {
            XDocument file = XDocument.Load(company.File);
            // SingleOrDefault yields null when no customer has the ID, and the caller gets that
            // null back.
            XElement customer = file.Root.Elements("CustomerRet").SingleOrDefault(c => (string)c.Element("ListID") == listId);
            if (change != null)
            {
                change(customer);
                // The file is saved only when a change was given, so a plain read leaves the
                // company file untouched.
                file.Save(company.File);
            }
            return customer;
        }

        /// <summary>Edits a contact field as the CRM's user would (the record's edit date now).</summary>
        private static void Edit(Contact contact, string column, string value)
        {
            // Waits over a second so the EDITDATE written below falls in a later second than the
            // link or update made before it.
            Thread.Sleep(1100);
            object database = typeof(ActFramework).GetProperty("Database", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(App.ActFramework, null);
            // Execute takes the SQL and a flat array of alternating parameter names and values:
            // "@VALUE", value, "@NOW", now, "@ID", the contact's ID.
            database.GetType().GetMethod("Execute", new[] { typeof(string), typeof(object[]) }).Invoke(database, new object[] {
                "UPDATE TBL_CONTACT SET " + column + " = @VALUE, EDITDATE = @NOW WHERE CONTACTID = @ID",
                new object[] { "@VALUE", value, "@NOW", DateTime.Now, "@ID", contact.ID } });
        }

        /// <summary>Chooses Update Linked Contacts and closes its progress window once the update is done.</summary>
        private static void Update()
        {
            Click(null, "&Update Linked Contacts");
            // The button's text turning to "Done" is the sign that the update has finished, so the
            // assertions after Update read its results.
            UpdateDialog dialog = LinkedCompany.WaitFor<UpdateDialog>(d => d.Controls.Find("IDC_Done", true)[0].Text == "Done");
            LinkedCompany.On(dialog, ((Button)dialog.Controls.Find("IDC_Done", true)[0]).PerformClick);
        }

        [Fact]
        public void ChangesGoBothWaysAndTheOpenViewShowsThem()
        {
            using (LinkedCompany company = new LinkedCompany())
            {
                Contact marcus = Link(company, "Marcus Bell", Bayside), dana = Link(company, "Dana Whitfield", CedarRidge);
                // Shows Marcus in the open contact view so that the check below can see whether
                // the view picked up the back office's phone.
                Ui(() => App.UIContactManager.ShowContact(App.ApplicationState.CurrentContactList.Cast<Contact>().Single(c => c.ID == marcus.ID)));
                Edit(dana, "EMAIL", "dana@harborsupply.example");
                Customer(company, Bayside, c =>
                {
                    c.Element("Phone").Value = "831-555-0100";
                    // TimeModified is set to now, with its offset, so the customer reads as
                    // changed after the link.
                    c.Element("TimeModified").Value = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
                });
                Update();
                Assert.Equal("dana@harborsupply.example", (string)Customer(company, CedarRidge).Element("Email"));
                // Reads the contact afresh from the database by ID, apart from what the open view
                // shows.
                Assert.Equal("831-555-0100", LinkedCompany.Field(App.ActFramework.Contacts.GetContactsByID(null, marcus.ID)[0], "PHONE"));
                // Gives the open view a moment before it is read on the UI thread.
                Thread.Sleep(500);
                Ui(() => Assert.Equal("831-555-0100", LinkedCompany.Field(App.ApplicationState.CurrentContact, "PHONE")));

                // A progress window closed with its close box leaves the next update working.
                Click(null, "&Update Linked Contacts");
                UpdateDialog closed = LinkedCompany.WaitFor<UpdateDialog>(d => d.Controls.Find("IDC_Done", true)[0].Text == "Done");
                // Closes the window with Close rather than Done, the case the next update must
                // survive.
                LinkedCompany.On(closed, closed.Close);
                Edit(dana, "EMAIL", "dana@cedarridge.example");
                Update();
                Assert.Equal("dana@cedarridge.example", (string)Customer(company, CedarRidge).Element("Email"));
            }
        }

        [Fact]
        public void AChangeTheBackOfficeRefusesIsInTheErrorLogAndTheSummary()
        {
            using (LinkedCompany company = new LinkedCompany())
            {
                Contact dana = Link(company, "Dana Whitfield", CedarRidge);
                // Removing the customer's element leaves the link pointing at a record the back
                // office no longer has.
                Customer(company, CedarRidge, c => c.Remove());
                Edit(dana, "EMAIL", "dana@harborsupply.example");
                Update();
                App.BeginInvoke((MethodInvoker)(() => MenuItem(null, "Contact Update Su&mmary...").PerformClick()));
                LastUpdateDialog summary = LinkedCompany.WaitFor<LastUpdateDialog>();
                string rows = null;
                // Cells are joined with " | " and rows with newlines, so the Contains checks below
                // match "name = value" text anywhere in the grid.
                Ui(() => rows = string.Join("\n", Find<DataGridView>(summary).Rows.Cast<DataGridViewRow>().Select(r => string.Join(" | ", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value)))));
                Ui(() =>
                {
                    DataGridViewCell details = Find<DataGridView>(summary).Rows[0].Cells[2];
                    // The row must be at least as tall as the details text measured word-wrapped
                    // at the column's width.
                    Assert.True(details.OwningRow.Height >= TextRenderer.MeasureText((string)details.Value, details.InheritedStyle.Font,
                        new System.Drawing.Size(details.OwningColumn.Width, 0), TextFormatFlags.WordBreak).Height); // the whole text shows, wrapped
                });
                Ui(summary.Close);
                Assert.Contains("Error = No Customers record with ID " + CedarRidge, rows);
                Assert.Contains("RecordID = " + CedarRidge, rows);
                Assert.Contains("SyncStatusCode = EXCEPTION", rows);
            }
        }
    }
}
