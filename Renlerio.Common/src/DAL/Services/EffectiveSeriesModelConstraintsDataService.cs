/*
 * Builds SQL text for series and model availability checks and runs it through Data. Rows are
 * filtered by visibility (Hide = 0), by date windows around a configuration date and by a set of
 * permitted models. Series and model ids are passed as parameters, while numeric ids, column names
 * and dates are written into the text. Failures are logged with the method name and rethrown
 * unchanged.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Linq;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Configurator;
using Renlerio.Common.DAL.Interfaces;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.Common.DAL.Services
{
    internal class EffectiveSeriesModelConstraintsDataService : IEffectiveSeriesModelConstraintsDataService
    {        
        public HashSet<string> GetSystemPermittedSeries(string hostHeaderTypeFieldName, bool isChildContext)
        {
            string sql = "SELECT SeriesID FROM CT_Series WHERE ( Hide = 0 )";
            // Keeps series with no nest restriction. Other series are kept only if their NestType
            // bits include the child flag in a child context, or the parent flag otherwise.
            sql += string.Format(" AND ( NestType = {0} OR NestType & {1} = {1} )", (int)NestType.Unspecified, (isChildContext ? (int)NestType.ChildOnly : (int)NestType.ParentOnly)); // NestType filter
            if(!string.IsNullOrEmpty(hostHeaderTypeFieldName))
            {
                // Host header names that start with NAV, AX or NS add no filter. Any other name is
                // used as a bracketed column that must equal 1.
                if (!hostHeaderTypeFieldName.StartsWith("NAV") && !hostHeaderTypeFieldName.StartsWith("AX") && !hostHeaderTypeFieldName.StartsWith("NS")) // WEB Host Type filter
                    sql += " AND ( " + quoteIdentifier(hostHeaderTypeFieldName) + " = 1 )";
            }

            // The results are collected into a set, so a series id returned twice appears only
            // once.
            return Data.GetDataRows(sql, dr => dr.GetString(0)).ToHashSet();
        }

        public int GetModelVariantCount(int pubSetId, string seriesId, string modelId, DateTime configDate)
        {
            string sql = string.Format("SELECT COUNT(*) FROM CT_ModelVariant WHERE PublishSetID = {0} AND SeriesID = @seriesID AND ModelID = @modelID AND Hide = 0", pubSetId);
            // A NULL StartDate or EndDate leaves that side of the window open. Both bounds are
            // inclusive, so a config date equal to EndDate still counts.
            sql += " AND ( ( StartDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' >= StartDate ) AND ( EndDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' <= EndDate ) )";
            // Null ids are sent as empty strings.
            var paramList = new ParameterList { { "@seriesID", seriesId ?? string.Empty }, { "@modelID", modelId ?? string.Empty } };
            DataConnectionInfo connectionInfo = null;
            
            try
            {
                return Data.GetValue(sql, paramList, connectionInfo, 0);
            }
            catch(Exception ex)
            {
                Log.WriteException(ex, $"GetModelVariantCount: {ex.Message}");
                throw;
            }
            
        }

        public int GetModelCountByPriceList(string seriesId, int priceListId, DateTime configDate, HashSet<string> models)
        {
            // The models the configuration may use; with none, this clause is "0 = 1", so both
            // halves of the union match nothing and the count is 0.
            string modelClause = GetModelWhereClause(seriesId, "m", "ModelID", models);
            // Base model rows count as default when they have no price list row, because ISNULL
            // gives 1; variant rows default to 0. Only rows with IsDefault = 1 are counted.
            // Example: a permitted model with no price list rows and two variants, one of them
            // marked IsDefaultModelForPriceList = 1, gives 1 for the base model plus 1 for that
            // variant, so the count is 2. Base rows match price list rows whose ModelVariantID is
            // '(Base Model)'.
            string sql = "SELECT COUNT(t.ModelID) FROM ( "
                                + "SELECT m.ModelID, ISNULL(plm.IsDefaultModelForPriceList, 1) AS IsDefault FROM dbo.CT_Model m "
                                    + string.Format("LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = m.PublishSetID AND plm.PriceListID = {0} AND plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = '(Base Model)' ", priceListId)
                                    + "WHERE m.SeriesID = @seriesID "
                                        + "AND " + modelClause + " " // Include the models permitted to the configuration by the authorization and constraint rules
                                        + "AND m.Hide = 0 " // This covers the restriction (assuming model is permitted) that the model must be visible
                                        + "AND ((m.StartDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' >= m.StartDate) "
                                        + "AND (m.EndDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' <= m.EndDate)) "
                                + "UNION ALL "
                                + "SELECT mv.ModelID, ISNULL(plm.IsDefaultModelForPriceList, 0) FROM dbo.CT_ModelVariant mv "
                                    + "INNER JOIN dbo.CT_Model m ON mv.SeriesID = m.SeriesID AND mv.ModelID = m.ModelID "
                                    + string.Format("LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = mv.PublishSetID AND plm.PriceListID = {0} AND plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = mv.ModelVariantID ", priceListId)
                                    + "WHERE m.SeriesID = @seriesID "
                                        + "AND " + modelClause + " " // Include the models permitted to the configuration by the authorization and constraint rules
                                        + "AND m.Hide = 0 " // This covers the restriction (assuming model is permitted) that the model must be visible
                                        + "AND mv.Hide = 0 "
                                        + "AND ((mv.StartDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' >= mv.StartDate) "
                                        + "AND (mv.EndDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' <= mv.EndDate))"
                                + " ) t WHERE t.IsDefault = 1";
            var paramList = new ParameterList { { "@seriesID", seriesId ?? string.Empty } };
            DataConnectionInfo connectionInfo = null;

            try
            {
                return Data.GetValue(sql, paramList, connectionInfo, 0);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"GetModelCountByPriceList: {ex.Message}");
                throw;
            }
        }

        public string GetModelWhereClause(string seriesId, string fieldName) => GetModelWhereClause(seriesId, null, fieldName);
        
        public string GetModelWhereClause(string seriesId, string tableName, string fieldName, HashSet<string> models = null)
        {
            // Returns a clause that matches nothing instead of building an empty IN list, which
            // SQL Server rejects.
            if (models == null || !(models.Any()))
                return "0 = 1";

            var csw = new Renlerio.Core.Utility.DelimitedString(", ");
            // Single quotes are doubled, so A'B becomes 'A''B'. A null model becomes ''.
            csw.AppendRange(models.Select(m => "'" + m?.Replace("'", "''") + "'"));
            
            // An empty tableName drops the prefix. Example: tableName m, field ModelID and models
            // A and B give [m].[ModelID] IN('A', 'B').
            return $"{(string.IsNullOrEmpty(tableName) ? null : quoteIdentifier(tableName) + ".")}{quoteIdentifier(fieldName)} IN({csw})";
        }

        /// <summary>
        /// Wraps the name in brackets and doubles any ], so a]b becomes [a]]b]. Null gives [].
        /// </summary>
        private static string quoteIdentifier(string name) => "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
    }
}
