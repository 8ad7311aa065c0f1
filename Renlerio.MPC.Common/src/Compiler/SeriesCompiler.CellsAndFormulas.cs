/*
 * Builds the PropSheet grid from compiled series data and then rewrites its formulas.
 * defineCellNamesAndFormats walks the compile rows category by category. For each category it lays
 * out a category row, optional state rows and one property row per property, with helper rows
 * stacked under each property, and tags every row with flags. Later steps depend on that layout,
 * such as "targetRow + 1" for an override row. Those steps rewrite column-3 formulas by adding a
 * sales-code selection guard, clear-on-hide and NOTIFYEVAL wrappers, override redirection and
 * generated query lookups. Database helpers fill case-insensitive lookup dictionaries and reset
 * category columns, and detectCircularReferences reports each dependency cycle through OnNotify.
 */
using Renlerio.Common.AbstractDataTypes.Graphs;
using Renlerio.Common.AbstractDataTypes.Graphs.Algorithms;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.FormulaParsing.Checking;
using Renlerio.MPC.Common.StateManagement;
using FarPoint.Web.Spread;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using vl = FarPoint.Web.Spread.FormulaUtil.FormulaValueList;

namespace Renlerio.MPC.Common.Compiler
{
    /// <summary>
    /// Represents a class that stores series data in a PropSheet.
    /// </summary>
    public sealed partial class SeriesCompiler : CompilerBase
    {
        /// <summary>
        /// Runs FormulaChecker with a pass-through resolver built from typeData, and turns a failed
        /// check into an exception carrying the checker's message. formulaData must hold the
        /// "FormulaId" and "FormulaType" keys; a value that is not a string becomes null through
        /// the "as" casts.
        /// </summary>
        private void validateFormula(CaseInsensitiveDictionary<object> formulaData, string typeData, string formula, string catId)
        {
            var formulaId = formulaData["FormulaId"] as string;
            var formulaType = formulaData["FormulaType"] as string;

            // Written by the callback, so a later message replaces an earlier one. If the checker
            // fails without calling back, it stays null and the exception text ends right after
            // "failed. ".
            string checkFailMessage = null;

            IReferenceResolver refResolver = new PassthroughReferenceResolver(typeData);
            var resultOk = FormulaChecker.CheckFormula(formulaId, formula, formulaType, catId, refResolver, msg => { checkFailMessage = msg.ToString(); });

            if (!resultOk)
            {
                throw new Exception("Formula validation failed. " + checkFailMessage);
            }
        }

