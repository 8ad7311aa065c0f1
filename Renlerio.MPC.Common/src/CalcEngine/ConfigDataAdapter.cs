/*
 * Wraps precomputed, row-indexed tables that describe a configuration property sheet, and answers
 * lookups between sheet rows and columns and category, property and selection identifiers. The
 * constructor keeps the tables it is given and builds three things from them: a case-insensitive
 * category→property→row index, and lists of calculated and special calculated properties chosen by
 * row flags. It rejects calculated properties that have no property key. Selection keys map to
 * value columns starting at column 3, and the reverse lookups turn a cell back into selection
 * paths. Static helpers classify 64-bit row flags by testing single bits.
 */
using Renlerio.CalcEngine;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using static Renlerio.Core.Utility.BitOp;
using static Renlerio.Core.Utility.IEnumerableExt;

namespace Renlerio.MPC.Common.CalcEngine
{
	/// <summary>
	/// The constructor stores the caller's collections by reference, so later changes to them show
	/// through every lookup. CalculatedProperties and SpecialCalculatedProperties are the
	/// exception: they are materialised once during construction.
	/// </summary>
	[System.CLSCompliant(false)]
	public class ConfigDataAdapter : IConfigDataAdapter
	{
		/// <summary>
		/// Selection key 1 maps to this column, so GetColumn returns 3 + key − 1; for example, key
		/// 2 gives column 4.
		/// </summary>
		private const int FIRST_SELECTION_VALUE_COLUMN_INDEX = 3;
		/// <summary>
		/// Used with category "MPC" and selection key 1 to build the parent-config trigger
		/// selection path.
		/// </summary>
		private const string PARENT_CONFIG_TRIGGER_PROP_ID = "__PARENTCONFIGTRIGGER__";

		/// <summary>
		/// These type values are separate bits; GetTypeFromFlags tests them in the order category,
		/// property, runtime list.
		/// </summary>
		private const long CR_TYPE_RUNTIME_LIST = 1L;
		private const long CR_TYPE_CATEGORY = 2L;
		private const long CR_TYPE_PROPERTY = 4L;

		/// <summary>
		/// Each flag is built with a shift of 1L, so it is 64-bit and bits 37, 43 and 44 fit
		/// without overflow.
		/// </summary>
		private const long CR_FLAGS_CALCULATED = 1L << 19;
		private const long CR_FLAGS_CATEGORY = 1L << 21;
		private const long CR_FLAGS_ERROR_FORMULA = 1L << 25;
		private const long CR_FLAGS_PROPERTY_STATE_FORMULA = 1L << 26;
		private const long CR_FLAGS_CATEGORY_STATE_FORMULA = 1L << 27;
		private const long CR_FLAGS_RUNTIME_CATEGORY = 1L << 31;
		private const long CR_FLAGS_PROPSHEET_ROW_ALIAS = 1L << 37;
		private const long CR_FLAGS_CHILD_CONFIG_TRIGGER = 1L << 43;
		private const long CR_FLAGS_CALC_PROP_LOCAL = 1L << 44;

		private readonly IDictionary<int, PropertyReference> _rowsToPropertyReferences;
		private readonly HashSet<int> _categoryStateFormulaRows;
		private readonly HashSet<int> _propertyStateFormulaRows;
		private readonly HashSet<int> _errorFormulaRows;
		/// <summary>
		/// Entries are row → (category id, trigger flag). IsCategoryRow exposes the same tuple by
		/// position as (catId, hasFormula).
		/// </summary>
		private readonly IDictionary<int, (string catId, bool aggCatTrigger)> _rowsToCatIds;
		private readonly HashSet<int> _runtimeCatRows;
		private readonly HashSet<int> _runtimeCatFormulaRows;
		private readonly List<string> _runtimeCatIds;
		private readonly HashSet<int> _runtimeListRows;
		private readonly HashSet<int> _childConfigTriggerRows;
		/// <summary>
		/// Built in the constructor; category and property keys are both looked up without regard
		/// to case.
		/// </summary>
		private readonly CaseInsensitiveDictionary<CaseInsensitiveDictionary<int>> _categoryPropertiesToRows;
		private readonly IDictionary<int, string> _rowsToRuleFormulas;
		private readonly RuleFlagPropRowsLookup _rowsToRuleFlagPropsLookup;
		private readonly List<(int row, int col, object value)> _ruleFlagPropInitValues;
		private readonly HashSet<string> _ruleFlagOptionIds;
		/// <summary>
		/// The logger is static, so every instance shares the logger from the most recent
		/// construction that got past the property check.
		/// </summary>
		private static ILogger<ConfigDataAdapter> _logger;

