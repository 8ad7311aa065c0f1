/*
 * Builds the model-selection page section for one series by querying the catalog tables directly.
 * The constructor stores the series, the constraint where-clauses, the excluded base models, the
 * language and the price-list setting in fields. Only after that does it call loadGroups and then
 * loadModelOptions, because both read those fields to build their SQL. loadGroups adds one
 * SectionGroup per sub-series that has matching models, plus a catch-all group for models without
 * one. loadModelOptions adds one ModelOption per base-model row and per variant row, choosing a
 * price-list-filtered query or a plain one, and sets each option's variant flag with one extra
 * query per row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Configuration;
using Settings = Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Configurator;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.UI
{
    /// <summary>
    /// Holder for configuration models.
    /// </summary>
    public sealed class ModelPageSection : UIDefnOptionPageSectionBase
    {
        private readonly SeriesIdentifier _seriesIdentifier;
        /// <summary>
        /// SQL fragments over the aliases m and mv built from the constraints; null means no
        /// constraint, and every builder tests for null before appending AND.
        /// </summary>
        private readonly string _constraintModelWhereClause;
        private readonly string _constraintModelVariantWhereClause;
        /// <summary>
        /// Base model ids whose base row is hidden from the selector; variant rows of the same
        /// model are not affected.
        /// </summary>
        private readonly HashSet<string> _excludedModelBases;
        private readonly string _langId;
        private readonly bool _isInvariantLanguage;
        /// <summary>
        /// Selects getModelSqlByPriceListId over getModelSql and turns on the price-list rules in
        /// checkForModelVariants.
        /// </summary>
        private readonly bool _restrictModelsByPriceList;

        /// <summary>
        /// Construct a Model page section.
        /// </summary>
        /// <param name="uiDefn">The owning UI definition (will be the parent of the section).</param>
        /// <param name="constraints">The model constraints used to select models of the option.</param>
        /// <param name="seriesIdentifier">The identifier for the series to which the model options will belong.</param>
        /// <param name="seriesInfo">The series settings.</param>
        /// <param name="configDate">The configuration date effective for this page.</param>
        public ModelPageSection(UIDefn uiDefn, EffectiveSeriesModelConstraints constraints, SeriesIdentifier seriesIdentifier, SeriesInfo seriesInfo, DateTime configDate)
            : base(uiDefn, "MODELS", seriesIdentifier)
        {
            // The series' ModelTemplate and ModelOptionTemplate columns are read by SeriesID for
            // ResolveTemplates.
            DataCommand availableTemplates = new DataCommand(
                "SELECT ModelTemplate, ModelOptionTemplate FROM CT_Series WHERE SeriesID = @SeriesID",
                System.Data.CommandType.Text);
            availableTemplates.AddParameter("@SeriesID", seriesIdentifier.SeriesId);
            ResolveTemplates(availableTemplates, "default", "modeldefault");
            FilePrefix = UIDefnPageSectionBase.GetFilePrefix(seriesIdentifier);
            _seriesIdentifier = seriesIdentifier;
            // The alias and column names passed here must match those used in loadGroups and the
            // SQL builders, since the returned fragments are spliced into that SQL as they are.
            _constraintModelWhereClause = constraints.GetModelWhereClause(seriesIdentifier.SeriesId, "m", "ModelID");
            _constraintModelVariantWhereClause = constraints.GetModelVariantWhereClause(seriesIdentifier.SeriesId, "mv", "ModelVariantID");
            // _isInvariantLanguage is set through the out argument; _langId is the culture name
            // bound to @langID.
            _langId = LocalizationHelper.GetLanguageCulture(seriesIdentifier, out _isInvariantLanguage, uiDefn.UserState).Name;
            _excludedModelBases = new HashSet<string>(constraints.GetExcludedBaseModels(seriesIdentifier.SeriesId));
            _restrictModelsByPriceList = seriesInfo.RestrictModelsByPriceList;

            // Both loaders read the fields assigned above, so they must stay after those
            // assignments.
            loadGroups();
            loadModelOptions(configDate);

            // Set after loading: a series that needs publishing makes the whole section read-only,
            // whatever the user's own access.
            UserAccess = seriesInfo.PublishRequired ? UserAccess.ReadOnly("Publish Required") : uiDefn.UserAccess;
        }

        public override string DebugId
        {
            // Returns "s:" plus the series id only when the UI's debug flags include Models,
            // otherwise null.
            get => UIDefn.DebugIds.HasFlag(Settings.DebugIdInclusion.Models) ? "s:" + ((SeriesIdentifier)PublishSet).SeriesId : null;
        }

        public override ControlIdPrefix OptionIdPrefix => ControlIdPrefix.Model;

        /// <summary>
        /// Replaces Options with a new list that keeps only base-model options, those whose
        /// ModelVariantId is null or empty.
        /// </summary>
        public void RemoveModelVariantOptions()
        {
            Options = Options.Where(x => string.IsNullOrEmpty(((ModelOption)x).ModelVariantId)).ToList();
        }

        private void loadGroups()
        {
            // The same constraint is applied to the sub-series query and to the count in the
            // catch-all row, so both look at the same set of models.
            string andConstraint = _constraintModelWhereClause == null ? string.Empty : $" AND {_constraintModelWhereClause}";
            // Both versions return SubSeriesID, description and SeqNo. UNION drops the duplicate
            // rows that appear when several models share a sub-series. The '_NOGROUP' row, with
            // SeqNo int.MaxValue, appears only when at least one matching model has no
            // SubSeriesID, and ORDER BY SeqNo puts it after the real sub-series. The localized
            // version left-joins CT_SubSeries_Lang and falls back to the base description.
            string sql = _isInvariantLanguage ?
                "SELECT ss.SubSeriesID, ss.[Description], ss.SeqNo " +
                "FROM dbo.CT_SubSeries ss " +
                "INNER JOIN dbo.CT_Model m ON ss.PublishSetID = m.PublishSetID AND ss.SubSeriesID = m.SubSeriesID " +
                $"WHERE m.SeriesID = @seriesID{andConstraint} " +
                'U' + "NION " +
                $"SELECT N'_NOGROUP', NULL, {int.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture)} " +
                "WHERE (SELECT COUNT(m.ModelID) FROM dbo.CT_Model m WHERE m.SeriesID = @seriesID AND m.SubSeriesID IS NULL" + $"{andConstraint}) > 0 " +
                "ORDER BY SeqNo" :

                "SELECT ss.SubSeriesID, ISNULL(ssl.[Description], ss.[Description]), ss.SeqNo " +
                "FROM dbo.CT_SubSeries ss " +
                "INNER JOIN dbo.CT_Model m ON ss.PublishSetID = m.PublishSetID AND ss.SubSeriesID = m.SubSeriesID " +
                "LEFT OUTER JOIN dbo.CT_SubSeries_Lang ssl ON ss.PublishSetID = ssl.PublishSetID AND ss.SubSeriesID = ssl.SubSeriesID " +
                    'A' + "ND ssl.[LangID] = @langID " +
                $"WHERE m.SeriesID = @seriesID{andConstraint} " +
                'U' + "NION " +
                $"SELECT N'_NOGROUP', NULL, {int.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture)} " +
                "WHERE (SELECT COUNT(m.ModelID) FROM dbo.CT_Model m WHERE m.SeriesID = @seriesID " +
                    'A' + "ND m.SubSeriesID IS NULL" + $"{andConstraint}) > 0 " +
                "ORDER BY SeqNo";

            using (DataCommand dc = new DataCommand(sql, CommandType.Text))
            {
                // @langID is bound only when the localized SQL, which refers to it, was built.
                if (!_isInvariantLanguage)
                    dc.AddParameter("@langID", _langId);
                dc.AddParameter("@seriesID", _seriesIdentifier.SeriesId);
                try
                {
                    using (Microsoft.Data.SqlClient.SqlDataReader dataReader = Data.GetDataReader(dc))
                    {
                        // counter used to determine which default header string id will be used
                        int groupCount = 0;

                        while (dataReader.Read())
                        {
                            // Column 0 is read without a null check; the catch-all row supplies
                            // the literal '_NOGROUP'.
                            string groupId = dataReader.GetString(0);
                            // lookup the default header strings if needed
                            string description = ("_NOGROUP" == groupId) 
                                ? (groupCount == 0 ? ":CTL_ALLMODELS" : ":CTL_NOGROUPMODELHEADING")
                                : (dataReader.IsDBNull(1) ? null : dataReader.GetString(1));

                            int seqNo = dataReader.GetInt32(2);

                            // The id '_NOGROUP' matches the ISNULL fallback the model queries put
                            // in their Group column, which links ungrouped models to this group.
                            SectionGroup group = new SectionGroup(_seriesIdentifier.PublishSetId, groupId, description, seqNo);    
                            // add to page section here
                            base.AddGroup(group);

                            // increment the group count
                            groupCount++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and not rethrown; groups added before it stay, and the
                    // constructor goes on to load options.
                    Log.WriteException(ex, "Unable to process data in loadGroups().");
                }
            }
        }

        private void loadModelOptions(DateTime configDate)
        {
            string sql;

            // -1 means no price list was resolved; checkForModelVariants applies price-list rules
            // only when the id is not -1.
            int priceListId = -1;
            if (_restrictModelsByPriceList)
            {
                // Resolve the price list identifer of the series to use when merging price list specific models
                PriceListInfo priceList = PriceListModelIdentifier.GetPriceList(_seriesIdentifier.SeriesId);
                priceListId = priceList.Id;
                sql = getModelSqlByPriceListId(priceListId, configDate);
            }
            else
            {
                sql = getModelSql(configDate);
            }

            string filePrefix = UIDefnPageSectionBase.GetFilePrefix(_seriesIdentifier);
            using (DataCommand dc = new DataCommand(sql, CommandType.Text))
            {
                try
                {
                    if (!_isInvariantLanguage)
                        dc.Parameters.AddWithValue("@langID", _langId);
                    dc.AddParameter("@seriesID", _seriesIdentifier.SeriesId);
                    using (Microsoft.Data.SqlClient.SqlDataReader dataReader = Data.GetDataReader(dc))
                    {
                        // Every query from the two SQL builders returns the same leading columns:
                        // 0 ModelID, 1 Variant (NULL on base rows), 2 Description, 3 Group, 4
                        // Notes, 5 PictureFile; later columns only drive ordering.
                        while (dataReader.Read())
                        {
                            // Column 2 is read without a null check; a NULL there throws, which
                            // the catch logs, and the remaining rows are not read.
                            ModelOption option = new ModelOption(this, dataReader.GetString(0), dataReader.IsDBNull(1) ? null : dataReader.GetString(1))
                            {
                                Description = dataReader.GetString(2)
                            };
                            if (!dataReader.IsDBNull(4))
                                option.LongDescription = dataReader.GetString(4);
                            // Variant rows carry their model's PictureFile, so a variant shows the
                            // model image with the series file prefix.
                            if (!dataReader.IsDBNull(5))
                                option.ImageUrl = filePrefix + dataReader.GetString(5);
                            if (!dataReader.IsDBNull(3))
                                option.Group = dataReader.GetString(3);
                            // A base row has NULL in column 1, so only the base row of an excluded
                            // model is hidden and its variants stay visible.
                            if (_excludedModelBases.Contains(dataReader.GetString(0)) && dataReader.IsDBNull(1))
                                option.SelectorVisible = false;
                            // Issues one more query for each row read, so N rows cost N+1 queries
                            // in all.
                            checkForModelVariants(option, priceListId, configDate);
                            this.AddOption(option);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Options added before the error stay in the section.
                    Log.WriteException(ex, "Unable to process data in appendModelSelection()");
                }
            }
        }

        /// <summary>
        /// Get the SQL to obtain model options constrained by the Price List id.
        /// </summary>
        private string getModelSqlByPriceListId(int priceListId, DateTime configDate)
        {
            // Both versions wrap a UNION ALL of base rows and variant rows in derived table t and
            // keep rows with IsDefault = 1. A missing price-list row counts as 1 for base models
            // and 0 for variants, so with no CT_PriceListModel rows every visible, date-valid base
            // model is listed and no variant is. A variant appears only when its row marks it
            // default. Base rows get VarSeqNo -1, so each sorts before its variants under ORDER BY
            // ModSeqNo, VarSeqNo.
            return _isInvariantLanguage ?
                "SELECT t.ModelID, t.Variant, t.Description, t.[Group], t.Notes, t.PictureFile, t.ModSeqNo, t.VarSeqNo, t.IsDefault " +
                "FROM ( " +
                    "SELECT m.ModelID, NULL AS Variant, m.Description, ISNULL(m.SubSeriesID, '_NOGROUP') AS [Group], m.Notes, " +
                        $"m.PictureFile, m.SeqNo AS ModSeqNo, -1 AS VarSeqNo, ISNULL(plm.IsDefaultModelForPriceList, 1) AS IsDefault " +
                    "FROM dbo.CT_Model m " +
                    $"LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = m.PublishSetID AND plm.PriceListID = {priceListId} AND " +
                        "plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = '(Base Model)' " +
                    $"{getModelWhereClause(configDate)}" +
                    "UNION ALL " +
                    "SELECT mv.ModelID, mv.ModelVariantID, mv.Description, ISNULL(m.SubSeriesID, '_NOGROUP'), mv.Notes, m.PictureFile, m.SeqNo, mv.SeqNo, " +
                        "ISNULL(plm.IsDefaultModelForPriceList, 0) " +
                    "FROM dbo.CT_ModelVariant mv " +
                    "INNER JOIN dbo.CT_Model m ON mv.SeriesID = m.SeriesID AND mv.ModelID = m.ModelID " +
                    $"LEFT OUTER JOIN CT_PriceListModel plm ON plm.PublishSetID = mv.PublishSetID AND plm.PriceListID = {priceListId} AND " +
                        "plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = mv.ModelVariantID " +
                    $"{getModelWhereClause(configDate)}" +
                        'A' + "ND" + getModelVariantWhereClause(configDate).Substring(" WHERE".Length) +
                ") t WHERE t.IsDefault = 1 ORDER BY t.ModSeqNo, t.VarSeqNo" :

                "SELECT t.ModelID, t.Variant, t.Description, t.[Group], t.Notes, t.PictureFile, t.ModSeqNo, t.VarSeqNo, t.IsDefault " +
                "FROM ( " +
                    "SELECT m.ModelID, NULL AS Variant, ISNULL(ml.Description, m.Description) AS Description, " +
                        "ISNULL(m.SubSeriesID, '_NOGROUP') AS [Group], ISNULL(ml.Notes, m.Notes) AS Notes, m.PictureFile, " +
                        $"m.SeqNo AS ModSeqNo, -1 AS VarSeqNo, ISNULL(plm.IsDefaultModelForPriceList, 1) AS IsDefault " +
                    "FROM dbo.CT_Model m " +
                    $"LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = m.PublishSetID AND plm.PriceListID = {priceListId} AND " +
                        "plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = '(Base Model)' " +
                    "LEFT OUTER JOIN dbo.CT_Model_Lang ml ON m.SeriesID = ml.SeriesID AND m.ModelID = ml.ModelID AND ml.[LangID] = @langID " +
                    $"{getModelWhereClause(configDate)}" +

                    "UNION ALL " +
                    "SELECT mv.ModelID, mv.ModelVariantID, ISNULL(mvl.Description, mv.Description), ISNULL(m.SubSeriesID, '_NOGROUP'), " +
                        "ISNULL(mvl.Notes, mv.Notes) AS Notes, m.PictureFile, m.SeqNo, mv.SeqNo, ISNULL(plm.IsDefaultModelForPriceList, 0) " +
                    "FROM dbo.CT_ModelVariant mv " +
                    "INNER JOIN dbo.CT_Model m ON mv.SeriesID = m.SeriesID AND mv.ModelID = m.ModelID " +
                    $"LEFT OUTER JOIN CT_PriceListModel plm ON plm.PublishSetID = mv.PublishSetID AND plm.PriceListID = {priceListId} AND " +
                        "plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = mv.ModelVariantID " +
                    "LEFT OUTER JOIN CT_ModelVariant_Lang mvl ON mvl.SeriesID = mv.SeriesID AND mvl.ModelID = mv.ModelID AND " +
                        "mvl.ModelVariantID = mv.ModelVariantID AND mvl.[LangID] = @langID " +
                    $"{getModelWhereClause(configDate)}" +
                        'A' + "ND" + getModelVariantWhereClause(configDate).Substring(" WHERE".Length) +
                ") t WHERE t.IsDefault = 1 ORDER BY t.ModSeqNo, t.VarSeqNo";
        }

        /// <summary>
        /// Get the SQL to obtain models that are not constrained by a price list.
        /// </summary>
        private string getModelSql(DateTime configDate)
        {
            // Returns the same leading columns without IsDefault. The invariant version sorts
            // through derived table t by model SeqNo, then variant SeqNo; the localized version
            // sorts only by m.SeqNo and has NULL as the base row's variant SeqNo.
            return _isInvariantLanguage ? 
                "SELECT t.ModelID, t.Variant, t.Description, t.[Group], t.Notes, t.PictureFile, t.ModSeqNo, t.VarSeqNo " +
                    "FROM (" +
                        "SELECT m.ModelID, NULL AS Variant, m.Description, ISNULL(m.SubSeriesID, '_NOGROUP') AS [Group], m.Notes, " +
                            "m.PictureFile, m.SeqNo AS ModSeqNo, -1 AS VarSeqNo " +
                        "FROM dbo.CT_Model m " +
                            $"{getModelWhereClause(configDate)}" +
                        "UNION ALL " +
                        "SELECT mv.ModelID, mv.ModelVariantID, mv.Description, ISNULL(m.SubSeriesID, '_NOGROUP') AS [Group], mv.Notes, " +
                            "m.PictureFile, m.SeqNo, mv.SeqNo " +
                        "FROM dbo.CT_ModelVariant mv " +
                            $"INNER JOIN dbo.CT_Model m ON mv.SeriesID = m.SeriesID AND mv.ModelID = m.ModelID {getModelVariantWhereClause(configDate)}) t " +
                    "ORDER BY t.ModSeqNo, t.VarSeqNo" :

                "SELECT m.ModelID, NULL, ISNULL(ml.Description, m.Description), ISNULL(m.SubSeriesID, '_NOGROUP'), ISNULL(ml.Notes, m.Notes), " +
                    "m.PictureFile, m.SeqNo, NULL " +
                    "FROM dbo.CT_Model m " +
                    "LEFT OUTER JOIN dbo.CT_Model_Lang ml ON m.SeriesID = ml.SeriesID AND m.ModelID = ml.ModelID " +
                        'A' + "ND ml.[LangID] = @langID " +
                    $"{getModelWhereClause(configDate)}" +

                "UNION ALL " +
                    "SELECT mv.ModelID, mv.ModelVariantID, ISNULL(mvl.Description, mv.Description), ISNULL(m.SubSeriesID, '_NOGROUP') AS [Group], " +
                        "ISNULL(mvl.Notes, mv.Notes), m.PictureFile, m.SeqNo, mv.SeqNo " +
                    "FROM dbo.CT_ModelVariant mv " +
                    "INNER JOIN dbo.CT_Model m ON mv.SeriesID = m.SeriesID AND mv.ModelID = m.ModelID " +
                    "LEFT OUTER JOIN CT_ModelVariant_Lang mvl ON mvl.SeriesID = mv.SeriesID AND mvl.ModelID = mv.ModelID AND " +
                        "mvl.ModelVariantID = mv.ModelVariantID and mvl.[LangID] = @langID" +
                    $"{getModelVariantWhereClause(configDate)}" +
                    "ORDER BY m.SeqNo";
        }

        /// <summary>
        /// Returns " WHERE" with the series filter, the optional constraint, m.Hide = 0 and a date
        /// window in which StartDate is inclusive, EndDate exclusive and NULL open-ended; a model
        /// whose EndDate equals configDate is left out. The date is embedded as an N'...' literal
        /// in ToSafeSqlFormat form.
        /// </summary>
        private string getModelWhereClause(DateTime configDate)
        {
            string start = " m.[SeriesID] = @seriesID ";
            return (_constraintModelWhereClause != null)
                ? " WHERE " + start + " AND " + _constraintModelWhereClause +
                    " AND m.Hide = 0 AND ((m.StartDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' >= m.StartDate) AND " +
                        "(m.EndDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' < m.EndDate)) "
                : " WHERE " + start + " AND m.Hide = 0 AND ((m.StartDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' >= m.StartDate) AND " +
                        "(m.EndDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' < m.EndDate)) ";
        }

        private string getModelVariantWhereClause(DateTime configDate)
        {
            string start = " mv.[SeriesID] = @seriesID ";
            return (_constraintModelVariantWhereClause != null)
                ? " WHERE " + start + " AND " + _constraintModelVariantWhereClause +
                    " AND mv.Hide = 0 AND ((mv.StartDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' >= mv.StartDate) AND " +
                        "(mv.EndDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' < mv.EndDate)) "
                : " WHERE " + start + " AND mv.Hide = 0 AND ((mv.StartDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' >= mv.StartDate) AND " +
                        "(mv.EndDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' < mv.EndDate)) ";
        }

        /// <summary>
        /// Sets option.HasModelVariants to whether the query finds at least one row; TOP 1 limits
        /// the work to a single row.
        /// </summary>
        private void checkForModelVariants(ModelOption option, int priceListId, DateTime configDate)
        {
            string sql;

            if (_restrictModelsByPriceList && priceListId != -1)
            {
                // Under a price list a model counts as having variants in two cases. One is a
                // base-model price-list row with IsDefaultModelForPriceList = 0 and
                // IsModelUnassignedForPriceList = 0; the WHERE on plm columns makes that left join
                // behave as an inner join. The other is a visible variant, inside the date window,
                // that has no price-list row at all. This part compares EndDate with <=, so a
                // variant ending on configDate still counts.
                sql =
                    "SELECT TOP 1 ModelVariantID " +
                    "FROM (" +
                        "SELECT m.ModelID, m.ModelID AS ModelVariantID, m.Description, m.Notes, m.SeqNo " +
                        "FROM dbo.CT_Model m " +
                        $"LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = m.PublishSetID AND plm.PriceListID = {priceListId} AND " +
                            "plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = '(Base Model)' " +
                        "WHERE m.SeriesID = @seriesID AND m.ModelID = @modelID AND m.Hide = 0 AND " +
                            "plm.IsDefaultModelForPriceList = 0 AND plm.IsModelUnassignedForPriceList = 0 " +
                        $"UNION ALL " +
                        $"SELECT mv.ModelID, mv.ModelVariantID, mv.Description, mv.Notes, mv.SeqNo  " +
                        $"FROM dbo.CT_ModelVariant mv " +
                        $"INNER JOIN dbo.CT_Model m ON mv.SeriesID = m.SeriesID AND mv.ModelID = m.ModelID " +
                        $"LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = mv.PublishSetID AND plm.PriceListID = {priceListId} AND " +
                            "plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = mv.ModelVariantID " +
                        "WHERE m.[SeriesID] = @seriesID AND mv.ModelID = @modelID AND m.Hide = 0 AND mv.Hide = 0 AND " +
                            "plm.IsDefaultModelForPriceList IS NULL AND plm.IsModelUnassignedForPriceList IS NULL " +
                            "AND ((mv.StartDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' >= mv.StartDate) AND " +
                            "(mv.EndDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' <= mv.EndDate)) " +
                    ") t ";
            }
            else
            {
                // Without a price list, any non-hidden variant of the model in this publish set
                // counts, and no date window applies.
                sql =
                    "SELECT TOP 1 ModelVariantID " +
                    "FROM dbo.CT_ModelVariant " +
                    $"WHERE PublishSetID = {_seriesIdentifier.PublishSetId} AND SeriesID = @seriesID AND ModelID = @modelID " +
                        'A' + "ND Hide = 0";
            }

            using (DataCommand dc = new DataCommand(sql, CommandType.Text))
            {
                dc.AddParameter("@seriesID", _seriesIdentifier.SeriesId);
                dc.AddParameter("@modelID", option.Id);
                try
                {
                    using (Microsoft.Data.SqlClient.SqlDataReader reader = Data.GetDataReader(dc))
                    {
                        // Only row presence is tested. On a query error the flag keeps its prior
                        // value and the error is logged.
                        option.HasModelVariants = reader.HasRows;
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex, "Unable to get Model Variant count.");
                }
            }
        }
    }
}
