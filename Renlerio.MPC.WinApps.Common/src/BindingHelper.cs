using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.WinApps.Common
{
	/// <summary>
	/// Binds list controls to enum values, showing each value's EnumDisplay name in its display order.
	/// </summary>
	public static class BindingHelper
	{
		/// <summary>
		/// Fills the combo box with the values of T (only those in values, when given); SelectedValue is then
		/// the enum value. includeAll also lists the values that BindableEnumHelper leaves out by default.
		/// </summary>
		public static void BindEnum<T>(ComboBox comboBox, bool includeAll = false, IList<T> values = null) where T : struct
		{
			comboBox.DataSource = null;
			comboBox.DisplayMember = nameof(BindableEnumValue<T>.Text);
			comboBox.ValueMember = nameof(BindableEnumValue<T>.Value);
			comboBox.DataSource = BindableEnumHelper.GetEnumValues<T>(includeAll, values).ToList();
		}
	}
}
