/*
 * Shows linked records in a fixed dialog, with one tab per summary record type and a DataGridView
 * for each tab supplied by LinkedSummaryDataManager. On load, the form asks the
 * BusinessLinkManager for the current connector's record types, adds Customers and Vendors when
 * they are absent, and builds the tabs in that order. Tab events and Print look up recordTypes by
 * the selected tab index, so tab order and array order must match. The count label is rewritten
 * from a format string captured once at load.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using Act.Framework;
using Act.Framework.BusinessLink;

namespace ERPAdaptor {
	public class LinkedContacts : Form {
		private ERPAdaptor ERPAdaptor;
		private BusinessLinkManager blm;
		private System.Resources.ResourceManager rm;
		private Guid BOID;
		private LinkedSummaryDataManager dataManager;
		private DataGridView gridView;
		private SummaryRecordType[] recordTypes;
		/// <summary>
		/// Holds the designer's label text, used as a format template filled with a tab caption and
		/// a row count.
		/// </summary>
		private string sCountLabelText = string.Empty;
		#region Controls
		private System.ComponentModel.IContainer components = null;
		private Button IDC_Close = null;
		private TabControl IDC_RecordsTab;
		private TabPage tabPage1;
		private Label IDC_CountLabel;
		private Button IDC_Print;
		#endregion

		public LinkedContacts(ERPAdaptor ERPAdaptor) {
			// sets up the Window
			InitializeComponent();
			this.ERPAdaptor = ERPAdaptor;
			this.rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
			this.BOID = ERPAdaptor.CurrentConnector.EntityID;
		}

		private void LinkedContacts_Load(object sender, EventArgs e) {
			this.blm = ERPAdaptor.ActApp.ActFramework.BusinessLinkManager;
			this.recordTypes = this.blm.GetLinkRecordSummaryTypes((Act.Framework.BusinessLink.LinkConnector.BaseConnector)ERPAdaptor.CurrentConnector.Connector);
			// This must be captured before LoadTabs formats the label, or later formats would
			// start from already formatted text.
			sCountLabelText = this.IDC_CountLabel.Text;

			bool hasContacts = false;
			bool hasVendors = false;
			List<SummaryRecordType> typeList = new List<SummaryRecordType>(this.recordTypes);
			foreach (SummaryRecordType x in typeList) {
				if (x.BackOfficeType == "Customers") {
					hasContacts = true;
				}
				if (x.BackOfficeType == "Vendors") {
					hasVendors = true;
				}
			}
			// Fallback types with an empty Guid ensure a Customers tab and a Vendors tab always
			// exist.
			if (!hasContacts) {
				typeList.Add(new SummaryRecordType("Customers", "CONTACT", System.Guid.Empty));
			}
			if (!hasVendors) {
				typeList.Add(new SummaryRecordType("Vendors", "CONTACT", System.Guid.Empty));
			}
			// The array is replaced so that its indices line up with the tab pages created next.
			this.recordTypes = typeList.ToArray();

			LoadTabs(this.recordTypes);
		}

		/// <summary>
		/// load tabs
		/// </summary>
		private void LoadTabs(SummaryRecordType[] recordTypes) {
			System.Collections.ArrayList vNames = blm.GetVirtualColumnNames(BOID);

			this.dataManager = new LinkedSummaryDataManager(this, this.BOID, this.ERPAdaptor.ActApp, vNames);

			int tabIndex = 0;
			TabPage aTabPage;
			foreach (SummaryRecordType aType in recordTypes) {
				// The first type reuses the designer's tabPage1 and the rest get new pages; a
				// CONTACT/Customers type gets the caption "Contacts/Customers".
				if (tabIndex == 0) {
					aTabPage = this.IDC_RecordsTab.TabPages[tabIndex++];
					aTabPage.Text = this.GetMangledFrontOfficeName(aType.FrontOfficeType) + "/" + aType.BackOfficeType;
				} else {
					this.IDC_RecordsTab.TabPages.Add(this.GetMangledFrontOfficeName(aType.FrontOfficeType) + "/" + aType.BackOfficeType);
					aTabPage = this.IDC_RecordsTab.TabPages[tabIndex++];
				}
				this.dataManager.Add(aType.BackOfficeType);
				AddGridToTab(aType);
				// Set the initial count label.
				if (dataManager[recordTypes[0]] != null) {
					this.IDC_CountLabel.Text = string.Format(sCountLabelText, this.IDC_RecordsTab.TabPages[0].Text, dataManager[recordTypes[0]].RowCount);
				} else {
					this.IDC_CountLabel.Text = string.Format(sCountLabelText, this.IDC_RecordsTab.TabPages[0].Text, 0);
				}
			}
			// This runs once, after every back-office type has been registered.
			this.dataManager.LoadAllViews();
		}

		/// <summary>
		/// add grid from view
		/// </summary>
		private void AddGridToTab(SummaryRecordType aType) {
			ERPAdaptor.ActApp.ActFramework.SchemaMetaData.Reload(false);

			this.gridView = this.dataManager[aType];
			// A null grid leaves the gridView field null, and OnTabSelected then shows a count of
			// zero.
			if (this.gridView == null) {
				return;
			}
			TabPage aTabPage = this.IDC_RecordsTab.SelectedTab;
			// Check here to make sure the control isn't already added.
			if (aTabPage.Contains(gridView)) { gridView.Visible = true; return; }
			aTabPage.Controls.Add(this.gridView);
			this.gridView.Width = aTabPage.Width - 1;
			this.gridView.Height = aTabPage.Height - 35;
		}

		/// <summary>
		/// Any other name yields an empty string, giving a caption such as "/Customers".
		/// </summary>
		private string GetMangledFrontOfficeName(string name) {
			string manName = string.Empty;
			switch (name) {
				case "CONTACT":
					manName = "Contacts";
					break;
				case "COMPANY":
					manName = "Companies";
					break;
			}
			return manName;
		}
		/// <summary>
		/// Selecting fires before the index changes, so SelectedIndex still refers to the tab being
		/// left.
		/// </summary>
		private void SelectingTab(object sender, TabControlCancelEventArgs e) {
			AddGridToTab(this.recordTypes[this.IDC_RecordsTab.SelectedIndex]);
		}

		private void IDC_Close_Click(object sender, System.EventArgs e) {
			this.Close();
		}

		/// <summary>
		/// By the time this runs, SelectedIndex refers to the new tab, and AddGridToTab has just
		/// set gridView for the count.
		/// </summary>
		private void OnTabSelected(object sender, EventArgs e) {
			this.AddGridToTab(this.recordTypes[this.IDC_RecordsTab.SelectedIndex]);
			TabPage tabPage = this.IDC_RecordsTab.SelectedTab;
			if (gridView != null) {
				this.IDC_CountLabel.Text = string.Format(sCountLabelText, tabPage.Text, this.gridView.RowCount);
			} else {
				this.IDC_CountLabel.Text = string.Format(sCountLabelText, tabPage.Text, 0);
			}
		}

		//button to launch gridview printing
		private void IDC_Print_Click(object sender, EventArgs e) {
			TabPage tabPage = this.IDC_RecordsTab.SelectedTab;
			// The print title is the form caption followed by the tab caption.
			PrintDGV.Print_DataGridView(dataManager[recordTypes[this.IDC_RecordsTab.SelectedIndex]], this.Text + " " + tabPage.Text);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkedContacts));
			this.IDC_Close = new System.Windows.Forms.Button();
			this.IDC_RecordsTab = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.IDC_CountLabel = new System.Windows.Forms.Label();
			this.IDC_Print = new System.Windows.Forms.Button();
			this.IDC_RecordsTab.SuspendLayout();
			this.SuspendLayout();
			// 
			// IDC_Close
			// 
			resources.ApplyResources(this.IDC_Close, "IDC_Close");
			this.IDC_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.IDC_Close.Name = "IDC_Close";
			this.IDC_Close.UseVisualStyleBackColor = true;
			this.IDC_Close.Click += new System.EventHandler(this.IDC_Close_Click);
			// 
			// IDC_RecordsTab
			// 
			resources.ApplyResources(this.IDC_RecordsTab, "IDC_RecordsTab");
			this.IDC_RecordsTab.Controls.Add(this.tabPage1);
			this.IDC_RecordsTab.Name = "IDC_RecordsTab";
			this.IDC_RecordsTab.SelectedIndex = 0;
			this.IDC_RecordsTab.Selecting += new TabControlCancelEventHandler(SelectingTab);
			this.IDC_RecordsTab.SelectedIndexChanged += new System.EventHandler(this.OnTabSelected);
			// 
			// tabPage1
			// 
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// IDC_CountLabel
			// 
			resources.ApplyResources(this.IDC_CountLabel, "IDC_CountLabel");
			this.IDC_CountLabel.Name = "IDC_CountLabel";
			// 
			// IDC_Print
			// 
			resources.ApplyResources(this.IDC_Print, "IDC_Print");
			this.IDC_Print.Name = "IDC_Print";
			this.IDC_Print.UseVisualStyleBackColor = true;
			this.IDC_Print.Click += new System.EventHandler(this.IDC_Print_Click);
			// 
			// LinkedContacts
			// 
			this.AcceptButton = this.IDC_Close;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.IDC_Close;
			this.Controls.Add(this.IDC_Print);
			this.Controls.Add(this.IDC_CountLabel);
			this.Controls.Add(this.IDC_RecordsTab);
			this.Controls.Add(this.IDC_Close);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LinkedContacts";
			this.Load += new System.EventHandler(this.LinkedContacts_Load);
			this.IDC_RecordsTab.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
