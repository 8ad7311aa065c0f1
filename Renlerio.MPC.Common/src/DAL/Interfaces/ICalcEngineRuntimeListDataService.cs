/*
 * Lists runtime list ids per category for a publish set series, and loads one runtime list's
 * details by id.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.DAL.Models;

namespace Renlerio.MPC.Common.DAL.Interfaces
{
    public interface ICalcEngineRuntimeListDataService
    {
        IEnumerable<CalcEngineCategoryRuntimeListIdDto> GetRuntimeListIdsPerCategory(int publishSetId, string seriesId);

        CalcEngineRuntimeListDto GetRuntimeListInfo(int publishSetId, string listId);
    }
}
