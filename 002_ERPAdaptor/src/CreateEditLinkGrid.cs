/*
 * Shows a bound list of records with a tick box, a RecordID column and a per-row combo box for
 * picking the back-office record type. The base class creates, heads and binds the grid during
 * construction, calling the InitializeHeaders override that appends RecordID. The second
 * constructor then inserts the combo column at position 1 and hooks row and key events. OnRowAdded
 * gives new rows their entity ID and default type, and OnRowPostPaint fills any ID still missing.
 * Clicks, header clicks, row paints and key presses are passed on through static events.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using Act.Shared.Collections.DataList;
using Act.Framework.BusinessLink;
using Act.Framework;
using Act.Framework.Entities;
using Act.Framework.Contacts;
using Act.UI;
using Act.Framework.MutableEntities;

namespace ERPAdaptor
{
	/// <summary>
	/// Grid for selecting records and choosing the back-office record type to create, edit or link them as.
	/// </summary>
	public class CreateEditLinkGrid : GridBase
	{
		Form parentForm;
		bool bLinked = false;
          BindingList<SummaryRecordType> backOfficeRecordTypes = new BindingList<SummaryRecordType>();
		BindingSource bs = new BindingSource();
		DataGridViewComboBoxColumn comboColumn = null;
		DataGridViewComboBoxCell comboCell = null;
		string defaultRecordTypeSelection = String.Empty;

		/// <summary>
		/// These events are static, so a handler attached once receives events from every instance
		/// of this grid until it is detached.
		/// </summary>
		public delegate void OnColumnHeaderMouseClickPassThru( object sender, DataGridViewCellMouseEventArgs args );
		public static event OnColumnHeaderMouseClickPassThru HeaderMouseClick;

		public delegate void OnRowPostPaintPassThru( object sender, DataGridViewRowPostPaintEventArgs args );
		public static event OnRowPostPaintPassThru PostRowPaint;

		public delegate void OnCellMouseClickPassThru(object sender, DataGridViewCellMouseEventArgs e);
		public static event OnCellMouseClickPassThru CellMouseClick;

		public delegate void OnCellKeyPressPassThru(object sender, KeyPressEventArgs e);
		public static event OnCellKeyPressPassThru KeyPress;

		public CreateEditLinkGrid( ActApplication actApp, Form parentForm, SummaryRecordType recordType, object dataList, DataDescriptorCollection fields)
			: base( actApp, parentForm, recordType, dataList, fields )
		{
               this.gridView.Location = new System.Drawing.Point( 0, 34 );
               this.gridView.Size = new System.Drawing.Size( 785, 335 );
		}

		public CreateEditLinkGrid( ActApplication actApp, Form parentForm, SummaryRecordType recordType, object dataList, DataDescriptorCollection fields, string gridType, SummaryRecordType[] types )
			: base( actApp, parentForm, recordType, dataList, fields, gridType )
		{
               this.gridView.Location = new System.Drawing.Point( 0, 34 );
               this.gridView.Size		= new System.Drawing.Size( 785, 335 );
			this.gridView.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
			this.gridView.RowsAdded += new DataGridViewRowsAddedEventHandler( OnRowAdded );
			DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
			gridView.KeyPress += new KeyPressEventHandler(gridView_KeyPress);
			gridView.KeyDown += new KeyEventHandler(gridView_KeyDown);

			// customers and vendors record whether any supplied type, whatever its front-office
			// type, already maps to those names. Only CONTACT types add their names, and the two
			// names are appended if missing. Example: a single type CONTACT to Leads gives Leads,
			// Customers, Vendors.
			bool customers = false;
			bool vendors = false;
			foreach( SummaryRecordType type in types )
			{
				if( type.FrontOfficeType == "CONTACT" )
				{
					cell.Items.Add( type.BackOfficeType );
				}
				if( type.BackOfficeType == "Customers" )
					customers = true;
				if( type.BackOfficeType == "Vendors" )
					vendors = true;
			}

			if( customers == false )
				cell.Items.Add( "Customers" );

			if( vendors == false )
				cell.Items.Add( "Vendors" );

			if( cell.Items.Count > 0 )
			{
				DataGridViewColumn col = new DataGridViewColumn( cell );
				col.ReadOnly = false;
				col.Name = "BackOfficeRecordTypes";
				col.HeaderText = "Record Type";
				// Index 1 puts the combo right after the tick-box column that the base adds at 0.
				// The default is recorded only when the column exists, and OnRowAdded writes it
				// into each new row.
				this.gridView.Columns.Insert( 1, col );
				defaultRecordTypeSelection = recordType.BackOfficeType;
			}
		}

		void gridView_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Tab returns before the KeyPress event fires, so subscribers never receive it.
			if( e.KeyChar == '\t' )
				return;

			if( !( sender is DataGridView ) )
				return;

			DataGridView grid = ( DataGridView )sender;

			// Space toggles the tick box in column 0 of the current row. An unset cell counts as
			// unticked, so the first press ticks it.
			if( e.KeyChar == ' ' && gridView.CurrentRow != null )
			{
				int selectedIndex = gridView.CurrentRow.Index;
				bool selected = ( gridView.Rows[ selectedIndex ].Cells[ 0 ].Value == null )?false:( bool )gridView.Rows[ selectedIndex ].Cells[ 0 ].Value;
				gridView.Rows[ selectedIndex ].Cells[ 0 ].Value = !selected;
			}

			if( KeyPress != null )
				KeyPress( sender, e );
		}

		void gridView_KeyDown(object sender, KeyEventArgs e)
		{
			if( !( sender is DataGridView ) )
				return;

			DataGridView grid = ( DataGridView )sender;
			// Up and Down on a combo cell cycle through its items with wrap-around instead of
			// moving rows, and Handled stops the grid's own move. Example: with three items, Down
			// on index 2 gives 0 and Up on index 0 gives 2.
			if( e.KeyCode == Keys.Up || e.KeyCode == Keys.Down )
			{
				if( grid.CurrentCell is DataGridViewComboBoxCell )
				{
					DataGridViewComboBoxCell cell = ( DataGridViewComboBoxCell )( object )grid.CurrentCell;
					int index = cell.Items.IndexOf( cell.Value.ToString() );

					if( e.KeyCode == Keys.Down && index == cell.Items.Count - 1 )
						index = 0;
					else if( e.KeyCode == Keys.Down )
						index++;
					else if( e.KeyCode == Keys.Up && index == 0 )
						index = cell.Items.Count - 1;
					else
						index--;

					cell.Value = cell.Items[ index ].ToString();
					e.Handled = true;
				}
			}
		}

		protected override void InitializeHeaders(string recordType, DataDescriptorCollection fields )
		{
			base.InitializeHeaders( recordType, fields );

			// Appended after the field columns. OnRowAdded and OnRowPostPaint find it by this
			// name.
			gridView.Columns.Add( "RecordID", "RecordID" );
		}

		public override void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (HeaderMouseClick != null)
				HeaderMouseClick( sender, e );
		}

		public override void OnRowPostPaint( object sender, DataGridViewRowPostPaintEventArgs e )
		{
			// The row index is used as the list index, so this relies on grid row i showing entity
			// i of the list.
			MutableEntityList list = (MutableEntityList)dataList;
			int rowIndex = e.RowIndex;

			// The ID is filled only when the cell is empty. This covers rows that OnRowAdded never
			// saw, such as those from the first constructor, which does not subscribe it.
			if( gridView.Rows[ rowIndex ].Cells[ "RecordID" ].Value == null ||
				gridView.Rows[ rowIndex ].Cells[ "RecordID" ].Value == (object)String.Empty )
				gridView.Rows[ rowIndex ].Cells[ "RecordID" ].Value = ( ( Entity )list.GetMutableEntity( rowIndex ) ).ID.ToString();

			if( PostRowPaint != null )
				PostRowPaint( sender, e );
		}

		public override void OnCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (CellMouseClick != null)
				CellMouseClick(sender, e);
		}

		public void OnRowAdded( object sender, DataGridViewRowsAddedEventArgs args )
		{
			MutableEntityList list = ( MutableEntityList )dataList;

			// RowIndex and RowCount mark the block of rows just added. Each gets its entity's ID
			// and the default record type.
			for( int i = args.RowIndex; i < args.RowIndex + args.RowCount; i++ )
			{
				gridView.Rows[ i ].Cells[ "RecordID" ].Value = ( ( Entity )list.GetMutableEntity( i ) ).ID.ToString();
				gridView.Rows[ i ].Cells[ "BackOfficeRecordTypes" ].Value = this.defaultRecordTypeSelection;
			}

			if( gridView.Rows.Count > 0 && gridView.Rows[ gridView.Rows.Count - 1 ].Cells[ "BackOfficeRecordTypes" ].Value == null )
				gridView.Rows[ gridView.Rows.Count - 1 ].Cells[ "BackOfficeRecordTypes" ].Value = this.defaultRecordTypeSelection;
		}
	}
}
