/*
 * Turns category filter formulas and picker settings into SQL for the option picker, and reads the
 * column metadata those queries need. GetRuntimeFilterSql walks the picker's categories and takes
 * each compiled formula. It swaps the formula's bracketed property references for literal values
 * from the property sheet, then fills its placeholder comment tokens; a category with no formula
 * gets a fresh query from PopupQueryBuilder instead. PopupQueryBuilder assembles a SELECT over
 * CT_Option with joins and WHERE terms, leaving block-comment tokens and N'{0}' category slots
 * that later calls fill; WrapPopupQueries unions such queries and numbers their rows, and
 * GetCategoryFilterCommand pages over that row number. GetLookupColumns reads per-category
 * property rows from CT_CatProp and CT_Property into FilterFormulaColumnInfo objects, falling back
 * to the SalesCode row alone and then adding extension query columns. The only shared mutable
 * state is the lazily built set of excluded system field names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Microsoft.Data.SqlClient;
using Renlerio.Core.Mpc.DataAccess.OleDb;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.RegexLib.WebConfig;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.ExtensionQueries;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Contains methods for working with, compiling and verifying filter formulas.
    /// </summary>
    /// <seealso cref="Renlerio.MPC.Common.Compiler.FilterFormulaCompilerInfo"/>
    /// <seealso cref="Renlerio.MPC.Common.Compiler.FilterFormulaCompiler"/>
    public static class FilterFormula
    {
        /// <summary>
        /// Lazily filled by getInitExcludedSysFieldsSet on first use; it holds the
        /// ExcludedSystemField_ names that lookup column loading skips.
        /// </summary>
        private static System.Collections.Generic.HashSet<string> _excludedSysFieldsHashSet;

        /// <summary>
        /// Parsed from ZeroDateStr at type initialization; the const can be used here even though
        /// it is declared below, because constants are compile-time values rather than fields
        /// assigned in declaration order.
        /// </summary>
        public static readonly DateTime ZeroDate = DateTime.Parse(ZeroDateStr);

        /// <summary>
        /// Used by replaceProp as the date part when a date property value is shorter than ten
        /// characters, and as the date placed in front of every time property value.
        /// </summary>
        public const string ZeroDateStr = "1899-12-30";
        public const string ZeroTimeStr = "00:00:00";
        /// <summary>
        /// Date and time joined with a T; replaceProp quotes it for an empty value of a Number
        /// property whose row is neither a plain number, a date nor a time.
        /// </summary>
        public const string ZeroFullLocalStr = ZeroDateStr + "T" + ZeroTimeStr;
        public const string ZeroFullUtcStr = ZeroFullLocalStr + "Z";

        #region Reserved Field Names

        /// <summary>
        /// Column name for mo.ClientID, which addFinalColumns puts after the other builder columns;
        /// addColumn skips it and ReplaceFilterFormulaSelectClause uses it to find where the
        /// trailing columns begin.
        /// </summary>
        public const string ReservedField_ClientID = "$ClientID";
        /// <summary>
        /// Names for the synthetic Category, SuperCategory and SubCategory filter columns that
        /// GetLookupColumns inserts ahead of the database columns.
        /// </summary>
        public const string ReservedField_Category = "$CategoryName";
        public const string ReservedField_SuperCategory = "$SuperCategoryName";
        public const string ReservedField_SubCategory = "$SubCategoryName";
        public const string ReservedField_HostOptionID = "$HostOptionID";
        /// <summary>
        /// Alias given to the per-category index column by getCatClientIndexExpr.
        /// </summary>
        public const string ReservedField_CatClientIndex = "$CatClientIndex";

        /// <summary>
        /// Property IDs in this group are dropped by isFieldExcluded when lookup column rows are
        /// read, compared with the hash set's default case-sensitive ordinal comparer.
        /// </summary>
        public const string ExcludedSystemField_SavedPrice = "SavedPrice";
        public const string ExcludedSystemField_ExtPrice = "ExtPrice";
        public const string ExcludedSystemField_CatID = "CatID";
        public const string ExcludedSystemField_CatDesc = "CatDesc";
        public const string ExcludedSystemField_CatSeqNo = "CatSeqNo";
        public const string ExcludedSystemField_SubCatID = "SubCatID";
        public const string ExcludedSystemField_SuperCatID = "SuperCatID";
        public const string ExcludedSystemField_OptionIndex = "OptionIndex";
        public const string ExcludedSystemField_RecordID = "RecordID";

        #endregion

        #region Runtime sql string methods

        /// <summary>
        /// Produces one SQL string per non-runtime category of the picker, in category order.
        /// Global pickers use the compiled global formula and other pickers the per-category
        /// formula. Either one has its bracketed property references resolved, its category index
        /// token filled and its select list rewritten to match the picker columns. Categories
        /// without a formula get a freshly built query instead. Unless the site setting ignores
        /// picker dates, the excluded-option and start/end date tokens are filled in as well.
        /// </summary>
        public static string[] GetRuntimeFilterSql(OptionPickerParameters pickerParams,
            IncompatibleOptionPickerBehavior incompatibleOptionBehaviorOverride)
        {
            var qStrings = new List<string>();
            // Taken from the engine of the first category only and applied to every query; it
            // stays MinValue only when there are no categories, in which case the loop never runs.
            var configDate = DateTime.MinValue;

            for (int catIndex = 0; catIndex < pickerParams.CategoryCount; catIndex++)
            {
                var cat = pickerParams.GetCategory(catIndex);
                // Read before the runtime check below, so a runtime category at index 0 still
                // supplies the configuration date.
                if (0 == catIndex)
                    configDate = cat.CompatEngine.UserState.EffectiveConfigurationDate.EffectiveConfigDate;

                // Runtime categories contribute no string, so the returned array can be shorter
                // than CategoryCount and its positions need not match category indexes, while
                // ReplaceRuntimeFields below still receives the picker index.
                if (cat.IsRuntimeCategory)
                    continue;

                // Cast throws InvalidCastException if any picker column is not a
                // FilterFormulaColumnInfo.
                var columns = pickerParams.ColumnInformation.Cast<FilterFormulaColumnInfo>().ToList();

                var filterFormula = PickerType.Option_Global == pickerParams.PickerType
                    ? cat.CompiledGlobalFilterFormula
                    : cat.CompiledFilterFormula;

                // A null or empty formula leaves qStr null, which selects the freshly built query
                // below.
                var qStr = string.IsNullOrEmpty(filterFormula)
                    ? null
                    : replaceWithRuntimeProps(filterFormula);

                if (null != qStr)
                {
                    // The index token is replaced first so that the select list is a plain run of
                    // expr AS [name] items when ReplaceFilterFormulaSelectClause parses it;
                    // passing false selects runtime mode, which may add the language join for
                    // Description.
                    qStr = PopupQueryBuilder.ReplaceRuntimeFields(qStr, catIndex);
                    qStr = PopupQueryBuilder.ReplaceFilterFormulaSelectClause(qStr, cat, columns, false);
                }

                // Built with catIndex, so this query already carries the index column and needs no
                // ReplaceRuntimeFields call.
                qStr = qStr ?? PopupQueryBuilder.GetPopupQueryString(columns, cat, catIndex);

                // When the PickerData flag is set both tokens stay in the text; they are SQL block
                // comments, so the query still runs, with no date window and no excluded-option
                // join.
                if (!ExpSettings.Site.CPQ.IgnoreStartEndDates.HasFlag(IgnoreStartEndDates.PickerData))
                {
                    // When the hide behavior applies, this adds the @sessionID reference that
                    // later makes getCommandWithParameters supply that parameter.
                    qStr = PopupQueryBuilder.ReplaceExcludedOptionFilter(cat, qStr, incompatibleOptionBehaviorOverride);
                    // The filter starts with AND because the token sits right after the WHERE
                    // terms. An option's dates come from the model row when set and from the
                    // option row otherwise, and both bounds are inclusive: an option whose start
                    // equals the configuration date is kept, as is one with no start or no end.
                    qStr = PopupQueryBuilder.ReplaceStartEndDateFilter(qStr,
                        " AND (( ISNULL(mo.StartDate, o.StartDate) IS NULL OR N'" + configDate.ToSafeSqlFormat() +
                        "' >= ISNULL(mo.StartDate, o.StartDate)) AND (ISNULL(mo.EndDate, o.EndDate) IS NULL OR N'" +
                        configDate.ToSafeSqlFormat() + "' <= ISNULL(mo.EndDate, o.EndDate)))");
                }

                qStrings.Add(qStr);
            }

            return qStrings.ToArray();
        }

        /// <summary>
        /// Wraps an already assembled picker query for one page of rows, taking publish set, model,
        /// series, date and price list values from the engine returned by
        /// UserState.Util.GetEngineDirect. Caller-supplied parameters are appended after the
        /// standard ones.
        /// </summary>
        public static DataCommand GetCategoryFilterCommand(string filterSqlWithFilterExpr, int startRow, int endRow,
            string sessionId, SqlParameter[] sqlParameters)
        {
            var compatEngine = UserState.Util.GetEngineDirect(null);

            var cmd = getCommandWithParameters(
                filterSqlWithFilterExpr,
                sessionId,
                compatEngine.PublishSetId,
                compatEngine.ModelId,
                compatEngine.SeriesId,
                compatEngine.UserState.EffectiveConfigurationDate.EffectiveConfigDate,
                compatEngine.PriceListId,
                compatEngine.IsPriceListExclusive,
                startRow,
                endRow
            );

            if (sqlParameters != null && sqlParameters.Length > 0)
            {
                cmd.Parameters.AddRange(sqlParameters);
            }

            return cmd;
        }

        /// <summary>
        /// Expects sql to expose a RowIndex column, as WrapPopupQueries produces, because the outer
        /// query filters on results.RowIndex.
        /// </summary>
        private static DataCommand getCommandWithParameters(string sql, string sessionId, int publishSetId,
            string modelId, string seriesId, DateTime configDate,
            int priceListId, bool isPriceListExclusive, int startRow, int endRow)
        {
            // BETWEEN is inclusive, so startRow 1 and endRow 50 return the rows numbered 1 through
            // 50, fifty rows in all.
            var cmd = new DataCommand("SELECT * FROM ( " + sql + " ) results WHERE results.RowIndex BETWEEN @rowLo AND @rowHi");

            // These three are added every time, since builder queries reference the publish set,
            // the price list and the exclusivity flag.
            cmd.AddParameter("@publishSetID", DataType.Integer).Value = publishSetId;
            cmd.AddParameter("@priceListID", DataType.Integer).Value = priceListId;
            cmd.AddParameter("@priceListExclusive", DataType.Integer).Value = isPriceListExclusive ? 1 : 0;

            // Model and series are added together, only when @modelID appears in the text, matched
            // without regard to case.
            if (sql.Contains("@modelID", StringComparison.InvariantCultureIgnoreCase))
            {
                cmd.AddParameter("@modelID", DataType.NVarChar, 50).Value = modelId;
                cmd.AddParameter("@seriesID", DataType.NVarChar, 50).Value = seriesId;
            }

            if (sql.Contains("@configDate", StringComparison.InvariantCultureIgnoreCase))
            {
                cmd.AddParameter("@configDate", DataType.DateTime).Value = configDate;
            }

            // In builder queries @sessionID comes from the CT_UserExcludedOptions join that
            // ReplaceExcludedOptionFilter adds for the hide behavior.
            if (sql.Contains("@sessionID", StringComparison.InvariantCultureIgnoreCase))
            {
                cmd.AddParameter("@sessionID", DataType.NChar, 24).Value = sessionId;
            }

            cmd.AddParameter("@rowLo", DataType.Integer).Value = startRow;
            cmd.AddParameter("@rowHi", DataType.Integer).Value = endRow;

            return cmd;
        }

        #endregion

        #region Properties to replace Runtime SQL

        /// <summary>
        /// Rewrites each [name.name] reference, made of ASCII letters, digits and underscores on
        /// both sides of a single dot and matched without regard to case, into the SQL literal
        /// returned by replaceProp. Text outside such brackets is left as it is.
        /// </summary>
        private static string replaceWithRuntimeProps(string filterSql)
        {
            Regex re = new Regex(@"\[[a-z0-9_]+\.[a-z0-9_]+\]", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return re.Replace(filterSql, replaceProp);
        }

        /// <summary>
        /// Looks the reference up in the current engine's property sheet and renders its
        /// unformatted value as SQL according to the declared data type and, for Number, the row
        /// type.
        /// </summary>
        private static string replaceProp(Match propMatch)
        {
            IPropSheetCalc ps = UserState.Get(true).CompatEngineGraph.CompatEngine.Fps;
            int row = ps.GetCellRow(propMatch.Value);
            // Row 0 means the sheet has no such cell; a warning may be logged and an empty quoted
            // literal is substituted so the formula stays valid SQL.
            if (row == 0)
            {
                checkLogMissingCatProp(propMatch.Value);
                return "''";
            }
            string dataType = ps.GetPropDataType(row);
            string strVal = ps.GetPropTextUnformatted(row, PropSheet.ColVal);

            switch (dataType)
            {
                // Number covers several row kinds: plain numbers go in unquoted, dates and times
                // become quoted date-time text with a T separator, and any other kind is quoted as
                // it stands.
                case "Number":
                    var rowType = ps.RowDataType(row);
                    switch (rowType)
                    {
                        case PropSheetFlag.RowPropertyNum:
                            return strVal;
                        case PropSheetFlag.RowPropertyDate:
                            // Keeps only the first ten characters as the date and appends
                            // midnight; a value under ten characters, including an empty one,
                            // falls back to ZeroDateStr.
                            return string.Format("'{0}T00:00:00'", strVal.Length < 10 ? ZeroDateStr : strVal.Substring(0, 10));
                        case PropSheetFlag.RowPropertyTime:
                            // A value of ten characters or fewer is treated as having no time and
                            // yields ZeroTimeStr; a longer value loses its first eleven
                            // characters, so text shaped like yyyy-MM-dd HH:mm:ss leaves HH:mm:ss
                            // to follow ZeroDateStr and the T.
                            return string.Format("'{0}T{1}'", ZeroDateStr, strVal.Length <= 10 ? ZeroTimeStr : strVal.Substring(11));
                        default:
                            // Any other Number row type is quoted unchanged, or as
                            // ZeroFullLocalStr when empty.
                            return string.Format("'{0}'", string.IsNullOrEmpty(strVal) ? ZeroFullLocalStr : strVal);
                    }
                case "Text":
                    // Single quotes inside the value are doubled, so it's becomes 'it''s'.
                    return "'" + strVal.Replace("'", "''") + "'";
                case "Boolean":
                    // Only text equal to false per AreEqual, or exactly 0, gives the always-false
                    // predicate (1=0); every other value gives (1=1), so the result can stand
                    // where a condition is expected.
                    return "false".AreEqual(strVal) || "0" == strVal ? "(1=0)" : "(1=1)";
                default:
                    // Unknown data types are inserted raw and unquoted.
                    return strVal;
            }
        }

        /// <summary>
        /// Only writes warnings explaining why a reference could not be resolved; it changes
        /// nothing and returns silently when there is no engine or category info, or when the
        /// reference does not match RegProperty.
        /// </summary>
        private static void checkLogMissingCatProp(string fullPropId)
        {
            var compatEngine = UserState.Get(true)?.CompatEngineGraph?.CompatEngine;
            if (compatEngine?.CategoryOptionInfo == null) return;

            var reProp = new RegProperty();
            var match = reProp.Match(fullPropId);
            if (match.Success)
            {
                var propId = match.Groups["PROPID"].Value;
                var catId = match.Groups["CATID"].Value;
                // A null category means the referenced category is not part of the current
                // engine's category info.
                var cat = compatEngine.CategoryOptionInfo.GetCategoryById(catId);

                if (cat == null)
                {
                    Log.WriteWarning("Unable to locate property reference for a FilterFlag: '" + fullPropId +
                                     "'. The category '" + catId + "' is not assigned to the series.");
                }
                else
                {
                    var idxRow = cat.GetPropertyRowIndex(propId);
                    // A row index of zero or less is treated as the property not being assigned to
                    // the category.
                    if (!(idxRow > 0))
                    {
                        Log.WriteWarning("Unable to locate property reference for a FilterFlag: '" + fullPropId +
                                         "'. The property '" + propId + "' is not assigned to category '" + catId +
                                         "'.");
                    }
                }
            }
        }

        #endregion

        #region Lookup Columns methods

        /// <summary>
        /// Resolves picker columns through the ID-based overload, then, only when the settings list
        /// no explicit columns, puts reserved Category, SuperCategory and SubCategory columns in
        /// front. Each Insert(0) pushes earlier insertions to the right, so with all three enabled
        /// the final order is SuperCategory, Category, SubCategory, then the database columns.
        /// </summary>
        public static List<FilterFormulaColumnInfo> GetLookupColumns(OptionPickerParameters pickerParams,
            PickerConfigSettings settings, DataConnectionInfo db = null,
            OptionPickerParameters.OptionPickerParamHelper optionPickerParamHelper = null)
        {
            // The lookup counts as multi-category when Source is * or there is more than one
            // category, which makes getLookupColumnQuery test GlobalPopup. ToDictionary throws
            // ArgumentException if two categories with extension queries share an Id.
            var results = GetLookupColumns(
                pickerParams.PublishSetId,
                pickerParams.EnumCategories().Select(c => c.Id),
                settings.EnumExplicitColumns(),
                pickerParams.CategoryCount,
                pickerParams.Source == "*" || pickerParams.CategoryCount > 1, //isMultiCategoryLookup
                pickerParams.EnumCategories().Where(c => c.HasExtensionQuery).
                    ToDictionary(c => c.Id, c => c.ExtensionQuery),
                db, optionPickerParamHelper
            );

            if (!settings.HasExplicitColumns)
            {
                if (settings.AllowSubCategoryFilter && pickerParams.HasSubCategories)
                {
                    // Subcategory values come straight from o.SubCatID, with each category's
                    // subcategory IDs as the allowed values; this column is offered for any picker
                    // type.
                    var sc = new FilterFormulaColumnInfo(ReservedField_SubCategory, "Subcategory", "Text", null);
                    foreach (var cat in pickerParams.EnumCategories())
                        sc.AddCategoryData(new DatabaseFieldFilterFormulaCategoryColumnData(cat.Id, "o.SubCatID",
                            cat.EnumSubCategories().Select(c => c.Id).ToArray(), null));
                    results.Insert(0, sc);
                }

                // Category and SuperCategory columns are only offered when the picker is not a
                // single-category picker.
                if (PickerType.Option_SingleCategory != pickerParams.PickerType)
                {
                    // Needs at least two categories; each category's value is its description as a
                    // fixed value rather than a database field.
                    if (settings.AllowCategoryFilter && pickerParams.CategoryCount > 1)
                    {
                        var c = new FilterFormulaColumnInfo(ReservedField_Category, "Category", "Text", null);
                        foreach (var cat in pickerParams.EnumCategories())
                            c.AddCategoryData(new ExplicitValueFilterFormulaCategoryColumnData(cat.Id, cat.Description,
                                new[] { cat.Description }, null));
                        results.Insert(0, c);
                    }

                    if (settings.AllowSuperCategoryFilter && pickerParams.HasSuperCategories)
                    {
                        var c = new FilterFormulaColumnInfo(ReservedField_SuperCategory, "Supercategory", "Text",
                            null);
                        foreach (var cat in pickerParams.EnumCategories())
                        {
                            var sc = cat.SuperCategory;
                            // Categories whose super category is Unassigned get null for both the
                            // value and the value list.
                            c.AddCategoryData(new ExplicitValueFilterFormulaCategoryColumnData(cat.Id,
                                SuperCategory.Unassigned == sc ? null : sc.Description,
                                SuperCategory.Unassigned == sc ? null : new[] { sc.Description }, null));
                        }

                        results.Insert(0, c);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Reads lookup columns through DataCommand. With explicit column names, only those
        /// properties are read, and an empty result throws ArgumentException. Otherwise the
        /// popup-flagged properties are read, the SalesCode-only query is tried when nothing came
        /// back, and extension query columns are appended for categories that have one.
        /// </summary>
        public static List<FilterFormulaColumnInfo> GetLookupColumns(int publishSetId, IEnumerable<string> categoryIds,
            IEnumerable<string> explicitColumns, int categoryCount, bool isMultiCategoryLookup,
            Dictionary<string, MasterCategoryExtensionQuery> extensionQueries, DataConnectionInfo db = null,
            OptionPickerParameters.OptionPickerParamHelper optionPickerParamHelper = null)
        {
            var columns = new List<FilterFormulaColumnInfo>();

            if (explicitColumns != null)
            {
                populateLookupColumnList(publishSetId, columns,
                    getExplicitLookupColumnQuery(categoryIds, explicitColumns, false), db, optionPickerParamHelper);
                if (columns.Count == 0)
                    throw new ArgumentException("Lookup column list is empty.");
            }
            else
            {
                // Materialized because the IDs are enumerated by up to two query builders and then
                // by the extension loop.
                var categoryIdsList = categoryIds.ToList();
                populateLookupColumnList(publishSetId, columns,
                    getLookupColumnQuery(categoryIdsList, isMultiCategoryLookup, false), db, optionPickerParamHelper);
                // The fallback runs whenever no row survived, which includes the case where every
                // row was an excluded system field.
                if (columns.Count == 0)
                {
                    populateLookupColumnList(publishSetId, columns, getDefaultLookupColumnQuery(categoryIdsList, false),
                        db, optionPickerParamHelper);
                }

                // Runs per category in categoryIds order; a column whose name is already present
                // keeps its database definition.
                if (extensionQueries != null)
                {
                    foreach (var categoryId in categoryIdsList)
                    {
                        if (extensionQueries.ContainsKey(categoryId))
                        {
                            MasterCategoryExtensionQuery extQuery = extensionQueries[categoryId];
                            addExtensionQueryLookupColumns(extQuery, columns);
                        }
                    }
                }
            }
            return columns;
        }

        /// <summary>
        /// Access-aware variant. Non-Access connections are redirected to the DataCommand overload
        /// through a DataConnectionInfo built from the connection string. Access connections run
        /// the same steps with Access-compatible SQL and no picker helper, so list values come from
        /// the MpcQuery version of getListItems.
        /// </summary>
        public static List<FilterFormulaColumnInfo> GetLookupColumns(int publishSetId, IEnumerable<string> categoryIds,
            IEnumerable<string> explicitColumns, int categoryCount, bool isMultiCategoryLookup,
            Dictionary<string, MasterCategoryExtensionQuery> extensionQueries, MpcQuery db)
        {
            if (!db.IsAccessDb)
                return GetLookupColumns(publishSetId, categoryIds, explicitColumns, categoryCount, isMultiCategoryLookup, extensionQueries, new DataConnectionInfo(DatabaseCredentials.FromConnectionString(db.ConnectionString), 60), null);
            
            var columns = new List<FilterFormulaColumnInfo>();
            // True past the check above; passed to the query builders, where it selects IIF and
            // TRUE.
            var isMDB = db.IsAccessDb;

            if (explicitColumns != null)
            {
                populateLookupColumnList(publishSetId, columns, getExplicitLookupColumnQuery(categoryIds, explicitColumns, isMDB), db, null);
                if (columns.Count == 0)
                    throw new ArgumentException("Lookup column list is empty.");
            }
            else
            {
                var categoryIdsList = categoryIds.ToList();
                populateLookupColumnList(publishSetId, columns,
                    getLookupColumnQuery(categoryIdsList, isMultiCategoryLookup, isMDB), db, null);
                if (columns.Count == 0)
                {
                    populateLookupColumnList(publishSetId, columns, getDefaultLookupColumnQuery(categoryIdsList, isMDB),
                        db);
                }

                if (extensionQueries != null)
                {
                    foreach (var categoryId in categoryIdsList)
                    {
                        if (extensionQueries.ContainsKey(categoryId))
                        {
                            MasterCategoryExtensionQuery extQuery = extensionQueries[categoryId];
                            addExtensionQueryLookupColumns(extQuery, columns);
                        }
                    }
                }
            }
            return columns;
        }

        /// <summary>
        /// Adds the extension query's picker columns only when the query is usable in the picker,
        /// matching names with IsEqualTo so that an existing column with the same name is not
        /// duplicated.
        /// </summary>
        private static void addExtensionQueryLookupColumns(MasterCategoryExtensionQuery extQuery, List<FilterFormulaColumnInfo> columns)
        {
            if (extQuery.IsValidForPicker && extQuery.HasPickerColumns)
            {
                foreach (var extColumn in extQuery.GetPickerColumnInfo())
                {
                    var column = columns.FirstOrDefault(col => col.Name.IsEqualTo(extColumn.Name));
                    if(column == null)
                        columns.Add(extColumn);
                }
            }
        }

        private static void populateLookupColumnList(int publishSetId, List<FilterFormulaColumnInfo> columns, string sql, DataConnectionInfo db, OptionPickerParameters.OptionPickerParamHelper optionPickerParamHelper = null)
        {
            string prevProperty = null;
            FilterFormulaColumnInfo curColumnInfo = null;

            using (var cmd = new DataCommand(sql, CommandType.Text))
            {
                // A null db leaves the command with its default credentials and timeout.
                if (db != null)
                {
                    cmd.Credentials = db.DatabaseCredentials;
                    cmd.CommandTimeout = db.CommandTimeout;
                }

                cmd.Parameters.AddWithValue("@publishSetID", publishSetId);

                using (var dr = Data.GetDataReader(cmd))
                    while (dr.Read())
                {
                    var catId = dr.GetString(0);
                    var propId = dr.GetString(1);

                    // Excluded rows are skipped before prevProperty changes, so they never split a
                    // property's rows.
                    if (isFieldExcluded(propId))
                        continue;

                    if (propId != prevProperty)
                    {
                        prevProperty = propId;
                        var propLabel = dr.GetString(2);
                        var typeData = PickerColumnDataType.Resolve(dr.GetString(3));
                        var propFormat = dr.IsDBNull(4) ? null : dr.GetString(4);

                        curColumnInfo = new FilterFormulaColumnInfo(propId, propLabel, typeData, propFormat);
                        columns.Add(curColumnInfo);
                    }

                    Debug.Assert(curColumnInfo != null);

                    // Only the first character of ModelSpecific is passed to AddCategoryData, so
                    // the value must not be empty.
                    var modelSpecificStr = dr.GetString(5);
                    var source = dr.GetString(6);
                    var listInfo = new ValueTuple<string[], string[]>(null, null);

                    ClientListDefn outputList = null;

                    // With a helper, the helper picks the filter list and runtime list name for
                    // every row, loading items through getListItems on demand; without one, only
                    // List-sourced rows load items, from the list ID in V1.
                    if (optionPickerParamHelper != null)
                    {
                        string runtimeListName;

                        optionPickerParamHelper.DetermineFilterList(catId, propId,
                            (psid, colName, listId) => getListItems(psid, listId, db), out outputList, out listInfo,
                            out runtimeListName);
                        curColumnInfo.RuntimeFilterListId = runtimeListName;
                    }
                    else
                    {
                        if ("List" == source)
                        {
                            var listId = dr.IsDBNull(7) ? null : dr.GetString(7);
                            listInfo = getListItems(publishSetId, listId, db);
                        }
                    }

                    // Each row, including later rows of the same property, adds its own category's
                    // data to the current column.
                    curColumnInfo.AddCategoryData(catId, modelSpecificStr[0], source, listInfo.Item1, outputList);
                }
            }
        }

        /// <summary>
        /// Access-aware loader; non-Access connections go to the DataCommand version, and the
        /// Access branch reads the same eight columns through a callback and passes no output list.
        /// </summary>
        private static void populateLookupColumnList(int publishSetId, List<FilterFormulaColumnInfo> columns, string sql, MpcQuery db, OptionPickerParameters.OptionPickerParamHelper optionPickerParamHelper = null)
        {
            if (!db.IsAccessDb)
            {
                populateLookupColumnList(publishSetId, columns, sql, new DataConnectionInfo(DatabaseCredentials.FromConnectionString(db.ConnectionString), 60), optionPickerParamHelper);
            }
            else
            {
                string prevProperty = null;
                FilterFormulaColumnInfo curColumnInfo = null;

                // Runs inside db.GetData and shares prevProperty and curColumnInfo with this
                // method through closure, so grouping works as in the other overload.
                VoidDataReaderCallback dataCallback = dr =>
                {
                    while (dr.Read())
                    {
                        var catId = dr.GetString(0);
                        var propId = dr.GetString(1);

                        if (isFieldExcluded(propId))
                            continue;

                        if (propId != prevProperty)
                        {
                            prevProperty = propId;
                            var propLabel = dr.GetString(2);
                            var typeData = PickerColumnDataType.Resolve(dr.GetString(3));
                            var propFormat = dr.IsDBNull(4) ? null : dr.GetString(4);

                            curColumnInfo = new FilterFormulaColumnInfo(propId, propLabel, typeData, propFormat);
                            columns.Add(curColumnInfo);
                        }

                        Debug.Assert(curColumnInfo != null);

                        var modelSpecificStr = dr.GetString(5);
                        var source = dr.GetString(6);

                        var listInfo = new ValueTuple<string[], string[]>(null, null);
                        if ("List" == source)
                        {
                            var listId = dr.IsDBNull(7) ? null : dr.GetString(7);
                            listInfo = getListItems(publishSetId, listId, db);
                        }

                        curColumnInfo.AddCategoryData(catId, modelSpecificStr[0], source, listInfo.Item1, null);
                    }
                };

                using (var cmd = db.CreateCommand(sql))
                {
                    cmd.Parameters.ExpAddWithValue("@publishSetID", publishSetId);
                    db.GetData(cmd, dataCallback);
                }
            }
        }

        /// <summary>
        /// Builds the set on the first call and returns the cached instance afterwards.
        /// </summary>
        private static HashSet<string> getInitExcludedSysFieldsSet()
        {
            return _excludedSysFieldsHashSet ?? (_excludedSysFieldsHashSet = new HashSet<string>(new[]
            {
                ExcludedSystemField_SavedPrice,
                ExcludedSystemField_ExtPrice,
                ExcludedSystemField_CatID,
                ExcludedSystemField_CatDesc,
                ExcludedSystemField_CatSeqNo,
                ExcludedSystemField_SubCatID,
                ExcludedSystemField_SuperCatID,
                ExcludedSystemField_OptionIndex,
                ExcludedSystemField_RecordID
            }));
        }

        /// <summary>
        /// Null or empty IDs are never excluded.
        /// </summary>
        private static bool isFieldExcluded(string propId)
        {
            if (String.IsNullOrEmpty(propId))
                return false;

            var excludedFields = getInitExcludedSysFieldsSet();

            return excludedFields.Contains(propId);
        }

        /// <summary>
        /// Returns the list's item values and a one-element array holding its value column name. A
        /// null listId gives an empty item array and a null column array. The value column comes
        /// from CT_ListMaster; when none is found an error is logged, the items stay empty and the
        /// column array still holds the name that was read.
        /// </summary>
        private static ValueTuple<string[], string[]> getListItems(int publishSetId, string listId, DataConnectionInfo db)
        {
            if (listId == null)
                return new ValueTuple<string[], string[]>(new string[0], null);

            var items = new List<string>();
            string valueColumn;
            using (var cmd = new DataCommand(
                "SELECT ValueColumnName FROM dbo.CT_ListMaster WHERE PublishSetID = @publishSetID AND ListID = @listID")
            )
            {
                if (db != null)
                {
                    cmd.Credentials = db.DatabaseCredentials;
                    cmd.CommandTimeout = db.CommandTimeout;
                }

                cmd.AddParameter("@publishSetID", DataType.Integer).Value = publishSetId;
                cmd.AddParameter("@listID", DataType.NVarChar, 30).Value = listId;

                valueColumn = Data.GetValue<string>(cmd, null);
            }

            if (!string.IsNullOrEmpty(valueColumn))
            {
                var listName = ListCompilerInfo.BuildListViewName(publishSetId, listId, false, false);

                // Items come from the compiled list view in SeqNo order, with the value itself
                // breaking ties; the column name is bracket-quoted.
                using (var cmd = new DataCommand(string.Format("SELECT v.[{1}] FROM {0} v ORDER BY v.SeqNo, v.[{1}]",
                    listName, valueColumn)))
                {
                    if (db != null)
                    {
                        cmd.Credentials = db.DatabaseCredentials;
                        cmd.CommandTimeout = db.CommandTimeout;
                    }

                    using (var dr = Data.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            items.Add(dr.GetString(0));
                        }
                    }
                }
            }
            else
            {
                Log.WriteError("Unable to resolve list with ID of '" + listId + "'.");
            }

            return new ValueTuple<string[], string[]>(items.ToArray(), new[] { valueColumn });
        }

        /// <summary>
        /// Access variant of the list loader. Unlike the DataCommand version, a null value column
        /// throws ArgumentException instead of logging, and the view name is built with the last
        /// BuildListViewName flag set.
        /// </summary>
        private static ValueTuple<string[], string[]> getListItems(int publishSetId, string listId, MpcQuery db)
        {
            if (!db.IsAccessDb)
                return getListItems(publishSetId, listId, new DataConnectionInfo(DatabaseCredentials.FromConnectionString(db.ConnectionString), 60));
            
            if (listId == null)
                return new ValueTuple<string[], string[]>(new string[0], null);

            var result = new List<string>();
            string valueColumn;
            using (var cmd = db.CreateCommand(
                string.Format("SELECT ValueColumnName FROM {0}CT_ListMaster WHERE PublishSetID = @publishSetID AND ListID = @listID", string.Empty))
            )
            {
                cmd.Parameters.ExpAddWithValue("@publishSetID", publishSetId);
                cmd.Parameters.ExpAddWithValue("@listID", listId);

                valueColumn = db.GetScalar<string>(cmd, null);
            }

            if (valueColumn == null)
                throw new ArgumentException("Unable to resolve list with ID of '" + listId + "'.");

            var listName = ListCompilerInfo.BuildListViewName(publishSetId, listId, false, true);

            VoidDataReaderCallback dataCallback = dr =>
            {
                while (dr.Read()) result.Add(dr.GetString(0));
            };

            db.GetData(string.Format("SELECT v.[{1}] FROM {0} v ORDER BY v.SeqNo, v.[{1}]",
                listName, valueColumn), dataCallback);

            return new ValueTuple<string[], string[]>(result.ToArray(), new[] { valueColumn });
        }

        /// <summary>
        /// Builds the popup column query for the given categories. Each ID is single-quoted with
        /// inner quotes doubled, so a and b'c become 'a', 'b''c'. The label falls back to PropID
        /// when PropLabel is null, using IIF for Access and ISNULL otherwise. A property qualifies
        /// when its popup flag is set or it is SalesCode, and its Source is one of the six listed
        /// kinds.
        /// </summary>
        private static string getLookupColumnQuery(IEnumerable<string> categoryIds, bool isMultiCategoryLookup, bool isAccessDb)
        {
            var sCatids = new DelimitedString(", ");
            sCatids.AppendRange(categoryIds.Select(id => "'" + id?.Replace("'", "''") + "'"));

            var labelReplacement = isAccessDb ? "IIF(ISNULL(p.PropLabel), cp.PropID, p.PropLabel)" : "ISNULL(p.PropLabel, cp.PropID)";
            // Multi-category lookups test GlobalPopup, single-category ones test Popup; Access
            // compares against TRUE and SQL Server against 1.
            var globalColumn = isMultiCategoryLookup ? "cp.GlobalPopup" : "cp.Popup";
            var constantTrueStr = isAccessDb ? "TRUE" : "1";

            // The column order must match the ordinals read in populateLookupColumnList, which
            // groups rows by property using this ORDER BY on PropSeqNo and label.
            var sql =
            "SELECT   cp.CatID, cp.PropID, " + labelReplacement + " AS [Label], " +
            "  p.TypeData, p.Format, cp.ModelSpecific, cp.Source, cp.V1 " +
            "FROM     CT_CatProp cp " +
            "          INNER JOIN CT_Property p " +
            "             ON  p.PublishSetID = cp.PublishSetID " +
            "             AND p.PropID = cp.PropID " +
            "WHERE    cp.PublishSetID = @publishSetID " +
            "  AND    cp.CatID IN (" + sCatids + ") " +
            "  AND    (" + globalColumn + " = " + constantTrueStr + " OR cp.PropID = 'SalesCode') " +
            "  AND    cp.Source IN ('Constant', 'Input', 'List', 'Lookup', 'Range', 'System') " +
            "ORDER BY p.PropSeqNo, " + labelReplacement;

            return sql;
        }

        /// <summary>
        /// Same shape as getLookupColumnQuery, but selects exactly the named properties, with names
        /// quoted the same way, and ignores the popup flags.
        /// </summary>
        private static string getExplicitLookupColumnQuery(IEnumerable<string> categoryIds,
            IEnumerable<string> columnNames, bool isAccessDb)
        {
            var categoryIdsStringList = new DelimitedString(", ");
            categoryIdsStringList.AppendRange(categoryIds.Select(id => "'" + id?.Replace("'", "''") + "'"));

            var columnNamesStringList = new DelimitedString(", ");
            columnNamesStringList.AppendRange(columnNames.Select(s => "'" + s?.Replace("'", "''") + "'"));

            var labelReplacement = isAccessDb ? "IIF(ISNULL(p.PropLabel), cp.PropID, p.PropLabel)" : "ISNULL(p.PropLabel, cp.PropID)";


            var sql = "SELECT   cp.CatID, cp.PropID, " + labelReplacement + " AS [Label], " +
                      "  p.TypeData, p.Format, cp.ModelSpecific, cp.Source, cp.V1 " +
                      "FROM     CT_CatProp cp " +
                      "          INNER JOIN CT_Property p " +
                      "             ON  p.PublishSetID = cp.PublishSetID " +
                      "             AND p.PropID = cp.PropID " +
                      "WHERE    cp.PublishSetID = @publishSetID " +
                      "  AND    cp.CatID IN (" + categoryIdsStringList + ") " +
                      "  AND    cp.PropID IN (" + columnNamesStringList + ") " +
                      "  AND    cp.Source IN ('Constant', 'Input', 'List', 'Lookup', 'Range', 'System') " +
                      "ORDER BY p.PropSeqNo, " + labelReplacement;

            return sql;
        }

        /// <summary>
        /// Fallback query with the same columns that selects only each category's SalesCode
        /// property, regardless of popup flags or Source.
        /// </summary>
        private static string getDefaultLookupColumnQuery(IEnumerable<string> categoryIds, bool isAccessDb)
        {
            var sCatids = new DelimitedString(", ");
            sCatids.AppendRange(categoryIds.Select(id => "'" + id?.Replace("'", "''") + "'"));

            var labelReplacement = isAccessDb ? "IIF(ISNULL(p.PropLabel), cp.PropID, p.PropLabel)" : "ISNULL(p.PropLabel, cp.PropID)";

            var sql =
            "SELECT   cp.CatID, cp.PropID, " + labelReplacement + " AS [Label], " +
            "  p.TypeData, p.Format, cp.ModelSpecific, cp.Source, cp.V1 " +
            "FROM     CT_CatProp cp " +
            "          INNER JOIN CT_Property p " +
            "             ON  p.PublishSetID = cp.PublishSetID " +
            "             AND p.PropID = cp.PropID " +
            "WHERE    cp.PublishSetID = @publishSetID " +
            "  AND    cp.CatID IN (" + sCatids + ") " +
            "  AND    cp.PropID = 'SalesCode' " +
            "ORDER BY p.PropSeqNo, " + labelReplacement;

            return sql;
        }

        #endregion

        #region Common Popup SQL Generation

        /// <summary>
        /// Accumulates SELECT items, inner joins, outer joins and WHERE terms for one category and
        /// formats them into a single query. In runtime mode it reads the user's category info to
        /// add language joins. In compile mode it rewrites {prop:Name} tokens in the supplied
        /// formula into column expressions and appends the formula to the WHERE terms. The text
        /// keeps N'{0}' slots until getCategoryQueryString fills them, and keeps block-comment
        /// tokens that the static Replace methods fill later.
        /// </summary>
        internal class PopupQueryBuilder
        {
            /// <summary>
            /// Set only by the runtime constructor; each read is preceded by a check that
            /// _compilingFilterFormula is false, so compile mode never touches it.
            /// </summary>
            private readonly IUserCategoryOptionInfo _ucoi;

            /// <summary>
            /// Each token is a SQL block comment, so a token left unreplaced does not change what
            /// the query does.
            /// </summary>
            private const string ActiveFilterToken = "/*[ACTIVE_FILTER]*/";
            private const string StartEndDateFilterToken = "/*[START_END_DATE_FILTER]*/";
            /// <summary>
            /// Includes a leading space, which disappears along with the token when
            /// ReplaceRuntimeFields substitutes an index column.
            /// </summary>
            private const string CategoryClientIndexFieldToken = " /*[CATEGORY_CLIENT_INDEX]*/";
            private const string CategoryExcludedOptionJoinToken = "/*[CATEGORY_EXCLOPT_JOIN]*/";
            private const string CategoryExcludedOptionJoinFilterToken = "/*[CATEGORY_EXCLOPT_FILTER]*/";
            /// <summary>
            /// Used for Description in runtime mode when the category info is not language
            /// invariant; it needs the CT_Option_Lang join aliased ol.
            /// </summary>
            private const string CoalesceOptionDescriptionSelect = "ISNULL(ol.Description, o.Description)";

            /// <summary>
            /// The enum values index _predefColExpr, so the enum and the array must stay in the
            /// same order.
            /// </summary>
            private enum PredefColumn
            {
                SalesCode = 0,
                Description,
                HostOptionID,
                Price
            }

            private static readonly string[] _predefColExpr =
            {
                "o.OptionID",
                "o.Description",
                "o.HostOptionID",
                "ISNULL(p.Price, 0.0)"
            };

            private const RegexOptions QueryRegexOptions = RegexOptions.Singleline | RegexOptions.ExplicitCapture;

            /// <summary>
            /// Anchored at the start; with Singleline the greedy COLS group runs up to the last
            /// FROM CT_Option o in the text, capturing the whole select list of a builder query.
            /// </summary>
            private static readonly Regex _queryRe = new Regex("^SELECT (?'COLS'.*) FROM CT_Option o",
                QueryRegexOptions);

            /// <summary>
            /// Parses the select list as repeated expr AS [name] items separated by a comma and
            /// space. An expression is a run without spaces or quotes, a quoted string, an
            /// ISNULL(...) call or a [a].[b] pair, and a name may begin with $, which admits the
            /// reserved names. With ExplicitCapture only the named groups capture, one capture per
            /// item.
            /// </summary>
            private static readonly Regex _queryPerColRe = new Regex(
                @"^SELECT ((?'COLEXPR'([^'\s]+|'.*?'|ISNULL\(.*?\)|\[.*?\]\.\[.*?\])) AS \[(?'COLNAME'\$?[\w\s\(\)]+)\](,\s)?)* FROM CT_Option o",
                QueryRegexOptions);

            private readonly string _catId;
            /// <summary>
            /// Not readonly because compile mode replaces its {prop:...} tokens as columns are
            /// added.
            /// </summary>
            private string _sqlFilterFormula;
            private readonly PropTypeGetter _propTypeGetter;
            private readonly bool _hasFilterFormula;
            private readonly bool _compilingFilterFormula;

            /// <summary>
            /// Counts property columns so that each join gets a distinct alias.
            /// </summary>
            private int _propColCount;
            /// <summary>
            /// Guards addFinalColumns so that repeated getCategoryQueryString calls do not add
            /// ClientID or the formula twice.
            /// </summary>
            private bool _finalColumnsAdded;

            private readonly MasterCategoryExtensionQuery _extensionQuery;

            /// <summary>
            /// Runtime constructor. It chains to the main constructor, which turns compile mode on,
            /// then switches it off; with a null formula and type getter no tokens are processed.
            /// </summary>
            private PopupQueryBuilder(string catId, MasterCategoryExtensionQuery extensionQuery)
                : this(catId, null, null, extensionQuery)
            {
                _compilingFilterFormula = false;
                _ucoi = UserState.Get(true).CompatEngineGraph.CompatEngine.CategoryOptionInfo;
            }

            /// <summary>
            /// Main constructor, used directly for compile mode. The initializers of the four lists
            /// run before this body, so the seed terms below are the first entries of each list.
            /// </summary>
            private PopupQueryBuilder(string catId, string sqlFilterFormula, PropTypeGetter propTypeGetter, MasterCategoryExtensionQuery extensionQuery)
            {
                _compilingFilterFormula = true;
                _catId = catId;
                _extensionQuery = extensionQuery;
                _sqlFilterFormula = sqlFilterFormula;
                _propTypeGetter = propTypeGetter;
                // Filter tokens are replaced only when a type getter and a formula are supplied.
                // The runtime constructor passes null, so no formula is processed there.
                _hasFilterFormula = null != _propTypeGetter && null != _sqlFilterFormula;

                // CT_Option o must stay first, because the regexes and
                // ReplaceFilterFormulaSelectClause look for FROM CT_Option o right after the
                // select list.
                _innerJoinList.Append("CT_Option o");
                _innerJoinList.Append("CT_ModelOption mo ON mo.PublishSetID = @publishSetID AND mo.OptionID = o.OptionID AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID");

                //Most things in a SQL statement are done from left to right or top
                //to bottom. The CF_PriceListItemsByCat() function is a 'per category'
                //price hack. Normally it should be taking per option prices into
                //consideration. Since it doesn't we can end up with erroneous rows being
                //retrieved from the function. By extending the join to include the OptionID
                //we get exactly the same results as before but in a faster run time since
                //the join can be left to right or top to bottom only including the records
                //that are actually being considered as part of the bigger query.
                _outerJoinList.Append("CF_PriceListItemsByCat(@publishSetID, @seriesID, @modelID, N'{0}', @priceListID, @configDate) AS p ON p.PublishSetID = mo.PublishSetID AND p.OptionID = mo.OptionID");

                _whereList.Append("o.PublishSetID = @publishSetID");
                // {0} stays literal until getCategoryQueryString formats in the escaped category
                // ID.
                _whereList.Append("o.CatID = N'{0}'");
                // Keeps rows with no price effective date, and rows whose effective date comes
                // with a price.
                _whereList.Append("( p.EffectiveDate IS NULL OR ( p.EffectiveDate IS NOT NULL AND p.Price IS NOT NULL ) )");
                // When the price list is exclusive, only options with a matching price row survive
                // the outer join; otherwise every option passes this term.
                _whereList.Append(
                    "( 0 = @priceListExclusive OR p.PublishSetID IS NOT NULL )");
            }

            private readonly DelimitedString _selectList = new DelimitedString(", ");
            private readonly DelimitedString _innerJoinList = new DelimitedString(" INNER JOIN ");
            private readonly DelimitedString _outerJoinList = new DelimitedString(" LEFT OUTER JOIN ");
            private readonly DelimitedString _whereList = new DelimitedString(" AND ");

            /// <summary>
            /// Build an SQL statement to return the option picker version of a category or to apply one of the compiled filter formulas.
            /// </summary>
            /// <param name="columns">A collection of column names in the form of <see cref="FilterFormulaColumnInfo"/> objects.</param>
            /// <param name="cat">The target <see cref="UserCategory"/> object.</param>
            /// <param name="catClientIndex">The index of the category in the overall picker.</param>
            /// <returns></returns>
            public static string GetPopupQueryString(List<FilterFormulaColumnInfo> columns, UserCategory cat, int catClientIndex)
            {
                // Runtime mode: every column is selected, and the index column is emitted when
                // catClientIndex is supplied.
                var builder = new PopupQueryBuilder(cat.Id, cat.ExtensionQuery);
                foreach (var col in columns) builder.addColumn(col, true, false, cat.PublishSetId);

                return builder.getCategoryQueryString(catClientIndex);
            }

            /// <summary>
            /// Build an SQL statement for querying runtime categories individually.
            /// </summary>
            /// <param name="columnWrappers">A list of <see cref="FilterFormulaColumnWrapper"/> objects.</param>
            /// <param name="catId">The category ID for which the query is being built.</param>
            /// <param name="sqlFilterFormula">An SQL snippet containing a filter. Use null if none is to be included.</param>
            /// <param name="propTypeGetter">An implementation of the <see cref="PropTypeGetter"/> callback. Use null if filter formulas are not included.</param>
            /// <param name="isAccessDb"> Is it an access database?</param>
            /// <param name="extensionQuery"> Contains the ExtensionQuery object associated with the Category.</param>
            /// <returns></returns>
            public static string GetPopupQueryString(FilterFormulaColumnWrapperList columnWrappers, int pubSetId, string catId,
                string sqlFilterFormula, PropTypeGetter propTypeGetter,
                bool isAccessDb, MasterCategoryExtensionQuery extensionQuery)
            {
                // Compile mode: every wrapped column is added so that its joins and formula tokens
                // are processed, but only Display-flagged columns appear in the select list.
                var builder = new PopupQueryBuilder(catId, sqlFilterFormula, propTypeGetter, extensionQuery);

                foreach (var colWrapper in columnWrappers.EnumColumns())
                {
                    var inSelect = FilterFormulaColumnWrapper.ContainsFlag(colWrapper.Flags, FilterFormulaColumnWrapper.PropFlag.Display);
                    builder.addColumn(colWrapper.ColumnInfo, inSelect, isAccessDb, pubSetId);
                }

                // No index is passed, so the index token stays in the text for
                // ReplaceRuntimeFields.
                return builder.getCategoryQueryString(null);
            }

            /// <summary>
            /// Wrap a collection of queries with a global sorting expression wrapper.
            /// </summary>
            /// <param name="queries">A collection of SQL queries.</param>
            /// <param name="sort">A sequence of <see cref="PickerSort">sorting expressions.</see></param>
            /// <param name="fnResolveColumnName">A function that accepts a column index and returns the matching column name.</param>
            /// <returns>The wrapped query.</returns>
            public static string WrapPopupQueries(IEnumerable<string> queries, IEnumerable<PickerSort> sort, Func<int, string> fnResolveColumnName)
            {
                // The category queries are joined with UNION ALL, so they must select the same
                // columns in the same order; the outer ROW_NUMBER supplies the RowIndex that
                // getCommandWithParameters pages on.
                var unions = new DelimitedString(" UNION ALL ");
                unions.AppendRange(queries);

                var sortExprs = new DelimitedString(", ");
                foreach (var option in sort)
                {
                    // A sort term uses its column name when set and the resolver otherwise, and
                    // terms that still have no name are skipped. For Description descending
                    // followed by index 2 resolving to Price, the order becomes [Description]
                    // DESC, [Price].
                    var colName = option.ColumnName ?? fnResolveColumnName(option.ColumnIndex);
                    if (null == colName) continue;
                    var sortDir = PickerSort.SortOrder.Descending == option.Order ? " DESC" : null;
                    sortExprs.Append("[" + colName + "]" + sortDir);
                }

                // Without any usable sort term, rows are ordered by the first column so that
                // ROW_NUMBER still has an ORDER BY.
                if (0 == sortExprs.Length)
                {
                    sortExprs.Append("[" + fnResolveColumnName(0) + "]");
                }

                var unionResults = "SELECT ROW_NUMBER() OVER ( ORDER BY " + sortExprs.ToString() + " ) AS RowIndex, * " +
                                   "FROM ( " + unions + " ) innerResults";

                return unionResults;
            }

            /// <summary>
            /// Transforms an SQL query column selection to a count expression.
            /// The input SQL must be in the correct format (<see cref="GetPopupQueryString(System.Collections.Generic.List{FilterFormulaColumnInfo},UserCategory,int)"/>).
            /// </summary>
            /// <param name="originalPopupQuery">The source query.</param>
            /// <returns>The transformed query.</returns>
            public static string ConvertToCountQuery(string originalPopupQuery)
            {
                // Replaces only the select list of a builder-style query with COUNT(*); a query
                // that does not start with SELECT and contain FROM CT_Option o is returned
                // unchanged.
                return _queryRe.Replace(originalPopupQuery, m =>
                {
                    var g = m.Groups["COLS"];
                    var outerQuery = m.Value;

                    // Because the match starts at position zero, the group's Index is also its
                    // offset within m.Value.
                    return outerQuery.Substring(0, g.Index) + "COUNT(*)" + outerQuery.Substring(g.Index + g.Length);
                });
            }

            /// <summary>
            /// Transforms an SQL query in a way that it returns the schema of the result set.
            /// The input SQL must be in the correct format (<see cref="GetPopupQueryString(System.Collections.Generic.List{FilterFormulaColumnInfo},UserCategory,int)"/>).
            /// </summary>
            /// <param name="originalPopupQuery">The source query.</param>
            /// <returns>The transformed query.</returns>
            public static string ConvertToSchemaQuery(string originalPopupQuery)
            {
                // Keeps the select list but prefixes it with TOP 0, so the query returns column
                // metadata without rows.
                return _queryRe.Replace(originalPopupQuery, m =>
                {
                    var g = m.Groups["COLS"];
                    var outerQuery = m.Value;

                    return outerQuery.Substring(0, g.Index) + "TOP 0 " + g.Value + outerQuery.Substring(g.Index + g.Length);
                });
            }

            /// <summary>
            /// Replaces any occurrences of the category client index field in by building a select expression using the provided value.
            /// Specify null to prevent a value from being added.
            /// </summary>
            /// <param name="originalPopupQuery">The query to update.</param>
            /// <param name="catIndex">The index of the category in the overall picker.</param>
            /// <returns>The query with the value inserted.</returns>
            public static string ReplaceRuntimeFields(string originalPopupQuery, int? catIndex)
            {
                // With null, getCatClientIndexExpr returns the token itself and the query is
                // unchanged; with 2 the token becomes , 2 AS [$CatClientIndex].
                return originalPopupQuery.Replace(CategoryClientIndexFieldToken, getCatClientIndexExpr(catIndex));
            }

            /// <summary>
            /// Replaces the active filter token in a query with the provided filter expression.
            /// </summary>
            /// <param name="originalPopupQuery">The query to update.</param>
            /// <param name="filterWhereExpr">The filter expression. Null removes the token.</param>
            /// <returns>The query with the filter inserted.</returns>
            public static string ReplaceRuntimeFilter(string originalPopupQuery, string filterWhereExpr)
            {
                // The token sits after the WHERE terms and the date filter, so a supplied
                // expression needs its own leading AND.
                return originalPopupQuery.Replace(ActiveFilterToken, filterWhereExpr ?? string.Empty);
            }

            /// <summary>
            /// Replaces the start/end date filter token in a query with the provided filter expression.
            /// </summary>
            /// <param name="originalPopupQuery">The query to update.</param>
            /// <param name="filterWhereExpr">The filter expression. Null removes the token.</param>
            /// <returns>The query with the filter inserted.</returns>
            public static string ReplaceStartEndDateFilter(string originalPopupQuery, string filterWhereExpr)
            {
                return originalPopupQuery.Replace(StartEndDateFilterToken, filterWhereExpr ?? string.Empty);
            }

            /// <summary>
            /// Returns a string expression for the category index field.
            /// </summary>
            private static string getCatClientIndexExpr(int? catIndex)
            {
                // Returns the token for null, so the field can still be filled later.
                return !catIndex.HasValue
                    ? CategoryClientIndexFieldToken
                    : ", " + catIndex + " AS [" + ReservedField_CatClientIndex + "]";
            }

            /// <summary>
            /// Extracts a dictionary containing the column name as the key and the field expression as the value from an SQL query string.
            /// The input SQL must be in the correct format (<see cref="GetPopupQueryString(System.Collections.Generic.List{FilterFormulaColumnInfo},UserCategory,int)"/>).
            /// </summary>
            /// <param name="originalPopupQuery"></param>
            /// <returns></returns>
            public static CaseInsensitiveDictionary<string> ExtractColumnExpressionMap(string originalPopupQuery)
            {
                var result = new CaseInsensitiveDictionary<string>();

                // A query that fails to match gives an empty map. For SELECT o.OptionID AS
                // [SalesCode], mo.ClientID AS [$ClientID] FROM CT_Option o, the map holds
                // SalesCode to o.OptionID and $ClientID to mo.ClientID.
                var match = _queryPerColRe.Match(originalPopupQuery);
                if (match.Success)
                {
                    var gExprs = match.Groups["COLEXPR"];
                    var gNames = match.Groups["COLNAME"];
                    for (int i = gExprs.Captures.Count, k = 0; k < i; k++)
                        result.Add(gNames.Captures[k].Value, gExprs.Captures[k].Value);
                }

                return result;
            }


            /// <summary>
            /// Extracts a dictionary containing the column name as the key and the field expression as the value from an SQL query string.
            /// The input SQL must be in the correct format (<see cref="GetPopupQueryString(System.Collections.Generic.List{FilterFormulaColumnInfo},UserCategory,int)"/>).
            /// </summary>
            /// <param name="originalPopupQuery"></param>
            /// <returns></returns>
            public static List<StringPair> ExtractColumnExpressionList(string originalPopupQuery)
            {
                var result = new List<StringPair>();

                // Same parse as ExtractColumnExpressionMap, but keeps the select order and any
                // repeated names, which ReplaceFilterFormulaSelectClause needs for its positional
                // walk.
                var match = _queryPerColRe.Match(originalPopupQuery);
                if (match.Success)
                {
                    var gExprs = match.Groups["COLEXPR"];
                    var gNames = match.Groups["COLNAME"];
                    for (int i = gExprs.Captures.Count, k = 0; k < i; k++)
                        result.Add(new StringPair(gNames.Captures[k].Value, gExprs.Captures[k].Value));
                }

                return result;
            }

            /// <summary>
            /// Overwrites the select column expressions in a picker query. For use overwriting category field values with filter formula references.
            /// </summary>
            /// <param name="originalPopupQuery">The original extended picker query.</param>
            /// <param name="cat">The <see cref="UserCategory"/> to which the query belongs.</param>
            /// <param name="lookupColumns">A collection of lookup columns which will be used to overwrite the select columns based on the definition for the provided category.</param>
            /// <returns>The query with overwritten column expressions.</returns>
            public static string ReplaceFilterFormulaSelectClause(string originalPopupQuery, UserCategory cat, List<FilterFormulaColumnInfo> lookupColumns, bool isCompilingFilterFormula)
            {
                // Builds a new select list in lookup column order. A lookup column found in the
                // existing list keeps its expression. A column not found gets NULL, a fixed value
                // or a database field from its category data, and nothing if its category data is
                // another kind. Existing columns passed over are dropped up to $ClientID, and
                // $ClientID plus everything after it is copied unchanged.
                var colPairs = ExtractColumnExpressionList(originalPopupQuery);
                var newFields = new DelimitedString(", ");

                int selectInsertIdx = 0;

                //primary loop to overwrite select clause columns with the results of filter formulas
                Func<string, string, string> addField = (name, expr) => expr + " AS [" + name + "]";
                foreach (var lookupColumn in lookupColumns)
                {
                    var c = lookupColumn;
                    // selectInsertIdx, one past the previous match, is passed to FirstIndexOf as
                    // the starting position of the search.
                    var replExprIdx = colPairs.FirstIndexOf(fc => fc.First == c.Name, selectInsertIdx);
                    if (-1 < replExprIdx)
                    {
                        var repl = colPairs[replExprIdx];

                        if (!isCompilingFilterFormula)
                        {
                            // In runtime mode Description switches to the language coalesce; the
                            // CT_Option_Lang join it needs is added at the end of this method.
                            if ("Description".IsEqualTo(repl.First) && !cat.CategoryOptionInfo.IsLanguageInvariant)
                            {
                                repl.Second = CoalesceOptionDescriptionSelect;
                            }
                        }

                        newFields.Append(addField(repl.First, repl.Second));
                        selectInsertIdx = replExprIdx + 1;
                    }
                    else
                    {
                        var category = lookupColumn.GetCategoryData(cat.Id);
                        if (category is DoesNotExistFilterFormulaCategoryColumnData)
                        {
                            newFields.Append(addField(lookupColumn.Name, "NULL"));
                        }
                        else if (category is ExplicitValueFilterFormulaCategoryColumnData)
                        {
                            newFields.Append(addField(lookupColumn.Name, ((ExplicitValueFilterFormulaCategoryColumnData)category).ValueExprAs(lookupColumn.DataType)));
                        }
                        else if (category is DatabaseFieldFilterFormulaCategoryColumnData)
                        {
                            newFields.Append(addField(lookupColumn.Name, ((DatabaseFieldFilterFormulaCategoryColumnData)category).FieldName));
                        }
                    }
                }

                // Drops leftover existing columns that no lookup column claimed, stopping at
                // $ClientID.
                for (; selectInsertIdx < colPairs.Count; selectInsertIdx++)
                {
                    var repl = colPairs[selectInsertIdx];
                    if (repl.First == ReservedField_ClientID) break;
                }

                // Copies $ClientID and anything after it, such as the category index column, in
                // their original order.
                for (; selectInsertIdx < colPairs.Count; selectInsertIdx++)
                {
                    var repl = colPairs[selectInsertIdx];
                    newFields.Append(addField(repl.First, repl.Second));
                }

                var result =
                    _queryRe.Replace(originalPopupQuery, m =>
                    {
                        var g = m.Groups["COLS"];
                        var currentFields = m.Value;

                        return currentFields.Substring(0, g.Index) + newFields + currentFields.Substring(g.Index + g.Length);
                    });

                // The join is inserted right after FROM CT_Option o, matched with its trailing
                // space, which builder queries have because an INNER JOIN follows.
                return !isCompilingFilterFormula && !cat.CategoryOptionInfo.IsLanguageInvariant
                    ? result.Replace("FROM CT_Option o ",
                        "FROM CT_Option o LEFT OUTER JOIN CT_Option_Lang ol ON " +
                        "o.PublishSetID = ol.PublishSetID AND o.OptionID = ol.OptionID AND " +
                        "ol.LangID = N'" + cat.CategoryOptionInfo.Language.Name + "' ")
                    : result;
            }

            /// <summary>
            /// Replaces any occurrences of the excluded option token (<see cref="CategoryExcludedOptionJoinFilterToken"/>) in a query with
            /// a snippet to filter rows based on the General Parameters setting.
            /// </summary>
            /// <param name="cat">The <see cref="UserCategory"/> instance to which the query pertains.</param>
            /// <param name="originalPopupQuery">The source query.</param>
            /// <returns>The modified query.</returns>
            public static string ReplaceExcludedOptionFilter(UserCategory cat, string originalPopupQuery, IncompatibleOptionPickerBehavior behaviorOverride = IncompatibleOptionPickerBehavior.Default)
            {
                // Determine how to deal with incompatible options.  The default is to use the session setting, but in some cases
                // like direct quoting, that becomes a problem so we need to be able to override it per query.
                IncompatOptionBehavior incompatOptionBehavior;
                // Include and Exclude override the category's own setting; any other override
                // value falls back to it.
                if (behaviorOverride == IncompatibleOptionPickerBehavior.Include)
                {
                    incompatOptionBehavior = IncompatOptionBehavior.Show;
                }
                else if (behaviorOverride == IncompatibleOptionPickerBehavior.Exclude)
                {
                    incompatOptionBehavior = IncompatOptionBehavior.Hide;
                }
                else
                { 
                    incompatOptionBehavior = cat.IncompatOptionBehavior;
                }

                string joinExpr;
                string filterExpr;

                // Show and Allow leave both tokens empty, keeping every option.
                switch (incompatOptionBehavior)
                {
                    case IncompatOptionBehavior.Show:
                    case IncompatOptionBehavior.Allow:
                        joinExpr = string.Empty;
                        filterExpr = string.Empty;
                        break;
                    case IncompatOptionBehavior.Hide:
                    default:
                        // Hide and unknown values add an anti-join: options whose ClientID is in
                        // this session's excluded list find a row and are then filtered out by the
                        // IS NULL test.
                        joinExpr =
                            " LEFT OUTER JOIN dbo.CT_UserExcludedOptions AS xo ON xo.SessionID = @sessionID AND xo.ClientID = mo.ClientID";
                        // Ends with AND because the token sits directly after WHERE, ahead of the
                        // builder's own terms.
                        filterExpr = "xo.ClientID IS NULL AND ";
                        break;
                }

                return originalPopupQuery
                    .Replace(CategoryExcludedOptionJoinToken, joinExpr)
                    .Replace(CategoryExcludedOptionJoinFilterToken, filterExpr);
            }

            /// <summary>
            /// Routes one lookup column into the builder, skipping $ClientID because
            /// addFinalColumns adds it. In compile mode every column takes the assign-level path,
            /// so its joins and formula tokens are produced. In runtime mode, category data that is
            /// absent, a fixed value or a database field becomes a plain select item with no join,
            /// and only other kinds take the assign-level path.
            /// </summary>
            private void addColumn(FilterFormulaColumnInfo column, bool inSelect, bool isAccessDb, int pubSetId)
            {
                if (ReservedField_ClientID == column.Name) return; // reserved

                var category = column.GetCategoryData(_catId);

                if (_compilingFilterFormula)
                {
                    addBasedOnAssignLevel(column, category.AssignLevel, inSelect, isAccessDb, pubSetId);
                }
                else if (category is DoesNotExistFilterFormulaCategoryColumnData)
                {
                    addSelectColumn(column.Name, "NULL");
                }
                else if (category is ExplicitValueFilterFormulaCategoryColumnData)
                {
                    addSelectColumn(column.Name,
                        ((ExplicitValueFilterFormulaCategoryColumnData)category).ValueExprAs(column.DataType));
                }
                else if (category is DatabaseFieldFilterFormulaCategoryColumnData)
                {
                    addSelectColumn(column.Name, ((DatabaseFieldFilterFormulaCategoryColumnData)category).FieldName);
                }
                else
                {
                    addBasedOnAssignLevel(column, category.AssignLevel, inSelect, isAccessDb, pubSetId);
                }
            }

            /// <summary>
            /// SalesCode, Description, HostOptionID and Price map to fixed option or price
            /// expressions; any other name becomes a property join.
            /// </summary>
            private void addBasedOnAssignLevel(FilterFormulaColumnInfo column, char assignLevel, bool inSelect, bool isAccessDb, int pubSetId)
            {
                switch (column.Name)
                {
                    case "SalesCode":
                        addPredefColumn(PredefColumn.SalesCode, assignLevel, inSelect);
                        break;

                    case "Description":
                        addPredefColumn(PredefColumn.Description, assignLevel, inSelect);
                        break;

                    case "HostOptionID":
                        addPredefColumn(PredefColumn.HostOptionID, assignLevel, inSelect);
                        break;

                    case "Price":
                        addPredefColumn(PredefColumn.Price, assignLevel, inSelect);
                        break;

                    default:
                        addPropColumn(column, assignLevel, inSelect, isAccessDb, pubSetId);
                        break;
                }
            }

            /// <summary>
            /// Adds a predefined column and, when a formula is being compiled, replaces its
            /// {prop:Name} token with the plain expression, so the formula never sees the language
            /// coalesce.
            /// </summary>
            private void addPredefColumn(PredefColumn predefColumn, char assignLevel, bool inSelect)
            {
                var colName = predefColumn.ToString();
                var expr = _predefColExpr[(int)predefColumn];

                // The && chain is evaluated left to right, so _ucoi, which is null in compile
                // mode, is read only in runtime mode.
                if (!_compilingFilterFormula && predefColumn == PredefColumn.Description &&
                    !_ucoi.IsLanguageInvariant)
                {
                    var outerReplacement = "CT_Option_Lang AS ol " +
                                           "ON o.PublishSetID = ol.PublishSetID AND " +
                                           "o.OptionID = ol.OptionID AND " +
                                           "ol.LangID = '" + _ucoi.Language.Name + "'";

                    // A left join, so options lacking a translation keep their base description
                    // through the coalesce.
                    _outerJoinList.Append(outerReplacement);

                    if (inSelect)
                        addSelectColumn(colName, CoalesceOptionDescriptionSelect);
                }
                else if (inSelect)
                    addSelectColumn(colName, expr);

                if (_hasFilterFormula)
                    _sqlFilterFormula = _sqlFilterFormula.Replace(MakePropToken(colName), expr);
            }

            /// <summary>
            /// For Price the token is {prop:Price}. Any such token still in the formula reaches the
            /// final String.Format in getCategoryQueryString, which throws FormatException on
            /// braces that are not format items, so each property the formula names needs a column.
            /// </summary>
            public static string MakePropToken(string propName)
            {
                return "{prop:" + propName + "}";
            }

            /// <summary>
            /// Adds one property column with its own join alias, value conversion and optional
            /// language join. The column definition may be swapped for an extension query column,
            /// or replaced through _propTypeGetter when it has no data type; the formula token is
            /// still looked up by the original name.
            /// </summary>
            private void addPropColumn(FilterFormulaColumnInfo columnInfo, char assignLevel, bool inSelect, bool isAccessDb, int pubSetId)
            {
                _propColCount++;

                string origName = null;
                var extQueryColumnInfo = getExtensionQueryColumnInfo(columnInfo.Name);
                if (extQueryColumnInfo != null && columnInfo != extQueryColumnInfo)
                {
                    origName = columnInfo.Name;
                    columnInfo = extQueryColumnInfo;
                }

                var category = columnInfo.GetCategoryData(_catId);

                // A missing data type is filled in by the type getter, which only the compile-mode
                // constructor supplies.
                if (null == columnInfo.DataType)
                {
                    columnInfo = _propTypeGetter(_catId, columnInfo.Name, isAccessDb);
                    category = columnInfo.GetCategoryData(_catId);
                }

                // When category data is present its level wins, so a caller level C against a
                // category level S yields S.
                assignLevel = null == category || assignLevel == category.AssignLevel
                    ? assignLevel
                    : category.AssignLevel; // give the system preference

                bool compileAlt = false;
                string expr;

                // Two-digit alias per property column: the third becomes op03 and the twelfth
                // op12; past 99 the number just grows longer.
                var tableAlias = string.Format("op{0:00}", _propColCount);


                string fieldName;
                // Extension query columns use their own field, price-level columns read the column
                // named after the property from the price function, and all others read InitValue
                // from CT_OptionProp.
                if (category is FilterFormulaCategoryExtensionQueryColumnData)
                    fieldName = ((FilterFormulaCategoryExtensionQueryColumnData)category).FieldName;
                else if (assignLevel == 'P')
                    fieldName = tableAlias + ".[" + columnInfo.Name + "]";
                else
                    fieldName = tableAlias + ".InitValue";


                // Number text is converted according to its format: a time-only format or a date
                // format converts to a datetime, and anything else converts to float. For a
                // date-formatted number on alias op03 read from InitValue, the select item is
                // dbo.CF_ConvStrToDatetime(op03.InitValue).
                switch (columnInfo.DataType)
                {
                    case "Number":
                        expr = columnInfo.HasTimeFormat && !columnInfo.HasDateFormat
                            ? "dbo.CF_ConvTimeStrToDatetime({0})"
                            : columnInfo.HasDateFormat ? "dbo.CF_ConvStrToDatetime({0})" : "dbo.CF_ConvStrToFloat({0})";
                        break;
                    case "Boolean":
                        expr = "dbo.CF_ConvBoolStrToBit({0})";
                        break;

                    default:
                        expr = "{0}";
                        compileAlt = true;
                        break;
                }

                // Short-circuit order keeps _ucoi untouched in compile mode; only unconverted
                // types can use a translated value.
                compileAlt = compileAlt && !_compilingFilterFormula && !_ucoi.IsLanguageInvariant;
                var langId = compileAlt ? _ucoi.Language.Name : null;

                expr = string.Format(expr, fieldName);

                // Extension query fields come through the extension join, so no property join is
                // added for them.
                if (!(category is FilterFormulaCategoryExtensionQueryColumnData))
                {
                    addPropertyJoin(tableAlias, columnInfo.Name, assignLevel, pubSetId, langId);
                }

                // The formula token receives the unconverted field, apart from the Boolean
                // handling in replaceWherePropExpr.
                if (_hasFilterFormula)
                    replaceWherePropExpr(origName ?? columnInfo.Name, columnInfo.DataType, fieldName);

                if (inSelect)
                {
                    // Only types left unconverted reach the language branch, so the coalesce of
                    // the _l and base InitValue drops no conversion.
                    if (null == langId)
                        addSelectColumn(columnInfo.Name, expr);
                    else
                        addSelectColumn_lang(columnInfo.Name, tableAlias);
                }
            }

            /// <summary>
            /// Returns the extension picker column that replaces a property: first an auto-mapped
            /// picker column with the same name, then a picker column declared as the default for a
            /// formula with that text. Returns null without a usable extension query, and can
            /// return null when a mapping exists but no picker column carries the name.
            /// </summary>
            private ExtensionQueryColumnInfo getExtensionQueryColumnInfo(string columnName)
            {
                if (_extensionQuery != null && _extensionQuery.IsValidForPicker && _extensionQuery.HasPickerColumns)
                {
                    var col = _extensionQuery.ColumnInfo.ColumnMappings.FirstOrDefault(
                        colMap => colMap.IsPicker && colMap.IsAutoMap && columnName == _extensionQuery.GetColumnName(colMap.Ordinal)
                        );
                    if (col != null)
                    {
                        var extColumn =
                            _extensionQuery.GetPickerColumnInfo().FirstOrDefault(col2 => col2.Name == columnName);
                        if (extColumn != null) return extColumn;
                    }
                }

                if (_extensionQuery != null && _extensionQuery.IsValidForPicker && _extensionQuery.HasPickerColumns)
                {
                    var defaultForCol = _extensionQuery.ColumnInfo.ColumnMappings.FirstOrDefault(
                        colMap => colMap.IsPicker && columnName == colMap.DefaultFor?.GetFormulaText()
                    );

                    if (defaultForCol != null)
                    {
                        var pickerCol = _extensionQuery.GetPickerColumnInfo().FirstOrDefault(col2 => col2.Name == _extensionQuery.GetColumnName(defaultForCol.Ordinal));
                        return pickerCol;
                    }
                }
                return null;
            }

            private void replaceWherePropExpr(string colName, string colDataType, string colExpr)
            {
                // Boolean fields become a comparison, so {prop:InStock} on op02 reading InitValue
                // turns into (dbo.CF_ConvBoolStrToBit(op02.InitValue)=1) and can stand alone as a
                // condition.
                if (colDataType == "Boolean")
                    colExpr = "(dbo.CF_ConvBoolStrToBit(" + colExpr + ")=1)";
                _sqlFilterFormula = _sqlFilterFormula.Replace(MakePropToken(colName), colExpr);
            }

            private void addSelectColumn(string colName, string colExpr)
            {
                _selectList.Append(colExpr + " AS [" + colName + "]");
            }

            /// <summary>
            /// Takes the translated InitValue when the language join found a row and the base
            /// InitValue otherwise.
            /// </summary>
            private void addSelectColumn_lang(string colName, string tableAlias)
            {
                _selectList.Append(string.Format("ISNULL({0}_l.InitValue, {0}.InitValue) AS [{1}]", tableAlias, colName));
            }            

            /// <summary>
            /// Adds the inner join that supplies a property's value; as an inner join, it drops any
            /// option without a matching property row. Level M matches option, model and series,
            /// level S matches option only, and other non-price levels join on category and
            /// property alone. Price level P joins the per-publish-set price function instead.
            /// </summary>
            private void addPropertyJoin(string tableAlias, string colName, char assignLevel, int pubSetId, string langId = null)
            {
                string predicate = null;

                switch (assignLevel)
                {
                    case 'M':
                        predicate =
                            string.Format(
                                " AND ({0}.OptionID = o.OptionID AND {0}.ModelID = @modelID AND {0}.SeriesID = @seriesID)",
                                tableAlias);
                        break;

                    case 'S':
                        predicate = string.Format(" AND ({0}.OptionID = o.OptionID)", tableAlias);
                        break;
                }

                if (assignLevel != 'P')
                {
                    // {{0}} comes out of this Format as {0}, which getCategoryQueryString later
                    // fills with the category ID.
                    _innerJoinList.Append(
                        string.Format(
                            "CT_OptionProp AS {0} ON ({0}.PublishSetID = @publishSetID AND {0}.CatID = N'{{0}}' AND {0}.PropID = N'{1}'){2}",
                            tableAlias, colName, predicate));
                }
                else
                {
                    // The publish set ID is padded to four digits, so 7 gives
                    // price0007_PriceListItemsByCat.
                    _innerJoinList.Append(
                        string.Format(
                            "price{0:0000}_PriceListItemsByCat(@publishSetID, @seriesID, @modelID, N'{{0}}', @priceListID, @configDate) AS {1} ON {1}.OptionID = o.OptionID",
                            pubSetId, tableAlias));
                }

                // The language join matches the base property row on every key plus the language
                // ID, so the select can fall back to the base value.
                if (langId != null)
                    _outerJoinList.Append(
                        string.Format("CT_OptionProp_Lang AS {0}_l ON ({0}_l.PublishSetID = {0}.PublishSetID AND {0}_l.SeriesID = {0}.SeriesID " +
                                      "AND {0}_l.ModelID = {0}.ModelID AND {0}_l.OptionID = {0}.OptionID AND {0}_l.PropID = {0}.PropID AND {0}_l.CatID = {0}.CatID " +
                                      "AND {0}_l.LangID = N'{1}' )", tableAlias, langId));
            }

            /// <summary>
            /// Completes the query once: SalesCode is selected when nothing else is, the rewritten
            /// formula joins the WHERE terms, and $ClientID goes last in the select list.
            /// </summary>
            private void addFinalColumns()
            {
                if (_selectList.Length == 0)
                    addPredefColumn(PredefColumn.SalesCode, 'C', true);

                if (_hasFilterFormula)
                    _whereList.Append(_sqlFilterFormula);

                // Must come last in the select list, because ReplaceFilterFormulaSelectClause
                // treats $ClientID as the start of the trailing columns; the category index
                // expression follows it through the format string.
                addSelectColumn(ReservedField_ClientID, "mo.ClientID");
            }

            /// <summary>
            /// Can be called more than once; the final columns are added only on the first call.
            /// </summary>
            private string getCategoryQueryString(int? catClientIndex)
            {
                if (!_finalColumnsAdded)
                {
                    addFinalColumns();
                    _finalColumnsAdded = true;
                }

                // Slots in order: select list and index column, then FROM with the inner joins,
                // the extension join, the excluded-option join token and the outer joins, then
                // WHERE with the excluded-option filter token, the builder's terms, the date token
                // and the active filter token.
                var format = "SELECT {0}{6} FROM {1}{7}{8}{2} WHERE {9}{3}{4}{5}";



                var sql = string.Format(format,
                    _selectList,
                    _innerJoinList,
                    _outerJoinList.Length > 0 ? string.Format(" LEFT OUTER JOIN {0} ", _outerJoinList) : string.Empty,
                    _whereList,
                    StartEndDateFilterToken,
                    ActiveFilterToken,
                    getCatClientIndexExpr(catClientIndex),
                    getExtensionQueryExpr(_extensionQuery),
                    CategoryExcludedOptionJoinToken,
                    CategoryExcludedOptionJoinFilterToken);

                // This second format treats the whole assembled text as a format string and fills
                // every {0} with the category ID, its single quotes doubled.
                return String.Format(sql, _catId?.Replace("'", "''"));
            }

            /// <summary>
            /// Returns a LEFT OUTER JOIN to the extension query's picker SQL with newlines turned
            /// into spaces, or nothing when the query is not usable in the picker.
            /// </summary>
            private static string getExtensionQueryExpr(MasterCategoryExtensionQuery extensionQuery)
            {
                if (extensionQuery != null && extensionQuery.IsValidForPicker && extensionQuery.HasPickerColumns)
                {
                    return " LEFT OUTER JOIN " +
                           extensionQuery.GetPickerJoinSql().Replace(Environment.NewLine, " ") + " ";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Supplies a column definition with a data type for a property when addPropColumn receives
        /// one without it.
        /// </summary>
        internal delegate FilterFormulaColumnInfo PropTypeGetter(string catId, string propName, bool isAccessDb);

        #endregion
    }
}
