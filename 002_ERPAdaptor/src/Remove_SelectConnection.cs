/*
 * Shows the framework's mapped connectors in a grid, one row per entity, with a tick-box column
 * that the user toggles by clicking anywhere in a row. LoadConnections rebuilds the grid from
 * framework.ConnectorList through GetConnectorInfo, which also removes duplicate-entity entries
 * from that shared list. On Remove, GetSelectedEntity collects the ticked entity IDs. After a Yes
 * answer, each entity is removed through BusinessLink, every ConnectorList entry for it is
 * dropped, and CurrentConnector is cleared if it pointed at one of them. The grid is then reloaded
 * and the menus, tab and schema metadata are refreshed, each in its own try block so an exception
 * in one does not stop the next.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using System.Data;
using System.Resources;
using System.Reflection;
using Act.Framework.BusinessLink.LinkConnector;

namespace ERPAdaptor
{
    public class Remove_SelectConnection : Form
    {
        /// <summary>
        /// Shared with the rest of the add-in; this form reads and changes its ConnectorList and
        /// CurrentConnector.
        /// </summary>
        private ERPAdaptor framework;
        private ResourceManager rm;
        /// <summary>
        /// Set in LoadConnections after the tick column is inserted at position 0, and read by the
        /// click handler and GetSelectedEntity.
        /// </summary>
        private int selectColumnIndex = 0;
        private System.ComponentModel.IContainer components = null;
        private Button IDC_Remove;
        private Button IDC_Close;
        private Label DefinitionLabel;
        private Label ConnectorRemoveLabel;
        private DataGridView dataGridConnectors;

        /// <summary>
        /// Names are turned into strings for column names, DataPropertyName and resource keys, so a
        /// bound member must match a ConnectorFacade property name exactly.
        /// </summary>
        enum ConnectorColumnNames
        {
            Version,
            BrandingProductName,
            ConnectionString,
            DriverVendor,
            Key,
            ConnectorInfo,
            BackOfficeName,
            BrandingLinkName,
            BatchSize,
            BrandingBackOfficeName,
            DriverConfigInfoBlock,
            FieldMapping,
            State,
            EntityID,
            ConnectionInfo,
            Connector,
            DatabaseName,
            BatchSizeDoc,
            ConnectorID
        }
        /// <summary>
        /// Matches the signature of SchemaMetaData.Reload(bool) so that call can be queued through
        /// BeginInvoke.
        /// </summary>
        private delegate void RefreshDelegate(bool bevents);
        public Remove_SelectConnection(ERPAdaptor framework)
        {
            InitializeComponent();
            this.framework = framework;
            // ResourceManager.GetString returns null for a missing key, which leaves a caption
            // empty.
            rm = new System.Resources.ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());

            IDC_Close.Text = rm.GetString("RemoveConnector.CloseCaption");
            IDC_Remove.Text = rm.GetString("RemoveConnector.RemoveCaption");
            DefinitionLabel.Text = rm.GetString("RemoveConnector.Description");
            ConnectorRemoveLabel.Text = rm.GetString("RemoveConnector.Heading");
            this.Text = rm.GetString("RemoveConnector.Title");

            // Runs after rm is created, because the column captions also come from rm.
            LoadConnections();

        }

        private void LoadConnections()
        {
            // Unbinding before clearing the columns lets a reload after removal start from an
            // empty grid.
            this.dataGridConnectors.DataSource = null;
            this.dataGridConnectors.Columns.Clear();

            List<ConnectorFacade> connectorList = GetConnectorInfo(framework.ConnectorList);

            // Create a Binding Source for the DataGrid        
            BindingSource connectorBindingSource = new BindingSource();
            connectorBindingSource.DataSource = connectorList;

            // Without this, the grid would add a column for every public property of
            // ConnectorFacade, not just the three defined below.
            this.dataGridConnectors.AutoGenerateColumns = false;
            this.dataGridConnectors.AllowUserToOrderColumns = false;
            // Selection colours are set equal to the normal colours so a clicked row is not
            // highlighted; the tick is the only mark of selection.
            dataGridConnectors.DefaultCellStyle.SelectionBackColor = dataGridConnectors.DefaultCellStyle.BackColor;
            dataGridConnectors.DefaultCellStyle.SelectionForeColor = dataGridConnectors.DefaultCellStyle.ForeColor;
            dataGridConnectors.AllowUserToResizeRows = false;
            dataGridConnectors.AllowUserToAddRows = false;
            dataGridConnectors.AllowUserToDeleteRows = false;
            dataGridConnectors.MultiSelect = false;
            dataGridConnectors.ShowEditingIcon = false;
            dataGridConnectors.RowHeadersVisible = false;


            DataGridViewCheckBoxColumn ChoiceColumn = new DataGridViewCheckBoxColumn();
            ChoiceColumn.HeaderText = rm.GetString("RemoveConnector.SelectColumnCaption");
            // The tick column is unbound, so its values live only in the grid cells and are lost
            // on every reload; a cell starts as null rather than false.
            this.dataGridConnectors.Columns.Insert(0, ChoiceColumn);
            this.selectColumnIndex = ChoiceColumn.Index;
            ChoiceColumn.Width = 45;
            // CellClick ticks the box; left editable, the cell also toggles itself and undoes it
            ChoiceColumn.ReadOnly = true;
            ChoiceColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;


            int columnIndex = 0;

            // The caption key is built from the member name, e.g.
            // "RemoveConnector.BrandingBackOfficeNameColumnCaption". The column Name equals the
            // property name.
            columnIndex = this.dataGridConnectors.Columns.Add(ConnectorColumnNames.BrandingBackOfficeName.ToString(), rm.GetString("RemoveConnector." + ConnectorColumnNames.BrandingBackOfficeName.ToString() + "ColumnCaption"));
            this.dataGridConnectors.Columns[columnIndex].DataPropertyName = ConnectorColumnNames.BrandingBackOfficeName.ToString();
            this.dataGridConnectors.Columns[columnIndex].ReadOnly = true;
            this.dataGridConnectors.Columns[columnIndex].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridConnectors.Columns[columnIndex].Width = 140;


            columnIndex = this.dataGridConnectors.Columns.Add(ConnectorColumnNames.DatabaseName.ToString(), rm.GetString("RemoveConnector." + ConnectorColumnNames.DatabaseName.ToString() + "ColumnCaption"));
            this.dataGridConnectors.Columns[columnIndex].DataPropertyName = ConnectorColumnNames.DatabaseName.ToString();
            this.dataGridConnectors.Columns[columnIndex].ReadOnly = true;
            this.dataGridConnectors.Columns[columnIndex].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridConnectors.Columns[columnIndex].Width = 211;


            // A hidden column that carries each row's EntityID; GetSelectedEntity finds it by name
            // to get the IDs to remove.
            columnIndex = this.dataGridConnectors.Columns.Add(ConnectorColumnNames.EntityID.ToString(),"EntityID");
            this.dataGridConnectors.Columns[columnIndex].DataPropertyName = ConnectorColumnNames.EntityID.ToString();
            this.dataGridConnectors.Columns[columnIndex].Visible = false;
            this.dataGridConnectors.Columns[columnIndex].ReadOnly = true;

            // Assign Bind Source to Data Grid
            this.dataGridConnectors.DataSource = connectorBindingSource;


        }

        /// <summary>
        /// Returns one mapped connector per EntityID. An entry whose entity was already taken is
        /// deleted from the passed list; unmapped entries are skipped but kept. Example: A(E1,
        /// mapped), B(E1), C(E2, unmapped), D(E2, mapped) gives A and D, removes B, and leaves C.
        /// Which entry counts as first depends on the list's enumeration order.
        /// </summary>
        private List<ConnectorFacade> GetConnectorInfo(ConnectorFacadeList connectorList)
        {
            List<ConnectorFacade> connectors = new List<ConnectorFacade>();            
            Hashtable mappedConnectorEntities = new System.Collections.Hashtable();
            List<Guid> misMappedConnectorEntities = new System.Collections.Generic.List<Guid>();

            foreach (DictionaryEntry item in connectorList)
            {
                ConnectorFacade connectorInfo = (ConnectorFacade)item.Value;
                if (mappedConnectorEntities.ContainsKey(connectorInfo.EntityID))
                {
                    misMappedConnectorEntities.Add((Guid)item.Key);
                    continue;
                }
                if (connectorInfo.Connector.IsMapped()){
                    connectors.Add(connectorInfo);
                    mappedConnectorEntities.Add(connectorInfo.EntityID, connectorInfo.EntityID);
                }
            }
            // Keys are collected first and removed after the loop, because changing a standard
            // collection while enumerating it invalidates the enumerator.
            foreach (Guid guid in misMappedConnectorEntities)
            {
                if (connectorList.ContainsKey(guid))
                {
                    connectorList.Remove(guid);
                }
            }

            misMappedConnectorEntities.Clear();
            mappedConnectorEntities.Clear();

            return connectors;
        }



        private void IDC_Close_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }


        private void IDC_Remove_Click(object sender, EventArgs e)
        {
            // With an empty grid there is nothing to remove, so the user is warned and the dialog
            // closes.
            if (dataGridConnectors.Rows.Count <= 0)
            {
                MessageBox.Show(rm.GetString("RemoveConnector.NoRows"), rm.GetString("RemoveConnector.NoRowsTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                IDC_Close_Click(sender, e);
                return;
            }
            List<Guid> linkConnectorEntityIds = GetSelectedEntity();
            if (linkConnectorEntityIds.Count == 0)
            {
                MessageBox.Show(rm.GetString("RemoveConnector.NoRowsSelected"), rm.GetString("RemoveConnector.NoRowsSelectedTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }
            // ask for confirmation
            DialogResult result = MessageBox.Show(rm.GetString("RemoveConnector.ConfirmationMessage"), rm.GetString("RemoveConnector.ConfirmationCaption"),
                          MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);

            // Button2 is the default, so pressing Enter answers No and nothing is removed.
            if (result != DialogResult.Yes)
            {
                return;
            }
            // The entity is removed in the back office first, and then every local connector that
            // points at it is dropped.
            foreach(Guid entityId in linkConnectorEntityIds)
            {
                this.framework.BusinessLink.RemoveConnectorEntity(entityId);
                List<Guid> connectorsToRemove = new System.Collections.Generic.List<System.Guid>();
                foreach (DictionaryEntry item in framework.ConnectorList)
                {
                    ConnectorFacade connectorInfo = (ConnectorFacade)item.Value;
                    Guid connectorID = (Guid)item.Key;
                    if (connectorInfo.EntityID == entityId)
                    {
                        connectorsToRemove.Add(connectorID);
                        // The comparison is by reference, so CurrentConnector is never left
                        // holding a connector that was just removed.
                        if (framework.CurrentConnector == connectorInfo)
                        {
                            framework.CurrentConnector = null;
                        }
                        
                    }
                }
                // Same collect-then-remove pattern as in GetConnectorInfo.
                foreach (Guid item in connectorsToRemove)
                {
                    if (framework.ConnectorList.ContainsKey(item))
                    {
                        framework.ConnectorList.Remove(item);
                    }
                }
                connectorsToRemove.Clear();

            }

            // Rebuilds the grid from the reduced list, which also clears all ticks.
            this.LoadConnections();

            // Call RemoveActivityMenu when there are no connections.
            try
            {
                // Also true when CurrentConnector is null while other connections remain.
                if (framework.CurrentConnector == null || framework.ConnectorList == null || framework.ConnectorList.Count == 0)
                {
                    framework.MessageHandler.RemoveActivityMenu();
                }
            }
            catch
            {
            }            

            try
            {
                this.framework.menuHandler.RefreshMenus();                
            }
            catch
            {
            }
            try
            {
                // Fixed text, not taken from the resource strings.
                this.framework.Tab.TabText = "Accounting Link";
                this.framework.Tab.Refresh();
            }
            catch
            {
            }

            try
            {
                // Reload is queued with true as its argument rather than called directly, so it
                // runs after this handler returns.
                this.framework.ActApp.BeginInvoke(new RefreshDelegate(this.framework.ActApp.ActFramework.SchemaMetaData.Reload), new Object[] { true});
            }
            catch
            {
            }
        }


        /// <summary>
        /// Returns the EntityIDs of ticked rows in grid order. Rows never clicked (null), rows
        /// unticked again (false) and rows with a null EntityID are skipped. Because
        /// GetConnectorInfo keeps one row per entity, IDs are not repeated.
        /// </summary>
        private List<Guid> GetSelectedEntity()
        {

            List<Guid> linkConnectorEntityIds = new System.Collections.Generic.List<System.Guid>();
            int linkConnectorEntityIdColumnIndex = dataGridConnectors.Columns[ConnectorColumnNames.EntityID.ToString()].Index;
            foreach (DataGridViewRow dataGridRow in dataGridConnectors.Rows)
            {
                // The null test covers tick cells that were never set, since the unbound column
                // starts as null.
                if (dataGridRow.Index >= 0 && dataGridRow.Cells[selectColumnIndex].Value != null)
                {
                    bool isConnectorSelected = (bool)dataGridRow.Cells[selectColumnIndex].Value;
                    if (isConnectorSelected)
                    {
                        object linkConnectorEntityIdObject = dataGridRow.Cells[linkConnectorEntityIdColumnIndex].Value;
                        if (linkConnectorEntityIdObject != null)
                        {
                            Guid linkConnectorEntityId = (Guid)linkConnectorEntityIdObject;
                            linkConnectorEntityIds.Add(linkConnectorEntityId);
                        }
                    }
                }

            }

            return linkConnectorEntityIds;
        }


        /// <summary>
        /// Clicking any cell of a row, including the read-only ones, toggles its tick.
        /// </summary>
        private void dataGridConnectors_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewCellEventArgs _myE = e;
            // Header clicks arrive with RowIndex -1 and are ignored.
            if (_myE.RowIndex < 0)
            {
                return;
            }
            DataGridViewRow dataGridRow = dataGridConnectors.Rows[e.RowIndex];

            // The first click turns null into true; after that each click flips the boolean.
            if (dataGridRow.Cells[this.selectColumnIndex].Value == null)
            {
                dataGridRow.Cells[this.selectColumnIndex].Value = true;
            }
            else
            {
                dataGridRow.Cells[this.selectColumnIndex].Value = !(bool)dataGridRow.Cells[this.selectColumnIndex].Value;  
            }
        }


        /// <summary>
        /// Disposes the designer component container before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The captions set here are overwritten in the constructor with resource strings.
        /// AcceptButton is Close, so Enter closes the dialog rather than removing anything.
        /// </summary>
        private void InitializeComponent()
        {
            this.IDC_Remove = new System.Windows.Forms.Button();
            this.IDC_Close = new System.Windows.Forms.Button();
            this.DefinitionLabel = new System.Windows.Forms.Label();
            this.ConnectorRemoveLabel = new System.Windows.Forms.Label();
            this.dataGridConnectors = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridConnectors)).BeginInit();
            this.SuspendLayout();
            // 
            // IDC_Remove
            // 
            this.IDC_Remove.Location = new System.Drawing.Point(417, 64);
            this.IDC_Remove.Name = "IDC_Remove";
            this.IDC_Remove.Size = new System.Drawing.Size(75, 23);
            this.IDC_Remove.TabIndex = 2;
            this.IDC_Remove.Text = "&Remove";
            this.IDC_Remove.UseVisualStyleBackColor = true;
            this.IDC_Remove.Click += new System.EventHandler(this.IDC_Remove_Click);
            // 
            // IDC_Close
            // 
            this.IDC_Close.Location = new System.Drawing.Point(416, 242);
            this.IDC_Close.Name = "IDC_Close";
            this.IDC_Close.Size = new System.Drawing.Size(75, 23);
            this.IDC_Close.TabIndex = 0;
            this.IDC_Close.Text = "&Close";
            this.IDC_Close.UseVisualStyleBackColor = true;
            this.IDC_Close.Click += new System.EventHandler(this.IDC_Close_Click);
            // 
            // DefinitionLabel
            // 
            this.DefinitionLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.DefinitionLabel.Location = new System.Drawing.Point(11, 28);
            this.DefinitionLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.DefinitionLabel.Name = "DefinitionLabel";
            this.DefinitionLabel.Size = new System.Drawing.Size(485, 31);
            this.DefinitionLabel.TabIndex = 8;
            this.DefinitionLabel.Text = "Remove Connections and Record links. This will not remove the records, only the connection with the external provider.";
            // 
            // ConnectorRemoveLabel
            // 
            this.ConnectorRemoveLabel.AutoSize = true;
            this.ConnectorRemoveLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.ConnectorRemoveLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ConnectorRemoveLabel.Location = new System.Drawing.Point(11, 9);
            this.ConnectorRemoveLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.ConnectorRemoveLabel.Name = "ConnectorRemoveLabel";
            this.ConnectorRemoveLabel.Size = new System.Drawing.Size(135, 15);
            this.ConnectorRemoveLabel.TabIndex = 9;
            this.ConnectorRemoveLabel.Text = "Remove Connection";
            // 
            // dataGridConnectors
            // 
            this.dataGridConnectors.AllowUserToAddRows = false;
            this.dataGridConnectors.AllowUserToDeleteRows = false;
            this.dataGridConnectors.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridConnectors.Location = new System.Drawing.Point(12, 64);
            this.dataGridConnectors.Name = "dataGridConnectors";
            this.dataGridConnectors.Size = new System.Drawing.Size(399, 171);
            this.dataGridConnectors.TabIndex = 10;
            this.dataGridConnectors.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridConnectors_CellClick);
            // 
            // Remove_SelectConnection
            // 
            this.AcceptButton = this.IDC_Close;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(503, 270);
            this.Controls.Add(this.dataGridConnectors);
            this.Controls.Add(this.IDC_Remove);
            this.Controls.Add(this.ConnectorRemoveLabel);
            this.Controls.Add(this.DefinitionLabel);
            this.Controls.Add(this.IDC_Close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "Remove_SelectConnection";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Remove Connection";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridConnectors)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
