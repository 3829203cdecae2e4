/*
 * Lets the user pick a company file path and returns it through DatabaseName. The constructor
 * reads per-user registry values into a table that maps each full path to its file name. It binds
 * that table to the list box, which shows the file names and returns the paths, and then selects
 * the first entry or shows a fallback path. A caller sets DatabaseName before showing the form,
 * and the Shown handler reselects that path. OK stores the selected path and Cancel clears it.
 */
using System; 
using System.Collections;
using System.ComponentModel; 
using System.Drawing; 
using System.Windows.Forms; 
using Microsoft.Win32;

namespace QuickbooksConnector
{
	public class ModifyConnectionForm : Form
	{
        #region Fields (3)

        private string _databaseName = string.Empty;
		/// <summary>
		/// Keys are full paths and values are file names. The list box returns the key as
		/// SelectedValue and displays the value, so the key is what OK returns.
		/// </summary>
		private Hashtable _qbFilePaths;
		private string _qbPath = string.Empty;

        #endregion Fields

        #region Properties (1)

        public string DatabaseName
        {
            get 
            { 
                return _databaseName; 
            }

            set 
            {
                _databaseName = value; 
            }
        }

        #endregion Properties
        #region Controls and Components (9)

        private Button BrowseButton;
        private Button CxlButton;
        private ListBox CompaniesListBox;
        private System.ComponentModel.IContainer components;
        private Label FirstLabel;
        private Button OKButton;
        private Label LocationLabel;
        private Label LocationValueLabel;
        private Label SecondLabel;
        private System.Windows.Forms.OpenFileDialog openFileDialog;

        #endregion Controls and Components

        #region Constructors (1)

	    public ModifyConnectionForm()
		{ 
			InitializeComponent();
			// This path is only displayed, in the location label, when the registry yields no
			// entries.
			_qbPath = @"C:\Program Files\Intuit\QuickBooks\QBW32.EXE";
			_qbFilePaths = new Hashtable();
			
            // first load up anything from the registry.
            GetOpenedCompanies();
            // Each bound Hashtable item is a DictionaryEntry, whose Key and Value properties these
            // member names refer to.
            CompaniesListBox.ValueMember = "Key";
            CompaniesListBox.DisplayMember = "Value";

            BindingSource bs = new System.Windows.Forms.BindingSource();
            bs.DataSource = _qbFilePaths;
            CompaniesListBox.DataSource = bs;

            if (CompaniesListBox.Items.Count > 0)
            {
                // Selecting the first entry raises SelectedIndexChanged, which writes its path
                // into the location label.
                CompaniesListBox.SetSelected(0, true);    
            }
            else
            {
                LocationValueLabel.Text = _qbPath;
            }
        }

        #endregion Constructors
        #region Methods (8)

        // Private Methods (8) 

        private void GetOpenedCompanies()
        {
            RegistryKey baseRegKey = Registry.CurrentUser;
            // OpenSubKey returns null when the key is absent, and then the table stays empty.
            RegistryKey qbConnRegKey = baseRegKey.OpenSubKey(@"Software\Intuit\QuickBooksCommon\QBFinder");

            if (qbConnRegKey != null)
            {
                try
                {
                string[] valueNames = qbConnRegKey.GetValueNames();

                for (int i = 0; i < qbConnRegKey.ValueCount; i++)
                {
                    string path = (string)qbConnRegKey.GetValue(valueNames[i]);
                    // Text before the first pipe is taken as the path. For example, "C:\A\B.QBW|x"
                    // has its pipe at index 10, giving "c:\a\b.qbw". Values with no pipe, or with
                    // a pipe at index 0, are kept whole and are not lower-cased.
                    int index = path.IndexOf("|");

                    if (index > 0 && path.Length > index)
                    {
                        path = path.Substring(0, index).ToLower(); 
                    }

                    string fileName = GetFileNameFromPath(path);
                    
                    // Hashtable.Add throws on a duplicate key, so repeated paths are skipped.
                    if (!_qbFilePaths.ContainsKey(path))
                    {
                        _qbFilePaths.Add(path, fileName);
                    }
                }
                }
                finally
                {
                    qbConnRegKey.Close();
                }
            }
        }


