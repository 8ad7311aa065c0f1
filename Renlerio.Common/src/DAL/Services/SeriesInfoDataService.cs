/*
 * Reads access rows for a set of security principals, and separately the full list of series and
 * visible models, as AccessItem objects. GetSeriesModelAccess logs its inputs, builds SQL with
 * getSql, and maps each row's PublishSetID, SeriesID, ModelID and HasAccess, turning the integer
 * publish set id into text. A ModelID of 'All' becomes a series-level item, which is how
 * GetSeriesModels marks its series rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.Data.SqlClient;
using Renlerio.Common.DAL.Interfaces;
using Renlerio.Common.DAL.Models;
using Renlerio.Common.Utility;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.Common.Configurator;
using Renlerio.Common.Diagnostics;

namespace Renlerio.Common.DAL.Services
{
    internal class SeriesInfoDataService : ISeriesInfoDataService
    {
        public IEnumerable<AccessItem> GetSeriesModelAccess(IEnumerable<TypedSecurableId> securables, DataCollationOrder collationOrder, string allUsersIntObjId, string allUsersSecTypeIdStr)
        {
            {
                var diag = new DiagLog();
                diag.WriteIf(2, () => $"SeriesModelAuth.DataWorker.GetSeriesModelAccess()\r\nsecurables: {securables.ToList().ObjectListInfo("   ", o => o.ToDebugString("          "))}\r\ncollationOrder: {collationOrder.ObjectInfo(o => o.CurrentCollationCode)}");
            }
            var strSql = getSql(securables, collationOrder, allUsersIntObjId, allUsersSecTypeIdStr);
            try
            {
                return Data.GetDataRows(strSql, dr => new AccessItem(dr.GetString(1), dr.GetString(2), dr.GetBoolean(3), dr.GetInt32(0).ToString()));
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"GetSeriesModelAccess: {ex.Message}");
                throw;
            }
        }
        
        private static string getSql(IEnumerable<TypedSecurableId> securables, DataCollationOrder collationOrder, string AllUsersIntObjId, string AllUsersSecTypeIdStr)
        {
            var whereClauseUserAccess = new StringBuilder();
            foreach (var secTypId in securables)
            {
                // For custom users and groups, if the collation is case-sensitive and has a
                // case-insensitive inverse, ids are compared under that inverse. Otherwise they
                // are compared under the current collation.
                if (secTypId.TypeId == SecurableTypeId.CustomUser || secTypId.TypeId == SecurableTypeId.CustomGroup)
                {
                    var caseInsensCollationO = getCaseInsensCollation(collationOrder);
                    var caseInsensCollationN = caseInsensCollationO ?? collationOrder.CurrentCollation;
                    // Each clause starts with OR because it is appended after the all-users
                    // condition. With no securables, only that condition remains.
                    whereClauseUserAccess.Append($"OR (SecTypeID = {(int)secTypId.TypeId} AND IID COLLATE {caseInsensCollationN} = '{secTypId.ObjectIdForSql}')");
                }
                else
                    whereClauseUserAccess.Append($"OR (SecTypeID = {(int)secTypId.TypeId} AND IID = '{secTypId.ObjectIdForSql}')");
            }

            // HasAccess is 1 only when some row allows and no row denies. Allowed 1 and denied 0
            // give 1 - 0 = 1, both set gives 0, and neither set gives 0.
            var strSql = string.Format("SELECT PublishSetID, SeriesID, ModelID, " +
            "      CONVERT(bit, CASE MAX(CONVERT(int,IsAllowed)) - MAX(CONVERT(int,IsDenied)) " +
            "           WHEN 1 THEN 1 " +
            "           ELSE 0 " +
            "      END) AS [HasAccess] " +
            "FROM dbo.CT_AuthAccess " +
            "WHERE SecID IN ( " +
            "  SELECT SecID FROM dbo.CT_AuthSecurable " +
            "  WHERE ( " +
            " (SecTypeID = {0} AND IID = '{1}') " +
            "        {2} " +
            "        )) " +
            "GROUP BY PublishSetID, SeriesID, ModelID",
            AllUsersSecTypeIdStr,
            AllUsersIntObjId,
            whereClauseUserAccess);

            return strSql;
        }

        private static string getCaseInsensCollation(DataCollationOrder collation) =>  collation.IsCaseSensitive && collation.HasCaseSensitivityInverse ? collation.CaseSensitivityInverse : null;

        public IEnumerable<AccessItem> GetSeriesModels()
        {
            try
            {
                // UNION adds one 'All' row for each series, hidden or not, beside each visible
                // model, and drops duplicate rows. Every item starts with HasAccess false.
                return Data.GetDataRows("SELECT PublishSetID, SeriesID, 'All' AS [ModelID] FROM CT_Series UNION SELECT PublishSetID, SeriesID, ModelID FROM CT_Model WHERE Hide = 0", dr => new AccessItem(dr.GetString(1), dr.GetString(2), false, dr.GetInt32(0).ToString()));
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"GetSeriesModelAccess: {ex.Message}");
                throw;
            }
        }
    }
}
