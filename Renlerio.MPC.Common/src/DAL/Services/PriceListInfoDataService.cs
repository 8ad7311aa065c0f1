/*
 * Reads a publish set's price lists and the default price lists set on its series, models and
 * model variants. Each method runs one parameterized query and maps its rows through
 * Data.GetDataRows with the StringOrNull reader extension. The methods share no state, so they can
 * be called in any order. Price lists come back as PriceListInfo objects tied to the identifier
 * passed in; defaults come back as DTOs.
 */
using System.Collections.Generic;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.DAL.Models;

namespace Renlerio.MPC.Common.DAL.Services
{
    public class PriceListInfoDataService : IPriceListInfoDataService
    {
        /// <summary> The publish set's price lists (CT_PriceListMaster), in id order. </summary>
        public IEnumerable<PriceListInfo> GetPriceLists(IPublishSetIdentifier publishSetIdentifier)
        {
            const string sql = @"
SELECT PriceListID, [Name], IsEnabled, Behavior, FormatDescriptor, BaseCurrency, DiscountPct, MarkupPct
FROM   dbo.CT_PriceListMaster
WHERE  PublishSetID = @publishSetId
ORDER BY PriceListID";

            // A NULL IsEnabled reads as false and a NULL Behavior as PriceListBehavior.None.
            // DiscountPct and MarkupPct reach PriceListInfo as the ToString text of whatever the
            // columns hold, or null.
            return Data.GetDataRows(sql, new ParameterList { { "@publishSetId", publishSetIdentifier.PublishSetId } }, dr => new PriceListInfo(
                publishSetIdentifier,
                dr.GetInt32(0),
                dr.GetString(1),
                !dr.IsDBNull(2) && dr.GetBoolean(2),
                dr.IsDBNull(3) ? PriceListBehavior.None : (PriceListBehavior)dr.GetInt32(3),
                dr.StringOrNull(4),
                dr.StringOrNull(5),
                dr.IsDBNull(6) ? null : dr.GetValue(6).ToString(),
                dr.IsDBNull(7) ? null : dr.GetValue(7).ToString()));
        }

        /// <summary> The series that have a default price list (CT_Series.DefaultPriceList: an id or a name). </summary>
        public IEnumerable<SeriesDefaultPriceListDto> GetSeriesDefaultPriceLists(int publishSetId)
        {
            // The cast lets GetString read DefaultPriceList as text whatever type the column
            // stores.
            const string sql = @"
SELECT SeriesID, CAST(DefaultPriceList AS NVARCHAR(255))
FROM   dbo.CT_Series
WHERE  PublishSetID = @publishSetId
  AND  DefaultPriceList IS NOT NULL";

            // GetString is safe on column 1 because the filter excludes NULL defaults.
            return Data.GetDataRows(sql, new ParameterList { { "@publishSetId", publishSetId } },
                dr => new SeriesDefaultPriceListDto { SeriesId = dr.GetString(0), DefaultPriceList = dr.GetString(1) });
        }

        /// <summary>
        /// One row per model with a default price list, and one per variant of such a model or
        /// with a default of its own (CT_Model, CT_ModelVariant), the model's default on each.
        /// </summary>
        public IEnumerable<ModelDefaultPriceListDto> GetModelDefaultPriceLists(int publishSetId)
        {
            // The LEFT JOIN keeps a model without variants as one row with a null variant id.
            // ISNULL makes a variant fall back to its model's default. For example, model M with
            // default P1 and variants V1 (none) and V2 (P2) gives rows (M, P1, V1, P1) and (M, P1,
            // V2, P2).
            const string sql = @"
SELECT m.SeriesID, m.ModelID, CAST(m.DefaultPriceList AS NVARCHAR(255)), mv.ModelVariantID, CAST(ISNULL(mv.DefaultPriceList, m.DefaultPriceList) AS NVARCHAR(255))
FROM   dbo.CT_Model m
       LEFT OUTER JOIN dbo.CT_ModelVariant mv
          ON  mv.PublishSetID = m.PublishSetID
          AND mv.SeriesID = m.SeriesID
          AND mv.ModelID = m.ModelID
WHERE  m.PublishSetID = @publishSetId
  AND  (m.DefaultPriceList IS NOT NULL OR mv.DefaultPriceList IS NOT NULL)
ORDER BY m.SeriesID, m.ModelID, mv.ModelVariantID";

            // BaseModelDefaultPriceList is null on rows where only the variant has a default.
            return Data.GetDataRows(sql, new ParameterList { { "@publishSetId", publishSetId } }, dr => new ModelDefaultPriceListDto
            {
                SeriesId = dr.GetString(0),
                ModelId = dr.GetString(1),
                BaseModelDefaultPriceList = dr.StringOrNull(2),
                ModelVariantId = dr.StringOrNull(3),
                DefaultPriceList = dr.StringOrNull(4)
            });
        }
    }
}