        /// <summary>
        /// Handles cancel button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CxlButton_Click(object sender, EventArgs e)
        {
            // Clearing the name means a caller reading DatabaseName after Cancel gets an empty
            // string.
            _databaseName = string.Empty;
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Handles OK button click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, EventArgs e)
        {
            // The result is an empty string when nothing is selected. Setting DialogResult closes
            // the modal dialog.
            _databaseName = GetSelectedFilePath();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The designer hides the Browse button, so this handler only runs if the button is made
        /// visible.
        /// </summary>
        private void BrowseButton_Click(object sender, EventArgs e)
        {

            // pop up an 'Open' type browser to look for the qb file thats
            // been specified
           
            // first grab the path out of whats been selected so the browser
            // opens in that directory
            if (CompaniesListBox.Items.Count > 0)
            {
                openFileDialog.InitialDirectory = GetSelectedFilePath();
            }

            DialogResult result = openFileDialog.ShowDialog(this);

            if (result == DialogResult.OK && openFileDialog.FileName.Length > 0)
            {

                // The name is lower-cased so it matches registry keys stored in lower case and is
                // not added twice.
                string fileName = openFileDialog.FileName.ToLower();
                string fileDescription;

                // check to make sure the filename chosen isn't already in our 
                // list of opened companies
                if (!_qbFilePaths.ContainsKey(fileName))
                {
                    // take the filename - i.e. Big Company.QBW - and add it to our
                    // hash table with its path. We use the path as the key and the
                    // filename as the value.
                    fileDescription = GetFileNameFromPath(fileName);
                    _qbFilePaths.Add(fileName, fileDescription);
                }

                // now rebind the company list
                BindingSource bs = new System.Windows.Forms.BindingSource();
                bs.DataSource = _qbFilePaths;
                CompaniesListBox.DataSource = bs;
                CompaniesListBox.SelectedValue = fileName;

            }
        }

		/// <summary>
		/// takes the name of the company in the left panel and populates the right panel's label 
		/// with the full path to the qb data file
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CompaniesListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
            LocationValueLabel.Text = GetSelectedFilePath();
		}

        private string GetSelectedFilePath()
        {
            string filePath = string.Empty;

            // SelectedValue is null when no item is selected, which this check turns into an empty
            // string.
            if (!string.IsNullOrEmpty((string)CompaniesListBox.SelectedValue))
            {
                filePath = (string)CompaniesListBox.SelectedValue;
            }
            return filePath;
        }

        private string GetFileNameFromPath(string filePath)
        {
            string fileNameOut = string.Empty;
            // The name follows the last backslash or this platform's directory separator. With
            // neither, startIndex is 0 and the result is empty. For "c:\a\b.qbw" the last backslash
            // is at 4, startIndex is 5, and the result is "b.qbw". A trailing separator gives an
            // empty name.
            int startIndex = filePath.LastIndexOfAny(new char[] { '\\', System.IO.Path.DirectorySeparatorChar }) + 1;

            if (startIndex > 0 && filePath.Length >= startIndex)
            {
                fileNameOut = filePath.Substring(startIndex);
            }

            return fileNameOut;
        }

        private void CompaniesListBox_DoubleClick(object sender, EventArgs e)
        {
            // A double-click accepts the dialog with the clicked item, exactly as OK does.
            OKButton_Click(sender, e);
        }

        private void ModifyConnectionForm_Shown(object sender, EventArgs e)
        {
            // This runs after the constructor has selected the first entry, so a caller-supplied
            // path replaces that default selection.
            if (!string.IsNullOrEmpty(_databaseName))
            {
                CompaniesListBox.SelectedValue = _databaseName;
            }
        }

		#endregion Methods

        #region Windows Form Designer generated code

