/*
 * Reads a property sheet grid and turns its contents into a ConfigData. The grid is laid out as
 * category header rows followed by property rows, and flag bits on each row mark what kind of row
 * it is. The enumerators walk from CategoryTop to CategoryBottom and give each property row to the
 * nearest category row above it. A category's selections are the columns of its SalesCode row.
 * Rule-flag values sit in rows shifted away from their property rows by a per-category
 * RuleFlagOffset. GetAsConfigData drives these lazy iterators, and it raises the caller's flag for
 * the whole read and lowers it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.CalcEngine;
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Values;
using Renlerio.Common;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.RuntimeExtensibility.Plugin;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.CalcEngine
{

    internal static class Extensions
    {
        #region PropertyReference helpers

        /// <summary>
        /// Only the property key is tested, through AdapterIds; the category key plays no part.
        /// </summary>
        public static bool IsPropStatePropRef(this PropertyReference propRef)
        {
            return AdapterIds.IsPropStatePropId(propRef.PropertyKey);
        }

        /// <summary>
        /// Builds a new reference in the same category with the key converted by AdapterIds;
        /// propRef itself is not modified.
        /// </summary>
        public static PropertyReference ToPropStatePropRef(this PropertyReference propRef)
        {
            return new PropertyReference(propRef.CategoryKey, AdapterIds.MakePropStatePropId(propRef.PropertyKey));
        }

        #endregion

        public static bool HasProperty(this MasterCategory cat, string propId)
        {
            // Scans the category's properties one by one and stops at the first id match; a
            // category with no properties gives false.
            return cat.EnumProperties().Any(prop => prop.Id.AreEqual(propId));
        }

    }

    internal static class PropSheetUtil2
    {
        /// <summary>
        /// Bit masks tested against each row's flags through HasFlag, HasAnyFlag or IsFlagSet.
        /// </summary>
        private const long CategoryRowFlag = 2097152L;
        private const long RunTimeRowFlag = 2147483648L;
        private const long PropertyRowFlag = 17592186044416L;
        private const long RuleFlagAffectedFlag = 1073741824L;
        /// <summary>
        /// Property ids looked up in the sheet: RuleFlagPropId marks categories that carry a
        /// rule-flag property, and the SalesCode row holds each selection's id.
        /// </summary>
        private const string RuleFlagPropId = "RuleFlag";
        private const string SalesCodePropId = "SalesCode";

        #region Rule Flag handling

        /// <summary>
        /// Gets the option sales codes that are effected by rule flagged properties defined in the PropSheet.
        /// </summary>
        public static IEnumerable<string> GetRuleFlagOptionIds(MasterCategoryOptionInfo masterCategoryOptionInfo, PropSheetFarPoint propSheet, string catId)
        {
            // Ids are matched with ==, which is an exact, case-sensitive comparison.
            var cat = masterCategoryOptionInfo.EnumCategories().FirstOrDefault(c => c.Id == catId);
            if (cat == null) throw new Exception($"Unable to find category '{catId}' in MasterCategoryOptionInfo.");
            // This is an iterator, so both throws happen on the first MoveNext and not when the
            // method is called. A zero offset is treated as missing rule-flag data.
            if (cat.PropSheetInfo.RuleFlagOffset == 0) throw new InvalidOperationException($"Unable to find rule flag information for category '{catId}'.");
            // For example, OptionRow 40 with RuleFlagOffset 200 reads option ids from row 240.
            var row = cat.PropSheetInfo.OptionRow + cat.PropSheetInfo.RuleFlagOffset;

            for (int col = 0; col < propSheet.GetColumnCount(); col++)
            {
                // The `as string` cast turns both empty and non-string cells into null, so either
                // one ends the sequence.
                var value = propSheet.GetCellValueDirect(row, col) as string;
                if (value == null) yield break;
                yield return value;
            }
        }

        /// <summary>
        /// Collects the id of every category that has a RuleFlag property row beneath it.
        /// </summary>
        private static HashSet<string> getRuleFlagCatIds(PropSheet propSheet)
        {
            var ruleFlagCatIds = new HashSet<string>();

            string curCatId = null;
            for (int r = propSheet.CategoryTop; r <= propSheet.CategoryBottom; r++)
            {
                if (propSheet.HasFlag(r, CategoryRowFlag))
                    curCatId = propSheet.GetCatId(r); // Start of new category

                // curCatId stays null until the first category row, so property rows above every
                // category are skipped.
                if (curCatId != null)
                {
                    if (propSheet.IsProperty(r) && propSheet.GetPropId(r) == RuleFlagPropId)
                        ruleFlagCatIds.Add(curCatId);
                }
            }

            return ruleFlagCatIds;
        }

        public static object[] GetRuleFlagRowPropValues(this PropSheetFarPoint propSheet, int row)
        {
            var values = new List<object>();
            int col = 0;
            object value;
            // Reads cells left to right until the first null cell or the last column; values keep
            // their types, and an empty first cell gives an empty array.
            while (col < propSheet.GetColumnCount() && (value = propSheet.GetCellValueDirect(row, col)) != null)
            {
                values.Add(value);
                col++;
            }
            return values.ToArray();
        }

        public static int GetRuleFlagPropertyValueRow(this PropSheetFarPoint propSheet, MasterCategory category, string propId)
        {
            var catPropRow = propSheet.GetCellRow(category.Id, propId);
            // For example, a property cell at row 12 in a category with offset 300 has its
            // rule-flag value at row 312.
            return catPropRowToRuleFlagPropRow(catPropRow, category.PropSheetInfo.RuleFlagOffset);
        }

        public static IEnumerable<(string catId, int catRow, bool isRuntimeCat)> EnumPropSheetCategories(this PropSheetFarPoint propSheet)
        {
            // Because of the complexity of the logic to find the selections for each
            // category + prop, and all of the PropSheet logic required to get them
            // efficiently, I'm going to try using iterators. Using them means that
            // each iteration is tested to see if the previous iteration *really* needs
            // to be processed before the next begins. The following code exhibits this,
            // as it enumerates the categories of the prop sheet.
            for (int r = propSheet.CategoryTop; r <= propSheet.CategoryBottom; r++)
            {
                // Rows that are not category rows are passed over; a category row also reports
                // whether it carries the runtime flag.
                if (propSheet.HasFlag(r, CategoryRowFlag))
                {
                    string catId = propSheet.GetCatId(r);
                    bool isRuntimeCat = propSheet.HasFlag(r, RunTimeRowFlag);
                    yield return (catId, r, isRuntimeCat);
                }
            }
        }

        public static IEnumerable<(int propRow, (int catRow, string catId), string propId)> EnumPropSheetProperties(this PropSheetFarPoint propSheet,
            long hasFlags = 0, long lacksFlags = 0)
        {
            string catId = null;
            // Until the first category row is reached, property rows are yielded with catRow -1
            // and a null catId.
            int catRow = -1;

            for (int r = propSheet.CategoryTop; r <= propSheet.CategoryBottom; r++)
            {
                if (propSheet.HasFlag(r, CategoryRowFlag))
                {
                    catId = propSheet.GetCatId(r);
                    catRow = r;
                }
                else if (propSheet.HasFlag(r, PropertyRowFlag | hasFlags) && !propSheet.HasAnyFlag(r, lacksFlags))
                    yield return (r, (catRow, catId), propSheet.GetPropId(r));
            }
        }

        public static IEnumerable<(int propRow, (int catRow, string catId), string propId)> EnumRuleFlagAffectedProperties(this PropSheetFarPoint propSheet)
        {
            return propSheet.EnumPropSheetProperties().Where(p => propSheet.HasFlag(p.propRow, RuleFlagAffectedFlag));
        }

        public static IEnumerable<((int catRow, int catSalesCodeRow, string catId) cat, IEnumerable<(int propRow, string propId)> props)> EnumPropSheetCategoriesWithProps(this PropSheetFarPoint propSheet)
        {
            // GroupBy keeps categories in the order of their first property row, and each category
            // appears once. The SalesCode row is looked up once per group and is -1 when the
            // category has none.
            return propSheet.EnumPropSheetProperties()
                    .GroupBy(prop => prop.Item2, prop => (prop.Item1, prop.Item3))
                    .Select(cat => ((cat.Key.catRow, FindSalesCodeRow(propSheet, cat.Key.catRow), cat.Key.catId), cat.AsEnumerable()));
        }

        public static IEnumerable<(int col, string selId)> EnumPropSheetSelectionsWithIds(this PropSheetFarPoint propSheet, (int catRow, int catSalesCodeRow, string catId) cat)
        {
            // This code enables methods above it to enumerate all of the selections
            // that exist behind a category without getting all of the
            // nested information for each of them. If we instead made a massive
            // collection which did include all the nested info, we would greatly increase
            // the upper bound of the memory taken on a busy system, since lots of users
            // are calling into the calc engine at the same time.
            for (int col = 3; col < propSheet.ColumnCount; col++)
            {
                var sel = GetSelection(propSheet, cat.catRow, cat.catSalesCodeRow, col);
                if (!sel.HasValue) yield break;
                yield return sel.Value;
            }
        }

        public static IEnumerable<(int colOrGroup, string formulaId)> EnumRuleFormulas(this PropSheetFarPoint propSheet)
        {
            for (int r = propSheet.FormulaTop; r <= propSheet.FormulaBottom; r++)
            {
                // The formula row number is carried as colOrGroup, and GetAsConfigData later
                // passes it to FormulaValue.
                yield return (r, propSheet.GetFormulaID(r));
            }
        }

        public static IEnumerable<(int catRow, string catId, int propRow, int rfPropRow, string propId)> EnumRuleFlagPropRows(this PropSheetFarPoint propSheet, Func<string, int?> getRuleFlagOffsetForCatFunc)
        {
            // The callback is asked once per rule-flag-affected property. Properties whose
            // category gets null are dropped; the others get rfPropRow = propRow + offset.
            return propSheet.EnumRuleFlagAffectedProperties()
                .Select(p => (p, offset: getRuleFlagOffsetForCatFunc(p.Item2.catId))).Where(a => a.offset.HasValue)
                .Select(a => (a.p.Item2.catRow, a.p.Item2.catId, a.p.propRow, catPropRowToRuleFlagPropRow(a.p.propRow, a.offset.Value), a.p.propId));
        }

        private static int catPropRowToRuleFlagPropRow(int catPropRow, int catRuleFlagOffset)
        {
            var result = catPropRow + catRuleFlagOffset;
            return result;
        }

        public static IEnumerable<(int col, string optId)> EnumRuleFlagOpts(this PropSheetFarPoint propSheet, int catRow, int catSalesCodeRow, int propRow, int rfPropRow)
        {
            // Stops at the first null cell in the rule-flag row, or at ColumnCount, where the
            // local reader returns null.
            for (int col = 0; getCellValueDirect(rfPropRow, col) != null; col++)
            {
                var optId = optIdEnumerator(rfPropRow, col);
                yield return (col, optId);
            }

            // The option id sits as far from rfRow as the SalesCode row sits from the property
            // row. For example, propRow 20, SalesCode row 15 and rfPropRow 320 give a delta of -5,
            // so the id is read from row 315. A non-string cell gives a null id, and that null is
            // still yielded.
            string optIdEnumerator(int rfRow, int rfCol)
            {
                // Get the required row delta in order to find the selection
                var rowDelta = catSalesCodeRow - propRow;

                // Find the row that has the selection this column is concered with
                var r = rfRow + rowDelta;
                return getCellValueDirect(r, rfCol) as string;
            }

            object getCellValueDirect(int r, int c)
            {
                return c >= propSheet.ColumnCount ? null : propSheet.GetCellValueDirect(r, c);
            }
        }

        public static (int col, string selId)? GetSelection(this PropSheetFarPoint propSheet, int catRow, int salesCodeRow, int col)
        {
            string selId = null;
            // Gives null when there is no SalesCode row (-1) or when the cell is null or its text
            // is empty; otherwise gives the column with the cell's text.
            if (salesCodeRow != -1) selId = propSheet.GetCellValueDirect(salesCodeRow, col)?.ToString();
            return string.IsNullOrEmpty(selId)
                ? null
                : ((int col, string selId)?)(col, selId);
        }

        public static int FindSalesCodeRow(this PropSheetFarPoint propSheet, int catRow)
        {
            bool found = false;
            int r = catRow + 1;
            // Walks down from the row below the category and stops at a SalesCode row, at the next
            // category row, or past CategoryBottom; -1 means no SalesCode row was found.
            while (!found && !propSheet.IsCategoryRow(r) && r <= propSheet.CategoryBottom)
            {
                found = propSheet.GetPropId(r).AreEqual(SalesCodePropId);
                if (!found) r++;
            }
            return found ? r : -1;
        }

        public static bool IsCategoryRow(this PropSheetFarPoint propSheet, int r)
        {
            return propSheet.HasFlag(r, CategoryRowFlag);
        }

        public static IEnumerable<int> GetRuleFlagCatPropRows(this PropSheetFarPoint propSheet, MasterCategory ruleFlagCategory)
        {
            for (int r = ruleFlagCategory.PropSheetInfo.TopRow; r <= ruleFlagCategory.PropSheetInfo.BottomRow; r++)
            {
                // Only rows inside the category's own TopRow..BottomRow range, inclusive, are
                // checked. The test uses the raw flags from GetFlags.
                if (IsFlagSet(propSheet.GetFlags(r), RuleFlagAffectedFlag))
                    yield return r;
            }
        }

        public static IEnumerable<string> GetRuleFlagCatOptionIds(this PropSheetFarPoint propSheet, MasterCategory ruleFlagCategory)
        {
            // Same row arithmetic as GetRuleFlagOptionIds, but the category is given directly and
            // a zero offset is not checked.
            var row = ruleFlagCategory.PropSheetInfo.OptionRow + ruleFlagCategory.PropSheetInfo.RuleFlagOffset;
            for (int col = 0; col < propSheet.GetColumnCount(); col++)
            {
                var optId = getCellValueDirect(row, col) as string;
                if (optId == null) yield break;
                yield return optId;
            }

            object getCellValueDirect(int r, int c)
            {
                return propSheet.GetCellValueDirect(r, c);
            }
        }

        public static bool IsFlagSet(long value, long flag)
        {
            // value is a local copy, so passing it by ref leaves the caller's variable as it was.
            return BitOp.IsSet(ref value, flag);
        }

        public static ConfigData GetAsConfigData(this PropSheetFarPoint propSheet, IUserCategoryOptionInfo categoryOptionInfo,  Action<bool> setFlagAction)
        {
            try
            {
                // The flag is set before any cell is read, and the finally block resets it even
                // when enumeration throws.
                setFlagAction(true);

                var config = new ConfigData();
                foreach (var (cat, props) in propSheet.EnumPropSheetCategoriesWithProps())
                {
                    // The selections are listed once per category and reused for every property
                    // row, so the SalesCode row is read once per category.
                    var selections = propSheet.EnumPropSheetSelectionsWithIds(cat).ToList();

                    foreach (var (propRow, propId) in props)
                    {
                        int curSel = 0;
                        foreach (var (col, selId) in selections)
                        {
                            // Incremented before use, so selection indexes start at 1 and count
                            // list positions, not columns: selections at columns 3, 4 and 5 become
                            // 1, 2 and 3.
                            curSel++;

                            var val = propSheet.GetCellValueDirect(propRow, col);
                            config.SetProperty(new SelectionPath(cat.catId, curSel, propId), val);
                        }
                    }
                }

                foreach (var f in propSheet.EnumRuleFormulas())
                {
                    var val = propSheet.FormulaValue(f.colOrGroup);
                    config.SetRuleFormula(SelectionPath.FromRuleFormula(f.formulaId), val);
                }

                // Only categories with HasRuleFlag get an entry, and ToDictionary throws if two
                // categories share an id.
                var ruleFlagOffsetPerCat = categoryOptionInfo.EnumCategories()
                        .Where(c => c.HasRuleFlag)
                        .ToDictionary(c => c.Id, c => c.PropSheetInfo.RuleFlagOffset);

                var ruleFlagPropRows = propSheet.EnumRuleFlagPropRows(c => {

                    if (ruleFlagOffsetPerCat.TryGetValue(c, out int offset)) return offset;
                    else
                    {
                        // Properties in categories without an entry are skipped after this
                        // warning. The lambda builds the message only if Spew writes it.
                        Spew.WriteLine(() => $"!!! WARNING !!!  ruleFlagOffsetPerCat contains no entry for '{c}'");
                        return null;
                    }
                });

                foreach (var f in ruleFlagPropRows)
                {
                    var (catRow, catId, propRow, rfPropRow, propId) = f;
                    var catSalesCodeRow = propSheet.FindSalesCodeRow(catRow); // Not available on Runtime categories
                    var selIds = propSheet.EnumRuleFlagOpts(catRow, catSalesCodeRow, propRow, rfPropRow); // No selections for RF props in Runtime categories

                    foreach (var s in selIds)
                    {
                        var (selCol, selId) = s;
                        // The value comes from the rule-flag row, in the same column the option id
                        // was read from, and it is keyed by option id and property id.
                        var val = propSheet.GetCellValueDirect(rfPropRow, selCol);
                        config.SetProperty(SelectionPath.MakeForRuleFlagPropertyValue(selId, propId), val);
                    }
                }

                return config;
            }
            finally
            {
                setFlagAction(false);
            }

        }


        #endregion

    }
}
