namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
    partial class DataSourceConnection_Assembly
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
            System.Windows.Forms.Label lblAsmName;
            System.Windows.Forms.Panel pnlContent;
            this.txtAsmName = new Renlerio.MPC.WinApps.Common.Controls.BrowseTextBox(this.components);
            this.txtConnectionName = new System.Windows.Forms.TextBox();
            this.lblConnectionName = new System.Windows.Forms.Label();
            lblAsmName = new System.Windows.Forms.Label();
            pnlContent = new System.Windows.Forms.Panel();
            pnlContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblAsmName
            // 
            lblAsmName.AutoSize = true;
            lblAsmName.Location = new System.Drawing.Point(3, 0);
            lblAsmName.Name = "lblPath";
            lblAsmName.Size = new System.Drawing.Size(57, 13);
            lblAsmName.TabIndex = 0;
            lblAsmName.Text = "&Assembly:";
            // 
            // pnlContent
            // 
            pnlContent.Controls.Add(this.txtAsmName);
            pnlContent.Controls.Add(lblAsmName);
            pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlContent.Location = new System.Drawing.Point(0, 78);
            pnlContent.Name = "pnlContent";
            pnlContent.Size = new System.Drawing.Size(500, 232);
            pnlContent.TabIndex = 1;
            // 
            // txtAsmName
            // 
            this.txtAsmName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAsmName.BackColor = System.Drawing.SystemColors.Window;
            this.txtAsmName.Location = new System.Drawing.Point(3, 16);
            this.txtAsmName.Name = "txtAsmName";
            this.txtAsmName.ReadOnly = true;
            this.txtAsmName.Size = new System.Drawing.Size(494, 22);
            this.txtAsmName.Style = Renlerio.MPC.WinApps.Common.Controls.BrowseTextBoxStyle.Default;
            this.txtAsmName.TabIndex = 1;
            this.txtAsmName.Browse += new System.EventHandler(this.txtAsmName_Browse);
            this.txtAsmName.TextChanged += new System.EventHandler(this.txtAsmName_TextChanged);
            this.txtAsmName.Enter += new System.EventHandler(this.txtAsmName_Enter);
            // 
            // txtConnectionName
            // 
            this.txtConnectionName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtConnectionName.Location = new System.Drawing.Point(3, 62);
            this.txtConnectionName.MaxLength = 255;
            this.txtConnectionName.Name = "txtConnectionName";
            this.txtConnectionName.Size = new System.Drawing.Size(494, 20);
            this.txtConnectionName.TabIndex = 4;
            this.txtConnectionName.TextChanged += new System.EventHandler(this.txtConnectionName_TextChanged);
            // 
            // lblConnectionName
            // 
            this.lblConnectionName.AutoSize = true;
            this.lblConnectionName.Location = new System.Drawing.Point(3, 46);
            this.lblConnectionName.Name = "lblConnectionName";
            this.lblConnectionName.Size = new System.Drawing.Size(99, 13);
            this.lblConnectionName.TabIndex = 3;
            this.lblConnectionName.Text = "Connection &Name";
            // 
            // DataSourceConnection_Assembly
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(pnlContent);
            this.Name = "DataSourceConnection_Assembly";
            this.Controls.SetChildIndex(pnlContent, 0);
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Renlerio.MPC.WinApps.Common.Controls.BrowseTextBox txtAsmName;
        private System.Windows.Forms.TextBox txtConnectionName;
        private System.Windows.Forms.Label lblConnectionName;
    }
}
