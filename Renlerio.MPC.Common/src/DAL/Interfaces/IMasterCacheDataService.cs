/*
 * Supplies publish set records through two queries, and series ids paired with their model
 * category ids.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.DAL.Models;

namespace Renlerio.MPC.Common.DAL.Interfaces
{
    internal interface IMasterCacheDataService
    {
        IEnumerable<PublishSetInfoDto> GetPublishSets();

        IEnumerable<PublishSetInfoDto> GetPublishSetInfo();

        IEnumerable<(int modelCategoryId, string seriesId)> GetSeries();
    }
}
