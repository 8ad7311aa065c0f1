using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Linq;
using System.Windows.Forms;
using Renlerio.MPC.WinApps.Common.Forms;

namespace Renlerio.MPC.WinApps.Common
{
	/// <summary>
	/// Shows the library's shared pickers.
	/// </summary>
	public static class FormManager
	{
		/// <summary>
		/// Lets the user pick one of the items fnRetrieveData returns (loaded in the background), starting at
		/// initialValue. On OK value is the item picked; otherwise it is initialValue.
		/// </summary>
		public static DialogResult ShowItemSelectionForm(IWin32Window owner, Func<IEnumerable<string>> fnRetrieveData, string title,
			string initialValue, out string value)
		{
			using (var form = new ItemSelectionForm(fnRetrieveData) { Text = title })
			{
				form.Value = initialValue;
				DialogResult result = form.ShowDialog(owner);
				value = result == DialogResult.OK ? form.Value : initialValue;
				return result;
			}
		}

		/// <summary>
		/// Lets the user pick one of the SQL Server instances the network announces ("SERVER" or
		/// "SERVER\INSTANCE").
		/// </summary>
		public static DialogResult ShowDatabaseInstanceForm(IWin32Window owner, string initialInstance, out string instance)
		{
			return ShowItemSelectionForm(owner, EnumSqlServerInstances, "SQL Server Instances", initialInstance, out instance);
		}

		internal static IEnumerable<string> EnumSqlServerInstances()
		{
			DataTable table = SqlDataSourceEnumerator.Instance.GetDataSources();
			return table.Rows.Cast<DataRow>()
				.Select(r => r["InstanceName"] is string inst && inst.Length > 0 ? r["ServerName"] + "\\" + inst : (string)r["ServerName"])
				.OrderBy(s => s, StringComparer.OrdinalIgnoreCase)
				.ToArray();
		}
	}
}
