/*
 * Loads category property sheet layout records for one publish set and series.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.DAL.Models;

namespace Renlerio.MPC.Common.DAL.Interfaces
{
    public interface ICalcEngineDataAdapterDataService
    {
        IEnumerable<CalcEngineCategoryPropSheetInfoDto> GetCategoryPropSheetInfos(int publishSetId, string seriesId);
    }
}
