namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
  partial class NumberNumberEditor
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
      this.chkThousands = new System.Windows.Forms.CheckBox();
      this.udMinDecimalPlaces = new Renlerio.MPC.WinApps.Common.Controls.NumericSpinner();
      this.udPrecision = new Renlerio.MPC.WinApps.Common.Controls.NumericSpinner();
      this.udMaxDecimalPlaces = new Renlerio.MPC.WinApps.Common.Controls.NumericSpinner();
      this.lblRounding = new System.Windows.Forms.Label();
      this.cboRounding = new System.Windows.Forms.ComboBox();
      System.Windows.Forms.Label lblDecimalPlaces = new System.Windows.Forms.Label();
      System.Windows.Forms.Label lblPrecision = new System.Windows.Forms.Label();
      System.Windows.Forms.Label lblMin = new System.Windows.Forms.Label();
      System.Windows.Forms.Label lblMax = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // lblDecimalPlaces
      // 
      lblDecimalPlaces.AutoSize = true;
      lblDecimalPlaces.Location = new System.Drawing.Point(3, 19);
      lblDecimalPlaces.Name = "lblDecimalPlaces";
      lblDecimalPlaces.Size = new System.Drawing.Size(85, 13);
      lblDecimalPlaces.TabIndex = 0;
      lblDecimalPlaces.Text = "&Decimal places:";
      // 
      // lblPrecision
      // 
      lblPrecision.AutoSize = true;
      lblPrecision.Location = new System.Drawing.Point(3, 47);
      lblPrecision.Name = "lblPrecision";
      lblPrecision.Size = new System.Drawing.Size(56, 13);
      lblPrecision.TabIndex = 5;
      lblPrecision.Text = "&Precision:";
      // 
      // lblMin
      // 
      lblMin.AutoSize = true;
      lblMin.Location = new System.Drawing.Point(114, 0);
      lblMin.Name = "lblMin";
      lblMin.Size = new System.Drawing.Size(30, 13);
      lblMin.TabIndex = 1;
      lblMin.Text = "Min:";
      // 
      // lblMax
      // 
      lblMax.AutoSize = true;
      lblMax.Location = new System.Drawing.Point(194, 0);
      lblMax.Name = "lblMax";
      lblMax.Size = new System.Drawing.Size(31, 13);
      lblMax.TabIndex = 3;
      lblMax.Text = "Max:";
      // 
      // chkThousands
      // 
      this.chkThousands.AutoSize = true;
      this.chkThousands.Location = new System.Drawing.Point(117, 72);
      this.chkThousands.Name = "chkThousands";
      this.chkThousands.Size = new System.Drawing.Size(142, 17);
      this.chkThousands.TabIndex = 7;
      this.chkThousands.Text = "&Show 1000\'s separator";
      this.chkThousands.UseVisualStyleBackColor = true;
      this.chkThousands.CheckedChanged += new System.EventHandler(this.chkThousands_CheckedChanged);
      // 
      // udMinDecimalPlaces
      // 
      this.udMinDecimalPlaces.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.udMinDecimalPlaces.Location = new System.Drawing.Point(117, 16);
      this.udMinDecimalPlaces.Maximum = new decimal(new int[] {
      16,
      0,
      0,
      0});
      this.udMinDecimalPlaces.Minimum = new decimal(new int[] {
      0,
      0,
      0,
      0});
      this.udMinDecimalPlaces.Name = "udMinDecimalPlaces";
      this.udMinDecimalPlaces.Size = new System.Drawing.Size(74, 22);
      this.udMinDecimalPlaces.TabIndex = 2;
      this.udMinDecimalPlaces.Value = new decimal(new int[] {
      2,
      0,
      0,
      0});
      this.udMinDecimalPlaces.ValueChanged += new System.EventHandler(this.udMinDecimalPlaces_ValueChanged);
      // 
      // udPrecision
      // 
      this.udPrecision.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.udPrecision.Location = new System.Drawing.Point(117, 44);
      this.udPrecision.Maximum = new decimal(new int[] {
      16,
      0,
      0,
      0});
      this.udPrecision.Minimum = new decimal(new int[] {
      0,
      0,
      0,
      0});
      this.udPrecision.Name = "udPrecision";
      this.udPrecision.Size = new System.Drawing.Size(74, 22);
      this.udPrecision.TabIndex = 6;
      this.udPrecision.Value = new decimal(new int[] {
      2,
      0,
      0,
      0});
      // 
      // udMaxDecimalPlaces
      // 
      this.udMaxDecimalPlaces.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.udMaxDecimalPlaces.Location = new System.Drawing.Point(197, 16);
      this.udMaxDecimalPlaces.Maximum = new decimal(new int[] {
      16,
      0,
      0,
      0});
      this.udMaxDecimalPlaces.Minimum = new decimal(new int[] {
      0,
      0,
      0,
      0});
      this.udMaxDecimalPlaces.Name = "udMaxDecimalPlaces";
      this.udMaxDecimalPlaces.Size = new System.Drawing.Size(74, 22);
      this.udMaxDecimalPlaces.TabIndex = 4;
      this.udMaxDecimalPlaces.Value = new decimal(new int[] {
      2,
      0,
      0,
      0});
      this.udMaxDecimalPlaces.ValueChanged += new System.EventHandler(this.udMaxDecimalPlaces_ValueChanged);
      // 
      // lblRounding
      // 
      this.lblRounding.AutoSize = true;
      this.lblRounding.Location = new System.Drawing.Point(3, 98);
      this.lblRounding.Name = "lblRounding";
      this.lblRounding.Size = new System.Drawing.Size(62, 13);
      this.lblRounding.TabIndex = 8;
      this.lblRounding.Text = "&Rounding:";
      // 
      // cboRounding
      // 
      this.cboRounding.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cboRounding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboRounding.FormattingEnabled = true;
      this.cboRounding.Location = new System.Drawing.Point(117, 95);
      this.cboRounding.Name = "cboRounding";
      this.cboRounding.Size = new System.Drawing.Size(213, 21);
      this.cboRounding.TabIndex = 9;
      // 
      // NumberNumberEditor
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.cboRounding);
      this.Controls.Add(this.lblRounding);
      this.Controls.Add(this.udMaxDecimalPlaces);
      this.Controls.Add(this.udPrecision);
      this.Controls.Add(lblPrecision);
      this.Controls.Add(this.udMinDecimalPlaces);
      this.Controls.Add(this.chkThousands);
      this.Controls.Add(lblDecimalPlaces);
      this.Controls.Add(lblMax);
      this.Controls.Add(lblMin);
      this.Name = "NumberNumberEditor";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

        #endregion

        private System.Windows.Forms.CheckBox chkThousands;
        private Renlerio.MPC.WinApps.Common.Controls.NumericSpinner udMinDecimalPlaces;
    private Renlerio.MPC.WinApps.Common.Controls.NumericSpinner udPrecision;
    private Renlerio.MPC.WinApps.Common.Controls.NumericSpinner udMaxDecimalPlaces;
    private System.Windows.Forms.Label lblRounding;
    private System.Windows.Forms.ComboBox cboRounding;
  }
}
