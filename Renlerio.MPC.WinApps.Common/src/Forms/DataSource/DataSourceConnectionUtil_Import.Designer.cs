namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
    partial class DataSourceConnectionUtil_Import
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
            this.txtExportFile = new Renlerio.MPC.WinApps.Common.Controls.BrowseTextBox(this.components);
            lblExportFile = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblExportFile
            // 
            lblExportFile.AutoSize = true;
            lblExportFile.Location = new System.Drawing.Point(3, 38);
            lblExportFile.Name = "lblExportFile";
            lblExportFile.Size = new System.Drawing.Size(65, 13);
            lblExportFile.TabIndex = 10005;
            lblExportFile.Text = "Import &File:";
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
            // DataSourceConnectionUtil_Import
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(lblExportFile);
            this.Controls.Add(this.txtExportFile);
            this.Controls.Add(this.label1);
            this.Name = "DataSourceConnectionUtil_Import";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.txtExportFile, 0);
            this.Controls.SetChildIndex(lblExportFile, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Controls.BrowseTextBox txtExportFile;
        private System.Windows.Forms.Label label1;
    }
}
