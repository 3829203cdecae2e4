/*
 * Setup page showing the field map: the connector's map is (re)read from the back office each time
 * the page is shown, and every contact field linked to a back-office field is listed by record
 * type. The links are keyed "<contact field>.<record type>". A connector without a map cannot go
 * on.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Act.Framework.BusinessLink.LinkConnector.Content;

namespace ERPAdaptor
{
    /// <summary>
    /// Rows come only from the content mapper's LinkByFrontOfficeName table after InitializeMapping
    /// has run, so the grid shows the map as it stands each time the page is entered.
    /// </summary>
    public class Setup_FieldMapping : SetupPage
    {
        private DataGridView IDC_Fields;

        public Setup_FieldMapping(ERPAdaptor framework) : base(framework)
        {
            this.IDC_Fields = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.IDC_Fields)).BeginInit();
            this.IDC_Fields.AllowUserToAddRows = false;
            this.IDC_Fields.AllowUserToDeleteRows = false;
            this.IDC_Fields.ReadOnly = true;
            this.IDC_Fields.RowHeadersVisible = false;
            this.IDC_Fields.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.IDC_Fields.Location = new Point(12, 84);
            this.IDC_Fields.Size = new Size(496, 224);
            this.IDC_Fields.Columns.Add("RecordType", rm.GetString("BackOfficeRecord"));
            // The header is left empty here because EnterPage sets it through Brand each time the
            // page is shown.
            this.IDC_Fields.Columns.Add("BackOfficeField", string.Empty);
            this.IDC_Fields.Columns.Add("ContactField", rm.GetString("ActFields"));
            ((System.ComponentModel.ISupportInitialize)(this.IDC_Fields)).EndInit();
            this.Controls.Add(this.IDC_Fields);
            this.IDC_Heading.Text = rm.GetString("SetupWizardDataMapping");
        }

        protected override void EnterPage()
        {
            // Clearing first keeps a second visit to the page from appending another copy of every
            // row.
            IDC_Fields.Rows.Clear();
            IDC_Fields.Columns[1].HeaderText = Brand(rm.GetString("BackOfficeFields"));
            IDC_Description.Text = Brand(rm.GetString("FieldMapping"));
            try
            {
                connector.InitializeMapping();
            }
            catch (Exception ex)
            {
                // The exception is written to the trace only when OPCOTrace is set. Returning here
                // leaves the grid empty, so LeavePage then refuses to move on.
                if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
                return;
            }

            // The SortedList orders rows by record type, then back-office field, then contact
            // field. Assigning by key means two links that would give identical rows produce one
            // row, and no exception is thrown.
            SortedList rows = new SortedList();
            foreach (DictionaryEntry de in ((ERPContentMapper)connector.Connector.ContentMapper).LinkByFrontOfficeName)
            {
                Link link = (Link)de.Value;
                string contactField = (string)de.Key;
                // For example, key "Phone.Customer" with record type "Customer" gives "Phone". A
                // key without that suffix is shown whole.
                string suffix = "." + link.BackOfficeRecordType;
                if (contactField.EndsWith(suffix))
                    contactField = contactField.Substring(0, contactField.Length - suffix.Length);
                // Tabs separate the three parts so the sort key compares them in order.
                rows[link.BackOfficeRecordType + "\t" + link.DisplayName + "\t" + contactField] = new string[] { link.BackOfficeRecordType, link.DisplayName, contactField };
            }
            foreach (DictionaryEntry row in rows)
                IDC_Fields.Rows.Add((object[])row.Value);
        }

        protected override bool LeavePage()
        {
            // An empty grid means either the mapping failed to load or no link exists; either way
            // the wizard stays on this page.
            if (IDC_Fields.Rows.Count == 0)
            {
                MessageBox.Show(this, Brand(rm.GetString("DataMappingErrorText")), rm.GetString("DataMappingErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }
    }
}
