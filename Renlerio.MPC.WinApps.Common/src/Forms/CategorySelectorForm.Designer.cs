namespace Renlerio.MPC.WinApps.Common.Forms
{
	partial class CategorySelectorForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CategorySelectorForm));
			this.categoryList = new System.Windows.Forms.ListView();
			this.colId = new System.Windows.Forms.ColumnHeader();
			this.colDesc = new System.Windows.Forms.ColumnHeader();
			this.colSeqNo = new System.Windows.Forms.ColumnHeader();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblRetrieving = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// categoryList
			// 
			this.categoryList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.categoryList.AutoArrange = false;
			this.categoryList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.categoryList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colId,
			this.colDesc,
			this.colSeqNo});
			this.categoryList.FullRowSelect = true;
			this.categoryList.HideSelection = false;
			this.categoryList.LabelWrap = false;
			this.categoryList.Location = new System.Drawing.Point(0, 0);
			this.categoryList.MultiSelect = false;
			this.categoryList.Name = "categoryList";
			this.categoryList.ShowGroups = false;
			this.categoryList.ShowItemToolTips = true;
			this.categoryList.Size = new System.Drawing.Size(484, 420);
			this.categoryList.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.categoryList.TabIndex = 0;
			this.categoryList.UseCompatibleStateImageBehavior = false;
			this.categoryList.View = System.Windows.Forms.View.Details;
			this.categoryList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.categoryList_ColumnClick);
			this.categoryList.SelectedIndexChanged += new System.EventHandler(this.categoryList_SelectedIndexChanged);
			this.categoryList.DoubleClick += new System.EventHandler(this.categoryList_DoubleClick);
			this.categoryList.Resize += new System.EventHandler(this.categoryList_Resize);
			// 
			// colId
			// 
			this.colId.Text = "ID";
			this.colId.Width = 110;
			// 
			// colDesc
			// 
			this.colDesc.Text = "Description";
			this.colDesc.Width = 260;
			// 
			// colSeqNo
			// 
			this.colSeqNo.Text = "Seq #";
			this.colSeqNo.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOk.Location = new System.Drawing.Point(316, 426);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(397, 426);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lblRetrieving
			// 
			this.lblRetrieving.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lblRetrieving.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRetrieving.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.lblRetrieving.Location = new System.Drawing.Point(87, 179);
			this.lblRetrieving.Name = "lblRetrieving";
			this.lblRetrieving.Size = new System.Drawing.Size(311, 47);
			this.lblRetrieving.TabIndex = 3;
			this.lblRetrieving.Text = "[STATUS]";
			this.lblRetrieving.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// CategorySelectorForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(484, 461);
			this.Controls.Add(this.lblRetrieving);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.categoryList);
			this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(195, 145);
			this.Name = "CategorySelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select a Category";
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.ListView categoryList;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ColumnHeader colId;
		private System.Windows.Forms.ColumnHeader colDesc;
		private System.Windows.Forms.ColumnHeader colSeqNo;
		private System.Windows.Forms.Label lblRetrieving;
	}
}
