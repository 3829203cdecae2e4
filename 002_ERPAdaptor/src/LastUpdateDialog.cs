/*
 * Shows the results of the last update: when it ran (the connector's last sync time) and the
 * records it could not update, read back from the error log SynchronizeLinks writes through
 * ActErrorStatusLog. Each record of that log is a table cell headed by the side that rejected it
 * ("&nbsp;" repeats the heading) followed by "name = value" cells, the Action first when there is
 * one; every record becomes one grid row.
 */
using System;
using System.IO;
using System.Net;
using System.Resources;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ERPAdaptor
{
    public class LastUpdateDialog : Form
    {
        /// <summary>
        /// Supplies the current connector for the last sync time and the workgroup path and
        /// database name that locate the error log.
        /// </summary>
        private ERPAdaptor framework;
        private ResourceManager rm;
        private Label IDC_LastUpdate;
        private Label IDC_Status;
        private DataGridView IDC_Records;
        private Button IDC_Close;

        public LastUpdateDialog(ERPAdaptor framework)
        {
            this.framework = framework;
            // Must be created before InitializeComponent, which reads the column headings, button
            // text and caption from it.
            rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
            InitializeComponent();
            // Runs after InitializeComponent because it fills the grid and labels that method
            // creates.
            LoadResults();
        }

        private void LoadResults()
        {
            ConnectorFacade connector = framework.CurrentConnector;
            // With no current connector the last-update label stays empty, but the records are
            // still read.
            if (connector != null)
            {
                IDC_LastUpdate.Text = string.Format(rm.GetString("LastUpdate"), connector.Connector.Credentials.LastSyncTime);
            }

            // With workgroup path W, database D and resource name N, the file read is "W\D-N".
            string logFileName = string.Format(@"{0}\{1}-{2}",
                framework.ActApp.ActFramework.SupplementalFileManager.Workgroup.Path,
                framework.ActApp.ActFramework.CurrentDatabase,
                rm.GetString("TransactionSummaryFileName"));

            // When the file is absent the grid stays empty and the status shows the success text.
            if (File.Exists(logFileName))
            {
                string heading = string.Empty;
                // -1 until the first heading cell, so "name = value" cells before any heading are
                // dropped.
                int row = -1;
                // The pattern matches only cells with no '<' inside them, so a cell holding nested
                // markup is skipped.
                foreach (Match cell in Regex.Matches(File.ReadAllText(logFileName), "<td>([^<]*)</td>"))
                {
                    string text = WebUtility.HtmlDecode(cell.Groups[1].Value).Trim();
                    // The split is at the first " = " only, so a value that itself contains " = "
                    // stays whole.
                    int equals = text.IndexOf(" = ");
                    if (equals < 0)
                    {
                        // A heading cell, or a blank one for the next record under the same heading.
                        if (text.Length > 0)
                            heading = text;
                        // Rows.Add returns the new row's index, and the detail cells that follow
                        // are written to that row.
                        row = IDC_Records.Rows.Add(heading, string.Empty, string.Empty);
                    }
                    else if (row >= 0)
                    {
                        string name = text.Substring(0, equals);
                        // For the cell "Phone = 123", name is "Phone" and value is "123".
                        string value = text.Substring(equals + 3);
                        DataGridViewRow r = IDC_Records.Rows[row];
                        // An Action cell sets column 1 to its value, and a later Action replaces
                        // it. Other cells append their full text to column 2, so "Phone = 1" then
                        // "City = X" gives "Phone = 1; City = X". The cell starts as string.Empty,
                        // so the cast and Length are safe.
                        if (name == "Action")
                            r.Cells[1].Value = value;
                        else
                            r.Cells[2].Value = (string)r.Cells[2].Value + (((string)r.Cells[2].Value).Length > 0 ? "; " : "") + text;
                    }
                }
            }
            // Each row as high as its details wrapped in their column (Mono's grid sizes a row for one line of text).
            foreach (DataGridViewRow r in IDC_Records.Rows)
                r.Height = TextRenderer.MeasureText((string)r.Cells[2].Value, IDC_Records.Font, new System.Drawing.Size(IDC_Records.Columns[2].Width - 4, 0), TextFormatFlags.WordBreak).Height + 8;
            // A heading with no details still adds a row and so counts as an error.
            IDC_Status.Text = rm.GetString(IDC_Records.Rows.Count > 0 ? "UpdateWithErrors" : "UpdateSuccessfull");
        }

        /// <summary>
        /// Both AcceptButton and CancelButton point at this button, so Enter and Esc also close the
        /// dialog.
        /// </summary>
        private void IDC_Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.IDC_LastUpdate = new Label();
            this.IDC_Status = new Label();
            this.IDC_Records = new DataGridView();
            this.IDC_Close = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.IDC_Records)).BeginInit();
            this.SuspendLayout();

            this.IDC_LastUpdate.Location = new System.Drawing.Point(12, 12);
            this.IDC_LastUpdate.Size = new System.Drawing.Size(560, 18);

            this.IDC_Status.Location = new System.Drawing.Point(12, 34);
            this.IDC_Status.Size = new System.Drawing.Size(560, 18);

            this.IDC_Records.AllowUserToAddRows = false;
            this.IDC_Records.AllowUserToDeleteRows = false;
            this.IDC_Records.ReadOnly = true;
            this.IDC_Records.RowHeadersVisible = false;
            this.IDC_Records.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.IDC_Records.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.IDC_Records.Location = new System.Drawing.Point(12, 58);
            this.IDC_Records.Size = new System.Drawing.Size(560, 260);
            this.IDC_Records.Columns.Add("Record", rm.GetString("ContactUpdateSummaryRecord"));
            this.IDC_Records.Columns.Add("Action", rm.GetString("ContactUpdateSummaryAction"));
            this.IDC_Records.Columns.Add("Changes", rm.GetString("ContactUpdateSummaryChanges"));
            this.IDC_Records.Columns[0].Width = 170;
            this.IDC_Records.Columns[1].Width = 70;
            this.IDC_Records.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.IDC_Records.Columns[2].DefaultCellStyle.WrapMode = DataGridViewTriState.True;

            this.IDC_Close.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.IDC_Close.Location = new System.Drawing.Point(497, 328);
            this.IDC_Close.Size = new System.Drawing.Size(75, 23);
            this.IDC_Close.Text = rm.GetString("OK");
            this.IDC_Close.Click += new EventHandler(this.IDC_Close_Click);

            this.AcceptButton = this.IDC_Close;
            this.CancelButton = this.IDC_Close;
            this.ClientSize = new System.Drawing.Size(584, 361);
            this.Controls.Add(this.IDC_LastUpdate);
            this.Controls.Add(this.IDC_Status);
            this.Controls.Add(this.IDC_Records);
            this.Controls.Add(this.IDC_Close);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = rm.GetString("ContactUpdateSummary");
            ((System.ComponentModel.ISupportInitialize)(this.IDC_Records)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
