/*
 * Modal dialog in which the user ticks back-office records per record type and confirms with
 * Import or Cancel. LoadTabs builds one tab per record type plus a final advanced-query tab and
 * registers each with a shared ImportDataManager, which supplies the grids. It then starts one
 * background delegate that loads every view and another that polls the manager's Loading flag,
 * posts status text, and enables Select All when loading ends. Every tick change goes through
 * SyncTabs, which reconciles the two kinds of view, refreshes the count label and gates the Import
 * button. The per-user intro preference is stored through the accessor config.
 */
namespace ERPAdaptor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    using DataGridView = System.Windows.Forms.DataGridView;
    using StringBuilder = System.Text.StringBuilder;
    using ERPConnector = Act.Framework.BusinessLink.LinkConnector.Connectors.ERPConnector;
    using ERPContentMapper = Act.Framework.BusinessLink.LinkConnector.Content.ERPContentMapper;

    public class ImportDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Static, so it is shared by every ImportDialog instance; LoadTabs replaces it each time a
        /// dialog loads, and ImportManager returns that same instance.
        /// </summary>
        private static ImportDataManager importDataManager;
        private ERPAdaptor ERPAdaptor;

        #region Act Objects
        private Act.Framework.ActFramework actFramework;
        private Act.Framework.BusinessLink.BusinessLinkManager businessLinkManager;
        private Act.Framework.BusinessLink.AccessorConfig userPreferenceCollection;
        /// <summary>
        /// Entity ID of the current connector; together with the current user ID it keys the
        /// accessor config that holds the intro preference.
        /// </summary>
        private Guid BOGUID;
        #endregion
        /// <summary>
        /// Grid the handlers act on; AddGridToTab, OnCellMouseClick and ShowAdvancedQuery reassign
        /// it, so it holds whichever grid was set last, and AddGridToTab can leave it null.
        /// </summary>
        private DataGridView gridView;
        /// <summary>
        /// True by default, so the intro shows unless a stored preference says otherwise;
        /// ShowImportIntroductionDialog clears it once the window has been shown.
        /// </summary>
        private bool bShowImportIntro = true;
        private int iSelectedCount;
        private System.Resources.ResourceManager rm;
        private ArrayList selectedRecords;
        /// <summary>
        /// Localized key and values for the preference; stored values are compared as text, so any
        /// stored value other than the current SHOW string counts as hide.
        /// </summary>
        private string IMPORTINTRO;
        private string SHOW;
        private string HIDE;
        private ImportProgress ip;
        public ImportDataManager ImportManager
        {
            get { return importDataManager; }
        }
        /// <summary>
        /// The subscription is to a static event, so the intro window's delegate list keeps a
        /// reference to this dialog until the dialog closes and the subscription is removed.
        /// </summary>
        public ImportDialog( ERPAdaptor ERPAdaptor)
        {
            this.ERPAdaptor = ERPAdaptor;
            this.BOGUID = ERPAdaptor.CurrentConnector.EntityID;  //Guid object
            InitializeComponent();
            ImportIntroductionDialog.RemindMeEvent += new ImportIntroductionDialog.RemindMe(ImportIntroductionDialog_RemindMeEvent);
            this.FormClosed += delegate { ImportIntroductionDialog.RemindMeEvent -= new ImportIntroductionDialog.RemindMe(ImportIntroductionDialog_RemindMeEvent); };

            rm = new System.Resources.ResourceManager("ERPAdaptor.ERPStrings", System.Reflection.Assembly.GetExecutingAssembly());
            IMPORTINTRO = rm.GetString("IMPORTINTRO");
            SHOW = rm.GetString("SHOW");
            HIDE = rm.GetString("HIDE");
        }

        #region Event Handlers 
        #region Form
        /// <summary>
        /// businessLinkManager must be set before LoadTabs, which passes it to the manager. Import
        /// starts disabled until something is ticked.
        /// </summary>
        private void ImportDialog_Load(object sender, System.EventArgs e)
        {
            try
            {
                actFramework = this.ERPAdaptor.ActApp.ActFramework;
                businessLinkManager = actFramework.BusinessLinkManager;
                this.Text = this.ERPAdaptor.BrandingManager.OemBrandString(this.Text);
                this.LoadTabs();
                this.IDC_IMPORT_BUTTON.Enabled = false;
                userPreferenceCollection = businessLinkManager.GetAccessorConfigInfo(BOGUID, actFramework.CurrentUser.ID);
                // With no stored preference, SHOW is saved, so a user's first import shows the
                // intro.
                if (userPreferenceCollection.Contains(IMPORTINTRO))
                {
                    this.bShowImportIntro = ((string)userPreferenceCollection[IMPORTINTRO]) == SHOW;
                }
                else
                {
                    userPreferenceCollection.Add(IMPORTINTRO, SHOW);
                    userPreferenceCollection.Save();
                }
                // Runs after LoadTabs has started the background load, so loading continues while
                // the modal intro is open.
                this.ShowImportIntroductionDialog();
            }
            catch (Exception expt)
            {
                if (global::ERPAdaptor.ERPAdaptor.OPCOTrace)
                    global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(expt);
            }
        }
        #endregion Form

        /// <summary>
        /// Raised by the intro's checkbox. args.Visible is that checkbox's Checked state, so
        /// ticking it stores HIDE and unticking stores SHOW. The collection is fetched again before
        /// writing, and then saved at once.
        /// </summary>
        public void ImportIntroductionDialog_RemindMeEvent(object Sender, RemindMeArgs args)
        {
            if (global::ERPAdaptor.ERPAdaptor.OPCOTrace)
                global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("Checking Load Status");
            try
            {
                actFramework = this.ERPAdaptor.ActApp.ActFramework;
                businessLinkManager = actFramework.BusinessLinkManager;
                userPreferenceCollection = businessLinkManager.GetAccessorConfigInfo(BOGUID, actFramework.CurrentUser.ID);
                string preference = args.Visible ? HIDE : SHOW;
                if (userPreferenceCollection.Contains(IMPORTINTRO))
                    userPreferenceCollection[IMPORTINTRO] = preference;
                else
                    userPreferenceCollection.Add(IMPORTINTRO, preference);
                userPreferenceCollection.Save();
            }
            catch (Exception e)
            {
                if (global::ERPAdaptor.ERPAdaptor.OPCOTrace)
                    global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(e);
            }
        }

        #region Buttons
        /// <summary>
        /// Falls back to the selected tab's grid only when gridView is null; otherwise it acts on
        /// the grid set last. Column 0 holds the tick, and every row is ticked and highlighted
        /// before SyncTabs(true).
        /// </summary>
        private void IDC_CheckAll_Click(object sender, System.EventArgs e)
        {
            int i = 0;
            if (gridView == null)
                gridView = importDataManager[IDC_RecordsTab.SelectedTab.Text];
 
            while ( i < gridView.Rows.Count )
            {
                gridView.Rows[i].Cells[0].Value = true;
 		        gridView.Rows[i].Selected = true;
                ++i;
            }
            SyncTabs(true);
        }

        private void IDC_UnCheckAll_Click(object sender, System.EventArgs e)
        {
            if (gridView == null)
                gridView = importDataManager[IDC_RecordsTab.SelectedTab.Text];
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                gridView.Rows[i].Cells[0].Value = false;
                gridView.Rows[i].Selected = false;
            }
            // Checked stays true for Indeterminate, so CheckedChanged does not fire and the other
            // views keep their rows. SelectingTab only reselects rows when the state is exactly
            // Checked.
            if (this.IDC_SelectAll.CheckState == CheckState.Checked)
                this.IDC_SelectAll.CheckState = CheckState.Indeterminate;
            SyncTabs(false);
        }

        /// <summary>
        /// Applies to all views at once, then refreshes the count from the manager and the Import
        /// button state.
        /// </summary>
        private void IDC_SelectAll_CheckedChanged(object sender, System.EventArgs e)
        {
            if (IDC_SelectAll.Checked)
            {
                importDataManager.SelectAllRowsForAllViews();
            }
            else if (!IDC_SelectAll.Checked)
            {
                importDataManager.DeSelectAllRowsForAllViews();
            }
            IDC_CountLabel.Text = importDataManager.SelectedCount.ToString();
            this.UpdateImportButtonStatus();
        }

        /// <summary>
        /// Removes the static event subscription before closing with OK.
        /// </summary>
        private void IDC_IMPORT_BUTTON_Click(object sender, System.EventArgs e)
        {
            ImportIntroductionDialog.RemindMeEvent -= new ImportIntroductionDialog.RemindMe(ImportIntroductionDialog_RemindMeEvent);
            DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Asks the host to refresh its loaded views before closing with Cancel.
        /// </summary>
        private void IDC_CANCEL_Click(object sender, System.EventArgs e)
        {
            this.ERPAdaptor.ActApp.RefreshLoadedViews();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void IDC_AdvancedQuery_Click(object sender, System.EventArgs e)
        {
            // Invoke through the host's ISynchronizeInvoke runs ShowAdvancedQuery on the host's
            // thread and blocks this handler until it returns, including while the query dialog is
            // open.
            AdvancedQueryDelegate advDelegate = new AdvancedQueryDelegate(this.ShowAdvancedQuery);
            ((ISynchronizeInvoke)this.ERPAdaptor.ActApp).Invoke(advDelegate, new object[] { this });
        }
        #endregion

        #region Tab Control
        /// <summary>
        /// The first record type reuses the designer's tabPage1 and later ones are added, so tab
        /// index matches position in SortedBackOfficeRecordTypes. Example: with 3 record types,
        /// tabs 0 to 2 hold them, tabCount ends at 3, and the advanced-query tab added after the
        /// loop is TabPages[3].
        /// </summary>
        private void LoadTabs()
        {
            System.Windows.Forms.TabPage tp;
            int tabCount = 0;
            #region ERPAdaptor Connection
            ERPConnector ERP = ERPAdaptor.CurrentConnector.Connector;
            ERPContentMapper ERPAdaptorContentMapper = (ERPContentMapper)ERP.ContentMapper;
            // Created before the loop because each tab registers its text with Add; that text is
            // later the key passed to the manager's indexer.
            importDataManager = new ImportDataManager(this, ERP,
                businessLinkManager, ERPAdaptor.ActApp.ActFramework.CurrentUser.ID);

            #endregion
            try
            {
                string recordType;
                foreach (System.Collections.DictionaryEntry de in ERPAdaptorContentMapper.SortedBackOfficeRecordTypes)
                {
                    recordType = (string)de.Key;
                    if (tabCount == 0)
                    {
                        tp = IDC_RecordsTab.TabPages[tabCount++];
                        tp.Text = recordType;
                    }
                    else
                    {
                        IDC_RecordsTab.TabPages.Add(recordType);
                        tp = IDC_RecordsTab.TabPages[tabCount++];
                    }
                    tp.ToolTipText = string.Format(rm.GetString("DisplaysRecordTypeFor"), recordType);
                    importDataManager.Add(recordType);
                }
                this.IDC_RecordsTab.TabPages.Add(rm.GetString("AdvancedQuery"));
                importDataManager.Add(rm.GetString("AdvancedQuery"));
                this.IDC_RecordsTab.TabPages[tabCount].ToolTipText = rm.GetString("DisplaysAdvancedQueryFor");
                
                // Stays disabled until CheckLoadStatus posts SetSelectAll after loading.
                IDC_SelectAll.Enabled = false;
                this.IDC_RecordsTab.SelectedIndex = 0;
                this.AddGridToTab(IDC_RecordsTab.TabPages[0].Text);
                this.gridView.ClearSelection();
                this.gridView.ScrollBars = ScrollBars.Both;
                {
                    // BeginInvoke on these delegates runs them on thread-pool threads, so
                    // LoadAllViews fills the views while CheckLoadStatus polls it, and LoadTabs
                    // returns at once.
                    MethodInvoker dl=new MethodInvoker(importDataManager.LoadAllViews);
                    dl.BeginInvoke(null, null);
                    dl = new MethodInvoker(this.CheckLoadStatus);
                    dl.BeginInvoke(null, null);
                    // If the indexer returns the grid already attached to tab 0, this call only
                    // makes it visible.
                    this.AddGridToTab(IDC_RecordsTab.TabPages[0].Text);
                }
            }
            catch (Exception expt)
            {
                if (global::ERPAdaptor.ERPAdaptor.OPCOTrace)
                    global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(expt);
            }
        }
        /// <summary>
        /// Attaches the grid to whichever tab is selected at the time of the call, not the tab
        /// named by recordType. A null grid from the manager leaves gridView null and changes
        /// nothing. A new grid is sized one pixel narrower and 35 pixels shorter than the page.
        /// </summary>
        public void AddGridToTab(string recordType)
        {
            gridView = importDataManager[recordType];
            if (gridView == null)
                return;
            try
            {
                TabPage tp = this.IDC_RecordsTab.SelectedTab;
                if (tp.Contains(gridView))
                {
                    gridView.Visible = true;
                }
                else
                {
                    tp.Controls.Add(gridView);
                    gridView.Width = tp.Width - 1;
                    gridView.Height = tp.Height - 35;                    
                }
            }
            catch (Exception e)
            {
                if (global::ERPAdaptor.ERPAdaptor.OPCOTrace)
                    global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(e);
            }
        }

        private void SelectingTab(object sender, TabControlCancelEventArgs e)
        {
            // While loading, any tab other than the first is refused by resetting to tab 0 and
            // cancelling the change.
            if (importDataManager.Loading && this.IDC_RecordsTab.SelectedIndex != 0)
            {
                this.IDC_RecordsTab.SelectedIndex = 0;
                this.IDC_RecordsTab.SelectTab(0);
                e.Cancel = true;
                return;
            }
            TabPage tp = this.IDC_RecordsTab.SelectedTab;
            // A control has one parent, so adding the shared buttons here moves them from the
            // previous tab onto this one.
            tp.Controls.Add(this.IDC_CheckAll);
            tp.Controls.Add(this.IDC_UnCheckAll);
            tp.Controls.Add(this.IDC_AdvancedQuery);
            if (tp.Text == rm.GetString("AdvancedQuery"))
            {
                IDC_AdvancedQuery.Visible = true;
            }
            else
            { 
                IDC_AdvancedQuery.Visible = false;
            }
            AddGridToTab(tp.Text);
            // Keeps a newly shown view in line with a fully checked Select All.
            if (IDC_SelectAll.CheckState == CheckState.Checked)
            {
                importDataManager.SelectRowsForView(tp.Text);
            }
            tp.BackColor = Color.White;
            this.UpdateImportButtonStatus();
        }
        #endregion Tab Control
        public void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            int RowIndex = e.RowIndex;
            int ColIndex = e.ColumnIndex;
            // Clicks on column 0, the tick column, are ignored.
            if (ColIndex > 0)
            {
                importDataManager.ReSelectByRecordID();
            }
        }
        public void OnRowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            int Row = e.RowIndex;
            // On the advanced-query tab, each painted row gets QueryStringRecordType written into
            // column 1.
            if (this.IDC_RecordsTab.SelectedTab.Text == rm.GetString("AdvancedQuery"))
            {
                gridView.Rows[Row].Cells[1].Value = importDataManager.QueryStringRecordType;
            }
        }
        public void OnCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            gridView = (DataGridView)sender;
            int row = e.RowIndex;
            int col = e.ColumnIndex;

            // RowIndex -1 is the header row.
            if (row == -1)  // clicked on header
            {
                return;
            }
            Boolean bCurRowState = false;
            // A null tick becomes false so the Boolean casts below cannot fail.
            if (gridView.Rows[row].Cells[0].Value == null)
            {
                gridView.Rows[row].Cells[0].Value = false;
            }
            DataGridViewSelectedRowCollection selectedRows = gridView.SelectedRows;
            // With several rows highlighted, all of them are ticked and none are unticked; with
            // one row, its tick toggles. Example: three highlighted rows ticked true, false and
            // null all end true.
            if (selectedRows.Count > 1)
            {
                foreach (DataGridViewRow aRow in selectedRows)
                {
                    if (aRow.Cells[0].Value == null || !(Boolean)aRow.Cells[0].Value)
                        aRow.Cells[0].Value = true;
                }
            }
            else
            {
                bCurRowState = (Boolean)gridView.Rows[row].Cells[0].Value;
                gridView.Rows[row].Cells[0].Value = !bCurRowState;
            }
            // Passes true even when a single click has just unticked the row.
            this.SyncTabs(true);
        }

        private void SyncTabs(Boolean bState)
        {
            // On the advanced-query tab the selection is pushed to the record-type views; on any
            // other tab it goes to the query view.
            if (this.IDC_RecordsTab.SelectedTab.Text == this.rm.GetString("AdvancedQuery"))
            {
                importDataManager.SyncSelectionToparent(bState);
            }
            else
            {
                importDataManager.SyncParentToQuery(bState);
            }
            IDC_CountLabel.Text = importDataManager.SelectedCount.ToString();
            this.UpdateImportButtonStatus();
        }
        private void UpdateImportButtonStatus()
        {
            if (importDataManager.SelectedCount > 0)
                this.IDC_IMPORT_BUTTON.Enabled = true;
            else
                this.IDC_IMPORT_BUTTON.Enabled = false;
        }

        /// <summary>
        /// Counts ticked rows of the grid left in gridView after attaching the tab 1 and tab 0
        /// grids in that order. TabPages[1] always exists, since LoadTabs keeps tabPage1 and adds
        /// the advanced-query tab.
        /// </summary>
        private int GetSelectedCount()
        {
            int iCount = 0;
            this.AddGridToTab(IDC_RecordsTab.TabPages[1].Text);
            this.AddGridToTab(IDC_RecordsTab.TabPages[0].Text);
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                if (gridView.Rows[i].Cells[0].Value != null && (Boolean)gridView.Rows[i].Cells[0].Value)
                {
                    iCount++;
                }
            }
            return iCount;
        }

        private void ShowLoadingMessage()
        {
            MessageBox.Show("Loading data, cannot perform the selected function at the current time.");
        }

        /// <summary>
        /// Runs on a worker thread, so every control update is posted with BeginInvoke. It polls
        /// every 250 ms while the manager reports Loading, then clears the status label.
        /// </summary>
        private void CheckLoadStatus()
        {
            if (global::ERPAdaptor.ERPAdaptor.OPCOTrace)
                global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("Checking Load Status");
            try
            {
                LoadStatus ls = new LoadStatus(this.ShowStatus);
                while (importDataManager.Loading)
                {
                    this.IDC_LoadStatus.BeginInvoke(ls, new Object[] { importDataManager.StatusString });
                    System.Threading.Thread.Sleep(250);
                }
                this.IDC_LoadStatus.BeginInvoke(ls, new Object[] { string.Empty });
                AddTab av;
                foreach (System.Windows.Forms.TabPage tp in this.IDC_RecordsTab.TabPages)
                {
                    // Tabs reporting no need to invoke are skipped, and the posted AddGridToTab
                    // calls each attach to whichever tab is then selected.
                    if (tp.InvokeRequired) // Only add grids to all other tabs when the Thread has completed loading each view.
                    {
                        av = new AddTab(AddGridToTab);
                        tp.BeginInvoke(av, new object[] { tp.Text });
                    }
                }
                if (global::ERPAdaptor.ERPAdaptor.OPCOTrace)
                    global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteLine("Finished Checking Load Status");

                {
                    // Posted after the grid-attach calls to the same UI thread, so Select All is
                    // enabled only after they have run.
                    EnableSelectAll dl = new EnableSelectAll(this.SetSelectAll);
                    this.IDC_SelectAll.BeginInvoke(dl);
                }
            }
            catch(Exception e)
            {
                if ( global::ERPAdaptor.ERPAdaptor.OPCOTrace)
                    global::ERPAdaptor.ERPAdaptor.ALFTrace.WriteException(e);
            }
        }
        /// <summary>
        /// Delegate types used to marshal calls onto the UI thread with BeginInvoke or Invoke.
        /// </summary>
        delegate void LoadStatus(string status);
        private void ShowStatus(string status)
        {
            this.IDC_LoadStatus.Text = status;
        }
        delegate void AddTab(string tabText);

        delegate void EnableSelectAll();
        private void SetSelectAll()
        {
            IDC_SelectAll.Enabled = true;
        }

        delegate void AdvancedQueryDelegate(ImportDialog parent);
        delegate DialogResult ShowIntroDialog();
        delegate void CancelButtonClick(object sender, EventArgs e);

        /// <summary>
        /// A cancelled query or a null RecordType changes nothing. Otherwise the old advanced-query
        /// grid is removed from the selected tab. An empty RecordType disables Check All and
        /// Uncheck All and leaves the tab without a grid; this method does not enable them again. A
        /// null grid from ShowAdvancedQueryGrid also leaves the tab empty.
        /// </summary>
        private void ShowAdvancedQuery(ImportDialog parent)
        {
            AdvancedQuery aq = new AdvancedQuery(this.ERPAdaptor, parent);
            aq.ShowDialog();
            if (!aq.Canceled)
            {
                if (aq.RecordType == null)
                    return;
                gridView = importDataManager[rm.GetString("AdvancedQuery")];
                System.Windows.Forms.TabPage tp = this.IDC_RecordsTab.SelectedTab;
                tp.Controls.Remove(gridView);
                if (aq.RecordType == string.Empty)
                {
                    this.IDC_CheckAll.Enabled = false;
                    this.IDC_UnCheckAll.Enabled = false;
                    return;
                }
                System.Windows.Forms.DataGridView dgv = importDataManager.ShowAdvancedQueryGrid(aq.RecordType);
                if (dgv == null)
                    return;
                AddGridToTab(rm.GetString("AdvancedQuery"));
            }
        }
        private void ShowImportIntroductionDialog()
        {
            // The flag is cleared before the modal call, so later calls in this dialog do nothing.
            if (bShowImportIntro)
            {
                bShowImportIntro = false;
                ImportIntroductionDialog importIntroDlg = new ImportIntroductionDialog(this.ERPAdaptor);                
                importIntroDlg.ShowDialog();
            }
        }
        #endregion Event Handlers

        /// <summary>
        /// Disposes designer components only; the manager and the static event subscription are not
        /// touched here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportDialog));
            this.IDC_DESCRIPTION_LABEL = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.IDC_SelectAll = new System.Windows.Forms.CheckBox();
            this.IDC_CountLabel = new System.Windows.Forms.Label();
            this.IDC_CurrentRecordsSelected = new System.Windows.Forms.Label();
            this.IDC_RecordsTab = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.IDC_AdvancedQuery = new System.Windows.Forms.Button();
            this.IDC_UnCheckAll = new System.Windows.Forms.Button();
            this.IDC_CheckAll = new System.Windows.Forms.Button();
            this.IDC_IMPORT_BUTTON = new System.Windows.Forms.Button();
            this.IDC_CANCEL = new System.Windows.Forms.Button();
            this.IDC_LoadStatus = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.IDC_RecordsTab.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // IDC_DESCRIPTION_LABEL
            // 
            resources.ApplyResources(this.IDC_DESCRIPTION_LABEL, "IDC_DESCRIPTION_LABEL");
            this.IDC_DESCRIPTION_LABEL.Name = "IDC_DESCRIPTION_LABEL";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.IDC_SelectAll);
            this.groupBox1.Controls.Add(this.IDC_CountLabel);
            this.groupBox1.Controls.Add(this.IDC_CurrentRecordsSelected);
            this.groupBox1.Controls.Add(this.IDC_RecordsTab);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // IDC_SelectAll
            // 
            resources.ApplyResources(this.IDC_SelectAll, "IDC_SelectAll");
            this.IDC_SelectAll.Name = "IDC_SelectAll";
            this.IDC_SelectAll.UseVisualStyleBackColor = true;
            this.IDC_SelectAll.CheckedChanged += new System.EventHandler(this.IDC_SelectAll_CheckedChanged);
            // 
            // IDC_CountLabel
            // 
            resources.ApplyResources(this.IDC_CountLabel, "IDC_CountLabel");
            this.IDC_CountLabel.Name = "IDC_CountLabel";
            // 
            // IDC_CurrentRecordsSelected
            // 
            resources.ApplyResources(this.IDC_CurrentRecordsSelected, "IDC_CurrentRecordsSelected");
            this.IDC_CurrentRecordsSelected.Name = "IDC_CurrentRecordsSelected";
            // 
            // IDC_RecordsTab
            // 
            resources.ApplyResources(this.IDC_RecordsTab, "IDC_RecordsTab");
            this.IDC_RecordsTab.Controls.Add(this.tabPage1);
            this.IDC_RecordsTab.Name = "IDC_RecordsTab";
            this.IDC_RecordsTab.SelectedIndex = 0;
            this.IDC_RecordsTab.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.SelectingTab);
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.Color.White;
            this.tabPage1.Controls.Add(this.IDC_AdvancedQuery);
            this.tabPage1.Controls.Add(this.IDC_UnCheckAll);
            this.tabPage1.Controls.Add(this.IDC_CheckAll);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            // 
            // IDC_AdvancedQuery
            // 
            resources.ApplyResources(this.IDC_AdvancedQuery, "IDC_AdvancedQuery");
            this.IDC_AdvancedQuery.Name = "IDC_AdvancedQuery";
            this.IDC_AdvancedQuery.UseVisualStyleBackColor = true;
            this.IDC_AdvancedQuery.Click += new System.EventHandler(this.IDC_AdvancedQuery_Click);
            // 
            // IDC_UnCheckAll
            // 
            resources.ApplyResources(this.IDC_UnCheckAll, "IDC_UnCheckAll");
            this.IDC_UnCheckAll.Name = "IDC_UnCheckAll";
            this.IDC_UnCheckAll.UseVisualStyleBackColor = true;
            this.IDC_UnCheckAll.Click += new System.EventHandler(this.IDC_UnCheckAll_Click);
            // 
            // IDC_CheckAll
            // 
            resources.ApplyResources(this.IDC_CheckAll, "IDC_CheckAll");
            this.IDC_CheckAll.Name = "IDC_CheckAll";
            this.IDC_CheckAll.UseVisualStyleBackColor = true;
            this.IDC_CheckAll.Click += new System.EventHandler(this.IDC_CheckAll_Click);
            // 
            // IDC_IMPORT_BUTTON
            // 
            resources.ApplyResources(this.IDC_IMPORT_BUTTON, "IDC_IMPORT_BUTTON");
            this.IDC_IMPORT_BUTTON.Name = "IDC_IMPORT_BUTTON";
            this.IDC_IMPORT_BUTTON.UseVisualStyleBackColor = true;
            this.IDC_IMPORT_BUTTON.Click += new System.EventHandler(this.IDC_IMPORT_BUTTON_Click);
            // 
            // IDC_CANCEL
            // 
            resources.ApplyResources(this.IDC_CANCEL, "IDC_CANCEL");
            this.IDC_CANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.IDC_CANCEL.Name = "IDC_CANCEL";
            this.IDC_CANCEL.UseVisualStyleBackColor = true;
            this.IDC_CANCEL.Click += new System.EventHandler(this.IDC_CANCEL_Click);
            // 
            // IDC_LoadStatus
            // 
            resources.ApplyResources(this.IDC_LoadStatus, "IDC_LoadStatus");
            this.IDC_LoadStatus.Name = "IDC_LoadStatus";
            // 
            // ImportDialog
            // 
            this.AcceptButton = this.IDC_IMPORT_BUTTON;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.IDC_CANCEL;
            this.Controls.Add(this.IDC_LoadStatus);
            this.Controls.Add(this.IDC_CANCEL);
            this.Controls.Add(this.IDC_IMPORT_BUTTON);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.IDC_DESCRIPTION_LABEL);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ImportDialog";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ImportDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.IDC_RecordsTab.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Windows Form Designer generated attributes
        private System.Windows.Forms.Label IDC_DESCRIPTION_LABEL;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TabControl IDC_RecordsTab;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.CheckBox IDC_SelectAll;
        private System.Windows.Forms.Label IDC_CountLabel;
        private System.Windows.Forms.Label IDC_CurrentRecordsSelected;
        private System.Windows.Forms.Button IDC_CANCEL;
        private System.Windows.Forms.Button IDC_AdvancedQuery;
        public System.Windows.Forms.Button IDC_UnCheckAll;
        public System.Windows.Forms.Button IDC_CheckAll;
        public System.Windows.Forms.Button IDC_IMPORT_BUTTON;
        private System.Windows.Forms.Label IDC_LoadStatus;
        private System.ComponentModel.IContainer components;
        #endregion
    }
}
