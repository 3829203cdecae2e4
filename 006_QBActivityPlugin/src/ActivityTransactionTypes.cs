/*
 * Lists every Activity held by the parent plugin as one row in a two-column ListView, with the
 * columns and rows built when the form loads. Clicking a column header sorts the rows by that
 * column's text through a ListViewSorter. Clicking the same header again flips the direction. The
 * Edit button, the Enter key (the AcceptButton) and a double-click all open the scheduling dialog
 * for the selected row. When that dialog returns OK, the list is rebuilt from the parent's
 * activities and the row for the same activity is selected again.
 */
namespace QBActivityPlugin
{
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

	public class ActivityTransactionTypes : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label IDC_LabelTypesA;
		private System.Windows.Forms.Label IDC_LabelTypesB;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button IDC_CloseButton;
		public System.Windows.Forms.ListView IDC_TransactionTypesListView;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button IDC_EditButton;
		/// <summary>
		/// The parent supplies the activity list and header strings, and is passed to both dialogs.
		/// </summary>
		private QBActivityPlugin pParent;
		/// <summary>
		/// Index of the column sorted last. It starts at 0, so the first click on the first header
		/// flips the initial ascending order to descending rather than keeping it ascending.
		/// </summary>
		private int iSortColumn;
		private System.Windows.Forms.Button IDC_REMINDER_BUTTON;
		/// <summary>
		/// This mirrors the list's Sorting after each header click and is handed to each new
		/// ListViewSorter.
		/// </summary>
		private System.Windows.Forms.SortOrder sortOrder;
		public ActivityTransactionTypes(QBActivityPlugin pParent)
		{
			this.pParent = pParent;
			InitializeComponent();
			// The constructor adds this help handler and Dispose removes it.
			this.HelpRequested += new HelpEventHandler(this.ManageScheduling_HelpRequested);
			iSortColumn = 0;
			sortOrder = SortOrder.Ascending;
			this.StartPosition = FormStartPosition.CenterScreen;
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				this.HelpRequested -= new HelpEventHandler(this.ManageScheduling_HelpRequested);
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ActivityTransactionTypes));
			this.IDC_LabelTypesA = new System.Windows.Forms.Label();
			this.IDC_LabelTypesB = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.IDC_TransactionTypesListView = new System.Windows.Forms.ListView();
			this.IDC_EditButton = new System.Windows.Forms.Button();
			this.IDC_CloseButton = new System.Windows.Forms.Button();
			this.IDC_REMINDER_BUTTON = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// IDC_LabelTypesA
			// 
			this.IDC_LabelTypesA.AccessibleDescription = resources.GetString("IDC_LabelTypesA.AccessibleDescription");
			this.IDC_LabelTypesA.AccessibleName = resources.GetString("IDC_LabelTypesA.AccessibleName");
			this.IDC_LabelTypesA.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("IDC_LabelTypesA.Anchor")));
			this.IDC_LabelTypesA.AutoSize = ((bool)(resources.GetObject("IDC_LabelTypesA.AutoSize")));
			this.IDC_LabelTypesA.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("IDC_LabelTypesA.Dock")));
			this.IDC_LabelTypesA.Enabled = ((bool)(resources.GetObject("IDC_LabelTypesA.Enabled")));
			this.IDC_LabelTypesA.Font = ((System.Drawing.Font)(resources.GetObject("IDC_LabelTypesA.Font")));
			this.IDC_LabelTypesA.Image = ((System.Drawing.Image)(resources.GetObject("IDC_LabelTypesA.Image")));
			this.IDC_LabelTypesA.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_LabelTypesA.ImageAlign")));
			this.IDC_LabelTypesA.ImageIndex = ((int)(resources.GetObject("IDC_LabelTypesA.ImageIndex")));
			this.IDC_LabelTypesA.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("IDC_LabelTypesA.ImeMode")));
			this.IDC_LabelTypesA.Location = ((System.Drawing.Point)(resources.GetObject("IDC_LabelTypesA.Location")));
			this.IDC_LabelTypesA.Name = "IDC_LabelTypesA";
			this.IDC_LabelTypesA.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("IDC_LabelTypesA.RightToLeft")));
			this.IDC_LabelTypesA.Size = ((System.Drawing.Size)(resources.GetObject("IDC_LabelTypesA.Size")));
			this.IDC_LabelTypesA.TabIndex = ((int)(resources.GetObject("IDC_LabelTypesA.TabIndex")));
			this.IDC_LabelTypesA.Text = resources.GetString("IDC_LabelTypesA.Text");
			this.IDC_LabelTypesA.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_LabelTypesA.TextAlign")));
			this.IDC_LabelTypesA.Visible = ((bool)(resources.GetObject("IDC_LabelTypesA.Visible")));
			// 
			// IDC_LabelTypesB
			// 
			this.IDC_LabelTypesB.AccessibleDescription = resources.GetString("IDC_LabelTypesB.AccessibleDescription");
			this.IDC_LabelTypesB.AccessibleName = resources.GetString("IDC_LabelTypesB.AccessibleName");
			this.IDC_LabelTypesB.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("IDC_LabelTypesB.Anchor")));
			this.IDC_LabelTypesB.AutoSize = ((bool)(resources.GetObject("IDC_LabelTypesB.AutoSize")));
			this.IDC_LabelTypesB.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("IDC_LabelTypesB.Dock")));
			this.IDC_LabelTypesB.Enabled = ((bool)(resources.GetObject("IDC_LabelTypesB.Enabled")));
			this.IDC_LabelTypesB.Font = ((System.Drawing.Font)(resources.GetObject("IDC_LabelTypesB.Font")));
			this.IDC_LabelTypesB.Image = ((System.Drawing.Image)(resources.GetObject("IDC_LabelTypesB.Image")));
			this.IDC_LabelTypesB.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_LabelTypesB.ImageAlign")));
			this.IDC_LabelTypesB.ImageIndex = ((int)(resources.GetObject("IDC_LabelTypesB.ImageIndex")));
			this.IDC_LabelTypesB.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("IDC_LabelTypesB.ImeMode")));
			this.IDC_LabelTypesB.Location = ((System.Drawing.Point)(resources.GetObject("IDC_LabelTypesB.Location")));
			this.IDC_LabelTypesB.Name = "IDC_LabelTypesB";
			this.IDC_LabelTypesB.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("IDC_LabelTypesB.RightToLeft")));
			this.IDC_LabelTypesB.Size = ((System.Drawing.Size)(resources.GetObject("IDC_LabelTypesB.Size")));
			this.IDC_LabelTypesB.TabIndex = ((int)(resources.GetObject("IDC_LabelTypesB.TabIndex")));
			this.IDC_LabelTypesB.Text = resources.GetString("IDC_LabelTypesB.Text");
			this.IDC_LabelTypesB.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_LabelTypesB.TextAlign")));
			this.IDC_LabelTypesB.Visible = ((bool)(resources.GetObject("IDC_LabelTypesB.Visible")));
			// 
			// groupBox1
			// 
			this.groupBox1.AccessibleDescription = resources.GetString("groupBox1.AccessibleDescription");
			this.groupBox1.AccessibleName = resources.GetString("groupBox1.AccessibleName");
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBox1.Anchor")));
			this.groupBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox1.BackgroundImage")));
			this.groupBox1.Controls.Add(this.IDC_TransactionTypesListView);
			this.groupBox1.Controls.Add(this.IDC_EditButton);
			this.groupBox1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBox1.Dock")));
			this.groupBox1.Enabled = ((bool)(resources.GetObject("groupBox1.Enabled")));
			this.groupBox1.Font = ((System.Drawing.Font)(resources.GetObject("groupBox1.Font")));
			this.groupBox1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBox1.ImeMode")));
			this.groupBox1.Location = ((System.Drawing.Point)(resources.GetObject("groupBox1.Location")));
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBox1.RightToLeft")));
			this.groupBox1.Size = ((System.Drawing.Size)(resources.GetObject("groupBox1.Size")));
			this.groupBox1.TabIndex = ((int)(resources.GetObject("groupBox1.TabIndex")));
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = resources.GetString("groupBox1.Text");
			this.groupBox1.Visible = ((bool)(resources.GetObject("groupBox1.Visible")));
			// 
			// IDC_TransactionTypesListView
			// 
			this.IDC_TransactionTypesListView.AccessibleDescription = resources.GetString("IDC_TransactionTypesListView.AccessibleDescription");
			this.IDC_TransactionTypesListView.AccessibleName = resources.GetString("IDC_TransactionTypesListView.AccessibleName");
			this.IDC_TransactionTypesListView.Alignment = ((System.Windows.Forms.ListViewAlignment)(resources.GetObject("IDC_TransactionTypesListView.Alignment")));
			this.IDC_TransactionTypesListView.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("IDC_TransactionTypesListView.Anchor")));
			this.IDC_TransactionTypesListView.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("IDC_TransactionTypesListView.BackgroundImage")));
			this.IDC_TransactionTypesListView.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("IDC_TransactionTypesListView.Dock")));
			this.IDC_TransactionTypesListView.Enabled = ((bool)(resources.GetObject("IDC_TransactionTypesListView.Enabled")));
			this.IDC_TransactionTypesListView.Font = ((System.Drawing.Font)(resources.GetObject("IDC_TransactionTypesListView.Font")));
			this.IDC_TransactionTypesListView.FullRowSelect = true;
			this.IDC_TransactionTypesListView.GridLines = true;
			this.IDC_TransactionTypesListView.HideSelection = false;
			this.IDC_TransactionTypesListView.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("IDC_TransactionTypesListView.ImeMode")));
			this.IDC_TransactionTypesListView.LabelWrap = ((bool)(resources.GetObject("IDC_TransactionTypesListView.LabelWrap")));
			this.IDC_TransactionTypesListView.Location = ((System.Drawing.Point)(resources.GetObject("IDC_TransactionTypesListView.Location")));
			this.IDC_TransactionTypesListView.MultiSelect = false;
			this.IDC_TransactionTypesListView.Name = "IDC_TransactionTypesListView";
			this.IDC_TransactionTypesListView.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("IDC_TransactionTypesListView.RightToLeft")));
			this.IDC_TransactionTypesListView.Size = ((System.Drawing.Size)(resources.GetObject("IDC_TransactionTypesListView.Size")));
			this.IDC_TransactionTypesListView.TabIndex = ((int)(resources.GetObject("IDC_TransactionTypesListView.TabIndex")));
			this.IDC_TransactionTypesListView.Text = resources.GetString("IDC_TransactionTypesListView.Text");
			this.IDC_TransactionTypesListView.View = System.Windows.Forms.View.Details;
			this.IDC_TransactionTypesListView.Visible = ((bool)(resources.GetObject("IDC_TransactionTypesListView.Visible")));
			// 
			// IDC_EditButton
			// 
			this.IDC_EditButton.AccessibleDescription = resources.GetString("IDC_EditButton.AccessibleDescription");
			this.IDC_EditButton.AccessibleName = resources.GetString("IDC_EditButton.AccessibleName");
			this.IDC_EditButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("IDC_EditButton.Anchor")));
			this.IDC_EditButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("IDC_EditButton.BackgroundImage")));
			this.IDC_EditButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("IDC_EditButton.Dock")));
			this.IDC_EditButton.Enabled = ((bool)(resources.GetObject("IDC_EditButton.Enabled")));
			this.IDC_EditButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("IDC_EditButton.FlatStyle")));
			this.IDC_EditButton.Font = ((System.Drawing.Font)(resources.GetObject("IDC_EditButton.Font")));
			this.IDC_EditButton.Image = ((System.Drawing.Image)(resources.GetObject("IDC_EditButton.Image")));
			this.IDC_EditButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_EditButton.ImageAlign")));
			this.IDC_EditButton.ImageIndex = ((int)(resources.GetObject("IDC_EditButton.ImageIndex")));
			this.IDC_EditButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("IDC_EditButton.ImeMode")));
			this.IDC_EditButton.Location = ((System.Drawing.Point)(resources.GetObject("IDC_EditButton.Location")));
			this.IDC_EditButton.Name = "IDC_EditButton";
			this.IDC_EditButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("IDC_EditButton.RightToLeft")));
			this.IDC_EditButton.Size = ((System.Drawing.Size)(resources.GetObject("IDC_EditButton.Size")));
			this.IDC_EditButton.TabIndex = ((int)(resources.GetObject("IDC_EditButton.TabIndex")));
			this.IDC_EditButton.Text = resources.GetString("IDC_EditButton.Text");
			this.IDC_EditButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_EditButton.TextAlign")));
			this.IDC_EditButton.Visible = ((bool)(resources.GetObject("IDC_EditButton.Visible")));
			this.IDC_EditButton.Click += new System.EventHandler(this.IDC_EditButton_Click);
			// 
			// IDC_CloseButton
			// 
			this.IDC_CloseButton.AccessibleDescription = resources.GetString("IDC_CloseButton.AccessibleDescription");
			this.IDC_CloseButton.AccessibleName = resources.GetString("IDC_CloseButton.AccessibleName");
			this.IDC_CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("IDC_CloseButton.Anchor")));
			this.IDC_CloseButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("IDC_CloseButton.BackgroundImage")));
			this.IDC_CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.IDC_CloseButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("IDC_CloseButton.Dock")));
			this.IDC_CloseButton.Enabled = ((bool)(resources.GetObject("IDC_CloseButton.Enabled")));
			this.IDC_CloseButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("IDC_CloseButton.FlatStyle")));
			this.IDC_CloseButton.Font = ((System.Drawing.Font)(resources.GetObject("IDC_CloseButton.Font")));
			this.IDC_CloseButton.Image = ((System.Drawing.Image)(resources.GetObject("IDC_CloseButton.Image")));
			this.IDC_CloseButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_CloseButton.ImageAlign")));
			this.IDC_CloseButton.ImageIndex = ((int)(resources.GetObject("IDC_CloseButton.ImageIndex")));
			this.IDC_CloseButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("IDC_CloseButton.ImeMode")));
			this.IDC_CloseButton.Location = ((System.Drawing.Point)(resources.GetObject("IDC_CloseButton.Location")));
			this.IDC_CloseButton.Name = "IDC_CloseButton";
			this.IDC_CloseButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("IDC_CloseButton.RightToLeft")));
			this.IDC_CloseButton.Size = ((System.Drawing.Size)(resources.GetObject("IDC_CloseButton.Size")));
			this.IDC_CloseButton.TabIndex = ((int)(resources.GetObject("IDC_CloseButton.TabIndex")));
			this.IDC_CloseButton.Text = resources.GetString("IDC_CloseButton.Text");
			this.IDC_CloseButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_CloseButton.TextAlign")));
			this.IDC_CloseButton.Visible = ((bool)(resources.GetObject("IDC_CloseButton.Visible")));
			this.IDC_CloseButton.Click += new System.EventHandler(this.IDC_CloseButton_Click);
			// 
			// IDC_REMINDER_BUTTON
			// 
			this.IDC_REMINDER_BUTTON.AccessibleDescription = resources.GetString("IDC_REMINDER_BUTTON.AccessibleDescription");
			this.IDC_REMINDER_BUTTON.AccessibleName = resources.GetString("IDC_REMINDER_BUTTON.AccessibleName");
			this.IDC_REMINDER_BUTTON.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("IDC_REMINDER_BUTTON.Anchor")));
			this.IDC_REMINDER_BUTTON.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("IDC_REMINDER_BUTTON.BackgroundImage")));
			this.IDC_REMINDER_BUTTON.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("IDC_REMINDER_BUTTON.Dock")));
			this.IDC_REMINDER_BUTTON.Enabled = ((bool)(resources.GetObject("IDC_REMINDER_BUTTON.Enabled")));
			this.IDC_REMINDER_BUTTON.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("IDC_REMINDER_BUTTON.FlatStyle")));
			this.IDC_REMINDER_BUTTON.Font = ((System.Drawing.Font)(resources.GetObject("IDC_REMINDER_BUTTON.Font")));
			this.IDC_REMINDER_BUTTON.Image = ((System.Drawing.Image)(resources.GetObject("IDC_REMINDER_BUTTON.Image")));
			this.IDC_REMINDER_BUTTON.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_REMINDER_BUTTON.ImageAlign")));
			this.IDC_REMINDER_BUTTON.ImageIndex = ((int)(resources.GetObject("IDC_REMINDER_BUTTON.ImageIndex")));
			this.IDC_REMINDER_BUTTON.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("IDC_REMINDER_BUTTON.ImeMode")));
			this.IDC_REMINDER_BUTTON.Location = ((System.Drawing.Point)(resources.GetObject("IDC_REMINDER_BUTTON.Location")));
			this.IDC_REMINDER_BUTTON.Name = "IDC_REMINDER_BUTTON";
			this.IDC_REMINDER_BUTTON.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("IDC_REMINDER_BUTTON.RightToLeft")));
			this.IDC_REMINDER_BUTTON.Size = ((System.Drawing.Size)(resources.GetObject("IDC_REMINDER_BUTTON.Size")));
			this.IDC_REMINDER_BUTTON.TabIndex = ((int)(resources.GetObject("IDC_REMINDER_BUTTON.TabIndex")));
			this.IDC_REMINDER_BUTTON.Text = resources.GetString("IDC_REMINDER_BUTTON.Text");
			this.IDC_REMINDER_BUTTON.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("IDC_REMINDER_BUTTON.TextAlign")));
			this.IDC_REMINDER_BUTTON.Visible = ((bool)(resources.GetObject("IDC_REMINDER_BUTTON.Visible")));
			this.IDC_REMINDER_BUTTON.Click += new System.EventHandler(this.IDC_REMINDER_BUTTON_Click);
			// 
			// ActivityTransactionTypes
			// 
			this.AcceptButton = this.IDC_EditButton;
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.IDC_CloseButton;
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.IDC_REMINDER_BUTTON);
			this.Controls.Add(this.IDC_CloseButton);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.IDC_LabelTypesB);
			this.Controls.Add(this.IDC_LabelTypesA);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "ActivityTransactionTypes";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.Load += new System.EventHandler(this.ActivityTransactionTypes_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private void ActivityTransactionTypes_Load(object sender, System.EventArgs e)
		{
			// Headers are added before rows. BeginUpdate and EndUpdate stop the list from
			// repainting once per added item.
			InitializeListViewHeaders();
			//set ListView attributes...
			this.IDC_TransactionTypesListView.BeginUpdate();
			PopulateListView();
			this.IDC_TransactionTypesListView.EndUpdate();
			// Select the first item
			if (this.IDC_TransactionTypesListView.Items.Count > 0)
			{
				// Selecting the first row lets Enter (the Edit AcceptButton) act at once. With no
				// rows nothing is selected, and Edit does nothing.
				this.IDC_TransactionTypesListView.Items[0].Selected = true;
				this.IDC_TransactionTypesListView.Items[0].Focused = true;
			}
		}

		/// <summary>
		/// Adds the two headers, splitting the control width minus 4 border pixels evenly between
		/// them. For example, a width of 404 gives two columns of 200. This also runs after every
		/// successful edit, because ListView.Clear removes the columns as well as the items.
		/// </summary>
		private void InitializeListViewHeaders()
		{
			//Set ListView Headers...
			IDC_TransactionTypesListView.HeaderStyle = ColumnHeaderStyle.Clickable;
			// 2 for the border of the List View
			// 2 for the border of the view
			int iWidth = ((IDC_TransactionTypesListView.Width - 4) / 2);
			IDC_TransactionTypesListView.GridLines = true;
			// After every rebuild this resets the order to ascending, while iSortColumn keeps the
			// last clicked column.
			IDC_TransactionTypesListView.Sorting = SortOrder.Ascending;

			// Each handler is removed before it is added, so repeated calls leave exactly one
			// subscription. Without this, each edit would add another handler, and one
			// double-click would open the dialog several times.
			IDC_TransactionTypesListView.ColumnClick -= new ColumnClickEventHandler(OnColumnHeaderClick);
			IDC_TransactionTypesListView.DoubleClick -= new EventHandler(IDC_TransactionTypesListView_DoubleClick);
			IDC_TransactionTypesListView.ColumnClick += new ColumnClickEventHandler(OnColumnHeaderClick);
			IDC_TransactionTypesListView.DoubleClick += new EventHandler(IDC_TransactionTypesListView_DoubleClick);

			ColumnHeader list1 = new ColumnHeader();
			list1.Text = pParent.Resources.GetString("TransactionTypeHeaderA");
			list1.TextAlign = HorizontalAlignment.Center;
			list1.Width = iWidth;
			ColumnHeader list2 = new ColumnHeader();
			list2.Text = pParent.Resources.GetString("TransactionTypeHeaderB");
			list2.TextAlign = HorizontalAlignment.Center;
			list2.Width = iWidth;

			IDC_TransactionTypesListView.Columns.Add(list1);
			IDC_TransactionTypesListView.Columns.Add(list2);

		}

		private void PopulateListView()
		{
			// The parent's list is read directly. foreach casts each element to Activity, so an
			// element of another type throws InvalidCastException.
			ArrayList ts = pParent.Activities;
			// Rows are added while Sorting is set, so they are placed in sorted order rather than
			// in the order of the parent's list.
			foreach( Activity type in ts)
				this.IDC_TransactionTypesListView.Items.Add(new ActivityListViewItem(type));
		}

		/// <summary>
		/// A header that differs from the last one sorts ascending. Clicking the same header again
		/// alternates between ascending and descending.
		/// </summary>
		private void OnColumnHeaderClick(object sender, ColumnClickEventArgs e)
		{

			// For example, with the last click on column 0, clicking column 1 sorts ascending and
			// stores 1. Clicking column 1 again switches to descending.
			if (e.Column != iSortColumn)
			{
				iSortColumn = e.Column;
				IDC_TransactionTypesListView.Sorting = SortOrder.Ascending;
			}
			else
			{
				if (IDC_TransactionTypesListView.Sorting == SortOrder.Ascending)
					IDC_TransactionTypesListView.Sorting = SortOrder.Descending;
				else
					IDC_TransactionTypesListView.Sorting = SortOrder.Ascending;
			}
			sortOrder = IDC_TransactionTypesListView.Sorting;
			// Assigning a new comparer makes the ListView re-sort right away by the clicked column
			// in the chosen direction.
			IDC_TransactionTypesListView.ListViewItemSorter = new ListViewSorter(e.Column, sortOrder);
		}
		
		private void IDC_CloseButton_Click(object sender, System.EventArgs e)
		{
			// The close button is also the CancelButton and has DialogResult Cancel, so Escape
			// closes the form too.
			this.Close();
		}

		private void IDC_EditButton_Click(object sender, System.EventArgs e)
		{
			// MultiSelect is off, so at most one index is selected. With no selection the method
			// does nothing.
			if (this.IDC_TransactionTypesListView.SelectedIndices.Count == 0)
				return;
			// The index is passed along, but OnEditTransaction reads the selected item itself.
			OnEditTransaction(this.IDC_TransactionTypesListView.SelectedIndices[0]);
		}

		private void IDC_TransactionTypesListView_DoubleClick(object sender, System.EventArgs e)
		{
			if (this.IDC_TransactionTypesListView.SelectedIndices.Count == 0)
				return;
			// A double-click follows the same path as the Edit button, including the check for an
			// empty selection.
			OnEditTransaction(this.IDC_TransactionTypesListView.SelectedIndices[0]);
		}

		private void OnEditTransaction(int iItem)
		{
			// The activity comes from the selected item itself, not from iItem. After the rebuild
			// the row holding the same activity is reselected.
			ActivityListViewItem item = (ActivityListViewItem) IDC_TransactionTypesListView.SelectedItems[0];
			Activity type = item.Activity; 
			// The dialog receives the Activity by reference. The list is rebuilt only on OK, so
			// any changes it makes appear only then.
			ActivitySchedulingOptions dlg = new ActivitySchedulingOptions(pParent , ref type);

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// Repopulate the list of transactions
				this.IDC_TransactionTypesListView.BeginUpdate();
				// Clear removes the columns as well as the items, which is why the headers are
				// rebuilt on the next line.
				this.IDC_TransactionTypesListView.Clear();
				InitializeListViewHeaders();
				PopulateListView();
				foreach (ActivityListViewItem lvi in this.IDC_TransactionTypesListView.Items)
				{
					// The row whose item holds the activity edited before is reselected, so a
					// following Edit or Enter acts on it again.
					if (lvi.Activity == item.Activity)
					{
						lvi.Selected = true;
						lvi.Focused = true;
					}
				}
				this.IDC_TransactionTypesListView.EndUpdate();
			}
			// The dialog is disposed whether it returned OK or not.
			dlg.Dispose();
		}


		private void IDC_REMINDER_BUTTON_Click(object sender, System.EventArgs e)
		{
			// The reminder dialog is shown modally. Its result is not used, and it is disposed
			// once it closes.
			ActivitySetReminder dlg = new ActivitySetReminder(pParent);
			dlg.ShowDialog();
			dlg.Dispose();
		}
		private void ManageScheduling_HelpRequested(object sender, HelpEventArgs hlpevent)

		{
			
		}
	}

	/// <summary>
	/// Orders ListView items by the text of one subitem column. String.Compare is culture-aware,
	/// and the result is negated for a descending sort. For example, "Bill" against "Invoice" gives
	/// a negative value, so "Bill" comes first when ascending and last when descending.
	/// </summary>
	internal class ListViewSorter: IComparer
	{

		/// <summary>
		/// This indexes SubItems. Column 0 is the item's own text, and a column past the last
		/// subitem throws.
		/// </summary>
		private int iColumn;
		private SortOrder sortOrder;
		public ListViewSorter(int iColumn, SortOrder sortOdrer)
		{
			this.iColumn = iColumn;
			this.sortOrder = sortOdrer;
		}

		public int Compare(object a, object b)
		{
			int iComp = string.Compare(((ListViewItem)a).SubItems[iColumn].Text, ((ListViewItem)b).SubItems[iColumn].Text);
			// Any order other than Descending, including None, leaves the comparison ascending.
			if (sortOrder == SortOrder.Descending)
				iComp *= -1;
			return iComp;
		}
	}

}
