/*
 * Loads the runtime category records defined for one publish set and series.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.DAL.Models;

namespace Renlerio.MPC.Common.DAL.Interfaces
{
    public interface ICalcEngineRuntimeCategoryDataService
    {
        IEnumerable<CalcEngineRuntimeCatDto> GetRuntimeCategories(int publishSetId, string seriesId);
    }
}
