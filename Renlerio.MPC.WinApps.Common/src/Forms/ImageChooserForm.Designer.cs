namespace Renlerio.MPC.WinApps.Common.Forms
{
    partial class ImageChooserForm
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageChooserForm));
            this.iconImageList = new System.Windows.Forms.ImageList(this.components);
            this.cboImageType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblMsg = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.contents = new System.Windows.Forms.SplitContainer();
            this.BuiltinImagePanel = new System.Windows.Forms.Panel();
            this.lvwBuiltinFiles = new Renlerio.MPC.WinApps.Common.Controls.BuiltInImageListView();
            this.FileImagePanel = new System.Windows.Forms.Panel();
            this.txtFile = new Renlerio.MPC.WinApps.Common.Controls.BrowseTextBox(this.components);
            this.UrlImagePanel = new System.Windows.Forms.Panel();
            this.btnLoadFromUrl = new System.Windows.Forms.Button();
            this.txtUrl = new Renlerio.MPC.WinApps.Common.Controls.PromptingTextBox();
            this.picImagePreview = new Renlerio.MPC.WinApps.Common.Controls.TileablePictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.contents)).BeginInit();
            this.contents.Panel1.SuspendLayout();
            this.contents.Panel2.SuspendLayout();
            this.contents.SuspendLayout();
            this.BuiltinImagePanel.SuspendLayout();
            this.FileImagePanel.SuspendLayout();
            this.UrlImagePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picImagePreview)).BeginInit();
            this.SuspendLayout();
            // 
            // iconImageList
            // 
            this.iconImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconImageList.ImageStream")));
            this.iconImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.iconImageList.Images.SetKeyName(0, "Image.png");
            // 
            // cboImageType
            // 
            this.cboImageType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboImageType.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cboImageType.FormattingEnabled = true;
            this.cboImageType.Items.AddRange(new object[] {
            "Built-in",
            "File",
            "URL"});
            this.cboImageType.Location = new System.Drawing.Point(90, 12);
            this.cboImageType.MaxDropDownItems = 3;
            this.cboImageType.Name = "cboImageType";
            this.cboImageType.Size = new System.Drawing.Size(231, 23);
            this.cboImageType.TabIndex = 1;
            this.cboImageType.SelectedIndexChanged += new System.EventHandler(this.cboImageType_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "&Image Type:";
            // 
            // lblMsg
            // 
            this.lblMsg.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMsg.AutoSize = true;
            this.lblMsg.ForeColor = System.Drawing.Color.Firebrick;
            this.lblMsg.Location = new System.Drawing.Point(12, 341);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(61, 15);
            this.lblMsg.TabIndex = 3;
            this.lblMsg.Text = "(message)";
            this.lblMsg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(505, 336);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOk.Location = new System.Drawing.Point(424, 336);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 25);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // contents
            // 
            this.contents.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.contents.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.contents.Location = new System.Drawing.Point(12, 41);
            this.contents.Name = "contents";
            // 
            // contents.Panel1
            // 
            this.contents.Panel1.Controls.Add(this.BuiltinImagePanel);
            this.contents.Panel1.Controls.Add(this.FileImagePanel);
            this.contents.Panel1.Controls.Add(this.UrlImagePanel);
            this.contents.Panel1MinSize = 100;
            // 
            // contents.Panel2
            // 
            this.contents.Panel2.Controls.Add(this.picImagePreview);
            this.contents.Panel2MinSize = 100;
            this.contents.Size = new System.Drawing.Size(568, 289);
            this.contents.SplitterDistance = 309;
            this.contents.TabIndex = 2;
            // 
            // BuiltinImagePanel
            // 
            this.BuiltinImagePanel.Controls.Add(this.lvwBuiltinFiles);
            this.BuiltinImagePanel.Location = new System.Drawing.Point(13, 171);
            this.BuiltinImagePanel.Name = "BuiltinImagePanel";
            this.BuiltinImagePanel.Size = new System.Drawing.Size(286, 104);
            this.BuiltinImagePanel.TabIndex = 2;
            // 
            // lvwBuiltinFiles
            // 
            this.lvwBuiltinFiles.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvwBuiltinFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwBuiltinFiles.HideSelection = false;
            this.lvwBuiltinFiles.ImageFileSpec = "*.png";
            this.lvwBuiltinFiles.ImagePurpose = Renlerio.MPC.WinApps.Common.Controls.ImagePurpose.ToolbarLink;
            this.lvwBuiltinFiles.Location = new System.Drawing.Point(0, 0);
            this.lvwBuiltinFiles.MultiSelect = false;
            this.lvwBuiltinFiles.Name = "lvwBuiltinFiles";
            this.lvwBuiltinFiles.Size = new System.Drawing.Size(286, 104);
            this.lvwBuiltinFiles.SmallImageList = this.iconImageList;
            this.lvwBuiltinFiles.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvwBuiltinFiles.TabIndex = 1;
            this.lvwBuiltinFiles.UseCompatibleStateImageBehavior = false;
            this.lvwBuiltinFiles.View = System.Windows.Forms.View.List;
            this.lvwBuiltinFiles.SelectedIndexChanged += new System.EventHandler(this.lvwBuiltinFiles_SelectedIndexChanged);
            // 
            // FileImagePanel
            // 
            this.FileImagePanel.Controls.Add(this.txtFile);
            this.FileImagePanel.Location = new System.Drawing.Point(13, 106);
            this.FileImagePanel.Name = "FileImagePanel";
            this.FileImagePanel.Size = new System.Drawing.Size(286, 60);
            this.FileImagePanel.TabIndex = 1;
            // 
            // txtFile
            // 
            this.txtFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFile.Location = new System.Drawing.Point(3, 3);
            this.txtFile.Name = "txtFile";
            this.txtFile.Size = new System.Drawing.Size(280, 23);
            this.txtFile.Style = Renlerio.MPC.WinApps.Common.Controls.BrowseTextBoxStyle.Default;
            this.txtFile.TabIndex = 1;
            this.txtFile.Browse += new System.EventHandler(this.txtFile_Browse);
            this.txtFile.TextChanged += new System.EventHandler(this.txtFile_TextChanged);
            // 
            // UrlImagePanel
            // 
            this.UrlImagePanel.Controls.Add(this.btnLoadFromUrl);
            this.UrlImagePanel.Controls.Add(this.txtUrl);
            this.UrlImagePanel.Location = new System.Drawing.Point(13, 3);
            this.UrlImagePanel.Name = "UrlImagePanel";
            this.UrlImagePanel.Size = new System.Drawing.Size(286, 96);
            this.UrlImagePanel.TabIndex = 0;
            // 
            // btnLoadFromUrl
            // 
            this.btnLoadFromUrl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLoadFromUrl.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnLoadFromUrl.Location = new System.Drawing.Point(198, 28);
            this.btnLoadFromUrl.Name = "btnLoadFromUrl";
            this.btnLoadFromUrl.Size = new System.Drawing.Size(85, 24);
            this.btnLoadFromUrl.TabIndex = 2;
            this.btnLoadFromUrl.Text = "&Load Image";
            this.btnLoadFromUrl.UseVisualStyleBackColor = true;
            this.btnLoadFromUrl.Click += new System.EventHandler(this.btnLoadFromUrl_Click);
            // 
            // txtUrl
            // 
            this.txtUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUrl.Location = new System.Drawing.Point(3, 3);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.PromptText = "http://www.example.com/exampleimage.png";
            this.txtUrl.Size = new System.Drawing.Size(280, 23);
            this.txtUrl.TabIndex = 1;
            // 
            // picImagePreview
            // 
            this.picImagePreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picImagePreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picImagePreview.InitialImage = global::Renlerio.MPC.WinApps.Common.Properties.Resources.Preview;
            this.picImagePreview.Location = new System.Drawing.Point(0, 0);
            this.picImagePreview.Name = "picImagePreview";
            this.picImagePreview.Size = new System.Drawing.Size(255, 289);
            this.picImagePreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picImagePreview.TabIndex = 6;
            this.picImagePreview.TabStop = false;
            this.picImagePreview.TileSetting = Renlerio.MPC.WinApps.Common.Controls.BackgroundImageRepeat.RepeatFill;
            // 
            // ImageChooserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(592, 373);
            this.Controls.Add(this.cboImageType);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblMsg);
            this.Controls.Add(this.contents);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 399);
            this.Name = "ImageChooserForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Image Selector";
            this.contents.Panel1.ResumeLayout(false);
            this.contents.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.contents)).EndInit();
            this.contents.ResumeLayout(false);
            this.BuiltinImagePanel.ResumeLayout(false);
            this.FileImagePanel.ResumeLayout(false);
            this.FileImagePanel.PerformLayout();
            this.UrlImagePanel.ResumeLayout(false);
            this.UrlImagePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picImagePreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ImageList iconImageList;
        private System.Windows.Forms.SplitContainer contents;
        private System.Windows.Forms.Panel BuiltinImagePanel;
        private Renlerio.MPC.WinApps.Common.Controls.BuiltInImageListView lvwBuiltinFiles;
        private System.Windows.Forms.Panel FileImagePanel;
        private Renlerio.MPC.WinApps.Common.Controls.BrowseTextBox txtFile;
        private System.Windows.Forms.Panel UrlImagePanel;
        private Renlerio.MPC.WinApps.Common.Controls.PromptingTextBox txtUrl;
        private System.Windows.Forms.ComboBox cboImageType;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblMsg;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private Renlerio.MPC.WinApps.Common.Controls.TileablePictureBox picImagePreview;
        private System.Windows.Forms.Button btnLoadFromUrl;
    }
}
