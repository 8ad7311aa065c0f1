namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
    partial class TextTelephoneNumberEditor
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
            this.cboSeparator = new System.Windows.Forms.ComboBox();
            this.chkAllowAlpha = new System.Windows.Forms.CheckBox();
            this.chkIncludeFormatInValue = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Label lblDesc = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblSeparator = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblDesc
            // 
            lblDesc.Dock = System.Windows.Forms.DockStyle.Bottom;
            lblDesc.Location = new System.Drawing.Point(0, 244);
            lblDesc.Name = "lblDesc";
            lblDesc.Size = new System.Drawing.Size(333, 75);
            lblDesc.TabIndex = 4;
            lblDesc.Text = "Formats a text value to the standard US/Canada phone number format.  A value that" +
    " doesn\'t conform to the pattern will be presented unformatted.";
            // 
            // lblSeparator
            // 
            lblSeparator.AutoSize = true;
            lblSeparator.Location = new System.Drawing.Point(3, 6);
            lblSeparator.Name = "lblSeparator";
            lblSeparator.Size = new System.Drawing.Size(60, 13);
            lblSeparator.TabIndex = 0;
            lblSeparator.Text = "&Separator:";
            // 
            // cboSeparator
            // 
            this.cboSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.cboSeparator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSeparator.FormattingEnabled = true;
            this.cboSeparator.Location = new System.Drawing.Point(117, 3);
            this.cboSeparator.Name = "cboSeparator";
            this.cboSeparator.Size = new System.Drawing.Size(213, 21);
            this.cboSeparator.TabIndex = 1;
            this.cboSeparator.SelectedIndexChanged += new System.EventHandler(this.cboSeparator_SelectedIndexChanged);
            // 
            // chkAllowAlpha
            // 
            this.chkAllowAlpha.AutoSize = true;
            this.chkAllowAlpha.Location = new System.Drawing.Point(117, 30);
            this.chkAllowAlpha.Name = "chkAllowAlpha";
            this.chkAllowAlpha.Size = new System.Drawing.Size(168, 17);
            this.chkAllowAlpha.TabIndex = 2;
            this.chkAllowAlpha.Text = "&Allow alpha characters (A-Z)";
            this.chkAllowAlpha.UseVisualStyleBackColor = true;
            this.chkAllowAlpha.CheckedChanged += new System.EventHandler(this.chkAllowAlpha_CheckedChanged);
            // 
            // chkIncludeFormatInValue
            // 
            this.chkIncludeFormatInValue.AutoSize = true;
            this.chkIncludeFormatInValue.Location = new System.Drawing.Point(117, 53);
            this.chkIncludeFormatInValue.Name = "chkIncludeFormatInValue";
            this.chkIncludeFormatInValue.Size = new System.Drawing.Size(164, 17);
            this.chkIncludeFormatInValue.TabIndex = 3;
            this.chkIncludeFormatInValue.Text = "&Include the format in value";
            this.chkIncludeFormatInValue.UseVisualStyleBackColor = true;
            this.chkIncludeFormatInValue.CheckedChanged += new System.EventHandler(this.chkIncludeFormatInValue_CheckedChanged);
            // 
            // TextTelephoneNumberEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkIncludeFormatInValue);
            this.Controls.Add(this.chkAllowAlpha);
            this.Controls.Add(lblSeparator);
            this.Controls.Add(this.cboSeparator);
            this.Controls.Add(lblDesc);
            this.Name = "TextTelephoneNumberEditor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox cboSeparator;
        private System.Windows.Forms.CheckBox chkAllowAlpha;
        private System.Windows.Forms.CheckBox chkIncludeFormatInValue;
    }
}
