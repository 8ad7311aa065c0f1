namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
    partial class DataSourceConnectionUtil_Export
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label lblExportFile;
            this.label1 = new System.Windows.Forms.Label();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.txtExportFile = new Renlerio.MPC.WinApps.Common.Controls.BrowseTextBox(this.components);
            this.btnDeselectAll = new System.Windows.Forms.Button();
            lblExportFile = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblExportFile
            // 
            lblExportFile.AutoSize = true;
            lblExportFile.Location = new System.Drawing.Point(3, 38);
            lblExportFile.Name = "lblExportFile";
            lblExportFile.Size = new System.Drawing.Size(61, 13);
            lblExportFile.TabIndex = 10005;
            lblExportFile.Text = "Export &File";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label1.Location = new System.Drawing.Point(3, 79);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(351, 13);
            this.label1.TabIndex = 10002;
            this.label1.Text = "Only the selected connections will be included in the exported file.";
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Location = new System.Drawing.Point(3, 118);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(75, 23);
            this.btnSelectAll.TabIndex = 10003;
            this.btnSelectAll.Text = "Select All";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // txtExportFile
            // 
            this.txtExportFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtExportFile.Location = new System.Drawing.Point(3, 54);
            this.txtExportFile.Name = "txtExportFile";
            this.txtExportFile.Size = new System.Drawing.Size(494, 22);
            this.txtExportFile.Style = Renlerio.MPC.WinApps.Common.Controls.BrowseTextBoxStyle.Default;
            this.txtExportFile.TabIndex = 10004;
            this.txtExportFile.Browse += new System.EventHandler(this.txtExportFile_Browse);
            // 
            // btnDeselectAll
            // 
            this.btnDeselectAll.Location = new System.Drawing.Point(3, 147);
            this.btnDeselectAll.Name = "btnDeselectAll";
            this.btnDeselectAll.Size = new System.Drawing.Size(75, 23);
            this.btnDeselectAll.TabIndex = 10007;
            this.btnDeselectAll.Text = "Deselect All";
            this.btnDeselectAll.UseVisualStyleBackColor = true;
            this.btnDeselectAll.Click += new System.EventHandler(this.btnDeselectAll_Click);
            // 
            // DataSourceConnectionUtil_Export
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnDeselectAll);
            this.Controls.Add(lblExportFile);
            this.Controls.Add(this.txtExportFile);
            this.Controls.Add(this.btnSelectAll);
            this.Controls.Add(this.label1);
            this.Name = "DataSourceConnectionUtil_Export";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.btnSelectAll, 0);
            this.Controls.SetChildIndex(this.txtExportFile, 0);
            this.Controls.SetChildIndex(lblExportFile, 0);
            this.Controls.SetChildIndex(this.btnDeselectAll, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Controls.BrowseTextBox txtExportFile;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.Button btnDeselectAll;
    }
}