        /// <summary>
        /// Defines the cell names and formats.
        /// </summary>
        /// <param name="dvCompile">The <see cref="DataView" /> containing the data.</param>
        private int defineCellNamesAndFormats(DataView dvCompile)
        {
            // A category row is opened each time CatID differs from the previous row's CatID, so
            // dvCompile must be grouped by CatID; a category split into two runs gets two category
            // rows.
            string lastCatId = string.Empty;
            string activity = "Defining cell names and formats";
            // r is incremented before every write, so the first category row is CategoryTop + 1
            // and r always points at the last row used.
            int r = _fps.CategoryTop;
            int ruleFlagCount = 0;

            CaseInsensitiveDictionary<string> setRuleMap = null;

            // If the view is empty the loop does not run, no rows are laid out and 0 is returned.
            foreach (DataRow row in dvCompile.Cast<DataRowView>().Select(drv => drv.Row))
            {
                if ((string)row["CatID"] != lastCatId)
                {
                    r++;
                    lastCatId = (string)row["CatID"];
                    _fps.SetPropId(r, lastCatId);
                    _fps.AddFlag(r, flg.CatRow);

                    // The category row index is kept apart because r moves on to the state rows
                    // written below it.
                    var rCatRow = r;

                    // Layout example: a category with a state formula and a runtime list takes
                    // rows 5 (category), 6 (value state) and 7 (runtime source state), and its
                    // first property goes on row 8.
                    if (_catStateFormulaMap.TryGetValue(lastCatId, out CatStateFormulaData catStateFormulaData))
                    {
                        _fps.AddFlag(rCatRow, flg.ValueStateCat);

                        r++;
                        _fps.AddFlag(r, flg.OverrideState);
                        // The state row is typed N only when FormulaType is exactly "N"; any other
                        // type gives D.
                        _fps.AddFlag(r, catStateFormulaData.FormulaType == "N" ? flg.N : flg.D);
                    }

                    // Only the presence of the category is tested; the runtime list name is
                    // discarded.
                    if (_runtimeCategories.TryGetValue(lastCatId, out string _))
                    {
                        _fps.AddFlag(rCatRow, flg.DqSource);
                        r++;
                        _fps.AddFlag(r, flg.OverrideState);
                    }

                    // Loaded once per category and used below to decide AdvCalcProp for each of
                    // its properties.
                    setRuleMap = getSetRuleMap(lastCatId);
                }

                r++;
                string propId = (string)row["PropID"];
                activity = "Defining cell name and format for " + lastCatId + "." + propId;
                _fps.SetPropId(r, propId);
                _fps.SetPropRef(PropSheet.PropCode(lastCatId, propId), r);

                string typeData = (string)row["TypeData"];
                // The data type comes from the first character of TypeData: 'T' gives T, 'N' gives
                // N, and anything else gives D. An empty TypeData fails on the index.
                _fps.AddFlag(r, convToDataType(typeData[0]));

                _fps.AddFlag(r, flg.SetPropBehaviors);

                bool isMultiple = (bool)row["Multiple"];
                string propLevel = row["PropLevel"].ToString();

                if (isMultiple && propLevel == "S")
                    _fps.AddFlag(r, flg.ExpandOnDemand);

                // A row counts as static when Static is set or when it is hidden. Hide may come
                // back as a bool or as a number, and any nonzero number counts as hidden.
                bool isStatic;
                if ((bool)row["Static"])
                {
                    isStatic = true;
                }
                else
                {
                    var val = row["Hide"];
                    if (val is bool bval)
                        isStatic = bval;
                    else
                        isStatic = Convert.ToInt32(val) != 0;
                }

                if (isStatic)
                    _fps.AddFlag(r, flg.OverrideState);

                // The non-short-circuit & still reads and casts Show3Panel for static rows, so the
                // column must hold a bool on every row.
                bool isShow3Panel = !isStatic & (bool)row["Show3Panel"];

                if (isShow3Panel)
                    _fps.AddFlag(r, flg.ShowSetting);

                bool isPrintable = (bool)row["PrintIt"];

                if (!isPrintable)
                    _fps.AddFlag(r, flg.NotPrintable);

                bool isAttributeRequired = (bool)row["AttRequired"];

                if (isAttributeRequired)
                    _fps.AddFlag(r, flg.AttributeRequired);

                // Calculated properties qualify, and so do the two fixed PropIDs "ExtPrice" and
                // "OptionIndex" whatever their Calculated value.
                bool isIncrementalUpdateAllowed = (bool)row["Calculated"] || propId == "ExtPrice" || propId == "OptionIndex";

                if (isIncrementalUpdateAllowed)
                    _fps.AddFlag(r, flg.FormulaOnlyUpdate);

                // Static rows never get AdvCalcProp, either from here or from the set-rule map,
                // error formula, hide formula or dynamic source checks below.
                if (!isStatic && isIncrementalUpdateAllowed)
                    _fps.AddFlag(r, flg.AdvCalcProp);

                if (!isStatic && setRuleMap.ContainsKey(propId))
                    _fps.AddFlag(r, flg.AdvCalcProp);

                if ((bool)row["PromptOnChange"])
                    _fps.AddFlag(r, flg.PromptOnChange);

                if ((bool)row["ReInitOnLoad"])
                    _fps.AddFlag(r, flg.ReInitOnLoad);

                if ((bool)row["RuntimeOnly"])
                    _fps.AddFlag(r, flg.RuntimeOnly);

                // Overridable is read only for incremental-update rows; for all other rows the
                // override is 0, so no override row is allocated. When it is read, the column must
                // hold an int.
                var clientOverride = (OverrideFlags)(isIncrementalUpdateAllowed ? (int)row["Overridable"] : 0);

                // PublishReadOnly follows the Static column alone, unlike isStatic, which also
                // counts hidden rows.
                if ((bool)row["Static"])
                    _fps.AddFlag(r, flg.PublishReadOnly);

                var nullability = (PropertyNullability)(short)row["Nullability"];

                if (PropertyNullability.BlankIsNull == nullability)
                    _fps.AddFlag(r, flg.BlankIsNull);

                if ((string)row["ModelSpecific"] == "P")
                    _fps.AddFlag(r, flg.ModelSpecific);

                // Only "Number" properties have their format traced through property references
                // and checked for date or time formats.
                if (StringExt.AreEqual(typeData, "Number"))
                {
                    var f = row.IsNull("Format") ? string.Empty : row["Format"].ToString();
                    var fd = row.IsNull("FormatDescriptor") ? string.Empty : row["FormatDescriptor"].ToString();

                    (f, fd) = traceFormat(f, fd);

                    _fps.UpdateFlagsForDateTimeFormat(r, f, fd);
                }

                switch (propId)
                {
                    case "RuleFlag":
                        // Adds the number of distinct options in this category to the total, with
                        // one query for each RuleFlag row met.
                        ruleFlagCount += _db.GetValue<int>("SELECT COUNT(*) FROM ( SELECT DISTINCT o.OptionID " +
                                                 "FROM CT_ModelOption mo INNER JOIN CT_Option o ON mo.PublishSetID = o.PublishSetID AND mo.OptionID = o.OptionID " +
                                                 "WHERE o.PublishSetID = @publishSetID AND mo.SeriesID = @seriesID AND o.CatID = @catID ) x", 0,
                            _db.Param("@publishSetID", null), _db.Param("@seriesID", null), _db.Param("@catID", lastCatId));
                        break;
                    case "ChildSeriesModelList":
                        _fps.AddFlag(r, flg.IgnorePropertyChange);
                        break;
                }

                // offset counts the helper rows stacked directly under the property row, in this
                // order: override, error state, hide state, dynamic source, trigger. Each helper
                // is written at r + 1 + offset before offset grows.
                int offset = 0;

                if (clientOverride != 0)
                {
                    _fps.AddFlag(r, flg.OverrideFormula);
                    if (clientOverride.HasFlag(OverrideFlags.AsList))
                    {
                        _fps.AddFlag(r, flg.OverrideAsList);
                    }
                    // The override state row keeps the property's own data type, so the overridden
                    // value is evaluated like the original.
                    _fps.AddFlag(r + 1 + offset, convToDataType(typeData[0]) | flg.OverrideState);
                    offset++;
                }

                // Error-state and hidden-state helper rows exist only for non-static properties.
                if (!isStatic)
                {
                    if (!row.IsNull("ErrorFormula"))
                    {
                        _fps.AddFlag(r, flg.ErrorStateFormula);
                        _fps.AddFlag(r, flg.AdvCalcProp);
                        // The error-state row is always typed D, whatever the property's type.
                        _fps.AddFlag(r + 1 + offset, flg.ErrorStateFormula | flg.OverrideState | flg.D);
                        offset++;
                    }

                    if (!row.IsNull("HideFormula"))
                    {
                        _fps.AddFlag(r, flg.HiddenStateFormula);
                        _fps.AddFlag(r, flg.AdvCalcProp);
                        _fps.AddFlag(r + 1 + offset, flg.HiddenStateFormula | flg.OverrideState);
                        offset++;

                        // ClearOnHide is read only when a hide formula exists, because clearing
                        // needs the hidden-state row just allocated.
                        if ((bool)row["ClearOnHide"]) _fps.AddFlag(r, flg.ClearOnHide);
                    }
                }

                // A dynamic source row is added only when V1 names a runtime list already
                // collected in _runtimeLists, or a query in _queries. A source that is not
                // collected gets no helper row.
                if (("List" == (string)row["Source"] && _runtimeLists.ContainsKey(row["V1"].ToString()))
                    || ("Query" == (string)row["Source"] && _queries.ContainsKey(row["V1"].ToString())))
                {
                    _fps.AddFlag(r, flg.DqSource);
                    if (!isStatic)
                        _fps.AddFlag(r, flg.AdvCalcProp);
                    _fps.AddFlag(r + 1 + offset, flg.DqSource | flg.OverrideState);
                    offset++;
                }

                if ("ChildSeriesModelList" == propId)
                {
                    _fps.AddFlag(r, flg.ValueTrigger);
                    _fps.AddFlag(r + 1 + offset, flg.ValueTrigger | flg.OverrideState);
                    // The trigger helper row is marked with the info text "TRIGGER".
                    _fps.AddInfo(r + 1 + offset, "TRIGGER");
                    offset++;
                }

                // Skips past the helper rows. Example: a non-static property on row 10 with an
                // override, an ErrorFormula and a List source fills rows 11, 12 and 13, and the
                // next property lands on row 14.
                r += offset;
            }

            return ruleFlagCount;
        }

