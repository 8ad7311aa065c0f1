/*
 * Data access for series and model constraints: the permitted series for a context, and model or
 * variant counts as of a configuration date.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.Common.DAL.Interfaces
{
    public interface IEffectiveSeriesModelConstraintsDataService
    {
        HashSet<string> GetSystemPermittedSeries(string hostHeaderTypeFieldName, bool isChildContext);

        int GetModelCountByPriceList(string seriesId, int priceListId, DateTime configDate, HashSet<string> models);

        int GetModelVariantCount(int pubSetId, string seriesId, string modelId, DateTime configDate);
    }
}
