/*
 * Loads the sheet row positions of each category in one series of a publish set from CT_SeriesCat
 * as DTOs. The method is an iterator, so the query runs only on enumeration, and the reader is
 * disposed when enumeration ends.
 */
#nullable disable

using Renlerio.Common.DataAccess;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.DAL.Models;
using System.Collections.Generic;
using System.Data;

namespace Renlerio.MPC.Common.DAL.Services
{
    public class CalcEngineDataAdapterDataService : ICalcEngineDataAdapterDataService
    {
        public IEnumerable<CalcEngineCategoryPropSheetInfoDto> GetCategoryPropSheetInfos(
            int publishSetId, string seriesId)
        {
            // Because seriesId is a string, each single quote is doubled before it goes inside the
            // N'' literal, so a'b becomes a''b.
            string sql = $@"
SELECT CatID, FirstPropRow, BotRow, CatRuntimeFormulaRow, CatStateFormulaRow
FROM CT_SeriesCat
WHERE PublishSetID = {publishSetId}
  AND SeriesID = N'{seriesId?.Replace("'", "''")}'";

            using (DataCommand cmd = new DataCommand(sql))
            using (IDataReader dr = Data.GetDataReader(cmd))
            {
                while (dr.Read())
                {
                    // The four row columns may be NULL and map to null, while CatID is read with
                    // GetString and is expected to be non-null.
                    yield return new CalcEngineCategoryPropSheetInfoDto
                    {
                        CatId = dr.GetString(0),
                        FirstPropRow = dr.IsDBNull(1) ? null : dr.GetInt32(1),
                        BotRow = dr.IsDBNull(2) ? null : dr.GetInt32(2),
                        CatRuntimeFormulaRow = dr.IsDBNull(3) ? null : dr.GetInt32(3),
                        CatStateFormulaRow = dr.IsDBNull(4) ? null : dr.GetInt32(4)
                    };
                }
            }
        }
    }
}
