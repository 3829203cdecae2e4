/*
 * Builds a Windows Forms DataGridView over an Act framework company or contact list and defines
 * the columns that show its fields. Each constructor runs the same fixed sequence. It creates the
 * grid and hooks its events, then adds one read-only column per field descriptor while refilling
 * the list's own descriptor collection, and finally binds the list as the data source. Click,
 * header-click and row-paint handling is left to subclasses through abstract methods.
 * InitializeHeaders is virtual, so subclasses can add columns after the field columns. While cells
 * are formatted, boolean values in image columns are replaced by the field's image.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Resources;

using Act.Framework;
using Act.Framework.BusinessLink;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Shared.Collections.DataList;
using Act.UI;

namespace ERPAdaptor
{
	/// <summary>
	/// GridBase is for displaying information from the CompanyList and ContactList object in the DataGridView
	/// </summary>
	public abstract class GridBase
	{
		/// <summary>
		/// Created in CreateGridView during construction. Subclasses add columns and handlers to it
		/// after the base constructor returns.
		/// </summary>
		protected DataGridView        gridView;
		private DataGridViewCheckBoxColumn  SelectionCheckBox;
		private DataGridViewTextBoxColumn   TextBox;
		private DataGridViewImageColumn     ImageColumn;
		private DataGridViewComboBoxColumn  ComboBoxColumn;
		/// <summary>
		/// NOLISTSELECT suppresses the tick-box column. Any other value, including the empty
		/// default left by the five-argument constructor, keeps that column at index 0.
		/// </summary>
		private string gridType = String.Empty;
		private string internalRecordType = String.Empty;
		private Form parentForm;
		/// <summary>
		/// Held as object. InitializeHeaders tests it for CompanyList or ContactList, and BindData
		/// casts it to IBindingList.
		/// </summary>
		protected object dataList;
		private DataDescriptorCollection fields;
		private ResourceManager rm;
		internal ActApplication actApp;
		Image headerImage;
		ArrayList comboContent;

		/// <summary>
		/// GridView property For referencing the datagridview created in the Grid object
		/// </summary>
		public DataGridView GridView
		{
			get { return gridView; }
		}

		public ArrayList ComboContent
		{
			set
			{
				comboContent = value;
			}
		}

		/// <summary>
		/// GridBase constructor
		/// </summary>
		/// <param name="parentForm">Form the component resides on</param>
		/// <param name="recordType">SummaryRecordType object</param>
		/// <param name="dataList">Bindable list of records to display</param>
		/// <param name="fields">DataDescriptors collection</param>
		/// <param name="gridType">the kind of grid to make</param> 
		public GridBase( ActApplication actApp, Form parentForm, SummaryRecordType recordType, object dataList, DataDescriptorCollection fields, string gridType )
		{
			// Must be set before CreateGridView, which reads gridType to decide on the tick-box
			// column.
			this.gridType = gridType;
			this.internalRecordType = recordType.BackOfficeType;

			// Any exception from the setup steps is written to the console and swallowed, so the
			// object is still constructed but the remaining steps are skipped. For example, a list
			// that is not an IBindingList makes BindData throw, and the grid is left without data.
			try
			{
                   this.dataList = dataList;
                   this.fields = fields;
                   this.actApp = actApp;
                   this.parentForm = parentForm;
                   this.rm = new System.Resources.ResourceManager("ERPAdaptor.ERPStrings", System.Reflection.Assembly.GetExecutingAssembly());
                   CreateGridView(recordType.BackOfficeType);
                   InitializeHeaders(recordType.FrontOfficeType, fields);
                   BindData(recordType.FrontOfficeType, dataList);
                   gridView.Refresh();
			}
               catch (Exception ex)
               {
                    Console.WriteLine(ex.Message);
               }
		}

		/// <summary>
		/// GridBase constructor
		/// </summary>
		/// <param name="parentForm">Form the component resides on</param>
		/// <param name="recordType">SummaryRecordType object</param>
		/// <param name="dataList">Bindable list of records to display</param>
		/// <param name="fields">DataDescriptors collection</param>
		public GridBase( ActApplication actApp, Form parentForm, SummaryRecordType recordType, object dataList, DataDescriptorCollection fields)
		{
			// Same sequence without a grid type or actApp. gridType therefore stays empty, and the
			// tick-box column is always added.
			try
			{
                   this.dataList = dataList;
                   this.fields = fields;
                   this.parentForm = parentForm;
                   this.rm = new System.Resources.ResourceManager("ERPAdaptor.ERPStrings", System.Reflection.Assembly.GetExecutingAssembly());
                   CreateGridView(recordType.BackOfficeType);
                   InitializeHeaders(recordType.FrontOfficeType, fields);
                   BindData(recordType.FrontOfficeType, dataList);
                   gridView.Refresh();
			}
               catch (Exception ex)
               {
                    Console.WriteLine(ex.Message);
               }
		}

		/// <summary>
		/// Function to create the grid view.
		/// </summary>
		/// <param name="recordType">RecordType to use in naming the grid (for debugging only)</param>
		private void CreateGridView( string recordType )
		{
			DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
			this.SelectionCheckBox        = new DataGridViewCheckBoxColumn();
			this.TextBox                  = new DataGridViewTextBoxColumn();
			this.ImageColumn              = new DataGridViewImageColumn();
			this.ComboBoxColumn           = new DataGridViewComboBoxColumn();
			this.gridView                 = new DataGridView();

			gridView.Anchor = ( ( AnchorStyles )( ( ( AnchorStyles.Top | AnchorStyles.Bottom ) | AnchorStyles.Left ) | AnchorStyles.Right ) );

			// 
			// gridView
			// 
               if( gridType != "NOLISTSELECT" )
               {
                    // The tick box becomes column 0, 40 pixels wide. CreateEditLinkGrid toggles
                    // this column on Space.
                    this.gridView.Columns.AddRange( new DataGridViewColumn[] { this.SelectionCheckBox } );
                    this.gridView.Columns[ gridView.Columns.Count - 1 ].Width = 40;
                    // the dialogs' click handlers tick the box; left editable, the cell also toggles itself and undoes them
                    this.SelectionCheckBox.ReadOnly = true;
               }

               ( ( System.ComponentModel.ISupportInitialize )( this.gridView ) ).BeginInit();
               // Users can neither add nor delete rows, so rows come only from the bound list.
               // Columns may still be reordered.
               gridView.AllowUserToAddRows = false;
			gridView.AllowUserToDeleteRows = false;
			gridView.AllowUserToOrderColumns = true;
			gridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			gridView.Location = new System.Drawing.Point( 0, 0 );
			gridView.Margin = new System.Windows.Forms.Padding( 4 );
			gridView.MultiSelect = true;
			gridView.Name = recordType + "dataGridView";
			gridView.ReadOnly = false;
			gridView.RowHeadersVisible = false;
			gridView.RowTemplate.Height = 24;
			cellStyle.Font = new System.Drawing.Font( "Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( ( System.Byte )( 0 ) ) );
			gridView.RowsDefaultCellStyle = cellStyle;
			gridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			gridView.Size = new System.Drawing.Size( 1028, 460 );
			gridView.TabIndex = 0;
			gridView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			( ( System.ComponentModel.ISupportInitialize )( this.gridView ) ).EndInit();

			// These handlers dispatch to abstract or virtual methods, so each subclass decides
			// what clicks, header clicks and row paints do.
			gridView.CellMouseClick += new DataGridViewCellMouseEventHandler(OnCellMouseClick);
               gridView.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler( OnColumnHeaderMouseClick );
               gridView.RowPostPaint += new DataGridViewRowPostPaintEventHandler( OnRowPostPaint );
			gridView.CellFormatting += new DataGridViewCellFormattingEventHandler( OnCellFormatting );
		}

		/// <summary>
		/// Method to initialize the grid headers
		/// </summary>
		protected virtual void InitializeHeaders( string recordType, DataDescriptorCollection fields )
		{
			DataDescriptorCollection colList = null;

			// A descriptor collection is chosen only for the listed front-office types, and only
			// when dataList is the matching list class. Anything else returns before any field
			// column is added.
			switch (recordType)
			{
				case "COMPANY":
					colList = (dataList is CompanyList)?((CompanyList)dataList).FieldDescriptors:null;
					break;
				case "CONTACT":
				case "AdvancedQuery":
				case "Advanced Query":
					colList = (dataList is ContactList)?((ContactList)dataList).FieldDescriptors:null;
					break;
			}

			if (colList == null)
				return;

			// The list's descriptors are cleared and rebuilt from fields between BeginEdit and
			// EndEdit. The list then holds the given fields in the same order as the columns.
			colList.BeginEdit();
			colList.Clear();
			int index = -1;

			foreach ( MutableEntityFieldDescriptor descriptor in fields )
			{
				string tableColumn = string.Empty;
				string description = string.Empty;
				headerImage = null;
				ImageMutableEntityFieldDescriptor imageDescriptor = descriptor as ImageMutableEntityFieldDescriptor;
			
				// An image descriptor needs at least one image. Without one, it is treated as a
				// plain text column.
				if( imageDescriptor != null && !( imageDescriptor.Images == null ) && imageDescriptor.Images.Length > 0 )
				{
					tableColumn = imageDescriptor.TableName + "." + imageDescriptor.ColumnName;
					headerImage = imageDescriptor.Images[ 0 ];
					// A throwaway text column is added only to learn the next index. It is then
					// replaced by an image column appended at the same position. Example: with
					// four columns, index is 4, the text column is removed, and the image column
					// becomes column 4.
					index = gridView.Columns.Add( tableColumn, "" );

					gridView.Columns.RemoveAt( index );
					this.gridView.Columns.AddRange( new DataGridViewColumn[] { new DataGridViewImageColumn() } );
					
					// Named by the descriptor's ToString, which OnCellFormatting matches to find
					// the image to draw.
					gridView.Columns[ index ].Name = descriptor.ToString();
					gridView.Columns[ index ].SortMode = DataGridViewColumnSortMode.NotSortable;
					gridView.Columns[ index ].Width = 35;
					gridView.Columns[ index ].Resizable = DataGridViewTriState.False;

					gridView.Columns[ index ].DefaultCellStyle.NullValue = null;
					headerImage = imageDescriptor.Images[ 0 ];
					DataGridViewImageColumnHeaderCell h = new DataGridViewImageColumnHeaderCell();
					gridView.Columns[ index ].DefaultHeaderCellType = h.GetType();
					gridView.Columns[ index ].HeaderCell = ( DataGridViewColumnHeaderCell )h;
					h.ImagePadding = new Padding( 3, 2, 4, 4 );
					h.Image = headerImage;
				}
				else
				{
					tableColumn = descriptor.TableName + "." + descriptor.ColumnName;
					description = descriptor.DisplayName;
					index = gridView.Columns.Add( tableColumn, description );
				}

				// DataPropertyName is Table.Column for both kinds of column, so binding fills each
				// column from the matching list field. Every field column is read-only.
				gridView.Columns[ index ].DataPropertyName = tableColumn;
				gridView.Columns[ index ].ReadOnly = true;
				colList.Add( descriptor );
			}

			// index now holds the last field column, which stretches to fill the remaining width
			// with a 100-pixel minimum. With no fields it is -1, and column 0 gets the fill
			// instead.
			if( index <= 0 )
				index = 0;

			gridView.Columns[ index ].MinimumWidth = 100;
			gridView.Columns[ index ].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			colList.EndEdit();
		}

		private void OnCellFormatting( object sender, DataGridViewCellFormattingEventArgs args )
		{
			// Only bool values in image columns are changed. True becomes the first image of the
			// descriptor whose name matches the column, while false and other values pass through.
			if( args.ColumnIndex >= 0 && gridView.Columns[ args.ColumnIndex ] is DataGridViewImageColumn )
			{
				if( args.Value == null || args.Value.GetType() != typeof( bool ) )
					return;
                   
				if( (bool)args.Value == true )
				{
                        // Columns are named after their descriptors; a grid may put its own columns before them.
                        foreach( MutableEntityFieldDescriptor descriptor in this.fields )
                            if( descriptor is ImageMutableEntityFieldDescriptor && descriptor.ToString() == gridView.Columns[ args.ColumnIndex ].Name )
                                args.Value = ((ImageMutableEntityFieldDescriptor)descriptor).Images[0];
				}
			}
		}

		/// <summary>
		/// handles binding data to the grid
		/// </summary>
		/// <param name="recordType">RecordType to use in naming the grid (for debugging only)</param>
		/// <param name="dataList">Bindable list to display in the grid</param>
		private void BindData( string recordType, object dataList )
		{
			// Layout is suspended while the data source is set, then resumed with an immediate
			// layout pass.
			gridView.SuspendLayout();
			gridView.DataSource = ( IBindingList )dataList;
			gridView.ResumeLayout( true );
		}

          /// <summary>
          /// Handles mouse clicks on grid cells
          /// </summary>
          /// <param name="sender">The grid that raised the event.</param>
          /// <param name="args">DataGridViewCellMouseEventArgs.</param>
          public abstract void OnCellMouseClick(
            object sender,
            DataGridViewCellMouseEventArgs args);
          /// <summary>
          /// Handles click on grid column headers
          /// </summary>
          public abstract void OnColumnHeaderMouseClick( object sender, DataGridViewCellMouseEventArgs args );

          /// <summary>
          /// handles rowpostpaint events
          /// </summary>
          public abstract void OnRowPostPaint( object sender, DataGridViewRowPostPaintEventArgs args );

	}
}
