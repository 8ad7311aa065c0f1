using Renlerio.CalcEngine;
using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using FarPoint.Excel;
using FarPoint.Web.Spread;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Newtonsoft.Json;
using Renlerio.RegexLib.WebConfig;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.Compiler
{
    public sealed partial class SeriesCompiler : CompilerBase
    {
        /// <summary>
        /// This is on by default, while DoFormulaValidation defaults to false.
        /// </summary>
        public bool DoCircularRefDetection { get; set; } = true;
        private const string RootTableName = "CV_Compile";
        private const int RuleIdListLength = 4000;
        private const int MaxLookupTableNameLength = 30;
        internal const string InternalFunctionPrefix = "INTERNAL";

        private PropSheetFarPoint _fps;
        private readonly SeriesIdentifier _seriesId;
        private readonly TranslationPropLookup _boolProps;
        private readonly DataConnectionInfo _exDb;
        private readonly CompilerDbHelper _db;
        private CaseInsensitiveDictionary<SeriesCompiler.CatStateFormulaData> _catStateFormulaMap;
        private CaseInsensitiveDictionary<string> _runtimeLists = null;
        private CaseInsensitiveDictionary<string> _queries = null;

        private CaseInsensitiveDictionary<string> _runtimeCategories = null;
        private readonly List<InfoContext> _mappingContext = new List<SeriesCompiler.InfoContext>();
        SeriesCompileResult _result = null;
        const string BlankNumber = "0";
        const string BlankText = "\"\"";
        const string BlankBoolean = "FALSE";

        int _deadlockRetryCount = 0;
        readonly CaseInsensitiveDictionary<FormulaRefInfo> _absFormulaRef = new CaseInsensitiveDictionary<FormulaRefInfo>();
        /// <summary>
        /// The helper and the boolean property lookup both get the same series and connection, so
        /// they read from one publish set.
        /// </summary>
        public SeriesCompiler(SeriesIdentifier seriesId, DataConnectionInfo exDb)
        {
            this._seriesId = seriesId;
            this._db = new CompilerDbHelper(seriesId, exDb);
            this._boolProps = new TranslationPropLookup(((PublishSetIdentifier)seriesId).PublishSetId, exDb);
            this._exDb = exDb;
        }

        /// <summary>
        /// This overload works through an MpcQuery, so _exDb is never set here and any code that
        /// reads it has to handle null.
        /// </summary>
        public SeriesCompiler(SeriesIdentifier seriesId, MpcQuery dcDb)
        {
            this._seriesId = seriesId;
            this._db = new CompilerDbHelper(seriesId, dcDb);
            // Unlike the other constructor, this one takes the publish set id from
            // GetEarlyPublishSetId rather than PublishSetId, and it leaves _exDb null.
            this._boolProps = new TranslationPropLookup(((PublishSetIdentifier)seriesId).GetEarlyPublishSetId(), dcDb);
            this._exDb = null;
        }

        /// <summary>
        /// System properties whose values are dates (NumberDateTimePropertyFormat in the property
        /// set): their rows are typed as date and time as well as number.
        /// </summary>
        private static readonly SystemProperty[] _dateSystemProperties =
        {
            SystemProperty.configcreatedon,
            SystemProperty.configmodifiedon,
            SystemProperty.configupdatedon,
            SystemProperty.configeffectiveon,
        };

        /// <summary>
        /// Compiles the series into a property sheet and writes it to fileName as a PropSheet file
        /// (a zip holding one "&lt;name&gt;.bin" entry). The sheet holds, from the top: the layout
        /// row, the system properties, the category blocks (CategoryTop to CategoryBottom), the
        /// global aggregate rows, the rule formulas (FormulaTop to FormulaBottom) and the rule flag
        /// blocks. The row positions of each category go to CT_SeriesCat, or, on a design
        /// database, into the result's PrecompiledDataPerCat. Progress, warnings and errors go out
        /// through Notify; a listener's cancel, or an error, ends the compile with Success false and
        /// no file written.
        /// </summary>
        public override CompileResult Compile(string fileName)
        {
            _result = new SeriesCompileResult();
            _mappingContext.Clear();
            _absFormulaRef.Clear();

            try
            {
                if (!OnNotify(new CompilerMessageEventArgs($"Compiling series {_seriesId.SeriesId}.", CompilerMessageType.Info))) return _result;

                // What the row layout depends on: category state formulas, the runtime lists and
                // queries the series uses, and its runtime categories.
                _catStateFormulaMap = getCategoryStateFormulaMap();
                _runtimeLists = getUsedRuntimeLists();
                _queries = getUsedQueries();
                _runtimeCategories = getRuntimeCategories();

                DataView dvCompile = getCompileView();
                var formulas = getSeriesFormulas(dvCompile, out List<string> ruleFormulaIds);
                if (!OnNotify(new CompilerMessageEventArgs(
                        $"Read {dvCompile.Count} category properties and {formulas.Count} formulas of series {_seriesId.SeriesId}.")))
                    return _result;

                // System properties first: the category area starts one row below the last.
                _fps = PropSheet.ForCompile(PropSheet.MaxRowCount);
                _fps.AllocateColumn(PropSheet.ColVal);
                createSystemProperties(formulas.Values.Select(f => f["Formula"] as string));

                int ruleFlagCount = defineCellNamesAndFormats(dvCompile);
                int bottomRow = _fps.CategoryTop;
                while (_fps.HasAnyFlag(bottomRow + 1, -1L)) bottomRow++;
                _fps.CategoryBottom = bottomRow;
                if (!OnNotify(new CompilerMessageEventArgs($"Defined rows {_fps.CategoryTop} to {bottomRow}; compiling property formulas.")))
                    return _result;

                var categories = getCategoryBlocks(bottomRow);
                var clearOnHideRows = new List<(int row, int hideRow)>();
                compileProperties(dvCompile, formulas, clearOnHideRows);
                compileCategoryFormulas(categories, formulas);

                // Overridable rows move their formula to the override row below them; column
                // mappings then target that row.
                var overridableRows = new HashSet<int>();
                for (int r = _fps.CategoryTop + 1; r <= bottomRow; r++)
                {
                    if (!_fps.HasFlag(r, flg.SetPropBehaviors) || !_fps.HasFlag(r, flg.OverrideFormula)) continue;
                    object value = _fps.GetCellValueDirect(r, PropSheet.ColVal);
                    bool hasFormula = _fps.GetFormula(r).Length > 0;
                    setupOverridableFormulaRows(r, overridableRows);
                    if (!hasFormula) _fps.SetCellValueDirect(r + 1, PropSheet.ColVal, value, true);
                }

                setColumnMappings();

                int newRow = bottomRow;
                compileGlobalAggregates(ref newRow);

                foreach (var (row, hideRow) in clearOnHideRows)
                    rewriteForClearOnHide(row, hideRow);

                // A ChildSeriesModelList value reaches the engine through NOTIFYEVAL, which records
                // it per selection so that a change re-evaluates the child configuration.
                foreach (var cat in categories.Where(c => findPropRow(c, KnownProperty.ChildSeriesModelList) > 0))
                    rewriteForNotification(findPropRow(cat, KnownProperty.ChildSeriesModelList), cat.CatId, KnownProperty.ChildSeriesModelList);

                if (!OnNotify(new CompilerMessageEventArgs(
                        $"Compiled property formulas ({overridableRows.Count} overridable); setting category ranges.")))
                    return _result;

                var filterFormulaIds = getFilterFormulaIds();
                foreach (var cat in categories)
                {
                    // No bottom multiple row (setCategoryRange then takes the bottom row) and no
                    // fixed row: the compiled layout has neither.
                    setCategoryRange(cat.CatId, cat.TopRow, 0, cat.BotRow,
                        findPropRow(cat, KnownProperty.SalesCode),
                        findPropRow(cat, KnownProperty.Description),
                        findPropRow(cat, KnownProperty.RuleFlag),
                        findPropRow(cat, KnownProperty.Price),
                        findPropRow(cat, KnownProperty.Quantity),
                        findPropRow(cat, KnownProperty.CatID),
                        findPropRow(cat, KnownProperty.SubCatID),
                        findPropRow(cat, KnownProperty.SuperCatID),
                        findPropRow(cat, KnownProperty.CatDesc),
                        findPropRow(cat, KnownProperty.CatSeqNo),
                        findPropRow(cat, KnownProperty.SubCatDesc),
                        findPropRow(cat, KnownProperty.SuperCatDesc),
                        findPropRow(cat, KnownProperty.RecordID),
                        findPropRow(cat, KnownProperty.SavedPrice),
                        0,
                        cat.FirstPropRow,
                        cat.CatStateFormulaRow,
                        cat.CatRuntimeFormulaRow,
                        findPropRow(cat, KnownProperty.HostOptionID),
                        findPropRow(cat, KnownProperty.HasErrors),
                        cat.FirstStaticRow,
                        findPropRow(cat, KnownProperty.OptionDisplayState),
                        findPropRow(cat, KnownProperty.ChildSeriesModelList) > 0 && tryGetTriggerRow(cat.CatId, out int triggerRow) ? triggerRow : 0,
                        findPropRow(cat, KnownProperty.ChildControlDisplayState));

                    clearCompiledFilterFormulas(_db.PublishSetId, cat.CatId, _seriesId.SeriesId);
                    if (filterFormulaIds.TryGetValue(cat.CatId, out string filterFormulaId) && !string.IsNullOrEmpty(filterFormulaId))
                        convertFilterFormula(cat.CatId, filterFormulaId);
                }

                if (!OnNotify(new CompilerMessageEventArgs("Compiling rule formulas and rule flags."))) return _result;
                compileRuleFormulasAndFlags(categories, formulas, ruleFormulaIds, ruleFlagCount, newRow);

                setConfigurableCategories();

                if (DoCircularRefDetection)
                {
                    if (!OnNotify(new CompilerMessageEventArgs("Checking for circular references."))) return _result;
                    if (!detectCircularReferences(_fps)) return _result;
                }

                _result.Success = PropSheetUtil.Save(_fps, fileName);
                OnNotify(new CompilerMessageEventArgs(_result.Success
                        ? $"Compiled series {_seriesId.SeriesId} to {fileName}."
                        : $"Unable to write the compiled series {_seriesId.SeriesId} to {fileName}.",
                    _result.Success ? CompilerMessageType.Info : CompilerMessageType.Error));
            }
            catch (OperationCanceledException)
            {
                // A listener cancelled on a warning; it has the message already.
                _result.Success = false;
            }
            catch (Exception ex)
            {
                Renlerio.Common.Utility.Log.WriteException(ex, $"Error compiling series {_seriesId.SeriesId}.");
                _result.Success = false;
                OnNotify(new CompilerMessageEventArgs($"Error compiling series {_seriesId.SeriesId}: {ex.Message}", CompilerMessageType.Error));
            }

            return _result;
        }

        /// <summary>
        /// The series' category properties (CV_Compile) in sheet order: categories by sequence,
        /// then each category's properties with the static ones last, by property sequence.
        /// </summary>
        private DataView getCompileView()
        {
            var table = new DataTable(RootTableName);
            _db.GetData("SELECT * FROM {SCHEMA}" + RootTableName +
                        " WHERE PublishSetID = @publishSetID AND SeriesID = @seriesID AND BackEnd = " + _db.FalseLiteral +
                        " ORDER BY CatSeqNo, CatID, Static, PropSeqNo, PropID",
                dr => table.Load(dr), _db.Param("@publishSetID", null), _db.Param("@seriesID", null));
            return new DataView(table);
        }

        /// <summary>
        /// The formulas the sheet is built from, by id: property sources, error and hide formulas,
        /// category state formulas, the formulas of the runtime lists and queries used, and the
        /// formulas ("F:" tokens) of the series' rules, whose ids come back in ruleFormulaIds.
        /// </summary>
        private CaseInsensitiveDictionary<CaseInsensitiveDictionary<object>> getSeriesFormulas(DataView dvCompile, out List<string> ruleFormulaIds)
        {
            var ids = new List<string>();
            foreach (DataRow row in dvCompile.Cast<DataRowView>().Select(drv => drv.Row))
            {
                if (PropSheet.SrcFormula == row["Source"] as string && !row.IsNull("V1")) ids.Add(row["V1"].ToString());
                if (!row.IsNull("ErrorFormula")) ids.Add(row["ErrorFormula"].ToString());
                if (!row.IsNull("HideFormula")) ids.Add(row["HideFormula"].ToString());
            }
            ids.AddRange(_catStateFormulaMap.Values.Select(c => c.FormulaId));
            ids.AddRange(_runtimeLists.Values.Where(id => !string.IsNullOrEmpty(id)));
            ids.AddRange(_queries.Values.Where(id => !string.IsNullOrEmpty(id)));

            var ruleIds = new List<string>();
            var regEx = new RegRulePremise();
            _db.GetData("SELECT r.Premise, r.Conclusion FROM {SCHEMA}CT_Rule r INNER JOIN {SCHEMA}CT_ModelRule mr ON r.PublishSetID = mr.PublishSetID AND r.RuleID = mr.RuleID " +
                        "WHERE mr.PublishSetID = @publishSetID AND mr.SeriesID = @seriesID", dr =>
            {
                while (dr.Read())
                {
                    for (int i = 0; i < 2; i++)
                    {
                        if (dr.IsDBNull(i)) continue;
                        foreach (Match m in regEx.Matches(dr.GetValue(i).ToString()))
                        {
                            if (m.Value.StartsWith("F:", StringComparison.OrdinalIgnoreCase) && m.Value.Length > 2
                                && !ruleIds.Contains(m.Value.Substring(2), StringComparer.OrdinalIgnoreCase))
                                ruleIds.Add(m.Value.Substring(2));
                        }
                    }
                }
            }, _db.Param("@publishSetID", null), _db.Param("@seriesID", null));
            ruleFormulaIds = ruleIds;
            ids.AddRange(ruleIds);

            var result = new CaseInsensitiveDictionary<CaseInsensitiveDictionary<object>>();
            foreach (string id in ids)
            {
                if (result.ContainsKey(id)) continue;
                var formulaData = getFormulaData(id);
                if (formulaData.Count == 0)
                {
                    if (!OnNotify(new CompilerMessageEventArgs($"Formula {id} is not defined in the publish set.", CompilerMessageType.Warning)))
                        throw new OperationCanceledException();
                    continue;
                }
                result.Add(id, formulaData);
            }
            return result;
        }

        /// <summary>
        /// Creates the system property rows from RowSysProps on, in the order of SystemProperty, so
        /// TotalPrice takes the first row. LoadComplete, HasErrors, IsBaseModel, ConfigModifiedOn,
        /// ConfigUpdatedOn and IsDraft get a row only when a formula of the series uses them.
        /// </summary>
        private void createSystemProperties(IEnumerable<string> formulaTexts)
        {
            bool usesLoadComplete = false, usesHasErrors = false, usesIsBaseModel = false, usesModifiedOn = false, usesUpdatedOn = false, usesIsDraft = false;
            foreach (string text in formulaTexts.Where(t => !string.IsNullOrEmpty(t)))
                checkUsage_SysProps(text, ref usesLoadComplete, ref usesHasErrors, ref usesIsBaseModel, ref usesModifiedOn, ref usesUpdatedOn, ref usesIsDraft);

            int r = PropSheet.RowSysProps;
            foreach (SystemProperty sysProp in Enum.GetValues(typeof(SystemProperty)))
            {
                if ((sysProp == SystemProperty.loadcomplete && !usesLoadComplete)
                    || (sysProp == SystemProperty.haserrors && !usesHasErrors)
                    || (sysProp == SystemProperty.isbasemodel && !usesIsBaseModel)
                    || (sysProp == SystemProperty.configmodifiedon && !usesModifiedOn)
                    || (sysProp == SystemProperty.configupdatedon && !usesUpdatedOn)
                    || (sysProp == SystemProperty.isdraft && !usesIsDraft))
                    continue;

                string dataType = SystemPropertyHelper.GetDataType(sysProp);
                long flags = PropSheet.DataTypeNumber == dataType ? PropSheetFlag.RowPropertyNum
                    : PropSheet.DataTypeBoolean == dataType ? PropSheetFlag.RowPropertyBool
                    : PropSheetFlag.RowPropertyText;
                if (_dateSystemProperties.Contains(sysProp)) flags |= PropSheetFlag.RowPropertyTimespanDays;

                _fps.CreateSystemProperty(r++, SystemPropertyHelper.ToDisplayString(sysProp) ?? sysProp.ToString(), flags);
            }
        }

        /// <summary>
        /// The rows of one category block of the sheet.
        /// </summary>
        private sealed class CategoryBlock
        {
            public string CatId { get; set; }
            public int TopRow { get; set; }
            public int BotRow { get; set; }
            public int FirstPropRow { get; set; }
            public int FirstStaticRow { get; set; }
            public int CatStateFormulaRow { get; set; }
            public int CatRuntimeFormulaRow { get; set; }
        }

        /// <summary>
        /// The category blocks defineCellNamesAndFormats laid out: header row, last row, first
        /// property row, first static property row (0 when none) and the state formula and runtime
        /// formula rows that follow the header (0 when absent).
        /// </summary>
        private List<CategoryBlock> getCategoryBlocks(int bottomRow)
        {
            var result = new List<CategoryBlock>();
            for (int top = _fps.CategoryTop + 1; top <= bottomRow; top++)
            {
                if (!_fps.HasFlag(top, flg.CatRow)) continue;
                string catId = _fps.GetPropId(top);
                int bot = top;
                while (bot < bottomRow && !_fps.HasFlag(bot + 1, flg.CatRow)) bot++;

                int next = top + 1;
                int catStateFormulaRow = _catStateFormulaMap.ContainsKey(catId) ? next++ : 0;
                int catRuntimeFormulaRow = _runtimeCategories.ContainsKey(catId) ? next++ : 0;

                int firstPropRow = 0, firstStaticRow = 0;
                for (int r = next; r <= bot; r++)
                {
                    if (!_fps.HasFlag(r, flg.SetPropBehaviors)) continue;
                    if (firstPropRow == 0) firstPropRow = r;
                    if (firstStaticRow == 0 && _fps.HasFlag(r, flg.PublishReadOnly)) firstStaticRow = r;
                }
                result.Add(new CategoryBlock
                {
                    CatId = catId, TopRow = top, BotRow = bot, FirstPropRow = firstPropRow, FirstStaticRow = firstStaticRow,
                    CatStateFormulaRow = catStateFormulaRow, CatRuntimeFormulaRow = catRuntimeFormulaRow
                });
            }
            return result;
        }

        private int findPropRow(CategoryBlock cat, string propId)
        {
            for (int r = cat.TopRow + 1; r <= cat.BotRow; r++)
            {
                if (_fps.HasFlag(r, flg.SetPropBehaviors) && string.Equals(_fps.GetPropId(r), propId, StringComparison.OrdinalIgnoreCase))
                    return r;
            }
            return 0;
        }

        /// <summary>
        /// Fills each property row laid out by defineCellNamesAndFormats: its source flag, its value
        /// or formula (formula, lookup, match; constants and inputs take V1, other sources the empty
        /// value of their type), the error and hide state rows, the dynamic list or query row, the
        /// child configuration trigger, and the list behavior. Rows to clear on hide are collected
        /// for rewriting once their formulas are final.
        /// </summary>
        private void compileProperties(DataView dvCompile, CaseInsensitiveDictionary<CaseInsensitiveDictionary<object>> formulas, List<(int row, int hideRow)> clearOnHideRows)
        {
            var lookupColumns = getLookupDateTimeColumns(dvCompile);

            foreach (DataRow row in dvCompile.Cast<DataRowView>().Select(drv => drv.Row))
            {
                string catId = (string)row["CatID"];
                string propId = (string)row["PropID"];
                string typeData = (string)row["TypeData"];
                string source = row["Source"] as string;
                string v1 = row.IsNull("V1") ? null : row["V1"].ToString();
                string v2 = row.IsNull("V2") ? null : row["V2"].ToString();
                int r = _fps.GetCellRow(catId, propId);
                // The selection wrappers test the category's SalesCode cell, so a category without
                // one keeps its formulas unwrapped.
                bool hasSalesCode = _fps.GetCellRow(catId, KnownProperty.SalesCode) > 0;

                try
                {
                    _fps.AddFlag(r, getSourceFlag(source));

                    FormulaRefType refType = FormulaRefType.Pure;
                    switch (source)
                    {
                        case PropSheet.SrcFormula:
                            if (v1 != null && formulas.TryGetValue(v1, out var formulaData) && formulaData["Formula"] is string formula && formula.Length > 0)
                            {
                                if (DoFormulaValidation) validateFormula(formulaData, typeData, formula, catId);
                                compileFormula(catId, formula, v1, r, PropSheet.ColVal, out refType);
                            }
                            else setInitialValue(r, null);
                            break;
                        case PropSheet.SrcMatch:
                            if (!string.IsNullOrEmpty(v1)) compileFormula(catId, v1, propId, r, PropSheet.ColVal, out refType);
                            else setInitialValue(r, null);
                            break;
                        case PropSheet.SrcLookup:
                            compileLookup(r, catId, propId, v1, v2, lookupColumns);
                            if (_fps.GetFormula(r).Length == 0) setInitialValue(r, null);
                            else if (hasSalesCode) _fps.SetFormula(r, wrapFormulaBasedOnSelection(r, catId, typeData));
                            break;
                        case PropSheet.SrcConstant:
                        case PropSheet.SrcInput:
                            setInitialValue(r, v1);
                            break;
                        default:
                            setInitialValue(r, null);
                            break;
                    }

                    string propCode = PropSheet.PropCode(catId, propId);
                    if (source == PropSheet.SrcFormula || source == PropSheet.SrcMatch)
                    {
                        _absFormulaRef[propCode] = new FormulaRefInfo { RefType = refType };
                        // A formula that reads its own category's properties gives the blank value
                        // of its type while no option is selected.
                        if (_absFormulaRef[propCode].RefType.HasFlag(FormulaRefType.HasOwnCategoryPropRef)
                            && !string.Equals(propId, KnownProperty.SalesCode, StringComparison.OrdinalIgnoreCase)
                            && hasSalesCode)
                            _fps.SetFormula(r, wrapFormulaBasedOnSelection(r, catId, typeData));
                    }

                    if (_fps.HasFlag(r, flg.ErrorStateFormula))
                        compileStateFormula(catId, row["ErrorFormula"].ToString(), formulas, _fps.GetPropDataRow(PropData.IsError, r));

                    if (_fps.HasFlag(r, flg.HiddenStateFormula))
                    {
                        int hideRow = _fps.GetPropDataRow(PropData.IsHidden, r);
                        compileStateFormula(catId, row["HideFormula"].ToString(), formulas, hideRow);
                        if (_fps.HasFlag(r, flg.ClearOnHide)) clearOnHideRows.Add((r, hideRow));
                    }

                    if (_fps.HasFlag(r, flg.DqSource))
                    {
                        int dqRow = _fps.GetPropDataRow(PropData.DynamicListId, r);
                        string dqFormulaId = source == PropSheet.SrcList ? _runtimeLists[v1] : _queries[v1];
                        _fps.AddInfo(dqRow, v1);
                        if (!string.IsNullOrEmpty(dqFormulaId) && formulas.TryGetValue(dqFormulaId, out var dqFormulaData)
                            && dqFormulaData["Formula"] is string dqFormula && dqFormula.Length > 0)
                            compileFormula(catId, hasSalesCode ? wrapDynamicQueryFormulaBasedOnSelection(dqFormulaId, dqFormula, catId, typeData) : dqFormula,
                                dqFormulaId, dqRow, PropSheet.ColVal);
                        if (source == PropSheet.SrcQuery)
                            _mappingContext.Add(getQueryInfoForColumnMappings(v1, r, catId, typeData));
                    }

                    if (source == PropSheet.SrcList && !string.IsNullOrEmpty(v1))
                    {
                        var listInfo = retrieveListInfo(v1);
                        setListBehaviorFlags(r, listInfo.Behavior);
                        if (!string.IsNullOrEmpty(listInfo.DependsOn)) _fps.AddFlag(r, PropSheetFlag.DepList);
                        if (!_fps.HasFlag(r, flg.DqSource)) _fps.AddInfo(r, v1);
                    }

                    if (_fps.HasFlag(r, flg.ValueTrigger))
                        _fps.SetCellValueDirect(_fps.GetPropDataRow(PropData.ChildConfigTrigger, r), PropSheet.ColVal, 0, true);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    throw new ApplicationException($"Error compiling property {catId}.{propId}: {ex.Message}", ex);
                }
            }
        }

        /// <summary>
        /// The category state formula goes on the row after the header, and a runtime category's
        /// runtime list formula on the row after that (or after the header when there is no state
        /// formula).
        /// </summary>
        private void compileCategoryFormulas(IEnumerable<CategoryBlock> categories,
            CaseInsensitiveDictionary<CaseInsensitiveDictionary<object>> formulas)
        {
            foreach (var cat in categories)
            {
                if (cat.CatStateFormulaRow > 0)
                    compileStateFormula(cat.CatId, _catStateFormulaMap[cat.CatId].FormulaId, formulas, cat.CatStateFormulaRow);

                if (cat.CatRuntimeFormulaRow > 0 && _runtimeLists.TryGetValue(_runtimeCategories[cat.CatId], out string runtimeFormulaId))
                {
                    _fps.AddInfo(cat.CatRuntimeFormulaRow, _runtimeCategories[cat.CatId]);
                    compileStateFormula(cat.CatId, runtimeFormulaId, formulas, cat.CatRuntimeFormulaRow);
                }
            }
        }

        private void compileStateFormula(string catId, string formulaId, CaseInsensitiveDictionary<CaseInsensitiveDictionary<object>> formulas, int row)
        {
            if (!string.IsNullOrEmpty(formulaId) && formulas.TryGetValue(formulaId, out var formulaData)
                && formulaData["Formula"] is string formula && formula.Length > 0)
                compileFormula(catId, formula, formulaId, row, PropSheet.ColVal);
        }

        /// <summary>
        /// Writes a value given as text into the value column, converted to the row's data type;
        /// null or empty text writes the empty value of the type.
        /// </summary>
        private void setInitialValue(int r, string text)
        {
            long dataType = _fps.RowDataType(r);
            object value = _fps.GetEmptyValue(dataType);
            if (!string.IsNullOrEmpty(text))
            {
                if (PropSheetFlag.RowPropertyText == dataType)
                    value = text;
                else if (PropSheetFlag.RowPropertyBool == dataType)
                    value = text == "1" || (bool.TryParse(text, out bool b) && b);
                else if (PropSheetFlag.RowPropertyNum == dataType)
                    value = double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out double d) ? d : value;
                else if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt))
                    value = dt;
            }
            _fps.SetCellValueDirect(r, PropSheet.ColVal, value, true);
        }

        private static long getSourceFlag(string source)
        {
            switch (source)
            {
                case PropSheet.SrcConstant: return PropSheetFlag.SrcConstant;
                case PropSheet.SrcField: return PropSheetFlag.SrcField;
                case PropSheet.SrcQuery: return PropSheetFlag.SrcQuery;
                case PropSheet.SrcInput: return PropSheetFlag.SrcInput;
                case PropSheet.SrcList: return PropSheetFlag.SrcList;
                case PropSheet.SrcRange: return PropSheetFlag.SrcRange;
                case PropSheet.SrcFormula: return PropSheetFlag.SrcFormula;
                case PropSheet.SrcLookup: return PropSheetFlag.SrcLookup;
                case PropSheet.SrcMatch: return PropSheetFlag.SrcMatch;
                default: return PropSheetFlag.None;
            }
        }

        /// <summary>
        /// The lookup tables of the publish set (CT_LookupMaster) that the series' properties use,
        /// each with its date and time columns, which compileLookup passes through
        /// InternalSqlDateTimeFormat. An Access database has no catalog views; its tables are
        /// taken without date and time columns.
        /// </summary>
        private CaseInsensitiveDictionary<HashSet<string>> getLookupDateTimeColumns(DataView dvCompile)
        {
            var result = new CaseInsensitiveDictionary<HashSet<string>>();
            var used = new HashSet<string>(dvCompile.Cast<DataRowView>().Select(drv => drv.Row)
                .Where(row => PropSheet.SrcLookup == row["Source"] as string && !row.IsNull("V1"))
                .Select(row => row["V1"].ToString()), StringComparer.OrdinalIgnoreCase);
            if (used.Count == 0) return result;

            _db.GetData("SELECT LookupID FROM {SCHEMA}CT_LookupMaster WHERE PublishSetID = @publishSetID", dr =>
            {
                while (dr.Read())
                {
                    string lookupId = dr.GetString(0);
                    if (used.Contains(lookupId) && !result.ContainsKey(lookupId))
                        result.Add(lookupId, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
                }
            }, _db.Param("@publishSetID", null));

            if (_db.IsAccessDb) return result;
            foreach (var pair in result)
            {
                _db.GetData("SELECT c.name FROM sys.columns c INNER JOIN sys.types t ON t.user_type_id = c.user_type_id " +
                            "WHERE c.object_id = OBJECT_ID(@tableName) AND t.name IN ('date', 'datetime', 'datetime2', 'smalldatetime', 'datetimeoffset')",
                    dr => { while (dr.Read()) pair.Value.Add(dr.GetString(0)); },
                    _db.Param("@tableName", "dbo." + Renlerio.MPC.Common.Utility.DbTableNameUtil.GetLookupTableName(_db.PublishSetId, pair.Key)));
            }
            return result;
        }

        /// <summary>
        /// The filter formula of each category of the series (CT_Category.FilterFormula), by
        /// category.
        /// </summary>
        private CaseInsensitiveDictionary<string> getFilterFormulaIds()
        {
            var result = new CaseInsensitiveDictionary<string>();
            _db.GetData("SELECT sc.CatID, c.FilterFormula FROM {SCHEMA}CT_SeriesCat sc INNER JOIN {SCHEMA}CT_Category c ON c.PublishSetID = sc.PublishSetID AND c.CatID = sc.CatID " +
                        "WHERE sc.PublishSetID = @publishSetID AND sc.SeriesID = @seriesID", dr =>
            {
                while (dr.Read()) result[dr.GetString(0)] = dr.IsDBNull(1) ? null : dr.GetValue(1).ToString();
            }, _db.Param("@publishSetID", null), _db.Param("@seriesID", null));
            return result;
        }

        /// <summary>
        /// Below the global aggregates: the rule formula rows (id in the id column, formula in the
        /// flags column, as the engine reads them), then one "_RF_&lt;optionId&gt;" row per rule
        /// flag option, then FormulaBottom, then one rule flag block per category with a RuleFlag
        /// property: a copy of the category's rows per option column, the option ids on its
        /// SalesCode row and the options' initial property values. The block's distance from the
        /// category's top row is its RuleFlagOffset; the rows its RuleFlag formula reads are marked
        /// as affecting the rule flag.
        /// </summary>
        private void compileRuleFormulasAndFlags(IEnumerable<CategoryBlock> categories,
            CaseInsensitiveDictionary<CaseInsensitiveDictionary<object>> formulas, List<string> ruleFormulaIds, int ruleFlagCount, int lastRow)
        {
            int row = lastRow + 1;
            _fps.FormulaTop = row;
            foreach (string formulaId in ruleFormulaIds)
            {
                _fps.SetPropId(row, formulaId);
                if (formulas.TryGetValue(formulaId, out var formulaData) && formulaData["Formula"] is string formula && formula.Length > 0)
                    compileFormula(string.Empty, formula, formulaId, row, PropSheet.ColFlags);
                row++;
            }
            int ruleFlagFormulaRow = row;
            _fps.FormulaBottom = row + ruleFlagCount - 1;

            int blockRow = _fps.FormulaBottom + 1;
            foreach (var cat in categories)
            {
                int ruleFlagRow = findPropRow(cat, KnownProperty.RuleFlag);
                int optionRow = findPropRow(cat, KnownProperty.SalesCode);
                int offset = 0;
                if (ruleFlagRow > 0)
                {
                    var optionIds = new List<string>();
                    _db.GetData("SELECT DISTINCT o.OptionID " + RuleFlagOptionSql + " ORDER BY o.OptionID",
                        dr => { while (dr.Read()) optionIds.Add(dr.GetString(0)); },
                        _db.Param("@publishSetID", null), _db.Param("@seriesID", null), _db.Param("@catID", cat.CatId));

                    // The option ids go on the block's SalesCode row, where the rule flag loader and
                    // the engine read them.
                    if (optionIds.Count > 0 && optionRow == 0)
                        throw new ApplicationException($"Category {cat.CatId} has a RuleFlag property but no SalesCode property.");
                    if (optionIds.Count > 0)
                    {
                        if (ruleFlagFormulaRow + optionIds.Count - 1 > _fps.FormulaBottom)
                            throw new InvalidOperationException($"The options of category {cat.CatId} changed while the series was compiled.");

                        traceRuleFlagArgs(ruleFlagRow, true);
                        for (int r = cat.FirstPropRow; r <= cat.BotRow; r++)
                        {
                            if (_fps.HasFlag(r, flg.SetPropBehaviors) && (_fps.HasFlag(r, flg.TouchOnEnter) || r == optionRow))
                                _fps.AddFlag(r, PropSheetFlag.RowHasRuleFlag);
                        }

                        offset = blockRow - cat.TopRow;
                        int nRows = cat.BotRow - cat.TopRow + 1;
                        for (int c = 0; c < optionIds.Count; c++)
                        {
                            _fps.InitRuleFlagCol(cat.TopRow, blockRow, c, nRows);
                            _fps.SetCellValueDirect(optionRow + offset, c, optionIds[c], true);

                            _fps.SetPropId(ruleFlagFormulaRow, "_RF_" + optionIds[c]);
                            _fps.SetFormula(ruleFlagFormulaRow++, PropSheet.ColFlags, PropSheetUtil.MakeCellRef(ruleFlagRow + offset, c, true));
                        }

                        int priceRow = findPropRow(cat, KnownProperty.Price);
                        if (priceRow > 0)
                        {
                            if (_db.IsDesignCenterDb)
                                _fps.LoadRuleFlagProps(cat.CatId, _seriesId, cat.TopRow, blockRow, optionRow, priceRow, _db.DcDb);
                            else
                                _fps.LoadRuleFlagProps(cat.CatId, _seriesId, cat.TopRow, blockRow, optionRow, priceRow, _db.ExDb);
                        }
                        blockRow += nRows;
                    }
                }
                setRuleFlagOffset(cat.CatId, offset);
            }
            if (ruleFlagFormulaRow <= _fps.FormulaBottom)
                throw new InvalidOperationException("The rule flag options of the series changed while it was compiled.");
        }

        /// <summary>
        /// Stores a category's rule flag offset (0 when it has no rule flag block) beside the row
        /// positions that setCategoryRange stores.
        /// </summary>
        private void setRuleFlagOffset(string catId, int ruleFlagOffset)
        {
            if (_db.IsDesignCenterDb)
            {
                _result.PrecompiledDataPerCat[catId].RuleFlagOffset = ruleFlagOffset;
                return;
            }
            _db.Execute("UPDATE CT_SeriesCat SET RuleFlagOffset = @ruleFlagOffset WHERE PublishSetID = @publishSetID AND SeriesID = @seriesID AND CatID = @catID",
                _db.Param("@ruleFlagOffset", ruleFlagOffset), _db.Param("@publishSetID", null), _db.Param("@seriesID", null), _db.Param("@catID", catId));
        }

        const string RuleFlagOptionSql = @"FROM CT_ModelOption mo INNER JOIN CT_Option o ON mo.PublishSetID = o.PublishSetID AND mo.OptionID = o.OptionID WHERE o.PublishSetID = @publishSetID AND mo.SeriesID = @seriesID AND o.CatID = @catID";
        public string SeriesId { get { return _seriesId.SeriesId; } }
        public bool DoFormulaValidation { get; set; }
        public static string CreateConfigFileName(SeriesIdentifier seriesId)
        {
            // The name takes the form "{PublishSetGuid}_{SeriesId}.cfg", so series in different
            // publish sets get different files.
            return $"{((PublishSetIdentifier)seriesId).PublishSetGuid}_{seriesId.SeriesId}.cfg";
        }
        public static string CreateConfigFileNameForStaging(SeriesIdentifier seriesId)
        {
            // The "_pre_" marker keeps the staging file name apart from the published file name
            // for the same publish set and series.
            return $"{((PublishSetIdentifier)seriesId).PublishSetGuid}_pre_{seriesId.SeriesId}.cfg";
        }
    }
}