		public int MaxColumnCount { get; }
		public IDictionary<int, int> RowLayout { get; }
		public IDictionary<int, long> RowFlags { get; }
		public IDictionary<int, object> Info { get; }
		public IDictionary<string, object> SystemDefaults { get; }

		/// <summary>
		/// Yields each category key that has at least one property row.
		/// </summary>
		public IEnumerable<string> Categories => _categoryPropertiesToRows.Keys.Distinct(k => k);
		public IEnumerable<PropertyReference> Properties => _rowsToPropertyReferences.Values;
		public IList<PropertyReference> CalculatedProperties { get; }
		public IList<PropertyReference> SpecialCalculatedProperties { get; }

		internal ConfigDataAdapter(
			int maxColumnCount,
			IDictionary<int, PropertyReference> rowsToPropertyReferences,
			HashSet<int> categoryStateFormulaRows,
			HashSet<int> propertyStateFormulaRows,
			HashSet<int> errorFormulaRows,
			IDictionary<int, (string catId, bool aggCatTrigger)> rowsToCatIds,
			HashSet<int> runtimeCatRows,
			HashSet<int> runtimeCatFormulaRows,
			List<string> runtimeCatIds,
			HashSet<int> runtimeListRows,
			HashSet<int> childConfigTriggerRows,
			IDictionary<int, string> rowsToRuleFormulas,
			RuleFlagPropRowsLookup rowsToRuleFlagPropsLookup,
			List<(int row, int col, object value)> ruleFlagPropInitValues,
			HashSet<string> ruleFlagOptionIds,
			IDictionary<int, int> rowLayout,
			IDictionary<int, long> rowFlags,
			IDictionary<int, object> info,
			IDictionary<string, object> systemDefaults,
			ILogger<ConfigDataAdapter> logger)
		{
			MaxColumnCount = maxColumnCount;
			RowLayout = rowLayout;
			RowFlags = rowFlags;
			Info = info;
			SystemDefaults = systemDefaults;

			_rowsToPropertyReferences = rowsToPropertyReferences;
			_categoryStateFormulaRows = categoryStateFormulaRows;
			_propertyStateFormulaRows = propertyStateFormulaRows;
			_errorFormulaRows = errorFormulaRows;
			_rowsToCatIds = rowsToCatIds;
			_runtimeCatRows = runtimeCatRows;
			_runtimeCatFormulaRows = runtimeCatFormulaRows;
			_runtimeCatIds = runtimeCatIds;
			_runtimeListRows = runtimeListRows;
			_childConfigTriggerRows = childConfigTriggerRows;
			// The index is built from the parameter itself. The ToList calls do the flag-based
			// lookups now, so a flagged row with no property reference throws KeyNotFoundException
			// during construction.
			_categoryPropertiesToRows = buildCategoryPropertiesToRows(rowsToPropertyReferences);
			CalculatedProperties = getCalculatedProps(rowFlags, rowsToPropertyReferences).ToList();
			SpecialCalculatedProperties = getSpecialCalculatedProps(rowFlags, rowsToPropertyReferences).ToList();
			_rowsToRuleFormulas = rowsToRuleFormulas;
			_rowsToRuleFlagPropsLookup = rowsToRuleFlagPropsLookup;
			_ruleFlagPropInitValues = ruleFlagPropInitValues;
			_ruleFlagOptionIds = ruleFlagOptionIds;

			// Runs after both lists exist; if it throws, the static logger is never reassigned.
			checkCalculatedProperties(CalculatedProperties);

			ConfigDataAdapter._logger = logger;
		}

		/// <summary>
		/// Collects every property whose key is null or empty and reports them in a single message.
		/// The noun is pluralised from the count: one gives "property", three give "properties".
		/// </summary>
		private static void checkCalculatedProperties(IEnumerable<PropertyReference> calculatedProperties)
		{
			var badProperties = calculatedProperties.Where(p => string.IsNullOrEmpty(p.PropertyKey)).ToList();
			var count = badProperties.Count;
			if (count > 0)
				throw new InvalidOperationException(
					$"Detected {count} invalid calculated propert{(count == 1 ? "y" : "ies")}:  " +
					string.Join(", ", badProperties.Select(p => p.ToString())));
		}