        /// <summary>
        /// Moves the target's column-3 formula down to its override state row, then points the
        /// target at that row's D cell. "D$" + (targetRow + 2) is the 1-based A1 address of 0-based
        /// row targetRow + 1. Example: targetRow 10 moves its formula to row 11 and gets the
        /// formula "D$12". The read must come before the overwrite.
        /// </summary>
        private void setupOverridableFormulaRows(int targetRow, HashSet<int> overridableRows)
        {
            overridableRows.Add(targetRow);
            _fps.SetFormula(targetRow + 1, _fps.GetFormula(targetRow, 3));

            string valueStateRef = "D$" + (targetRow + 2);
            _fps.SetFormula(targetRow, valueStateRef);
        }

        /// <summary>
        /// Maps a TypeData initial to a row data-type flag; any character other than 'T' or 'N'
        /// falls back to D.
        /// </summary>
        private long convToDataType(char dataType)
        {
            if (dataType == 'T') return flg.T;
            else if (dataType == 'N') return flg.N;
            else return flg.D;
        }

        /// <summary>
        /// Builds a QUERYVALUE lookup for a mapped target row from the dynamic query row tied to
        /// the source row. The query row's column C holds the criteria and its column D holds the
        /// result, both written as 1-based A1 references. Example: mapping Id "Price", query row 40
        /// and a Number target with BlankIsNull give QUERYVALUENUM($C$41, "Price", D41, 1).
        /// </summary>
        private void generateAndAssignFormula(int targetRow, ListColumnMapping mapping, int row, string catId, string typeData, bool forceWrap = false)
        {
            // Ids that parse as an int are written bare and all other ids are quoted, so 3 stays 3
            // and Price becomes "Price".
            var sourceId = int.TryParse(mapping.Id, out int id) ? mapping.Id : "\"" + mapping.Id + "\"";
            var sourceRow = _fps.GetRowForDynamicQuery(row);
            var targetDataType = _fps.GetPropDataType(targetRow);

            // A query row of 0 or less means no query row exists, and the target gets its type's
            // blank value instead.
            if (sourceRow > 0)
            {
                string criteriaRowReference = "$C$" + (sourceRow + 1);
                string resultRowReference = "D" + (sourceRow + 1);

                string functionName;
                switch (targetDataType)
                {
                    case "Boolean":
                        functionName = "QUERYVALUEBOOL";
                        break;
                    case "Number":
                        functionName = "QUERYVALUENUM";
                        break;
                    default:
                        functionName = "QUERYVALUETEXT";
                        break;
                }

                string codeFormula = string.Format("{0}({1}, {2}, {3}, {4})", functionName, criteriaRowReference, sourceId, resultRowReference, (_fps.HasFlag(targetRow, flg.BlankIsNull)) ? 1 : 0);

                compileFormula(catId, codeFormula, null, targetRow, 3);
            }
            else compileFormula(catId, getBlankValue(typeData), null, targetRow, 3);

            // The guard is applied when the target sits above the source row or when the caller
            // forces it. It is built from the column-3 formula just compiled.
            if (targetRow < row | forceWrap)
                _fps.SetFormula(targetRow, wrapFormulaBasedOnSelection(targetRow, catId, targetDataType));
        }

