/*
 * Shows one grid tab per record type plus an advanced-query tab and reports how many rows were
 * checked. LoadTabs builds the tabs, registers one grid per back-office type with a
 * CreateEditLinkDataManager, and starts that manager's LoadAllViews asynchronously while the first
 * grid is attached. Switching tabs moves the shared Check All, Uncheck All and Advanced Query
 * buttons and the matching grid into the new page and records the tab index in shownTabs. Clicks,
 * key presses and buttons flip the check cell in column 0, then refresh the count label from the
 * manager; on the advanced-query tab they also sync the selection back to the parent view. OK
 * copies the count label into a static field and closes with OK unless that text is empty or 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Text;

using Act.Framework;
using Act.Framework.BusinessLink;
using Act.Framework.Lookups;

namespace ERPAdaptor
{
   /// <summary>
   /// Summary description for CreateEditRecordsDialog.
   /// </summary>
   public class CreateEditRecordsDialog : System.Windows.Forms.Form
   {
      /// <summary>
      /// Host adaptor passed to the constructor; the connector ID, the business-link manager, the
      /// lookup dialog and every trace call are reached through it.
      /// </summary>
      private ERPAdaptor               ERPAdaptor                 = null;
      private BusinessLinkManager      businessLinkManager        = null;
      private System.Resources.ResourceManager rm                 = null;
      private Guid                     BOID                       = Guid.Empty;
      /// <summary>
      /// Each instance keeps its own manager, readable through LinkDataManager after the dialog
      /// closes, so a later cancelled pick leaves an accepted one intact; LoadTabs replaces it on
      /// every load.
      /// </summary>
      private CreateEditLinkDataManager  dataManager              = null;
      /// <summary>
      /// Grid attached to the selected tab; AddGridToTab reassigns it on each tab switch, and the
      /// click, paint and check handlers all act on it.
      /// </summary>
      private DataGridView             gridView                   = null;
      /// <summary>
      /// Must be set through RecordTypes before the form loads, because LoadTabs iterates it and
      /// indexes entry 0; the advanced-query grid is built from its last entry.
      /// </summary>
      private SummaryRecordType[]      recordTypes                = null;
      /// <summary>
      /// Picks the linked tab layout or the unlinked one in LoadTabs, and whether the IS_ABL_LINKED
      /// criterion tests for Yes or No.
      /// </summary>
      private bool                     bLinked;
      /// <summary>
      /// Static copy of the count label taken when OK is clicked, exposed through
      /// SelectedRecordCount.
      /// </summary>
      private static string            sCount                     = string.Empty;
      /// <summary>
      /// Criteria of the last accepted advanced query, with the IS_ABL_LINKED entry first; null
      /// until a query is accepted.
      /// </summary>
      private Criteria[]               criteria                   = null;
      /// <summary>
      /// Set after IDC_SelectAll_CheckedChanged has visited every tab once, so later toggles skip
      /// that loop.
      /// </summary>
      private bool                     hasShownAllTabs            = false;
      /// <summary>
      /// Tab indexes whose grid has already been attached, stored as both key and value; only
      /// ContainsKey is read.
      /// </summary>
      private Hashtable                shownTabs                  = null;
      private string sCountLabelText = string.Empty;

      /// <summary>
      /// Delegate types used to post label and checkbox updates onto the UI thread through
      /// Control.BeginInvoke.
      /// </summary>
      private delegate void            LoadStatus(string status);
      private delegate void            EnableSelectAll();
      
      private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.Button IDC_AdvancedQuery;
      public System.Windows.Forms.Button IDC_UnCheckAll;
      public System.Windows.Forms.Button IDC_CheckAll;
      private System.Windows.Forms.Label IDC_LoadStatus;
      private System.Windows.Forms.Button IDC_CANCEL;
      public System.Windows.Forms.Button IDC_OK;
      private System.Windows.Forms.TabPage tabPage1;
      private System.Windows.Forms.CheckBox IDC_SelectAll;
      private System.Windows.Forms.Label IDC_CountLabel;
      private System.Windows.Forms.Label IDC_DESCRIPTION_LABEL;
      private System.Windows.Forms.Label IDC_CurrentRecordsSelected;
      private System.Windows.Forms.GroupBox groupBox1;
      private System.Windows.Forms.TabControl IDC_RecordsTab;

      public bool Linked 
      { 
         get{ return bLinked; }
         set{ bLinked = value; }
      }
      
      public SummaryRecordType[] RecordTypes 
      { 
         get{ return recordTypes; }
         set{ recordTypes = value; }
      }

      /// <summary>
      /// Returns this instance's manager, so it reflects this dialog's latest load.
      /// </summary>
      public CreateEditLinkDataManager LinkDataManager
      {
         get{ return dataManager; }
      }

      public string SelectedRecordCount
      {
         get{ return sCount; }
      }

      /// <summary>
      /// Requires a current connector on ERPAdaptor, since its ConnectorID is read here; the
      /// resource manager must exist before Load because tab titles are compared against its
      /// AdvancedQuery string.
      /// </summary>
      public CreateEditRecordsDialog(ERPAdaptor ERPAdaptor)
      {
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();

         this.ERPAdaptor = ERPAdaptor;
         rm              = new System.Resources.ResourceManager( "ERPAdaptor.ERPStrings", System.Reflection.Assembly.GetExecutingAssembly() );
         BOID            = ERPAdaptor.CurrentConnector.ConnectorID;

         ERPAdaptor.BusinessLink.ExcuteIntegrationProcs();
         // Created here so it exists before LoadTabs records tab 0.
         shownTabs = new Hashtable();
      }

      private void CreateEditRecordsDialog_Load(object sender, System.EventArgs e)
      {
         // The grid handlers are events on the CreateEditLinkGrid type itself, not on one grid
         // instance; they are attached before LoadTabs builds any grid and removed when this dialog closes.
         businessLinkManager = ERPAdaptor.ActApp.ActFramework.BusinessLinkManager;

         // Branding
         Text = ERPAdaptor.BrandingManager.OemBrandString( Text );

         // add call backs for multi-cell selection on the grid.
         CreateEditLinkGrid.CellMouseClick  += new CreateEditLinkGrid.OnCellMouseClickPassThru( OnCellMouseClick );
         CreateEditLinkGrid.HeaderMouseClick+= new CreateEditLinkGrid.OnColumnHeaderMouseClickPassThru( OnColumnHeaderMouseClick );
         CreateEditLinkGrid.PostRowPaint    += new CreateEditLinkGrid.OnRowPostPaintPassThru( OnRowPostPaint );
         CreateEditLinkGrid.KeyPress        += new CreateEditLinkGrid.OnCellKeyPressPassThru ( CellKeyPress );
         this.FormClosed += delegate
         {
            CreateEditLinkGrid.CellMouseClick  -= new CreateEditLinkGrid.OnCellMouseClickPassThru( OnCellMouseClick );
            CreateEditLinkGrid.HeaderMouseClick-= new CreateEditLinkGrid.OnColumnHeaderMouseClickPassThru( OnColumnHeaderMouseClick );
            CreateEditLinkGrid.PostRowPaint    -= new CreateEditLinkGrid.OnRowPostPaintPassThru( OnRowPostPaint );
            CreateEditLinkGrid.KeyPress        -= new CreateEditLinkGrid.OnCellKeyPressPassThru ( CellKeyPress );
         };
         
         LoadTabs();
      }

      private void CellKeyPress( object sender, KeyPressEventArgs e )
      {
         // Keys already handled elsewhere are ignored; for the space bar, which toggles the
         // focused check cell, only the count and the advanced-query sync are refreshed here.
         if ( e.Handled )
            return;

         if ( e.KeyChar == ' ' )
         {
            IDC_CountLabel.Text = dataManager.SelectedCount.ToString();
            if(IDC_RecordsTab.SelectedTab.Text == this.rm.GetString("AdvancedQuery"))
               dataManager.SyncSelectionToparent();
         }
      }

      private void LoadTabs()
      {
         #region enforced

         // Trace output is written only when OPCOTrace is set; these blocks do not change
         // behavior.
         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("");
         }

         #endregion

         int i             = 0;
         TabPage tabPage   = null;

         // A new manager per load; it keeps one grid per registered back-office type and returns
         // it through its record-type indexer.
         dataManager                 = new CreateEditLinkDataManager( this, ERPAdaptor.CurrentConnector, ERPAdaptor.ActApp );
         dataManager.FindLinked      = bLinked;
         dataManager.FindBackOfficeType = false;
         dataManager.RecordTypes     = recordTypes;
         
         string bo = string.Empty;
         // True when two consecutive record types share a front-office type; the manager is then
         // told to look up the back-office type as well.
         bool allToContacts = AllMappedToContacts( this.recordTypes );
         if ( allToContacts )
            dataManager.FindBackOfficeType = true;
         
         // Tab i receives the i-th record type that is kept; the designer's single tabPage1 is
         // reused as tab 0 and every later tab is added.
         foreach( SummaryRecordType recordType in recordTypes )
         {
            if ( Linked )
            {
               if ( i == 0 )
               {
                  // Linked mode gives every type a tab titled front-office name, a slash and
                  // back-office type, e.g. CONTACT with back-office type X becomes Contacts/X; the
                  // advanced-query type keeps its own name.
                  tabPage      = IDC_RecordsTab.TabPages[i++];
                  tabPage.Text = GetMangledFrontOfficeName( recordType.FrontOfficeType ) + "/" + recordType.BackOfficeType;
               }
               else if( i > 0 )
               {
                  if ( recordType.FrontOfficeType == this.rm.GetString("AdvancedQuery") )
                  {
                     IDC_RecordsTab.TabPages.Add( recordType.FrontOfficeType );
                  }
                  else
                  {
                     IDC_RecordsTab.TabPages.Add( GetMangledFrontOfficeName( recordType.FrontOfficeType ) + 
                                                  "/" + recordType.BackOfficeType );
                  }
                                    
                  tabPage = IDC_RecordsTab.TabPages[i++];
               }
            }
            else
            {
               // vendors cannot be added to our system.
               if ( recordType.BackOfficeType == "Vendors" )
               {
                  continue;
               }
               // Unlinked mode keeps only the first remaining type and the advanced-query type;
               // any other type hits continue before dataManager.Add, so the manager holds no grid
               // for it.
               if ( i == 0 )
               {
                  tabPage      = IDC_RecordsTab.TabPages[i++];
                  tabPage.Text = GetMangledFrontOfficeName( recordType.FrontOfficeType ) ;
               }
               else if( i > 0 && recordType.FrontOfficeType != this.rm.GetString("AdvancedQuery") )
               {
                   continue;
               }else if ( i > 0 && recordType.FrontOfficeType == this.rm.GetString("AdvancedQuery"))
               {
                  IDC_RecordsTab.TabPages.Add(recordType.FrontOfficeType);
                  tabPage = IDC_RecordsTab.TabPages[i++];
               }
            }

            tabPage.ToolTipText = string.Format( this.rm.GetString("DisplaysRecordTypeFor"), bo  );
            tabPage.Tag         = recordType;
            // Only record types that reach this point get a grid in the manager.
            dataManager.Add( recordType.BackOfficeType );

            this.IDC_CountLabel.Text = string.Format(this.sCountLabelText, this.IDC_RecordsTab.TabPages[0].Text, dataManager[recordTypes[0]].RowCount);
         }
         // Select All stays disabled until SetSelectAll runs below.
         IDC_SelectAll.Enabled = false;

         // hookup current tab to grid..
         IDC_RecordsTab.SelectedIndex = 0; //select the first one.
         
         // Tab 0 is marked as shown because its grid is attached right away.
         if (shownTabs.ContainsKey(IDC_RecordsTab.SelectedIndex) == false)
         {  
            shownTabs.Add(IDC_RecordsTab.SelectedIndex, IDC_RecordsTab.SelectedIndex);
         }
           
            
         // AddGridToTab works on the selected tab, so SelectedIndex has to be set first;
         // ClearSelection drops the grid's initial highlighted row.
         AddGridToTab( this.recordTypes[0] );
         gridView.ClearSelection();
         
         {
            // LoadAllViews runs asynchronously through the delegate's BeginInvoke, so the dialog
            // appears while the views fill; the first grid is attached again afterwards.
            System.Windows.Forms.MethodInvoker mi  = new System.Windows.Forms.MethodInvoker( dataManager.LoadAllViews );
            mi.BeginInvoke( null, null  );
            SetSelectAll();

            AddGridToTab( this.recordTypes[0] );
         }
      }
      
      /// <summary>
      /// Swaps the grid for aRecordType into the selected tab: nothing happens when the manager has
      /// none, an already attached grid is just made visible, and otherwise any other DataGridView
      /// in the tab is removed before it is added.
      /// </summary>
      public void AddGridToTab(SummaryRecordType aRecordType)
      {
         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("");
         }

         #endregion
        
         this.gridView = dataManager[aRecordType];
         if ( this.gridView == null )
            return;
        
         TabPage tab = this.IDC_RecordsTab.SelectedTab;
         if (tab.Contains(this.gridView))
         {
            this.gridView.Visible = true;
            return;
         }
         
         // otherwise, clear everything in the tab and add
         List<Control> array = new List<Control>();
         // Grids are collected first and removed afterwards, because removing from tab.Controls
         // while walking it by index would shift later controls and skip one.
         for( int i=0; i<tab.Controls.Count; i++ )
         {
            if ( tab.Controls[i] is DataGridView )
               array.Add( tab.Controls[i] );
         }

         foreach( Control control in array )
            tab.Controls.Remove( control );
         
         array.Clear();
         
         tab.Controls.Add( this.gridView );
         this.gridView.Width  = tab.Width-1;
         this.gridView.Height = tab.Height-35;
      }

      /// <summary>
      /// Runs on the TabControl's Selecting event and is also called directly by
      /// IDC_SelectAll_CheckedChanged. Adding the three shared buttons re-parents them, since a
      /// control has only one parent, so they leave the previous tab.
      /// </summary>
      private void SelectingTab(object sender, TabControlCancelEventArgs e)
      {
         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("");
         }

         #endregion

         TabPage tab = this.IDC_RecordsTab.SelectedTab;
         tab.Controls.Add( this.IDC_CheckAll );
         tab.Controls.Add( this.IDC_UnCheckAll );
         tab.Controls.Add( this.IDC_AdvancedQuery );
         // The Advanced Query button shows only on the advanced-query tab; OK is enabled on every
         // tab.
         if(tab.Text == rm.GetString("AdvancedQuery"))
         {
            this.IDC_AdvancedQuery.Visible  = true;
            this.IDC_OK.Enabled             = true;
         }else
         {
            this.IDC_AdvancedQuery.Visible  = false;
            this.IDC_OK.Enabled             = true;
         }

         // LoadTabs tags each tab with its record type: unlinked mode skips types, so a tab's
         // index need not be its type's index in recordTypes.
         AddGridToTab( (SummaryRecordType) tab.Tag );
         if (shownTabs.ContainsKey(IDC_RecordsTab.SelectedIndex) == false)
         {  
            shownTabs.Add(IDC_RecordsTab.SelectedIndex, IDC_RecordsTab.SelectedIndex);
         }
         tab.BackColor = System.Drawing.Color.White;

      }

      /// <summary>
      /// Header clicks on any column except 0 make the manager reapply its selection by record ID,
      /// keeping checks with their records if the rows are reordered.
      /// </summary>
      public void OnColumnHeaderMouseClick( object sender, DataGridViewCellMouseEventArgs e )
      {
         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("");
         }

         #endregion

         int row = e.RowIndex;
         int col = e.ColumnIndex;

         if( col > 0 )
         {
           dataManager.ReSelectByRecordID();
         }
      }

      public void OnRowPostPaint( object sender, DataGridViewRowPostPaintEventArgs e )
      {
         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("");
         }

         #endregion

         int rowIndex = e.RowIndex;
         
         // Runs for every painted row; errors are only traced, so a failing row never interrupts
         // painting.
         try
         {
            // On the advanced-query tab column 1 is overwritten with the manager's
            // QueryStringRecordType on each paint.
            if(this.IDC_RecordsTab.SelectedTab.Text == this.rm.GetString("AdvancedQuery"))
            {
               if( this.gridView.RowCount > rowIndex && this.gridView.Rows[rowIndex].Cells.Count > 1 )
               {
                  // the second column contains the actual type name
                  this.gridView.Rows[rowIndex].Cells[1].Value = dataManager.QueryStringRecordType;
               }
            }

            // A combo-box cell in column 1 that is still null gets its first item, so every row
            // shows a value.
            if( this.gridView.Rows != null &&
                this.gridView.RowCount > rowIndex &&
                this.gridView.Rows[rowIndex].Cells.Count > 1 &&
                this.gridView.Rows[rowIndex].Cells[1].GetType() == typeof( DataGridViewComboBoxCell ) &&
                this.gridView.Rows[rowIndex].Cells.Count > 1 && this.gridView.Rows[rowIndex].Cells[1].Value == null  )
            {
               // this ensures consistent values between grid rows.
               DataGridViewComboBoxCell displayAsCell = (DataGridViewComboBoxCell)this.gridView.Rows[rowIndex].Cells[1];
               displayAsCell.Value = (string)displayAsCell.Items[0];
            }
         }
         catch( Exception ex )
         {
            #region enforced

            if (ERPAdaptor.OPCOTrace)
            {
               ERPAdaptor.ALFTrace.WriteException(ex);
            }

            #endregion            
         }
      }

      /// <summary>
      /// returns true if the record types are akin to {contacts+...}
      /// </summary>
      /// <param name="recordTypes"></param>
      /// <returns></returns>
      private bool AllMappedToContacts( SummaryRecordType[] recordTypes )
      {
         string fo = string.Empty;
         // Compares each entry with the one before it, e.g. CONTACT, CONTACT, COMPANY returns true
         // at the second entry, while CONTACT, COMPANY, CONTACT or an empty array returns false.
         foreach( SummaryRecordType recordType in recordTypes )
         {
            if ( fo != recordType.FrontOfficeType )
               fo = recordType.FrontOfficeType;
            else
               return true;
         }

         return false;
      }

      public void OnCellMouseClick( object sender, DataGridViewCellMouseEventArgs e )
      {
         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("");
         }

         #endregion

         int row = e.RowIndex;
         int col = e.ColumnIndex;

         // Row -1 is the header row, which has no check cell.
         if ( row == -1 )
            return;
         
         if ( row > gridView.Rows.Count )
         {
            gridView.Refresh();
            return;
         }

         // do not allow editing in selection cell of the grid.
         if ( col == 1 && IDC_RecordsTab.SelectedIndex == 1 )
         {
            return;
         }

         try
         {
            bool val = false;
            int  nSelectedRows;

            // An unset check cell is treated as false so the bool casts below don't fail on null.
            if( gridView.Rows[row].Cells[0].Value == null )
            {
               gridView.Rows[row].Cells[0].Value = false;
            }

            DataGridViewSelectedRowCollection selRows = this.gridView.SelectedRows;
            nSelectedRows = selRows.Count;
            // With several rows highlighted a click checks all of them and never unchecks any;
            // with one or none it flips the clicked row, e.g. false becomes true.
            if( nSelectedRows > 1 )
            {
               // multiple rows are selected, clickling a row will select all
               foreach( DataGridViewRow rowToSelect in selRows )
               {
                  if( rowToSelect.Cells[0].Value == null || (bool)rowToSelect.Cells[0].Value == false )
                     rowToSelect.Cells[0].Value = true;
               }
            }
            else
            {
               val = (bool)gridView.Rows[row].Cells[0].Value;
               gridView.Rows[row].Cells[0].Value = !val;
            }
         }
         catch( Exception ex )
         {
            #region enforced

            if (ERPAdaptor.OPCOTrace)
            {
              ERPAdaptor.ALFTrace.WriteException(ex);
            }

            #endregion
         }

         // Runs even after a caught error, so the label always shows the manager's current count.
         if(this.IDC_RecordsTab.SelectedTab.Text == this.rm.GetString("AdvancedQuery"))
            dataManager.SyncSelectionToparent();

         IDC_CountLabel.Text = dataManager.SelectedCount.ToString();
      }

      /// <summary>
      /// Polls dataManager.Loading every 250 ms, posting the status string to IDC_LoadStatus, then
      /// clears the label and enables Select All the same way. The loop sleeps, so it has to run on
      /// a worker thread; on the UI thread the posted updates could not run until it returned.
      /// </summary>
      private void CheckLoadStatus()
      {
         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("");
         }

         #endregion 

         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("Checking Load Status");
         }

         #endregion 

         LoadStatus showStatus = new LoadStatus( ShowStatus );
         
         while( dataManager.Loading )
         {
            IDC_LoadStatus.BeginInvoke( showStatus, new object[]{ dataManager.StatusString } );
            // sleep for 1/4 second
            System.Threading.Thread.Sleep( 250 );
         }
         
         IDC_LoadStatus.BeginInvoke( showStatus, new object[]{ string.Empty } );

         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("Finished Checking Load Status");
         }

         #endregion

         EnableSelectAll selectAll = new EnableSelectAll( SetSelectAll );
         IDC_SelectAll.BeginInvoke( selectAll );
      }

      private void ShowStatus( string status )
      {
         IDC_LoadStatus.Text = status;
      }

      private void SetSelectAll()
      {
         IDC_SelectAll.Enabled = true;
      }

      /// <summary>
      /// Maps CONTACT to Contacts and COMPANY to Companies; the match is case-sensitive and any
      /// other name gives an empty string.
      /// </summary>
      private string GetMangledFrontOfficeName( string name )
      {
         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("");
         }

         #endregion

         string foType = string.Empty;
         switch( name )
         {
            case "COMPANY" :
               foType = "Companies";
               break;
            case "CONTACT":
               foType = "Contacts";
               break;
            default:
               break;
         }
         return foType;
      }

      /// <summary>
      /// check and select all rows of the current grid
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void IDC_CheckAll_Click(object sender, System.EventArgs e)
      {
         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("");
         }

         #endregion

         // Acts only on the current tab's grid; other tabs keep their checks. Selected is set too
         // so the highlight matches the check cell.
         for( int i = 0; i < this.gridView.Rows.Count; i++ )
         {
            this.gridView.Rows[i].Cells[0].Value = true;
            this.gridView.Rows[i].Selected = true;
         }

         IDC_CountLabel.Text = dataManager.SelectedCount.ToString();

         // if AQV, sync everything selected to main view
         if(this.IDC_RecordsTab.SelectedTab.Text == this.rm.GetString("AdvancedQuery"))
            dataManager.SyncSelectionToparent();
      }

      private void IDC_UnCheckAll_Click(object sender, System.EventArgs e)
      {
         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("");
         }

         #endregion

         // Clears checks and highlight on the current tab's grid only.
         for( int i = 0; i < gridView.Rows.Count; i++ )
         {
            gridView.Rows[i].Cells[0].Value = false;
            gridView.Rows[i].Selected = false;
         }

         IDC_CountLabel.Text = dataManager.SelectedCount.ToString();

         if(this.IDC_RecordsTab.SelectedTab.Text == this.rm.GetString("AdvancedQuery"))
            dataManager.SyncSelectionToparent();
      }

      private void IDC_AdvancedQuery_Click(object sender, System.EventArgs e)
      {
         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("IDC_AdvancedQuery_Click");
         }

         #endregion

         // TopMost is turned off before the lookup dialog opens so this form does not stay above
         // it.
         this.TopMost = false;
         DialogResult result = ShowAdvancedContactQuery( criteria );
		 
         if( result == DialogResult.OK )
         {
            #region enforced

            if (ERPAdaptor.OPCOTrace)
            {
               ERPAdaptor.ALFTrace.WriteLine("IDC_AdvancedQuery_Click: showing grid..");
            }

            #endregion

            // The grid is built from the last record type and the criteria saved by
            // ShowAdvancedContactQuery, and the same type is passed to AddGridToTab to attach it.
            DataGridView grid = dataManager.ShowAdvancedQueryGrid( recordTypes[recordTypes.Length-1], criteria );
            if ( grid == null )
               return; // nothing to do

            #region enforced

            if (ERPAdaptor.OPCOTrace)
            {
               ERPAdaptor.ALFTrace.WriteLine("IDC_AdvancedQuery_Click: AddGridToTab");
            }

            #endregion

            AddGridToTab( recordTypes[recordTypes.Length-1] );
         }

         this.TopMost = true;
      }

      /// <summary>
      /// Reads and rewrites the criteria field: the lookup dialog is seeded without IS_ABL_LINKED,
      /// and on OK the returned criteria are stored back with a fresh IS_ABL_LINKED test in front.
      /// </summary>
      private DialogResult ShowAdvancedContactQuery( Act.Framework.Lookups.Criteria[] criteria )
      {
         Criteria[] foundCriteria = null;
         DialogResult result = DialogResult.Cancel;

         try
         {
            #region ABL link Done

            #region enforced

            if (ERPAdaptor.OPCOTrace)
            {
               ERPAdaptor.ALFTrace.WriteLine("ShowAdvancedContactQuery: Make sure Is_Linked criteria is not shown in ADv Query dialog");
            }

            #endregion

            //the ADVQuery dialog will add extra Left and Right Parenthesis
            //because it considers the Is_Linked criteria for count of parenthesis.
            //we need to remove this before passing it to ADVQuery dialog
            //and then re-add when returning.
            Criteria[] queryCriteria = null;
            // Parenthesis totals are counted over the kept criteria only; if every entry was
            // IS_ABL_LINKED both totals stay 0 and the list is never indexed.
            if ( this.criteria != null && this.criteria.Length > 0 )
            {
               List<Criteria> crit = new List<Criteria>();
               int lp=0;
               int rp=0;
               foreach( Criteria c in this.criteria )
               {
                  if ( c.Column.Column.AliasName == "IS_ABL_LINKED" )
                     continue;
                  else
                  {
                     lp += (int)c.LeftParentheses;
                     rp += (int)c.RightParentheses;
                     crit.Add( c );
                  }
               }

               // Extra closing parentheses are taken off the last criterion, e.g. lp 1 and rp 2
               // with 2 closing on the last entry leaves it with 1, balancing the totals.
               if ( lp < rp &&
                  crit[crit.Count-1].RightParentheses >= rp-lp )
                  crit[crit.Count-1].RightParentheses -= (byte)(rp-lp );

               queryCriteria = crit.ToArray();
            }

            #region enforced

            if (ERPAdaptor.OPCOTrace)
            {
               ERPAdaptor.ALFTrace.WriteLine("ShowAdvancedContactQuery: Call ActApp.UILookupManager.ShowAdvancedQuery");
            }

            #endregion

            // show the dialog
            result = this.ERPAdaptor.ActApp.UILookupManager.ShowAdvancedQuery( queryCriteria, out foundCriteria );

            #region enforced

            if (ERPAdaptor.OPCOTrace)
            {
               ERPAdaptor.ALFTrace.WriteLine(string.Format("ShowAdvancedContactQuery: Dialog Result: {0}", result.ToString()));
            }

            #endregion

            if ( result == DialogResult.OK )
            {
               #region enforced

               if (ERPAdaptor.OPCOTrace)
               {
                  ERPAdaptor.ALFTrace.WriteLine("ShowAdvancedContactQuery: Add Is Linked criteria");
               }

               #endregion

               // An OK with no criteria, or with criteria on an entity other than Contact or
               // Company, is returned as Cancel so the caller builds no grid.
               if ( foundCriteria == null || foundCriteria.Length == 0 )
                  return DialogResult.Cancel;

               string entityName = foundCriteria[0].Column.Entity.DisplayName;
               if ( entityName != "Contact" && entityName != "Company" )
                  return DialogResult.Cancel;

               // The linked flag column lives in a view named after the entity, e.g. Company gives
               // VWT_COMPANY_BUSINESSLINK; the test is for Yes in linked mode and No otherwise.
               CriteriaColumn isLinkedColumn = this.ERPAdaptor.ActApp.ActFramework.Lookups.GetCriteriaColumn( string.Format( "VWT_{0}_BUSINESSLINK", entityName.ToUpper() ),
                                                                                                             "IS_ABL_LINKED",
                                                                                                             true );
               Criteria isLinkedCriteria = new Criteria( LogicalOperator.AND,
                                                         0,
                                                         0,
                                                         isLinkedColumn,
                                                         OperatorEnum.Equals,
                                                         Linked ? ValueEnum.Yes : ValueEnum.No );

               // add the is linked criteria at the beginning
               List<Criteria> list = new List<Criteria>();
               // If the column is not found, only the criteria the user chose are stored.
               if ( isLinkedColumn != null )
                  list.Add( isLinkedCriteria );
               foreach( Criteria found in foundCriteria )
                  list.Add( found );

               this.criteria = list.ToArray();
            }
            #endregion
         }
         catch (Exception ex)
         {
            #region enforced

            // Errors are traced and swallowed; result is returned as it stood when the error
            // occurred.
            if (ERPAdaptor.OPCOTrace)
            {
               ERPAdaptor.ALFTrace.WriteLine(ex.Message);
            }

            #endregion
         }

         return result;
      }

      /// <summary>
      /// show all tabs once, then check or uncheck the rows of all views
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void IDC_SelectAll_CheckedChanged(object sender, System.EventArgs e)
      {
         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("");
         }

         #endregion

         // On the first toggle each tab not in shownTabs is selected and SelectingTab is called on
         // it directly, so every grid is attached before the manager checks rows across all views;
         // the original tab is then reselected.
         if (hasShownAllTabs == false)
         {
            int currentIndex = IDC_RecordsTab.SelectedIndex;
            // Show all the tabs to get all the records selected.
            for (int i = 0; i < IDC_RecordsTab.TabCount; i++)
            {
               if (shownTabs == null || shownTabs.ContainsKey(i) == false)
               {
                  this.IDC_RecordsTab.SelectedIndex = i;
                  SelectingTab(this, new TabControlCancelEventArgs(IDC_RecordsTab.SelectedTab, IDC_RecordsTab.SelectedIndex, false, TabControlAction.Selected));
               }
            }
            IDC_RecordsTab.SelectedIndex = currentIndex; // reset to original selection..
            hasShownAllTabs = true;

         }

         if ( IDC_SelectAll.Checked )
         {
            dataManager.SelectAllRowsForAllViews();
         }
         else
         {
            dataManager.DeSelectAllRowsForAllViews();
         }
         IDC_CountLabel.Text = dataManager.SelectedCount.ToString();

         // hack to refresh the datagrid..
         if ( IDC_RecordsTab.SelectedIndex == 0 )
         {
            IDC_RecordsTab.SelectedIndex = IDC_RecordsTab.SelectedIndex+1;
            IDC_RecordsTab.SelectedIndex = IDC_RecordsTab.SelectedIndex-1;
         }
         else
         {
            IDC_RecordsTab.SelectedIndex = IDC_RecordsTab.SelectedIndex-1;
            IDC_RecordsTab.SelectedIndex = IDC_RecordsTab.SelectedIndex+1;
         }
      }

      private void IDC_OK_Click(object sender, System.EventArgs e)
      {
         #region enforced

         if (ERPAdaptor.OPCOTrace)
         {
            ERPAdaptor.ALFTrace.WriteLine("");
         }

         #endregion

         // The label text, not a recount, decides the result: empty or 0 closes with Cancel,
         // anything else with OK.
         sCount = IDC_CountLabel.Text;

         if ( sCount == string.Empty ||
              sCount == "0" )
         {
            this.DialogResult = DialogResult.Cancel;
         }
         else
         {
            this.DialogResult = DialogResult.OK;
         }

         Close();
      }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         // Only designer components are disposed here; the data manager's grids go with their tabs.
         if( disposing )
         {
            if (components != null) 
            {
               components.Dispose();
            }
         }
         base.Dispose( disposing );
      }

      #region Windows Form Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateEditRecordsDialog));
         this.IDC_AdvancedQuery = new System.Windows.Forms.Button();
         this.IDC_UnCheckAll = new System.Windows.Forms.Button();
         this.IDC_CheckAll = new System.Windows.Forms.Button();
         this.IDC_LoadStatus = new System.Windows.Forms.Label();
         this.IDC_CANCEL = new System.Windows.Forms.Button();
         this.IDC_OK = new System.Windows.Forms.Button();
         this.tabPage1 = new System.Windows.Forms.TabPage();
         this.IDC_SelectAll = new System.Windows.Forms.CheckBox();
         this.IDC_CountLabel = new System.Windows.Forms.Label();
         this.IDC_DESCRIPTION_LABEL = new System.Windows.Forms.Label();
         this.IDC_CurrentRecordsSelected = new System.Windows.Forms.Label();
         this.groupBox1 = new System.Windows.Forms.GroupBox();
         this.IDC_RecordsTab = new System.Windows.Forms.TabControl();
         this.tabPage1.SuspendLayout();
         this.groupBox1.SuspendLayout();
         this.IDC_RecordsTab.SuspendLayout();
         this.SuspendLayout();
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
         // IDC_LoadStatus
         // 
         resources.ApplyResources(this.IDC_LoadStatus, "IDC_LoadStatus");
         this.IDC_LoadStatus.Name = "IDC_LoadStatus";
         // 
         // IDC_CANCEL
         // 
         this.IDC_CANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         resources.ApplyResources(this.IDC_CANCEL, "IDC_CANCEL");
         this.IDC_CANCEL.Name = "IDC_CANCEL";
         this.IDC_CANCEL.UseVisualStyleBackColor = true;
         // 
         // IDC_OK
         // 
         resources.ApplyResources(this.IDC_OK, "IDC_OK");
         this.IDC_OK.Name = "IDC_OK";
         this.IDC_OK.UseVisualStyleBackColor = true;
         this.IDC_OK.Click += new System.EventHandler(this.IDC_OK_Click);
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
         // IDC_DESCRIPTION_LABEL
         // 
         resources.ApplyResources(this.IDC_DESCRIPTION_LABEL, "IDC_DESCRIPTION_LABEL");
         this.IDC_DESCRIPTION_LABEL.Name = "IDC_DESCRIPTION_LABEL";
         // 
         // IDC_CurrentRecordsSelected
         // 
         resources.ApplyResources(this.IDC_CurrentRecordsSelected, "IDC_CurrentRecordsSelected");
         this.IDC_CurrentRecordsSelected.Name = "IDC_CurrentRecordsSelected";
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
         // IDC_RecordsTab
         // 
         this.IDC_RecordsTab.Controls.Add(this.tabPage1);
         resources.ApplyResources(this.IDC_RecordsTab, "IDC_RecordsTab");
         this.IDC_RecordsTab.Name = "IDC_RecordsTab";
         this.IDC_RecordsTab.SelectedIndex = 0;
         this.IDC_RecordsTab.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.SelectingTab);
         // 
         // CreateEditRecordsDialog
         // 
         this.AcceptButton = this.IDC_OK;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.IDC_CANCEL;
         this.Controls.Add(this.IDC_LoadStatus);
         this.Controls.Add(this.IDC_CANCEL);
         this.Controls.Add(this.IDC_OK);
         this.Controls.Add(this.IDC_DESCRIPTION_LABEL);
         this.Controls.Add(this.groupBox1);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "CreateEditRecordsDialog";
         this.TopMost = true;
         this.Load += new System.EventHandler(this.CreateEditRecordsDialog_Load);
         this.tabPage1.ResumeLayout(false);
         this.groupBox1.ResumeLayout(false);
         this.groupBox1.PerformLayout();
         this.IDC_RecordsTab.ResumeLayout(false);
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion
   }
}
