namespace Renlerio.MPC.WinApps.Common.Editors.CategoryDisplaySettings
{
    partial class CategoryPagingForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ToolTip tip;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.GroupBox grpPagingSettings;
        private System.Windows.Forms.CheckBox chkPagingEnabled;
        private System.Windows.Forms.Panel pnlPaging;
        private System.Windows.Forms.CheckBox chkShowOptionChooser;
        private System.Windows.Forms.ComboBox cboPageSize;
        private System.Windows.Forms.ComboBox cboPagingLocation;
        private System.Windows.Forms.Label lblPagingLocation;
        private System.Windows.Forms.ComboBox cboPagingMechanism;
        private System.Windows.Forms.Label lblPagingMechanism;
        private System.Windows.Forms.Label lblPageSize;
        private System.Windows.Forms.GroupBox grpSortingSettings;
        private System.Windows.Forms.CheckBox chkAllowOptionReordering;
        private System.Windows.Forms.Panel pnlOptionReordering;
        private System.Windows.Forms.ComboBox cmbReorderMenuLocation;
        private System.Windows.Forms.Label lblReorderMenuPlacement;
        private System.Windows.Forms.Label lblReorderMenuDescription;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label lblPagingDesc;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CategoryPagingForm));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tip = new System.Windows.Forms.ToolTip(this.components);
            this.btnReset = new System.Windows.Forms.Button();
            this.grpPagingSettings = new System.Windows.Forms.GroupBox();
            this.chkPagingEnabled = new System.Windows.Forms.CheckBox();
            this.pnlPaging = new System.Windows.Forms.Panel();
            this.chkShowOptionChooser = new System.Windows.Forms.CheckBox();
            this.cboPageSize = new System.Windows.Forms.ComboBox();
            this.cboPagingLocation = new System.Windows.Forms.ComboBox();
            this.lblPagingLocation = new System.Windows.Forms.Label();
            this.cboPagingMechanism = new System.Windows.Forms.ComboBox();
            this.lblPagingMechanism = new System.Windows.Forms.Label();
            this.lblPageSize = new System.Windows.Forms.Label();
            this.grpSortingSettings = new System.Windows.Forms.GroupBox();
            this.pnlOptionReordering = new System.Windows.Forms.Panel();
            this.lblReorderMenuDescription = new System.Windows.Forms.Label();
            this.lblReorderMenuPlacement = new System.Windows.Forms.Label();
            this.cmbReorderMenuLocation = new System.Windows.Forms.ComboBox();
            this.chkAllowOptionReordering = new System.Windows.Forms.CheckBox();
            lblPagingDesc = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblOptionReordering = new System.Windows.Forms.Label();
            this.grpPagingSettings.SuspendLayout();
            this.pnlPaging.SuspendLayout();
            this.grpSortingSettings.SuspendLayout();
            this.pnlOptionReordering.SuspendLayout();
            this.SuspendLayout();
            //
            // lblPagingDesc
            //
            lblPagingDesc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            lblPagingDesc.Location = new System.Drawing.Point(6, 18);
            lblPagingDesc.Name = "lblPagingDesc";
            lblPagingDesc.Size = new System.Drawing.Size(364, 76);
            lblPagingDesc.TabIndex = 4;
            lblPagingDesc.Text = resources.GetString("lblPagingDesc.Text");
            //
            // lblOptionReordering
            //
            lblOptionReordering.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            lblOptionReordering.Location = new System.Drawing.Point(9, 18);
            lblOptionReordering.Name = "lblOptionReordering";
            lblOptionReordering.Size = new System.Drawing.Size(361, 50);
            lblOptionReordering.TabIndex = 2;
            lblOptionReordering.Text = "Option Reordering enables users to reorganize Options within a Category manually, and also enables the ability to save the established order.";
            //
            // btnOK
            //
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(232, 492);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 10;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // btnCancel
            //
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(313, 492);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            //
            // tip
            //
            this.tip.BackColor = System.Drawing.Color.White;
            //
            // btnReset
            //
            this.btnReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnReset.Location = new System.Drawing.Point(12, 492);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(75, 23);
            this.btnReset.TabIndex = 12;
            this.btnReset.Text = "&Reset";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            //
            // grpPagingSettings
            //
            this.grpPagingSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.grpPagingSettings.Controls.Add(lblPagingDesc);
            this.grpPagingSettings.Controls.Add(this.chkPagingEnabled);
            this.grpPagingSettings.Controls.Add(this.pnlPaging);
            this.grpPagingSettings.Location = new System.Drawing.Point(12, 218);
            this.grpPagingSettings.Name = "grpPagingSettings";
            this.grpPagingSettings.Size = new System.Drawing.Size(376, 268);
            this.grpPagingSettings.TabIndex = 4;
            this.grpPagingSettings.TabStop = false;
            this.grpPagingSettings.Text = "Paging Settings";
            //
            // chkPagingEnabled
            //
            this.chkPagingEnabled.AutoSize = true;
            this.chkPagingEnabled.Location = new System.Drawing.Point(6, 97);
            this.chkPagingEnabled.Name = "chkPagingEnabled";
            this.chkPagingEnabled.Size = new System.Drawing.Size(107, 17);
            this.chkPagingEnabled.TabIndex = 5;
            this.chkPagingEnabled.Text = "Paging &Enabled";
            this.chkPagingEnabled.UseVisualStyleBackColor = true;
            this.chkPagingEnabled.CheckedChanged += new System.EventHandler(this.chkPagingEnabled_CheckedChanged);
            //
            // pnlPaging
            //
            this.pnlPaging.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlPaging.Controls.Add(this.chkShowOptionChooser);
            this.pnlPaging.Controls.Add(this.cboPageSize);
            this.pnlPaging.Controls.Add(this.cboPagingLocation);
            this.pnlPaging.Controls.Add(this.lblPagingLocation);
            this.pnlPaging.Controls.Add(this.cboPagingMechanism);
            this.pnlPaging.Controls.Add(this.lblPagingMechanism);
            this.pnlPaging.Controls.Add(this.lblPageSize);
            this.pnlPaging.Location = new System.Drawing.Point(6, 120);
            this.pnlPaging.Name = "pnlPaging";
            this.pnlPaging.Size = new System.Drawing.Size(364, 142);
            this.pnlPaging.TabIndex = 3;
            //
            // chkShowOptionChooser
            //
            this.chkShowOptionChooser.AutoSize = true;
            this.chkShowOptionChooser.Location = new System.Drawing.Point(125, 36);
            this.chkShowOptionChooser.Name = "chkShowOptionChooser";
            this.chkShowOptionChooser.Size = new System.Drawing.Size(141, 17);
            this.chkShowOptionChooser.TabIndex = 7;
            this.chkShowOptionChooser.Text = "Show &Option Chooser";
            this.chkShowOptionChooser.UseVisualStyleBackColor = true;
            //
            // cboPageSize
            //
            this.cboPageSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.cboPageSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPageSize.FormattingEnabled = true;
            this.cboPageSize.Location = new System.Drawing.Point(125, 9);
            this.cboPageSize.Name = "cboPageSize";
            this.cboPageSize.Size = new System.Drawing.Size(226, 21);
            this.cboPageSize.TabIndex = 6;
            this.cboPageSize.SelectedIndexChanged += new System.EventHandler(this.cboPageSize_SelectedIndexChanged);
            //
            // cboPagingLocation
            //
            this.cboPagingLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.cboPagingLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPagingLocation.FormattingEnabled = true;
            this.cboPagingLocation.Location = new System.Drawing.Point(125, 99);
            this.cboPagingLocation.Name = "cboPagingLocation";
            this.cboPagingLocation.Size = new System.Drawing.Size(226, 21);
            this.cboPagingLocation.TabIndex = 9;
            //
            // lblPagingLocation
            //
            this.lblPagingLocation.AutoSize = true;
            this.lblPagingLocation.Location = new System.Drawing.Point(12, 102);
            this.lblPagingLocation.Name = "lblPagingLocation";
            this.lblPagingLocation.Size = new System.Drawing.Size(93, 13);
            this.lblPagingLocation.TabIndex = 9;
            this.lblPagingLocation.Text = "Paging &Location:";
            //
            // cboPagingMechanism
            //
            this.cboPagingMechanism.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.cboPagingMechanism.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPagingMechanism.FormattingEnabled = true;
            this.cboPagingMechanism.Location = new System.Drawing.Point(125, 72);
            this.cboPagingMechanism.Name = "cboPagingMechanism";
            this.cboPagingMechanism.Size = new System.Drawing.Size(226, 21);
            this.cboPagingMechanism.TabIndex = 8;
            //
            // lblPagingMechanism
            //
            this.lblPagingMechanism.AutoSize = true;
            this.lblPagingMechanism.Location = new System.Drawing.Point(12, 75);
            this.lblPagingMechanism.Name = "lblPagingMechanism";
            this.lblPagingMechanism.Size = new System.Drawing.Size(107, 13);
            this.lblPagingMechanism.TabIndex = 8;
            this.lblPagingMechanism.Text = "Paging &Mechanism:";
            //
            // lblPageSize
            //
            this.lblPageSize.AutoSize = true;
            this.lblPageSize.Location = new System.Drawing.Point(12, 12);
            this.lblPageSize.Name = "lblPageSize";
            this.lblPageSize.Size = new System.Drawing.Size(58, 13);
            this.lblPageSize.TabIndex = 6;
            this.lblPageSize.Text = "Page &Size:";
            //
            // grpSortingSettings
            //
            this.grpSortingSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSortingSettings.Controls.Add(this.pnlOptionReordering);
            this.grpSortingSettings.Controls.Add(lblOptionReordering);
            this.grpSortingSettings.Controls.Add(this.chkAllowOptionReordering);
            this.grpSortingSettings.Location = new System.Drawing.Point(12, 12);
            this.grpSortingSettings.Name = "grpSortingSettings";
            this.grpSortingSettings.Size = new System.Drawing.Size(376, 200);
            this.grpSortingSettings.TabIndex = 1;
            this.grpSortingSettings.TabStop = false;
            this.grpSortingSettings.Text = "Sorting Settings";
            //
            // pnlOptionReordering
            //
            this.pnlOptionReordering.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlOptionReordering.Controls.Add(this.lblReorderMenuDescription);
            this.pnlOptionReordering.Controls.Add(this.lblReorderMenuPlacement);
            this.pnlOptionReordering.Controls.Add(this.cmbReorderMenuLocation);
            this.pnlOptionReordering.Location = new System.Drawing.Point(6, 94);
            this.pnlOptionReordering.Name = "pnlOptionReordering";
            this.pnlOptionReordering.Size = new System.Drawing.Size(364, 100);
            this.pnlOptionReordering.TabIndex = 4;
            //
            // lblReorderMenuDescription
            //
            this.lblReorderMenuDescription.Location = new System.Drawing.Point(15, 41);
            this.lblReorderMenuDescription.Name = "lblReorderMenuDescription";
            this.lblReorderMenuDescription.Size = new System.Drawing.Size(339, 56);
            this.lblReorderMenuDescription.TabIndex = 6;
            this.lblReorderMenuDescription.Text = "The placement of the reordering menu will force the selected location to become visible, even if all other settings or conditions would otherwise hide it.";
            //
            // lblReorderMenuPlacement
            //
            this.lblReorderMenuPlacement.AutoSize = true;
            this.lblReorderMenuPlacement.Location = new System.Drawing.Point(15, 12);
            this.lblReorderMenuPlacement.Name = "lblReorderMenuPlacement";
            this.lblReorderMenuPlacement.Size = new System.Drawing.Size(92, 13);
            this.lblReorderMenuPlacement.TabIndex = 3;
            this.lblReorderMenuPlacement.Text = "Me&nu Placement";
            //
            // cmbReorderMenuLocation
            //
            this.cmbReorderMenuLocation.FormattingEnabled = true;
            this.cmbReorderMenuLocation.Location = new System.Drawing.Point(128, 9);
            this.cmbReorderMenuLocation.Name = "cmbReorderMenuLocation";
            this.cmbReorderMenuLocation.Size = new System.Drawing.Size(226, 21);
            this.cmbReorderMenuLocation.TabIndex = 3;
            //
            // chkAllowOptionReordering
            //
            this.chkAllowOptionReordering.AutoSize = true;
            this.chkAllowOptionReordering.Location = new System.Drawing.Point(6, 71);
            this.chkAllowOptionReordering.Name = "chkAllowOptionReordering";
            this.chkAllowOptionReordering.Size = new System.Drawing.Size(156, 17);
            this.chkAllowOptionReordering.TabIndex = 2;
            this.chkAllowOptionReordering.Text = "&Allow Option Reordering";
            this.chkAllowOptionReordering.UseVisualStyleBackColor = true;
            this.chkAllowOptionReordering.CheckedChanged += new System.EventHandler(this.chkAllowOptionReordering_CheckedChanged);
            //
            // CategoryPagingForm
            //
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(400, 527);
            this.Controls.Add(this.grpSortingSettings);
            this.Controls.Add(this.grpPagingSettings);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CategoryPagingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Category Display  Settings";
            this.grpPagingSettings.ResumeLayout(false);
            this.grpPagingSettings.PerformLayout();
            this.pnlPaging.ResumeLayout(false);
            this.pnlPaging.PerformLayout();
            this.grpSortingSettings.ResumeLayout(false);
            this.grpSortingSettings.PerformLayout();
            this.pnlOptionReordering.ResumeLayout(false);
            this.pnlOptionReordering.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
