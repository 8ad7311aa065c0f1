/*
 * Builds the parameters for a picker that lists the variants of one model. The constructor checks
 * the model id, reads the engine and language from the current user state, and composes a single
 * SELECT text for the effective configuration date. It uses the price-list restricted query when
 * the series asks for it and the plain query otherwise. InitFromConfig later runs that SQL only to
 * learn its result columns, turns them into column metadata, sets the default sort and returns the
 * column set. Every private field is assigned only in the constructor; if it throws, they keep
 * their defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.Common.Picker
{
    /// <summary>
    /// Represents the parameters for a list in a browser window.
    /// </summary>
    public sealed class ModelVariantPickerParameters : PickerParametersBase
    {
        /// <summary>
        /// Source and PickerType are assigned before the try, so they hold even when the model id
        /// is rejected or the user state lookup throws.
        /// </summary>
        public ModelVariantPickerParameters(string source, IDictionary<string, string> args)
            : base(args)
        {
            Source = source;

            // Set the picker type.
            PickerType = PickerType.ModelVariant;

            // Any exception here is logged and swallowed, so construction always succeeds; later
            // members then see whatever fields were set before the failure.
            try
            {
                // The message separates a null id from an empty one so the log shows which case
                // occurred.
                if (string.IsNullOrEmpty(source))
                    throw new ArgumentException("Unexpected model id for Model Variant Picker: " + (source == null ? "[NULL]" : "[EMPTY]"));

                _modelId = source;

                // The engine from the user state supplies the series, publish set id and series
                // info used in every query below.
                var userState = UserState.Get(true);
                _engine = UserState.Util.GetEngineDirect(userState);

                // The effective config date should have already been resolved by now, so this should be accurate...
                var configDate = userState.EffectiveConfigurationDate.EffectiveConfigDate;

                // The culture name becomes the LangID in the language-table joins, and the out
                // flag decides whether those joins are emitted at all.
                _langId = LocalizationHelper.GetLanguageCulture(_engine.Series, out _isInvariantLanguage, userState).Name;

                // The date filter is fixed into the SQL text here, so later changes to the user's
                // configuration date do not reach this instance.
                _sqlSelect = getSelectSql(configDate);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error initializing the ModelVariantPickerParameters.");
            }
        }

        /// <summary>
        /// SetColumnData runs before the sort spec is resolved, because GetSortSpec resolves column
        /// names through GetColumnIndex on this instance.
        /// </summary>
        public override PickerColumnSet InitFromConfig(PickerConfigSettings settings)
        {
            // Initialize the columns.
            var reader = new ModelVariantPickerConfigReader(this, settings);

            SetColumnData(getPickerColumns(reader));

            SetDefaultSort(reader.GetSortSpec(GetColumnIndex));

            // Return the column set.
            var columnSet = new PickerColumnSet(this, reader);
            return columnSet;
        }

        /// <summary>
        /// Both query forms return the same four columns (ID, Description, Notes, SeqNo), so the
        /// choice does not change the columns that getPickerColumns finds.
        /// </summary>
        private string getSelectSql(DateTime configDate)
        {
            return _engine.SeriesInfo.RestrictModelsByPriceList ? getRestrictedModelVariantSql(configDate) : getModelVariantSql(configDate);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside an N'...' literal, e.g. O'Neil
        /// becomes O''Neil; a null value stays null and interpolates as an empty string.
        /// </summary>
        private static string sqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Selects visible variants of the model that are active on the configuration date:
        /// StartDate is inclusive and EndDate exclusive, so a variant whose EndDate equals the date
        /// is left out. In the non-invariant form a LEFT JOIN to the language table with ISNULL
        /// falls back to the base Description and Notes when no translated row exists.
        /// </summary>
        private string getModelVariantSql(DateTime configDate)
        {
            return _isInvariantLanguage
                ? "SELECT mv.ModelVariantID AS ID, mv.Description, mv.Notes, mv.SeqNo FROM dbo.CT_ModelVariant mv "
                    + $"WHERE mv.PublishSetID = {_engine.PublishSetId} AND mv.SeriesID = N'{_engine.SeriesId}' AND mv.ModelID = N'{sqlLiteral(_modelId)}' AND mv.Hide = 0 "
                    + "   AND ((mv.StartDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' >= mv.StartDate) AND (mv.EndDate IS NULL OR N'"
                    + configDate.ToSafeSqlFormat() + "' < mv.EndDate))"
                : "SELECT mv.ModelVariantID AS ID, ISNULL(mvl.Description, mv.Description) AS Description, ISNULL(mvl.Notes, mv.Notes) AS Notes, mv.SeqNo "
                  + "FROM dbo.CT_ModelVariant mv LEFT OUTER JOIN dbo.CT_ModelVariant_Lang mvl ON mv.PublishSetID = mvl.PublishSetID AND mv.SeriesID = mvl.SeriesID AND mv.ModelID = mvl.ModelID AND mv.ModelVariantID = mvl.ModelVariantID AND mvl.LangID = '"
                  + _langId + "' "
                    + $"WHERE mv.PublishSetID = {_engine.PublishSetId} AND mv.SeriesID = N'{_engine.SeriesId}' AND mv.ModelID = N'{sqlLiteral(_modelId)}' AND mv.Hide = 0 "
                  + "   AND ((mv.StartDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' >= mv.StartDate) AND (mv.EndDate IS NULL OR N'"
                  + configDate.ToSafeSqlFormat() + "' < mv.EndDate))";
        }

        /// <summary>
        /// Unions the base model, whose ModelID doubles as its variant id, with the model's
        /// variants. The base row needs a price-list row for '(Base Model)' with both flags 0;
        /// because the WHERE tests those columns, a missing row yields NULL and drops it. Variants
        /// are kept only when no price-list row matches, since both flags must be NULL. The date
        /// window applies only to the variant branch.
        /// </summary>
        private string getRestrictedModelVariantSql(DateTime configDate)
        {
            // The price list is looked up by series id, and its Id is written into both price-list
            // joins.
            var priceList = PriceListModelIdentifier.GetPriceList(_engine.SeriesId);
            var priceListId = priceList.Id;

            return _isInvariantLanguage
                ? "SELECT t.ModelVariantID AS ID, t.Description, t.Notes, t.SeqNo FROM (" +
                    "    SELECT m.ModelID, m.ModelID AS ModelVariantID, m.Description, m.Notes, m.SeqNo" +
                    "    FROM dbo.CT_Model m " +
                    $"  LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = m.PublishSetID AND plm.PriceListID = {priceListId} AND plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = '(Base Model)' " +
                    $"  WHERE m.PublishSetID = {_engine.PublishSetId} AND m.SeriesID = N'{_engine.SeriesId}' AND m.ModelID = N'{sqlLiteral(_modelId)}' AND m.Hide = 0 AND plm.IsDefaultModelForPriceList = 0 AND plm.IsModelUnassignedForPriceList = 0" +
                    "    UNION ALL" +
                    "    SELECT mv.ModelID, mv.ModelVariantID, mv.Description, mv.Notes, mv.SeqNo" +
                    "    FROM dbo.CT_ModelVariant mv" +
                    "    INNER JOIN dbo.CT_Model m ON mv.PublishSetID = m.PublishSetID AND mv.SeriesID = m.SeriesID AND mv.ModelID = m.ModelID " +
                    $"  LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = mv.PublishSetID AND plm.PriceListID = {priceListId} AND plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = mv.ModelVariantID " +
                    $"  WHERE mv.PublishSetID = {_engine.PublishSetId} AND m.[SeriesID] = N'{_engine.SeriesId}' AND mv.ModelID = N'{sqlLiteral(_modelId)}' AND m.Hide = 0 AND mv.Hide = 0 AND plm.IsDefaultModelForPriceList IS NULL AND plm.IsModelUnassignedForPriceList IS NULL" +
                    " AND ((mv.StartDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' >= mv.StartDate) AND (mv.EndDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' < mv.EndDate)) "
                    + ") t "
                : "SELECT t.ModelVariantID AS ID, t.Description, t.Notes, t.SeqNo " +
                    "FROM (" +
                    "    SELECT m.ModelID, m.ModelID AS ModelVariantID, ISNULL(ml.Description, m.Description) AS Description, ISNULL(ml.Notes, m.Notes) AS Notes, m.SeqNo" +
                    "    FROM dbo.CT_Model m " +
                    $"  LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = m.PublishSetID AND plm.PriceListID = {priceListId} AND plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = '(Base Model)' " +
                    $"  LEFT OUTER JOIN dbo.CT_Model_Lang ml ON m.PublishSetID = ml.PublishSetID AND m.SeriesID = ml.SeriesID AND m.ModelID = ml.ModelID AND ml.LangID = '{_langId}' " +
                    $"  WHERE m.PublishSetID = {_engine.PublishSetId} AND m.SeriesID = N'{_engine.SeriesId}' AND m.ModelID = N'{sqlLiteral(_modelId)}' AND m.Hide = 0 AND plm.IsDefaultModelForPriceList = 0 AND plm.IsModelUnassignedForPriceList = 0" +
                    "    UNION ALL" +
                    "    SELECT mv.ModelID, mv.ModelVariantID, ISNULL(mvl.Description, mv.Description) AS Description, ISNULL(mvl.Notes, mv.Notes) AS Notes, mv.SeqNo" +
                    "    FROM dbo.CT_ModelVariant mv" +
                    "    INNER JOIN dbo.CT_Model m ON mv.PublishSetID = m.PublishSetID AND mv.SeriesID = m.SeriesID AND mv.ModelID = m.ModelID " +
                    $"  LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = mv.PublishSetID AND plm.PriceListID = {priceListId} AND plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = mv.ModelVariantID " +
                    $"  LEFT OUTER JOIN dbo.CT_ModelVariant_Lang mvl ON mvl.PublishSetID = mv.PublishSetID AND mvl.SeriesID = mv.SeriesID AND mvl.ModelID = mv.ModelID AND mvl.ModelVariantID = mv.ModelVariantID AND mvl.LangID = '{_langId}' " +
                    $"  WHERE mv.PublishSetID = {_engine.PublishSetId} AND m.[SeriesID] = N'{_engine.SeriesId}' AND mv.ModelID = N'{sqlLiteral(_modelId)}' AND m.Hide = 0 AND mv.Hide = 0 AND plm.IsDefaultModelForPriceList IS NULL AND plm.IsModelUnassignedForPriceList IS NULL" +
                    " AND ((mv.StartDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' >= mv.StartDate) AND (mv.EndDate IS NULL OR N'" + configDate.ToSafeSqlFormat() + "' < mv.EndDate)) "
                    + ") t ";
        }

        /// <summary>
        /// Runs the SELECT only to read its schema (field count, names and types); no rows are
        /// read. A null data reader yields an empty list.
        /// </summary>
        private IEnumerable<PickerColumnInfo> getPickerColumns(PickerConfigReaderBase reader)
        {
            var filterLists = new FilterListInputs(reader);
            var columns = new List<PickerColumnInfo>();
            using (var dataCommand = new DataCommand(_sqlSelect, CommandType.Text))
            using (var dataReader = Data.GetDataReader(dataCommand))
                if (dataReader != null)
                    for (var fieldIndex = 0; fieldIndex < dataReader.FieldCount; fieldIndex++)
                    {
                        var name = dataReader.GetName(fieldIndex);
                        // A data type or format from the picker configuration wins; only when it
                        // is empty is one derived from the SQL field type.
                        var dataType = reader.GetDataTypeDirect(name);
                        if (string.IsNullOrEmpty(dataType))
                            dataType = PickerColumnDataType.ResolveFromSqlFieldType(dataReader.GetFieldType(fieldIndex));
                        var outputFormat = reader.GetFormat(name);
                        if (string.IsNullOrEmpty(outputFormat))
                            outputFormat = PickerColumnFormat.ResolveFromSqlFieldType(dataReader.GetFieldType(fieldIndex));
                        var prefilter = reader.GetPreFilter(name);
                        var displayIndex = reader.GetColumnDisplayIndex(name);
                        // The label names the picker kind in whatever DetermineFilterList reports;
                        // only the filter spec and the first item of the filter list are used for
                        // the column.
                        DetermineFilterList("model variant",
                                            filterLists, null, name, GetFilterList, out var filtSpec,
                                            out var filtList, out var severity);
                        columns.Add(new(name, name, dataType, outputFormat, filtList.Item1, filtSpec, prefilter,
                                        false, false, null, null, true, displayIndex, false, false, SourceAttribute.None));
                    }
            return columns;
        }

        #region Dynamic Properties

        public string ModelId => _modelId;

        public string SqlSelect => _sqlSelect;

        /// <summary>
        /// Only one variant can be chosen at a time.
        /// </summary>
        public override bool AllowMultipleSelection => false;

        /// <summary>
        /// The picker has no categories: the count is zero, lookup by index always returns null and
        /// enumeration is always empty.
        /// </summary>
        public override int CategoryCount => 0;

        public override UserCategory CategoryByIndex(int index)
        {
            return null;
        }

        public override IEnumerable<UserCategory> EnumCategories()
        {
            yield break;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Holds the validated source, or null when the constructor failed before assigning it.
        /// </summary>
        private readonly string _modelId;
        private readonly CompatEngine _engine;

        /// <summary>
        /// The full SELECT text, built once by getSelectSql; it is null when construction failed
        /// before that step.
        /// </summary>
        private readonly string _sqlSelect;
        private readonly string _langId;
        private readonly bool _isInvariantLanguage;

        #endregion
    }
}
