/*
 * Lays out the money editor: min and max decimal place and precision spinners limited to 0 to 16
 * and starting at 2, the symbol and rounding drop-down lists, and the padding and parentheses
 * checkboxes. Spinner and checkbox changes go to handlers here, while the two lists get theirs in
 * the constructor.
 */
namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
  partial class NumberMoneyEditor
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
      // InitializeComponent does not assign components, so here only the base disposal runs.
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
      this.cboSymbol = new System.Windows.Forms.ComboBox();
      this.udMinDecimalPlaces = new Renlerio.MPC.WinApps.Common.Controls.NumericSpinner();
      this.chkPaddingSpace = new System.Windows.Forms.CheckBox();
      this.udPrecision = new Renlerio.MPC.WinApps.Common.Controls.NumericSpinner();
      this.udMaxDecimalPlaces = new Renlerio.MPC.WinApps.Common.Controls.NumericSpinner();
      this.chkNegativeInParentheses = new System.Windows.Forms.CheckBox();
      this.cboRounding = new System.Windows.Forms.ComboBox();
      this.lblRounding = new System.Windows.Forms.Label();
      System.Windows.Forms.Label lblDecimalPlaces = new System.Windows.Forms.Label();
      System.Windows.Forms.Label lblSymbol = new System.Windows.Forms.Label();
      System.Windows.Forms.Label lblPrecision = new System.Windows.Forms.Label();
      System.Windows.Forms.Label lblMax = new System.Windows.Forms.Label();
      System.Windows.Forms.Label lblMin = new System.Windows.Forms.Label();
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
      // lblSymbol
      // 
      lblSymbol.AutoSize = true;
      lblSymbol.Location = new System.Drawing.Point(3, 98);
      lblSymbol.Name = "lblSymbol";
      lblSymbol.Size = new System.Drawing.Size(47, 13);
      lblSymbol.TabIndex = 8;
      lblSymbol.Text = "&Symbol:";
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
      // lblMax
      // 
      lblMax.AutoSize = true;
      lblMax.Location = new System.Drawing.Point(194, 0);
      lblMax.Name = "lblMax";
      lblMax.Size = new System.Drawing.Size(31, 13);
      lblMax.TabIndex = 2;
      lblMax.Text = "Max:";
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
      // cboSymbol
      // 
      this.cboSymbol.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cboSymbol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboSymbol.FormattingEnabled = true;
      this.cboSymbol.Location = new System.Drawing.Point(117, 95);
      this.cboSymbol.Name = "cboSymbol";
      this.cboSymbol.Size = new System.Drawing.Size(213, 21);
      this.cboSymbol.TabIndex = 9;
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
      this.udMinDecimalPlaces.TabIndex = 3;
      this.udMinDecimalPlaces.Value = new decimal(new int[] {
      2,
      0,
      0,
      0});
      this.udMinDecimalPlaces.ValueChanged += new System.EventHandler(this.udMinDecimalPlaces_ValueChanged);
      // 
      // chkPaddingSpace
      // 
      this.chkPaddingSpace.AutoSize = true;
      this.chkPaddingSpace.Location = new System.Drawing.Point(117, 122);
      this.chkPaddingSpace.Name = "chkPaddingSpace";
      this.chkPaddingSpace.Size = new System.Drawing.Size(126, 17);
      this.chkPaddingSpace.TabIndex = 10;
      this.chkPaddingSpace.Text = "&Add padding space";
      this.chkPaddingSpace.UseVisualStyleBackColor = true;
      this.chkPaddingSpace.CheckedChanged += new System.EventHandler(this.chkPaddingSpace_CheckedChanged);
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
      // chkNegativeInParentheses
      // 
      this.chkNegativeInParentheses.AutoSize = true;
      this.chkNegativeInParentheses.Location = new System.Drawing.Point(117, 72);
      this.chkNegativeInParentheses.Name = "chkNegativeInParentheses";
      this.chkNegativeInParentheses.Size = new System.Drawing.Size(150, 17);
      this.chkNegativeInParentheses.TabIndex = 7;
      this.chkNegativeInParentheses.Text = "&Negative in parentheses";
      this.chkNegativeInParentheses.UseVisualStyleBackColor = true;
      this.chkNegativeInParentheses.CheckedChanged += new System.EventHandler(this.chkNegativeInParentheses_CheckedChanged);
      // 
      // cboRounding
      // 
      this.cboRounding.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cboRounding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboRounding.FormattingEnabled = true;
      this.cboRounding.Location = new System.Drawing.Point(117, 145);
      this.cboRounding.Name = "cboRounding";
      this.cboRounding.Size = new System.Drawing.Size(213, 21);
      this.cboRounding.TabIndex = 12;
      // 
      // lblRounding
      // 
      this.lblRounding.AutoSize = true;
      this.lblRounding.Location = new System.Drawing.Point(3, 148);
      this.lblRounding.Name = "lblRounding";
      this.lblRounding.Size = new System.Drawing.Size(62, 13);
      this.lblRounding.TabIndex = 11;
      this.lblRounding.Text = "&Rounding:";
      // 
      // NumberMoneyEditor
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.cboRounding);
      this.Controls.Add(this.lblRounding);
      this.Controls.Add(this.chkNegativeInParentheses);
      this.Controls.Add(this.udMaxDecimalPlaces);
      this.Controls.Add(this.udPrecision);
      this.Controls.Add(lblPrecision);
      this.Controls.Add(this.chkPaddingSpace);
      this.Controls.Add(lblSymbol);
      this.Controls.Add(this.cboSymbol);
      this.Controls.Add(this.udMinDecimalPlaces);
      this.Controls.Add(lblDecimalPlaces);
      this.Controls.Add(lblMax);
      this.Controls.Add(lblMin);
      this.Name = "NumberMoneyEditor";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

        #endregion

        private Renlerio.MPC.WinApps.Common.Controls.NumericSpinner udMinDecimalPlaces;
    private System.Windows.Forms.ComboBox cboSymbol;
    private System.Windows.Forms.CheckBox chkPaddingSpace;
    private Renlerio.MPC.WinApps.Common.Controls.NumericSpinner udPrecision;
    private Renlerio.MPC.WinApps.Common.Controls.NumericSpinner udMaxDecimalPlaces;
    private System.Windows.Forms.CheckBox chkNegativeInParentheses;
    private System.Windows.Forms.ComboBox cboRounding;
    private System.Windows.Forms.Label lblRounding;
    }
}
