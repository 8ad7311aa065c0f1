/*
 * Builds a ConfigDataAdapter for one series by reading a cached prop sheet row by row into
 * row-indexed lookup tables. Create loads the sheet and the per-category row ranges from the data
 * service, and joins the ranges to the categories found in the sheet. It then runs the private
 * populate helpers in a fixed order, each filling collections it is handed, and passes all of them
 * to the adapter constructor. Four areas are read separately: system rows up to CategoryTop,
 * category property rows, rule formula rows, and the row-0 layout header. The flags and info
 * tables are shared across passes, so a later pass that writes the same row replaces the earlier
 * value.
 */
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.CalcEngine;
using Renlerio.MPC.Common.PerfMeasure;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.CalcEngine
{
    using Core.Utility;
    using Core.Utility.Collections;
    using Core.Utility.Diagnostics;
    using DAL.Interfaces;
    using DAL.Services;
    using DAL.Models;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using StateManagement;


    /// <summary>
    /// Holds no state of its own; every table is created inside Create for a single call and then
    /// owned by the returned adapter.
    /// </summary>
    internal static class ConfigDataAdapterFactory
    {
        /// <summary>
        /// Orchestrates the whole build and returns the adapter; any category row-range mismatch or
        /// missing required row throws a plain Exception, and nothing is returned partially.
        /// </summary>
        internal static ConfigDataAdapter Create(MasterCategoryOptionInfo masterCategoryOptionInfo
                                                 , CompatEngine compatEngine
        )
        {
            // Read null-safely and used only in the entry and exit log lines.
            string seriesId = masterCategoryOptionInfo?.SeriesInfo?.SeriesIdentifier?.SeriesId;
            Spew.WriteLine(() => $"-- [{seriesId}] ConfigDataAdapterFactory.Create - called");

            // Timing wrapper ended just before the return; the null-conditional End allows
            // StartNew to yield null.
            MeasureWrap mw = MeasureWrap.StartNew("ConfigDataAdapterFactory.Create", WebConfiguratorSettings.PerfMeasureForceGarbageCollection);

            ICalcEngineDataAdapterDataService dataService = new CalcEngineDataAdapterDataService();
            // The populate helpers take PropSheetFarPoint, so the cached sheet is cast here; a
            // different PropSheet subtype would throw InvalidCastException.
            PropSheetFarPoint propSheet = (PropSheetFarPoint)PropSheet.FromCache(masterCategoryOptionInfo, compatEngine, forceAdv: true, generateRules: true);
            int numCols = propSheet.GetColumnCount();
            // The same Model object is cast to both identifier types below; the two values key the
            // data service query for category row ranges.
            int publishSetId = ((PublishSetIdentifier)masterCategoryOptionInfo.Model).PublishSetId;
            string seriesIdentifier = ((SeriesIdentifier)masterCategoryOptionInfo.Model).SeriesId;
            // Keyed by CatId, so ToDictionary throws ArgumentException if the service returns the
            // same category twice; any of the four row numbers may be null and is checked later
            // only where it is needed.
            Dictionary<string, (int? firstPropRow,
                                    int? bottomRow,
                                    int? runtimeFormulaRow,
                                    int? catStateFormulaRow)> catPropSheetInfos = dataService.GetCategoryPropSheetInfos(publishSetId, seriesIdentifier)
                                                                                     .ToDictionary(dto => dto.CatId
                                                                                                   , dto => (dto.FirstPropRow,
                                                                                                             dto.BotRow,
                                                                                                             dto.CatRuntimeFormulaRow,
                                                                                                             dto.CatStateFormulaRow));

            #region get category info
            Spew.WriteLine(() => $"-- catPropSheetInfos ({catPropSheetInfos.Count}) (catId => firstPropRow, bottomRow, runtimeFormulaRow, catStateFormulaRow):" + string.Concat(catPropSheetInfos.Select(kvp => $"\r\n--   {kvp.Key,-32} -> {kvp.Value.Item1,5}, {kvp.Value.Item2,5}, {kvp.Value.Item3,5}, {kvp.Value.Item4,5}")));

            // Categories in the order they appear in the sheet; this order drives catInfos and
            // therefore the category pass.
            List<(string catId, int catIDRow, bool isRuntimeCat)> propSheetCats = PropSheetUtil2.EnumPropSheetCategories(propSheet).ToList();

            Spew.WriteLine(() => $"-- propSheetCats ({propSheetCats.Count}) (catId, catIdRow, isRuntimeCat):" + string.Concat(propSheetCats.Select(cat => $"\r\n--   {cat.catId,-32}, {cat.catIDRow,5}, {cat.isRuntimeCat,5}")));

            // Inner join of sheet categories with service row ranges: a sheet category with no
            // service entry throws immediately because ToList forces evaluation here, while
            // service entries with no matching sheet category are dropped silently.
            List<(string catId,
                bool isRuntimeCat,
                int catIdRow,
                int? firstPropRow,
                int? bottomRow,
                int? runtimeFormulaRow,
                int? catStateFormulaRow)> catInfos =
                propSheetCats
                 .Select(psc => new
                 {
                     psc
                         , catPropSheetInfo = catPropSheetInfos.ContainsKey(psc.catId) ? catPropSheetInfos[psc.catId] 
                                              : throw new Exception($"catPropSheetInfos doesn't contain CatID '{psc.catId}'.")
                 })
                 .Select(a => (a.psc.catId
                               , a.psc.isRuntimeCat
                               , a.psc.catIDRow
                               , a.catPropSheetInfo.firstPropRow
                               , a.catPropSheetInfo.bottomRow
                               , a.catPropSheetInfo.runtimeFormulaRow
                               , a.catPropSheetInfo.catStateFormulaRow
                         ))
                 .ToList();
            
            Spew.WriteLine(() => $"-- catInfos ({catInfos.Count}) (catId, isRuntimeCat, catIdRow, firstPropRow, bottomRow, runtimeFormulaRow, catStateFormulaRow):" + string.Concat(catInfos.Select(cat => $"\r\n--   {cat.catId,-32}, {cat.isRuntimeCat,5}, {cat.catIdRow,5}, {cat.firstPropRow,5}, {cat.bottomRow,5}, {cat.runtimeFormulaRow,5}, {cat.catStateFormulaRow,5}")));
            #endregion

            // Row-keyed tables shared by the system pass and the category pass; systemDefaults
            // compares keys case-insensitively, so keys differing only in case collide.
            var rowsToPropertyReferences = new Dictionary< /* propSheetRow */ int, PropertyReference>();
            var flags = new Dictionary< /* propSheetRow */ int, long>();
            var info = new Dictionary< /* propSheetRow */ int, object>();
            var systemDefaults = new CaseInsensitiveDictionary<object>();

            // Runs before the category pass, so flags and info for any row both passes touch end
            // up holding the category pass value.
            populateSystemPropertyRows(propSheet, rowsToPropertyReferences, flags, info, systemDefaults);
            Spew.WriteLine(() => $"-- systemDefaults ({systemDefaults.Count}):" + string.Concat(systemDefaults.OrderBy(kvp => kvp.Key).Select(kvp => $"\r\n--   {kvp.Key,-30} -> {Diag.ObjectInfo(kvp.Value)}")));

            // Sets and maps filled only by populateCategoryPropertyRows; they are passed by
            // reference and read afterwards by the log iterator and the adapter constructor.
            var categoryStateFormulaRows = new HashSet<int>();
            var propertyStateFormulaRows = new HashSet<int>();
            var errorFormulaRows = new HashSet<int>();
            var rowsToCatIds = new Dictionary< /* catPropSheetRow */ int, (string catId, bool isCatIdRow)>();
            var runtimeCatRows = new HashSet<int>();
            var runtimeCatFormulaRows = new HashSet<int>();
            var runtimeCatIds = new List<string>();
            var runtimeListRows = new HashSet<int>();
            var childConfigTriggerRows = new HashSet<int>();

            #region get category property info

            populateCategoryPropertyRows(masterCategoryOptionInfo, propSheet, catInfos, rowsToPropertyReferences,
                                         categoryStateFormulaRows, propertyStateFormulaRows, errorFormulaRows,
                                         rowsToCatIds, runtimeCatRows, runtimeCatFormulaRows, runtimeCatIds,
                                         runtimeListRows, childConfigTriggerRows, flags, info);
            // Passes the local iterator below, which yields one summary line per collection built
            // by the category pass.
            Spew.WriteLine(spewCategoryPropertyInfo);
            #endregion
            
            var rowsToRuleFormulas = new Dictionary<int, string>();
            var ruleFlagOptionIds = new HashSet<string>();
            // Collects every formula ID between FormulaTop and FormulaBottom, and separately the
            // option IDs carried by "_RF_" formulas.
            populateRuleFormulaRowAndRuleFlagIds(propSheet, rowsToRuleFormulas, ruleFlagOptionIds);
            Spew.WriteLine(() => $"-- rowsToRuleFormulas ({rowsToRuleFormulas.Count}):" + string.Concat(rowsToRuleFormulas.OrderBy(kvp => kvp.Key).Select(kvp => $"\r\n--   {kvp.Key,5} -> {kvp.Value ?? "(null)"}")));
            Spew.WriteLine(() => $"-- ruleFlagOptionIds ({ruleFlagOptionIds.Count}):  " + $"{string.Join(", ", ruleFlagOptionIds.OrderBy(r => r))}" );

            #region get rule flag info

            var rowsToRuleFlagPropsLookup = new RuleFlagPropRowsLookup();
            var ruleFlagPropInitValues = new List<(int row, int col, object value)>();
            // Fills the rule flag lookup with one entry per rule flag property row, plus the
            // initial values of that row as (row, col, value) triples.
            populateRuleFlagInfo(masterCategoryOptionInfo, propSheet, rowsToRuleFlagPropsLookup, ruleFlagPropInitValues);
            Spew.WriteLine(() =>
            {
                var tmp = rowsToRuleFlagPropsLookup.GetInfos().OrderBy(x => x.row).ToList();
                return $"-- rowsToRuleFlagPropsLookup ({tmp.Count}):" + string.Concat(tmp.Select(x => $"\r\n--   {x.row,5} -> category '{x.info?.CatId ?? "(null)"}'"));
            });
            Spew.WriteLine(() => $"-- ruleFlagPropInitValues ({ruleFlagPropInitValues.Count}):" + string.Concat(ruleFlagPropInitValues.OrderBy(v => v.row).Select(v => $"\r\n--   ({v.row,5},{v.col,5}) -> {Diag.ObjectInfo(v.value)}'")));
            #endregion
            

            // Seven layout settings read from the header row.
            var rowsToRowLayout = getRowLayoutInfo(propSheet);

            // GetRequiredService throws InvalidOperationException when no
            // ILogger<ConfigDataAdapter> is registered with the current provider.
            ILogger<ConfigDataAdapter> logger = MasterServiceProvider.Current.GetRequiredService<ILogger<ConfigDataAdapter>>();
                    
            // All collections are handed over as built; the factory keeps no reference to them
            // after returning.
            var retVal = new ConfigDataAdapter(numCols, rowsToPropertyReferences,
                                               categoryStateFormulaRows, propertyStateFormulaRows, errorFormulaRows,
                                               rowsToCatIds,
                                               runtimeCatRows, runtimeCatFormulaRows, runtimeCatIds, runtimeListRows,
                                               childConfigTriggerRows, rowsToRuleFormulas,
                                               rowsToRuleFlagPropsLookup, ruleFlagPropInitValues, ruleFlagOptionIds,
                                               rowsToRowLayout,
                                               flags, info, systemDefaults,
                                               logger);

            mw?.End();
            Spew.WriteLine(() => $"-- [{seriesId}] ConfigDataAdapterFactory.Create - returning");
            return retVal;

            #region local func – spewCategoryPropertyInfo
            // Captures the category pass collections; each yielded string is built only when the
            // caller enumerates it.
            IEnumerable<string> spewCategoryPropertyInfo()
            {
                yield return $"-- rowsToPropertyReferences ({rowsToPropertyReferences.Count}):" + string.Concat(rowsToPropertyReferences.Select(kvp => $"\r\n--   {kvp.Key,5} -> {kvp.Value?.ToString() ?? "(null)"}"));
                yield return $"-- categoryStateFormulaRows ({categoryStateFormulaRows.Count}):  {string.Join(", ", categoryStateFormulaRows.OrderBy(r => r))}";
                yield return $"-- propertyStateFormulaRows ({propertyStateFormulaRows.Count}):  {string.Join(", ", propertyStateFormulaRows.OrderBy(r => r))}";
                yield return $"-- errorFormulaRows ({errorFormulaRows.Count}):  {string.Join(", ", errorFormulaRows.OrderBy(r => r))}";
                yield return $"-- rowsToCatIds ({rowsToCatIds.Count}):" + string.Concat(rowsToCatIds.OrderBy(kvp => kvp.Key).Select(kvp => $"\r\n--   {kvp.Key,5} -> {kvp.Value.catId}{(kvp.Value.isCatIdRow ? " (cat ID row)" : string.Empty)}"));
                yield return $"-- runtimeCatRows ({runtimeCatRows.Count}):  {string.Join(", ", runtimeCatRows.OrderBy(r => r))}";
                yield return $"-- runtimeCatFormulaRows ({runtimeCatFormulaRows.Count}):  {string.Join(", ", runtimeCatFormulaRows.OrderBy(r => r))}";
                yield return $"-- runtimeCatIds ({runtimeCatIds.Count}):  {string.Join(", ", runtimeCatIds.OrderBy(r => r))}";
                yield return $"-- runtimeListRows ({runtimeListRows.Count}):  {string.Join(", ", runtimeListRows.OrderBy(r => r))}";
                yield return $"-- childConfigTriggerRows ({childConfigTriggerRows.Count}):  {string.Join(", ", childConfigTriggerRows.OrderBy(r => r))}";
                // Flags are shown both as the raw number and as the decoded string from
                // PropSheet.convertFlagsToString.
                yield return $"-- flags ({flags.Count}):" + string.Concat(flags.OrderBy(kvp => kvp.Key).Select(kvp => $"\r\n--   {kvp.Key,5} -> {kvp.Value} ({PropSheet.convertFlagsToString(kvp.Value)})"));
                yield return $"-- info ({info.Count}):" + string.Concat(info.OrderBy(kvp => kvp.Key).Select(kvp => $"\r\n--   {kvp.Key,5} -> {kvp.Value?.ToString() ?? "(null)"}"));
            }
            #endregion
        }

        
        /// <summary>
        /// Keys 0 to 6, named by the inline comments, each map to the header cell at row 0 of the
        /// same column; for example key 3 is read from cell (0, 3).
        /// </summary>
        private static Dictionary<int, int> getRowLayoutInfo(PropSheet propSheet) =>
            new Dictionary<int, int>
            {
            { /* RowLayout.STANDARD */     0, getRowLayout(propSheet, 0) },
            { /* RowLayout.DOUBLE */       1, getRowLayout(propSheet, 1) },
            { /* RowLayout.TRIPLE */       2, getRowLayout(propSheet, 2) },
            { /* RowLayout.QUADRUPLE */    3, getRowLayout(propSheet, 3) },
            { /* RowLayout.WRAP_ON */      4, getRowLayout(propSheet, 4) },
            { /* RowLayout.COLUMN_ON */    5, getRowLayout(propSheet, 5) },
            { /* RowLayout.MESSAGE_ON */   6, getRowLayout(propSheet, 6) }
            };

        /// <summary>
        /// Convert.ToInt32 gives 0 for a null cell and throws FormatException for non-numeric text.
        /// </summary>
        private static int getRowLayout(PropSheet propSheet, int column)
            => Convert.ToInt32(propSheet.GetCellValueDirect(0, column));

        /// <summary>
        /// Reads the system rows from 1 through CategoryTop inclusive; row 0 is the header and is
        /// read only for the trigger default below and the layout values.
        /// </summary>
        private static void populateSystemPropertyRows(PropSheetFarPoint propSheet,
                                                       IDictionary<int, PropertyReference> rowsToPropertyReferences,
                                                       IDictionary<int, long> flags,
                                                       IDictionary<int, object> info,
                                                       IDictionary<string, object> systemDefaults)
        {
            for (int propSheetRow = 1; propSheetRow <= propSheet.CategoryTop; propSheetRow++)
            {
                // Flags and info are stored for every row in range, including rows with no prop
                // ID.
                flags[propSheetRow] = propSheet.GetFlags(propSheetRow);
                info[propSheetRow] = propSheet.GetInfo(propSheetRow);

                string propId = propSheet.GetPropId(propSheetRow);
                if (!string.IsNullOrEmpty(propId))
                {
                    // References live under the fixed "MPC" category, using the display name when
                    // the helper returns one and otherwise the raw ID, lowercased; for example, a
                    // raw ID "Width" with no display name becomes "width".
                    var propRef = new PropertyReference("MPC", (SystemPropertyHelper.ToDisplayString(propId) ?? propId).ToLower());
                    rowsToPropertyReferences[propSheetRow] = propRef;
                    // The default comes from column 3; if two rows produce the same key
                    // (case-insensitively), the later row's value wins.
                    systemDefaults[propRef.PropertyKey] = propSheet.Cells[propSheetRow, 3].Value;
                }
            }
            // Written after the loop, so this header value from cell (0, 4) replaces any row
            // default stored under the same key.
            systemDefaults["__PARENTCONFIGTRIGGER__"] = propSheet.Cells[0, 4].Value;
        }

        /// <summary>
        /// Walks each category's rows and records category ID rows, runtime formula rows, state
        /// formula rows and property rows with their flags, info and property references.
        /// </summary>
        private static void populateCategoryPropertyRows(MasterCategoryOptionInfo masterCategoryOptionInfo,
                                                         PropSheetFarPoint propSheet,
                                                         List<(string catId,
                                                             bool isRuntimeCat,
                                                             int catIdRow,
                                                             int? firstPropRow,
                                                             int? bottomRow,
                                                             int? runtimeFormulaRow,
                                                             int? catStateFormulaRow)> catInfos,
                                                         IDictionary<int, PropertyReference> rowsToPropertyReferences,
                                                         HashSet<int> categoryStateFormulaRows,
                                                         HashSet<int> propertyStateFormulaRows,
                                                         HashSet<int> errorFormulaRows,
                                                         IDictionary<int, (string catId, bool isCatIdRow)> rowsToCatIds,
                                                         HashSet<int> runtimeCatRows,
                                                         HashSet<int> runtimeCatFormulaRows,
                                                         List<string> runtimeCatIds,
                                                         HashSet<int> runtimeListRows,
                                                         HashSet<int> childConfigTriggerRows,
                                                         IDictionary<int, long> flags,
                                                         IDictionary<int, object> info)
        {
            // Categories are processed in sheet order; the tuple is deconstructed directly from
            // each catInfos element.
            foreach ((string catId, bool isRuntimeCat, int catIdRow, int? firstPropRow, int? bottomRow, int? runtimeFormulaRow, int? catStateFormulaRow) in
                    catInfos)
            {

                flags[catIdRow] = propSheet.GetFlags(catIdRow);
                // Dictionary Add throws ArgumentException if this row is already mapped, so two
                // categories claiming the same row stop the build.
                rowsToCatIds.Add(catIdRow, (catId, true));


                // runtime cat
                if (isRuntimeCat)
                {
                    // A runtime category must have a formula row; its flags are stored only if no
                    // earlier write exists, and its reference comes from AdapterIds.
                    if (runtimeFormulaRow == null) throw new Exception($"runtimeFormulaRow for runtime category '{catId}' is null.");
                    int rtFormulaRow = runtimeFormulaRow.Value;

                    if (!flags.ContainsKey(rtFormulaRow))
                    {
                        flags[rtFormulaRow] = propSheet.GetFlags(rtFormulaRow);
                    }
                    rowsToCatIds.Add(rtFormulaRow, (catId, false));
                    runtimeCatRows.Add(catIdRow);
                    runtimeCatFormulaRows.Add(rtFormulaRow);
                    runtimeCatIds.Add(catId);
                    rowsToPropertyReferences[rtFormulaRow] = AdapterIds.MakeRuntimeCatFormulaPropRef(catId);
                }

                // cat state formula
                if (ConfigDataAdapter.IsCategoryWithCatStateFormula(propSheet.GetFlags(catIdRow)))
                {
                    // Entered when the category ID row's flags mark a state formula, and the
                    // service row is then required; returnsBoolean is set when GetTypeFromFlags on
                    // that row yields 2.
                    if (catStateFormulaRow == null) throw new Exception($"catStateFormulaRow for category '{catId}' is null..");
                    int _catStateFormulaRow = catStateFormulaRow.Value;
                    long catStateFormulaFlags = propSheet.GetFlags(_catStateFormulaRow);
                    if (!flags.ContainsKey(_catStateFormulaRow))
                    {
                        flags[_catStateFormulaRow] = catStateFormulaFlags;
                    }
                    categoryStateFormulaRows.Add(_catStateFormulaRow);
                    rowsToCatIds.Add(_catStateFormulaRow, (catId, false));
                    rowsToPropertyReferences[_catStateFormulaRow] = AdapterIds.MakeCatStateFormulaPropRef(catId, returnsBoolean: ConfigDataAdapter.GetTypeFromFlags(catStateFormulaFlags) == 2);
                }

                // Tracks the last property key built in this category, and is used only in the
                // blank-ID warning.
                string previousPropIdOfProperty = null;
                // Checked after the runtime and state formula handling, so those rows are already
                // recorded when a missing range throws.
                if (firstPropRow == null) throw new Exception($"firstPropRow for category '{catId}' is null.");
                if (bottomRow == null) throw new Exception($"bottomRow for category '{catId}' is null.");

                // Inclusive range; for example, firstPropRow 10 and bottomRow 14 visit five rows.
                for (int propSheetRow = firstPropRow.Value; propSheetRow <= bottomRow.Value; propSheetRow++)
                {
                    // Unlike the guarded writes above, this write always replaces any flags
                    // already stored for the row.
                    long rowFlags = flags[propSheetRow] = propSheet.GetFlags(propSheetRow);
                    info[propSheetRow] = propSheet.GetInfo(propSheetRow);  // has to be grabbed now because once we start backing up to find the 'true' row, the info is lost
                    int propIdRow = propSheetRow;
                    // Plain rows keep an empty prefix and take their prop ID from themselves. The
                    // four special kinds below are tested in order, so the first matching flag
                    // wins: the prefix is set, the row is added to its set, and the ID is read
                    // from the nearest earlier marker row.
                    string rowSetIdPrefix = string.Empty;

                    if (ConfigDataAdapter.IsPropStateFormula(rowFlags))
                    {
                        rowSetIdPrefix = "__PROPSTATE__";
                        propertyStateFormulaRows.Add(propSheetRow);
                        // For example, a state formula at row 12 whose row 11 lacks the marker
                        // flag and whose row 10 has it reads its prop ID from row 10.
                        propIdRow = findPreviousRowWithFlag(propSheetRow);
                    }
                    else if (ConfigDataAdapter.IsErrorFormula(rowFlags))
                    {
                        rowSetIdPrefix = "__ERROR__";
                        errorFormulaRows.Add(propSheetRow);
                        propIdRow = findPreviousRowWithFlag(propSheetRow);
                    }
                    else if (ConfigDataAdapter.IsDynamicQuery(rowFlags))
                    {
                        rowSetIdPrefix = "__RTLIST__";
                        runtimeListRows.Add(propSheetRow);
                        propIdRow = findPreviousRowWithFlag(propSheetRow);
                    }
                    else if (ConfigDataAdapter.IsChildConfigTrigger(rowFlags))
                    {
                        rowSetIdPrefix = "__TRIGGER__";
                        childConfigTriggerRows.Add(propSheetRow);
                        propIdRow = findPreviousRowWithFlag(propSheetRow);
                    }

                    // PropId will be in |prop| row (excluding prop runtime formula rows)
                    string rowPropId = propSheet.GetPropId(propIdRow);
                    // A blank ID only logs a warning: the row gets no property reference but keeps
                    // the flags and info stored above.
                    if (string.IsNullOrWhiteSpace(rowPropId))
                    {
                        // Copies into locals so the deferred message lambda captures this row's
                        // values.
                        int row_ = propSheetRow;
                        string prevPropId = previousPropIdOfProperty;
                        Log.WriteDiagIf(equals: 3, () => $"!!! WARNING !!!  Detected {Diag.StringInfo(rowPropId)} as property key. This is likely due to an unhandled special PropSheet row type. (row={row_}, flags={rowFlags}({PropSheet.convertFlagsToString(rowFlags)}), prevPropId={Diag.StringInfo(prevPropId)})");
                    }
                    else
                    {
                        // Key is prefix plus ID; for example, an error row under property "Color"
                        // becomes "__ERROR__Color" in the same category, keeping it distinct from
                        // the property row's plain "Color".
                        previousPropIdOfProperty = rowSetIdPrefix + rowPropId;
                        rowsToPropertyReferences[propSheetRow] = new PropertyReference(catId, previousPropIdOfProperty);
                    }
                }
            }

            #region local func – findPreviousRowWithFlag
            // Scans upward starting one row above startingRow and returns the first row whose
            // flags have the marker bit set; the starting row itself is never tested.
            int findPreviousRowWithFlag(int startingRow)
            {
                int testRow = startingRow - 1;
                // Reads flags straight from the sheet, not from the flags dictionary, so rows
                // outside the category ranges can also match.
                while (!testRow_Has_Flag(testRow, 17592186044416L))
                {
                    testRow--;
                }
                return testRow;

                #region local func – testRow_Has_Flag
                bool testRow_Has_Flag(int testRow_, long testFlag_)
                    => BitOp.IsSet(propSheet.GetFlags(testRow_), testFlag_);
                #endregion
            }
            #endregion
        }
        
        /// <summary>
        /// Maps each formula row between FormulaTop and FormulaBottom (inclusive) to its formula
        /// ID, skipping rows with a null or empty ID.
        /// </summary>
        private static void populateRuleFormulaRowAndRuleFlagIds(PropSheetFarPoint propSheet,
                                                                 IDictionary<int, string> rowsToRuleFormulas,
                                                                 HashSet<string> ruleFlagOptionIds)
        {
            for (int rfRow = propSheet.FormulaTop; rfRow <= propSheet.FormulaBottom; rfRow++)
            {
                string formulaId = propSheet.GetFormulaID(rfRow);
                if (string.IsNullOrEmpty(formulaId)) continue;
                
                rowsToRuleFormulas[rfRow] = formulaId;

                // Rule flag formulas stay in rowsToRuleFormulas under their full ID, and their
                // suffix is added as an option ID; for example, "_RF_OPT1" adds "OPT1", and
                // duplicate suffixes collapse in the set.
                if (formulaId.StartsWith("_RF_"))
                    ruleFlagOptionIds.Add(formulaId.Substring("_RF_".Length));
            }
        }

        /// <summary>
        /// For each category with a rule flag, registers every rule flag property's value row in
        /// the lookup and records that row's initial values.
        /// </summary>
        private static void populateRuleFlagInfo(MasterCategoryOptionInfo masterCategoryOptionInfo,
                                                 PropSheetFarPoint propSheet,
                                                 RuleFlagPropRowsLookup rowsToRuleFlagLookup,
                                                 List<(int row, int col, object value)> ruleFlagPropInitValues)
        {

            // Only categories reporting HasRuleFlag are visited.
            IEnumerable<MasterCategory> ruleFlagCats = masterCategoryOptionInfo.EnumCategories().Where(c => c.HasRuleFlag);

            foreach (MasterCategory c in ruleFlagCats)
            {
                // Prop IDs of the category's rule flag rows; a category with none is skipped
                // before its option IDs are read.
                var ruleFlagCatPropIds = PropSheetUtil2.GetRuleFlagCatPropRows(propSheet, c).Select(propSheet.GetPropId).ToList();
                if (!ruleFlagCatPropIds.Any()) continue;

                // Materialized once per category, and the same array is passed to every property's
                // lookup entry.
                var ruleFlagOptionIdsInCat= PropSheetUtil2.GetRuleFlagCatOptionIds(propSheet, c).ToArray();
                foreach (var propId in ruleFlagCatPropIds)
                {
                    int rowOfPropValue = PropSheetUtil2.GetRuleFlagPropertyValueRow(propSheet, c, propId);

                    // Each property's value row becomes one lookup entry carrying the category ID,
                    // prop ID and the category's option IDs.
                    rowsToRuleFlagLookup.Add(row: rowOfPropValue, catId: c.Id, propId: propId, ruleFlagOptionIds: ruleFlagOptionIdsInCat);

                    object[] initVals = PropSheetUtil2.GetRuleFlagRowPropValues(propSheet, rowOfPropValue);

                    // One triple per returned value, where col is the value's position in the
                    // array; for example, three values at row 40 give (40,0), (40,1) and (40,2).
                    ruleFlagPropInitValues.AddRange(initVals.Select((v, i) => (row: rowOfPropValue, col: i, value: v)));
                }

            }
        }
    }
}
