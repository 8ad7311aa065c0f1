using System.Collections.Generic;
using Renlerio.Common.DataAccess;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.DAL.Models;

namespace Renlerio.MPC.Common.DAL.Services
{
    public class CalcEngineRuntimeCategoryDataService : ICalcEngineRuntimeCategoryDataService
    {
        /// <summary>
        /// The series' categories that have a runtime type and a runtime list (as the series
        /// compiler reads them), with that list.
        /// </summary>
        public IEnumerable<CalcEngineRuntimeCatDto> GetRuntimeCategories(int publishSetId, string seriesId)
        {
            const string sql = @"
SELECT sc.CatID, sc.RuntimeList
FROM   dbo.CT_SeriesCat sc
WHERE  sc.PublishSetID = @publishSetId
  AND  sc.SeriesID = @seriesId
  AND  sc.RuntimeType IS NOT NULL AND sc.RuntimeType <> ''
  AND  sc.RuntimeList IS NOT NULL AND sc.RuntimeList <> ''";

            return Data.GetDataRows(sql, new ParameterList { { "@publishSetId", publishSetId }, { "@seriesId", seriesId } },
                dr => new CalcEngineRuntimeCatDto { CategoryId = dr.GetString(0), RuntimeListId = dr.GetString(1) });
        }
    }
}
