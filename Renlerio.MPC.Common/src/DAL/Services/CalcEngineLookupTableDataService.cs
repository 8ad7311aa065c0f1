using System.Collections.Generic;
using Renlerio.Common.DataAccess;
using Renlerio.MPC.Common.DAL.Interfaces;

namespace Renlerio.MPC.Common.DAL.Services
{
    public class CalcEngineLookupTableDataService : ICalcEngineLookupTableDataService
    {
        /// <summary>
        /// <paramref name="tableName"/> is the (optionally schema-qualified, bracketed) table name,
        /// e.g. dbo.[lookupt0001_Sizes]; <paramref name="columnType"/> a SQL Server type name such as datetime.
        /// </summary>
        public IEnumerable<string> GetColumnNamesByType(string tableName, string columnType)
        {
            const string sql = @"
SELECT c.name
FROM   sys.columns c
       INNER JOIN sys.types t ON t.user_type_id = c.user_type_id
WHERE  c.object_id = OBJECT_ID(@tableName)
  AND  t.name = @columnType
ORDER BY c.column_id";

            return Data.GetDataRows(sql, new ParameterList { { "@tableName", tableName }, { "@columnType", columnType } }, dr => dr.GetString(0));
        }

        /// <summary> The columns of any index of the table (its key included). </summary>
        public IEnumerable<string> GetTableIndexColumnNames(string tableName)
        {
            const string sql = @"
SELECT DISTINCT c.name
FROM   sys.index_columns ic
       INNER JOIN sys.columns c ON c.object_id = ic.object_id AND c.column_id = ic.column_id
WHERE  ic.object_id = OBJECT_ID(@tableName)";

            return Data.GetDataRows(sql, new ParameterList { { "@tableName", tableName } }, dr => dr.GetString(0));
        }

        /// <summary>
        /// The lookup tables that properties of the series' categories draw from (Source 'Lookup',
        /// table in V1) and that are defined in the publish set (CT_LookupMaster).
        /// </summary>
        public IEnumerable<string> GetValidReferencedLookupTables(int publishSetId, string seriesId)
        {
            const string sql = @"
SELECT DISTINCT lm.LookupID
FROM   dbo.CT_SeriesCat sc
       INNER JOIN dbo.CT_CatProp cp
          ON  cp.PublishSetID = sc.PublishSetID
          AND cp.CatID = sc.CatID
          AND cp.[Source] = N'Lookup'
       INNER JOIN dbo.CT_LookupMaster lm
          ON  lm.PublishSetID = cp.PublishSetID
          AND lm.LookupID = cp.V1
WHERE  sc.PublishSetID = @publishSetId
  AND  sc.SeriesID = @seriesId";

            return Data.GetDataRows(sql, new ParameterList { { "@publishSetId", publishSetId }, { "@seriesId", seriesId } }, dr => dr.GetString(0));
        }
    }
}
