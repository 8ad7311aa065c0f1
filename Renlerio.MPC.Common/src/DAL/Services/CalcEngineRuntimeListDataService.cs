/*
 * Loads runtime list metadata for the calc engine from the list master table.
 * GetRuntimeListIdsPerCategory yields the category, property and list IDs for one series whose
 * list property points at a runtime list refreshed on select. GetRuntimeListInfo loads one list's
 * DependsOn, Behavior and ColumnMappings. Both build SQL text with string.Format, doubling single
 * quotes in string arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Renlerio.Common.DataAccess;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.DAL.Models;
using Microsoft.Data.SqlClient;

namespace Renlerio.MPC.Common.DAL.Services
{
    public class CalcEngineRuntimeListDataService : ICalcEngineRuntimeListDataService
    {
        public IEnumerable<CalcEngineCategoryRuntimeListIdDto> GetRuntimeListIdsPerCategory(int publishSetId, string seriesId)
        {
            // Both joins stay inside one publish set, and DISTINCT removes repeats of the same
            // category, property and list triple.
            string sql = string.Format(@"
SELECT DISTINCT cp.CatID, cp.PropID, lm.ListID
FROM     dbo.CT_SeriesCat sc
         INNER JOIN dbo.CT_CatProp cp
           ON  cp.PublishSetID = sc.PublishSetID
           AND cp.CatID = sc.CatID
           AND cp.[Source] = N'{0}'
           AND cp.V1 IS NOT NULL
         INNER JOIN dbo.CT_ListMaster lm
           ON  lm.PublishSetID = cp.PublishSetID
           AND lm.ListID = cp.V1
           AND lm.SourceType = {1}
           AND lm.RefreshType = {2}
WHERE    sc.PublishSetID = {3}
     AND sc.SeriesID = N'{4}'
", "List", (int)ListSourceType.Runtime, (int)ListRefreshType.OnSelect, publishSetId, seriesId?.Replace("'", "''"));

            // As an iterator, the method opens the command and reader only once enumeration
            // starts, and closes them when enumeration ends or the enumerator is disposed.
            using (var cmd = new DataCommand(sql))
            using (var dr = Data.GetDataReader(cmd))
            {
                while (dr.Read())
                {
                    var ids = new CalcEngineCategoryRuntimeListIdDto
                    {
                        CategoryId = dr.GetString(0),
                        PropertyId = dr.GetString(1),
                        ListId     = dr.GetString(2),
                    };

                    yield return ids;
                }
            }
        }

        public CalcEngineRuntimeListDto GetRuntimeListInfo(int publishSetId, string listId)
        {
            CalcEngineRuntimeListDto dto = null;

            string sql = string.Format(@"SELECT DependsOn, Behavior, ColumnMappings FROM dbo.CT_ListMaster WHERE PublishSetID = {0} AND ListID = N'{1}'", publishSetId, listId?.Replace("'", "''"));

            using (var cmd = new DataCommand(sql))
            using (var dr = Data.GetDataReader(cmd))
            {
                // Only the first matching row is used, and no match returns null; Behavior is read
                // as a non-null integer.
                if (dr.Read())
                {
                    dto = new CalcEngineRuntimeListDto
                    {
                        ListId             = listId,
                        DependsOn          = dr.IsDBNull(0) ? null : dr.GetString(0),
                        Behavior           = dr.GetInt32(1),
                        ColumnMappings     = dr.IsDBNull(2) ? null : dr.GetString(2),
                    };
                }
            }

            return dto;
        }
    }
}