        /// <summary>
        /// Sets the column mappings.
        /// </summary>
        private void setColumnMappings()
        {
            // For each query or list mapping context, resolves each mapping's target formula text
            // to a row in its category and assigns a generated lookup formula there.
            foreach (var ctx in _mappingContext)
            {
                string source = ctx.ObjectId;

                foreach (ListColumnMappingForPropSheet colMapping in ctx.ColumnMappings)
                {
                    string cat = colMapping.CatId;

                    var targetFormula = colMapping.Target?.GetFormulaText();
                    var targetRow = string.IsNullOrEmpty(targetFormula) ? 0 : _fps.GetCellRow(cat, targetFormula);

                    if (0 == targetRow)
                    {
                        /// One reason we would see 0 for this is that the category is not part of the runtime and will not have
                        /// any data pushed to it.
                        continue;
                    }

                    // Only rows that carry SrcField or SrcQuery take a generated formula, and all
                    // others are logged as invalid and skipped.
                    if (_fps.HasFlag(targetRow, PropSheetFlag.SrcField) || _fps.HasFlag(targetRow, PropSheetFlag.SrcQuery))
                    {
                        // An overridable target keeps its lookup on the override state row
                        // directly below, the row that defineCellNamesAndFormats allocated first
                        // after the property row.
                        if (_fps.HasFlag(targetRow, flg.OverrideFormula))
                        {
                            targetRow++;
                        }

                        // forceWrap is true here, so every mapped formula gets the sales-code
                        // guard whatever the row order.
                        generateAndAssignFormula(targetRow, colMapping, colMapping.Row, cat, colMapping.TypeData, true);
                    }
                    else
                    {
                        string msg =
                            $"Invalid column mapping detected and will be ignored:" +
                            $"\r\nSeries:       {_seriesId.SeriesId}" +
                            $"\r\nCategory:     {cat}" +
                            $"\r\nQuery / List: {source}" +
                            $"\r\nTarget Prop:  {_fps.GetPropId(targetRow)}";
                        Log.WriteWarning(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Sets each flag when the formula mentions the matching system property in the form
        /// "[MPC.Name]". Because the flags are ref and never reset, calling this over many formulas
        /// gathers usage across all of them. ConfigModifiedOn and ConfigUpdatedOn feed
        /// usesModifiedOn and usesUpdatedOn.
        /// </summary>
        private static void checkUsage_SysProps(string value, ref bool usesLoadComplete, ref bool usesHasErrors, ref bool usesIsBaseModel, ref bool usesModifiedOn, ref bool usesUpdatedOn, ref bool usesIsDraft)
        {
            checkUsage_SysProp(value, "LoadComplete", ref usesLoadComplete);
            checkUsage_SysProp(value, "HasErrors", ref usesHasErrors);
            checkUsage_SysProp(value, "IsBaseModel", ref usesIsBaseModel);
            checkUsage_SysProp(value, "ConfigModifiedOn", ref usesModifiedOn);
            checkUsage_SysProp(value, "ConfigUpdatedOn", ref usesUpdatedOn);
            checkUsage_SysProp(value, "IsDraft", ref usesIsDraft);
        }

        private static void checkUsage_SysProp(string formula, string propId, ref bool isUsed)
        {
            // Once a flag is true the search is skipped, so later formulas cannot clear it.
            if (isUsed) return;
            if (formula.Contains("[MPC." + propId + "]", true)) isUsed = true;
        }

        /// <summary>
        /// Nulls both compiled filter columns for one category, first in CT_Category and then in
        /// CT_SeriesCat for the given series. Nothing is done when the database is a design center
        /// database.
        /// </summary>
        private void clearCompiledFilterFormulas(int pubSetId, string catId, string seriesId)
        {
            if (_db.IsDesignCenterDb)
                return;

            _db.Execute("UPDATE CT_Category SET CompiledFilterFormula = NULL, CompiledGlobalFilterFormula = NULL WHERE PublishSetID = @publishSetID AND CatID = @catID",
                _db.Param("@publishSetID", pubSetId), _db.Param("@catID", catId));

            _db.Execute("UPDATE CT_SeriesCat SET CompiledFilterFormula = NULL, CompiledGlobalFilterFormula = NULL WHERE PublishSetID = @publishSetID AND CatID = @catID AND SeriesID = @seriesID",
                _db.Param("@publishSetID", pubSetId), _db.Param("@catID", catId), _db.Param("@seriesID", seriesId));
        }

        private string getBlankValue(string typeData)
        {
            // Exact, case-sensitive match: "Number" gives "0", "Boolean" gives BlankBoolean, and
            // any other type gives BlankText.
            return typeData == "Number" ? "0" : typeData == "Boolean" ? SeriesCompiler.BlankBoolean : SeriesCompiler.BlankText;
        }

        /// <summary>
        /// Recomputes IsConfigurable for the publish set. Every category is first reset to 0, then
        /// set to 1 for each category that has the ChildSeriesModelList property. The reset must
        /// run first, or categories that lost the property would stay at 1.
        /// </summary>
        private void setConfigurableCategories()
        {
            _db.Execute("UPDATE CT_Category SET IsConfigurable = 0 WHERE PublishSetID = @publishSetID",
                _db.Param("@publishSetID", null));

            VoidDataReaderCallback callback = dr =>
            {
                while (dr.Read())
                {
                    string catId = dr.GetString(0);
                    _db.Execute("UPDATE CT_Category SET IsConfigurable = 1 WHERE PublishSetID = @publishSetID AND CatID = @catID",
                        _db.Param("@publishSetID", null), _db.Param("@catID", catId));
                }
            };

            _db.GetData("SELECT c.CatID FROM CT_Category c INNER JOIN CT_CatProp cp ON c.PublishSetID = cp.PublishSetID AND c.CatID = cp.CatID" +
                " WHERE c.PublishSetID = @publishSetID AND cp.PropID = @propID", callback, _db.Param("@publishSetID", null), _db.Param("@propID", "ChildSeriesModelList"));
        }

        /// <summary>
        /// Reads row r's column-3 formula and wraps it in the sales-code selection guard.
        /// </summary>
        private string wrapFormulaBasedOnSelection(int r, string catId, string typeData)
        {
            string formulaText = _fps.Cells[r, 3].Formula;
            return wrapFormulaBasedOnSelection(catId, typeData, formulaText);
        }

        private string wrapFormulaBasedOnSelection(string catId, string typeData, string formulaText)
        {
            // The guard tests the D cell of the category's SalesCode row, with the 0-based row
            // turned into a 1-based A1 reference.
            string salesCodeFormulaRef = "D" + (_fps.GetCellRow(catId, "SalesCode") + 1);
            string blank = getBlankValue(typeData);

            if (string.IsNullOrWhiteSpace(formulaText)) formulaText = blank;

            // "DBLookup(" is 9 characters, so the substring keeps the arguments between it and the
            // last closing parenthesis. Example for a Number with SalesCode on row 5: DBLookup(a,
            // b) becomes IF( D6 = "", 0, DBLookupIF(NOT(D6 = ""), a, b, 0 ) ).
            if (formulaText.StartsWith("DBLookup("))
            {
                //wrap the DBLookup in a new function so we don't call it unless we have a code selection
                int lastParenPos = formulaText.LastIndexOf(')');
                formulaText = "DBLookupIF(NOT(" + salesCodeFormulaRef +
                    " = \"\"), " + formulaText.Substring(9, lastParenPos - 9) + ", " + blank + " )";
            }

            string finalFormula = "IF( " + salesCodeFormulaRef + " = \"\", " + blank + ", " + formulaText + " )";

            return finalFormula;
        }

        /// <summary>
        /// Turns a cell's literal value into formula text, based on the row's data-type flag.
        /// </summary>
        private string prepValueForFormula(long dataType, object value)
        {
            string result;
            // The test is true when dataType is RowPropertyDate, RowPropertyTime or
            // RowPropertyTimespanDays; those values are written as numbers, with dates turned into
            // OLE automation serial numbers.
            if (!(PropSheetFlag.RowPropertyDate != dataType && PropSheetFlag.RowPropertyTime != dataType) || PropSheetFlag.RowPropertyTimespanDays == dataType)
            {
                // Any value that is neither a double nor an int is cast to DateTime, so a
                // date-like row must hold one of these three types.
                if (value is double || value is int)
                {
                    var val = Convert.ToDouble(value);
                    // A value of exactly 0 is written as "0"; fractions such as 0.5 keep their
                    // value.
                    result = val == 0 ? "0" : val.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    result = ((DateTime)value).ToOADate().ToString(CultureInfo.InvariantCulture);
                }
            }
            else
            {
                // Text values are put in double quotes, with embedded double quotes replaced by
                // BlankText; other types use plain ToString.
                result = flg.T == dataType ? "\"" + value.ToString().Replace(@"""", BlankText) + "\"" : value.ToString();
            }
            return result;
        }

        /// <summary>
        /// Wraps row r so that it yields an empty value while the property is hidden, with the
        /// hidden test taken from the hide-state row in column 3. Example: formula X becomes
        /// IF(hiddenTest,empty,X). A row without a formula wraps its literal value, as converted by
        /// prepValueForFormula. BlankIsNull rows use NULL() as the empty value.
        /// </summary>
        private void rewriteForClearOnHide(int r, int hideFormulaRowForClear)
        {
            long dt = _fps.RowDataType(r);
            object emptyVal = _fps.HasFlag(r, flg.BlankIsNull) ? "NULL()" : _fps.GetEmptyValue(dt, true);
            FarPoint.Web.Spread.Cell c = _fps.Cells[r, 3];

            string isHiddenTestFormula = PropSheetUtil.MakeIsPropHiddenFormulaExpr(hideFormulaRowForClear, 3);

            _fps.SetFormula(r, (!string.IsNullOrEmpty(c.Formula))
                ? "IF(" + string.Join(",", new[] { isHiddenTestFormula, emptyVal.ToString(), c.Formula }) + ")"
                : "IF(" + string.Join(",", new[] { isHiddenTestFormula, emptyVal.ToString(), prepValueForFormula(dt, c.Value) }) + ")");
        }

        /// <summary>
        /// Wraps row r's formula, or its literal value when there is none, as NOTIFYEVAL("cat",
        /// "prop", COLUMN() - 1, expr), which passes the category, the property and the cell's
        /// column less one.
        /// </summary>
        private void rewriteForNotification(int r, string catId, string propId)
        {
            long dt = _fps.RowDataType(r);
            FarPoint.Web.Spread.Cell c = _fps.Cells[r, 3];

            _fps.SetFormula(r, (!string.IsNullOrEmpty(c.Formula))
                ? "NOTIFYEVAL(" + "\"" + catId + "\", " + "\"" + propId + "\", " + "COLUMN() - 1" + ", " + c.Formula + ")"
                : "NOTIFYEVAL(" + "\"" + catId + "\", " + "\"" + propId + "\", " + "COLUMN() - 1" + ", " + prepValueForFormula(dt, c.Value) + ")");
        }

        /// <summary>
        /// Adds the list flags that the behavior bits turn on; a bit that is clear adds nothing.
        /// </summary>
        private void setListBehaviorFlags(int r, int behavior)
        {
            if (GetListBehaviors(behavior, out bool retainPrevValue, out bool selectNoItem))
            {
                if (retainPrevValue) _fps.AddFlag(r, flg.ListRetainPrevVal);
                if (selectNoItem) _fps.AddFlag(r, flg.ListSelectNoItem);
            }
        }
        /// <summary>
        /// Bit 31 (the sign bit) means retain the previous value and bit 0 means select no item;
        /// the result is always true. Example: behavior 1 sets only selectNoItem, and int.MinValue
        /// | 1 sets both.
        /// </summary>
        internal static bool GetListBehaviors(int behavior, out bool retainPrevValue, out bool selectNoItem)
        {
            retainPrevValue = (behavior & 0x1 << 31) == 0x1 << 31;
            selectNoItem = (behavior & 1) == 1;
            return true;
        }

        /// <summary>
        /// Collects the SourceType 5 lists used by this series into a ListID-to-Source map. Three
        /// sources feed it: V1 of front-end List-sourced properties, the RuntimeList of its series
        /// categories, and the OverrideList of front-end properties whose Overridable is 2. UNION
        /// drops rows that are the same across the branches.
        /// </summary>
        private CaseInsensitiveDictionary<string> getUsedRuntimeLists()
        {
            string sql =
                "SELECT DISTINCT lm.ListID, lm.Source " +
                "FROM {SCHEMA}CV_Compile c " +
                "INNER JOIN {SCHEMA}CT_ListMaster lm ON c.PublishSetID = lm.PublishSetID AND c.V1 = lm.ListID " +
                "WHERE c.PublishSetID = @publishSetID AND c.SeriesID = @seriesID AND c.BackEnd = " + _db.FalseLiteral + " AND c.Source = 'List' AND lm.SourceType = 5" +
                " UNION " +
                "SELECT DISTINCT lm.ListID, lm.Source " +
                "FROM {SCHEMA}CT_SeriesCat sc " +
                "INNER JOIN {SCHEMA}CT_ListMaster lm ON sc.PublishSetID = lm.PublishSetID AND sc.RuntimeList = lm.ListID " +
                "WHERE sc.PublishSetID = @publishSetID AND sc.SeriesID = @seriesID AND lm.SourceType = 5" +
                " UNION " +
                "SELECT DISTINCT lm.ListID, lm.Source " +
                "FROM {SCHEMA}CV_Compile c " +
                "INNER JOIN {SCHEMA}CT_ListMaster lm ON c.PublishSetID = lm.PublishSetID AND c.OverrideList = lm.ListID " +
                "WHERE c.PublishSetID = @publishSetID AND c.SeriesID = @seriesID AND c.BackEnd = " + _db.FalseLiteral + " AND c.Overridable = 2 AND lm.SourceType = 5";

            return getDynamicQueryFormulas(sql);
        }

        /// <summary>
        /// Collects the queries named in V1 of front-end Query-sourced properties of this series,
        /// mapped from QueryID to Source.
        /// </summary>
        private CaseInsensitiveDictionary<string> getUsedQueries()
        {
            string sql =
                "SELECT DISTINCT qm.QueryID, qm.Source " +
                "FROM {SCHEMA}CV_Compile c " +
                "INNER JOIN {SCHEMA}CT_QueryMaster qm ON c.PublishSetID = qm.PublishSetID AND c.V1 = qm.QueryID " +
                "WHERE c.PublishSetID = @publishSetID AND c.SeriesID = @seriesID AND c.BackEnd = " + _db.FalseLiteral + " AND c.Source = 'Query'";

            return getDynamicQueryFormulas(sql);
        }

        /// <summary>
        /// Maps each CatID of the series to its runtime list name. Only categories whose
        /// RuntimeType and RuntimeList are both non-null and non-empty are included.
        /// </summary>
        private CaseInsensitiveDictionary<string> getRuntimeCategories()
        {
            var result = new CaseInsensitiveDictionary<string>();

            VoidDataReaderCallback callback = dr =>
            {
                while (dr.Read()) result.Add(dr.GetString(0), dr.GetString(1));
            };

            string sql =
                "SELECT sc.CatID, sc.RuntimeList FROM {SCHEMA}CT_SeriesCat sc WHERE sc.PublishSetID = @publishSetID AND sc.SeriesID = @seriesID" +
                " AND sc.RuntimeType IS NOT NULL AND sc.RuntimeList IS NOT NULL" +
                " AND sc.RuntimeType <> ''" +
                " AND sc.RuntimeList <> ''";

            _db.GetData(sql, callback, _db.Param("@publishSetID", null), _db.Param("@seriesID", null));

            return result;
        }

        private CaseInsensitiveDictionary<string> getDynamicQueryFormulas(string sql)
        {
            var result = new CaseInsensitiveDictionary<string>();

            VoidDataReaderCallback callback = dr =>
            {
                while (dr.Read()) result.Add(dr.GetString(0), dr.IsDBNull(1) ? null : dr.GetString(1));
            };

            _db.GetData(sql, callback, _db.Param("@publishSetID", null), _db.Param("@seriesID", null));

            return result;
        }

        private InfoContext retrieveListInfo(string listId)
        {
            // These defaults are returned unchanged when no CT_ListMaster row matches: no
            // dependency, behavior 0 and no column mappings.
            var result = new InfoContext { ObjectId = listId, DependsOn = null, Behavior = 0, ColumnMappings = new ListColumnMapping[0] };

            VoidDataReaderCallback<InfoContext> callback = (dr, c) =>
            {
                // Only the first matching row is read.
                if (dr.Read())
                {
                    c.DependsOn = dr.IsDBNull(0) ? null : dr.GetString(0);
                    c.Behavior = dr.GetInt32(1);
                    c.ColumnMappings = ListColumnMappings.FromStringForRuntime(dr.IsDBNull(2) ? null : dr.GetString(2)).ToList();
                }
            };

            _db.GetData("SELECT DependsOn, Behavior, ColumnMappings FROM {SCHEMA}CT_ListMaster WHERE PublishSetID = @publishSetID AND ListID = @listID", callback, result,
                _db.Param("@publishSetID", null), _db.Param("@listID", listId));

            return result;
        }

        /// <summary>
        /// Loads a query's column mappings, parsed together with the given row, category and type
        /// data. No match, or a null ColumnMappings value, leaves the empty default.
        /// </summary>
        private InfoContext getQueryInfoForColumnMappings(string queryId, int row, string catId, string typeData)
        {
            var result = new InfoContext { ObjectId = queryId, ColumnMappings = new ListColumnMapping[0] };

            VoidDataReaderCallback<InfoContext> callback = (dr, c) =>
            {
                if (dr.Read())
                    c.ColumnMappings = ListColumnMappings.FromStringForRuntimeForPropSheet(dr.IsDBNull(0) ? null : dr.GetString(0), row, catId, typeData).ToList();
            };

            _db.GetData("SELECT ColumnMappings FROM {SCHEMA}CT_QueryMaster WHERE PublishSetID = @publishSetID AND QueryID = @queryID", callback, result,
                _db.Param("@publishSetID", null), _db.Param("@queryID", queryId));

            return result;
        }

        /// <summary>
        /// Marks with TouchOnEnter every row that row r's column-3 formula reaches through D-column
        /// references, following references recursively. Row r itself is marked only when flagRow
        /// is true.
        /// </summary>
        private void traceRuleFlagArgs(int r, bool flagRow = false)
        {
            if (flagRow) _fps.AddFlag(r, flg.TouchOnEnter);

            string formula = _fps.Cells[r, 3].Formula;

            // Quoted string literals are removed first, so text such as "D5" inside a string is
            // not taken as a reference.
            Regex matchEnclosedText = new Regex("\\\"[^\\\"]*\\\"", RegexOptions.Singleline);
            formula = matchEnclosedText.Replace(formula, string.Empty);

            // Only plain references such as D12 match, and D12 gives 0-based row 11. A row-pinned
            // form such as D$12 does not match.
            Regex matchRow = new Regex("\\bD(?'ROW'\\d+)\\b", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);

            var matches = matchRow.Matches(formula);
            for (int i = 0; i < matches.Count; i++)
            {
                string foundRow = matches[i].Groups["ROW"].Value;
                int rowZeroed = int.Parse(foundRow) - 1;
                System.Diagnostics.Debug.WriteLine(rowZeroed);
                // Rows already marked are not revisited, which stops the recursion on formulas
                // that refer to each other.
                if (!_fps.HasFlag(rowZeroed, flg.TouchOnEnter))
                {
                    traceRuleFlagArgs(rowZeroed, true);
                }
            }
        }

        /// <summary>
        /// Resolves a format of the form "{PropertyReference: Prop}" to that property's own Format
        /// and FormatDescriptor, repeating while the result is itself a reference. Example:
        /// "{PropertyReference: Width}" looks up Width.
        /// </summary>
        private (string format, string formatDescriptor) traceFormat(string baseFormat, string baseFormatDescriptor)
        {
            var result = (format: baseFormat, formatDescriptor: baseFormatDescriptor);
            var referenceMarker = "{" + NamedNumberFormat.PropertyReference.ToString() + ": ";
            try
            {
                if (!string.IsNullOrEmpty(baseFormat) && baseFormat.StartsWith(referenceMarker))
                {
                    // Store text after marker, and eliminate closing marker.
                    var propToDereference = baseFormat.Substring(referenceMarker.Length, baseFormat.Length - (referenceMarker.Length + 1));
                    var query = "SELECT [Format], [FormatDescriptor] FROM CT_Property WHERE PropID = @propID";
                    var dict = _db.GetValues(query, _db.Param("@propID", propToDereference));
                    if (dict.ContainsKey("Format"))
                    {
                        result.format = (string)dict["Format"];
                        result.formatDescriptor = dict.ContainsKey("FormatDescriptor") ? (string)dict["FormatDescriptor"] : null;
                    }
                    else
                    {
                        result.format = null;
                        result.formatDescriptor = null;
                    }

                    /// Recurse until we find the correct format in case another 'PropertyReference' was found.
                    /// If dict had no "Format" then result.format == null, the next line is not called, and the
                    /// empty string is returned.
                    result = traceFormat(result.format, result.formatDescriptor);
                }
            }
            catch (Exception e)
            {
                // On any error the exception is logged and the result keeps the values last
                // assigned.
                Log.WriteException(e, "Error dereferencing property in format string: " + (baseFormat ?? "NULL"));
            }
            // A null format, such as from a property with no Format, comes back as an empty
            // string; the descriptor may still be null.
            result.format = result.format ?? string.Empty;

            return result;
        }

        /// <summary>
        /// Builds the cell dependency graph and reports each cycle a depth-first search finds as a
        /// warning. Rows flagged as actual calculation rows are left out of the report. The first
        /// vertex of each cycle path is skipped.
        /// </summary>
        private bool detectCircularReferences(PropSheet fps)
        {
            Graph<FarPoint.Web.Spread.Cell> graph = fps.BuildDependencyGraph();
            var dfs = new DepthFirstSearch<FarPoint.Web.Spread.Cell>(graph);
            dfs.PerformSearch();
            foreach (GraphPath<FarPoint.Web.Spread.Cell> path in dfs.Cycles)
            {
                var cycleRows = path.Vertexes.Skip(1).Select(v => v.Value.Row.Index).ToList();
                var applicableRowInfos = cycleRows.Select(fps.GetRowInfo).Where(x => !x.IsActualCalcRow).ToList();
                string msg = $"Circular reference detected {(path.Length == 1 ? "in" : "among")}:  {DelimitedString.Build(applicableRowInfos.Select(x => x.ToDisplayString()), ", ", default(NullEmptyTreatment))}";
                // Returns false at the first warning that OnNotify rejects, without reporting the
                // remaining cycles. Returns true when every warning is accepted, even if cycles
                // were found.
                if (!OnNotify(new CompilerMessageEventArgs(msg, CompilerMessageType.Warning) { ApplicableRowInfos = applicableRowInfos })) return false;
            }

            return true;
        }
    }
}
