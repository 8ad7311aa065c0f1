namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    partial class TextHtmlElementEditor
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
            this.lblElement = new System.Windows.Forms.Label();
            this.cboHtmlTag = new System.Windows.Forms.ComboBox();
            this.props = new System.Windows.Forms.PropertyGrid();
            this.chkAllowFormatOnReports = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblElement
            // 
            this.lblElement.AutoSize = true;
            this.lblElement.Location = new System.Drawing.Point(3, 6);
            this.lblElement.Name = "lblElement";
            this.lblElement.Size = new System.Drawing.Size(59, 13);
            this.lblElement.TabIndex = 0;
            this.lblElement.Text = "&HTML Tag:";
            // 
            // cboHtmlTag
            // 
            this.cboHtmlTag.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboHtmlTag.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboHtmlTag.FormattingEnabled = true;
            this.cboHtmlTag.Location = new System.Drawing.Point(117, 3);
            this.cboHtmlTag.Name = "cboHtmlTag";
            this.cboHtmlTag.Size = new System.Drawing.Size(213, 21);
            this.cboHtmlTag.TabIndex = 1;
            this.cboHtmlTag.SelectedIndexChanged += new System.EventHandler(this.cboHtmlTag_SelectedIndexChanged);
            // 
            // props
            // 
            this.props.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.props.HelpVisible = false;
            this.props.Location = new System.Drawing.Point(117, 30);
            this.props.Name = "props";
            this.props.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this.props.Size = new System.Drawing.Size(213, 263);
            this.props.TabIndex = 2;
            this.props.ToolbarVisible = false;
            // 
            // chkAllowFormatOnReports
            // 
            this.chkAllowFormatOnReports.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkAllowFormatOnReports.AutoSize = true;
            this.chkAllowFormatOnReports.Location = new System.Drawing.Point(117, 299);
            this.chkAllowFormatOnReports.Name = "chkAllowFormatOnReports";
            this.chkAllowFormatOnReports.Size = new System.Drawing.Size(149, 17);
            this.chkAllowFormatOnReports.TabIndex = 3;
            this.chkAllowFormatOnReports.Text = "&Allow format on reports";
            this.chkAllowFormatOnReports.UseVisualStyleBackColor = true;
            this.chkAllowFormatOnReports.CheckedChanged += new System.EventHandler(this.chkAllowFormatOnReports_CheckedChanged);
            // 
            // TextHtmlElementEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkAllowFormatOnReports);
            this.Controls.Add(this.props);
            this.Controls.Add(this.lblElement);
            this.Controls.Add(this.cboHtmlTag);
            this.Name = "TextHtmlElementEditor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox cboHtmlTag;
        private System.Windows.Forms.PropertyGrid props;
        private System.Windows.Forms.Label lblElement;
        private System.Windows.Forms.CheckBox chkAllowFormatOnReports;
    }
}
