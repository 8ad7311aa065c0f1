using System;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls
{
	/// <summary>
	/// An up-down box for whole or decimal numbers that commits what is typed as the user types, so ValueChanged
	/// (and the editors' sample output) follow each key instead of waiting for the box to lose focus. Text that is
	/// no number, or lies outside Minimum..Maximum, waits until it is complete and valid.
	/// </summary>
	public class NumericSpinner : NumericUpDown
	{
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);

			if (decimal.TryParse(Text, out decimal value) && value >= Minimum && value <= Maximum && value != Value)
				Value = value;
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			Select(0, Text.Length);
		}
	}
}
