/*
 * Data access that returns series and model access items, either with no arguments or filtered by
 * typed securables and a collation order.
 */
using System.Collections.Generic;
using Renlerio.Common.Configurator;
using Renlerio.Common.DAL.Models;
using Renlerio.Common.DataAccess;

namespace Renlerio.Common.DAL.Interfaces
{
    public interface ISeriesInfoDataService
    {
        IEnumerable<AccessItem> GetSeriesModelAccess(IEnumerable<TypedSecurableId> securables, DataCollationOrder collationOrder, string allUsersIntObjId, string allUsersSecTypeIdStr);

        IEnumerable<AccessItem> GetSeriesModels();
    }
}
