/*
 * Builds the DataGridView that lists one record type's back-office records for selection in the
 * import dialog. A constructor creates the grid with a leading check-box column, keeps only that
 * column, and adds one column per linked field in display-name order. It then binds the grid to
 * the first table of the given DataSet. When gridType is "AQ", a Type column comes directly after
 * the check box. The space key toggles the current row's check box, and mouse and paint events go
 * to the owning ImportDialog.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Resources;
using System.Reflection;

using Act.Framework.BusinessLink.LinkConnector.Content;

namespace ERPAdaptor
{

    public class ImportDataGrid
    {
        private DataGridView gridView;

        private DataGridViewCheckBoxColumn SelectionCheckBox;
        private DataGridViewTextBoxColumn TextBox;

        private DataSet ds;
        private Form parentForm;

        /// <summary>
        /// Only the five-argument constructor sets it; with "AQ" the grid gets a second column that
        /// shows the record type.
        /// </summary>
        private string gridType = string.Empty;
        private string internalRecordType = string.Empty;
        public DataGridView GridView
        {
            get
            {
                return gridView;
            }
        }
        public DataSet GridDataSet
        {
            get
            {
                return ds;
            }
        }
        public string ImportRecordType
        {
            get
            {
                return internalRecordType;
            }
            set
            {
                internalRecordType = value;
            }
        }

        /// <summary>
        /// Row count of the bound table, taken when BindData runs; it does not follow later changes
        /// to the table.
        /// </summary>
        private int iRowCount;
        public int RowCount
        {
            get
            {
                return iRowCount;
            }
        }

        private ResourceManager rm;
        private LinkedFieldList linkedFieldList;

        /// <summary>
        /// gridType is stored before CreateGridView because it decides which columns the grid
        /// starts with. Unlike the four-argument constructor, this one rethrows errors after
        /// writing them to the console.
        /// </summary>
        public ImportDataGrid(Form parentForm, string recordType, DataSet ds, LinkedFieldList linkedFieldList, string gridType)
        {
            this.gridType = gridType;
            this.internalRecordType = recordType;
            try
            {
                this.ds = ds;
                this.linkedFieldList = linkedFieldList;
                this.parentForm = parentForm;
                rm = new ResourceManager("ERPAdaptor.ERPStrings", System.Reflection.Assembly.GetExecutingAssembly());
                CreateGridView(recordType);

                InitializeHeaders(recordType, linkedFieldList);
                BindData(ds);
                gridView.ClearSelection();
                gridView.MultiSelect = true;

                InitEvents();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Toggles column 0 of the current row: true becomes false, and false, null or any non-bool
        /// value becomes true. The grid is read-only, so this code path is how the keyboard changes
        /// a selection. Marking the key handled stops the grid from processing the space itself.
        /// </summary>
        private void gridView_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != ' ') return;
            if (!(sender is DataGridView)) return;
            DataGridView dgv = (DataGridView)sender;
            if (dgv.CurrentRow == null) return;
            if (dgv.CurrentRow.Cells[0].Value != null &&
                dgv.CurrentRow.Cells[0].Value is bool &&
                ((bool)dgv.CurrentRow.Cells[0].Value))
            {
                dgv.CurrentRow.Cells[0].Value = false;
            }
            else
            {
                dgv.CurrentRow.Cells[0].Value = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Leaves gridType empty, so no Type column is added. Exceptions are written to the console
        /// and not rethrown, so the object can exist with a partly built grid.
        /// </summary>
        public ImportDataGrid(Form parentForm, string recordType, DataSet ds, LinkedFieldList linkedFieldList)
        {
            try
            {
                this.ds = ds;
                this.linkedFieldList = linkedFieldList;
                this.parentForm = parentForm;
                rm = new ResourceManager("ERPAdaptor.ERPStrings", System.Reflection.Assembly.GetExecutingAssembly());
                CreateGridView(recordType);

                InitializeHeaders(recordType, linkedFieldList);
                BindData(ds);
                gridView.ClearSelection();
                gridView.MultiSelect = true;

                InitEvents();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private void InitEvents()
        {

            gridView.KeyPress += new KeyPressEventHandler(gridView_KeyPress);
        }

        private void CreateGridView(string recordType)
        {
            gridView = new DataGridView();
            SelectionCheckBox = new DataGridViewCheckBoxColumn();
            TextBox = new DataGridViewTextBoxColumn();
            DataGridViewCellStyle dgvStyle = new DataGridViewCellStyle();

            ((System.ComponentModel.ISupportInitialize)(gridView)).BeginInit();

            gridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left
                            | AnchorStyles.Right;

            gridView.AllowUserToAddRows = false;
            gridView.AllowUserToDeleteRows = false;
            gridView.AllowUserToOrderColumns = true;
            gridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridView.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            // The text column added for "AQ" is removed again in InitializeHeaders, which keeps
            // only column 0.
            if (gridType == "AQ")
            {
                gridView.Columns.AddRange(new DataGridViewColumn[] {
                SelectionCheckBox,
                TextBox});
            }
            else
            {
                gridView.Columns.AddRange(new DataGridViewColumn[] {
                SelectionCheckBox});
            }

            gridView.Location = new System.Drawing.Point(0, 34);
            gridView.Margin = new System.Windows.Forms.Padding(4);
            gridView.MultiSelect = true;
            gridView.Name = recordType + "dataGridView";
            gridView.ReadOnly = true;
            gridView.RowHeadersVisible = false;
            gridView.RowTemplate.Height = 24;
            dgvStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            gridView.RowsDefaultCellStyle = dgvStyle;
            gridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridView.Size = new System.Drawing.Size(785, 335);
            gridView.TabIndex = 0;
            gridView.ScrollBars = ScrollBars.Both;
            // These casts require parentForm to be an ImportDialog; any other form throws
            // InvalidCastException.
            gridView.CellMouseClick += new DataGridViewCellMouseEventHandler(((ImportDialog)parentForm).OnCellMouseClick);
            gridView.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(((ImportDialog)parentForm).OnColumnHeaderMouseClick);
            gridView.RowPostPaint += new DataGridViewRowPostPaintEventHandler(((ImportDialog)parentForm).OnRowPostPaint);

            ((System.ComponentModel.ISupportInitialize)(gridView)).EndInit();
        }

        private void InitializeHeaders(string recordType, LinkedFieldList lfl)
        {
            // With AutoGenerateColumns off, only the columns added here appear, and each
            // DataPropertyName ties a column to a column of the bound table.
            gridView.DataSource = null;
            gridView.AutoGenerateColumns = false;

            SortedList sortedColumnNames = GetSortedColumnNames(lfl, recordType);

            gridView.Columns[0].Width = 40;
            int i = -1;
            // Keeps only the check-box column. With the two columns built for "AQ", j = 1 removes
            // the text column, the count drops to 1 and the loop ends. With one column the loop
            // does not run.
            for (int j = 1; j < gridView.Columns.Count; j++)
            {
                gridView.Columns.RemoveAt(j);
            }
            if (gridType == "AQ")
            {
                i = gridView.Columns.Add("ImportRecordType", rm.GetString("Type"));
                gridView.Columns[i].DataPropertyName = "ImportRecordType";
            }

            foreach (DictionaryEntry entry in sortedColumnNames)
            {
                Link link = (Link)entry.Value;

                // Only linked fields of this record type become columns, in the display-name order
                // of the SortedList.
                if (link.BackOfficeRecordType == recordType && link.IsLinked)
                {
                    i = gridView.Columns.Add(link.ConnectorLinkID, link.DisplayName);
                    gridView.Columns[i].DataPropertyName = link.ConnectorLinkID;
                }
            }
            // RecordID is always added as the last column.
            i = gridView.Columns.Add("RecordID", "RecordID");
            gridView.Columns[i].DataPropertyName = "RecordID";
        }

        private SortedList GetSortedColumnNames(LinkedFieldList lfl, string recordType)
        {
            SortedList columnNames = new SortedList();

            // Custom links are skipped, and only the first link with each display name is kept;
            // the Contains check stops SortedList.Add from throwing on a duplicate key.
            foreach (Link link in (ArrayList)lfl)
            {
                if (link.IsCustom == false)
                {
                    if (!columnNames.Contains(link.DisplayName) && link.BackOfficeRecordType == recordType)
                    {
                        columnNames.Add(link.DisplayName, link);
                    }
                }
            }

            return columnNames;
        }

        private void BindData(DataSet dataSet)
        {
            gridView.DataSource = null;
            // Only the first table of the DataSet is shown, so the DataSet needs at least one
            // table or this indexing throws.
            gridView.DataSource = dataSet.Tables[0];
            iRowCount = dataSet.Tables[0].Rows.Count;
            gridView.Refresh();
        }
    }
}
