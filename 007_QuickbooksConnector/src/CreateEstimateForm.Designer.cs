namespace QuickbooksConnector
{
    partial class CreateEstimateForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ComboJob = new System.Windows.Forms.ComboBox();
            this.DatePickerEstimate = new System.Windows.Forms.DateTimePicker();
            this.TextAddress = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.RadioNew = new System.Windows.Forms.RadioButton();
            this.label9 = new System.Windows.Forms.Label();
            this.TextEstimateNumber = new System.Windows.Forms.TextBox();
            this.RadioNext = new System.Windows.Forms.RadioButton();
            this.GridEstimate = new System.Windows.Forms.DataGridView();
            this.TextMemo = new System.Windows.Forms.TextBox();
            this.ComboTax = new System.Windows.Forms.ComboBox();
            this.TextSubTotal = new System.Windows.Forms.TextBox();
            this.TextTaxTotal = new System.Windows.Forms.TextBox();
            this.TextTotal = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.LabelTax = new System.Windows.Forms.Label();
            this.LabelSubTotal = new System.Windows.Forms.Label();
            this.LabelPST = new System.Windows.Forms.Label();
            this.LabelTotal = new System.Windows.Forms.Label();
            this.ButtonCreateInvoice = new System.Windows.Forms.Button();
            this.ButtonOK = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.itemBindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.itemBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.ColumnItem = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnQuantity = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnRate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnMarkupAmt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnMarkupType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnAmount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnTax = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridEstimate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemBindingSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // ComboJob
            // 
            this.ComboJob.FormattingEnabled = true;
            this.ComboJob.Location = new System.Drawing.Point(12, 28);
            this.ComboJob.Name = "ComboJob";
            this.ComboJob.Size = new System.Drawing.Size(341, 21);
            this.ComboJob.TabIndex = 1;
            this.ComboJob.SelectedIndexChanged += new System.EventHandler(this.ComboJob_SelectedIndexChanged);
            // 
            // DatePickerEstimate
            // 
            this.DatePickerEstimate.Location = new System.Drawing.Point(12, 80);
            this.DatePickerEstimate.Name = "DatePickerEstimate";
            this.DatePickerEstimate.Size = new System.Drawing.Size(200, 20);
            this.DatePickerEstimate.TabIndex = 3;
            // 
            // TextAddress
            // 
            this.TextAddress.Location = new System.Drawing.Point(359, 28);
            this.TextAddress.Multiline = true;
            this.TextAddress.Name = "TextAddress";
            this.TextAddress.ReadOnly = true;
            this.TextAddress.Size = new System.Drawing.Size(245, 72);
            this.TextAddress.TabIndex = 5;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.RadioNew);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.TextEstimateNumber);
            this.panel1.Controls.Add(this.RadioNext);
            this.panel1.Location = new System.Drawing.Point(626, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(110, 88);
            this.panel1.TabIndex = 6;
            // 
            // RadioNew
            // 
            this.RadioNew.AutoSize = true;
            this.RadioNew.Location = new System.Drawing.Point(3, 39);
            this.RadioNew.Name = "RadioNew";
            this.RadioNew.Size = new System.Drawing.Size(81, 17);
            this.RadioNew.TabIndex = 2;
            this.RadioNew.TabStop = true;
            this.RadioNew.Text = "Create New";
            this.RadioNew.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(3, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(57, 13);
            this.label9.TabIndex = 0;
            this.label9.Text = "Estimate #";
            // 
            // TextEstimateNumber
            // 
            this.TextEstimateNumber.Location = new System.Drawing.Point(3, 62);
            this.TextEstimateNumber.Name = "TextEstimateNumber";
            this.TextEstimateNumber.Size = new System.Drawing.Size(100, 20);
            this.TextEstimateNumber.TabIndex = 3;
            // 
            // RadioNext
            // 
            this.RadioNext.AutoSize = true;
            this.RadioNext.Location = new System.Drawing.Point(3, 16);
            this.RadioNext.Name = "RadioNext";
            this.RadioNext.Size = new System.Drawing.Size(93, 17);
            this.RadioNext.TabIndex = 1;
            this.RadioNext.TabStop = true;
            this.RadioNext.Text = "Next Available";
            this.RadioNext.UseVisualStyleBackColor = true;
            this.RadioNext.CheckedChanged += new System.EventHandler(this.RadioNext_CheckedChanged);
            // 
            // GridEstimate
            // 
            this.GridEstimate.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.GridEstimate.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GridEstimate.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnItem,
            this.ColumnQuantity,
            this.ColumnDescription,
            this.ColumnRate,
            this.ColumnMarkupAmt,
            this.ColumnMarkupType,
            this.ColumnAmount,
            this.ColumnTax});
            this.GridEstimate.Location = new System.Drawing.Point(12, 126);
            this.GridEstimate.Name = "GridEstimate";
            this.GridEstimate.Size = new System.Drawing.Size(728, 226);
            this.GridEstimate.TabIndex = 7;
            this.GridEstimate.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.GridEstimate_CellValueChanged);
            this.GridEstimate.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.GridEstimate_CellValidating);
            this.GridEstimate.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.GridEstimate_EditingControlShowing);
            this.GridEstimate.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.GridEstimate_DataError);
            // 
            // TextMemo
            // 
            this.TextMemo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.TextMemo.Location = new System.Drawing.Point(12, 397);
            this.TextMemo.Name = "TextMemo";
            this.TextMemo.Size = new System.Drawing.Size(280, 20);
            this.TextMemo.TabIndex = 9;
            // 
            // ComboTax
            // 
            this.ComboTax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ComboTax.FormattingEnabled = true;
            this.ComboTax.Location = new System.Drawing.Point(310, 397);
            this.ComboTax.Name = "ComboTax";
            this.ComboTax.Size = new System.Drawing.Size(250, 21);
            this.ComboTax.TabIndex = 11;
            this.ComboTax.SelectedIndexChanged += new System.EventHandler(this.ComboTax_SelectedIndexChanged);
            // 
            // TextSubTotal
            // 
            this.TextSubTotal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.TextSubTotal.Location = new System.Drawing.Point(636, 371);
            this.TextSubTotal.Name = "TextSubTotal";
            this.TextSubTotal.ReadOnly = true;
            this.TextSubTotal.Size = new System.Drawing.Size(100, 20);
            this.TextSubTotal.TabIndex = 13;
            // 
            // TextTaxTotal
            // 
            this.TextTaxTotal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.TextTaxTotal.Location = new System.Drawing.Point(636, 397);
            this.TextTaxTotal.Name = "TextTaxTotal";
            this.TextTaxTotal.ReadOnly = true;
            this.TextTaxTotal.Size = new System.Drawing.Size(100, 20);
            this.TextTaxTotal.TabIndex = 15;
            // 
            // TextTotal
            // 
            this.TextTotal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.TextTotal.Location = new System.Drawing.Point(636, 423);
            this.TextTotal.Name = "TextTotal";
            this.TextTotal.ReadOnly = true;
            this.TextTotal.Size = new System.Drawing.Size(100, 20);
            this.TextTotal.TabIndex = 17;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(27, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Job:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(76, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Estimate Date:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(356, 12);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Address:";
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label4.Location = new System.Drawing.Point(12, 381);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(39, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Memo:";
            // 
            // LabelTax
            // 
            this.LabelTax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LabelTax.Location = new System.Drawing.Point(307, 381);
            this.LabelTax.Name = "LabelTax";
            this.LabelTax.Size = new System.Drawing.Size(28, 13);
            this.LabelTax.TabIndex = 10;
            this.LabelTax.Text = "Tax:";
            // 
            // LabelSubTotal
            // 
            this.LabelSubTotal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LabelSubTotal.Location = new System.Drawing.Point(579, 374);
            this.LabelSubTotal.Name = "LabelSubTotal";
            this.LabelSubTotal.Size = new System.Drawing.Size(49, 13);
            this.LabelSubTotal.TabIndex = 12;
            this.LabelSubTotal.Text = "Subtotal:";
            // 
            // LabelPST
            // 
            this.LabelPST.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LabelPST.Location = new System.Drawing.Point(599, 400);
            this.LabelPST.Name = "LabelPST";
            this.LabelPST.Size = new System.Drawing.Size(31, 13);
            this.LabelPST.TabIndex = 14;
            this.LabelPST.Text = "PST:";
            // 
            // LabelTotal
            // 
            this.LabelTotal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LabelTotal.Location = new System.Drawing.Point(594, 426);
            this.LabelTotal.Name = "LabelTotal";
            this.LabelTotal.Size = new System.Drawing.Size(34, 13);
            this.LabelTotal.TabIndex = 16;
            this.LabelTotal.Text = "Total:";
            // 
            // ButtonCreateInvoice
            // 
            this.ButtonCreateInvoice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonCreateInvoice.Location = new System.Drawing.Point(12, 461);
            this.ButtonCreateInvoice.Name = "ButtonCreateInvoice";
            this.ButtonCreateInvoice.Size = new System.Drawing.Size(154, 23);
            this.ButtonCreateInvoice.TabIndex = 18;
            this.ButtonCreateInvoice.Text = "Create &Invoice";
            this.ButtonCreateInvoice.UseVisualStyleBackColor = true;
            this.ButtonCreateInvoice.Click += new System.EventHandler(this.ButtonCreateInvoice_Click);
            // 
            // ButtonOK
            // 
            this.ButtonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonOK.Location = new System.Drawing.Point(586, 461);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new System.Drawing.Size(75, 23);
            this.ButtonOK.TabIndex = 19;
            this.ButtonOK.Text = "&OK";
            this.ButtonOK.UseVisualStyleBackColor = true;
            this.ButtonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(667, 461);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.ButtonCancel.TabIndex = 20;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // itemBindingSource1
            // 
            this.itemBindingSource1.DataSource = typeof(Item);
            // 
            // itemBindingSource
            // 
            this.itemBindingSource.DataSource = typeof(Item);
            // 
            // ColumnItem
            // 
            this.ColumnItem.HeaderText = "Item";
            this.ColumnItem.Name = "ColumnItem";
            this.ColumnItem.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnItem.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.ColumnItem.Width = 75;
            // 
            // ColumnQuantity
            // 
            this.ColumnQuantity.HeaderText = "Quantity";
            this.ColumnQuantity.Name = "ColumnQuantity";
            this.ColumnQuantity.Width = 75;
            // 
            // ColumnDescription
            // 
            this.ColumnDescription.HeaderText = "Description";
            this.ColumnDescription.Name = "ColumnDescription";
            this.ColumnDescription.Width = 150;
            // 
            // ColumnRate
            // 
            this.ColumnRate.HeaderText = "Rate";
            this.ColumnRate.Name = "ColumnRate";
            this.ColumnRate.Width = 75;
            // 
            // ColumnMarkupAmt
            // 
            this.ColumnMarkupAmt.HeaderText = "Markup Amt";
            this.ColumnMarkupAmt.Name = "ColumnMarkupAmt";
            this.ColumnMarkupAmt.Width = 80;
            // 
            // ColumnMarkupType
            // 
            this.ColumnMarkupType.HeaderText = "Markup Type";
            this.ColumnMarkupType.Items.AddRange(new object[] {
            "",
            "Flat",
            "Percent"});
            this.ColumnMarkupType.Name = "ColumnMarkupType";
            this.ColumnMarkupType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnMarkupType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.ColumnMarkupType.Width = 80;
            // 
            // ColumnAmount
            // 
            this.ColumnAmount.HeaderText = "Amount";
            this.ColumnAmount.Name = "ColumnAmount";
            this.ColumnAmount.Width = 75;
            // 
            // ColumnTax
            // 
            this.ColumnTax.HeaderText = "Tax";
            this.ColumnTax.Name = "ColumnTax";
            this.ColumnTax.ReadOnly = true;
            this.ColumnTax.Width = 75;
            // 
            // CreateEstimateForm
            // 
            this.AcceptButton = this.ButtonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(754, 496);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.ButtonCreateInvoice);
            this.Controls.Add(this.LabelTotal);
            this.Controls.Add(this.LabelPST);
            this.Controls.Add(this.LabelSubTotal);
            this.Controls.Add(this.LabelTax);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.TextTotal);
            this.Controls.Add(this.TextTaxTotal);
            this.Controls.Add(this.TextSubTotal);
            this.Controls.Add(this.ComboTax);
            this.Controls.Add(this.TextMemo);
            this.Controls.Add(this.GridEstimate);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.TextAddress);
            this.Controls.Add(this.DatePickerEstimate);
            this.Controls.Add(this.ComboJob);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateEstimateForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Create Estimate";
            this.Load += new System.EventHandler(this.CreateEstimateForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridEstimate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemBindingSource1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox ComboJob;
        private System.Windows.Forms.DateTimePicker DatePickerEstimate;
        private System.Windows.Forms.TextBox TextAddress;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox TextEstimateNumber;
        private System.Windows.Forms.RadioButton RadioNext;
        private System.Windows.Forms.DataGridView GridEstimate;
        private System.Windows.Forms.TextBox TextMemo;
        private System.Windows.Forms.ComboBox ComboTax;
        private System.Windows.Forms.TextBox TextSubTotal;
        private System.Windows.Forms.TextBox TextTaxTotal;
        private System.Windows.Forms.TextBox TextTotal;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label LabelTax;
        private System.Windows.Forms.Label LabelSubTotal;
        private System.Windows.Forms.Label LabelPST;
        private System.Windows.Forms.Label LabelTotal;
        private System.Windows.Forms.Button ButtonOK;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Button ButtonCreateInvoice;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.RadioButton RadioNew;
        private System.Windows.Forms.BindingSource itemBindingSource;
        private System.Windows.Forms.BindingSource itemBindingSource1;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnQuantity;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDescription;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnRate;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnMarkupAmt;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnMarkupType;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnAmount;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnTax;
    }
}
