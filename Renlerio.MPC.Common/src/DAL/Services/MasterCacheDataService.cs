/*
 * Reads publish-set, category-flag and series reference rows from the catalog tables with fixed
 * SQL, mapping each row by column ordinal into a DTO or a tuple. Every query orders its rows by
 * publish set first, so rows for one set arrive together.
 */
using System.Collections.Generic;
using Renlerio.Common.DataAccess;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.DAL.Models;

namespace Renlerio.MPC.Common.DAL.Services
{
    internal class MasterCacheDataService : IMasterCacheDataService
    {
        /// <summary> Every publish set with its display settings (CT_PublishSetInfo), in sequence order. </summary>
        public IEnumerable<PublishSetInfoDto> GetPublishSets()
        {
            // The LEFT JOIN keeps publish sets that have no CT_PublishSetInfo row; for them the
            // info columns come back NULL, so those ordinals are read with StringOrNull, while
            // ISNULL turns SeqNo into 0 and the flag into 0. Such sets sort with SeqNo 0, and ties
            // are broken by PublishSetID.
            const string sql = @"
SELECT ps.PublishSetID, ps.PublishSetGUID, ps.[Name], psi.FriendlyName, ISNULL(psi.SeqNo, 0), ISNULL(ps.IsPublishRequired, 0),
       psi.SeriesTemplate, psi.SeriesOptionTemplate, psi.ConfigScreenTemplate
FROM   dbo.CT_PublishSet ps
       LEFT OUTER JOIN dbo.CT_PublishSetInfo psi ON psi.PublishSetID = ps.PublishSetID
ORDER BY ISNULL(psi.SeqNo, 0), ps.PublishSetID";

            // The ordinals here must match the SELECT list order exactly; adding or moving a
            // column means renumbering every later read.
            return Data.GetDataRows(sql, dr => new PublishSetInfoDto
            {
                PublishSetId = dr.GetInt32(0),
                PublishSetGuid = dr.GetGuid(1),
                PublishSetName = dr.GetString(2),
                FriendlyName = dr.StringOrNull(3),
                SeqNo = dr.GetInt32(4),
                PublishRequired = dr.GetBoolean(5),
                SeriesTemplate = dr.StringOrNull(6),
                SeriesOptionTemplate = dr.StringOrNull(7),
                ConfigScreenTemplate = dr.StringOrNull(8)
            });
        }

        /// <summary>
        /// The categories that have a pricing flag set (CT_Category: DirectPrice, AllowZeroNegQty,
        /// SuppressSalesLines), grouped by publish set.
        /// </summary>
        public IEnumerable<PublishSetInfoDto> GetPublishSetInfo()
        {
            // The WHERE tests the raw columns, so a NULL flag counts as unset. ISNULL then maps
            // any remaining NULL to false, e.g. DirectPrice 1 with AllowZeroNegQty NULL gives a
            // row with AllowZeroNegQty false.
            const string sql = @"
SELECT c.PublishSetID, c.CatID, ISNULL(c.DirectPrice, 0), ISNULL(c.AllowZeroNegQty, 0), ISNULL(c.SuppressSalesLines, 0)
FROM   dbo.CT_Category c
WHERE  c.DirectPrice = 1 OR c.AllowZeroNegQty = 1 OR c.SuppressSalesLines = 1
ORDER BY c.PublishSetID";

            // The same DTO type is reused, but only the id, category and flag properties are
            // filled; the display properties stay at their defaults.
            return Data.GetDataRows(sql, dr => new PublishSetInfoDto
            {
                PublishSetId = dr.GetInt32(0),
                CategoryId = dr.GetString(1),
                DirectPrice = dr.GetBoolean(2),
                AllowZeroNegQty = dr.GetBoolean(3),
                SuppressSalesLines = dr.GetBoolean(4)
            });
        }

        /// <summary> The series of every publish set, grouped by publish set. </summary>
        public IEnumerable<(int modelCategoryId, string seriesId)> GetSeries() =>
            Data.GetDataRows("SELECT s.PublishSetID, s.SeriesID FROM dbo.CT_Series s ORDER BY s.PublishSetID, s.SeqNo", dr => (dr.GetInt32(0), dr.GetString(1)));
    }
}
