namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    partial class NumberCustomEditor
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
            this.txtCustom = new System.Windows.Forms.TextBox();
            this.lstFormat = new System.Windows.Forms.ListBox();
            this.cboRounding = new System.Windows.Forms.ComboBox();
            this.lblRounding = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblCustomFormat;
            System.Windows.Forms.Label lblNamedFormat;
            lblCustomFormat = new System.Windows.Forms.Label();
            lblNamedFormat = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblCustomFormat
            // 
            lblCustomFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            lblCustomFormat.AutoSize = true;
            lblCustomFormat.Location = new System.Drawing.Point(3, 270);
            lblCustomFormat.Name = "lblCustomFormat";
            lblCustomFormat.Size = new System.Drawing.Size(86, 13);
            lblCustomFormat.TabIndex = 2;
            lblCustomFormat.Text = "&Custom format:";
            // 
            // lblNamedFormat
            // 
            lblNamedFormat.AutoSize = true;
            lblNamedFormat.Location = new System.Drawing.Point(3, 6);
            lblNamedFormat.Name = "lblNamedFormat";
            lblNamedFormat.Size = new System.Drawing.Size(83, 13);
            lblNamedFormat.TabIndex = 0;
            lblNamedFormat.Text = "&Named format:";
            // 
            // txtCustom
            // 
            this.txtCustom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCustom.Location = new System.Drawing.Point(117, 267);
            this.txtCustom.Name = "txtCustom";
            this.txtCustom.Size = new System.Drawing.Size(213, 22);
            this.txtCustom.TabIndex = 3;
            this.txtCustom.TextChanged += new System.EventHandler(this.txtCustom_TextChanged);
            // 
            // lstFormat
            // 
            this.lstFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstFormat.FormattingEnabled = true;
            this.lstFormat.IntegralHeight = false;
            this.lstFormat.Location = new System.Drawing.Point(117, 3);
            this.lstFormat.Name = "lstFormat";
            this.lstFormat.Size = new System.Drawing.Size(213, 258);
            this.lstFormat.TabIndex = 1;
            this.lstFormat.SelectedIndexChanged += new System.EventHandler(this.lstFormat_SelectedIndexChanged);
            // 
            // cboRounding
            // 
            this.cboRounding.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboRounding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRounding.FormattingEnabled = true;
            this.cboRounding.Location = new System.Drawing.Point(117, 295);
            this.cboRounding.Name = "cboRounding";
            this.cboRounding.Size = new System.Drawing.Size(213, 21);
            this.cboRounding.TabIndex = 11;
            // 
            // lblRounding
            // 
            this.lblRounding.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblRounding.AutoSize = true;
            this.lblRounding.Location = new System.Drawing.Point(3, 298);
            this.lblRounding.Name = "lblRounding";
            this.lblRounding.Size = new System.Drawing.Size(62, 13);
            this.lblRounding.TabIndex = 10;
            this.lblRounding.Text = "&Rounding:";
            // 
            // NumberCustomEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cboRounding);
            this.Controls.Add(this.lblRounding);
            this.Controls.Add(lblCustomFormat);
            this.Controls.Add(this.txtCustom);
            this.Controls.Add(lblNamedFormat);
            this.Controls.Add(this.lstFormat);
            this.Name = "NumberCustomEditor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtCustom;
        private System.Windows.Forms.ListBox lstFormat;
        private System.Windows.Forms.ComboBox cboRounding;
        private System.Windows.Forms.Label lblRounding;
    }
}