		/// <summary>
		/// Returns null when the row has no property reference.
		/// </summary>
		public PropertyReference GetPropertyReference(int row)
		{
			_rowsToPropertyReferences.TryGetValue(row, out var r);

			return r;
		}

		public (int row, int column) GetRowColumn(SelectionPath selectionPath) => (GetRow(selectionPath), GetColumn(selectionPath));

		/// <summary>
		/// Returns 0 when either the category or the property is unknown; both lookups ignore case.
		/// </summary>
		public int GetRow(PropertyReference propertyReference)
		{
			return _categoryPropertiesToRows.TryGetValue(propertyReference.CategoryKey, out var props) &&
				props.TryGetValue(propertyReference.PropertyKey, out var row)
					? row
					: 0;
		}

		public int GetRow(SelectionPath selectionPath) => GetRow(selectionPath.GetPropertyReference());

		/// <summary>
		/// Selection key 1 gives column 3, and key 4 gives column 6.
		/// </summary>
		public int GetColumn(SelectionPath selectionPath) => FIRST_SELECTION_VALUE_COLUMN_INDEX + selectionPath.SelectionKey - 1;

		/// <summary>
		/// Returns null for rows in any of five excluded sets: runtime category, property state
		/// formula, error formula, runtime list or child config trigger. This holds even when the
		/// row has a property reference.
		/// </summary>
		public string GetPropertyKey(int row) => isPropertyRow(row, out var pr) ? pr.PropertyKey : null;

		private bool isPropertyRow(int row, out PropertyReference propertyReference)
		{
			propertyReference = null;
			return !_runtimeCatRows.Contains(row) &&
					!_propertyStateFormulaRows.Contains(row) &&
					!_errorFormulaRows.Contains(row) &&
					!_runtimeListRows.Contains(row) &&
					!_childConfigTriggerRows.Contains(row) &&
					_rowsToPropertyReferences.TryGetValue(row, out propertyReference);
		}

		public SelectionPath GetSelectionPathForProperty(int row, int column) =>
			getSelectionPathInfo(row, column, out var info)
				? new SelectionPath(info.catId, info.selectionKey, info.propId)
				: null;

		public SelectionPath GetSelectionPathForSelection(int row, int column) =>
			getSelectionPathInfo(row, column, out var info)
				? SelectionPath.MakeForSelection(info.catId, info.selectionKey)
				: null;

		/// <summary>
		/// Converts the column to a selection index by subtracting 2, with a minimum of 1. Columns
		/// 3 and 5 give 1 and 3, while columns 1 and 2 both give 1. When the row is unknown, a
		/// warning is logged and info stays default.
		/// </summary>
		private bool getSelectionPathInfo(int row, int column, out (string catId, int selectionKey, string propId) info)
		{
			info = default;
			var rowFound = _rowsToPropertyReferences.TryGetValue(row, out var propRef);
			if (rowFound)
			{
				var selectionIndex = System.Math.Max(column - (FIRST_SELECTION_VALUE_COLUMN_INDEX - 1), 1);
				info = (propRef.CategoryKey, selectionIndex, propRef.PropertyKey);
			}
			else
			{
				_logger.LogWarning($"Unable to find selection path info for ({row}, {column})");
			}
			return rowFound;
		}

		/// <summary>
		/// The lookup's tuple is read by position: its third and second elements become the
		/// category and the part.
		/// </summary>
		public SelectionPath GetSelectionPathForRuleFlagPropValue(int row, int column)
		{
			(string layout, string part, string userCat)? result = _rowsToRuleFlagPropsLookup.GetInfo(row, column);
			return result.HasValue
				? SelectionPath.MakeForRuleFlagPropertyValue(result.Value.userCat, result.Value.part)
				: null;
		}

		/// <summary>
		/// Only rows in the category table are accepted; any other row throws ArgumentException.
		/// </summary>
		public SelectionPath GetSelectionPathForRuntimeCategoryTriggerProperty(int row)
		{
			if (!_rowsToCatIds.TryGetValue(row, out var info))
				throw new ArgumentException($"Category row {row} not found.", nameof(row));

			return AdapterIds.MakeRuntimeCatTriggerSelectionPath(info.catId);
		}

		/// <summary>
		/// A new SelectionPath is built on every call.
		/// </summary>
		public SelectionPath GetSelectionPathForParentConfigTriggerProperty() => new SelectionPath("MPC", 1, PARENT_CONFIG_TRIGGER_PROP_ID);

