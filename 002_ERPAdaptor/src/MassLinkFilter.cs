/*
 * Collects which fields bulk matching should compare: one checkbox per contact or company field,
 * all checked by default. Load resets a static Hashtable so that every FilterEnum key is true. OK
 * writes false for each unchecked box, then closes with DialogResult.OK. Cancel leaves the table
 * as Load reset it. Callers read the result through Filters after the dialog closes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

using ERPAdaptor;

namespace ERPAdaptor
{
    public class MassLinkFilter : System.Windows.Forms.Form
    {
        /// <summary>
        /// Static, so all instances share one table, and Filters returns whatever the latest Load
        /// and OK left there. It is null until some instance has loaded.
        /// </summary>
        private static Hashtable filterHashtable;
        private System.Windows.Forms.Label IDC_DefinitionLabel;
        private System.Windows.Forms.GroupBox ContactMatchGroupBox;
        private System.Windows.Forms.CheckBox IDC_ContactPhoneNumber;
        private System.Windows.Forms.CheckBox IDC_ContactCompany;
        private System.Windows.Forms.CheckBox IDC_ContactFullName;
        private System.Windows.Forms.GroupBox IDC_CompanyGroupBox;
        private System.Windows.Forms.CheckBox IDC_CompanyPhoneNumber;
        private System.Windows.Forms.CheckBox IDC_CompanyName;
        private System.Windows.Forms.Button IDC_Cancel;
        private System.Windows.Forms.Button IDC_OK;
        private ResourceManager rm;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Returns the shared table itself, keyed by FilterEnum with boxed Boolean values.
        /// </summary>
        public Hashtable Filters
        {
            get
            {
                return filterHashtable;
            }
        }

        #region Constructors/Destructors
        public MassLinkFilter()
        {
            InitializeComponent();
            rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());
        }
        #endregion

        #region Widget Action Handlers
        private void IDC_Cancel_Click(object sender, System.EventArgs e)
        {
            // Callers must check this result to tell a cancelled choice apart, because the table
            // then still holds all true.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void IDC_OK_Click(object sender, System.EventArgs e)
        {
            SetFilterHash();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void MassLinkFilter_Load(object sender, System.EventArgs e)
        {
            IDC_DefinitionLabel.Text = ERPAdaptor.Instance().BrandingManager.OemBrandString(IDC_DefinitionLabel.Text);
            // Rebuilds the table on every load, so choices from an earlier OK do not carry over.
            InitFilterHash();
        }
        #endregion

        #region Utility
        private void InitFilterHash()
        {
            filterHashtable = new Hashtable();
            // All five keys start true, matching the checkboxes that the designer sets checked.
            filterHashtable.Add(FilterEnum.CONTACT_FULLNAME, true);
            filterHashtable.Add(FilterEnum.CONTACT_COMPANY, true);
            filterHashtable.Add(FilterEnum.CONTACT_PHONE, true);
            filterHashtable.Add(FilterEnum.COMPANY_COMPANY, true);
            filterHashtable.Add(FilterEnum.COMPANY_PHONE, true);
        }

        /// <summary>
        /// Only writes false. Boxes that stay checked keep the true from InitFilterHash, which is
        /// why Load must run before OK. Example: unchecking only the company phone box leaves four
        /// entries true and COMPANY_PHONE false.
        /// </summary>
        private void SetFilterHash()
        {
            if (!IDC_ContactFullName.Checked)
                filterHashtable[FilterEnum.CONTACT_FULLNAME] = false;

            if (!IDC_ContactCompany.Checked)
                filterHashtable[FilterEnum.CONTACT_COMPANY] = false;

            if (!IDC_ContactPhoneNumber.Checked)
                filterHashtable[FilterEnum.CONTACT_PHONE] = false;

            if (!IDC_CompanyName.Checked)
                filterHashtable[FilterEnum.COMPANY_COMPANY] = false;

            if (!IDC_CompanyPhoneNumber.Checked)
                filterHashtable[FilterEnum.COMPANY_PHONE] = false;

        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MassLinkFilter));
            this.IDC_DefinitionLabel = new System.Windows.Forms.Label();
            this.ContactMatchGroupBox = new System.Windows.Forms.GroupBox();
            this.IDC_ContactPhoneNumber = new System.Windows.Forms.CheckBox();
            this.IDC_ContactCompany = new System.Windows.Forms.CheckBox();
            this.IDC_ContactFullName = new System.Windows.Forms.CheckBox();
            this.IDC_CompanyGroupBox = new System.Windows.Forms.GroupBox();
            this.IDC_CompanyPhoneNumber = new System.Windows.Forms.CheckBox();
            this.IDC_CompanyName = new System.Windows.Forms.CheckBox();
            this.IDC_Cancel = new System.Windows.Forms.Button();
            this.IDC_OK = new System.Windows.Forms.Button();
            this.ContactMatchGroupBox.SuspendLayout();
            this.IDC_CompanyGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // IDC_DefinitionLabel
            // 
            resources.ApplyResources(this.IDC_DefinitionLabel, "IDC_DefinitionLabel");
            this.IDC_DefinitionLabel.Name = "IDC_DefinitionLabel";
            this.IDC_DefinitionLabel.UseCompatibleTextRendering = true;
            // 
            // ContactMatchGroupBox
            // 
            this.ContactMatchGroupBox.Controls.Add(this.IDC_ContactPhoneNumber);
            this.ContactMatchGroupBox.Controls.Add(this.IDC_ContactCompany);
            this.ContactMatchGroupBox.Controls.Add(this.IDC_ContactFullName);
            resources.ApplyResources(this.ContactMatchGroupBox, "ContactMatchGroupBox");
            this.ContactMatchGroupBox.Name = "ContactMatchGroupBox";
            this.ContactMatchGroupBox.TabStop = false;
            // 
            // IDC_ContactPhoneNumber
            // 
            resources.ApplyResources(this.IDC_ContactPhoneNumber, "IDC_ContactPhoneNumber");
            this.IDC_ContactPhoneNumber.Checked = true;
            this.IDC_ContactPhoneNumber.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IDC_ContactPhoneNumber.Name = "IDC_ContactPhoneNumber";
            this.IDC_ContactPhoneNumber.UseVisualStyleBackColor = true;
            // 
            // IDC_ContactCompany
            // 
            resources.ApplyResources(this.IDC_ContactCompany, "IDC_ContactCompany");
            this.IDC_ContactCompany.Checked = true;
            this.IDC_ContactCompany.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IDC_ContactCompany.Name = "IDC_ContactCompany";
            this.IDC_ContactCompany.UseVisualStyleBackColor = true;
            // 
            // IDC_ContactFullName
            // 
            resources.ApplyResources(this.IDC_ContactFullName, "IDC_ContactFullName");
            this.IDC_ContactFullName.Checked = true;
            this.IDC_ContactFullName.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IDC_ContactFullName.Name = "IDC_ContactFullName";
            this.IDC_ContactFullName.UseVisualStyleBackColor = true;
            // 
            // IDC_CompanyGroupBox
            // 
            this.IDC_CompanyGroupBox.Controls.Add(this.IDC_CompanyPhoneNumber);
            this.IDC_CompanyGroupBox.Controls.Add(this.IDC_CompanyName);
            resources.ApplyResources(this.IDC_CompanyGroupBox, "IDC_CompanyGroupBox");
            this.IDC_CompanyGroupBox.Name = "IDC_CompanyGroupBox";
            this.IDC_CompanyGroupBox.TabStop = false;
            // 
            // IDC_CompanyPhoneNumber
            // 
            resources.ApplyResources(this.IDC_CompanyPhoneNumber, "IDC_CompanyPhoneNumber");
            this.IDC_CompanyPhoneNumber.Checked = true;
            this.IDC_CompanyPhoneNumber.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IDC_CompanyPhoneNumber.Name = "IDC_CompanyPhoneNumber";
            this.IDC_CompanyPhoneNumber.UseVisualStyleBackColor = true;
            // 
            // IDC_CompanyName
            // 
            resources.ApplyResources(this.IDC_CompanyName, "IDC_CompanyName");
            this.IDC_CompanyName.Checked = true;
            this.IDC_CompanyName.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IDC_CompanyName.Name = "IDC_CompanyName";
            this.IDC_CompanyName.UseVisualStyleBackColor = true;
            // 
            // IDC_Cancel
            // 
            resources.ApplyResources(this.IDC_Cancel, "IDC_Cancel");
            this.IDC_Cancel.Name = "IDC_Cancel";
            this.IDC_Cancel.UseVisualStyleBackColor = true;
            this.IDC_Cancel.Click += new System.EventHandler(this.IDC_Cancel_Click);
            // 
            // IDC_OK
            // 
            resources.ApplyResources(this.IDC_OK, "IDC_OK");
            this.IDC_OK.Name = "IDC_OK";
            this.IDC_OK.UseVisualStyleBackColor = true;
            this.IDC_OK.Click += new System.EventHandler(this.IDC_OK_Click);
            // 
            // MassLinkFilter
            // 
            this.AcceptButton = this.IDC_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.IDC_Cancel;
            this.Controls.Add(this.IDC_OK);
            this.Controls.Add(this.IDC_Cancel);
            this.Controls.Add(this.IDC_CompanyGroupBox);
            this.Controls.Add(this.ContactMatchGroupBox);
            this.Controls.Add(this.IDC_DefinitionLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MassLinkFilter";
            this.Load += new System.EventHandler(this.MassLinkFilter_Load);
            this.ContactMatchGroupBox.ResumeLayout(false);
            this.ContactMatchGroupBox.PerformLayout();
            this.IDC_CompanyGroupBox.ResumeLayout(false);
            this.IDC_CompanyGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion




    }
}
