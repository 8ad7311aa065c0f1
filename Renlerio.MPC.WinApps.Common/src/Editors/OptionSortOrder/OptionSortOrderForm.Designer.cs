namespace Renlerio.MPC.WinApps.Common.Editors.OptionSortOrder {
	partial class OptionSortOrderForm {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose (bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent () {
			this.components = new System.ComponentModel.Container();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lstAvailable = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.lstSort = new System.Windows.Forms.ListBox();
			this.cmbSortDirection = new System.Windows.Forms.ComboBox();
			this.lblSortDirection = new System.Windows.Forms.Label();
			this.btnSortMoveUp = new System.Windows.Forms.Button();
			this.btnSortMoveDown = new System.Windows.Forms.Button();
			this.tip = new System.Windows.Forms.ToolTip(this.components);
			this.lblAvailableItemDescription = new System.Windows.Forms.Label();
			this.rotatableLabel1 = new Renlerio.MPC.WinApps.Common.Controls.RotatableLabel();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(239, 350);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(320, 350);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lstAvailable
			// 
			this.lstAvailable.FormattingEnabled = true;
			this.lstAvailable.Location = new System.Drawing.Point(12, 25);
			this.lstAvailable.Name = "lstAvailable";
			this.lstAvailable.Size = new System.Drawing.Size(173, 277);
			this.lstAvailable.TabIndex = 3;
			this.lstAvailable.SelectedIndexChanged += new System.EventHandler(this.lstAvailable_SelectedIndexChanged);
			this.lstAvailable.DoubleClick += new System.EventHandler(this.lstAvailable_DoubleClick);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(108, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "&Available Properties";
			// 
			// btnRemove
			// 
			this.btnRemove.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnRemove.Location = new System.Drawing.Point(191, 138);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(25, 24);
			this.btnRemove.TabIndex = 6;
			this.btnRemove.Text = "◄";
			this.tip.SetToolTip(this.btnRemove, "Remove");
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnAdd.Location = new System.Drawing.Point(191, 108);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
			this.btnAdd.Size = new System.Drawing.Size(25, 24);
			this.btnAdd.TabIndex = 5;
			this.btnAdd.Text = "►";
			this.tip.SetToolTip(this.btnAdd, "Add");
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(222, 9);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(83, 13);
			this.label2.TabIndex = 7;
			this.label2.Text = "&Sort Properties";
			// 
			// lstSort
			// 
			this.lstSort.FormattingEnabled = true;
			this.lstSort.Location = new System.Drawing.Point(222, 25);
			this.lstSort.Name = "lstSort";
			this.lstSort.Size = new System.Drawing.Size(173, 277);
			this.lstSort.TabIndex = 8;
			this.lstSort.SelectedIndexChanged += new System.EventHandler(this.lstSort_SelectedIndexChanged);
			this.lstSort.DoubleClick += new System.EventHandler(this.lstSort_DoubleClick);
			// 
			// cmbSortDirection
			// 
			this.cmbSortDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSortDirection.Enabled = false;
			this.cmbSortDirection.FormattingEnabled = true;
			this.cmbSortDirection.Location = new System.Drawing.Point(344, 308);
			this.cmbSortDirection.Name = "cmbSortDirection";
			this.cmbSortDirection.Size = new System.Drawing.Size(51, 21);
			this.cmbSortDirection.TabIndex = 12;
			this.cmbSortDirection.SelectedIndexChanged += new System.EventHandler(this.cmbSortDirection_SelectedIndexChanged);
			// 
			// lblSortDirection
			// 
			this.lblSortDirection.AutoSize = true;
			this.lblSortDirection.Location = new System.Drawing.Point(292, 311);
			this.lblSortDirection.Name = "lblSortDirection";
			this.lblSortDirection.Size = new System.Drawing.Size(46, 13);
			this.lblSortDirection.TabIndex = 11;
			this.lblSortDirection.Text = "Sort &Dir";
			// 
			// btnSortMoveUp
			// 
			this.btnSortMoveUp.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnSortMoveUp.Location = new System.Drawing.Point(222, 308);
			this.btnSortMoveUp.Name = "btnSortMoveUp";
			this.btnSortMoveUp.Size = new System.Drawing.Size(25, 24);
			this.btnSortMoveUp.TabIndex = 9;
			this.btnSortMoveUp.Text = "▲";
			this.tip.SetToolTip(this.btnSortMoveUp, "Move property up");
			this.btnSortMoveUp.UseVisualStyleBackColor = true;
			this.btnSortMoveUp.Click += new System.EventHandler(this.btnSortMoveUp_Click);
			// 
			// btnSortMoveDown
			// 
			this.btnSortMoveDown.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnSortMoveDown.Location = new System.Drawing.Point(253, 308);
			this.btnSortMoveDown.Name = "btnSortMoveDown";
			this.btnSortMoveDown.Size = new System.Drawing.Size(25, 24);
			this.btnSortMoveDown.TabIndex = 10;
			this.btnSortMoveDown.Text = "▼";
			this.tip.SetToolTip(this.btnSortMoveDown, "Move property down");
			this.btnSortMoveDown.UseVisualStyleBackColor = true;
			this.btnSortMoveDown.Click += new System.EventHandler(this.btnSortMoveDown_Click);
			// 
			// tip
			// 
			this.tip.BackColor = System.Drawing.Color.White;
			// 
			// lblAvailableItemDescription
			// 
			this.lblAvailableItemDescription.Location = new System.Drawing.Point(12, 305);
			this.lblAvailableItemDescription.Name = "lblAvailableItemDescription";
			this.lblAvailableItemDescription.Size = new System.Drawing.Size(173, 69);
			this.lblAvailableItemDescription.TabIndex = 4;
			// 
			// rotatableLabel1
			// 
			this.rotatableLabel1.AutoSize = true;
			this.rotatableLabel1.Location = new System.Drawing.Point(412, 256);
			this.rotatableLabel1.Name = "rotatableLabel1";
			this.rotatableLabel1.Size = new System.Drawing.Size(87, 13);
			this.rotatableLabel1.TabIndex = 13;
			this.rotatableLabel1.Text = "rotatableLabel1";
			this.rotatableLabel1.TextDrawMode = Renlerio.MPC.WinApps.Common.Controls.RotatableLabel.DrawMode.LeftToRight;
			this.rotatableLabel1.TextPaddingPixels = 0;
			this.rotatableLabel1.UseGradientBackground = false;
			// 
			// OptionSortOrderForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(407, 385);
			this.Controls.Add(this.rotatableLabel1);
			this.Controls.Add(this.lblAvailableItemDescription);
			this.Controls.Add(this.btnSortMoveDown);
			this.Controls.Add(this.btnSortMoveUp);
			this.Controls.Add(this.lblSortDirection);
			this.Controls.Add(this.cmbSortDirection);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lstSort);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lstAvailable);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionSortOrderForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Option Sort Order Settings";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ListBox lstAvailable;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListBox lstSort;
		private System.Windows.Forms.ComboBox cmbSortDirection;
		private System.Windows.Forms.Label lblSortDirection;
		private System.Windows.Forms.Button btnSortMoveUp;
		private System.Windows.Forms.Button btnSortMoveDown;
		private System.Windows.Forms.ToolTip tip;
		private System.Windows.Forms.Label lblAvailableItemDescription;
		private Renlerio.MPC.WinApps.Common.Controls.RotatableLabel rotatableLabel1;
	}
}
