/*
 * Looks up publish sets in CT_PublishSet by GUID, by integer id, by owning series, or all at once.
 * It also answers whether a model variant is open on a price list. All the lookups share one
 * SELECT and one row mapper, and each adds its own WHERE or JOIN with bound parameters. Single
 * lookups return the first matching row or null. Each method logs a failure under its own name and
 * rethrows it.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.DAL.Interfaces;
using Renlerio.Common.DAL.Models;
using Renlerio.Common.DataAccess;
using System;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Microsoft.Data.SqlClient;

namespace Renlerio.Common.DAL.Services
{
    public class IdentifiersDataService : IIdentifiersDataService
    {
        private const string SQL_SELECT_ALL_PUBLISH_SET = "SELECT ps.[PublishSetID], ps.[PublishSetGUID], ps.[Name] FROM [dbo].[CT_PublishSet] ps";

        /// <summary>
        /// Ordinals into the shared SELECT list. Reordering its columns without updating these
        /// would map the wrong values.
        /// </summary>
        private const int COL_PUBLISHSETID = 0, COL_PUBLISHSETGUID = 1, COL_PUBLISHSETNAME = 2;


        /// <summary>
        /// GetInt32, GetGuid and GetString throw on NULL database values, so all three columns must
        /// be non-null for a row to map.
        /// </summary>
        private PublishSetDto publishSetDataRowFunc(SqlDataReader dr) => new PublishSetDto
        {
            PublishSetId = dr.GetInt32(COL_PUBLISHSETID),
            PublishSetGuid = dr.GetGuid(COL_PUBLISHSETGUID),
            PublishSetName = dr.GetString(COL_PUBLISHSETNAME)
        };

        public PublishSetDto GetByGuid(Guid publishSetGuid)
        {

            try
            {
                var strSql = SQL_SELECT_ALL_PUBLISH_SET + " WHERE ps.PublishSetGUID = @publishSetGuid";

                return Data.GetDataRows(strSql, new ParameterList { { "@publishSetGuid", publishSetGuid } }, publishSetDataRowFunc).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"GetByGuid: {ex.Message}");
                throw;
            }
        }

        public PublishSetDto GetById(int publishSetId) 
        {

            try
            {
                var strSql = SQL_SELECT_ALL_PUBLISH_SET + " WHERE ps.PublishSetID = @publishSetID";

                return Data.GetDataRows(strSql, new ParameterList { { "@publishSetID", publishSetId } }, publishSetDataRowFunc).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"GetById: {ex.Message}");
                throw;
            }
        }

        public PublishSetDto GetBySeriesId(string seriesId) 
        {

            try
            {
                // The publish set is found through the series row's PublishSetID. An unknown
                // series yields null.
                var strSql = SQL_SELECT_ALL_PUBLISH_SET + " INNER JOIN [dbo].[CT_Series] s ON ps.PublishSetID = s.PublishSetID WHERE s.SeriesID = @seriesID";

                return Data.GetDataRows(strSql, new ParameterList { { "@seriesID", seriesId } }, publishSetDataRowFunc).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"GetBySeriesId: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// A null series id returns defaultValue without querying the database.
        /// </summary>
        public int GetPublishSetId(string seriesId, int defaultValue) => seriesId != null
            ? GetPublishSetIdForSeriesId(seriesId, defaultValue)
            : defaultValue;

        private int GetPublishSetIdForSeriesId(string seriesId, int defaultValue)
        {
            try
            {
                var strSql = "SELECT s.PublishSetID FROM [dbo].[CT_Series] s WHERE s.SeriesID = @seriesID";
                var paramList = new ParameterList { { "@seriesID", seriesId } };
                DataConnectionInfo connectionInfo = null;
                // defaultValue is passed on to Data.GetValue.
                return Data.GetValue(strSql, paramList, connectionInfo, defaultValue);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"GetPublishSetId: {ex.Message}");
                throw;
            }
        }

        public IEnumerable<PublishSetDto> GetIdentifiers(DataConnectionInfo connectionInfo = null)
        {
            try
            {
                return Data.GetDataRows(SQL_SELECT_ALL_PUBLISH_SET, connectionInfo,
                    publishSetDataRowFunc);
            }
            catch(Exception ex)
            {
                Log.WriteException(ex, $"GetIdentifiers: {ex.Message}");
                throw;
            }
        }

        public bool IsModelAvailableForPriceList(int publishSetId, int priceListId, string seriesId, string modelId, string variantId)
        {
            try
            {
                // Available means that no row flags this exact publish set, price list, series,
                // model and variant as unassigned. With no matching row at all, the result is
                // true.
                using (var cmd = new DataCommand("SELECT TOP 1 * FROM [dbo].[CT_PriceListModel] WHERE PublishSetID = @PublishSetID AND PriceListID = @PriceListID AND SeriesID = @SeriesID AND ModelID = @ModelID AND ModelVariantID = @ModelVariantID AND IsModelUnassignedForPriceList = 1"))
                {
                    cmd.AddParameter("@PublishSetID", publishSetId);
                    cmd.AddParameter("@PriceListID", priceListId);
                    cmd.AddParameter("@SeriesID", seriesId);
                    cmd.AddParameter("@ModelID", modelId);
                    cmd.AddParameter("@ModelVariantID", variantId);
                    using (SqlDataReader dr = Data.GetDataReader(cmd))
                    {
                        // Only whether a row exists matters. The using blocks dispose the reader
                        // and the command once HasRows has been read.
                        return !dr.HasRows;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"IsModelAvailableForPriceList: {ex.Message}");
                throw;
            }
        }
    }
}
