/*
 * Builds and caches one summary grid per back-office type for linked records. The manager is a
 * Hashtable whose keys are registered with a null value by Add; the SummaryRecordType indexer
 * fills a slot the first time it is read. To fill it, GetDataForType runs a lookup for companies
 * or contacts flagged IS_ABL_LINKED, and GetFieldsForType takes the column descriptors from the
 * application's current list, opening that list view if needed. Both results go into a
 * LinkedSummaryGrid, which is stored so that later reads return the same grid view.
 * LinkedSummaryGrid opens a contact when its row is double-clicked.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;
using Act.UI;
using Act.Shared.Collections;
using Act.Shared.Collections.DataList;
using Act.Shared.Windows.Forms;
using Act.Framework;
using Act.Framework.BusinessLink;
using Act.Framework.BusinessLink.Synchronization;
using Act.Framework.BusinessLink.LinkConnector;
using Act.Framework.Entities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Framework.Lookups;
using System.Resources;

namespace ERPAdaptor
{
  /// <summary>
  /// Keys are back-office type strings; a value is null until a grid has been built for that key.
  /// </summary>
  public class LinkedSummaryDataManager : Hashtable
  {
    Form parentForm;
    Guid BackOfficeID;
    ActApplication actApp;
    ResourceManager rm;
    /// <summary>
    /// Static, so one flag is shared by every instance.
    /// </summary>
    static bool bLoading = false;
    /// <summary>
    /// Index 1 is read as the contact column that holds the back-office type, so a contact lookup
    /// needs at least two entries here.
    /// </summary>
    ArrayList virtualColumnNames;

    public LinkedSummaryDataManager(Form parentForm, Guid BackOfficeID, ActApplication actApp,ArrayList virtualColumnNames)
    {
      this.parentForm = parentForm;
      this.BackOfficeID = BackOfficeID;
      this.actApp = actApp;
      rm = new ResourceManager("ERPAdaptor.ERPStrings",System.Reflection.Assembly.GetExecutingAssembly());
      this.virtualColumnNames = virtualColumnNames;
    }

    /// <summary>
    /// Registers a type with no grid yet; a duplicate key throws from Hashtable.Add.
    /// </summary>
    public new void Add(string backOfficeType)
    {
      base.Add(backOfficeType, null);
    }

    public void LoadAllViews()
    {
      lock(this)
      {
        try
        {
          bLoading = true;
					
          // Keys are copied first so the table is not being enumerated while its values are read.
          ArrayList alist = new ArrayList();
          foreach (DictionaryEntry de in this)
            alist.Add(de.Key as string);
					
          foreach(string key in alist)
          {
            // The string key goes to the Hashtable indexer, not the SummaryRecordType one; any
            // exception from the loop is traced and the flag is cleared.
            object x = ((LinkedSummaryGrid)this[key]).GridView;
          }
          bLoading = false;        
        }
        catch(Exception e)
        {
          bLoading = false;
          if(ERPAdaptor.OPCOTrace)
            ERPAdaptor.ALFTrace.WriteLine(e.Message + " " + e.StackTrace);
        }
      }
    }

    /// <summary>
    /// Returns null for an unregistered type, for a failed lookup, or when data or fields come back
    /// null; a slot that stays null is tried again on the next read.
    /// </summary>
    public DataGridView this[SummaryRecordType recordType]
    {
      get
      {
        object dataList = null;
        LinkedSummaryGrid gridLink = null;

        try
        {
          if (this.Contains(recordType.BackOfficeType))
          {
            if (this[recordType.BackOfficeType] == null)
            {
              dataList = GetDataForType(BackOfficeID, recordType);
              DataDescriptorCollection fields = GetFieldsForType(recordType);
              if (dataList != null && fields != null)
              {
                gridLink = new LinkedSummaryGrid(actApp,parentForm, recordType, dataList, fields, "NOLISTSELECT");
                // Replaces the null placeholder, so the lookup runs only once per type.
                this[recordType.BackOfficeType] = gridLink;
                if(ERPAdaptor.OPCOTrace)
                  ERPAdaptor.ALFTrace.WriteLine("Advanced Query Complete");
              }
            }
            else
              gridLink = this[recordType.BackOfficeType] as LinkedSummaryGrid;            
          }
        }
        catch(Exception e)
        {
          if(ERPAdaptor.OPCOTrace)
            ERPAdaptor.ALFTrace.WriteLine(e.Message + " " + e.StackTrace);
        }
        if (gridLink == null)
          return null;
        return gridLink.GridView;
      }
    }

    /// <summary>
    /// Any front-office type other than COMPANY or CONTACT gives null, and the indexer then returns
    /// null.
    /// </summary>
    object GetDataForType(Guid BOID, SummaryRecordType recordType)
    {
      object ret = null;
      switch(recordType.FrontOfficeType)
      {
        case "COMPANY":
          CriteriaColumn crit = actApp.ActFramework.Lookups.GetCriteriaColumn("VWT_COMPANY_BUSINESSLINK", "IS_ABL_LINKED", true);
          Criteria [] critList = new Criteria[1];
          // One criterion, so it uses LogicalOperator.None.
          critList[0] = new Criteria(LogicalOperator.None,0,0,
                                     crit,OperatorEnum.Equals,ValueEnum.True);
          CompanyLookup complook = actApp.ActFramework.Lookups.LookupCompaniesReplace(critList);
          ret = complook.GetCompanies(null);
          break;

        case "CONTACT":
          crit = actApp.ActFramework.Lookups.GetCriteriaColumn("VWT_CONTACT_BUSINESSLINK", "IS_ABL_LINKED", true);
          if (crit != null)
          {
            CriteriaColumn crit2 = actApp.ActFramework.Lookups.GetCriteriaColumn("VWT_CONTACT_BUSINESSLINK", (string)virtualColumnNames[1], true);
            critList = new Criteria[2];
            // The first criterion carries And to join it to the second, which ends the chain with
            // None. For example, a record type of "X" matches contacts that are linked and whose
            // virtual column equals "X".
            critList[0] = new Criteria(LogicalOperator.And,0,0,
                                       crit,OperatorEnum.Equals,ValueEnum.True);
            critList[1] = new Criteria(LogicalOperator.None,0,0,
                                       crit2,OperatorEnum.Equals,recordType.BackOfficeType);
            ContactLookup contlook = actApp.ActFramework.Lookups.LookupContactsReplace(critList,true,true);
            ret = contlook.GetContacts(null);
          }
          break;
      }
      return ret;
    }

    DataDescriptorCollection GetFieldsForType(SummaryRecordType recordType)
    {
      DataDescriptorCollection fields = null;
      switch(recordType.FrontOfficeType)
      {
        case "COMPANY":
          // If no company list exists yet, showing the list view is expected to create one; if
          // that fails, fields stay null.
          if (actApp.ApplicationState.CurrentCompanyList != null)
            fields = actApp.ApplicationState.CurrentCompanyList.FieldDescriptors;
          else
          {
            try
            {
              actApp.UICompanyManager.ShowListView();
              fields = actApp.ApplicationState.CurrentCompanyList.FieldDescriptors;
            }
            catch(Exception e)
            {
              System.Console.WriteLine(e.Message);
            }
          }
          break;
        case "CONTACT":
          // A contact list with zero descriptors is treated like a missing one.
          if (actApp.ApplicationState.CurrentContactList != null && 
            actApp.ApplicationState.CurrentContactList.FieldDescriptors.Count > 0)
          {
            fields = actApp.ApplicationState.CurrentContactList.FieldDescriptors;
          }
          else
          {
            try
            {
              actApp.UIContactManager.ShowListView();
              fields = actApp.ApplicationState.CurrentContactList.FieldDescriptors;
            }
            catch(Exception e)
            {
              System.Console.WriteLine(e.Message);
            }
          }
          break;
      }
      return fields;
    }

    /// <summary>
    /// Joins the descriptor's table and column names, so TableName "A" and ColumnName "B" give
    /// "A.B"; the cast throws for any other descriptor type.
    /// </summary>
    string GetRealName(object current)
    {
      return ((MutableEntityFieldDescriptor)current).TableName + "." +
                    ((MutableEntityFieldDescriptor)current).ColumnName;
    }
  }

  public class LinkedSummaryGrid : GridBase
  {

    public LinkedSummaryGrid(ActApplication actApp, Form parentForm, SummaryRecordType recordType, 
                             object dataList, DataDescriptorCollection fields, string gridType)
      :base(actApp, parentForm, recordType, dataList, fields, gridType)
    {
      // Double-clicking a row is the only action this grid adds.
      gridView.CellDoubleClick += new DataGridViewCellEventHandler(OnCellDoubleClick);
    }

    protected override void InitializeHeaders(string recordType, DataDescriptorCollection fields)
    {
      base.InitializeHeaders(recordType, fields);
    }

    private void OnCellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      int rowIndex = e.RowIndex;
      if(rowIndex < 0) return;  //I think this may be a spurious header click            
      // Company data is not a ContactList, so double-clicks do nothing on company grids.
      ContactList list = dataList as ContactList;
      if (list == null) return;
      // The row index is used directly as the list index, which assumes the grid rows are in the
      // same order as the list.
      Contact current = list[rowIndex];
      actApp.UIContactManager.ShowContact(current);
    }
					
    /// <summary>
    /// The body is empty and does not call the base implementation.
    /// </summary>
    public override void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
    }
					
    public override void OnRowPostPaint(object  sender, DataGridViewRowPostPaintEventArgs e)
    {
      // The cast throws InvalidCastException if the data is not a MutableEntityList; nothing else
      // is done with it.
      MutableEntityList mel = (MutableEntityList)dataList;
    }
					
    /// <summary>
    /// Empty, like the header click override, so single clicks do nothing here.
    /// </summary>
    public override void OnCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
    }
  }
}
