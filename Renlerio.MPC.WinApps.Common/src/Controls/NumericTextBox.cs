using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls
{
	/// <summary>
	/// A text box that takes only a number: digits, a leading minus sign and, with AllowDecimal, one decimal
	/// separator. On leaving it, text below MinValue (or no number) is put back to MinValue.
	/// </summary>
	public class NumericTextBox : TextBox
	{
		private static string DecimalSeparator => CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

		[DefaultValue(false)]
		public bool AllowDecimal { get; set; }

		[DefaultValue(double.MinValue)]
		public double MinValue { get; set; } = double.MinValue;

		/// <summary>
		/// The number in the box; MinValue while the text is no number.
		/// </summary>
		[Browsable(false)]
		public double Value
		{
			get { return double.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out double v) ? v : MinValue; }
			set { Text = value.ToString(AllowDecimal ? "G" : "0", CultureInfo.CurrentCulture); }
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (e.Handled || char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar))
				return;

			string ch = e.KeyChar.ToString();
			bool ok = (ch == "-" && SelectionStart == 0 && MinValue < 0 && !Text.Contains("-"))
				|| (AllowDecimal && ch == DecimalSeparator && !Text.Remove(SelectionStart, SelectionLength).Contains(DecimalSeparator));
			e.Handled = !ok;
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			base.OnValidating(e);
			if (!double.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out double v) || v < MinValue)
				Value = MinValue;
		}
	}
}
