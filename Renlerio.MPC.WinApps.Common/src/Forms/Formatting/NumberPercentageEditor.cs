/*
 * Lets the user choose minimum and maximum decimal places, a precision, a padding space and a
 * midpoint rounding mode. It turns those controls into a NumberPercentagePropertyFormat, a .NET
 * format string and a formatted sample. The metadata, format string and sample are computed
 * properties, so each is rebuilt from the current control values whenever it is read. Each control
 * change calls OnFormatPropertyChanged. The _synchingValues flag is shared by SetFormats and the
 * two decimal-place handlers so that spinner values set by code do not re-trigger the handlers'
 * min/max correction.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WinApps.Common.Controls;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
	/// <summary>
	/// Editor control for formatting number properties as percentages.
	/// </summary>
	public class NumberPercentageEditor: NumberEditorBase
	{
		/// <summary>
		/// While true, both decimal-place ValueChanged handlers do nothing, which stops them
		/// correcting each other and raising extra change notifications.
		/// </summary>
		private bool _synchingValues;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;
		private NumericSpinner udMinDecimalPlaces;
		private NumericSpinner udPrecision;
		private NumericSpinner udMaxDecimalPlaces;
		private CheckBox chkPaddingSpace;
		private ComboBox cboRounding;
		private Label lblRounding;

		public NumberPercentageEditor()
		{
			InitializeComponent();
			if (!DesignMode)
			{
				BindingHelper.BindEnum<ExpMidpointRounding>(cboRounding, true, null);
				cboRounding.SelectedValueChanged += (sender, args) => OnFormatPropertyChanged();
			}
		}

		/// <summary>
		/// Casts the selected ExpMidpointRounding straight to MidpointRounding, so the two enums
		/// must keep the same numeric values; SetFormats does the reverse cast.
		/// </summary>
		private MidpointRounding _rounding => (MidpointRounding) cboRounding.SelectedValue;

		#region implemented abstract members of PropertyFormatEditorBase

		public override Type FormatMetadataType => typeof(NumberPercentagePropertyFormat);

		public override PropertyFormatBase FormatMetadata => new NumberPercentagePropertyFormat
		{
			Culture = GetSelectedCultureName(),
			MinDecimalPlaces = Convert.ToInt32(udMinDecimalPlaces.Value),
			MaxDecimalPlaces = Convert.ToInt32(udMaxDecimalPlaces.Value),
			Precision = Convert.ToInt32(udPrecision.Value),
			PaddingSpace = chkPaddingSpace.Checked,
			FormatString = formatString,
			Rounding = _rounding,
		};

		public override string DesignCenterFormat
		{
			get
			{
				return getExplicitFormatString(new CultureInfo("en-US"));
			}
		}

		public override void SetFormats(string designCenterFormat, PropertyFormatBase formatMetadata)
		{
			if (!(formatMetadata is NumberPercentagePropertyFormat m))
			{
				return;
			}

			// The spinners are set together, so min and max do not push each other while one is set.
			_synchingValues = true;
			udMinDecimalPlaces.Value = m.MinDecimalPlaces;
			udMaxDecimalPlaces.Value = m.MaxDecimalPlaces;
			udPrecision.Value = m.Precision;
			_synchingValues = false;

			chkPaddingSpace.Checked = m.PaddingSpace;
			cboRounding.SelectedValue = (ExpMidpointRounding) m.Rounding;
			OnFormatPropertyChanged();
		}

		public override bool IsValid => true;

		#endregion

		public override object DefaultSampleValue => "0.50";

		protected override object ApplyFormat(double value)
		{
			// Percent formatting multiplies by 100, so rounding to max + 2 places fixes the last
			// shown digit: 0.123456 with max 2 rounds to 0.1235 and shows as 12.35 percent.
			// Math.Round accepts at most 15 digits, so max values of 14 to 16 all round to 15
			// places.
			value = Math.Round(value, Math.Min(Convert.ToInt32(udMaxDecimalPlaces.Value) + 2, 15), _rounding);
			var culture = Culture ?? new CultureInfo(CultureInfo.CurrentUICulture.Name);
			// Pattern 0 puts a space between the number and the symbol (n %, -n %), and pattern 1
			// leaves it out (n%, -n%).
			culture.NumberFormat.PercentPositivePattern = chkPaddingSpace.Checked ? 0 : 1;
			culture.NumberFormat.PercentNegativePattern = chkPaddingSpace.Checked ? 0 : 1;
			return value.ToString(formatString, culture);
		}

		private string formatString
		{
			get
			{
				string result;
				// Equal limits give a standard specifier such as P2. Otherwise a custom pattern of
				// 0 and # digits is needed so that unneeded trailing places are dropped.
				if (udMinDecimalPlaces.Value == udMaxDecimalPlaces.Value)
				{
					//Conventional format is sufficient
					var format = new StringBuilder();
					format.Append('P');
					format.Append(udMinDecimalPlaces.Value);
					result = format.ToString();
				}
				else
				{
					result = getExplicitFormatString(Culture ?? new CultureInfo("en-US"));
				}

				return result;
			}
		}

		private string getExplicitFormatString(CultureInfo c)
		{
			var format = new StringBuilder();
			// Zero is formatted with the culture's standard P pattern only to learn whether the
			// symbol comes first and whether the culture puts a space beside it.
			var pattern = 0.0.ToString("P", c);
			var startsWithSymbol = pattern.StartsWith(c.NumberFormat.PercentSymbol);

			// A space the culture already uses is kept even with the box unchecked; checking the
			// box adds one where the culture has none.
			var usePaddingSpace = chkPaddingSpace.Checked ||
			                      (startsWithSymbol
				                      ? pattern.StartsWith(c.NumberFormat.PercentSymbol + " ")
				                      : pattern.EndsWith(" " + c.NumberFormat.PercentSymbol));

			if (startsWithSymbol)
			{
				format.Append(c.NumberFormat.PercentSymbol);
				if (usePaddingSpace) format.Append(' ');
			}

			format.Append('0');
			// A point is added whenever max is above zero. With min 1, max 3 and a trailing symbol
			// without a space, the result is 0.0##%; with both at 0 it is 0%.
			if (udMinDecimalPlaces.Value > 0 || (udMaxDecimalPlaces.Value > udMinDecimalPlaces.Value && 0 == udMinDecimalPlaces.Value)) format.Append('.');
			format.Append('0', (int) udMinDecimalPlaces.Value);
			format.Append('#', (int) (udMaxDecimalPlaces.Value - udMinDecimalPlaces.Value));
			if (!startsWithSymbol)
			{
				if (usePaddingSpace) format.Append(' ');
				format.Append(c.NumberFormat.PercentSymbol);
			}

			return format.ToString();
		}

		/// <summary>
		/// Raising min above max pulls max up to match, with the flag set so that max's handler
		/// stays idle; one change notification follows.
		/// </summary>
		private void udMinDecimalPlaces_ValueChanged(object sender, EventArgs e)
		{
			if (!_synchingValues)
			{
				if (udMinDecimalPlaces.Value > udMaxDecimalPlaces.Value)
				{
					_synchingValues = true;
					udMaxDecimalPlaces.Value = udMinDecimalPlaces.Value;
					_synchingValues = false;
				}

				OnFormatPropertyChanged();
			}
		}

		private void udMaxDecimalPlaces_ValueChanged(object sender, EventArgs e)
		{
			if (!_synchingValues)
			{
				if (udMaxDecimalPlaces.Value < udMinDecimalPlaces.Value)
				{
					_synchingValues = true;
					udMinDecimalPlaces.Value = udMaxDecimalPlaces.Value;
					_synchingValues = false;
				}

				OnFormatPropertyChanged();
			}
		}

		private void chkPaddingSpace_CheckedChanged(object sender, EventArgs e)
		{
			OnFormatPropertyChanged();
		}

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.udMinDecimalPlaces = new Renlerio.MPC.WinApps.Common.Controls.NumericSpinner();
			this.udPrecision = new Renlerio.MPC.WinApps.Common.Controls.NumericSpinner();
			this.udMaxDecimalPlaces = new Renlerio.MPC.WinApps.Common.Controls.NumericSpinner();
			this.chkPaddingSpace = new System.Windows.Forms.CheckBox();
			this.cboRounding = new System.Windows.Forms.ComboBox();
			this.lblRounding = new System.Windows.Forms.Label();
			System.Windows.Forms.Label lblDecimalPlaces;
			System.Windows.Forms.Label lblPrecision;
			System.Windows.Forms.Label lblMax;
			System.Windows.Forms.Label lblMin;
			lblDecimalPlaces = new System.Windows.Forms.Label();
			lblPrecision = new System.Windows.Forms.Label();
			lblMax = new System.Windows.Forms.Label();
			lblMin = new System.Windows.Forms.Label();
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
			// lblMax
			// 
			lblMax.AutoSize = true;
			lblMax.Location = new System.Drawing.Point(194, 0);
			lblMax.Name = "lblMax";
			lblMax.Size = new System.Drawing.Size(31, 13);
			lblMax.TabIndex = 3;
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
			// udMinDecimalPlaces
			// 
			this.udMinDecimalPlaces.Font = new System.Drawing.Font("Segoe UI", 8.25F);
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
			this.udPrecision.Font = new System.Drawing.Font("Segoe UI", 8.25F);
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
			this.udMaxDecimalPlaces.Font = new System.Drawing.Font("Segoe UI", 8.25F);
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
			// chkPaddingSpace
			// 
			this.chkPaddingSpace.AutoSize = true;
			this.chkPaddingSpace.Location = new System.Drawing.Point(117, 72);
			this.chkPaddingSpace.Name = "chkPaddingSpace";
			this.chkPaddingSpace.Size = new System.Drawing.Size(126, 17);
			this.chkPaddingSpace.TabIndex = 7;
			this.chkPaddingSpace.Text = "&Add padding space";
			this.chkPaddingSpace.UseVisualStyleBackColor = true;
			this.chkPaddingSpace.CheckedChanged += new System.EventHandler(this.chkPaddingSpace_CheckedChanged);
			// 
			// cboRounding
			// 
			this.cboRounding.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.cboRounding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboRounding.FormattingEnabled = true;
			this.cboRounding.Location = new System.Drawing.Point(117, 95);
			this.cboRounding.Name = "cboRounding";
			this.cboRounding.Size = new System.Drawing.Size(213, 21);
			this.cboRounding.TabIndex = 11;
			// 
			// lblRounding
			// 
			this.lblRounding.AutoSize = true;
			this.lblRounding.Location = new System.Drawing.Point(3, 98);
			this.lblRounding.Name = "lblRounding";
			this.lblRounding.Size = new System.Drawing.Size(62, 13);
			this.lblRounding.TabIndex = 10;
			this.lblRounding.Text = "&Rounding:";
			// 
			// NumberPercentageEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cboRounding);
			this.Controls.Add(this.lblRounding);
			this.Controls.Add(this.chkPaddingSpace);
			this.Controls.Add(this.udMaxDecimalPlaces);
			this.Controls.Add(this.udPrecision);
			this.Controls.Add(lblPrecision);
			this.Controls.Add(this.udMinDecimalPlaces);
			this.Controls.Add(lblDecimalPlaces);
			this.Controls.Add(lblMax);
			this.Controls.Add(lblMin);
			this.Name = "NumberPercentageEditor";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
