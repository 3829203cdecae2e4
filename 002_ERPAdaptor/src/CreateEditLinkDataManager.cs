/*
 * Keeps one lazily built grid of front-office records per back-office record type and turns the
 * rows a user checks into link, unlink, relink and link-to-existing documents. The class is itself
 * a Hashtable keyed by back-office type string. Add registers a type with a null value, and the
 * SummaryRecordType indexer fills that slot on first read: it queries records through
 * GetDataForType, takes column descriptors from GetFieldsForType and wraps both in a
 * CreateEditLinkGrid. Selection lives in the first cell of each grid row, and the selection and
 * transaction methods read or write that cell. RecordTypes must be assigned before the load,
 * selection and transaction methods are called, since they walk that array.
 */
namespace ERPAdaptor
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Act.UI;
using Act.UI.Core;
using Act.Shared.Windows.Forms;
using Act.Framework;
using Act.Framework.BusinessLink;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Entities;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using System.ComponentModel.Design;
using Act.Framework.BusinessLink.Synchronization;

using Act.Shared;
using Act.Shared.Collections;

  /// <summary>
  /// The data manager class for Create/Edit/Link click
  /// </summary>
  public class CreateEditLinkDataManager : Hashtable
  {
    #region private declaration
    private string queryString = string.Empty;

    /// <summary>
    /// Hashtable key of the grid that SyncSelectionToparent copies advanced-query selections into;
    /// it must name a back-office type that already holds a grid.
    /// </summary>
    private string queryStringRecordType = string.Empty;

		/// <summary>
		/// Chooses whether queries fetch linked records (IS_ABL_LINKED equal to Yes, narrowed by
		/// back-office type) or unlinked ones (IS_ABL_LINKED equal to No). Changing it does not
		/// rebuild grids that are already cached in the table.
		/// </summary>
		private bool bLinked							= true;
		/// <summary>
		/// Only affects CONTACT queries: when false, contacts are filtered by the linked flag
		/// alone, with no back-office type column in the criteria.
		/// </summary>
		private bool bCheckForBackOfficeType				= true;  // set to false if not needed
		/// <summary>
		/// Progress text set by LoadAllViews for each record type it loads; it is empty again once
		/// a load finishes without an exception.
		/// </summary>
		private string sSatusString					= string.Empty;

    /// <summary>
    /// Record IDs of the checked rows. It is rebuilt each time SelectedCount is read, and
    /// ReSelectByRecordID uses it to restore those checks.
    /// </summary>
    private ArrayList RecordIDS			      = new ArrayList();
    
    private Form parentForm;
    private BusinessLinkManager blm;
    private System.Guid BackOfficeID;
    private ConnectorFacade connectorFacade;		
    private int iSelectedCount;
		private ActApplication actApp;
    private ResourceManager rm;
    /// <summary>
    /// Static, so one loading flag is shared by every instance: LoadAllViews and any constructor
    /// call change what Loading reports for all of them.
    /// </summary>
    private static bool bLoading;
		
    /// <summary>
    /// Definition of what Record Types ABL supports
    /// </summary>
    private Act.Framework.BusinessLink.SummaryRecordType[] recordTypes =null;
		/// <summary>
		/// Virtual column names fetched for this connector. GetDataForType uses index 0 as the
		/// company back-office column and index 1 as the contact back-office column.
		/// </summary>
		private ArrayList VirtualColumnNames;

    #endregion

    #region public method
				
	  public bool        FindLinked						{ get{return bLinked;}
																	  set{bLinked  = value;}}
	  public bool        FindBackOfficeType		{ get{return bCheckForBackOfficeType;}
																	  set{bCheckForBackOfficeType = value;}}

    /// <summary>
    /// Query string for RecordType ComboBox
    /// </summary>
    public string QueryStringRecordType
    {
		  get{return queryStringRecordType;}
		  set{queryStringRecordType = value;}
    }
				
	  public Act.Framework.BusinessLink.SummaryRecordType[] RecordTypes
	  {
      get{return this.recordTypes;}
      set{this.recordTypes = value;}
	  }


    public bool Loading
    {
      get	{ return bLoading; }
    }
				
    public string StatusString
    {
      get	{ return sSatusString; }
    }
				
    /// <summary>
    /// Reading this property has side effects: it clears RecordIDS and refills it with the RecordID
    /// cell of every row whose first cell is true, across all grids built so far. Types still
    /// holding a null placeholder are skipped, so unloaded rows are never counted. Example: two
    /// grids with 3 and 2 checked rows return 5 and leave 5 IDs in RecordIDS.
    /// </summary>
    public int SelectedCount
    {
      get
      {
				this.iSelectedCount = 0;
				this.RecordIDS		  = new ArrayList();
        foreach (DictionaryEntry entry in this)
        {
          if(entry.Value !=  null)
          {
            CreateEditLinkGrid ceGrid = ((CreateEditLinkGrid)(((Hashtable)this)[entry.Key]));
            if(ceGrid !=  null)
            {
              DataGridView theGridView = ceGrid.GridView;
              for(int i = 0; i < theGridView.RowCount; i++)
              {
                // The null test comes first because a row's check cell can be unset, and unboxing
                // null to bool would throw.
                if(theGridView.Rows[i].Cells[0].Value != null && (bool)theGridView.Rows[i].Cells[0].Value == true)
                {
                  RecordIDS.Add(theGridView.Rows[i].Cells["RecordID"].Value);
                  this.iSelectedCount++;
                }
              }
            }
          }
        }
        return this.iSelectedCount;
      }
    }
    #endregion

    #region public constructors
    /// <summary>
    /// Creates the data manager for the given connector.
    /// </summary>
    /// <param name="parentForm"></param>
    /// <param name="connector"></param>
    /// <param name="actApp"></param>
    public CreateEditLinkDataManager(Form parentForm, ConnectorFacade connector, ActApplication actApp)
    {
      this.parentForm				= parentForm;
      this.connectorFacade	= connector;
      this.BackOfficeID			= this.connectorFacade.EntityID;
			this.actApp						= actApp;
      // The AdvancedQuery and LoadingRecords strings used below are read from the
      // ERPAdaptor.ERPStrings resource in this assembly.
      rm										= new ResourceManager("ERPAdaptor.ERPStrings", System.Reflection.Assembly.GetExecutingAssembly());
      this.blm							= this.actApp.ActFramework.BusinessLinkManager;
      VirtualColumnNames		= blm.GetVirtualColumnNames(connector.EntityID);
      bLoading							= false;
    }
    #endregion
        
    #region public methods
		/// <summary>
		/// Registers a back-office type with a null value so the indexer builds its grid on first
		/// access. Hashtable.Add throws ArgumentException if the type is already present, and a
		/// type never registered this way is never loaded by the indexer.
		/// </summary>
		public void Add(string backOfficeType)
		{
			base.Add(backOfficeType, null);
		}


		/// <summary>
		/// utility to reselect based on our static key
		/// </summary>
		public void ReSelectByRecordID()
		{      
			// Rechecks rows whose RecordID was captured by the last read of SelectedCount, so that
			// read must come before grids are rebuilt if the checks are to be restored. Rows are
			// only set to true, never cleared, and any exception is traced and swallowed.
			try
			{
				foreach (DictionaryEntry entry in this)
				{
					if(entry.Value !=  null)
					{
						CreateEditLinkGrid ceGrid = ((CreateEditLinkGrid)(((Hashtable)this)[entry.Key]));
						DataGridView theGridView = ceGrid.GridView;
						for(int i = 0; i < theGridView.Rows.Count; i++)
						{
							if( RecordIDS.Contains(theGridView.Rows[i].Cells["RecordID"].Value))
							{
								theGridView.Rows[i].Cells[0].Value = true;
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				if (ERPAdaptor.OPCOTrace)
					ERPAdaptor.ALFTrace.WriteException(ex);
			}
		}


    /// <summary>
    /// mainly for ABL
    /// select all
    /// </summary>
    public void SelectAllRowsForAllViews()
    {
      try
      {
        foreach(SummaryRecordType recordType in this.recordTypes)
        {
          // The type is compared against the localized AdvancedQuery resource string, so the
          // advanced query grid is left untouched while every other type's rows are checked and
          // highlighted.
          string view = recordType.BackOfficeType;
          // do not sync adv query
          if(view == rm.GetString("AdvancedQuery"))
            continue;
          
          // Reading through the indexer loads the grid if it is still a placeholder. A type with
          // no grid yields null here, and the NullReferenceException on gv.Rows ends the loop for
          // the remaining types through the catch below.
          DataGridView gv = this[recordType];

          // the grid creates a bool default, we need to iterate instead of add
          for(int i = 0; i < gv.Rows.Count; i++)  
					{
						// Both the check cell and the row's visual selection are set; the
						// transaction methods read only cell 0.
						gv.Rows[i].Cells[0].Value = true;
						gv.Rows[i].Selected = true;
					}
				
        }
      }
      catch(Exception ex)
      {
        if (ERPAdaptor.OPCOTrace)
          ERPAdaptor.ALFTrace.WriteException(ex);
      }
    }

    /// <summary>
    /// mainly for ABL
    /// DESelect all
    /// </summary>
    public void DeSelectAllRowsForAllViews()
    {
      try
      {
        foreach(SummaryRecordType recordType in this.recordTypes)
        {
          string view = recordType.BackOfficeType;
          
          // The grid is fetched before the advanced query test, so that type may be loaded here
          // even though its rows are not cleared.
          DataGridView gv = this[recordType];
          
          // do not sync adv query
          if(view == rm.GetString("AdvancedQuery"))
            continue;
          
          // the grid creates a bool default, we need to iterate instead of add
          for(int i = 0; i < gv.Rows.Count; i++)  
					{
						gv.Rows[i].Cells[0].Value = false;
						gv.Rows[i].Selected = false;
					}
          
        }
      }
      catch(Exception ex)
      {
        if (ERPAdaptor.OPCOTrace)
          ERPAdaptor.ALFTrace.WriteException(ex);
      }

    }
		

    /// <summary>
    /// for ABL - Deselect all
    /// </summary>
    public void DeSelectRowsForView(String view)
    {
      // Matches view against BackOfficeType, not FrontOfficeType, and clears only that grid's
      // check cells and row selection.
      try
      {
        foreach(SummaryRecordType recordType in this.recordTypes)
        {
          string theType = recordType.BackOfficeType;
          if (theType == view)
          {
            DataGridView gv = this[recordType];
            // the grid creates a bool default, we need to iterate instead of add
            for(int i = 0; i < gv.Rows.Count; i++)
						{
							gv.Rows[i].Cells[0].Value = false;
							gv.Rows[i].Selected = false;
						}
          }
          
        }
      }
      catch(Exception ex)
      {
        if (ERPAdaptor.OPCOTrace)
          ERPAdaptor.ALFTrace.WriteException(ex);
      }
    }

    /// <summary>
    /// Load up
    /// </summary>
    public void LoadAllViews()
    {
      // Serialises LoadAllViews calls on this instance; any other code that locks the same manager
      // waits as well.
      lock(this)
      {
        try
        {
					bLoading = true;
					foreach(SummaryRecordType recordType in this.recordTypes)
					{
						// The LoadingRecords resource text is formatted with the front-office type
						// as argument 0, so a CONTACT type yields that text with CONTACT filled
						// in.
						sSatusString = String.Format(rm.GetString("LoadingRecords"), recordType.FrontOfficeType);

						// The indexer is read only for its side effect of building and caching the
						// grid; the returned view is discarded.
						DataGridView gv = this[recordType]; 
					}

         
					sSatusString = string.Empty;
					bLoading = false;

        }
        catch(Exception ex)
        {
					// On failure bLoading is reset, but sSatusString keeps the last LoadingRecords
					// message and later types stay unloaded.
					bLoading = false;
					if (ERPAdaptor.OPCOTrace)
						ERPAdaptor.ALFTrace.WriteLine(ex.Message + " " + ex.StackTrace);
        }
      }
    }

		/// <summary>
		/// tricky to get IDs sometimes hidden, can cause errors 
		/// we should make sure ID columns can't be removed
		/// </summary>
		public void SyncSelectionToparent()
		{
			// Copies checks from the advanced query grid into the grid keyed by
			// QueryStringRecordType, matching rows by their RecordID cell. Rows are only checked,
			// never unchecked. If either grid is missing or lacks a RecordID column, the exception
			// is traced and nothing further is copied.
			try
			{
				// utility to sync back to parent
				DataGridView advQueryGridVeiw = ((CreateEditLinkGrid)((Hashtable)this)[rm.GetString("AdvancedQuery")]).GridView;
				DataGridView crmGridVeiw = ((CreateEditLinkGrid)((Hashtable)this)[this.queryStringRecordType]).GridView;

				// find selected rows in Advanced Query
				ArrayList selectedIDs = new ArrayList();
				for(int i = 0; i < advQueryGridVeiw.Rows.Count; i++)
				{
					if(advQueryGridVeiw.Rows[i].Cells[0].Value != null && (bool)advQueryGridVeiw.Rows[i].Cells[0].Value == true)
					{
						selectedIDs.Add(advQueryGridVeiw.Rows[i].Cells["RecordID"].Value);
					}
				}

				// now match them on grid
				for(int i = 0; i < crmGridVeiw.Rows.Count; i++)
				{
					if(selectedIDs.Contains(crmGridVeiw.Rows[i].Cells["RecordID"].Value))
					{
						crmGridVeiw.Rows[i].Cells[0].Value = true;
					}
				}
			}
			catch(Exception ex)
			{
				if (ERPAdaptor.OPCOTrace)
					ERPAdaptor.ALFTrace.WriteException(ex);
			}
		}


    /// <summary>
    /// setup and add the adv grid by type
    /// </summary>
    /// <param name="recordType"></param>
    /// <returns></returns>
    public DataGridView ShowAdvancedQueryGrid(Act.Framework.BusinessLink.SummaryRecordType recordType)
    {
      return this.ShowAdvancedQueryGrid(recordType, null);
    }


		/// <summary>
		/// setup and add the adv grid by type
		/// </summary>
		/// <param name="recordType"></param>
		/// <param name="criteria"></param>
		/// <returns></returns>
		public DataGridView ShowAdvancedQueryGrid(Act.Framework.BusinessLink.SummaryRecordType recordType, Criteria[] criteria)
    {
      CreateEditLinkGrid gridThing = (CreateEditLinkGrid)this[recordType.BackOfficeType];
      // Any cached grid for this type is read and then dropped. A new grid is built on every call,
      // and it replaces the old entry under BackOfficeType.
      gridThing = null;
      try
      {
				
        // Nothing is built unless the application has a current contact list with at least one
        // entry. Otherwise null is returned and the existing hashtable entry stays as it was.
        if(this.actApp.ApplicationState.CurrentContactList != null && this.actApp.ApplicationState.CurrentContactList.Count >= 1)
        {
          object theResult = this.GetDataForType(this.BackOfficeID, recordType, criteria);
          Act.Shared.Collections.DataList.DataDescriptorCollection theDescriptors = this.GetFieldsForType(recordType, theResult, criteria);
          gridThing = new CreateEditLinkGrid(this.actApp, this.parentForm, recordType, (object)theResult, theDescriptors);
          // Assigning through the hashtable indexer adds the key if it is missing, so this also
          // registers types never passed to Add.
          this[recordType.BackOfficeType] = gridThing;
        }

        if (gridThing == null)
        {
          return null;
        }
      }
      catch (Exception ex)
      {
        if(ERPAdaptor.OPCOTrace) 
          ERPAdaptor.ALFTrace.WriteException(ex);
      }
      // Also returns null when an exception was thrown before gridThing was assigned.
      return gridThing == null ? null : gridThing.GridView;
    }


    /// <summary>
    /// the indexer by record type
    /// </summary>
    public DataGridView this[Act.Framework.BusinessLink.SummaryRecordType recordType]
    {
      // Has three outcomes: a type never registered returns null, a registered type with a null
      // placeholder is queried, wrapped in a grid and cached, and a cached grid is returned as is.
      // When the query yields null nothing is cached, so the next read queries again. Exceptions
      // are traced and give a null return.
      get
      {
        Object theResult = null;
        CreateEditLinkGrid theGridThing = null;

        try
        {
          if(this.Contains(recordType.BackOfficeType))
          {
            // The string key reaches the hashtable entry directly rather than this record-type
            // indexer.
            if(this[recordType.BackOfficeType] == null)
            {
              
             theResult = this.GetDataForType(this.BackOfficeID, recordType);
             Act.Shared.Collections.DataList.DataDescriptorCollection theDescriptors = this.GetFieldsForType(recordType, theResult);
             // CONTACT grids are built with the RECORDCOMBO argument and the full RecordTypes
             // array; every other type uses the plain grid constructor.
             if(theResult != null)
             {
							 
							 // Contact/Customer/Vendor type requirements - select the type when loaded up
							 if (recordType.FrontOfficeType == "CONTACT")
								 theGridThing = new CreateEditLinkGrid(this.actApp, this.parentForm, recordType, (object)theResult, theDescriptors, "RECORDCOMBO", this.recordTypes);
							 else 
							 {
								 theGridThing = new CreateEditLinkGrid(this.actApp, this.parentForm, recordType, (object)theResult, theDescriptors);
							 }
								this[recordType.BackOfficeType] = theGridThing;
               if (ERPAdaptor.OPCOTrace)              
                  ERPAdaptor.ALFTrace.WriteLine("Advanced Query Complete");              
             }
            }
            else
            {
              theGridThing = this[recordType.BackOfficeType] as CreateEditLinkGrid;
            }
          }
        }
        catch(Exception ex)
        {
          if (ERPAdaptor.OPCOTrace)
            ERPAdaptor.ALFTrace.WriteLine(ex.Message + " " + ex.StackTrace);
        }
        if(theGridThing == null)
        {
          return null;
        }
      
        return theGridThing.GridView;
      }
    }

       
    /// <summary>
    /// Perform actual query of BackOffice based on Type and BackOfficeID
    /// </summary>
    /// <param name="BOID"></param>
    /// <param name="recordType"></param>
    /// <returns></returns>
    private object GetDataForType(System.Guid BOID, Act.Framework.BusinessLink.SummaryRecordType recordType)
    {
      return this.GetDataForType(BOID, recordType, null);
    }

    /// <summary>
    /// replaces the query with a user chosen adv query when query criteria are passed in
    /// </summary>
    /// <param name="BOID"></param>
    /// <param name="recordType"></param>
    /// <param name="criteria"></param>
    /// <returns></returns>
    private object GetDataForType(System.Guid BOID, Act.Framework.BusinessLink.SummaryRecordType recordType, Criteria[] criteria)
    {
      // Builds Act lookup criteria from bLinked, bCheckForBackOfficeType and the virtual column
      // names, and returns the matching company or contact list. For other types it returns the
      // current contact list. The result is untyped because callers only pass it on to the grid
      // and to GetFieldsForType. An exception is traced and gives null.
      object theResult = null;
      
      try
      {
        switch(recordType.FrontOfficeType)
        {
          case "COMPANY":
          {
            // get criteria definition for IDs
            CriteriaColumn theIsAbLinked	= this.actApp.ActFramework.Lookups.GetCriteriaColumn("VWT_COMPANY_BUSINESSLINK", "IS_ABL_LINKED", true);
						// VirtualColumnNames must have an entry at index 0; if it does not, the
						// lookup throws and the method returns null.
						CriteriaColumn theBackOffice	= this.actApp.ActFramework.Lookups.GetCriteriaColumn("VWT_COMPANY_BUSINESSLINK", (string)this.VirtualColumnNames[0], true);

            Act.Framework.Lookups.Criteria[] theCriteria;

            // Linked means IS_ABL_LINKED = Yes AND the back-office column equals this type, so
            // only companies linked as that back-office type appear. Unlinked means IS_ABL_LINKED
            // = No with no type filter, so every unlinked company appears.
            if(this.bLinked)
            {
              theCriteria = new Act.Framework.Lookups.Criteria[2];
              theCriteria[0] = new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.And, 0, 0, theIsAbLinked, Act.Framework.Lookups.OperatorEnum.Equal, this.bLinked?Act.Framework.Lookups.ValueEnum.Yes:Act.Framework.Lookups.ValueEnum.No);
              theCriteria[1] = new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.None, 0, 0, theBackOffice, Act.Framework.Lookups.OperatorEnum.Equal, recordType.BackOfficeType);

            }
            else
            {
              theCriteria = new Act.Framework.Lookups.Criteria[1];
              theCriteria[0] = new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.None, 0, 0, theIsAbLinked, Act.Framework.Lookups.OperatorEnum.Equal, this.bLinked?Act.Framework.Lookups.ValueEnum.Yes:Act.Framework.Lookups.ValueEnum.No);
            }
            CompanyLookup theCompanyLookup = this.actApp.ActFramework.Lookups.LookupCompaniesReplace(theCriteria);
            theResult = theCompanyLookup.GetCompanies(null);
            break;
          }
					// Both spellings of the advanced query type reach this branch.
					case "Advanced Query":
					case "AdvancedQuery":
          {
						// A first criterion on the Company entity runs a company query, and any
						// other non-null criteria, including an empty array, run a contact query.
						// Null criteria, as the indexer sends them, return a plain object carrying
						// no records.
						if (criteria != null && criteria.Length > 0 && criteria[0].Column != null && criteria[0].Column.Entity.DisplayName == "Company")
						{
	
							CompanyLookup theCompanyLookup = this.actApp.ActFramework.Lookups.LookupCompaniesReplace(criteria);
						
							theResult = theCompanyLookup.GetCompanies(null);
	
						}
						else if (criteria == null)
						{
							return new object();
						}
						else
						{
							ContactLookup theContactLookup = this.actApp.ActFramework.Lookups.LookupContactsReplace(criteria, true, true);
							theResult = theContactLookup.GetContacts(null);                       
						}
						break;
          }

         
          case "CONTACT":
          {
						CriteriaColumn theIsAbLinked	= this.actApp.ActFramework.Lookups.GetCriteriaColumn("VWT_CONTACT_BUSINESSLINK", "IS_ABL_LINKED", true);
						Criteria[] theCPCriteria;

						// With the type check on, linked contacts need IS_ABL_LINKED = Yes AND
						// VirtualColumnNames[1] equal to this back-office type. Unlinked contacts
						// of the first entry in RecordTypes match IS_ABL_LINKED = No alone, and
						// every later type adds the back-office column. Example: with RecordTypes
						// Customers then Vendors and bLinked false, Customers lists all unlinked
						// contacts and Vendors only those whose column equals Vendors.
						if(this.bCheckForBackOfficeType)// <-- set to false if not needed
						{											 
							if(this.bLinked)
							{
								theCPCriteria = new Criteria[2];
								theCPCriteria[0] = new Criteria(LogicalOperator.And, 0, 0, theIsAbLinked, OperatorEnum.Equal, this.bLinked ? ValueEnum.Yes : ValueEnum.No);

								CriteriaColumn theMultiValueColumn = this.actApp.ActFramework.Lookups.GetCriteriaColumn("VWT_CONTACT_BUSINESSLINK", (string)VirtualColumnNames[1], true);
								theCPCriteria[1] = new Criteria(LogicalOperator.None, 0, 0, theMultiValueColumn, OperatorEnum.Equal, recordType.BackOfficeType);
							}
							else
							{
								if (recordType.BackOfficeType == this.RecordTypes[0].BackOfficeType)
								{
									theCPCriteria = new Criteria[1];
									theCPCriteria[0] = new Criteria(LogicalOperator.None, 0, 0, theIsAbLinked, OperatorEnum.Equal, this.bLinked ? ValueEnum.Yes : ValueEnum.No);
								}
								else
								{
									theCPCriteria = new Criteria[2]; 
									theCPCriteria[0] = new Criteria(LogicalOperator.And, 0, 0, theIsAbLinked, OperatorEnum.Equal, this.bLinked ? ValueEnum.Yes : ValueEnum.No);
									CriteriaColumn theMultiValueColumn = this.actApp.ActFramework.Lookups.GetCriteriaColumn("VWT_CONTACT_BUSINESSLINK", (string)VirtualColumnNames[1], true);
									theCPCriteria[1] = new Criteria(LogicalOperator.None, 0, 0, theMultiValueColumn, OperatorEnum.Equal, recordType.BackOfficeType);
								}
							}
            
						}
						else
						{
							theCPCriteria = new Criteria[1];
							theCPCriteria[0] = new Criteria(LogicalOperator.None, 0, 0, theIsAbLinked, OperatorEnum.Equal, this.bLinked ? ValueEnum.Yes : ValueEnum.No);
						}
						// If the IS_ABL_LINKED column cannot be found, all contacts are returned
						// unfiltered instead of running criteria with a null column.
						if (theIsAbLinked == null || theCPCriteria == null || theCPCriteria.Length == 0)
						{
							theResult = this.actApp.ActFramework.Contacts.GetContacts(null);
						}
						else
						{
							ContactLookup theContact = this.actApp.ActFramework.Lookups.LookupContactsReplace(theCPCriteria, true, true);
							theResult = theContact.GetContacts(null);
						}
         
            break;
          }
          
          default:
          {
            // Other types show the application's current contact list when it has entries.
            // Otherwise a plain object with no records is returned; it is not null, so the indexer
            // still builds and caches a grid.
            if(this.actApp.ApplicationState.CurrentContactList != null && this.actApp.ApplicationState.CurrentContactList.Count >= 1)
            {
              theResult = this.actApp.ApplicationState.CurrentContactList;
            }
            else
            {
              theResult = new object();
            }
            break;
          }
        }
      }
      catch(Exception ex)
      {
        if (ERPAdaptor.OPCOTrace)
          ERPAdaptor.ALFTrace.WriteException(ex);
      }
      return theResult;
    }


    /// <summary>
    /// calls our abstracted method
    /// </summary>
    /// <param name="recordType"></param>
    /// <param name="dataList"></param>
    /// <returns></returns>
    private Act.Shared.Collections.DataList.DataDescriptorCollection GetFieldsForType(Act.Framework.BusinessLink.SummaryRecordType recordType, object dataList)
    {
      return this.GetFieldsForType(recordType, dataList, null);
    }


		/// <summary>
		/// gets the field descriptors for the record type
		/// takes the dataList as an object, so the results of an advanced query can be passed back
		/// </summary>
		/// <param name="recordType"></param>
		/// <param name="dataList"></param>
		/// <param name="criteria"></param>
		/// <returns></returns>
		private Act.Shared.Collections.DataList.DataDescriptorCollection GetFieldsForType(Act.Framework.BusinessLink.SummaryRecordType recordType, object dataList, Criteria[] criteria)
		{
			// Returns the column descriptors of the application's current company or contact list,
			// which means showing that list view first. Failures are written to the console and
			// the trace and leave the result null.
			Act.Shared.Collections.DataList.DataDescriptorCollection theResults = null;

			switch(recordType.FrontOfficeType)
			{
				case "Advanced Query":
				case "AdvancedQuery":
					// For a company advanced query, the company list descriptors are also copied
					// into dataList, which must then be a CompanyList, as GetDataForType returns
					// in that case. BeginEdit and EndEdit bracket the clear-and-refill.
					if (criteria != null && criteria.Length > 0 && criteria[0].Column != null && criteria[0].Column.Entity.DisplayName == "Company")
					{
						try
						{
							this.actApp.UICompanyManager.ShowListView();
							theResults = this.actApp.ApplicationState.CurrentCompanyList.FieldDescriptors;
							
							if (dataList != null)
							{
								CompanyList cacheList = (CompanyList)dataList;
								cacheList.FieldDescriptors.BeginEdit();
								cacheList.FieldDescriptors.Clear();
								foreach (MutableEntityFieldDescriptor myField in theResults)
								{
									cacheList.FieldDescriptors.Add(myField);
								}
								cacheList.FieldDescriptors.EndEdit();
							}
						}
						catch(Exception ex)
						{
							Console.WriteLine(ex.Message);
							if (ERPAdaptor.OPCOTrace)
								ERPAdaptor.ALFTrace.WriteException(ex);
						}
					}
					else
					{
						try
						{
							this.actApp.UIContactManager.ShowListView();
							theResults = this.actApp.ApplicationState.CurrentContactList.FieldDescriptors;
						}
						catch(Exception ex)
						{
							Console.WriteLine(ex.Message);
							if (ERPAdaptor.OPCOTrace)
								ERPAdaptor.ALFTrace.WriteException(ex);
						}
					}
					break;

				case "COMPANY":
					{
						try
						{
							// there was an exception in our usage requests if we did not show
							this.actApp.UICompanyManager.ShowListView();
							theResults = this.actApp.ApplicationState.CurrentCompanyList.FieldDescriptors;
						}
            catch(Exception ex)
            {
              Console.WriteLine(ex.Message);
							if (ERPAdaptor.OPCOTrace)
								ERPAdaptor.ALFTrace.WriteException(ex);
            }
            break;
          }

				case "CONTACT":
					{
						try
						{
							this.actApp.UIContactManager.ShowListView();
							theResults = this.actApp.ApplicationState.CurrentContactList.FieldDescriptors;
            }
            catch(Exception ex)
            {
              Console.WriteLine(ex.Message);
							if (ERPAdaptor.OPCOTrace)
								ERPAdaptor.ALFTrace.WriteException(ex);
            }
            break;
          }
          
        default:
          {
            // return the current contact list descriptors
            if(this.actApp.ApplicationState.CurrentContactList != null && this.actApp.ApplicationState.CurrentContactList.FieldDescriptors.Count > 0)
            {
              theResults = this.actApp.ApplicationState.CurrentContactList.FieldDescriptors;
						}
            else
            {
							try
							{
								this.actApp.UIContactManager.ShowListView();
								theResults = this.actApp.ApplicationState.CurrentContactList.FieldDescriptors;
							}
							catch (Exception ex)
							{
								Console.WriteLine(ex.Message);
								if (ERPAdaptor.OPCOTrace)
									ERPAdaptor.ALFTrace.WriteException(ex);
							}
            }
            break;
          }
        }
      
        return theResults;

      
    }

    /// <summary>
    /// removes the named columns from the descriptor collection
    /// </summary>
    /// <param name="columns"></param>
    /// <param name="descriptorCollection"></param>
    private void RemoveDescriptor(ArrayList columns, Act.Shared.Collections.DataList.DataDescriptorCollection descriptorCollection)
    {
      if (ERPAdaptor.OPCOTrace)
        ERPAdaptor.ALFTrace.WriteLine("");
      // Each descriptor whose ToString value appears in columns is removed, and the edits are
      // bracketed by BeginEdit and EndEdit on the collection.
      System.Collections.IEnumerator ieColumns = descriptorCollection.GetEnumerator();

      descriptorCollection.BeginEdit();
      
      while(ieColumns.MoveNext() == true)
      {
        if(columns.Contains(ieColumns.Current.ToString()) == true)
          descriptorCollection.Remove((PropertyDescriptor)ieColumns.Current);
      }
      descriptorCollection.EndEdit();
    }


    #region link transactions

		/// <summary>
		/// returns the table and column name of the field
		/// </summary>
		/// <param name="current"></param>
		/// <returns></returns>
		private string GetRealName(object current)
    {
      if (ERPAdaptor.OPCOTrace)
        ERPAdaptor.ALFTrace.WriteLine("");

      // Example: a descriptor with TableName CONTACT and ColumnName NAME gives CONTACT.NAME. The
      // argument must be a MutableEntityFieldDescriptor, or the cast throws InvalidCastException.
      return ((MutableEntityFieldDescriptor)current).TableName + "." + ((MutableEntityFieldDescriptor)current).ColumnName;
    }


    /// <summary>
    /// creates the relink document for the first selected item
    /// returns null if no items are selected.
    /// </summary>
		public System.Xml.XmlDocument GetRelinkTransaction()
    {
      if (ERPAdaptor.OPCOTrace)
        ERPAdaptor.ALFTrace.WriteLine("");
			// Walks record types in RecordTypes order and stops at the first checked row, so at
			// most one record is relinked even if many are checked. That record's existing
			// back-office ID is looked up through the BusinessLinkManager and handed to the helper
			// along with both types. There is no try block, so a null RecordTypes array or a
			// failed cast reaches the caller.
			EntityRetrievalHelper erh		 = new EntityRetrievalHelper(this.BackOfficeID.ToString(),blm);

      XmlDocHelper xml = new XmlDocHelper(ERPAdaptor.Instance());
      foreach(SummaryRecordType recordType in this.recordTypes)
      {
        string backOfficeType = recordType.BackOfficeType;
        DataGridView gv = this[recordType];
        if (gv == null)
          continue;
				
				for(int i = 0; i < gv.Rows.Count; i++)
        { 
          // Row i is mapped to entity i of the grid's MutableEntityList data source, so the rows
          // must stay in the data source's order; this holds for every transaction method below.
          if(gv.Rows[i].Cells[0].Value != null && (bool)gv.Rows[i].Cells[0].Value == true)
          {
            // found one 
            string frontOfficeID				= ((Act.Framework.MutableEntities.MutableEntityList)gv.DataSource).GetMutableEntity(i).ID.ToString();
            string frontOfficeType			= recordType.FrontOfficeType;
						string backOfficeID					= blm.GetBackOfficeID(this.BackOfficeID.ToString(), frontOfficeID, frontOfficeType, recordType.BackOfficeType);
						erh.Add(frontOfficeID, frontOfficeType, backOfficeID, recordType.BackOfficeType);       
            return xml.CreateRelinkDocument(erh, this.connectorFacade);
          }
				}
			}
      return null;
    }


    /// <summary>
    /// loop through the rows and remove the links of the selected items
    /// </summary>
    public void UnLinkTransactions()
    {
      if (ERPAdaptor.OPCOTrace)
        ERPAdaptor.ALFTrace.WriteLine("");

      try
      {
				// Unlike the other methods here, failures are logged and rethrown to the caller.
				// Links are removed only after every checked row has been collected, by a single
				// RemoveLinks call.
				EntityRetrievalHelper erh = new EntityRetrievalHelper(this.BackOfficeID.ToString(), blm);
 
        foreach(SummaryRecordType recordType in this.recordTypes)
        {
          string backOfficeType = recordType.BackOfficeType;
          DataGridView gv				= this[recordType];
          if (gv == null)
            continue;
				
          for(int i = 0; i < gv.Rows.Count; i++)
          { 
						if(gv.Rows[i].Cells[0].Value != null && (bool) gv.Rows[i].Cells[0].Value == true)
            {
              // found one 
							string frontOfficeID = ((Act.Framework.MutableEntities.MutableEntityList)gv.DataSource).GetMutableEntity(i).ID.ToString();
							// Compares with the literal Advanced Query. A checked advanced-query
							// contact has both its Customers and its Vendors link queued for
							// removal.
							if (recordType.FrontOfficeType == "Advanced Query")
							{
								erh.Add(frontOfficeID, "CONTACT", "Customers");
								erh.Add(frontOfficeID, "CONTACT", "Vendors");
							}
							else
							{
								string frontOfficeType = recordType.FrontOfficeType;
								string msg = recordType.BackOfficeType;
								erh.Add(frontOfficeID, frontOfficeType, msg);
							}
						}
          }
        }
        erh.RemoveLinks();
      }
      catch(Exception ex)
      {
        Console.WriteLine(ex.Message);
        if (ERPAdaptor.OPCOTrace)
          ERPAdaptor.ALFTrace.WriteException(ex);
        throw;
      }
    }


    /// <summary>
    /// creates the add link document for the selected items
    /// </summary>
    public System.Xml.XmlDocument GetAddLinkTransactions()
    {
      if (ERPAdaptor.OPCOTrace)
        ERPAdaptor.ALFTrace.WriteLine("");
      // Every checked row in every loaded grid is added, and advanced query rows count as CONTACT.
      // The document is created even when nothing is checked.
      EntityRetrievalHelper erh = new EntityRetrievalHelper(this.BackOfficeID.ToString(),blm);

      XmlDocHelper xml = new XmlDocHelper(ERPAdaptor.Instance());
      
			foreach(Act.Framework.BusinessLink.SummaryRecordType recordType in this.recordTypes)
			{
				string view         = recordType.BackOfficeType;
        // Reading the indexer here loads any type that is still a placeholder.
        DataGridView gv     = this[recordType];
				
				if(gv != null)
				{
					for(int i = 0; i < gv.Rows.Count; i++)
					{ 
						if(gv.Rows[i].Cells[0].Value != null && (bool) gv.Rows[i].Cells[0].Value == true)
						{
							// found one 
							string frontOfficeID = ((Act.Framework.MutableEntities.MutableEntityList)gv.DataSource).GetMutableEntity(i).ID.ToString();
							string frontOfficeType = recordType.FrontOfficeType == "Advanced Query" ? "CONTACT" : recordType.FrontOfficeType;
							// The row's BackOfficeRecordTypes cell is used when the grid has that
							// column, otherwise Customers. Example: a CONTACT row holding Vendors
							// is added as CONTACT and Vendors, and a COMPANY grid without the
							// column gives Customers.
							string backOfficeType = (gv.Columns.Contains("BackOfficeRecordTypes") ? (string)gv.Rows[i].Cells["BackOfficeRecordTypes"].Value : "Customers");
							erh.Add(frontOfficeID, frontOfficeType, backOfficeType);
						}
					}
				}
			}
			return xml.CreateAddLinkDocument(erh, this.connectorFacade);
		}
    #endregion
             

    #region link to existing
    /// <summary>
    /// creates the link to existing document for the selected items
    /// </summary>
		public System.Xml.XmlDocument GetSingleLinkToExistingTransaction(System.Collections.Hashtable filter)
    {
      if (ERPAdaptor.OPCOTrace)
        ERPAdaptor.ALFTrace.WriteLine("");
      // Collects checked rows the same way as GetAddLinkTransactions, then builds a
      // link-to-existing document with the caller's filter instead of an add-link document.
      EntityRetrievalHelper erh = new EntityRetrievalHelper(this.BackOfficeID.ToString(), blm);
      XmlDocHelper xml = new XmlDocHelper(ERPAdaptor.Instance());

			foreach(Act.Framework.BusinessLink.SummaryRecordType recordType in this.recordTypes)
			{
				string view = recordType.BackOfficeType;
				DataGridView gv = this[recordType];

				if(gv != null)
				{
					for(int i = 0; i < gv.Rows.Count; i++)
					{
						if(gv.Rows[i].Cells[0].Value != null && (bool) gv.Rows[i].Cells[0].Value == true)
						{
							// found one 
							string frontOfficeID = ((Act.Framework.MutableEntities.MutableEntityList)gv.DataSource).GetMutableEntity(i).ID.ToString();
							string frontOfficeType = (recordType.FrontOfficeType == "Advanced Query" ? "CONTACT" : recordType.FrontOfficeType);
							string col					 = (gv.Columns.Contains("BackOfficeRecordTypes") ? (string)gv.Rows[i].Cells["BackOfficeRecordTypes"].Value : "Customers");
							erh.Add(frontOfficeID, frontOfficeType, col);
						}
					}
				}
			}

      return xml.CreateLinkToExistingDocument(erh, filter, this.connectorFacade);

    }


    /// <summary>
    /// The BackOfficeID may come back wrong on a contact.
    /// Falls back to the record type's back office type when the row has none.
    /// </summary>
		public System.Xml.XmlDocument GetMultipleLinkToExistingTransactions(System.Collections.Hashtable filter)
    {
      if (ERPAdaptor.OPCOTrace)
				ERPAdaptor.ALFTrace.WriteLine("");

			// Passes the front-office type unchanged, even for advanced query rows, and works out
			// the back-office type for each row below.
			EntityRetrievalHelper erh = new EntityRetrievalHelper(this.BackOfficeID.ToString(), blm);
      XmlDocHelper xml = new XmlDocHelper(ERPAdaptor.Instance());
      
			foreach(Act.Framework.BusinessLink.SummaryRecordType recordType in this.recordTypes)
      {
        string view				= recordType.BackOfficeType;
        DataGridView gv		= this[recordType];

        if(gv != null)
        {
          for(int i = 0; i < gv.Rows.Count; i++)
          { 
            if(gv.Rows[i].Cells[0].Value != null && (bool) gv.Rows[i].Cells[0].Value == true)
            {
              // found one 
              string frontOfficeID  = ((Act.Framework.MutableEntities.MutableEntityList)gv.DataSource).GetMutableEntity(i).ID.ToString();
              string frontOfficeType= recordType.FrontOfficeType;
							// Advanced query grids, matched by the AdvancedQuery resource string,
							// always use Customers. Other grids take the row's
							// BackOfficeRecordTypes cell, or null when the grid has no such
							// column.
							string backOfficeType = view == rm.GetString("AdvancedQuery") ? "Customers" : (gv.Columns.Contains("BackOfficeRecordTypes") ? (string)gv.Rows[i].Cells["BackOfficeRecordTypes"].Value : null);
							  
							// Example: a COMPANY grid without the column gets null above and then
							// takes the grid's BackOfficeType. The fallback is skipped only when
							// BackOfficeType is the literal Advanced Query.
							if (recordType.BackOfficeType != "Advanced Query")
              {
                if(backOfficeType == null || backOfficeType.Length == 0)
                  backOfficeType = recordType.BackOfficeType;
							}
							erh.Add(frontOfficeID, frontOfficeType, backOfficeType);
						}
          }
        }
      }
      
      return xml.CreateLinkToExistingDocument(erh, filter, this.connectorFacade);
    }
    
    #endregion
    #endregion


  }
}
