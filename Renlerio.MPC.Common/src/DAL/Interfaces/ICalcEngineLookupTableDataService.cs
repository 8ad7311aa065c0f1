/*
 * Reads lookup table schema, meaning column names by type and index columns, and lists the lookup
 * tables referenced by a publish set series.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.DAL.Interfaces
{
    public interface ICalcEngineLookupTableDataService 
    {
        IEnumerable<string> GetColumnNamesByType(string tableName, string columnType);

        IEnumerable<string> GetTableIndexColumnNames(string tableName);

        IEnumerable<string> GetValidReferencedLookupTables(int publishSetId, string seriesId);
    }
}