		public string GetRuleFormulaId(int row) => _rowsToRuleFormulas.TryGetValue(row, out var result) ? result : null;

		public IEnumerable<string> GetRuleFlagOptionIds() => _ruleFlagOptionIds;
		public IEnumerable<string> GetRuleFlagOptionIds(UserCategory category) => _rowsToRuleFlagPropsLookup.GetOptionIdsForCategory(category);

		public IEnumerable<(int row, int column, object initializer)> GetRuleFlagPropInitValues() => _ruleFlagPropInitValues;

		public IEnumerable<(int row, RuleFlagRowInfo rowInfo)> GetRuleFlagPropertyRowInfos() => _rowsToRuleFlagPropsLookup.GetInfos();
		/// <summary>
		/// Returns the same lookup result as GetSelectionPathForRuleFlagPropValue, with the tuple
		/// elements named differently.
		/// </summary>
		public (string categoryId, string propId, string runtimeId)? GetRuleFlagPropertyInfo(int row, int column)
		{
			return _rowsToRuleFlagPropsLookup.GetInfo(row, column);
		}

		public IEnumerable<string> GetRuntimeCategories() => _runtimeCatIds;

		/// <summary>
		/// The out tuple's second element is the stored trigger flag.
		/// </summary>
		public bool IsCategoryRow(int row, out (string catId, bool hasFormula) catInfo) => _rowsToCatIds.TryGetValue(row, out catInfo);
		public bool IsCategoryFormulaRow(int row) => _runtimeCatFormulaRows.Contains(row);

		/// <summary>
		/// Picks the last entry, in enumeration order, whose row is at or before the given row.
		/// With categories at rows 10 and 40, row 25 gives row 10's id, but only if the table
		/// enumerates in ascending row order. Row 5 throws InvalidOperationException because no
		/// entry qualifies.
		/// </summary>
		public string FindCategoryIdContainingRow(int propSheetRow) => _rowsToCatIds.Last(kvp => kvp.Key <= propSheetRow).Value.catId;

		/// <summary>
		/// Rule-flag formulas are recognised by the "_RF_" prefix. The match is case-sensitive and
		/// culture-sensitive. Their ids name an option ("_RF_" + option id), so they are the ids
		/// matched by options.
		/// </summary>
		public IEnumerable<string> GetRuleFormulas(bool selectNotOnlyThoseIdsMatchedByOptions = false) => _rowsToRuleFormulas.Values.Where(r => selectNotOnlyThoseIdsMatchedByOptions || !r.StartsWith("_RF_"));

		/// <summary>
		/// Grouping matches category keys exactly, while the resulting dictionaries compare keys
		/// case-insensitively.
		/// </summary>
		private CaseInsensitiveDictionary<CaseInsensitiveDictionary<int>> buildCategoryPropertiesToRows(IDictionary<int, PropertyReference> rowsToPropertyReferences) =>
			rowsToPropertyReferences.GroupBy(e => e.Value.CategoryKey).ToCaseInsensitiveDictionary(
				g => g.Key, g => g.ToCaseInsensitiveDictionary(p => p.Value.PropertyKey, p => p.Key));

		/// <summary>
		/// Pairs each category with the Extremes of its property row numbers, exposed as (from,
		/// to).
		/// </summary>
		private CaseInsensitiveDictionary<(int from, int to)> buildCategoryPropertyRowRanges(IDictionary<int, PropertyReference> rowsToPropertyReferences)
			=> rowsToPropertyReferences.GroupBy(e => e.Value.CategoryKey).ToCaseInsensitiveDictionary(
				g => g.Key, g => g.Select(x => x.Key).Extremes());

		private static IEnumerable<PropertyReference> getCalculatedProps(
			IDictionary<int, long> rowFlags,
			IDictionary<int, PropertyReference> rowsToPropertyReferences) =>
				getCalculatedProps_fromPropSheetRows(rowFlags, rowsToPropertyReferences);

		/// <summary>
		/// Selects non-category rows whose flags count as calculated. Every selected row must have
		/// a property reference, or the indexer throws.
		/// </summary>
		private static IEnumerable<PropertyReference> getCalculatedProps_fromPropSheetRows(
			IDictionary<int, long> rowFlags,
			IDictionary<int, PropertyReference> rowsToPropertyReferences) =>
			rowFlags
				.Where(f => !IsCategory(f.Value) && InterpretFlagsAsCalculated(f.Value))
				.Select(f => rowsToPropertyReferences[f.Key]);

