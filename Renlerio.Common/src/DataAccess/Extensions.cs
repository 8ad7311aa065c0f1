using System.Collections.Generic;
using System.Data;
namespace Renlerio.Common.DataAccess
{
    public static class Extensions
    {
        /// <summary>
        /// Enumerates the rows of a data table; yields nothing for a null table.
        /// </summary>
        public static IEnumerable<DataRow> EnumDataRows(this DataTable dataTable)
        {
            // A null table yields nothing, so callers can enumerate without a null check.
            if (dataTable == null)
                yield break;

            foreach (DataRow row in dataTable.Rows)
                yield return row;
        }

    }
}
