/*
 * Enumerates a table's rows as a typed sequence and yields nothing for a null table.
 */
using System.Collections.Generic;
using System.Data;

namespace Renlerio.Core.Mpc.DataAccess.Utility
{
	public static class DataTableExt
	{
		public static IEnumerable<DataRow> EnumDataRows(this DataTable dataTable)
		{
			if (dataTable is null)
				yield break;

			foreach (DataRow dataRow in dataTable.Rows)
				yield return dataRow;
		}
	}
}