        /// <summary>
        /// Frees the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifyConnectionForm));
            this.FirstLabel = new System.Windows.Forms.Label();
            this.SecondLabel = new System.Windows.Forms.Label();
            this.CompaniesListBox = new System.Windows.Forms.ListBox();
            this.LocationLabel = new System.Windows.Forms.Label();
            this.LocationValueLabel = new System.Windows.Forms.Label();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.CxlButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // FirstLabel
            // 
            this.FirstLabel.AutoSize = true;
            this.FirstLabel.Location = new System.Drawing.Point(12, 9);
            this.FirstLabel.MaximumSize = new System.Drawing.Size(380, 0);
            this.FirstLabel.Name = "FirstLabel";
            this.FirstLabel.Size = new System.Drawing.Size(378, 26);
            this.FirstLabel.TabIndex = 0;
            this.FirstLabel.Text = "Select a QuickBooks company to link to this ACT! database. QuickBooks must be op" +
                "en before linking to a company.";
            // 
            // SecondLabel
            // 
            this.SecondLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SecondLabel.AutoSize = true;
            this.SecondLabel.Location = new System.Drawing.Point(12, 50);
            this.SecondLabel.MaximumSize = new System.Drawing.Size(380, 0);
            this.SecondLabel.Name = "SecondLabel";
            this.SecondLabel.Size = new System.Drawing.Size(380, 52);
            this.SecondLabel.TabIndex = 1;
            this.SecondLabel.Text = resources.GetString("SecondLabel.Text");
            // 
            // CompaniesListBox
            // 
            this.CompaniesListBox.FormattingEnabled = true;
            this.CompaniesListBox.Location = new System.Drawing.Point(15, 120);
            this.CompaniesListBox.Name = "CompaniesListBox";
            this.CompaniesListBox.Size = new System.Drawing.Size(377, 95);
            this.CompaniesListBox.TabIndex = 2;
            this.CompaniesListBox.DoubleClick += new System.EventHandler(this.CompaniesListBox_DoubleClick);
            this.CompaniesListBox.SelectedIndexChanged += new System.EventHandler(this.CompaniesListBox_SelectedIndexChanged);
            // 
            // LocationLabel
            // 
            this.LocationLabel.AutoSize = true;
            this.LocationLabel.Location = new System.Drawing.Point(12, 231);
            this.LocationLabel.Name = "LocationLabel";
            this.LocationLabel.Size = new System.Drawing.Size(51, 13);
            this.LocationLabel.TabIndex = 3;
            this.LocationLabel.Text = "Location:";
            // 
            // LocationValueLabel
            // 
            this.LocationValueLabel.AutoSize = true;
            this.LocationValueLabel.Location = new System.Drawing.Point(69, 231);
            this.LocationValueLabel.MaximumSize = new System.Drawing.Size(320, 39);
            this.LocationValueLabel.Name = "LocationValueLabel";
            this.LocationValueLabel.Size = new System.Drawing.Size(75, 13);
            this.LocationValueLabel.TabIndex = 4;
            this.LocationValueLabel.Text = "LocationValue";
            // 
            // BrowseButton
            // 
            this.BrowseButton.Location = new System.Drawing.Point(317, 288);
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.Size = new System.Drawing.Size(75, 23);
            this.BrowseButton.TabIndex = 5;
            this.BrowseButton.Text = "B&rowse...";
            this.BrowseButton.UseVisualStyleBackColor = true;
            this.BrowseButton.Visible = false;
            this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // CxlButton
            // 
            this.CxlButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CxlButton.Location = new System.Drawing.Point(317, 317);
            this.CxlButton.Name = "CxlButton";
            this.CxlButton.Size = new System.Drawing.Size(75, 23);
            this.CxlButton.TabIndex = 6;
            this.CxlButton.Text = "Cancel";
            this.CxlButton.UseVisualStyleBackColor = true;
            this.CxlButton.Click += new System.EventHandler(this.CxlButton_Click);
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(236, 317);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 7;
            this.OKButton.Text = "&OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Quickbooks files (*.qbw)|*.qbw||";
            // 
            // ModifyConnectionForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CxlButton;
            this.ClientSize = new System.Drawing.Size(412, 356);
            this.ControlBox = false;
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CxlButton);
            this.Controls.Add(this.BrowseButton);
            this.Controls.Add(this.LocationValueLabel);
            this.Controls.Add(this.LocationLabel);
            this.Controls.Add(this.CompaniesListBox);
            this.Controls.Add(this.SecondLabel);
            this.Controls.Add(this.FirstLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(420, 390);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(420, 390);
            this.Name = "ModifyConnectionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Modify Quickbooks Connector Settings";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.ModifyConnectionForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
