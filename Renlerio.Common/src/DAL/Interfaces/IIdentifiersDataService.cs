/*
 * Data access for publish sets, looked up by guid, id or series id. It also lists publish sets
 * over an optional connection and checks whether a model variant is available for a price list.
 */
using System;
using System.Collections.Generic;
using Renlerio.Common.DAL.Models;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.Common.DAL.Interfaces
{
    public interface IIdentifiersDataService
    {
        PublishSetDto GetByGuid(Guid publishSetGuid);

        PublishSetDto GetById(int publishSetId);

        PublishSetDto GetBySeriesId(string seriesId);

        int GetPublishSetId(string seriesId, int defaultValue);

        IEnumerable<PublishSetDto> GetIdentifiers(DataConnectionInfo connectionInfo = null);

        bool IsModelAvailableForPriceList(int publishSetId, int priceListId, string seriesId, string modelId, string variantId);
    }
}
