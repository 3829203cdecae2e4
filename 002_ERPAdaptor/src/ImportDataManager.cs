using System;
using System.Diagnostics;
using System.Resources;
using System.Reflection;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using Act.Framework.BusinessLink;
using Act.Framework.BusinessLink.LinkConnector;
using Act.Framework.BusinessLink.LinkConnector.Connectors;
using Act.Framework.BusinessLink.LinkConnector.Content;
using Act.Framework.BusinessLink.Synchronization;

namespace ERPAdaptor
{
	/// <summary>
	/// Contain datagrid entities
	/// </summary>
	public class ImportDataManager : Hashtable
	{		
		private bool bLoading=true;
		private string queryString = string.Empty;
		private string sSatusString = string.Empty;
		private string queryStringRecordType = string.Empty;
		private Form parentForm;
		private BusinessLinkManager blm;
		private ERPConnector connector;
		private Guid BackOfficeID;
		private int iSelectedCount=0;
		private ResourceManager rm;
		private AccessorConfig accessorConfig;
		private ArrayList RecordIDS = new ArrayList();

		/// <summary>
		/// Counts the checked rows of all loaded views except the Advanced Query view and
		/// remembers their record IDs.
		/// </summary>
		public int SelectedCount
		{
			get
			{	
				this.iSelectedCount = 0;
				this.RecordIDS = new ArrayList();
				foreach (DictionaryEntry mapEntry in this)
				{
					if (mapEntry.Value!=null && (string)mapEntry.Key != rm.GetString("AdvancedQuery"))
					{
						ImportDataGrid dataGrid = (ImportDataGrid)this[mapEntry.Key];
						DataGridView dataview = dataGrid.GridView;
						for (int i=0;i<dataview.Rows.Count;i++)
						{
							if (dataview.Rows[i].Cells[0].Value!=null && (bool)dataview.Rows[i].Cells[0].Value)
							{
								this.RecordIDS.Add(dataview.Rows[i].Cells["RecordID"].Value);
								this.iSelectedCount++;
							}
						}
					}
				}
				return this.iSelectedCount;
			}
		}

		/// <summary>
		/// Determines if the manager is still actively loading records (true), or has completed
		/// (false).
		/// </summary>
		public bool Loading
		{
			get {return this.bLoading;}
		}

		/// <summary>
		/// Gets or sets the Advanced query string.
		/// </summary>
		public string QueryString
		{
			get {return this.queryString;}
			set {this.queryString = value;}
		}

		/// <summary>
		/// Provides a string to indicate what records are currently being queried for.
		/// </summary>
		public string StatusString
		{
			get {return this.sSatusString;}
		}

		public string QueryStringRecordType
		{
			get { return this.queryStringRecordType; }
			set { this.queryStringRecordType = value; }
		}

		/// <summary>
		/// ImportDataMnager is the operational entity for the Import/Export Live Retrieval
		/// Data function.
		/// </summary>
		/// <param name="parentForm">The form for which the dialogs will be modally parented to.</param>
		/// <param name="connector">The ERP Connector for the ERP Connection for this adapter.</param>
		/// <param name="blm">Business Link manager for the sync connection for this adapter.</param>
		/// <param name="userID">The ID for the MSCRM user for this adapter.</param>
		public ImportDataManager( Form parentForm, ERPConnector connector, BusinessLinkManager blm, Guid userID)
		{
			this.parentForm = parentForm;
			this.BackOfficeID = connector.EntityID;
			this.blm = blm;

			blm.CreateExplodedPreFilterViews((BaseConnector)connector);

            rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
			this.accessorConfig = blm.GetAccessorConfigInfo(this.BackOfficeID, userID);

			this.connector = connector;

			if (this.accessorConfig.Contains("AdvancedQuery"))
			{
				this.QueryString = (string)this.accessorConfig["AdvancedQuery"];
				this.QueryStringRecordType = (string)this.accessorConfig["AdvancedQueryRecordType"];
			}
		}

		/// <summary>
		/// Reserve a spot in the manager for the provided recordType.
		/// </summary>
		public void Add(string recordType)
		{
			base.Add (recordType, null);
		}

		/// <summary>
		/// Used by Advanced Query to return the list of DataGridView Records Selected
		/// </summary>
		public ArrayList GetSelectedRecordIDS()
		{
			ArrayList outArray = new ArrayList();
			foreach (DictionaryEntry mapEntry in this)
			{
				if (mapEntry.Value!=null)
				{
					ImportDataGrid dataGrid = (ImportDataGrid)this[mapEntry.Key];
					DataGridView dataview = dataGrid.GridView;
					for (int i=0;i<dataview.Rows.Count;i++)
					{
						if (dataview.Rows[i].Cells[0].Value!=null && (bool)dataview.Rows[i].Cells[0].Value)
						{
							outArray.Add(dataview.Rows[i].Cells["RecordID"].Value);
						}
					}
				}
			}
			return outArray;
		}

