namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    partial class BooleanGraphicalEditor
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
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lvImages = new System.Windows.Forms.ListView();
            this.col = new System.Windows.Forms.ColumnHeader();
            this.chkAllowFormatOnReports = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Label lblImage;
            lblImage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblImage
            // 
            lblImage.AutoSize = true;
            lblImage.Location = new System.Drawing.Point(3, 6);
            lblImage.Name = "lblImage";
            lblImage.Size = new System.Drawing.Size(41, 13);
            lblImage.TabIndex = 0;
            lblImage.Text = "&Image:";
            // 
            // lvImages
            // 
            this.lvImages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvImages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.col});
            this.lvImages.FullRowSelect = true;
            this.lvImages.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvImages.HideSelection = false;
            this.lvImages.Location = new System.Drawing.Point(117, 3);
            this.lvImages.MultiSelect = false;
            this.lvImages.Name = "lvImages";
            this.lvImages.Size = new System.Drawing.Size(213, 290);
            this.lvImages.TabIndex = 1;
            this.lvImages.UseCompatibleStateImageBehavior = false;
            this.lvImages.View = System.Windows.Forms.View.Details;
            this.lvImages.SelectedIndexChanged += new System.EventHandler(this.lvImages_SelectedIndexChanged);
            this.lvImages.Enter += new System.EventHandler(this.lvImages_Enter);
            this.lvImages.Resize += new System.EventHandler(this.lvImages_Resize);
            // 
            // col
            // 
            this.col.Text = "Image";
            // 
            // chkAllowFormatOnReports
            // 
            this.chkAllowFormatOnReports.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkAllowFormatOnReports.AutoSize = true;
            this.chkAllowFormatOnReports.Location = new System.Drawing.Point(117, 299);
            this.chkAllowFormatOnReports.Name = "chkAllowFormatOnReports";
            this.chkAllowFormatOnReports.Size = new System.Drawing.Size(149, 17);
            this.chkAllowFormatOnReports.TabIndex = 2;
            this.chkAllowFormatOnReports.Text = "&Allow format on reports";
            this.chkAllowFormatOnReports.UseVisualStyleBackColor = true;
            this.chkAllowFormatOnReports.CheckedChanged += new System.EventHandler(this.chkAllowFormatOnReports_CheckedChanged);
            // 
            // BooleanGraphicalEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkAllowFormatOnReports);
            this.Controls.Add(this.lvImages);
            this.Controls.Add(lblImage);
            this.Name = "BooleanGraphicalEditor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ListView lvImages;
        private System.Windows.Forms.ColumnHeader col;
        private System.Windows.Forms.CheckBox chkAllowFormatOnReports;
    }
}
