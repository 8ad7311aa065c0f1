/*
 * Maps spreadsheet row numbers to rule-flag data: each row holds a category id, a property id and
 * an array of option ids indexed by column. Lookups by row, by row and column, or by category with
 * the "SalesCode" property all read this one dictionary. Most lookups return null for an unknown
 * row.
 */
#nullable enable

using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Diagnostics;

namespace Renlerio.MPC.Common.CalcEngine
{
    internal sealed class RuleFlagPropRowsLookup
    {
        private readonly Dictionary<int, RuleFlagRowInfo> _infosByRow = new Dictionary<int, RuleFlagRowInfo>();

        public void Add(int row, string? catId, string? propId, string[] ruleFlagOptionIds)
        {
            // Adding to a row that already exists replaces its earlier info.
            _infosByRow[row] = new RuleFlagRowInfo(catId, propId, ruleFlagOptionIds);
        }

        public IEnumerable<(int row, RuleFlagRowInfo info)> GetInfos() =>
            _infosByRow.Select(kvp => (kvp.Key, kvp.Value));

        /// <summary>
        /// Returns null when the row is unknown or the column lies past the row's option ids.
        /// </summary>
        public (string? catId, string? propId, string? optId)? GetInfo(int row, int column)
        {
            if (!_infosByRow.TryGetValue(row, out var value))
                return null;

            return value.GetInfoForColumn(column);
        }

        public string? GetPropertyIdForRuleFlagRow(int row)
        {
            if (!_infosByRow.TryGetValue(row, out var value))
                return null;

            return value.PropId;
        }
        public string? GetOptionIdForColumn(int row, int column)
        {
            if (!_infosByRow.TryGetValue(row, out var value))
                return null;

            return value.GetInfoForColumn(column)?.optId;
        }

        private (int row, RuleFlagRowInfo info) getSalesCodeInfoForRuleFlagProp(string catId)
        {
            // With no match this yields the default tuple: row 0 and a null info.
            return getRuleFlagRowInfosForCat(catId).FirstOrDefault(i => i.info.PropId.AreEqual("SalesCode"));
        }

        private IEnumerable<(int row, RuleFlagRowInfo info)> getRuleFlagRowInfosForCat(string catId)
        {
            return _infosByRow.Where(i => i.Value.CatId.AreEqual(catId)).Select(i => (i.Key, i.Value));
        }

        /// <summary>
        /// Unlike the other row lookups, this indexer throws KeyNotFoundException for an unknown
        /// row instead of returning null.
        /// </summary>
        public string? GetCatIdForRuleFlagRow(int row) => _infosByRow[row].CatId;

        /// <summary>
        /// Returns the option ids of the first row whose category matches and whose property is
        /// "SalesCode", or null when no row qualifies.
        /// </summary>
        public IEnumerable<string?>? GetOptionIdsForCategory(UserCategory category) =>
            _infosByRow.Values.FirstOrDefault(v => v.CatId.AreEqual(category.Id) && v.PropId.AreEqual("SalesCode"))?.GetOptionIds();
    }

    public sealed class RuleFlagRowInfo
    {
        private readonly string?[] _propInfos_optId;

        public RuleFlagRowInfo(string? catId, string? propId, string?[] propInfos_optId)
        {
            CatId = catId;
            PropId = propId;
            // The array is kept by reference, so later changes to it by the caller show up here.
            _propInfos_optId = propInfos_optId;
        }
        public string? CatId { get; }
        public string? PropId { get; }

        /// <summary>
        /// Hands out the stored array itself, so a caller that casts it back can change this row's
        /// option ids.
        /// </summary>
        public IEnumerable<string?> GetOptionIds() => _propInfos_optId;
        /// <summary>
        /// With option ids ["A","B"], column 1 gives (CatId, PropId, "B") and column 2 gives null.
        /// </summary>
        public (string? catId, string? propId, string? optId)? GetInfoForColumn(int column)
        {
            if (column >= _propInfos_optId.Length)
                return null;

            return (CatId, PropId, _propInfos_optId[column]);
        }
    }
    /// <summary>
    /// The debugger shows only the category id for each instance.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{" + nameof(CategoryId) + "}")]
    internal sealed class RuleFlagCategoryInfo
    {
        public string? CategoryId { get; set; }
        public string? FormulaId { get; set; }
        public List<string?>? OptionIds { get; set; }
    }
}
