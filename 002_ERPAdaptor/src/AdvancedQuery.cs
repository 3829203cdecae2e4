/*
 * Builds the advanced query of the import: a record type, then criteria on its linked back-office
 * fields, all of which a record must meet. The query is a filter expression over the pre-filter
 * columns (named by ConnectorLinkID), in the syntax of DataView.RowFilter, with the entered values
 * quoted. OK hands it to the import manager and sets RecordType; OK without criteria offers to
 * clear the query, which leaves RecordType empty. Canceled stays true unless OK closes the form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Act.Framework.BusinessLink.LinkConnector.Content;

namespace ERPAdaptor
{
    public class AdvancedQuery : Form
    {
        /// <summary>
        /// operatorKeys and operatorFormats are parallel arrays indexed by IDC_Operator's
        /// SelectedIndex. In each format, {0} is the bracketed column, {1} is the value with quotes
        /// doubled, and {2} is the LIKE-escaped value. Only the first five take a value. For
        /// example, EqualTo on column Name with O'Brien gives "[Name] = 'O''Brien'".
        /// </summary>
        private static readonly string[] operatorKeys = { "EqualTo", "NotEqualTo", "Contains", "StartsWith", "EndsWith", "ContainsData", "DoesNotContainData" };
        private static readonly string[] operatorFormats = { "{0} = '{1}'", "{0} <> '{1}'", "{0} LIKE '%{2}%'", "{0} LIKE '{2}%'", "{0} LIKE '%{2}'", "ISNULL({0}, '') <> ''", "ISNULL({0}, '') = ''" };

        private ERPAdaptor framework;
        private ImportDialog parent;
        private ResourceManager rm;
        /// <summary>
        /// Only IDC_OK_Click clears this flag, so closing by Cancel, Esc or the caption leaves it
        /// true.
        /// </summary>
        private bool canceled = true;
        private string recordType = null;
        /// <summary>
        /// Parallel to IDC_Field.Items: entry i is the ConnectorLinkID of the field shown at i.
        /// </summary>
        private List<string> fieldIDs = new List<string>();
        /// <summary>
        /// Parallel to IDC_Criteria.Items. Remove deletes from both at the same index, so they must
        /// only be changed together.
        /// </summary>
        private List<string> criteria = new List<string>();

        private ComboBox IDC_RecordType;
        private ComboBox IDC_Field;
        private ComboBox IDC_Operator;
        private TextBox IDC_Value;
        private Button IDC_Add;
        private ListBox IDC_Criteria;
        private Button IDC_Remove;
        private Label IDC_CurrentQuery;
        private Button IDC_OK;
        private Button IDC_Cancel;

        public bool Canceled
        {
            get { return canceled; }
        }

        public string RecordType
        {
            get { return recordType; }
        }

        public AdvancedQuery(ERPAdaptor framework, ImportDialog parent)
        {
            this.framework = framework;
            this.parent = parent;
            // rm must exist before InitializeComponent, which reads every caption from it.
            rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
            InitializeComponent();

            foreach (DictionaryEntry de in ContentMapper.SortedBackOfficeRecordTypes)
                IDC_RecordType.Items.Add((string)de.Key);
            foreach (string key in operatorKeys)
                IDC_Operator.Items.Add(rm.GetString(key));
            // Preselecting an operator keeps op at 0 or above when Add is clicked.
            IDC_Operator.SelectedIndex = 0;

            string current = parent.ImportManager.QueryString;
            IDC_CurrentQuery.Text = string.Format(rm.GetString("CurrentLookup"), current);
            // Reselects the record type of the current query. Setting SelectedIndex raises
            // SelectedIndexChanged, which fills the field list. The query's existing criteria are
            // not put back into the list; the label only shows them.
            int index = IDC_RecordType.Items.IndexOf(parent.ImportManager.QueryStringRecordType);
            IDC_RecordType.SelectedIndex = index >= 0 ? index : (IDC_RecordType.Items.Count > 0 ? 0 : -1);
        }

        private ERPContentMapper ContentMapper
        {
            // The cast throws InvalidCastException if the current connector's mapper is not an
            // ERPContentMapper.
            get { return (ERPContentMapper)framework.CurrentConnector.Connector.ContentMapper; }
        }

        /// <summary>
        /// Lists the linked fields of the chosen type; criteria on another type are dropped.
        /// </summary>
        private void IDC_RecordType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All four lists are cleared together, so the field and criteria indexes stay aligned
            // after the type changes.
            IDC_Field.Items.Clear();
            fieldIDs.Clear();
            criteria.Clear();
            IDC_Criteria.Items.Clear();
            // Only links of the chosen type that are linked are offered. The display name is
            // shown, and the ID is kept for the filter column.
            foreach (Link link in (ArrayList)ContentMapper.LinkableFieldList)
            {
                if (link.BackOfficeRecordType == (string)IDC_RecordType.SelectedItem && link.IsLinked)
                {
                    IDC_Field.Items.Add(link.DisplayName);
                    fieldIDs.Add(link.ConnectorLinkID);
                }
            }
            if (IDC_Field.Items.Count > 0)
                IDC_Field.SelectedIndex = 0;
        }

        private void IDC_Add_Click(object sender, EventArgs e)
        {
            int op = IDC_Operator.SelectedIndex;
            // No field is selected when the type has no linked fields, so nothing is added.
            if (IDC_Field.SelectedIndex < 0)
                return;
            // Operators 0 to 4 compare against a value and need one. ContainsData and
            // DoesNotContainData (5 and 6) test emptiness only.
            if (op < 5 && IDC_Value.Text.Length == 0)
            {
                MessageBox.Show(this, rm.GetString("AdvancedQueryValueMsg"), rm.GetString("MBCriteriaCaption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // The ID is wrapped in brackets, with ']' escaped by a backslash, so a name with
            // spaces or brackets still reads as one column. For example, a]b becomes [a\]b].
            string column = "[" + fieldIDs[IDC_Field.SelectedIndex].Replace("]", "\\]") + "]";
            // For example, Contains with 50% gives "[X] LIKE '%50[%]%'", so the percent sign is
            // matched literally.
            criteria.Add(string.Format(operatorFormats[op], column, IDC_Value.Text.Replace("'", "''"), LikeValue(IDC_Value.Text)));
            // The readable form goes into the list at the same index as the filter text just
            // added.
            IDC_Criteria.Items.Add(IDC_Field.Text + " " + IDC_Operator.Text + (op < 5 ? " '" + IDC_Value.Text + "'" : ""));
            IDC_Value.Text = string.Empty;
        }

        /// <summary>
        /// The value taken literally inside a LIKE pattern.
        /// </summary>
        private static string LikeValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                // Brackets and the wildcards '%' and '*' are wrapped in brackets so LIKE matches
                // them literally. A quote is doubled because the result ends up inside a quoted
                // literal. For example, a*b becomes a[*]b.
                if (c == '[' || c == ']' || c == '%' || c == '*')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private void IDC_Remove_Click(object sender, EventArgs e)
        {
            int i = IDC_Criteria.SelectedIndex;
            if (i < 0)
                return;
            // The filter and its display line are removed at the same index to keep both lists
            // parallel.
            criteria.RemoveAt(i);
            IDC_Criteria.Items.RemoveAt(i);
        }

        private void IDC_OK_Click(object sender, EventArgs e)
        {
            if (criteria.Count == 0)
            {
                if (MessageBox.Show(this, rm.GetString("NoAdvancedQueryCriteria"), rm.GetString("NoAdvancedQueryCriteriaTitle"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;
                // Answering Yes with no criteria clears the query and the stored preferences.
                // recordType becomes empty rather than null; it stays null on any close other than
                // OK.
                parent.ImportManager.QueryString = string.Empty;
                parent.ImportManager.ClearUserPreferences();
                recordType = string.Empty;
            }
            else
            {
                // Criteria are joined with AND, so a record must meet all of them. For example,
                // "[A] = '1' AND [B] LIKE 'x%'".
                parent.ImportManager.QueryString = string.Join(" AND ", criteria.ToArray());
                recordType = (string)IDC_RecordType.SelectedItem;
            }
            canceled = false;
            // Setting DialogResult ends ShowDialog with OK, after canceled has been cleared.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            Label typeLabel = new Label();
            Label criteriaLabel = new Label();
            this.IDC_RecordType = new ComboBox();
            this.IDC_Field = new ComboBox();
            this.IDC_Operator = new ComboBox();
            this.IDC_Value = new TextBox();
            this.IDC_Add = new Button();
            this.IDC_Criteria = new ListBox();
            this.IDC_Remove = new Button();
            this.IDC_CurrentQuery = new Label();
            this.IDC_OK = new Button();
            this.IDC_Cancel = new Button();
            this.SuspendLayout();

            typeLabel.Location = new Point(12, 15);
            typeLabel.Size = new Size(110, 18);
            typeLabel.Text = rm.GetString("AdvancedQueryRecordType");
            this.IDC_RecordType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.IDC_RecordType.Location = new Point(128, 12);
            this.IDC_RecordType.Size = new Size(180, 21);
            this.IDC_RecordType.SelectedIndexChanged += new EventHandler(this.IDC_RecordType_SelectedIndexChanged);

            criteriaLabel.Location = new Point(12, 46);
            criteriaLabel.Size = new Size(500, 18);
            criteriaLabel.Text = rm.GetString("SelectSearchCriteria");
            this.IDC_Field.DropDownStyle = ComboBoxStyle.DropDownList;
            this.IDC_Field.Location = new Point(12, 68);
            this.IDC_Field.Size = new Size(150, 21);
            this.IDC_Operator.DropDownStyle = ComboBoxStyle.DropDownList;
            this.IDC_Operator.Location = new Point(168, 68);
            this.IDC_Operator.Size = new Size(130, 21);
            this.IDC_Value.Location = new Point(304, 68);
            this.IDC_Value.Size = new Size(130, 21);
            this.IDC_Add.Location = new Point(440, 67);
            this.IDC_Add.Size = new Size(75, 23);
            this.IDC_Add.Text = "&Add";
            this.IDC_Add.Click += new EventHandler(this.IDC_Add_Click);

            this.IDC_Criteria.Location = new Point(12, 98);
            this.IDC_Criteria.Size = new Size(422, 108);
            this.IDC_Remove.Location = new Point(440, 98);
            this.IDC_Remove.Size = new Size(75, 23);
            this.IDC_Remove.Text = rm.GetString("RemoveButton");
            this.IDC_Remove.Click += new EventHandler(this.IDC_Remove_Click);

            this.IDC_CurrentQuery.Location = new Point(12, 212);
            this.IDC_CurrentQuery.Size = new Size(503, 32);

            this.IDC_OK.Location = new Point(359, 250);
            this.IDC_OK.Size = new Size(75, 23);
            this.IDC_OK.Text = rm.GetString("OK");
            this.IDC_OK.Click += new EventHandler(this.IDC_OK_Click);
            this.IDC_Cancel.DialogResult = DialogResult.Cancel;
            this.IDC_Cancel.Location = new Point(440, 250);
            this.IDC_Cancel.Size = new Size(75, 23);
            this.IDC_Cancel.Text = rm.GetString("Cancel");

            this.CancelButton = this.IDC_Cancel;
            this.ClientSize = new Size(527, 285);
            this.Controls.AddRange(new Control[] { typeLabel, this.IDC_RecordType, criteriaLabel, this.IDC_Field, this.IDC_Operator,
                this.IDC_Value, this.IDC_Add, this.IDC_Criteria, this.IDC_Remove, this.IDC_CurrentQuery, this.IDC_OK, this.IDC_Cancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = rm.GetString("AdvancedQuery");
            this.ResumeLayout(false);
        }
    }
}
