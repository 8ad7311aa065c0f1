/*
 * Adapts a row-and-column spreadsheet interface onto a calculation engine whose data is ConfigData
 * keyed by SelectionPath, using the config data adapter to translate between cell positions and
 * selection paths. Reads check the pending `_changes` store first and fall back to the committed
 * `_configData`. Writes of property values go only into `_changes`, and OnRecalculate_wrapped
 * later hands both stores to ApplyChanges, clears `_changes` and notifies the config state
 * channel. The Init* methods seed `_configData` from the adapter before any recalculation. When an
 * export folder exists, engine state is also dumped to JSON files around each recalculation and at
 * lifecycle events.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using Renlerio.CalcEngine;
using Renlerio.CalcEngine.Context;
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Diagnostics;
using Renlerio.CalcEngine.SpecialValues;
using Renlerio.Common.AbstractDataTypes.Graphs;
using Renlerio.Common.Channels.ConfigState;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.PropSheetAbstractions;
using Renlerio.MPC.Common.StateManagement;
using FarPoint.CalcEngine;
using FarPoint.Web.Spread;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using static Renlerio.Core.Utility.Diagnostics.Diag;
using category_row_info = System.ValueTuple<string, bool>;
using prop_ref = Renlerio.CalcEngine.PropertyReference;
using NamedPropertyInfo = System.ValueTuple<string, string, string>;
using RuleFlagPropRow = System.ValueTuple<int, int, object>;
using RuleFlagPropRowInfo = System.ValueTuple<int, Renlerio.MPC.Common.CalcEngine.RuleFlagRowInfo>;
using pos = System.ValueTuple<int,int>;
using pos_range = System.ValueTuple<System.ValueTuple<int,int>,System.ValueTuple<int,int>>;
using prop_pos = System.ValueTuple<string,System.ValueTuple<int,int>>;
using prop_fc_desc = System.ValueTuple<string,string,long,string>;
using rule_formula_info = System.ValueTuple<string,string,System.Collections.Generic.HashSet<string>>;
using rule_flag_info = System.ValueTuple<string,((string,string,string), object)[],string>;
using sheet_pos_info = System.ValueTuple<int,int,string,string[]>;
using FarPoint.Web.Spread.Model;
#pragma warning disable CS0649

namespace Renlerio.MPC.Common
{
	[CLSCompliant(false)]
	public class PropSheetCalcEngine : PropSheet
	{
		/// <summary>
		/// Category key under which initializeConfigData stores every system default, always with
		/// selection key 1.
		/// </summary>
		public const string SystemCategoryKey = "MPC";
		/// <summary>
		/// Column that the cell getter and setter treat as a category formula row's runtime
		/// trigger; on row 0 the same column 4 means the parent config trigger instead, because the
		/// row 0 branch is tested first.
		/// </summary>
		private const int ColRuntimeTrigger = 4;

		/// <summary>
		/// The engine context's external functions are cast to CustomFunctionExecutor on every
		/// access, so a context holding another implementation fails here with
		/// InvalidCastException.
		/// </summary>
		private CustomFunctionExecutor CustomFunctions => (CustomFunctionExecutor)_calculationEngine.Context.ExternalFunctions;
		/// <summary>
		/// Committed configuration state; in this class it changes only through the Init* methods,
		/// DeleteSelection and the ApplyChanges call during recalculation.
		/// </summary>
		private readonly ConfigData _configData;
		/// <summary>
		/// Pending edits and recalculation marks since the last recalculation; because reads prefer
		/// this store, a written value is visible before the engine has run.
		/// </summary>
		private readonly ConfigData _changes;
		private readonly ILogger<PropSheetCalcEngine> _logger;
		private readonly IConfigStateChannel _configStateChannel;
		private readonly Renlerio.CalcEngine.ICalculationEngine _calculationEngine;
		private readonly CalcEngine.IConfigDataAdapter _dataAdapter;

		/// <summary>
		/// Used only to build the names of exported state files.
		/// </summary>
		private ModelIdentifier _modelId;

		public PropSheetCalcEngine(
				Renlerio.CalcEngine.ICalculationEngine calculationEngine,
				CalcEngine.IConfigDataAdapter configDataAdapter,
				IConfigStateChannel configStateChannel,
				ILogger<PropSheetCalcEngine> logger,
				TimeZoneInfo userTimeZone,
				CompatEngine compatEngine,
				bool isTemporary = false)
			: base(userTimeZone, compatEngine, isTemporary)
		{
			_configStateChannel = configStateChannel;
			_logger = logger;
			_calculationEngine = calculationEngine;
			_dataAdapter = configDataAdapter;

			// Must follow the assignments above, since initializeConfigData reads `_dataAdapter`
			// and logs `_calculationEngine.Context`.
			_configData = initializeConfigData();
			_changes = new ConfigData(isChangeContext: true, new SpecialConfigDataHandler());

			_modelId = compatEngine.Model;
		}

		public override void Initialize()
		{
			try
			{
				// A failure here is logged and swallowed, so initialization goes on with whatever
				// formulas the engine holds.
				_calculationEngine.InitializeFormulas();
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, "Error initializing formulas in CalcEngine.");
			}

			Spew.WriteLine(() => spew_debugWriteConfigContext(_calculationEngine.Context, "configContext (after initialization)", SSeriesId));
		}

		private ConfigData initializeConfigData()
		{
			Spew.WriteLine(() => @"-- [" + SSeriesId + @"] initializeConfigData - called:");

			// Each adapter system default becomes one property at (MPC, 1, key); for example a
			// default keyed "X" lands at SelectionPath("MPC", 1, "X").
			var configData = new ConfigData(isChangeContext: false, new SpecialConfigDataHandler());
			foreach (var kvp in _dataAdapter.SystemDefaults)
				configData.SetProperty(new SelectionPath(SystemCategoryKey, 1, kvp.Key), kvp.Value);

			Spew.WriteLine(() => @"-- [" + SSeriesId + @"] initializeConfigData - returning:");
			Spew.WriteLine(() => spew_debugWriteConfigContext(_calculationEngine.Context, "configContext", SSeriesId));
			return configData;
		}

		#region public override sub initialize members
		public override void InitRuntimeCategoryProps()
		{
			foreach (var categoryId in _dataAdapter.GetRuntimeCategories())
			{
				initRuntimeCategory(categoryId);
			}
		}

		private void initRuntimeCategory(string categoryId)
		{
			// The formula property is marked so the first recalculation computes it, and its
			// trigger property starts at 0.
			_configData.MarkForRecalculate(AdapterIds.MakeRuntimeCatFormulaSelectionPath(categoryId));
			_configData.InitProperty(AdapterIds.MakeRuntimeCatTriggerSelectionPath(categoryId), 0);
		}
		public override void InitRuleFlagProps()
		{
			// Each rule-flag property row yields one initialized property per option id it
			// carries, so a row with three options creates three entries.
			foreach (var (index, propRow) in _dataAdapter.GetRuleFlagPropertyRowInfos())
			{
				foreach (var optionId in propRow.GetOptionIds())
				{
					_configData.InitializeRuleFlagProperty(optionId, propRow.PropId);
				}
			}
		}

		public override void InitRuleFlagInitPropVals()
		{
			foreach (var propInit in _dataAdapter.GetRuleFlagPropInitValues())
			{
				var (row, col, init) = propInit;
				// Each (row, column, value) triple is written through the base sheet's direct
				// setter, flagged as initialization.
				SetCellValueDirect(row, col, init, isInitializing: true);
			}
		}

		public override void InitializeRuleFormulas()
		{
			// Uses the same adapter query as InitializeRuleFormulaValues; this method registers
			// each rule formula, while that one marks each formula's value path for recalculation.
			foreach (var ruleFormulaId in _dataAdapter.GetRuleFormulas(selectNotOnlyThoseIdsMatchedByOptions: false))
			{
				_configData.InitRuleFormula(ruleFormulaId);
			}
		}

		public override void InitializeRuleFormulaValues()
		{
			foreach (var ruleFormulaId in _dataAdapter.GetRuleFormulas(selectNotOnlyThoseIdsMatchedByOptions: false))
			{
				_configData.MarkForRecalculate(SelectionPath.FromRuleFormula(ruleFormulaId));
			}
		}

		public override void InitializeRuleFlags()
		{
			foreach (var optionId in _dataAdapter.GetRuleFlagOptionIds())
			{
				_configData.InitRuleFlagFormula(optionId);
			}
		}
		#endregion

		/// <summary>
		/// Hands the committed data to the channel to reset.
		/// </summary>
		public override void ResetState() => _configStateChannel.ResetState(_configData);

		#region Historical emit state
		public override void EmitInitComplete()
		{
			// These three event markers write a JSON file whose content is just null and whose
			// name carries the event text; they interleave in time order with the full state
			// dumps.
			exportCalcEngineState(Engine, _modelId, "init complete");
		}

		public override void EmitLoadComplete()
		{
			exportCalcEngineState(Engine, _modelId, "load complete");
		}

		public override void EmitEngineInitialized()
		{
			exportCalcEngineState(Engine, _modelId, "engine initialized");
		}
		#endregion

		internal override SheetView GetSheetDirect() => throw new NotImplementedException();
		/// <summary>
		/// Runs one recalculation cycle, and only when `_changes` holds entries: dump state
		/// including changes, apply, clear changes, dump again without them, then notify the
		/// channel.
		/// </summary>
		protected override void OnRecalculate_wrapped()
		{
			Spew.WriteLine(() => @"vvv=== OnRecalculate ===vvv [" + SSeriesId + @"]");
			Spew.WriteLine(() => $@"({_changes.Count} changes)");
			if (_changes.Any())
			{
				// With formula diagnostics disabled the instrumenter is null, so ApplyChanges runs
				// without it and the channel receives null diagnostics.
				var instrumenter = PropSheetSettings.Current.EnableFormulaDiagnostics
					? new CalculationInstrumenter() : null;
				exportCalcEngineState(Engine, _modelId, _calculationEngine.Context, _configData, _changes);

				Spew.WriteLine(() => debugWriteBefore());

				//--------------------------------------------------------------------
				// recalculates and applies changes to ConfigData:
				var updatedConfigData = _calculationEngine.ApplyChanges(_configData, _changes, instrumenter);

				Spew.WriteLine(() => debugWriteAfter());

				// Clearing must follow the apply; otherwise the next cycle would reapply the same
				// edits and cell reads would keep returning the pending values over the
				// recalculated ones.
				_changes.Clear();
				// Passing null for changes means this second dump writes no changes file.
				exportCalcEngineState(Engine, _modelId, _calculationEngine.Context, _configData, null);
				_configStateChannel.RecalculationCompleted(_configData, instrumenter?.Diagnostics);
			}

			Spew.WriteLine(() => @"^^^=== OnRecalculate ===^^^ [" + SSeriesId + @"]");

			//------------------------------------------------
			IEnumerable<string> debugWriteBefore()
			{
				yield return @"_configData:";
				yield return _configData.ToDebugString();
				yield return @"_changes:";
				yield return _changes.ToDebugString();
				yield return @"---=== ----------- ===---";
			}

			IEnumerable<string> debugWriteAfter()
			{
				yield return @"new _configData:";
				yield return _configData.ToDebugString();
			}
		}

		/// <summary>
		/// Writes the context, the data and, when given, the changes to separate JSON files in a
		/// folder built from the ExpDevPath environment variable, doing nothing when that folder is
		/// absent. All files from one call share a single tick timestamp, giving names such as
		/// "{engine.Id} - {ticks} - {SeriesId}-{ModelId} - ConfigData.json".
		/// </summary>
		private static void exportCalcEngineState(CompatEngine engine, ModelIdentifier modelId, Renlerio.CalcEngine.Context.ConfigContext configContext, ConfigData configData, ConfigData changes = null)
		{
			// must match pattern in compatconfigstate.cs
			string dir = Environment.ExpandEnvironmentVariables(@"%ExpDevPath%\(CalcEngineOutput)");
			// If ExpDevPath is undefined, ExpandEnvironmentVariables leaves the text unexpanded,
			// so the folder normally does not exist and export is skipped.
			if (!System.IO.Directory.Exists(dir)) return;
			long timeStamp = DateTime.Now.Ticks;

			#region serializeToFile helper
			void exportObject(object obj, string desc)
			{
				serializeToFile(obj, System.IO.Path.Combine(dir, $"{engine.Id} - {timeStamp} - {modelId.SeriesId}-{modelId.ModelId} - {desc}.json"));
			}
			#endregion

			exportObject(configContext, "ConfigContext");
			exportObject(configData, "ConfigData");
			if (changes != null) exportObject(changes, "ConfigData-changes");
		}

		private static void exportCalcEngineState(CompatEngine engine, ModelIdentifier modelId, string desc)
		{
			// must match pattern in compatconfigstate.cs
			string dir = Environment.ExpandEnvironmentVariables(@"%ExpDevPath%\(CalcEngineOutput)");
			if (!System.IO.Directory.Exists(dir)) return;
			long timeStamp = DateTime.Now.Ticks;

			// Serializing null writes a file containing only null; the file name is what records
			// the event.
			serializeToFile(null, System.IO.Path.Combine(dir, $"{engine.Id} - {timeStamp} - {modelId.SeriesId}-{modelId.ModelId} - {desc}.json"));
		}

		/// <summary>
		/// Indented Newtonsoft serialization; an existing file at the path is overwritten, and both
		/// writers are disposed when the using blocks end.
		/// </summary>
		private static void serializeToFile(object obj, string filePath)
		{
			var s = new JsonSerializer { Formatting = Formatting.Indented };
			using (System.IO.StreamWriter w = new System.IO.StreamWriter(filePath))
			{
				using (JsonTextWriter jtw = new JsonTextWriter(w))
				{
					s.Serialize(jtw, obj);
				}
			}
		}

		/// <summary>
		/// Fills a rowCount by columnCount block from GetCellValue at each offset; for example row
		/// 10, column 3, two by two reads (10,3), (10,4), (11,3) and (11,4). Zero counts give an
		/// empty array.
		/// </summary>
		public override object[,] GetArray(int row, int column, int rowCount, int columnCount)
		{
			object[,] rv = new object[rowCount, columnCount];

			for (int r = 0; r < rowCount; r++)
				for (int c = 0; c < columnCount; c++)
					rv[r, c] = GetCellValue(row + r, column + c);

			return rv;
		}


		#region methods, with new implementation
		public override int RecalcMaximumIterations { get; set; }
		public override void CreateSystemProperty(int r, string propId, long flags)
		{
			throw new NotImplementedException();
		}

		#region init-time
		protected override void InitSheetEvents()
		{
			// Only changes raised by the committed store are reported: each selection path is
			// mapped back to its row and column and recorded through AddModifiedProp, so cells
			// altered by ApplyChanges show up as modified.
			_configData.DataChanged += (sender, args) =>
			{
				var (row, column) = _dataAdapter.GetRowColumn(args.SelectionPath);
				AddModifiedProp(row, column);
			};
		}
		private protected override void InitCustomFunctions()
		{
			// The executor receives this sheet and the adapter before any functions are registered
			// through it.
			CustomFunctions.SetPropSheet(this);
			CustomFunctions.SetDataAdapter(_dataAdapter);
		}
		private protected override void AddCustomFunction(CustomFunction customFunction)
		{
			CustomFunctions.Register(customFunction);
		}
		private protected override void AddMetadataFunctions()
		{
			// Each metadata function is registered under its own key.
			foreach (var (key, func) in FunctionLists.GetMetadataFunctions())
				CustomFunctions.Register(key, func);
		}
		#endregion

		#region MPC API methods
		public override CustomFunctionBase GetCustomFunctionByName(string name)
			=> CustomFunctions.GetCustomFunctionByName(name).WrappedFunction;

		public override void AddPropRef(string propCode, string propRef)
		{
			// Only logs; no reference is recorded.
			Spew.WriteLine(() => @"## [" + SSeriesId + @"] AddPropRef(propCode:" + propCode + @", propRef:" + propRef + @") - no action");
		}

		protected override void OnDeleteSelection(string categoryId, CategoryPropSheetInfo cpsi, int col, int selCount)
		{
			Spew.WriteLine(() => $@"## [{SSeriesId}] OnDeleteSelection(categoryId:{categoryId}, col:{col}, selCount:{selCount})");
			// The parent of the first property's path is the selection path itself, covering every
			// property of that selection in column col.
			var selectionPath = _dataAdapter.GetSelectionPathForProperty(cpsi.FirstPropRow, col).GetParent();

			//#### remove any property references from all "dependent" calculated properties BEFORE removing the selection ####-#
			List<Renlerio.CalcEngine.Context.PropertyBinding> calculatedProps = getDependentCalculatedProperties(selectionPath).ToList();
			resetDependentCalculatedProperties(calculatedProps);

			_configData.DeleteSelection(selectionPath);
			// Deleting from both stores keeps a pending edit in `_changes` from bringing the
			// selection back at the next recalculation.
			_changes.DeleteSelection(selectionPath);
		}

		//===-  private IEnumerable<string> getDependentCalculatedProperties  -======-=
		//	====================================================================
		private IEnumerable<Renlerio.CalcEngine.Context.PropertyBinding> getDependentCalculatedProperties(SelectionPath selectionPath)
		{
			SelectionData selectionData = _configData.TryGetSelection(selectionPath);
			// A selection absent from the committed data has no dependents to reset.
			if (selectionData == null) return Enumerable.Empty<Renlerio.CalcEngine.Context.PropertyBinding>();

			//===  build full list of prop refs for the selection and category, but without and with the selection specified  ===#
			IEnumerable<Renlerio.CalcEngine.PropertyReference> propRefs = selectionData.Keys.Select(k => new Renlerio.CalcEngine.PropertyReference(selectionPath.CategoryKey, k))
				.Concat(selectionData.Keys.Select(k => new Renlerio.CalcEngine.PropertyReference(null, k)));

			// Two hops: formulas reading any of these properties, then the properties those
			// formulas produce.
			var formulaIds = _calculationEngine.GetFormulasReferencingProperties(propRefs);
			var props = _calculationEngine.GetPropertiesSourcedByFormulas(formulaIds);
			return props;
		}
		//===-  private void resetDependentCalculatedProperties  -=====================-=
		//	====================================================================
		private void resetDependentCalculatedProperties(IEnumerable<Renlerio.CalcEngine.Context.PropertyBinding> props)
		{
			foreach (var prop in props)
			{
				prop_ref propRef = prop.PropRef;
				// No selection key is passed, so the property is reset in every selection of its
				// category.
				resetCalculatedPropertyInternal(propRef.CategoryKey, propRef.PropertyKey);
			}
		}
		//===-  private void resetCalculatedPropertyInternal  -===========================-=
		//	====================================================================
		private void resetCalculatedPropertyInternal(SelectionPath selectionPath)
			=> resetCalculatedPropertyInternal(selectionPath.CategoryKey, selectionPath.PropertyKey, selectionPath.SelectionKey);
		//===-  private void resetCalculatedPropertyInternal  -===========================-=
		//	====================================================================
		private void resetCalculatedPropertyInternal(string categoryId, string propertyId, int? selectionKey = null)
		{
			// A category absent from the committed data is ignored.
			if (!_configData.HasCategory(categoryId)) return;

			CategoryData cd = _configData[categoryId];
			// A null key means every selection in the category; for a category with selections 1,
			// 2 and 3 and property P, the paths (cat,1,P), (cat,2,P) and (cat,3,P) are marked.
			ICollection<int> selectionKeys = selectionKey == null ? (ICollection<int>)cd.Keys : new[] { selectionKey.Value };
			Spew.WriteLine(() => @"## [" + SSeriesId + @"] Resetting calculated property (categoryId:" + categoryId + @", propertyId:" + propertyId + @", selectionKey:" + (selectionKey == null ? $@"(all {selectionKeys.Count}: {string.Join(",", selectionKeys)})" : selectionKey.ToString()) + @")");
			foreach (var sk in selectionKeys)
				_changes.MarkForRecalculate(new SelectionPath(categoryId, sk, propertyId));
		}
		#endregion MPC API methods

		#region Spreadsheet API methods
		public override ICalcReference GetPropReference(int r, int c)
			=> new BasicCalcReference(r, c, 1, 1, GetCellValue_wrapped);

		public override ICalcReference GetPropReference(string propCode)
			=> PropertyReference.TryParse(propCode, out var reference) ? getPropReference(reference) : null;

		private ICalcReference getPropReference(PropertyReference propertyReference)
		{
			// The reference spans one column per selection in the category, at least one, starting
			// at column 3; a category with 4 selections gives columns 3 to 6, while a missing or
			// empty category gives width 1.
			int cols;
			if (_configData.TryGetValue(propertyReference.CategoryKey, out var catData))
				cols = Math.Max(1, catData.Count);
			else
				cols = 1;

			int row = _dataAdapter.GetRow(propertyReference);
			return new BasicCalcReference(row, 3, 1, cols, GetCellValue_wrapped);
		}

		public override bool IsPropSheetError(object val) => IsPropSheetErrorImpl(val);

		/// <summary>
		/// Avoid static dependency on SpecialValueUtilty class in the SpreadSheet assembly.
		/// </summary>
		internal static bool IsPropSheetErrorImpl(object val)
		{
			// Only strings can count as errors here; a special value of any other type returns
			// false because the type test runs first.
			if ((val is string strVal) && SpecialValueUtility.IsSpecial(val))
				return true;

			return false;
		}

		#endregion Spreadsheet API methods

		#region New property getter/setters
		#region SpreadSheet API: protected override bool HasOverrideValue_wrapped	----------------
		protected override bool HasOverrideValue_wrapped(int r, int c)
		{
			// No cell in this engine has an override value.
			return false;
		}
		#endregion SpreadSheet API: protected override bool HasOverrideValue_wrapped ----------------

		#region SpreadSheet API: protected override ColumnData updateCellAccordingToFlags_wrapped	----------------
		protected override void updateCellAccordingToFlags_wrapped(int r, int c, Func<object> rawValueFunc, Func<object> formulaValueFunc, (bool clearOnHide, bool notifyEval, bool overridable) flags)
		{
			// The branches exclude each other and notifyEval is checked first, so a cell with both
			// notifyEval and overridable takes this branch.
			if (flags.notifyEval)
			{
				//===  If notifyEval is used instead of defining a property flow from C#, we actually need to make a new property for it, isolated as we are  ===#
				//===  handling these here instead of through a normal property declaration or formula, as is done in the original spreadsheet engine  ===#
				var propertyId = _dataAdapter.GetPropertyKey(r);
				// Same category and selection as the cell, but under a side property id derived
				// from the row's property key, so the property's own value is untouched.
				var selectionPath = _dataAdapter.GetSelectionPathForProperty(r, c).ChangePropertyKey(AdapterIds.MakeNotifyEvalSidePropId(propertyId));

				setProperty(selectionPath, rawValueFunc());
			}
			else if (flags.overridable)
			{
				throw new NotImplementedException("overridable is not yet supported in CalcEngine");
			}
			else //===  set value to _config now (IConfig), then if changed, add it to Modified  ===#
			{
				// Every other cell passes both value delegates to the base sheet's direct update.
				updateCellDirectly(r, c, rawValueFunc, formulaValueFunc);
			}
		}
		public override void ResetCalculatedProperty(int r, int c = 3)
		{
			// Only rows carrying flag 0x800000000 are reset, and then only the single selection
			// path of column c.
			if (HasFlag(r, 0x800000000L))
			{
				if (HasFlag(r, 0x200000000L)) throw new NotImplementedException("ClearOnHide is not yet implemented in CalcEngine.");
				resetCalculatedPropertyInternal(_dataAdapter.GetSelectionPathForProperty(r, c));
			}
		}
		#endregion SpreadSheet API: protected override ColumnData updateCellAccordingToFlags_wrapped ----------------
		#region SpreadSheet API: protected override ColumnData updateCellDirectly_wrapped	----------------
		protected override void updateCellDirectly_wrapped(int r, int c, object val, Func<object> formulaValue)
		{
			// The formula delegate is ignored; the raw value goes through SetCellValue_wrapped and
			// so lands in `_changes`.
			SetCellValue_wrapped(r, c, val);
		}
		#endregion SpreadSheet API: protected override ColumnData updateCellDirectly_wrapped ----------------

		#region SpreadSheet API: public override int GetCellRow(string propCode)
		public override int GetCellRow(string propCode)
		{
			var propRow = 0;
			try
			{
				// Bracketed codes are first converted by ConvertFormula; underscores are then
				// trimmed from both ends, so "_Color_" becomes "Color".
				if (propCode[0] == '[') propCode = PropSheetUtil.ConvertFormula(propCode).Trim();
				propCode = propCode.Trim('_');

				prop_ref propRef = new prop_ref(propCode);
				propRow = _dataAdapter.GetRow(propRef);
			}
			catch (Exception ex)
			{
				// Any failure, including an empty code failing at propCode[0], is logged and
				// rethrown to the caller.
				_logger.LogError(ex, $"Unable to read property {propCode}.\n\n{ex.Message}");
				throw;
			}
			return propRow;
		}
		#endregion


		protected override void TriggerFormula_wrapped(int r, int c = 3)
		{
			throw new NotImplementedException();
		}
		#endregion New property getter/setters -------------------------------------------------------------

		#region SpreadSheet API: internal void InitCol(int c, int r1, int r2)
		/// <summary>
		/// Does nothing; cell values live in `_configData` and `_changes`, not in columns.
		/// </summary>
		public override void InitCol(int c, int r1, int r2)
		{
		}
		public override void ClearRow(int r, int c)
		{
			throw new NotImplementedException();
		}
		public override void InitRuleFlagCol(int r, int rf, int cf, int nRows)
		{
			throw new NotImplementedException();
		}
		#endregion SpreadSheet API: internal void InitCol(int c, int r1, int r2) ----------------

		#region SpreadSheet API: internal void LoadCalculatedRuleFlagProps(UserCategory cat)
		/// <summary>
		/// Load the RuleFlag-based calculated properties (the ones that combine static opts with rule-flag-based opts)
		/// </summary>
		public override void LoadCalculatedRuleFlagProps(UserCategory cat)
		{
			CategoryPropSheetInfo cpsi = cat.PropSheetInfo;
			// Keeps rows of the category's range with flag 0x80000 whose property id is neither
			// SalesCode nor Price.
			var calcPropRows = EnumCategoryRuleFlagRowProperties(cpsi.FirstPropRow, cpsi.BottomRow)
				.Where(x => HasFlag(x.Item1, 0x80000L) && !StringExt.AreEqual(x.Item2, "SalesCode") && !StringExt.AreEqual(x.Item2, "Price"))
				.ToList();
			Spew.WriteLine(() =>
			{
				IEnumerable<string> describeCalcPropRows()
				{
					yield return $@"::: [{SSeriesId}] Got {calcPropRows.Count} calculated rule flag properties:";
					foreach (var x in calcPropRows)
					{
						yield return $@"::: - ({x.Item1,4}, ""{x.Item2}"")";
					}
				}

				return describeCalcPropRows();
			});

			//===  ADD ALL PROP-OPT PAIRS AND THEIR CONNECTIVITY BEFORE ANY CALCULATIONS  ===#
			if (calcPropRows.Count == 0) return;
			List<string> optionIds = _dataAdapter.GetRuleFlagOptionIds(cat).ToList();
			// Every matching property is paired with every rule-flag option of the category; two
			// properties and three options mark six paths.
			foreach (string propId in calcPropRows.Select(c => c.Item2))
			{
				foreach (string optionId in optionIds)
				{
					addCalculatedRuleFlagProp(propId, optionId);
				}
			}
		}

		private void addSalesCodeRuleFlagProp(string propertyId, string optionId)
		{
			// Stores the option id itself as the value of that option's property.
			SelectionPath selectionPath = SelectionPath.MakeForRuleFlagPropertyValue(optionId, propertyId);
			_changes.SetProperty(selectionPath, optionId);
		}

		private void addCalculatedRuleFlagProp(string propertyId, string optionId)
		{
			SelectionPath path = SelectionPath.MakeForRuleFlagPropertyValue(optionId, propertyId);
			Spew.WriteLine(() => $@"## [{SSeriesId}] Marking calculated rule-flag property for recalculation: {path}");
			_changes.MarkForRecalculate(path);
		}


		#endregion SpreadSheet API: internal void LoadCalculatedRuleFlagProps ---------------------------------
		#region SpreadSheet API: internal Graph<Cell> BuildDependencyGraph()
		internal override Graph<FarPoint.Web.Spread.Cell> BuildDependencyGraph()
		{
			throw new NotImplementedException();
		}
		#endregion SpreadSheet API: internal Graph<Cell> BuildDependencyGraph() ---------------------------------
		#endregion methods, with new implementation

		#region implementation of basic methods
		#region spreadsheet interface
		#region SpreadSheet API: protected override object GetCellValue_wrapped(int row, int column)
		/// <summary>
		/// Routes a read by position, in this order: row 0 (layout or parent trigger), rule formula
		/// rows, rows below the formulas (rule-flag properties), then columns 0, 1 and 2, the
		/// runtime trigger cell, and finally ordinary property values. When FormulaBottom is -1
		/// both formula branches are skipped and those rows fall through to the column checks.
		/// Positions that match nothing return null.
		/// </summary>
		protected override object GetCellValue_wrapped(int row, int column)
		{
			object value = null;

			//===  row indicates a message from the spreadsheet to read the given column/index in a special way  ===#
			if (row == 0) //--- 0  :lay
			{
				if (column != 4)
				{
					// Row 0 columns other than 4 index the adapter's layout table directly.
					value = _dataAdapter.RowLayout[column];
					Spew.WriteLine(() => $@"() [{SSeriesId}] GetCellValue({row},{column}) - RowLayout -> {DebugValueStr(value)}");
				}
				else
				{
					SelectionPath key = _dataAdapter.GetSelectionPathForParentConfigTriggerProperty();
					// A pending value takes precedence; the committed value is read only when
					// `_changes` has none.
					if (!_changes.TryGetProperty(key, out value))
					{
						_configData.TryGetProperty(key, out value);
					}

					Spew.WriteLine(() => $@"() [{SSeriesId}] GetCellValue({row},{column}) - ParentConfigTrigger -> {DebugValueStr(value)}");
				}
			}
			else if (FormulaBottom != -1 && row >= FormulaTop && row <= FormulaBottom)
			{
				string ruleFormulaId = _dataAdapter.GetRuleFormulaId(row);
				// Column 0 gives the formula id and column 1 its current value; other columns
				// return null.
				switch (column)
				{
					case 0: //--- formulaId
						value = ruleFormulaId;
						Spew.WriteLine(() => $@"() [{SSeriesId}] GetCellValue({row},{column}) - RuleFormula-ID -> {DebugValueStr(value)}");
						break;
					case 1: //--- formulaValue
						SelectionPath key = SelectionPath.FromRuleFormula(ruleFormulaId);
						if (key != null)
						{
							if (!_changes.TryGetProperty(key, out value))
								_configData.TryGetProperty(key, out value);
						}

						Spew.WriteLine(() => $@"() [{SSeriesId}] GetCellValue({row},{column}) - RuleFormula-Value -> {DebugValueStr(value)}");
						break;
				}
			}
			else if (FormulaBottom != -1 && row > FormulaBottom)
			{
				//===  the remaining rows in rule-flag configurations are the property/optionId combinations  ===#
				NamedPropertyInfo? prRow_info = _dataAdapter.GetRuleFlagPropertyInfo(row, column);
				if (prRow_info.HasValue)
				{
					// Item3 is passed as the option id and Item2 as the property id, the same
					// argument order addCalculatedRuleFlagProp uses; with no info the value stays
					// null.
					SelectionPath key = SelectionPath.MakeForRuleFlagPropertyValue(prRow_info.Value.Item3, prRow_info.Value.Item2);
					if (key != null)
					{
						if (!_changes.TryGetProperty(key, out value))
							_configData.TryGetProperty(key, out value);
					}
				}

				Spew.WriteLine(() => $@"() [{SSeriesId}] GetCellValue({row},{column}) - RuleFlagProp -> {DebugValueStr(value)}");
			}
			else if (column == 0) //--- PropId
			{
				if (_dataAdapter.IsCategoryRow(row, out var rowInfo))
				{
					// The header row holds the category id; the category's formula row holds none.
					if (!rowInfo.hasFormula)
					{
						value = rowInfo.catId;
						Spew.WriteLine(() => $@"() [{SSeriesId}] GetCellValue({row},{column}) - ColPropId (cat id row) -> {DebugValueStr(value)}");
					}
					else
					{
						value = null;
						Spew.WriteLine(() => $@"() [{SSeriesId}] GetCellValue({row},{column}) - ColPropId (cat non-id row) -> {DebugValueStr(value)}");
					}
				}
				else
				{
					value = _dataAdapter.GetPropertyKey(row);
					Spew.WriteLine(() => $@"() [{SSeriesId}] GetCellValue({row},{column}) - ColPropId (prop) -> {DebugValueStr(value)}");
				}
			}
			else if (column == 1) //--- Flags
			{
				if (!_dataAdapter.RowFlags.TryGetValue(row, out var flags))
				{
					// A missing row is logged, and the lookup's out value is still returned.
					_logger.LogError($"Flag row not found for row {row} and column {column}.");
				}

				value = flags;
				// The flag value is also rendered by convertFlagsToString for the log line.
				Spew.WriteLine(() => $@"() [{SSeriesId}] GetCellValue({row},{column}) - ColFlags -> {DebugValueStr(value)} ({convertFlagsToString((long)value)})");
			}
			else if (column == 2) //--- Info
			{
				if (!_dataAdapter.Info.TryGetValue(row, out value))
				{
					_logger.LogError($"Info row not found for row {row} and column {column}.");
				}

				Spew.WriteLine(() => $@"() [{SSeriesId}] GetCellValue({row},{column}) - ColInfo -> {DebugValueStr(value)}");
			}
			else if (column == ColRuntimeTrigger && isCategoryFormulaRow(row))
			{
				throw new NotImplementedException("===TODO EAT - column == ColRuntimeTrigger && isCategoryFormulaRow(row)");
			}
			else
			{
				// The adapter maps the cell to a property path; with no path the result is null.
				SelectionPath key = _dataAdapter.GetSelectionPathForProperty(row, column);
				if (key != null)
				{
					if (!_changes.TryGetProperty(key, out value))
					{
						_configData.TryGetProperty(key, out value);
					}
				}

				Spew.WriteLine(() => $@"() [{SSeriesId}] GetCellValue({row},{column}) - (fall-through) -> {DebugValueStr(value)}");
			}

			return value;
		}
		#endregion SpreadSheet API: protected override object GetCellValue_wrapped(int row, int column) ---

		#region SpreadSheet API: protected override void SetCellValue_wrapped(int row, int column, object value)
		/// <summary>
		/// Mirrors the getter's routing. Property values, rule-flag values and triggers go to
		/// `_changes` through setProperty and wait for recalculation, while layout, flags and info
		/// are written straight into the adapter's tables. Formula rows and column 0 only log, and
		/// isInitializing only changes the log prefix.
		/// </summary>
		protected override void SetCellValue_wrapped(int row, int column, object value, bool isInitializing = false)
		{
			string initPart = isInitializing ? "[init] " : "";

			//===  row indicates a message from the spreadsheet to read the given column/index in a special way  ===#
			if (row == 0) //--- 0  :lay
			{
				if (column != 4)
				{
					Spew.WriteLine(() => $@"() [{SSeriesId}] {initPart}SetCellValue({row,2},{column,2}) - RowLayout <- {DebugValueStr(value)}");
					// Convert.ToInt32 rounds to even, so 2.5 stores 2; a non-numeric value throws.
					_dataAdapter.RowLayout[column] = Convert.ToInt32(value);
				}
				else
				{
					Spew.WriteLine(() => $@"() [{SSeriesId}] {initPart}SetCellValue({row,2},{column,2}) - ParentConfigTrigger <- {DebugValueStr(value)}");
					SelectionPath key = _dataAdapter.GetSelectionPathForParentConfigTriggerProperty();
					setProperty(key, Convert.ToInt32(value));
				}
			}
			else if (FormulaBottom != -1 && row >= FormulaTop && row <= FormulaBottom)
			{
				Spew.WriteLine(() => $@"() [{SSeriesId}] {initPart}SetCellValue({row,2},{column,2}) - Formula/noop <- {DebugValueStr(value)}");
			}
			else if (FormulaBottom != -1 && row > FormulaBottom)
			{
				Spew.WriteLine(() => $@"() [{SSeriesId}] {initPart}SetCellValue({row,2},{column,2}) - RuleFlagProp <- {DebugValueStr(value)}");
				//===  the remaining rows in rule-flag configurations are the property/optionId combinations  ===#
				SelectionPath key = _dataAdapter.GetSelectionPathForRuleFlagPropValue(row, column);
				setProperty(key, value);
			}
			else if (column == 0) //--- PropId
			{
				Spew.WriteLine(() => $@"() [{SSeriesId}] {initPart}SetCellValue({row,2},{column,2}) - PropId/noop <- {DebugValueStr(value)}");
			}
			else if (column == 1) //--- Flags
			{
				Spew.WriteLine(() => $@"() [{SSeriesId}] {initPart}SetCellValue({row,2},{column,2}) - Flags <- {DebugValueStr(value)}");
				// Flags are stored as long, matching the long cast the getter uses when logging
				// them.
				_dataAdapter.RowFlags[row] = Convert.ToInt64(value);
			}
			else if (column == 2) //--- Info
			{
				Spew.WriteLine(() => $@"() [{SSeriesId}] {initPart}SetCellValue({row,2},{column,2}) - Info <- {DebugValueStr(value)}");
				_dataAdapter.Info[row] = value;
			}
			else if (column == ColRuntimeTrigger && isCategoryFormulaRow(row))
			{
				Spew.WriteLine(() => $@"() [{SSeriesId}] {initPart}SetCellValue({row,2},{column,2}) - RuntimeTrigger <- {DebugValueStr(value)}");
				SelectionPath key = _dataAdapter.GetSelectionPathForRuntimeCategoryTriggerProperty(row);
				setProperty(key, value);
			}
			else
			{
				// The copy keeps the logged value as the original, since value may be replaced
				// just below.
				Object value_ = value;
				Spew.WriteLine(() => $@"() [{SSeriesId}] {initPart}SetCellValue({row,2},{column,2}) - (fall-through) <- {DebugValueStr(value_)}");
				// A BooleanExpression is stored as its plain bool value.
				if (value is BooleanExpression b)
					value = b.BooleanValue;
				SelectionPath key = _dataAdapter.GetSelectionPathForProperty(row, column);
				setProperty(key, value);
			}
		}
		private void setProperty(SelectionPath selectionPath, object value)
		{
			// A null path drops the write without error.
			if (selectionPath != null) _changes.SetProperty(selectionPath, value);
		}
		#endregion SpreadSheet API: protected override void SetCellValue_wrapped(int row, int column, object value) ---

		#region SpreadSheet API: protected override string GetCellText_wrapped(int row, int column)
		protected override string GetCellText_wrapped(int row, int column)
		{
			// The text is the value's ToString; a null value gives null text.
			return GetCellValue_wrapped(row, column)?.ToString();
		}

		/// <summary>
		/// The width comes from the adapter; setting it always throws.
		/// </summary>
		public override int ColumnCount { get => _dataAdapter.MaxColumnCount; protected set => throw new InvalidOperationException("ColumnCount property cannot be set on PropSheetCalcEngine instances."); }
		protected override IEnumerable<PropSheet.PositionReference> getReferencedCellsExternalReference(int baseRow, int baseCol, ExternalReferenceExpression expression)
		{
			throw new NotImplementedException();
		}
		protected override IEnumerable<PropSheet.PositionReference> getReferencedCellsName(int baseRow, int baseCol, NameExpression expression)
		{
			throw new NotImplementedException();
		}
		#endregion SpreadSheet API: protected override string GetCellText_wrapped(int row, int column) ---
		#endregion spreadsheet interface
		#region supporting and/or convenience methods
		public void AddProperty(int row, int col)
		{
			// Writes null into the cell with the initialization flag, registering the property
			// without a value.
			SetCellValue(row, col, null, isInitializing: true);
		}
		/// <summary>
		/// A lazy iterator: nothing runs until enumerated, and each property is marked for
		/// recalculation only when the consumer asks for the next item after receiving its key. A
		/// caller that stops early therefore leaves the last received property unmarked.
		/// </summary>
		public IEnumerable<string> AddCalculatedProperties(string categoryId, int col)
		{
			IEnumerable<prop_ref> calculatedPropsForCat = _dataAdapter.CalculatedProperties.Where(propRef => StringExt.AreEqual(propRef.CategoryKey, categoryId));
			//===  add all the calculated properties  ===#
			foreach (prop_ref calculatedProp in calculatedPropsForCat)
			{
				yield return calculatedProp.PropertyKey;
				var row = _dataAdapter.GetRow(calculatedProp);
				Spew.WriteLine(() => $@"## [{SSeriesId}] Marking calculated property for recalculation: {calculatedProp}, row/col: {row}/{col}");
				_changes.MarkForRecalculate(_dataAdapter.GetSelectionPathForProperty(row, col));
			}
		}

		public void AddRemainingProperties(string categoryId, int col, HashSet<string> propsAlreadyAdded)
		{
			// Skips SalesCode, Description and Price, properties of other categories, and keys
			// already in propsAlreadyAdded.
			IEnumerable<prop_ref> remainingProps = _dataAdapter.Properties.Where(propRef => !isBaseProperty(propRef.PropertyKey) && StringExt.AreEqual(propRef.CategoryKey, categoryId) && !propsAlreadyAdded.Contains(propRef.PropertyKey));
			foreach (prop_ref prop in remainingProps)
			{
				var row = _dataAdapter.GetRow(prop);
				Spew.WriteLine(() => $@"## [{SSeriesId}] Adding additional property: {prop}, row/col: {row}/{col}");
				AddProperty(row, col);
			}
		}

		public void AddSpecialProperties()
		{
			var selectionPath = _dataAdapter.GetSelectionPathForParentConfigTriggerProperty();
			Spew.WriteLine(() => $@"## [{SSeriesId}] Adding special property: {selectionPath}");
			// Puts the parent config trigger into `_changes` with value 0; the path is fetched
			// again rather than reusing the one logged.
			setProperty(_dataAdapter.GetSelectionPathForParentConfigTriggerProperty(), 0);
		}

		#region SpreadSheet method stubs, if existing were used by another (marked internal) method
		private bool isCategoryFormulaRow(int row) => _dataAdapter.IsCategoryFormulaRow(row);

		private static bool isBaseProperty(string propId) => StringExt.AreEqual(propId, "SalesCode") || StringExt.AreEqual(propId, "Description") || StringExt.AreEqual(propId, "Price");

		/// <summary>
		/// Row 0, rule formula rows and columns 0 to 2 never hold properties. With
		/// alsoCheckChanges, a pending deletion wins; otherwise the property counts if either store
		/// has it, so a committed property deleted in `_changes` returns false.
		/// </summary>
		private bool PropExistsInConfig(int row, int column, bool alsoCheckChanges = false)
		{
			switch (row)
			{
				case 0:
				case int r when FormulaBottom != -1 && row >= FormulaTop && row <= FormulaBottom:
					return false;
				default:
					switch (column)
					{
						case 0: //--- PropId
						case 1: //--- Flags
						case 2: //--- Info
							return false;
						default:
							SelectionPath selectionPath = _dataAdapter.GetSelectionPathForProperty(row, column);
							if (selectionPath == null) return false;

							return alsoCheckChanges
								? !_changes.PropertyIsDeleted(selectionPath) && (_configData.HasProperty(selectionPath) || _changes.HasProperty(selectionPath))
								: _configData.HasProperty(selectionPath);
					}
			}
		}
		internal int FindSameCatPropRow(ICalcReference propReference, string propId) => findSameCatPropRowImpl(propReference.Row, propId);
		internal int FindSameCatPropRow(PropertyReference propReference, string propId) => findSameCatPropRowImpl(_dataAdapter.GetRow(propReference), propId);

		private int findSameCatPropRowImpl(int row, string propId)
		{
			// Finds the category that contains the row, then the row of propId in that same
			// category; a reference in category Paint with propId "Color" yields the row of
			// Paint's Color.
			string cat = _dataAdapter.FindCategoryIdContainingRow(row);
			return _dataAdapter.GetRow(new PropertyReference(cat, propId));
		}
		#endregion
		#endregion supporting and/or convenience methods
		#endregion implementation of basic methods

		/// <summary>
		/// Yields debug lines describing the context. A null Formulas or ExternalFunctions prints a
		/// count of 0, and the RuleFlagIds line appears only for formulas that have them.
		/// </summary>
		internal static IEnumerable<string> spew_debugWriteConfigContext(ConfigContext configContext, string desc, string sseriesId)
		{
			yield return @"-- [" + sseriesId + @"] " + desc + @":";
			yield return @"--   - Id:  " + configContext.Id;
			yield return $@"--   - PublishDate:  {configContext.PublishDate}";
			yield return $"--   - Properties ({configContext.Properties.Count}):\r\n" + string.Join("\r\n", 
				configContext.Properties.Select(p => $@"--       {p.Key, -40} ({p.Value?.Type.Name ?? "(null)"})"));
			yield return
		$@"--   - Formulas ({configContext.Formulas?.Count ?? 0}):"
		+ (configContext.Formulas == null
				? string.Empty : "\r\n" + string.Join("\r\n", configContext.Formulas
						  .Select(f =>
								  $@"--     {f.Key,-60}: BoundProperties ({f.Value.BoundProperties.Count}):  {
									  string.Join(", ", f.Value.BoundProperties.Select(p => p?.PropRef?.ToString() ?? "(null)"))
								  }"
				+ (f.Value?.RuleFlagIds != null ? $@"
--     {"   ",-60}: RuleFlagIds:  {Diag.NullableObjectInfo(f.Value?.RuleFlagIds)}" : string.Empty)
																																			  )));
			yield return
		$@"--   - ExternalFunctions ({
			(configContext.ExternalFunctions?.RegisteredFunctions.Count() ?? 0)}):  {
		string.Join(", ", (configContext.ExternalFunctions?.RegisteredFunctions ?? Enumerable.Empty<string>()).Select(e => e ?? "(null)"))
				}";
			yield break;
		}
	}
}