		/// <summary>
		/// Checks the rows whose record IDs were remembered by the last SelectedCount.
		/// </summary>
		public void ReSelectByRecordID()
		{
			foreach (DictionaryEntry mapEntry in this)
			{
				if (mapEntry.Value!=null)
				{
					ImportDataGrid dataGrid = (ImportDataGrid)this[mapEntry.Key];
					DataGridView dataview = dataGrid.GridView;
					for (int i=0;i<dataview.Rows.Count;i++)
					{
						if (this.RecordIDS.Contains(dataview.Rows[i].Cells["RecordID"].Value)) 
						{
							dataview.Rows[i].Cells[0].Value=true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Load all of the views in the manager synchronously.
		/// </summary>
		public void LoadAllViews()
		{
			ArrayList records = new ArrayList();
			lock(this)
			{
				try
				{
					this.bLoading = true;

					records = new ArrayList();
					foreach (DictionaryEntry de in this)
					{
						records.Add(de.Key as string);
					}

					foreach (string key in records)
					{
						this.sSatusString = string.Format(this.rm.GetString("LoadingRecords"), key);
						DataGridView result = this[key];
					}

					this.sSatusString = string.Empty;
					this.bLoading = false;
				}
				catch (Exception ex)
				{
					this.bLoading = false;
					if (ERPAdaptor.OPCOTrace)
						ERPAdaptor.ALFTrace.WriteLine(ex.Message + " " + ex.StackTrace);
				}
			}
		}

		/// <summary>
		/// Scans the managed DataGridViews and Selects all Rows for all views belonging to teh manager.
		/// </summary>
		public void SelectAllRowsForAllViews()
		{
			foreach (DictionaryEntry de in this)
            {
				string key = de.Key as string;
				if (key != this.rm.GetString("AdvancedQuery"))
				{
					ImportDataGrid idg = ((ImportDataGrid)base[key]);
					if (idg == null)
						continue;
					DataGridView dataview = idg.GridView;

					for (int i = 0; i < dataview.Rows.Count; i++)
					{
						dataview.Rows[i].Cells[0].Value = true;
						dataview.Rows[i].Selected = true;
					}
				}
            }
		}

		/// <summary>
		/// Scans the managed DataGridViews and Deselects all Rows for all views belonging to teh manager.
		/// </summary>
		public void DeSelectAllRowsForAllViews()
		{			
			foreach (object k in new ArrayList(this.Keys))
			{
				string key = k as string;
				DataGridView dataview = this[key];
				if (dataview != null && key != rm.GetString("AdvancedQuery"))
				{
					for (int i = 0; i < dataview.Rows.Count; i++)
					{
						dataview.Rows[i].Cells[0].Value = false;
						dataview.Rows[i].Selected = false;
					}
				}
			}
		}

		public void DeSelectRowsForView(string view)
		{			
			DataGridView dataview = this[view];
			if(dataview == null)
				return;
			for (int i = 0; i < dataview.Rows.Count; i++)
			{
				dataview.Rows[i].Cells[0].Value = false;
				dataview.Rows[i].Selected = false;
			}
		}

		public void SelectRowsForView(string view)
		{			
			DataGridView dataview = this[view];
			if(dataview == null)
				return;
			for (int i = 0; i < dataview.Rows.Count; i++)
			{
				dataview.Rows[i].Cells[0].Value = true;
				dataview.Rows[i].Selected = true;
			}
		}
		
		public void SyncSelectionToparent(bool bState)
		{			
			DataGridView dataview = this[rm.GetString("AdvancedQuery")];
			DataGridView dataparent = this[queryStringRecordType];
			ArrayList dataViewsSelID=new ArrayList();
			for (int i = 0; i < dataview.Rows.Count; i++)
			{
				if (dataview.Rows[i].Cells[0].Value!=null && (bool)dataview.Rows[i].Cells[0].Value==bState)
				{
					dataViewsSelID.Add(dataview.Rows[i].Cells["RecordID"].Value);
				}
			}
			for (int i = 0; i < dataparent.Rows.Count; i++)
			{
				if (dataViewsSelID.Contains(dataparent.Rows[i].Cells["RecordID"].Value))
				{
					dataparent.Rows[i].Cells[0].Value=bState;
				}
			}

		}

		public void SyncParentToQuery(bool bState)
		{			
			DataGridView dataview = this[rm.GetString("AdvancedQuery")];
			DataGridView dataparent = this[queryStringRecordType];
			ArrayList dataParentSelID=new ArrayList();
			if (queryStringRecordType==null || queryStringRecordType.Length==0) return;
			if (dataview.Rows.Count <= 0) return;
			if (dataparent.Rows.Count <= 0) return;
			for (int i = 0; i < dataparent.Rows.Count; i++)
			{
				if (dataparent.Rows[i].Cells[0].Value!=null && (bool)dataparent.Rows[i].Cells[0].Value==bState)
				{
					dataParentSelID.Add(dataparent.Rows[i].Cells["RecordID"].Value);
				}
			}
			for (int i = 0; i < dataview.Rows.Count; i++)
			{
				if (dataParentSelID.Contains(dataview.Rows[i].Cells["RecordID"].Value))
				{
					dataview.Rows[i].Cells[0].Value=bState;
				}
			}
		}

		/// <summary>
		/// Show the provided record type with the filter for this manager.
		/// </summary>
		/// <param name="recordType">Record type to filter.</param>
		/// <returns>map view.</returns>
		public DataGridView ShowAdvancedQueryGrid(string recordType)
		{
			DataSet ds = null;
			ImportDataGrid dg = null;

			dg = (ImportDataGrid)base[rm.GetString("AdvancedQuery")];
			dg = null;

			LinkedFieldList linkableFields = ((ERPContentMapper)this.connector.ContentMapper).LinkableFieldList;

			ds = blm.GetExplodedPreFilterData(this.BackOfficeID, recordType, this.queryString);

			if (ds != null)
			{
				this.QueryStringRecordType = recordType;
				try
				{
					dg = new ImportDataGrid(this.parentForm, recordType, ds, linkableFields, "AQ");
				}
				catch(Exception ex)
				{
					if (ERPAdaptor.OPCOTrace)
						ERPAdaptor.ALFTrace.WriteLine(ex.Message + " " + ex.StackTrace);
					return null;
				}
				base[rm.GetString("AdvancedQuery")] = dg;
			}

			if (dg == null)
				return null;

			if (ds.Tables[0].Rows.Count > 0)
			{
				if (this.accessorConfig.Contains("AdvancedQuery"))
				{
					this.accessorConfig["AdvancedQuery"] = this.QueryString;
				}
				else
				{
					this.accessorConfig.Add("AdvancedQuery", this.QueryString);
				}

				if (this.accessorConfig.Contains("AdvancedQueryRecordType"))
				{
					this.accessorConfig["AdvancedQueryRecordType"] = this.QueryStringRecordType;
				}
				else
				{
					this.accessorConfig.Add("AdvancedQueryRecordType",
											this.QueryStringRecordType);
				}
				this.accessorConfig.Save();
			}

			return dg.GridView;
		}

		/// <summary>
		/// Clears MRU settings.
		/// </summary>
		public void ClearUserPreferences()
		{
			if (this.accessorConfig.Contains("AdvancedQuery"))
			{
				this.accessorConfig["AdvancedQuery"] = string.Empty;
			}
			if (this.accessorConfig.Contains("AdvancedQueryRecordType"))
			{
				this.accessorConfig["AdvancedQueryRecordType"] = string.Empty;
			}

			this.accessorConfig.Save();
		}

		/// <summary>
		/// Retrieves a DataGridView for a given record type. If the given record type is not yet
		/// contained in the list, return null.
		/// </summary>
		public DataGridView this[string recordType]
		{
			get
			{
				DataSet ds=null;
				ImportDataGrid dg = null;
				try
				{
					if (this.Contains(recordType))
					{
						LinkedFieldList linkableFields = ((ERPContentMapper)this.connector.ContentMapper).LinkableFieldList;
						if (base[recordType] == null)
						{
							if (rm.GetString("AdvancedQuery") == recordType)
							{
								if(this.queryString != string.Empty)
								{
									if (ERPAdaptor.OPCOTrace)
										ERPAdaptor.ALFTrace.WriteLine("Starting Advanced Query");
									ds = blm.GetExplodedPreFilterData(this.BackOfficeID, this.queryStringRecordType, this.queryString);
									if (ds != null)
									{
										dg = new ImportDataGrid(this.parentForm, this.queryStringRecordType, ds, linkableFields, "AQ");
										base[recordType] = dg;
										if (ERPAdaptor.OPCOTrace)
											ERPAdaptor.ALFTrace.WriteLine("Advanced Query Complete");
									}
								}
							}
							else
							{
								ds = blm.GetExplodedPreFilterData(this.BackOfficeID, recordType, string.Empty);
								if (ds != null)
								{
									dg = new ImportDataGrid(this.parentForm, recordType, ds, linkableFields);
									base[recordType] = dg;
								}
							}
						}
						else
						{
							dg = base[recordType] as ImportDataGrid;
						}
					}
				}
				catch(Exception ex)
				{
					if (ERPAdaptor.OPCOTrace)
						ERPAdaptor.ALFTrace.WriteLine(ex.Message + " " + ex.StackTrace);
				}

				if (dg == null)
					return null;

				return dg.GridView;
			}
		} // End Indexer
	} // End Import Data Manager
} // End Namespace