		private static IEnumerable<PropertyReference> getSpecialCalculatedProps(
			IDictionary<int, long> rowFlags,
			IDictionary<int, PropertyReference> rowsToPropertyReferences) =>
				getCalculatedProps_notifyEvalInner(rowFlags, rowsToPropertyReferences);

		/// <summary>
		/// Selects rows that have both the local-calculation bit and the row-alias bit set. The
		/// property of each is then replaced using AdapterIds.MakeNotifyEvalSidePropId.
		/// </summary>
		private static IEnumerable<PropertyReference> getCalculatedProps_notifyEvalInner(
			IDictionary<int, long> flags,
			IDictionary<int, PropertyReference> rowsToPropertyReferences) =>
				flags.Where(f => IsNotifyEvalProperty(f.Value)).Select(f => rowsToPropertyReferences[f.Key].ChangeProperty(AdapterIds.MakeNotifyEvalSidePropId));

		/// <summary>
		/// Returns the first type bit found, or 0 if none is set. For example, flags 6 (category
		/// and property bits) give 2.
		/// </summary>
		internal static long GetTypeFromFlags(long flags) =>
			new[] { CR_TYPE_CATEGORY, CR_TYPE_PROPERTY, CR_TYPE_RUNTIME_LIST }.FirstOrDefault(typeFlag => flags.IsSet(typeFlag));

		/// <summary>
		/// Tests only bit 21; the runtime-category bit plays no part here.
		/// </summary>
		internal static bool IsCategory(long flags) => flags.IsSet(CR_FLAGS_CATEGORY);

		internal static bool IsNotifyEvalProperty(long flags) =>
			flags.IsSet(CR_FLAGS_CALC_PROP_LOCAL) && flags.IsSet(CR_FLAGS_PROPSHEET_ROW_ALIAS);

		/// <summary>
		/// Unlike IsDynamicQuery, this requires the category bit as well as bit 31.
		/// </summary>
		internal static bool IsRuntimeCategory(long flags) => flags.IsSet(CR_FLAGS_CATEGORY) && flags.IsSet(CR_FLAGS_RUNTIME_CATEGORY);

		internal static bool IsCategoryWithCatStateFormula(long flags) => flags.IsSet(CR_FLAGS_CATEGORY) && flags.IsSet(CR_FLAGS_CATEGORY_STATE_FORMULA);

		/// <summary>
		/// Bit 19 counts whether or not the local-calculation bit is set, but the other three tests
		/// require it to be clear. So flags with bits 44 and 26 and without bit 19 are not treated
		/// as calculated.
		/// </summary>
		internal static bool InterpretFlagsAsCalculated(long flags) =>
			flagIsSet(flags, CR_FLAGS_CALCULATED) ||
			IsPropStateFormula(flags) ||
			IsErrorFormula(flags) ||
			IsDynamicQuery(flags);

		internal static bool IsPropStateFormula(long flags) =>
			!flags.IsSet(CR_FLAGS_CALC_PROP_LOCAL) &&
			flags.IsSet(CR_FLAGS_PROPERTY_STATE_FORMULA);

		internal static bool IsErrorFormula(long flags) =>
			!flags.IsSet(CR_FLAGS_CALC_PROP_LOCAL) &&
			flags.IsSet(CR_FLAGS_ERROR_FORMULA);

		/// <summary>
		/// Needs only bit 31 with bit 44 clear; the category bit is not checked.
		/// </summary>
		internal static bool IsDynamicQuery(long flags) =>
			!flags.IsSet(CR_FLAGS_CALC_PROP_LOCAL) &&
			flags.IsSet(CR_FLAGS_RUNTIME_CATEGORY);

		/// <summary>
		/// As with the state-formula and error tests, a set local-calculation bit makes this false.
		/// </summary>
		internal static bool IsChildConfigTrigger(long flags) =>
			!flags.IsSet(CR_FLAGS_CALC_PROP_LOCAL) &&
			flags.IsSet(CR_FLAGS_CHILD_CONFIG_TRIGGER);

		/// <summary>
		/// Forwards directly to IsSet.
		/// </summary>
		private static bool flagIsSet(long flags, long testFlag) => flags.IsSet(testFlag);
	}
}
