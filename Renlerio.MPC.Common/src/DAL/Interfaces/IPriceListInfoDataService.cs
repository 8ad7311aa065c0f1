/*
 * Reads the price lists for a publish set identifier, and the default price list assignments per
 * series and per model for a numeric publish set id.
 */
using System.Collections.Generic;
using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.DAL.Models;

namespace Renlerio.MPC.Common.DAL.Interfaces
{
    public interface IPriceListInfoDataService
    {
        IEnumerable<PriceListInfo> GetPriceLists(IPublishSetIdentifier publishSetIdentifier);

        IEnumerable<SeriesDefaultPriceListDto> GetSeriesDefaultPriceLists(int publishSetId);

        IEnumerable<ModelDefaultPriceListDto> GetModelDefaultPriceLists(int publishSetId);
    }
}
