/*
 * Wraps a spreadsheet whose rows encode configuration properties, giving typed reads and writes,
 * flag lookup, recalculation and change tracking over an abstract cell facade that subclasses
 * implement. Row 0 holds layout bookmarks; initFlags copies them and every row's flag word into
 * fields, after which HasFlag, RowDataType and the state-row offset arithmetic read the cached
 * array instead of cells. FromCache builds a FarPoint-backed or calc-engine-backed sheet, then
 * runs CullUnused, InitSheetFunctions, initForUser and optionally the rule initializers, in that
 * order. Writes go through setProperty, which converts text by the row's data type, records the
 * cell as modified and hands raw and formula values to an update delegate. The rule flag loaders
 * fill per-option columns by merging sorted query rows against the sheet's option-id row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Renlerio.CalcEngine;
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Microsoft.Data.SqlClient;
using System.Data.OleDb;
using Renlerio.Common.AbstractDataTypes.Graphs;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Messaging;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Mpc.DataAccess.OleDb;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.Core.Utility.Globalization;
using Renlerio.Core.Utility.Xml;
using Renlerio.Imaging.Lib;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.ExtensionQueries;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.PropSheetAbstractions;
using Renlerio.MPC.Common.Utility;
using FarPoint.CalcEngine;
using FarPoint.Web.Spread;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Renlerio.RegexLib.WebConfig;

namespace Renlerio.MPC.Common
{
	public abstract partial class PropSheet : IPropSheetCalc
	{
        public const string RuleFlagPrefix = "_RF_";

        /// <summary>
        /// Property metadata for the engine's model and series language, set by initForUser;
        /// GetPropValueFormatted reads it, so sheets built without an engine cannot format values
        /// through it.
        /// </summary>
        private MasterPropertySet _propertySet;
        /// <summary>
        /// Caches searched for dynamic-query results. InitSheetFunctions adds the user and global
        /// dynamic caches in that order, then each distinct cache of a dynamic-query custom
        /// function, and the lookup methods near the end of the class walk this list front to back,
        /// stopping at the first hit.
        /// </summary>
        protected readonly List<ICustomFunctionCache> DynamicQueryCachesProt;

        /// <summary>
        /// Wraps a function definition together with this sheet before it is passed to
        /// AddCustomFunction.
        /// </summary>
        private CustomFunction toCustomFunction(CustomFunctionBase fn) => new CustomFunction(this, fn);

        /// <summary>
        /// Matches property tokens in text templates: "[.Prop]" fills RELATIVE, "[Cat.Prop]" fills
        /// SPECIFIC with CATID, where the category may contain hyphens; VALUE holds the text inside
        /// the brackets, and ExplicitCapture keeps only the named groups.
        /// </summary>
        private static readonly Regex _regexPropertyToken = new Regex(
            @"\[((?'RELATIVE'\.(?'VALUE'(?'PROPID'\w+)))|(?'SPECIFIC'(?'VALUE'(?'CATID'[\w-]+)\.(?'PROPID'\w+))))\]",
            RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);

        #region worksheet layout

        /// <summary>
        /// Row 0 is a layout row: its leading cells hold the row bookmarks below, which initFlags
        /// reads and the boundary property setters write back.
        /// </summary>
        internal const int RowLayout = 0;

        // column bookmarks
        internal const int ColFormulaTop = 0;
        internal const int ColFormulaBottom = 1;
        internal const int ColCategoryTop = 2;
        internal const int ColCategoryBottom = 3;
        /// <summary>
        /// The parent-config trigger counter lives in this column of the layout row;
        /// ParentConfigTriggerValue reads and writes it.
        /// </summary>
        internal const int ColParentConfigTrigger = 4;
        /// <summary>
        /// Columns 5 and 6 of the layout row bound the global aggregates area; initFlags loads them
        /// and the GlobalAggregates properties write them back.
        /// </summary>
        internal const int ColGlobalAggregatesTop = 5;
        internal const int ColGlobalAggregatesBottom = 6;

        // first column that is used for user props; column index starts at 0
        internal const int InitialColumnIndex = 4;

        /// <summary>
        /// A1 form of the trigger cell: column E is index 4 and row 1 is index 0, matching
        /// RowLayout and ColParentConfigTrigger.
        /// </summary>
        internal const string ParentConfigCellRef = "$E$1";

        /// <summary>
        /// Format string for a runtime category trigger cell; {0} is filled with an A1 row number,
        /// and column E matches RuntimeCatTriggerCol.
        /// </summary>
        internal const string RuntimeCatTriggerCelRef = "$E${0}";
        internal const int RuntimeCatTriggerCol = 4;

        // maximum number of rows in the sheet
        public const int MaxRowCount = 1048576;

        // maximum number of columns in a sheet (physical for compile, logical for use)
        private const int MaxPhysicalColumnCount = 16384;
        // maximum number of rows in a sheet (physical for compile, logical for use)
        private const int MaxPhysicalRowCount = 1048576;

        #endregion

        // first row that is available for user props
        public const int RowSysProps = 1;

        /// <summary>
        /// Fixed columns of each property row: 0 holds the id, 1 the flag word, 2 the info text and
        /// 3 the value; methods that take a selection read and write the selection's column instead
        /// of 3.
        /// </summary>
        public const int ColPropId = 0;
        public const int ColFlags = 1;
        public const int ColInfo = 2;
        public const int ColVal = 3;

        /// <summary>
        /// Letters of ColInfo (2) and ColVal (3) for A1 references; SetPropRef builds its reference
        /// with ValColLetter.
        /// </summary>
        public const string InfoColLetter = "C";
        public const string ValColLetter = "D";

        /// <summary>
        /// Property row flags by what the page reads them for; the same bits as <see cref="PropSheetFlag"/>.
        /// The state rows under a property follow in the compiler's order: ListPct (override),
        /// SelectionError, ViewDisabled, HasConditionalList.
        /// </summary>
        internal static class PropertyFlag
        {
            public const long Hidden = PropSheetFlag.Hide;
            public const long Visibility = PropSheetFlag.VisCalc;
            public const long Previewable = PropSheetFlag.Previewable;
            public const long PriceListSpecific = PropSheetFlag.IsPriceListProp;
            public const long AllowBlanks = PropSheetFlag.AllowNulls;
            public const long ListQuery = PropSheetFlag.SrcQuery;
            public const long ListPct = PropSheetFlag.Overridable;
            public const long SelectionError = PropSheetFlag.ErrorFormula;
            public const long ViewDisabled = PropSheetFlag.PropStateFormula;
            public const long HasConditionalList = PropSheetFlag.DynamicQuery;
        }

        /// <summary>
        /// Source names returned by GetPropSource, one per source flag, with SrcSystem also serving
        /// as the fallback when the masked flags match no single source.
        /// </summary>
        public const string SrcConstant = "Constant";
        public const string SrcInput = "Input";
        public const string SrcList = "List";
        public const string SrcLookup = "Lookup";
        public const string SrcFormula = "Formula";
        public const string SrcMatch = "Match";
        public const string SrcRange = "Range";
        public const string SrcSystem = "System";
        public const string SrcField = "Field";
        public const string SrcQuery = "Query";

        /// <summary>
        /// Data type names returned by GetPropDataType, which only ever yields one of these three.
        /// </summary>
        public const string DataTypeText = "Text";
        public const string DataTypeNumber = "Number";
        public const string DataTypeBoolean = "Boolean";

        /// <summary>
        /// Empty values per data type; GetEmptyValue hands back the same values for value cells.
        /// </summary>
        public const string EmptyText = "";
        public const int EmptyNumber = 0;
        public const bool EmptyBoolean = false;

        /// <summary>
        /// Flag word of each row from 0 to CategoryBottom, filled by initFlags. While it is null,
        /// HasFlag and HasAnyFlag parse the flags cell instead; GetFlags indexes it directly, and
        /// IsProperty uses it once built.
        /// </summary>
        private long[] _flags;

        /// <summary>
        /// Distance from a property row with the Overridable flag to its calculated-value row;
        /// GetPropDataRow adds it.
        /// </summary>
        protected const int OffsetActualFormula = 1;

        /// <summary>
        ///     The top boundary of the property formulas.
        /// </summary>
        protected int FormulaTopProt;

        /// <summary>
        ///     The lower boundary of the property formulas.
        /// </summary>
        protected int FormulaBottomProt;

        // first row of the category area
        protected int CategoryTopProt;

        // last row of the category area
        protected int CategoryBottomProt;

        /// <summary>
        /// Global aggregate bounds, loaded from layout columns 5 and 6 by initFlags.
        /// </summary>
        protected int GlobalAggregatesTopProt;

        protected int GlobalAggregatesBottomProt;

        /// <summary>
        /// Initializes (or reinitializes) the properties of each runtime category associated with this property sheet.
        /// </summary>
        public abstract void InitRuntimeCategoryProps();

        public abstract void InitRuleFlagProps();

        public abstract void InitRuleFlagInitPropVals();

        internal abstract SheetView GetSheetDirect();

        /// <summary>
        /// Series id used in trace lines; null when the sheet has no engine.
        /// </summary>
        protected string SSeriesId => Engine?.SeriesId;

        /// <summary>
        /// Indicates whether this property sheet is created for a temporary purpose
        /// </summary>
        protected bool IsTemporary { get; }

        // the Spread instance hooked into the Spread service, which we use for CalcEngine computation
        protected CompatEngine CompatEngineProt = null;

        // timezones
        protected TimeZoneInfo UserTimeZoneProt = null;

        // the row index of the config display name if set
        protected int ConfigDisplayRowProt = -1;        

        /// <summary>
        /// Packed row/column keys of cells written since the last reset; fromRowCol builds each
        /// key, so a cell appears here once however often it is written.
        /// </summary>
        private readonly HashSet<ulong> _modifiedProps = new HashSet<ulong>();
        /// <summary>
        /// Write count per cell, keyed by the packed key plus row and column; only
        /// ClearAllModifiedProps empties it, and RemoveModifiedProp leaves it untouched.
        /// </summary>
        private readonly Dictionary<(ulong, int, int), long> _modifiedPropCount =
            new Dictionary<(ulong, int, int), long>();

        /// <summary>
        /// Mask of the low 32 bits, made from 32 ones parsed as base 2 (4294967295); _rowMask is
        /// the same shifted into the high 32 bits, so toRowCol can split a key built by fromRowCol.
        /// </summary>
        private static readonly string _ones = new string('1', 32);
        private static readonly ulong _colMask = Convert.ToUInt64(_ones, 2);
        private static readonly ulong _rowMask = _colMask << 32;

        /// <summary>
        /// Set while DeleteSelection runs so AddModifiedProp and RemoveModifiedProp do nothing
        /// unless called with ignoreSuspension.
        /// </summary>
        private bool _suspendTrackingModifiedProps = false;

        /// <summary>
        /// DynamicQueryCachesProt starts empty and is filled by InitSheetFunctions; a null engine,
        /// as the compile and file factories pass, leaves the engine-backed members such as
        /// initForUser out of reach.
        /// </summary>
        protected PropSheet(TimeZoneInfo userTimeZone, CompatEngine compatEngine, bool isTemporary = false)
        {
            UserTimeZoneProt = userTimeZone;
            CompatEngineProt = compatEngine;
            IsTemporary = isTemporary;
            DynamicQueryCachesProt = new List<ICustomFunctionCache>();
        }

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Called by FromCache before InitializeRuleFlags when generateRules is set; the base does
        /// nothing.
        /// </summary>
        public virtual void InitializeRuleFormulas()
        {
        }

        public virtual void InitializeRuleFormulaValues()
        {
        }

        public virtual void InitializeRuleFlags()
        {
        }

        /// <summary>
        /// Resets the state of the property sheet to that when first initialized.
        /// Clients or event handlers are required to explicitly call this if needed.
        /// </summary>
        public virtual void ResetState()
        {
        }

        public virtual void EmitInitComplete()
        {
        }

        public virtual void EmitLoadComplete()
        {
        }

        public virtual void EmitEngineInitialized()
        {
        }

        public abstract object[,] GetArray(int row, int column, int rowCount, int columnCount);

        #region Factory methods

        /// <summary>
        ///     Properties are created by the compiler from files. This method constructs a
        ///     <see cref="PropSheet" /> instance for this purpose. For calculation purposes, refer to
        ///     <see cref="FromCache" />.
        /// </summary>
        /// <param name="rowCount">
        ///     Specifies the number of rows needed in the property sheet.
        /// </param>
        /// <returns>A <see cref="PropSheet" /> instance unrelated to any cached <see cref="SheetView" />.</returns>
        /// <remarks>
        ///     Unlike <see cref="FromCache" />, the user parameter and <see cref="CompatEngine" /> are not initialized by this
        ///     method.
        /// </remarks>
        internal static PropSheetFarPoint ForCompile(int rowCount)
        {
            // The sheet gets the requested rows, zero columns, and the manual, iterative
            // calculation settings of InitSheetImpl.
            SheetView sheet = CreateSheet(rowCount);

            // No engine is attached, so none of FromCache's CullUnused, function setup or
            // initForUser runs for a compile sheet, and HasFlag reads flags straight from cells.
            PropSheetFarPoint propSheet = new PropSheetFarPoint(sheet, TimeZoneInfo.Local, null);

            return propSheet;
        }

        /// <summary>
        ///     Retrieves and returns a new <see cref="PropSheet" /> instance for calculation purposes using the
        ///     sheet corresponding to the specified series. The PropSheet instance is initialized as necessary.
        /// </summary>
        /// <param name="masterCategoryOptionInfo"></param>
        /// <param name="compatEngine"></param>
        /// <param name="forceFarPoint"></param>
        /// <param name="isTemporary"></param>
        /// <param name="forceAdv">as forceFarPoint: the sheet the calc-engine adapters are built from</param>
        /// <param name="generateRules">also initializes the sheet's rule formulas and rule flags</param>
        /// <param name="useCache">take the series' pooled <see cref="SheetView" />, as forceFarPoint</param>
        /// <returns>
        ///     A <see cref="PropSheet" /> instance based on a cached <see cref="SheetView" />.
        /// </returns>
        internal static PropSheet FromCache(MasterCategoryOptionInfo masterCategoryOptionInfo, CompatEngine compatEngine, bool forceFarPoint = false, bool isTemporary = false,
            bool forceAdv = false, bool generateRules = false, bool useCache = false)
        {
            // Pool proxy from the engine's graph; it provides both the pooled sheet for the series
            // and the file name recorded at the end.
            PropSheetPoolProxy pool = compatEngine.Graph.PropSheetPoolProxy;

            PropSheet propSheet;
            // Any of the four switches picks the FarPoint sheet taken from the pool; otherwise a
            // calc-engine sheet is built from the master cache's data adapter and calculation
            // engine for this category option info, with a config state channel and a logger from
            // the service provider.
            if (PropSheetSettings.Current.UseFarPoint || forceFarPoint || forceAdv || useCache)
            {
                propSheet = new PropSheetFarPoint(pool.Retrieve(compatEngine.Series), compatEngine.UserState.TimeZone,
                    compatEngine, isTemporary);
            }
            else
            {
                var dataAdapter = MasterCache.GetConfigDataAdapter(masterCategoryOptionInfo, compatEngine);

                ICalculationEngine calcEngine = MasterCache.GetCalculationEngine(masterCategoryOptionInfo, compatEngine, dataAdapter);
                propSheet = new PropSheetCalcEngine(calcEngine, dataAdapter, MessageHelper.GetConfigStateChannel(),
                    MasterServiceProvider.Current.GetRequiredService<ILogger<PropSheetCalcEngine>>(),
                compatEngine.UserState.TimeZone, compatEngine, isTemporary);
            }

            // Order matters: CullUnused trims the sheet first, InitSheetFunctions registers
            // functions against the engine's caches, and initForUser builds the flag cache before
            // setting system properties, since TryGetSystemPropertyRow scans only up to
            // CategoryTopProt, which stays 0 until initFlags has run.
            propSheet.CullUnused(masterCategoryOptionInfo);

            propSheet.InitSheetFunctions();

            propSheet.initForUser();

            // Rule formulas are initialized before rule flags.
            if (generateRules)
            {
                propSheet.InitializeRuleFormulas();
                propSheet.InitializeRuleFlags();
            }

            // so we know where it came from!
            propSheet.FileName = pool.GetFileName(compatEngine.Series);

            return propSheet;
        }

        /// <summary>
        /// Opens a PropSheet saved by the compiler and <see cref="SaveToExcel"/>. 
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>
        ///     A new instance is independent of any caching strategy meaning all changes will
        ///     be propagated to the new instance but not to subsequent calls for a new instance
        /// </returns>
        public static PropSheet FromFile(string fileName)
        {
            // Loading is left to PropSheetUtil.Open; no engine setup runs here, so HasFlag keeps
            // reading the flags cell and engine-dependent members are not prepared.
            PropSheet propSheet = PropSheetUtil.Open(fileName);

            // so we know where it came from!
            propSheet.FileName = fileName;

            return propSheet;
        }

        /// <summary>
        /// Opens a PropSheet from a raw file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>
        ///     A new instance is independent of any caching strategy meaning all changes will
        ///     be propagated to the new instance but not to subsequent calls for a new instance
        /// </returns>
        public static PropSheet FromRawFile(string fileName)
        {
            // The raw file yields a SheetView that FromSheetDirect wraps with the local time zone
            // and no engine.
            PropSheetRawFile propSheetFile = PropSheetRawFile.LoadFromFile(fileName);

            SheetView sheet = propSheetFile.GetSheet(true);

            PropSheet propSheet = FromSheetDirect(sheet);

            // so we know where it came from!
            propSheet.FileName = fileName;

            return propSheet;
        }

        /// <summary>The method saves any property sheet as a Microsoft Excel file.</summary>
        /// <returns>True if the file has been saved (or overwritten) or False if it has failed to be saved.</returns>
        public static bool SaveToExcel(PropSheet propSheet, string fileName)
        {
            return PropSheetUtil.SaveExcel(propSheet, fileName, emitFormulas: false);
        }

        /// <summary>
        ///     Wraps a <see cref="SheetView" /> for PropSheet use.
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        /// <remarks>
        ///     The <see cref="PropSheet" /> instance references the same <see cref="SheetView" />, so all
        ///     changes to properties will propagate to this instance and to the sheet from <paramref name="sheet" /> simultaneously.
        /// </remarks>
        internal static PropSheet FromSheetDirect(FarPoint.Web.Spread.SheetView sheet)
        {
            // Uses the local time zone and no engine, like ForCompile.
            PropSheet propSheet = new PropSheetFarPoint(sheet, TimeZoneInfo.Local, null);

            return propSheet;
        }

        /// <summary>
        /// ColumnCount starts at colCount, 0 by default; AllocateColumn only ever raises it.
        /// </summary>
        internal static SheetView CreateSheet(int rowCount, Int16 colCount = 0)
        {
            SheetView sheet = new SheetView
            {
                RowCount = rowCount,
                ColumnCount = colCount
            };

            InitSheetImpl(sheet);

            return sheet;
        }
        #endregion
#region Recalculation

        /// <summary>
        /// Raised around OnRecalculate by Recalculate, and only when neither recursion limit has
        /// been reached.
        /// </summary>
        public event EventHandler BeforeRecalculate;
        public event EventHandler AfterRecalculate;

        public bool AllowCustomFunctionRecalc { get; set; }

        /// <summary>
        /// Recalculates the property sheet.
        /// </summary>
        public void Recalculate()
        {
            // The measurement is ended on every path: the early returns end it inside the try, the
            // normal path after the finally.
            var perfWrap = PerfMeasure.MeasureWrap.StartNew("PropSheet.Recalculate",
                WebConfiguratorSettings.PerfMeasureForceGarbageCollection);

            // A non-positive RecalcMaxDepth setting means 32767 (Int16.MaxValue); the same limit
            // caps both counters.
            int recalcMaxDepth = ExpSettings.Site.CPQ.RecalcMaxDepth > 0 ? ExpSettings.Site.CPQ.RecalcMaxDepth : Int16.MaxValue;

            try
            {
                // Both counters rise on each entry, including reentrant calls from event handlers;
                // depth falls again in the finally, but the iteration count is cleared only when
                // the outermost call finishes. With a limit of 3, a handler that calls Recalculate
                // once per nested pass reaches depth 2 each time, yet the fourth entry since the
                // outermost call began sees an iteration count of 4 and returns without
                // recalculating or raising events.
                ActiveRecalcDepthCount++;
                ActiveRecalcIterCount++;

                if (ActiveRecalcDepthCount > recalcMaxDepth)
                {
                    perfWrap?.End();
                    return;
                }

                if (ActiveRecalcIterCount > recalcMaxDepth)
                {
                    perfWrap?.End();
                    return;
                }
                
                if (!IsTemporary) Spew.WriteLine(() => $"cc ===> [{SSeriesId}] BeforeRecalculate");
                BeforeRecalculate?.Invoke(this, EventArgs.Empty);
                if (!IsTemporary) Spew.WriteLine(() => $"cc ===< [{SSeriesId}] BeforeRecalculate");
                // BeforeRecalculate handlers run before the subclass recalculation and
                // AfterRecalculate handlers after it; if a handler throws, the rest is skipped but
                // the finally still restores the counters.
                OnRecalculate();
                if (!IsTemporary) Spew.WriteLine(() => $"cc ===> [{SSeriesId}] AfterRecalculate");
                AfterRecalculate?.Invoke(this, EventArgs.Empty);
                if (!IsTemporary) Spew.WriteLine(() => $"cc ===< [{SSeriesId}] AfterRecalculate");
            }
            finally
            {
                ActiveRecalcDepthCount--;
                if (ActiveRecalcDepthCount == 0)
                {
                    ActiveRecalcIterCount = 0;
                }
            }
            perfWrap?.End();
        }

        /// <summary>
        /// Trace wrapper around the subclass's OnRecalculate_wrapped; as with every trace pair in
        /// this class, temporary sheets write no trace lines.
        /// </summary>
        protected void OnRecalculate()
        {
            if (!IsTemporary) Spew.WriteLine(() => $"cc> [{SSeriesId}] OnRecalculate ...");
            OnRecalculate_wrapped();
            if (!IsTemporary) Spew.WriteLine(() => $"cc< [{SSeriesId}] OnRecalculate ...");
        }

        /// <summary>
        /// Depth counts nested Recalculate calls in progress; the iteration count counts all
        /// entries since the outermost call started.
        /// </summary>
        protected int ActiveRecalcDepthCount;
        protected int ActiveRecalcIterCount;

        internal CompatEngine Engine => CompatEngineProt;

        protected abstract void OnRecalculate_wrapped();

        /// <summary>
        /// Maximum number of iterations the recalc engine may execute to resolve a circular reference.
        /// </summary>
        public abstract int RecalcMaximumIterations { get; set; }

#endregion
#region Introspection

        /// <summary>
        /// Name of the file from which this property sheet was loaded, if applicable. Empty if not loaded from file.
        /// </summary>
        public string FileName { get; private set; }

        public string GetText(int row, int column) => GetCellText(row, column);

        public abstract void CreateSystemProperty(int r, string propId, long flags);

        /// <summary>
        /// Uses the enum member name as the property id.
        /// </summary>
        public void CreateSystemProperty(int r, SystemProperty sysProp, long flags)
        {
            CreateSystemProperty(r, sysProp.ToString(), flags);
        }

        public bool TryGetSystemPropertyRow(SystemProperty sysProp, out int result) =>
            TryGetSystemPropertyRow(sysProp.ToString(), out result);

        /// <summary>
        /// Linear scan of rows 1 to CategoryTopProt comparing column 0 with StringExt.AreEqual; the
        /// first match wins, and result stays -1 when none is found, including before initFlags has
        /// set CategoryTopProt.
        /// </summary>
        public bool TryGetSystemPropertyRow(string sysPropId, out int result)
        {
            bool retVal = false;
            result = -1;

            for (int r = 1; r <= CategoryTopProt; r++)
            {
                if (StringExt.AreEqual(GetCellText(r, ColPropId), sysPropId))
                {
                    result = r;
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        ///     Sets the value of a system property
        /// </summary>
        /// <param name="sysProp">SystemProperty you wish to set</param>
        /// <param name="val">Value you wish to set the SystemProperty to</param>
        /// <returns>True if the system property was found and set</returns>
        public bool SetSystemProperty(SystemProperty sysProp, bool val) => SetSystemProperty(sysProp, val ? "true" : "false");

        /// <summary>
        ///     Sets the value of a system property
        /// </summary>
        /// <param name="sysProp">SystemProperty you wish to set</param>
        /// <param name="val">Value you wish to set the SystemProperty to</param>
        /// <returns>True if the system property was found and set</returns>
        public bool SetSystemProperty(SystemProperty sysProp, string val) => SetSystemProperty(sysProp.ToString(), val);

        /// <summary>
        ///     Sets the value of a system property
        /// </summary>
        /// <param name="propId">Id of the SystemProperty you wish to set (without the $ and $ characters)</param>
        /// <param name="val">Value you wish to set the SystemProperty to</param>
        /// <returns>True if the system property was found and set</returns>
        public bool SetSystemProperty(string propId, string val)
        {
            // Fails without writing when the row is not found; otherwise SetProperty converts the
            // text by the row's data type, with null and range checks on, and records the cell as
            // modified.
            return TryGetSystemPropertyRow(propId, out var r) && SetProperty(val, r, ColVal);
        }

        /// <summary>
        ///     Sets the value of a system property and returns the row where it was found
        /// </summary>
        /// <param name="sysProp">SystemProperty you wish to set</param>
        /// <param name="val">Value you wish to set the SystemProperty to</param>
        /// <param name="r">Row where the system property was found</param>
        /// <returns>True if the system property was found and set</returns>
        public bool SetSystemProperty(SystemProperty sysProp, bool val, out int r) => SetSystemProperty(sysProp.ToString(), val ? "true" : "false", out r);

        /// <summary>
        ///     Sets the value of a system property and returns the row where it was found
        /// </summary>
        /// <param name="sysProp">SystemProperty you wish to set</param>
        /// <param name="val">Value you wish to set the SystemProperty to</param>
        /// <param name="r">Row where the system property was found</param>
        /// <returns>True if the system property was found and set</returns>
        public bool SetSystemProperty(SystemProperty sysProp, string val, out int r) => SetSystemProperty(sysProp.ToString(), val, out r);

        /// <summary>
        ///     Sets the value of a system property and returns the row where it was found
        /// </summary>
        /// <param name="propId">Id of the SystemProperty you wish to set (without the $ and $ characters)</param>
        /// <param name="val">Value you wish to set the SystemProperty to</param>
        /// <param name="r">Row where the system property was found</param>
        /// <returns>True if the system property was found and set</returns>
        public bool SetSystemProperty(string propId, string val, out int r)
        {
            return TryGetSystemPropertyRow(propId, out r) && SetProperty(val, r, ColVal);
        }

        /// <summary>
        /// Returns the unformatted text, or null when the property row is absent, whereas a
        /// conversion failure inside GetPropTextUnformatted yields an empty string.
        /// </summary>
        public string GetSystemProperty(SystemProperty sysProp)
        {
            string propCode = sysProp.ToString();
            int r;

            return TryGetSystemPropertyRow(propCode, out r) ? GetPropTextUnformatted(r, ColVal) : null;
        }

        /// <summary>
        /// Reads the typed value via GetPropValue and converts it with Convert.ChangeType; a
        /// missing row, a null value or a value that is not IConvertible gives default(T). Date
        /// rows come back as ISO 8601 strings, so T = DateTime depends on ChangeType parsing that
        /// text, and a value ChangeType cannot convert throws, since nothing here catches it.
        /// </summary>
        public T GetSystemProperty<T>(SystemProperty sysProp)
        {
            if (TryGetSystemPropertyRow(sysProp, out var r))
            {
                var val = GetPropValue(r, ColVal) as IConvertible;
                if (val == null)
                    return default(T);

                return (T)Convert.ChangeType(val, typeof(T));
            }

            return default(T);
        }

        protected static void InitSheetImpl(SheetView sheet)
        {
            // A setting of 0 means 32767 iterations.
            int recalcMaxIterations = ExpSettings.Site.CPQ.RecalcMaxIterations == 0
                ? Int16.MaxValue
                : ExpSettings.Site.CPQ.RecalcMaxIterations;

            // Automatic calculation is off so cells are not recalculated on each change, and
            // iteration is on so circular references are resolved by repeated passes, at most
            // MaximumIterations of them.
            sheet.AutoCalculation = false;
            sheet.Iteration = true;
            sheet.MaximumIterations = recalcMaxIterations;
        }

        public abstract int ColumnCount { get; protected set; }

        internal virtual void CullUnused(MasterCategoryOptionInfo mcoi)
        {
        }

        public abstract Renlerio.MPC.Common.PropSheetAbstractions.ICalcReference GetPropReference(int r, int c);

        public abstract Renlerio.MPC.Common.PropSheetAbstractions.ICalcReference GetPropReference(string propCode);

        public abstract CustomFunctionBase GetCustomFunctionByName(string name);

        protected abstract void InitSheetEvents();

        private protected abstract void AddCustomFunction(CustomFunction customFunction);

        public abstract bool IsPropSheetError(object val);

        // wrapper for ease of unit testing
        protected void InitSheetFunctions()
        {

            // Sheet events are hooked before any function is registered.
            InitSheetEvents();

            ICustomFunctionCache localCache;
            ICustomFunctionCache dynamicQueryCache;
            ICustomFunctionCache runtimeCatCache;
            ICustomFunctionCache userDynamicQueryCache;
            ICustomFunctionCache userRuntimeCatCache;
            ICustomFunctionCache globalDynamicQueryCache;
            ICustomFunctionCache globalRuntimeCatCache;

            IDynamicQuerySettings dynamicQuerySettings;
            int publishSetId;

            // With an engine, caches named Common, DynamicQuery and RuntimeCatQuery are allocated
            // at two levels: user-level ones from the graph's function cache and series-level ones
            // from the master cache's function query cache for the series.
            if (CompatEngineProt != null)
            {
                FunctionQueryCache fqc = MasterCache.GetFunctionQueryCache(Engine.Series);
                ICustomFunctionCache localUserCache = CompatEngineProt.Graph.FunctionCache.Alloc<CustomFunctionCache>("Common");
                userDynamicQueryCache = CompatEngineProt.Graph.FunctionCache.Alloc<CustomFunctionCache>("DynamicQuery");
                userRuntimeCatCache = CompatEngineProt.Graph.FunctionCache.Alloc<CustomFunctionCache>("RuntimeCatQuery");
                ICustomFunctionCache localGlobalCache = fqc.Alloc("Common");
                globalDynamicQueryCache = fqc.Alloc("DynamicQuery");
                globalRuntimeCatCache = fqc.Alloc("RuntimeCatQuery");

                // QueryCacheType decides which level backs the unsuffixed query functions: None
                // and User use the user caches and differ only in the DynamicQuerySettings
                // argument, Global uses the series-level ones. The User and Global variants
                // registered below get their own level whatever the type, and an unknown type
                // throws InvalidEnumArgumentException.
                switch (Engine.PublishSetInfo.QueryCacheType)
                {
                    case QueryCacheType.None:
                        localCache = localUserCache;
                        dynamicQueryCache = userDynamicQueryCache;
                        runtimeCatCache = userRuntimeCatCache;
                        dynamicQuerySettings = new DynamicQuerySettings(true);
                        break;
                    case QueryCacheType.User:
                        localCache = localUserCache;
                        dynamicQueryCache = userDynamicQueryCache;
                        runtimeCatCache = userRuntimeCatCache;
                        dynamicQuerySettings = new DynamicQuerySettings(false);
                        break;
                    case QueryCacheType.Global:
                        localCache = localGlobalCache;
                        dynamicQueryCache = globalDynamicQueryCache;
                        runtimeCatCache = globalRuntimeCatCache;
                        dynamicQuerySettings = new DynamicQuerySettings(false);
                        break;
                    default:
                        throw new System.ComponentModel.InvalidEnumArgumentException(nameof(Engine.PublishSetInfo.QueryCacheType),
                            (int)Engine.PublishSetInfo.QueryCacheType, typeof(QueryCacheType));
                }

                // Both dynamic query caches are searched later whatever the cache type, the user
                // one first.
                DynamicQueryCachesProt.Add(userDynamicQueryCache);
                DynamicQueryCachesProt.Add(globalDynamicQueryCache);

                publishSetId = CompatEngineProt.PublishSetId;
            }
            else
            {
                // Without an engine, as for compile and file sheets, every cache and the settings
                // are null and the publish set id is -1, yet the same built-in functions are still
                // registered.
                localCache = null;
                dynamicQueryCache = null;
                runtimeCatCache = null;
                dynamicQuerySettings = null;
                userDynamicQueryCache = null;
                userRuntimeCatCache = null;
                globalDynamicQueryCache = null;
                globalRuntimeCatCache = null;
                publishSetId = -1;
            }

            // Subclass hook, run before the built-in registrations below.
            InitCustomFunctions();

            // Built-in functions: those taking a cache get the level chosen above, the user and
            // global variants their fixed level, and the date and time functions the user's time
            // zone.
            AddCustomFunction(toCustomFunction(new DBLookup(localCache) { PublishSetId = publishSetId }));
            AddCustomFunction(toCustomFunction(new DBLookupIF(localCache) { PublishSetId = publishSetId }));
            AddCustomFunction(toCustomFunction(new ERPSQL(localCache)));
            AddCustomFunction(toCustomFunction(new ERPSQLIF(localCache)));
            AddCustomFunction(toCustomFunction(new ERPSQLVolatile()));
            AddCustomFunction(toCustomFunction(new ERPSQLVolatileIF()));
            AddCustomFunction(toCustomFunction(new AvaTax()));
            AddCustomFunction(toCustomFunction(new AvaTaxLineAmount(localCache)));
            AddCustomFunction(toCustomFunction(new AvaTaxLineAmountIF(localCache)));
            AddCustomFunction(toCustomFunction(new MatchEx()));
            AddCustomFunction(toCustomFunction(new TextEx()));
            AddCustomFunction(toCustomFunction(new ConcatenateEx()));
            AddCustomFunction(toCustomFunction(new CountDistinct()));
            AddCustomFunction(toCustomFunction(new LongDescription()));
            AddCustomFunction(toCustomFunction(new DupCheck()));
            AddCustomFunction(toCustomFunction(new IsInRange()));
            AddCustomFunction(toCustomFunction(new IsInList()));
            AddCustomFunction(toCustomFunction(new PropValue()));
            AddCustomFunction(toCustomFunction(new IsOverridden()));
            AddCustomFunction(toCustomFunction(new RegexMatch()));
            AddCustomFunction(toCustomFunction(new RegexExtract()));
            AddCustomFunction(toCustomFunction(new RegexReplace()));
            AddCustomFunction(toCustomFunction(new CompositeImageUrl()));
            AddCustomFunction(toCustomFunction(new GetDbLookupTableName()));
            AddCustomFunction(toCustomFunction(new GetDbListName()));
            AddCustomFunction(toCustomFunction(new IsNull()));
            AddCustomFunction(toCustomFunction(new Null()));
            AddCustomFunction(toCustomFunction(new IsSessionReadOnly()));
            AddCustomFunction(toCustomFunction(new FormattedValue()));
            AddCustomFunction(toCustomFunction(new SavedConfigValue()));
            AddCustomFunction(toCustomFunction(new ListValue()));
            AddCustomFunction(toCustomFunction(new ListValueBool()));
            AddCustomFunction(toCustomFunction(new ListValueNum()));
            AddCustomFunction(toCustomFunction(new ListValueDate()));
            AddCustomFunction(toCustomFunction(new QueryValueBool()));
            AddCustomFunction(toCustomFunction(new QueryValueNum()));
            AddCustomFunction(toCustomFunction(new QueryValueText()));
            AddCustomFunction(toCustomFunction(new CreateListSQL(dynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new CreateListSQLIF(dynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new CreateListSQLUser(userDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new CreateListSQLUserIF(userDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new CreateListSQLGlobal(globalDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new CreateListSQLGlobalIF(globalDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QuerySQL(dynamicQueryCache, dynamicQuerySettings)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QuerySQLIF(dynamicQueryCache, dynamicQuerySettings)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QuerySQLUser(userDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QuerySQLUserIF(userDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QuerySQLGlobal(globalDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QuerySQLGlobalIF(globalDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QuerySQLVolatile(userDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QuerySQLVolatileIF(userDynamicQueryCache)));            
            AddCustomFunction(toCustomFunction(new CreateListLib(dynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new CreateListLibIF(dynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new CreateListLibUser(userDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new CreateListLibUserIF(userDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new CreateListLibGlobal(globalDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new CreateListLibGlobalIF(globalDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QueryLib(dynamicQueryCache, dynamicQuerySettings)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QueryLibIF(dynamicQueryCache, dynamicQuerySettings)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QueryLibUser(userDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QueryLibUserIF(userDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QueryLibGlobal(globalDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QueryLibGlobalIF(globalDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QueryLibVolatile(userDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new Renlerio.MPC.Common.CustomFunctions.QueryLibVolatileIF(userDynamicQueryCache)));
            AddCustomFunction(toCustomFunction(new InternalDate(UserTimeZoneProt)));
            AddCustomFunction(toCustomFunction(new InternalDateValue(UserTimeZoneProt)));
            AddCustomFunction(toCustomFunction(new InternalNow(UserTimeZoneProt)));
            AddCustomFunction(toCustomFunction(new InternalTime(UserTimeZoneProt)));
            AddCustomFunction(toCustomFunction(new InternalTimeValue(UserTimeZoneProt)));
            AddCustomFunction(toCustomFunction(new InternalToday(UserTimeZoneProt)));
            AddCustomFunction(toCustomFunction(new InternalSqlDateTimeFormat()));
            AddCustomFunction(toCustomFunction(new InternalMid()));
            AddCustomFunction(toCustomFunction(new InternalIRR()));
            AddCustomFunction(toCustomFunction(new InternalIRRIF()));
            AddCustomFunction(toCustomFunction(new RuntimeCat_CreateListSQL(runtimeCatCache)));
            AddCustomFunction(toCustomFunction(new RuntimeCat_CreateListSQLIF(runtimeCatCache)));
            AddCustomFunction(toCustomFunction(new RuntimeCat_CreateListSQLUser(userRuntimeCatCache)));
            AddCustomFunction(toCustomFunction(new RuntimeCat_CreateListSQLUserIF(userRuntimeCatCache)));
            AddCustomFunction(toCustomFunction(new RuntimeCat_CreateListSQLGlobal(globalRuntimeCatCache)));
            AddCustomFunction(toCustomFunction(new RuntimeCat_CreateListSQLGlobalIF(globalRuntimeCatCache)));
            AddCustomFunction(toCustomFunction(new RuntimeCat_CreateListLib(runtimeCatCache)));
            AddCustomFunction(toCustomFunction(new RuntimeCat_CreateListLibIF(runtimeCatCache)));
            AddCustomFunction(toCustomFunction(new RuntimeCat_CreateListLibUser(userRuntimeCatCache)));
            AddCustomFunction(toCustomFunction(new RuntimeCat_CreateListLibUserIF(userRuntimeCatCache)));
            AddCustomFunction(toCustomFunction(new RuntimeCat_CreateListLibGlobal(globalRuntimeCatCache)));
            AddCustomFunction(toCustomFunction(new RuntimeCat_CreateListLibGlobalIF(globalRuntimeCatCache)));
            AddCustomFunction(toCustomFunction(new RuntimeCat(runtimeCatCache)));
            AddCustomFunction(toCustomFunction(new Localize()));
            AddCustomFunction(toCustomFunction(new PropChangeNotify()));
            AddCustomFunction(toCustomFunction(new NotifyEval()));
            AddCustomFunction(toCustomFunction(new ChildValue()));
            AddCustomFunction(toCustomFunction(new ParentValue()));
            AddCustomFunction(toCustomFunction(new ParentReference()));
            AddCustomFunction(toCustomFunction(new HasChildConfiguration()));
            AddCustomFunction(toCustomFunction(new ShiftLeft()));
            AddCustomFunction(toCustomFunction(new ShiftRight()));
            AddCustomFunction(toCustomFunction(new BitAnd()));
            AddCustomFunction(toCustomFunction(new BitOr()));
            AddCustomFunction(toCustomFunction(new BitXor()));
            AddCustomFunction(toCustomFunction(new BitNot()));
            AddCustomFunction(toCustomFunction(new Throw()));

            // Only add custom functions like queries during usage, as opposed to when
            // propsheets are being created.
            if (HttpContext.Current != null && CompatEngineProt != null)
            {

                // The configuration context of the user state supplies the per-session custom
                // functions.
                WebConfiguratorContext context = CompatEngineProt.UserState.ConfigContext;

                IEnumerable<CustomFunctionBase> customFunctions;
                // Functions come from the context's builder when it has any, otherwise from the
                // context's own list, which may be null.
                if (context.CustomFunctionBuilder != null && context.CustomFunctionBuilder.HasFunctions)
                    customFunctions = context.CustomFunctionBuilder.CreateFunctions();
                else
                    customFunctions = context.CustomFunctions;

                if (customFunctions != null)
                {
                    foreach (CustomFunctionBase customFunction in customFunctions)
                    {
                        AddCustomFunction(toCustomFunction(customFunction));

                        // A dynamic-query function's cache joins the searched caches once, even
                        // when several functions share it.
                        if (customFunction.IsDynamicQueryFunction)
                        {
                            var fnCache = customFunction.Cache;

                            if (fnCache != null && !DynamicQueryCachesProt.Contains(fnCache))
                            {
                                DynamicQueryCachesProt.Add(fnCache);
                            }
                        }
                    }
                }

                // Load dll files defining custom functions.
                foreach (var fn in CustomFunctionLoader.GetFunctions())
                {
                    AddCustomFunction(toCustomFunction(fn));
                }
                
                // Metadata functions are added last, and only in this web-request branch.
                AddMetadataFunctions();
            }
        }

        private protected virtual void InitCustomFunctions()
        {
        }

        private protected virtual void AddMetadataFunctions()
        {
        }

        private void initForUser()
        {
            // Must run first: the system property setters below locate rows by scanning up to
            // CategoryTopProt, which initFlags sets.
            initFlags();

            // The created, modified and updated stamps all receive the same UTC instant in ISO
            // 8601 form.
            string curUtc = DateTimeExt.ToIso8601(System.DateTime.UtcNow);
            SetSystemProperty(SystemProperty.configcreatedon, curUtc);
            SetSystemProperty(SystemProperty.configmodifiedon, curUtc);
            SetSystemProperty(SystemProperty.configupdatedon, curUtc);

            // The publish set id is written in invariant culture; this method requires an engine,
            // as FromCache supplies.
            SetSystemProperty(SystemProperty.publishsetid, CompatEngineProt.PublishSetId.ToString(CultureInfo.InvariantCulture));
            // Property metadata used for formatting, matched to the graph's series language
            // culture.
            _propertySet = MasterCache.GetPropertySet(CompatEngineProt.Model, CompatEngineProt.Graph.CurrentSeriesLanguageCulture);
        }
        private void initFlags()
        {
            // Layout bookmarks from row 0; Convert.ToInt32 turns an empty cell into 0.
            FormulaTopProt = Convert.ToInt32(GetCellValue(RowLayout, ColFormulaTop));
            FormulaBottomProt = Convert.ToInt32(GetCellValue(RowLayout, ColFormulaBottom));
            CategoryTopProt = Convert.ToInt32(GetCellValue(RowLayout, ColCategoryTop));
            CategoryBottomProt = Convert.ToInt32(GetCellValue(RowLayout, ColCategoryBottom));
            GlobalAggregatesTopProt = Convert.ToInt32(GetCellValue(RowLayout, ColGlobalAggregatesTop));
            GlobalAggregatesBottomProt = Convert.ToInt32(GetCellValue(RowLayout, ColGlobalAggregatesBottom));

            // One slot per row from 0 to CategoryBottom, row 0 being the layout row; rows below
            // CategoryBottom fall outside the cache, so HasFlag and HasAnyFlag report false for
            // them from then on.
            _flags = new long[CategoryBottomProt + 1];
            _flags[0] = 0;

            for (int r = RowSysProps; r <= CategoryBottomProt; ++r)
            {
                // Empty flag cells count as 0.
                object o = GetCellValue(r, ColFlags);
                _flags[r] = o == null ? (long)0 : Convert.ToInt64(o);

                // Remembers the first row whose id is ConfigurationDisplayName; later matches are
                // ignored.
                if (ConfigDisplayRowProt < 0 && "ConfigurationDisplayName".IsEqualTo(GetCellValue(r, ColPropId) as string))
                {
                    ConfigDisplayRowProt = r;
                }
            }
        }

        public IEnumerable<PropSheetRowDebugInfo> EnumPropSheetRowsForDebug()
        {
            // Reads the bound and flags from cells rather than the cache, so it works on sheets
            // that never ran initFlags; rows are produced lazily as the caller iterates.
            int rowCount = Convert.ToInt32(GetCellValue(RowLayout, ColCategoryBottom));
            for (int r = RowSysProps; r <= rowCount; r++)
            {
                object o = GetCellValue(r, ColFlags);
                long intVal = o == null ? (long)0 : Convert.ToInt64(o);
                // Only core property rows get a client id; other rows get an empty string.
                yield return new PropSheetRowDebugInfo
                {
                    RowIndex = r,
                    ClientId =
                        Renlerio.Core.Utility.BitOp.IsSet(ref intVal, PropSheetFlag.RowPropertyCore)
                            ? Renlerio.MPC.Common.PropSheet.GetPropertyClientId(r)
                            : string.Empty,
                    Name = this.GetCellText(r, ColPropId),
                    FlagsValue = intVal,
                    Flags = convertFlagsToString(intVal)
                };
            }
        }

        internal static string convertFlagsToString(long flagsValue) 
        {
            var flags = new BitField(flagsValue);
            var descriptions = new DelimitedString(", ");
            // Zero maps to the first description; otherwise description i names bit i-1, so a
            // value of 5 (bits 0 and 2) gives descriptions 1 and 3 joined with ", ". Bits beyond
            // the table's upper bound are not listed.
            if (flags.Value == 0L)
            {
                descriptions.Append(PropSheetFlag.Descriptions[0]);
            }
            else
            {
                for (int i = 1; i <= PropSheetFlag.Descriptions.GetUpperBound(0); i++)
                {
                    if (flags.IsSet((1L << (i - 1))))
                        descriptions.Append(PropSheetFlag.Descriptions[i]);
                }
            }

            return descriptions.ToString();
        }

        public string GetConfigDisplayName()
        {
            // Null when initFlags found no ConfigurationDisplayName row; otherwise the formatted
            // text of that row's value.
            if (ConfigDisplayRowProt < 0)
                return null;

            return GetPropText(ConfigDisplayRowProt, ColVal);
        }

        public void AllocateColumn(int c)
        {
            // Only grows the column count: with ColumnCount 3, AllocateColumn(5) sets 6, while
            // AllocateColumn(1) changes nothing.
            if (c + 1 > ColumnCount)
                ColumnCount = c + 1;
        }

        public void SetPropRef(string propCode, int r)
        {
            // Registers propCode against the value cell of row r, in A1 form built from
            // ValColLetter.
            AddPropRef(propCode, PropSheetUtil.MakeCellRef(r, ValColLetter, true));
        }

        public abstract void AddPropRef(string propCode, string propRef);

        public void DeleteSelection(string categoryId, CategoryPropSheetInfo cpsi, int col, int selCount)
        {
            // Tracking is suspended during the delete so cells cleared or moved by
            // OnDeleteSelection are not recorded as modified; afterwards the flag is set to false,
            // not to any value it held before.
            try
            {
                _suspendTrackingModifiedProps = true;
                OnDeleteSelection(categoryId, cpsi, col, selCount);
            }
            finally
            {
                _suspendTrackingModifiedProps = false;
            }
        }

        protected abstract void OnDeleteSelection(string categoryId, CategoryPropSheetInfo cpsi, int col, int selCount);

        internal void SetPropId(int r, string valu)
        {
            SetCellValue(r, ColPropId, valu);
        }

        public string GetPropId(int r)
        {
            // Null cells read as an empty string; the cast throws if the id cell holds a
            // non-string value.
            return (string) (GetCellValue(r, ColPropId) ?? string.Empty);
        }

        public string GetPropSource(int r)
        {
            // AllPropertySources is bits 3 through 11 (8 + 16 + ... + 2048), one bit per source.
            // Exactly one must be set; none, or more than one, falls to SrcSystem. Reads _flags, so
            // initFlags must have run.
            long f = (_flags[r] & PropSheetFlag.AllPropertySources); 
            switch (f)
            {
                case PropSheetFlag.SrcConstant:
                    return SrcConstant;
                case PropSheetFlag.SrcField:
                    return SrcField;
                case PropSheetFlag.SrcQuery:
                    return SrcQuery;
                case PropSheetFlag.SrcInput:
                    return SrcInput;
                case PropSheetFlag.SrcList:
                    return SrcList;
                case PropSheetFlag.SrcRange:
                    return SrcRange;
                case PropSheetFlag.SrcFormula:
                    return SrcFormula;
                case PropSheetFlag.SrcLookup:
                    return SrcLookup;
                case PropSheetFlag.SrcMatch:
                    return SrcMatch;
                default:
                    return SrcSystem;
            }
        }

        public string GetInfo(int r)
        {
            return GetCellText(r, ColInfo);
        }

        public string GetListInfo(int r)
        {
            // Only the part before the first "|" is the list id, so info "ListA|meta" gives
            // "ListA"; text without "|" is returned whole.
            string info = GetCellText(r, ColInfo);

            int i = info.IndexOf("|");
            if (i >= 0)
            {
                info = info.Left(i);
            }

            return info;
        }

        internal object GetCellValueDirect(int r, int c)
        {
            // Public pass-throughs to the traced cell facade; SetCellValueDirect skips data type
            // conversion, modification tracking and flag handling.
            return GetCellValue(r, c);
        }

        public void SetCellValueDirect(int r, int c, object value, bool isInitializing = false)
        {
            SetCellValue(r, c, value, isInitializing);
        }

        public DateTime? GetPropDateTime(int r, int c)
        {
            DateTime? value;
            try
            {
                object v = GetCellValue(r, c);
                // Null and NullExpression become null only on nullable rows; on other rows they
                // are handed to the conversion like any other value.
                if ((v is null || v is NullExpression) && allowNulls(r))
                    value = null;
                else
                {
                    // The row's RowTimeZoneIndependent flag and the user's time zone decide how
                    // DateTimeUtil converts the value to UTC.
                    bool tzIndependent = HasFlag(r, PropSheetFlag.RowTimeZoneIndependent);
                    value = DateTimeUtil.ToUtcDateTime(v, UserTimeZoneProt, tzIndependent);
                }
            }
            catch (Exception)
            {
                // Any conversion failure yields the current UTC time rather than an error or null.
                value = DateTime.UtcNow;
            }
            return value;
        }
        public decimal GetPropDecimal(int r, int c)
        {
            object valu = null;
            decimal d;
            try
            {
                valu = GetCellValue(r, c);
                // Convert.ToDecimal turns null into 0 and parses strings by the current culture;
                // anything it rejects, such as "abc", is logged and returns 0.
                d = Convert.ToDecimal(valu);
            }
            catch (Exception ex)
            {
                Log.WriteDiagExceptionIf(DiagSwitches.PropSheet, ex,
                    () => String.Format("Unable to convert \"{0}\" to decimal (ref [{1}]: {2}, {3}).", valu, GetPropId(r), r, c));
                d = decimal.Zero;
            }

            return d;
        }

        public decimal? GetNullablePropDecimal(int r, int c)
        {
            object valu = null;
            decimal? d;
            try
            {
                valu = GetCellValue(r, c);
                // Null and values whose text is empty give null; a value that fails to convert
                // still gives 0, not null.
                if (String.IsNullOrEmpty(valu?.ToString()))
                {
                    d = null;
                    return d;
                }
                d = Convert.ToDecimal(valu);
            }
            catch (Exception ex)
            {
                Log.WriteDiagExceptionIf(DiagSwitches.PropSheet, ex,
                    () => String.Format("Unable to convert \"{0}\" to decimal (ref [{1}]: {2}, {3}).", valu, GetPropId(r), r, c));
                d = decimal.Zero;
            }

            return d;
        }

        private string getPropDecimalAsString(int r, int c)
        {
            string v;

            // Non-nullable rows always produce a number formatted in CultureUtil.DefaultCulture;
            // nullable rows produce an empty string when the value is empty.
            if(!HasFlag(r, PropSheetFlag.RowIsNullable))
                v = GetPropDecimal(r, c)
                    .ToString(CultureUtil.DefaultCulture);
            else
            {
                v = GetNullablePropDecimal(r, c)
                    ?.ToString(CultureUtil.DefaultCulture);
                if(v is null)
                {
                    v = string.Empty;
                }
            }

            return v;
        }

        public decimal GetPropDecimalWithDateTimeCheck(int r, int c)
        {

            object value = null;
            decimal result;
            try
            {
                value = GetCellValue(r, c);
                // Dates are turned into OLE Automation dates, so 1 January 2000 at midnight gives
                // 36526; everything else goes through Convert.ToDecimal, and failures are logged
                // and give 0.
                if (value is DateTime dateValue)
                    result = Convert.ToDecimal(dateValue.ToOADate());
                else
                    result = Convert.ToDecimal(value);
            }

            catch (Exception ex)
            {
                Log.WriteDiagExceptionIf(DiagSwitches.PropSheet, ex,
                    () =>
                    {
                        return String.Format("Unable to convert \"{0}\" to decimal (ref [{1}]: {2}, {3}).", value,
                            GetPropId(r), r, c);
                    });
                result = decimal.Zero;
            }

            return result;
        }
        
        public bool GetPropBoolean(int r, int c)
        {
            object o = GetCellValue(r, c);
            bool ret;
            // Only a real bool counts: the text "true" or the number 1 in the cell gives false.
            ret = o is bool
                ? (bool) o
                : false;
            return ret;
        }

        public string GetPropText(int r, int c)
        {
            return GetCellText(r, c);
        }

        public string GetPropTextUnformatted(int r, int c)
        {
            try
            {
                // Picks the text form by data type: numbers without display formatting, bools as
                // True or False, dates and times as ISO 8601 in UTC or empty when null, and
                // anything else as the cell's text; any exception gives an empty string.
                long dataType = RowDataType(r);
                switch (dataType)
                {
                    case PropSheetFlag.RowPropertyNum:
                    {
                        return getPropDecimalAsString(r, c);
                    }
                    case PropSheetFlag.RowPropertyBool:
                    {
                        return GetPropBoolean(r, c).ToString();
                    }
                    case PropSheetFlag.RowPropertyDate:
                    case PropSheetFlag.RowPropertyTime:
                    case PropSheetFlag.RowPropertyTimespanDays:
                    {
                        DateTime? dt = GetPropDateTime(r, c);
                        return dt == null ? string.Empty : DateTimeExt.ToIso8601(dt.Value);
                    }
                    default:
                        return GetPropText(r, c);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public string GetPropTextUnformatted(string propCode)
        {
            // GetCellRow resolves the property code, then the row's value column is read.
            int r = GetCellRow(propCode);
            return GetPropTextUnformatted(r, ColVal);
        }

        public string GetPropValueFormatted(string propCode)
        {
            return GetPropValueFormatted(GetCellRow(propCode), ColVal);
        }

        public string GetPropValueFormatted(int r, int c)
        {
            string propCode;
            // Rows up to CategoryTop hold system properties, which the property set knows under an
            // "mpc." prefix; category rows use their id as it stands.
            if (r <= CategoryTopProt)
            {
                propCode = "mpc." + GetPropId(r);
            }
            else
            {
                propCode = GetPropId(r);
            }

            var p = _propertySet.GetProperty(propCode);
            // Price-formatted properties use the engine's price format; others are formatted with
            // no extra format object.
            return p.HasPriceFormat
                ? p.ApplyFormat(GetPropValue(r, c), CompatEngineProt.PriceFormat, null)
                : p.ApplyFormat(GetPropValue(r, c), (PropertyFormatBase)null, null);
        }

        public object GetPropValue(int r, int c)
        {
            object value = GetCellValue(r, c);
            // An empty cell on a nullable row comes back as null; on other rows it falls through
            // as null, so numbers become 0, bools false and text the cell's text.
            if (value is null || value is NullExpression)
            {
                if (allowNulls(r))
                    return null;
                else // force default value for specified property type
                    value = null;
            }
            // Sheet error values are passed back unchanged rather than converted.
            if (IsPropSheetError(value))
                return value;

            // Since PropSheet does not store date time values as string any more, here we must
            // correctly format the raw value as string.
            long dataType = RowDataType(r);
            switch (dataType)
            {
                case PropSheetFlag.RowPropertyNum:
                {
                    return _cdec(value ?? 0);
                }
                case PropSheetFlag.RowPropertyBool:
                {
                    return _cbool(value ?? false);
                }
                case PropSheetFlag.RowPropertyDate:
                case PropSheetFlag.RowPropertyTime:
                case PropSheetFlag.RowPropertyTimespanDays:
                {
                    bool tzIndependent = HasFlag(r, PropSheetFlag.RowTimeZoneIndependent);
                    return DateTimeExt.ToIso8601(
                        DateTimeUtil.ToUtcDateTime(value, UserTimeZoneProt, tzIndependent));
                }
                default:
                    // Text rows return the cell's display text, not the raw value.
                    return GetPropText(r, c);
            }

            // Timespans become days (12 hours gives 0.5), empty text gives 0, dates become OLE
            // Automation dates, and conversion failures are logged and give 0.
            decimal _cdec(object v)
            {
                try
                {
                    switch (v)
                    {
                        case TimeSpan timeSpan:
                            return Convert.ToDecimal(timeSpan.TotalDays);
                        case string text:
                            return !string.IsNullOrEmpty(text) ? Convert.ToDecimal(text) : decimal.Zero;
                        case DateTime dateTime:
                            return Convert.ToDecimal(dateTime.ToOADate());
                        default:
                            return Convert.ToDecimal(v);
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteDiagExceptionIf(DiagSwitches.PropSheet, ex,
                        () => String.Format("Unable to convert \"{0}\" to decimal (ref [{1}]: {2}, {3}).", v ?? "NULL", GetPropId(r), r, c));
                    return decimal.Zero;
                }
            }

            // Anything but a true bool, including null, is false.
            static bool _cbool(object v) => v is bool b && b;
        }

        public object ProcessPropValue(object val, int r, int c)
        {
            // Same conversion as GetPropValue, applied to a supplied value instead of the cell;
            // the only difference is that text rows use Convert.ToString, so null becomes an empty
            // string.
            if (val == null || val is NullExpression)
            {
                if (allowNulls(r))
                    return null;

                val = null; // force default value for specified property type
            }
            if (IsPropSheetError(val))
                return val;

            long dataType = RowDataType(r);
            switch (dataType)
            {
                case PropSheetFlag.RowPropertyNum:
                {
                    return _cdec(val ?? 0);
                }
                case PropSheetFlag.RowPropertyBool:
                {
                    return _cbool(val ?? false);
                }
                case PropSheetFlag.RowPropertyDate:
                case PropSheetFlag.RowPropertyTime:
                case PropSheetFlag.RowPropertyTimespanDays:
                {
                    bool tzIndependent = HasFlag(r, PropSheetFlag.RowTimeZoneIndependent);
                    return DateTimeExt.ToIso8601(DateTimeUtil.ToUtcDateTime(val, UserTimeZoneProt, tzIndependent));
                }
                default:
                    return Convert.ToString(val);
            }

            decimal _cdec(object v)
            {
                try
                {
                    switch (v)
                    {
                        case TimeSpan timeSpan:
                            return Convert.ToDecimal(timeSpan.TotalDays);
                        case string text:
                            return !string.IsNullOrEmpty(text) ? Convert.ToDecimal(text) : decimal.Zero;
                        case DateTime dateTime:
                            return Convert.ToDecimal(dateTime.ToOADate());
                        default:
                            return Convert.ToDecimal(v);
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteDiagExceptionIf(DiagSwitches.PropSheet, ex,
                        () => String.Format("Unable to convert \"{0}\" to decimal (ref [{1}]: {2}, {3}).", v ?? "NULL", GetPropId(r), r, c));
                    return decimal.Zero;
                }
            }

            static bool _cbool(object v) => v is bool b && b;
        }

        public object GetPropValue(string propCode)
        {
            int row = GetCellRow(propCode);
            return GetPropValue(row, ColVal);
        }

        public string GetPropDataType(string propCode)
        {
            int row = GetCellRow(propCode);
            return GetPropDataType(row);
        }

        public string GetPropDataType(int r)
        {
            // Only Text and Number are tested; every other row, including date and time rows
            // carrying neither flag, reports Boolean, and the display-state readers switch on
            // exactly these three names.
            return HasFlag(r, PropSheetFlag.RowPropertyText) ? DataTypeText : (HasFlag(r, PropSheetFlag.RowPropertyNum) ? DataTypeNumber : DataTypeBoolean);
        }

        public int GetRowForDynamicQuery(int r)
        {
            // The dynamic query row follows the property row and whichever state rows precede it.
            // For row 10 with Overridable and PropStateFormula but no error row, the result is 10
            // + 1 + 0 + 1 + 1 = 13; rows without RowHasDynamicQuery give 0.
            if (!HasFlag(r, PropSheetFlag.RowHasDynamicQuery)) return 0;

            return r
                   + (HasFlag(r, PropSheetFlag.Overridable) ? 1 : 0)
                   + (HasFlag(r, PropSheetFlag.RowHasError) ? 1 : 0)
                   + (HasFlag(r, PropSheetFlag.PropStateFormula) ? 1 : 0)
                   + 1;
        }

        public string GetPropDynamicQueryKey(int r, int c)
        {
            int r2 = GetRowForDynamicQuery(r);
            // Null when the row has no dynamic query row; otherwise the text at the given column
            // of that row.
            return (r2 == 0) ? null : GetPropText(r2, c);
        }

        public long RowDataType(int r)
        {
            // The first matching flag wins in the order Text, Date, Time, TimespanDays, Number,
            // and a row with none of them is Boolean; a Number row that gains a date flag through
            // UpdateFlagsForDateTimeFormat therefore reads as a date.
            if (HasFlag(r, PropSheetFlag.RowPropertyText)) return PropSheetFlag.RowPropertyText;
            else if (HasFlag(r, PropSheetFlag.RowPropertyDate)) return PropSheetFlag.RowPropertyDate;
            else if (HasFlag(r, PropSheetFlag.RowPropertyTime)) return PropSheetFlag.RowPropertyTime;
            else if (HasFlag(r, PropSheetFlag.RowPropertyTimespanDays)) return PropSheetFlag.RowPropertyTimespanDays;
            else if (HasFlag(r, PropSheetFlag.RowPropertyNum)) return PropSheetFlag.RowPropertyNum;
            else return PropSheetFlag.RowPropertyBool;
        }

        /// <summary>
        /// Row 1's value cell holds the total, read with GetPropDecimal so a bad value gives 0.
        /// </summary>
        public decimal TotalPrice => GetPropDecimal(RowSysProps, ColVal);

        public int GetPropDataRow(PropData propData, int r)
        {
            // State rows under a property come in a fixed order, each present only when its flag
            // is set: calculated value, error, display state, dynamic query, child-config trigger.
            // For row 10 with Overridable, RowHasError and RowHasDynamicQuery, Value is 10,
            // CalculatedValue 11, IsError 12, IsHidden and IsReadOnly 12, DynamicListId and
            // DynamicQueryCacheKey 13, and ChildConfigTrigger 13.
            int offsCalc = HasFlag(r, PropSheetFlag.Overridable) ? OffsetActualFormula : 0;
            int offsError = HasFlag(r, PropSheetFlag.RowHasError) ? 1 : 0;
            int offsDisplay = HasFlag(r, PropSheetFlag.PropStateFormula) ? 1 : 0;
            int offsDL = HasFlag(r, PropSheetFlag.RowHasDynamicQuery) ? 1 : 0;
            int offsChild = HasFlag(r, PropSheetFlag.RowHasChildConfigurationTrigger) ? 1 : 0;

            switch (propData)
            {
                case PropData.Value: return r;
                case PropData.CalculatedValue: return r + offsCalc;
                case PropData.IsError: return offsError < 0 ? -1 : r + offsCalc + offsError;
                case PropData.IsHidden: return r + offsCalc + offsError + offsDisplay;
                case PropData.IsReadOnly: return r + offsCalc + offsError + offsDisplay;
                case PropData.DynamicListId: return r + offsCalc + offsError + offsDisplay + offsDL;
                case PropData.DynamicQueryCacheKey: return r + offsCalc + offsError + offsDisplay + offsDL;
                case PropData.ChildConfigTrigger: return r + offsCalc + offsError + offsDisplay + offsDL + offsChild;
            }

            // Reached only for a PropData value that none of the cases handle.
            throw new ArgumentException("Unknown PropData designation: " + propData.ToString());

        }

        public object GetPropData(PropData propData, int r, int c=ColVal)
        {
            // Non-core rows give null, so IsHidden and IsReadOnly, which cast the result to bool,
            // throw for them.
            if (!HasFlag(r, PropSheetFlag.RowPropertyCore))
                return null;

            int dataRow = GetPropDataRow(propData, r);

            // Each case tests its own flag, because GetPropDataRow returns a neighbouring row when
            // that state row is absent.
            switch (propData)
            {
                case PropData.Value:
                case PropData.CalculatedValue:
                    return GetPropValue(dataRow, c);
                case PropData.IsError:
                    return (HasFlag(r, PropSheetFlag.RowHasError) && dataRow != -1 && GetPropBoolean(dataRow, c));
                case PropData.IsHidden:
                    // The Hide flag hides the row outright; otherwise the display-state row
                    // decides.
                    return HasFlag(r, PropSheetFlag.Hide)
                    || (HasFlag(r, PropSheetFlag.PropStateFormula)
                    && GetPropertyDisplayStateDirect(dataRow, c) == ClientDisplayState.Hidden);
                case PropData.IsReadOnly:
                    // Read-only only when a display-state row exists and evaluates to
                    // PropertyLocked.
                    return HasFlag(r, PropSheetFlag.PropStateFormula) && GetPropertyDisplayStateDirect(dataRow, c) == ClientDisplayState.PropertyLocked;
                case PropData.DynamicListId:
                    // The list id comes from the dynamic query row's info column, before any "|".
                    return HasFlag(r, PropSheetFlag.RowHasDynamicQuery) ? GetListInfo(dataRow) : null;
                case PropData.DynamicQueryCacheKey:
                    return HasFlag(r, PropSheetFlag.RowHasDynamicQuery) ? GetPropText(dataRow, c) : null;
                case PropData.ChildConfigTrigger:
                    // The trigger count is truncated to int; rows without the trigger give 0.
                    return (HasFlag(r, PropSheetFlag.RowHasChildConfigurationTrigger) 
                        ? (int)GetPropDecimal(dataRow, c) 
                        : 0);
            }

            throw new ArgumentException("Unknown PropData designation: " + propData.ToString());
        }

        public bool IsHidden(int r, int c=ColVal)
        {
            return (bool)GetPropData(PropData.IsHidden, r, c);
        }

        public bool IsReadOnly(int r, int c=ColVal)
        {
            return (bool)GetPropData(PropData.IsReadOnly, r, c);
        }

        public bool HasOverrideValue(int r, int c)
        {
            if (!IsTemporary) Spew.WriteLine(()=>string.Format("cc> () [{0}] {1}({2,2},{3,2}) ...", SSeriesId, nameof(HasOverrideValue), r, c));
            var result = HasOverrideValue_wrapped(r, c);
            if (!IsTemporary) Spew.WriteLine(()=>string.Format("cc< () [{0}] {1}({2,2},{3,2}) - returning {4}", SSeriesId, nameof(HasOverrideValue), r, c, result));
            return result;
        }
        protected abstract bool HasOverrideValue_wrapped(int r, int c);

        public bool SetProperty(string val, int r, int c)
        {
            // Writes with flag checks on: empty text on a nullable row stores null, and range rows
            // are clamped.
            return setProperty(val, r, c, RowDataType(r), true, updateCellAccordingToFlags);
        }

        public bool SetPropertyFromUser(UserProperty prop, string val, ISelection sel = null)
        {
            // Without a selection the value column is written; otherwise the selection's column.
            int c = sel != null ? sel.Col : ColVal;
            
            // Throws when the property is not editable, or when it is read-only in that column and
            // not listed in the engine's ChangeableProps; the final true marks the value as coming
            // from the client for date coercion.
            if (!prop.IsEditable || IsReadOnly(prop.Row, c) && !isPropChangedBySetRule(prop))
                throw new Exception("Unable to assign value to property [" + GetPropId(prop.Row) + "].");

            var dataType = RowDataType(prop.Row);
            return setProperty(val, prop.Row, c, dataType, true, updateCellAccordingToFlags, prop, sel, true);
        }

        private bool isPropChangedBySetRule(UserProperty prop)
        {
            // True only when the engine has a ChangeableProps collection that contains this
            // property.
            return CompatEngineProt.ChangeableProps != null && CompatEngineProt
                           .ChangeableProps.Contains(prop);
        }

        public bool SetProperty(string val, int r, int c, long dataType)
        {
            return setProperty(val, r, c, dataType, true, updateCellAccordingToFlags);
        }

        /// <summary>
        /// Packs the row into the high 32 bits and the column into the low 32: row 3, column 5
        /// gives 3 × 4294967296 + 5 = 12884901893.
        /// </summary>
        private static ulong fromRowCol(int r, int c) => (((ulong)r << 32) + (ulong)c);

        /// <summary>
        /// Reverses fromRowCol: masking 12884901893 with _rowMask and shifting gives row 3, and its
        /// low 32 bits give column 5.
        /// </summary>
        private static (int row, int col) toRowCol(ulong ul) =>
        (
            row: (int)((ul & _rowMask) >> 32),
            col: (int)(ul & _colMask)
        );

        internal bool HasModifiedProp(int r, int c) => _modifiedProps.Contains(fromRowCol(r, c));

        internal IEnumerable<KeyValuePair<(long, int, int), long>> GetModifiedPropCounts()
        {
            // Keys are cast to long; for non-negative rows the packed key stays below 2^63, so the
            // cast keeps its value.
            foreach (var item in _modifiedPropCount)
            {
                yield return new KeyValuePair<(long, int, int), long>(((long)item.Key.Item1, item.Key.Item2, item.Key.Item3), item.Value);
            }
        }

        internal string PrintModifiedPropCount(int recordCount)
        {
            var stringBldr = new StringBuilder();

            // Lists the recordCount most written cells, highest count first, one line each; counts
            // and ids are zero-padded to six digits, and a row whose category or id cannot be read
            // is logged and printed with blank names.
            foreach (var item in GetModifiedPropCounts().OrderByDescending(x => x.Value).Take(recordCount))
            {
                string catId = null;
                string propId = null;

                try
                {
                    catId = GetCatId(item.Key.Item2);
                    propId = GetPropId(item.Key.Item2);
                }
                catch (Exception e)
                {
                    Log.WriteException(e, $"Error getting modified prop count for row {item.Key.Item2}, and column {item.Key.Item3}");
                }

                stringBldr.AppendLine($"ModifiedProps: Total={item.Value.ToString("000000")}, ID={item.Key.Item1.ToString("000000")}, Row={item.Key.Item2}, Col={item.Key.Item3}, Prop={catId}.{propId}");
            }

            string strModPropTps = stringBldr.ToString();
            return strModPropTps;
        }

        protected void AddModifiedProp(int r, int c, bool ignoreSuspension = false)
        {
            // Every call bumps the per-cell count while the set holds the cell once; both are
            // skipped while tracking is suspended unless ignoreSuspension is set.
            if(_suspendTrackingModifiedProps && !ignoreSuspension) return;
            
            var key = fromRowCol(r, c);
            var keyVal = (key, r, c);
            long count;
            if (_modifiedPropCount.TryGetValue(keyVal, out count))
            {
                _modifiedPropCount[keyVal] = count + 1;
            }
            else
            {
                _modifiedPropCount.Add(keyVal, 1);
            }
            
            _modifiedProps.Add(key);
        }

        protected void RemoveModifiedProp(long id, bool ignoreSuspension = false)
        {
            // Takes the packed key as a long and removes it from the set only; the write count
            // stays.
            if(_suspendTrackingModifiedProps && !ignoreSuspension) return;
                
            _modifiedProps.Remove((ulong)id);
        }

        /// <summary>
        /// Cells in the value column whose rows lie between the category's FirstPropRow and
        /// LastPropRow; each call scans the whole set and returns a new list.
        /// </summary>
        internal ICollection<(int, int)> GetModifiedPropsForCategory(UserCategory cat) =>
            _modifiedProps.Select(p => (rc: toRowCol(p), psi: cat.PropSheetInfo))
                .Where(a => a.rc.Item2 == PropSheet.ColVal && a.rc.Item1 >= a.psi.FirstPropRow && a.rc.Item1 <= a.psi.LastPropRow)
                .Select(a => a.rc)
                .ToList();

        /// <summary>
        /// Same filter on the selection's column instead of the value column.
        /// </summary>
        internal ICollection<(int, int)> GetModifiedPropsForSelection(Selection sel) =>
            _modifiedProps.Select(p => (rc: toRowCol(p), psi: sel.Category.PropSheetInfo))
                .Where(a => a.rc.Item2 == sel.Col && a.rc.Item1 >= a.psi.FirstPropRow && a.rc.Item1 <= a.psi.LastPropRow)
                .Select(a => a.rc)
                .ToList();

        /// <summary>
        /// Like GetModifiedPropsForCategory but bounded by the category's TopRow and BottomRow, so
        /// state rows inside the category block count too.
        /// </summary>
        public ICollection<(int, int)> GetModifiedRowsForCategory(IUserCategory cat) =>
            _modifiedProps.Select(p => (rc: toRowCol(p), psi: cat.PropSheetInfo))
                .Where(a => a.rc.Item2 == PropSheet.ColVal && a.rc.Item1 >= a.psi.TopRow &&
                            a.rc.Item1 <= a.psi.BottomRow)
                .Select(a => a.rc)
                .ToList();

        /// <summary>
        /// Same as the row version above, on the selection's column.
        /// </summary>
        public ICollection<(int, int)> GetModifiedRowsForSelection(ISelection sel) =>
            _modifiedProps.Select(p => (rc: toRowCol(p), psi: sel.Category.PropSheetInfo))
                .Where(a => a.rc.Item2 == sel.Col && a.rc.Item1 >= a.psi.TopRow && a.rc.Item1 <= a.psi.BottomRow)
                .Select(a => a.rc)
                .ToList();

        /// <summary>
        /// Cells in columns to the right of col within the category block, returned with their
        /// packed key so it can be handed to RemoveModifiedProp.
        /// </summary>
        internal ICollection<(int row, int col, ulong id)> GetModifiedPropsPastColumn(CategoryPropSheetInfo cpsi, int col) =>
            _modifiedProps.Select(p => (rc: toRowCol(p), p))
                .Where(a => a.rc.Item2 > col && a.rc.Item1 >= cpsi.TopRow && a.rc.Item1 <= cpsi.BottomRow)
                .Select(a => (row: a.rc.Item1, col: a.rc.Item2, id: a.p))
                .ToList();

        internal int ModifiedPropCount => _modifiedProps.Count;

        internal void ClearAllModifiedProps()
        {
            _modifiedProps.Clear();
            _modifiedPropCount.Clear();
        }

        public void ResetModifiedProps()
        {
            // Clears all tracking, then re-marks the rows the category option info always tracks:
            // RowCase3PropertyText rows in the value column, other rows in every selection column
            // of their category. Requires an engine, and honours suspension, so during
            // DeleteSelection nothing is re-marked.
            ClearAllModifiedProps();

            foreach (var i in CompatEngineProt.CategoryOptionInfo.EnumAlwaysTrackRows())
            {
                if (HasFlag(i, PropSheetFlag.RowCase3PropertyText))
                {
                    AddModifiedProp(i, ColVal);
                }
                else
                {
                    var cat = CompatEngineProt.CategoryOptionInfo.GetCategoryByRow(i);
                    foreach (var sel in cat.EnumSelections())
                    {
                        AddModifiedProp(i, sel.Col);
                    }
                }
            }
        }

        private bool setProperty(string val, int r, int c, long dataType, bool allowFlagCheck, Action<int, int, Func<object>, Func<object>> fnUpdate, UserProperty prop = null, ISelection sel = null, bool isValueFromUser = false)
        {
            // Row 0 is the layout row, so a request for it writes and tracks nothing and returns
            // false.
            if (r == 0)
            {
                return false;
            }

            // The cell is recorded before conversion and validation, so a value rejected below
            // still counts as modified.
            AddModifiedProp(r,c);

            switch (dataType)
            {
                case PropSheetFlag.RowPropertyTime:
                case PropSheetFlag.RowPropertyDate:
                case PropSheetFlag.RowPropertyTimespanDays:
                {
                    // Empty text on a nullable row clears the cell; otherwise the text is coerced
                    // to a UTC DateTime, stored raw and as its OLE Automation number for the
                    // formula form.
                    if (isPropAndValNull(r, val))
                    {
                        fnUpdate(r, c, () => null, () => null);
                    }
                    else
                    {
                        bool tzIndependent = HasFlag(r, PropSheetFlag.RowTimeZoneIndependent);
                        DateTime dateValue = DateTimeUtil.CoerceToUtcDateValue(val, dataType, tzIndependent, UserTimeZoneProt, isValueFromClient: isValueFromUser);
                        fnUpdate(r, c, () => dateValue, () => dateValue.ToOADate());
                    }
                    break;
                }
                case PropSheetFlag.RowPropertyNum:
                {
                    if (isPropAndValNull(r, val))
                    {
                        fnUpdate(r, c, () => null, () => null);
                    }
                    else
                    {
                        // Validation runs only for user properties with master metadata; on
                        // failure the exception names the control, found through the selection or,
                        // when none was given, the category's selection at this column.
                        if (prop?.Master != null)
                        {
                            string validationMessage;
                            if (!prop.Master.TryValidate(val, out validationMessage))
                            {
                                if (sel == null)
                                {
                                    var category = CompatEngineProt.CategoryOptionInfo.GetCategoryByRow(r);
                                    sel = category.Selections.GetByPropSheetColumnIndex(c);
                                    if (sel == null)
                                        throw new ArgumentNullException(nameof(sel), "Selection cannot be NULL.");
                                }
                                
                                throw new InvalidPropertyValueException()
                                {
                                    ValidationMessage = validationMessage,
                                    ControlId = prop.GetControlClientId(sel),
                                    OriginalValue = GetPropValue(r, c).ToString(),
                                    PropId = prop.Id,
                                    CatId = prop.MasterCategoryProperty.CatId
                                };
                            }
                        }

                        // Parsing uses NumberStyles.Any and the current culture; text that does
                        // not parse becomes 0 rather than an error.
                        double numValue;
                        double.TryParse(val, NumberStyles.Any, CultureInfo.CurrentCulture, out numValue);
                        // Rows with the SrcRange flag are clamped to the selection's range, except
                        // when flag checks are off or an undo is in progress.
                        if (allowFlagCheck && HasFlag(r, PropSheetFlag.SrcRange) && 
                            !(CompatEngineProt.UserState.CompatEngineGraph.UndoHistory?.IsUndoInProgress ?? false))
                        {
                            UserCategory category = CompatEngineProt.CategoryOptionInfo.GetCategoryByRow(r);
                            NumericRange<double> range = category.GetRange(r, category.Selections.GetByPropSheetColumnIndex(c));
                            numValue = range.Constrain(numValue);
                        }
                        fnUpdate(r, c, () => numValue, () => numValue);
                    }
                    break;
                }
                case PropSheetFlag.RowPropertyBool:
                {
                    if (isPropAndValNull(r, val))
                    {
                        fnUpdate(r, c, () => null, () => null);
                    }
                    else
                    {
                        double d;
                        // Numbers other than 0 and the text "true" (as StringExt.AreEqual
                        // compares) are true, so "2" gives true while "0" or "yes" give false; the
                        // raw value is a BooleanExpression and the formula form a bool.
                        bool boolValue = double.TryParse(val, out d) && d != 0 || StringExt.AreEqual("true", val);
                        fnUpdate(r, c, () => new BooleanExpression(boolValue), () => boolValue);
                    }
                    break;
                }
                case PropSheetFlag.RowPropertyText:
                {
                    if (isPropAndValNull(r, val))
                    {
                        fnUpdate(r, c, () => null, () => null);
                    }
                    else
                    {
                        if (prop?.Master != null)
                        {
                            string validationMessage;
                            if (!prop.Master.TryValidate(val, out validationMessage))
                            {
                                if (sel == null)
                                {
                                    var category = CompatEngineProt.CategoryOptionInfo.GetCategoryByRow(r);
                                    sel = category.Selections.GetByPropSheetColumnIndex(c);
                                    if (sel == null)
                                        throw new ArgumentNullException(nameof(sel), "Selection cannot be NULL.");
                                }
                                
                                throw new InvalidPropertyValueException()
                                {
                                    ValidationMessage = validationMessage,
                                    ControlId = prop.GetControlClientId(sel),
                                    OriginalValue = GetPropValue(r, c).ToString(),
                                    PropId = prop.Id,
                                    CatId = prop.MasterCategoryProperty.CatId
                                };
                            }
                        }

                        // Raw text is HTML-decoded unless it is CDATA; the formula form is a
                        // string literal with embedded quotes doubled, so the text a"b becomes the
                        // literal "a""b".
                        fnUpdate(r, c,
                            () => (val == null
                                ? String.Empty
                                : (XmlCommon.IsCData(val)
                                    ? val
                                    // Decode the String when the Property is Text
                                    : HttpUtility.HtmlDecode(val))),
                           () => "\"" + (val ?? string.Empty).Replace("\"", "\"\"") + "\"");
                    }
                    break;
                }
            } // switch RowDataType

            // Reached for any data type, including one matching no case above, which writes
            // nothing yet still returns true.
            return true;

            // Applies only with flag checks on: the rule flag loaders pass false, so an empty
            // database value becomes 0, false or empty text instead of null.
            bool isPropAndValNull(int pRow, string pValue)
            {
                return allowFlagCheck
                       && String.IsNullOrEmpty(pValue)
                       && allowNulls(pRow);
            }
        }

        protected void updateCellAccordingToFlags(int r, int c, Func<object> rawValue, Func<object> formulaValue)
        {
            // Reads the three behaviour flags once and hands them to the subclass with the raw and
            // formula values still unevaluated; which of the two gets evaluated is the subclass's
            // choice.
            bool clearOnHide = HasFlag(r, PropSheetFlag.ClearOnHide);
            bool notifyEval = HasFlag(r, PropSheetFlag.RowHasNotify);
            bool overridable = HasFlag(r, PropSheetFlag.Overridable);

            if (!IsTemporary) Spew.WriteLine(()=>string.Format("cc> () [{0}] {1}({2,2},{3,2},flags:{4}) ...", SSeriesId, nameof(updateCellAccordingToFlags), r, c, (clearOnHide, notifyEval, overridable)));
            updateCellAccordingToFlags_wrapped(r, c, rawValue, formulaValue, (clearOnHide, notifyEval, overridable));
            if (!IsTemporary) Spew.WriteLine(()=>string.Format("cc< () [{0}] {1}({2,2},{3,2},flags:{4})", SSeriesId, nameof(updateCellAccordingToFlags), r, c, (clearOnHide, notifyEval, overridable)));
        }

        protected abstract void updateCellAccordingToFlags_wrapped(int r, int c, Func<object> rawValueFunc, Func<object> formulaValueFunc, (bool clearOnHide, bool notifyEval, bool overridable) flags);

        public abstract void ResetCalculatedProperty(int r, int c = ColVal);

        protected void updateCellDirectly(int r, int c, Func<object> rawValue, Func<object> formulaValue)
        {
            // Evaluates the raw value eagerly for tracing and passes the formula value on
            // unevaluated; the rule flag loaders write through this to bypass the flag-driven
            // update.
            var val = rawValue();
            if (!IsTemporary) Spew.WriteLine(()=>string.Format(">>> () [{0}] {1}({2,2},{3,2},{4},?)", SSeriesId, nameof(updateCellDirectly), r, c, DebugValueStr(val)));
            updateCellDirectly_wrapped(r, c, val, formulaValue);
            if (!IsTemporary) Spew.WriteLine(()=>string.Format("<<< () [{0}] {1}({2,2},{3,2},{4},?)", SSeriesId, nameof(updateCellDirectly), r, c, DebugValueStr(val)));
        }

        protected abstract void updateCellDirectly_wrapped(int r, int c, object rawValue, Func<object> formulaValue);

        public object GetEmptyValue(long dataType, bool forFormula = false)
        {
            switch (dataType)
            {
                case PropSheetFlag.RowPropertyNum:
                case PropSheetFlag.RowPropertyDate:
                case PropSheetFlag.RowPropertyTime:
                case PropSheetFlag.RowPropertyTimespanDays:
                {
                    return 0;
                }
                case PropSheetFlag.RowPropertyBool:
                {
                    return false;
                }
                default:
                    // Text rows give an empty string, or the two-character literal "" when a
                    // formula form is wanted.
                    return forFormula ? "\"\"" : EmptyText; // empty string
            }
        }

        public bool IsProperty(int r)
        {
            // A property row has the core bit and at least one type bit; with the cache built, r
            // must lie within 0 to CategoryBottom, and without it the flags cell is parsed.
            if (_flags != null)
            {
                return BitOp.IsSet(ref _flags[r], PropSheetFlag.RowPropertyCore) &&
                       BitOp.IsAnySet(ref _flags[r], PropSheetFlag.RowPropertyMask);
            }

            object cell = GetCellValue(r, ColFlags);
            BitField bitField = new BitField(cell);

            return bitField.IsSet(PropSheetFlag.RowPropertyCore) && bitField.IsAnySet(PropSheetFlag.RowPropertyMask);
        }

        public void SetEmptyProperty(int r)
        {
            // Writes the type's empty value through the flag-aware update, without modification
            // tracking or validation.
            long dataType = RowDataType(r);

            updateCellAccordingToFlags(r, ColVal, () => GetEmptyValue(dataType), () => GetEmptyValue(dataType, true));
        }

        public object ConvertPropertyValue(string val, int r, bool allowRangeCheck = true, bool allowNullCheck = false)
        {
            object ret;
            // Converts text the way setProperty does but writes nothing: no validation, range
            // clamping or tracking, and numbers parse with the current culture's default styles,
            // so unparsable text gives 0. Null is returned for empty text only when allowNullCheck
            // is set and the row is nullable.
            if (allowNullCheck && String.IsNullOrEmpty(val) && allowNulls(r))
            {
                ret = null;
            }
            else
            {
                long dataType = RowDataType(r);
                switch (dataType)
                {
                    case PropSheetFlag.RowPropertyTime:
                    case PropSheetFlag.RowPropertyDate:
                    case PropSheetFlag.RowPropertyTimespanDays:
                    {
                        bool tzIndependent = HasFlag(r, PropSheetFlag.RowTimeZoneIndependent);
                        ret = DateTimeUtil.CoerceToUtcDateValue(val, dataType, tzIndependent, UserTimeZoneProt, false);
                        break;
                    }
                    case PropSheetFlag.RowPropertyNum:
                    {
                        double d;
                        double.TryParse(val, out d);
                        ret = d;
                        break;
                    }
                    case PropSheetFlag.RowPropertyBool:
                    {
                        double d;
                        ret = double.TryParse(val, out d) && d != 0 || StringExt.AreEqual("true", val);
                        break;
                    }
                    default:
                    {
                        ret = val ?? string.Empty;
                        break;
                    }
                } // switch RowDataType
            }
            return ret;
        }

        public void AddFlag(int row, long flag)
        {
            // Sets the bit in the flags cell only; once initFlags has built the cache, HasFlag and
            // RowDataType read the cache and do not see the new bit.
            var intVal = new BitField(GetCellValue(row, ColFlags));
            intVal.SetOn(flag);
            SetCellValue(row, ColFlags, intVal.Value);
        }

        public long GetFlags(int row)
        {
            // Reads the cache directly, so initFlags must have run and row must not exceed
            // CategoryBottom.
            return _flags[row];
        }

        public bool HasFlag(IEnumerable<int> rowsToScan, long flag)
        {
            // True as soon as one row passes HasFlag; the scan stops there.
            return rowsToScan.Any(r => HasFlag(r, flag));
        }

        public bool HasFlag(int row, long flag)
        {
            // Uses the cache once built, where rows past its end report false; before that the
            // flags cell is parsed. HasFlag tests with IsSet and HasAnyFlag with IsAnySet.
            if (_flags == null)
            {
                return new BitField(GetCellValue(row, ColFlags)).IsSet(flag);
            }

            return row < _flags.Length && BitOp.IsSet(ref _flags[row], flag);
        }

        public bool HasAnyFlag(int row, long flag)
        {
            if (_flags == null)
            {
                return new BitField(GetCellValue(row, ColFlags)).IsAnySet(flag);
            }

            return row < _flags.Length && BitOp.IsAnySet(ref _flags[row], flag);
        }

        public void AddInfo(int row, string info)
        {
            // When the cell already has text, new text containing "|" is appended and other text
            // is put in front: with "|meta" stored, adding "ListA" gives "ListA|meta", which
            // GetListInfo reads as "ListA".
            string curr = GetInfo(row);
            if (curr != string.Empty)
                info = info.Contains("|") ? (curr + info) : (info + curr);
            SetCellValue(row, ColInfo, info);
        }

        public abstract int GetCellRow(string propCode);

        public int GetCellRow(string catId, string propId)
        {
            // Builds the property code from category and property id, hyphens in the category
            // becoming underscores.
            return GetCellRow(PropCode(catId, propId));
        }

        /// <summary>
        /// The Top boundary of the property formulas.
        /// </summary>
        public int FormulaTop
        {
            get => FormulaTopProt;
            // The setters here keep the field and the layout row cell in step, so a saved sheet
            // and a later initFlags see the same bounds.
            set
            {
                FormulaTopProt = value;
                SetCellValue(RowLayout, ColFormulaTop, value);
            }
        }

        public int FormulaBottom
        {
            get => FormulaBottomProt;
            set
            {
                FormulaBottomProt = value;
                SetCellValue(RowLayout, ColFormulaBottom, value);
            }
        }

        // first row of the category area
        public int CategoryTop => CategoryTopProt;

        // last row of the category area
        public int CategoryBottom
        {
            // Unlike CategoryTop, which has no setter, the bottom bound can be moved; the flag
            // cache is not resized when it is.
            get => CategoryBottomProt;
            set
            {
                CategoryBottomProt = value;
                SetCellValue(RowLayout, ColCategoryBottom, value);
            }
        }

        public int GlobalAggregatesTop
        {
            get => GlobalAggregatesTopProt;
            set
            {
                GlobalAggregatesTopProt = value;
                SetCellValue(RowLayout, ColGlobalAggregatesTop, value);
            }
        }

        public int GlobalAggregatesBottom
        {
            get => GlobalAggregatesBottomProt;
            set
            {
                GlobalAggregatesBottomProt = value;
                SetCellValue(RowLayout, ColGlobalAggregatesBottom, value);
            }
        }

        public void IncrementChildConfigTriggerValue(int r, int c)
        {
            // Reads the cell as int (empty gives 0), adds one and writes it back without tracking,
            // so formulas that depend on the trigger cell see a changed value.
            int val = Convert.ToInt32(GetCellValueDirect(r, c));
            SetCellValueDirect(r, c, ++val);
        }

        public void IncrementParentConfigTriggerValue()
        {
            // Bumps the counter in the layout row's trigger cell through the property below.
            ParentConfigTriggerValue++;
        }

        internal int ParentConfigTriggerValue
        {
            // An empty trigger cell reads as 0.
            get => Convert.ToInt32(GetCellValue(RowLayout, ColParentConfigTrigger));
            set => SetCellValue(RowLayout, ColParentConfigTrigger, value);
        }

        public string GetFormulaID(int r)
        {
            return GetCellText(r, PropSheet.ColPropId);
        }

        public bool FormulaValue(int r)
        {
            // Reads the flags column and gives true only when that cell holds a bool.
            var o = GetCellValue(r, ColFlags);
            return o is bool ? (bool)o : false;
        }

        public void TriggerFormula(int r, int c = ColVal)
        {
            if (!IsTemporary) Spew.WriteLine(()=>string.Format("cc> () [{0}] {1}({2,2},{3,2}) ...", SSeriesId, nameof(TriggerFormula), r, c));
            TriggerFormula_wrapped(r, c);
            if (!IsTemporary) Spew.WriteLine(()=>string.Format("cc< () [{0}] {1}({2,2},{3,2})", SSeriesId, nameof(TriggerFormula), r, c));
        }
        protected abstract void TriggerFormula_wrapped(int r, int c = ColVal);

        public void UpdateFlagsForDateTimeFormat(int r, string format, string formatDescriptor)
        {
            // Only adds flags: a format that is both date and time marks the row as a timespan in
            // days, date alone as a date, time alone as a time. The descriptor JSON is parsed
            // twice, first for its Data string, then for the date-time settings that may mark the
            // row time-zone independent.
            if (!string.IsNullOrEmpty(format) && format.Length > 0)
            {
                NumberFormatter.IsDateTimeFormat(format, out bool isDate, out bool isTime);

                var descriptor = Serializer.FromJsonString<PropertyFormatDescriptor>(formatDescriptor);
                string data = descriptor?.Data;
                NumberDateTimePropertyFormat dateTimeFormat = data == null
                    ? null
                    : Serializer.FromJsonString<NumberDateTimePropertyFormat>(data);

                if (dateTimeFormat != null && dateTimeFormat.TimeZoneIndependent)
                    AddFlag(r, PropSheetFlag.RowTimeZoneIndependent);

                if (isDate && isTime)
                    AddFlag(r, PropSheetFlag.RowPropertyTimespanDays);
                else if (isDate)
                    AddFlag(r, PropSheetFlag.RowPropertyDate);
                else if (isTime)
                    AddFlag(r, PropSheetFlag.RowPropertyTime);
            }
        }

        internal IEnumerable<(int row, string propId)> EnumCategoryRuleFlagRowProperties(int catFirstPropRow, int catBottomRow)
        {
            // Yields lazily, in row order, the rows between the bounds that carry RowHasRuleFlag,
            // each with its id.
            for (int r = catFirstPropRow; r <= catBottomRow; r++)
            {
                if (HasFlag(r, PropSheetFlag.RowHasRuleFlag))
                {
                    string propId = GetPropId(r);
                    yield return (r, propId);
                }
            }
        }

        public abstract void InitCol(int c, int r1, int r2);

        public abstract void ClearRow(int r, int c);

        public abstract void InitRuleFlagCol(int r, int rf, int cf, int nRows);

        public abstract void LoadCalculatedRuleFlagProps(UserCategory cat);

        internal abstract Graph<Cell> BuildDependencyGraph();

        #endregion

        #region facade

        protected abstract object GetCellValue_wrapped(int row, int column);
        
        protected abstract void SetCellValue_wrapped(int row, int column, object value, bool isInitializing=false);

        protected abstract string GetCellText_wrapped(int row, int column);

        public void LoadRuleFlagProps(string catId, PriceListModelIdentifier modelId, int r, int rf, int optionRow, int priceRow)
        {
            // A price-list model id selects runtime loading for that model, with its exclusivity;
            // the other overloads pass "All", which selects compile-time loading.
            loadRuleFlagPropsImpl(catId, (SeriesIdentifier)modelId, modelId.ModelId, modelId.PriceList.IsExclusive, r, rf, optionRow, priceRow, (DataConnectionInfo)null);
        }

        public void LoadRuleFlagProps(string catId, SeriesIdentifier seriesId, int r, int rf, int optionRow, int priceRow, DataConnectionInfo db)
        {
            loadRuleFlagPropsImpl(catId, seriesId, "All", false, r, rf, optionRow, priceRow, db);
        }

        public void LoadRuleFlagProps(string catId, SeriesIdentifier seriesId, int r, int rf, int optionRow, int priceRow, MpcQuery dcDb)
        {
            loadRuleFlagPropsImpl(catId, seriesId, "All", false, r, rf, optionRow, priceRow, dcDb);
        }


        #region Loading of rule flag properties
        private void loadRuleFlagPropsImpl(
            string catId, SeriesIdentifier seriesId,
            string modelId, bool isPriceListExclusive,
            int r, int rf, int optionRow, int priceRow, DataConnectionInfo db)
        {
            // Runtime means a concrete model; "All" means compile time.
            bool isRuntime = modelId != "All";
            string propId = string.Empty;
            string rfOptionId = null;
            int rProp = 0;
            // Row arithmetic maps category rows onto the rule flag block: the block starting at rf
            // mirrors rows from r, so with r = 100, rf = 500 and optionRow = 102, option ids are
            // read from row 502 and a property at row 105 is written at row 505. Each column of
            // the option-id row stands for one option.
            int rOpt = rf + optionRow - r;

            long dataType = 0;

            try
            {
                // At runtime only the rule flag properties of the selected category are loaded.
                string strSqlPropListIn;
                // At runtime the query is limited to the category's rule flag rows, skipping
                // SalesCode, and skipping Price unless its row has the Calc flag.
                if (isRuntime)
                {
                    UserCategory cat = CompatEngineProt.CategoryOptionInfo.GetCategoryById(catId);
                    CategoryPropSheetInfo psi = cat.PropSheetInfo;
                    DelimitedString propIdList = new DelimitedString("', N'");

                    IEnumerable<string> describeRuleFlagRows()
                    {
                        var rows = EnumCategoryRuleFlagRowProperties(psi.FirstPropRow, psi.BottomRow).ToList();
                        yield return string.Format("cc :: [{0}] EnumCategoryRuleFlagRowProperties({1}, {2}) returned {3} results:",
                            SSeriesId, psi.FirstPropRow, psi.BottomRow, rows.Count);
                        foreach (var item in rows)
                        {
                            yield return string.Format("cc :: - ({0,4}, \"{1}\")", item.row, item.propId);
                        }
                    }

                    if (!IsTemporary) Spew.WriteLine(describeRuleFlagRows);

                    foreach (var rowProp in EnumCategoryRuleFlagRowProperties(psi.FirstPropRow, psi.BottomRow))
                    {
                        String flagAlias = rowProp.propId;

                        if (StringExt.AreEqual(flagAlias, "SalesCode") ||
                            (StringExt.AreEqual(flagAlias, "Price") &&
                                !HasFlag(rowProp.row, PropSheetFlag.Calc)))
                            continue;

                        // Single quotes are doubled and ids are joined with "', N'", so ids A and
                        // B build the clause AND op.PropID IN (N'A', N'B').
                        propIdList.Append(flagAlias.Replace("'", "''")); 
                    }

                    // An empty list leaves the clause empty, which at runtime skips the property
                    // query below altogether.
                    string strSqlAddPropIn = (propIdList.Length <= 0) ? string.Empty : (" AND op.PropID IN (N'" + propIdList + "')");
                    strSqlPropListIn = strSqlAddPropIn;
                }
                else
                {
                    // Since it's compile time, no user selections have been made.
                    strSqlPropListIn = string.Empty; 
                }

                // Initialize the default values of this category's rule flag properties.
                if (!isRuntime || strSqlPropListIn.Length > 0)
                {
                    // An extension query not valid for rule flags is dropped, so defaults then
                    // come only from the option property table.
                    MasterCategoryExtensionQuery extensionQuery = loadExtensionQuery(catId,
                        seriesId, db?.DatabaseCredentials?.GetConnectionString());

                    if (extensionQuery != null && !extensionQuery.IsValidForRuleFlag)
                        extensionQuery = null;

                    bool hasExtensionQuery = extensionQuery != null;

                    // Non-English cultures join the language table and fall back to the base
                    // InitValue where no translation exists.
                    string langId = LocalizationHelper.GetLanguageCulture(
                        seriesId, out bool isEnglish, Engine?.UserState).Name;

                    string sqlInitValue = isEnglish
                        ? "op.InitValue"
                        : "ISNULL(opl.InitValue, op.InitValue) AS [InitValue]";

                    // At runtime, rows stored for model "All" are included alongside the model's
                    // own.
                    string sqlModelAll = isRuntime ? " OR [op].[ModelID] = 'All'" : string.Empty;

                    string sqlPropValues1 = "SELECT op.PropID, op.OptionID, " + sqlInitValue +
                            " FROM CT_OptionProp op" +
                                (isEnglish ? string.Empty :
                                    " LEFT OUTER JOIN CT_OptionProp_Lang opl ON op.PublishSetID = opl.PublishSetID " +
                                        "AND op.SeriesID = opl.SeriesID AND op.ModelID = opl.ModelID AND op.OptionID = opl.OptionID " +
                                        "AND op.PropID = opl.PropID AND op.CatID = opl.CatID AND opl.LangID = @LangID") +
                            " WHERE op.PublishSetID = @PublishSetID AND ( op.ModelID = @ModelID" + sqlModelAll + " ) " +
                                "AND op.CatID = @CatID " + strSqlPropListIn + " ORDER BY op.PropID, op.OptionID";

                    using (var command = new DataCommand(sqlPropValues1))
                    {
                        if (!IsTemporary) Spew.WriteLine(() => $"cc :: [{SSeriesId}] sqlPropValues1:  {sqlPropValues1}");

                        // Credentials and timeout apply only when a connection was given.
                        if (db != null)
                        {
                            command.Credentials = db.DatabaseCredentials;
                            command.CommandTimeout = db.CommandTimeout;
                        }

                        if (!isEnglish)
                        {
                            command.AddParameter("@LangID", DataType.VarChar, 15)
                                .Value = langId;
                        }
                        command.AddParameter("@PublishSetID", DataType.Int)
                            .Value = seriesId.GetEarlyPublishSetId();
                        command.AddParameter("@ModelID", DataType.VarChar, 50)
                            .Value = modelId;
                        command.AddParameter("@CatID", DataType.VarChar, 30)
                            .Value = catId;

                        using (SqlDataReader dr = Data.GetDataReader(command))
                        {
                            // Rows arrive ordered by property, then option, and are merged against
                            // the option-id row, whose ids must be in the same order; c is the
                            // current column and rewinds to 0 whenever a new property starts.
                            int c = 0;
                            while (dr.Read())
                            {
                                string nextProp = dr.GetString(0);

                                if (!IsTemporary) Spew.WriteLine(() => $"cc :: [0-] nextProp: \"{nextProp}\"");

                                // A new property: look up its row, data type and target row in the
                                // rule flag block, and restart at the first option column.
                                if (propId != nextProp)
                                {
                                    propId = nextProp;
                                    int nRow = GetCellRow(catId, propId);
                                    dataType = RowDataType(nRow);
                                    rProp = rf + nRow - r;

                                    c = 0; // rewind
                                    rfOptionId = GetCellText(rOpt, 0);
                                    if (!IsTemporary) Spew.WriteLine(() => $"cc :: [0] got initial rfOptionId: \"{rfOptionId}\"  (rOpt: {rOpt}, rProp: {rProp}, ColumnCount: {ColumnCount})");
                                }

                                if (rProp != 0)
                                {
                                    string optionId = dr.GetString(1);

                                    // a DBNull value is set as an empty string
                                    string propVal = dr.IsDBNull(2)
                                        ? string.Empty
                                        : dr.GetString(2);

                                    // An "All" row fills every column from the current one while
                                    // the option-id row has text, taking per-option extension
                                    // defaults when the extension query maps this property.
                                    if ("All" == optionId)
                                    {
                                        while (ColumnCount > c && GetCellText(rOpt, c) != null)
                                        {
                                            if (hasExtensionQuery &&
                                                hasExtensionPropDefault(extensionQuery, propId, modelId))
                                            {
                                                string optIdToUse = GetCellText(rOpt, c);
                                                propVal = getExtensionPropDefault(
                                                    seriesId, modelId, extensionQuery,
                                                    optIdToUse, propId, isRuntime);
                                            }
                                            if (!IsTemporary) Spew.WriteLine(() => $"cc :: [A] calling setProperty(propVal:{propVal}, rProp:{rProp}, c:{c})  (optionId: \"{optionId}\")");
                                            setProperty(propVal, rProp, c++, dataType, false, updateCellDirectly);
                                        }
                                    }
                                    else
                                    {
                                        if (hasExtensionQuery &&
                                            hasExtensionPropDefault(extensionQuery, propId, modelId))
                                        {
                                            propVal = getExtensionPropDefault(
                                                seriesId, modelId, extensionQuery,
                                                optionId, propId, isRuntime);
                                        }

                                        int state = -1;
                                        // Skips columns whose option id sorts before the row's
                                        // option, using String.CompareTo. With ids A, C, D in
                                        // columns 0 to 2, a row for C stops at column 1 with state
                                        // 0; a row for B also stops at column 1, but with a
                                        // negative state, and is not written.
                                        while ((rfOptionId != null) && ((state = optionId.CompareTo(rfOptionId)) > 0))
                                        {
                                            rfOptionId = GetCellText(rOpt, ++c);
                                        }
                                        if (!IsTemporary) Spew.WriteLine(() => $"cc :: [B] got rfOptionId: \"{rfOptionId}\"  (rOpt: {rOpt}, c: {c}, optionId: \"{optionId}\")");

                                        // A match writes the value and moves to the next column,
                                        // or ends the merge for this property when no column
                                        // remains.
                                        if (0 == state)
                                        {
                                            if (!IsTemporary) Spew.WriteLine(() => $"cc :: [C] calling setProperty(propVal:{propVal}, rProp:{rProp}, c:{c})  (optionId: \"{optionId}\")");
                                            setProperty(propVal, rProp, c, dataType, false, updateCellDirectly);
                                            rfOptionId = (c + 1 < ColumnCount) ? GetCellText(rOpt, ++c) : null;
                                            if (!IsTemporary) Spew.WriteLine(() => $"cc :: [C+] new rfOptionId: \"{rfOptionId}\"  (optionId: \"{optionId}\", ColumnCount: {ColumnCount})");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Prepare the model option price row
                if ((!isRuntime || HasFlag(priceRow, PropSheetFlag.RowHasRuleFlag)) && !HasFlag(priceRow, PropSheetFlag.Calc))
                {
                    // The price row is filled at compile time and, at runtime, only when it has a
                    // rule flag; in both cases only when it lacks the Calc flag.
                    if (isRuntime)
                    {
                        // Start and end date checks against @configDate are added unless the site
                        // settings ignore unit dates.
                        string ignoreConfigDates = ExpSettings.Site.CPQ.IgnoreStartEndDates.HasFlag(IgnoreStartEndDates.Unit)
                            ? String.Empty
                            : " AND (( ISNULL(mo.StartDate, o.StartDate) IS NULL OR @configDate >= ISNULL(mo.StartDate, o.StartDate) ) AND ( ISNULL(mo.EndDate, o.EndDate) IS NULL OR @configDate <= ISNULL(mo.EndDate, o.EndDate) ))";

                        // Prices come from the price list items function for the configuration's
                        // price list and date, 0 when missing; with an exclusive price list only
                        // options that have a price list entry are returned.
                        const string sqlTemplate = "SELECT mo.OptionID, ISNULL(p.Price, 0.0) FROM dbo.CT_ModelOption mo INNER JOIN dbo.CT_Option o    ON o.PublishSetID = mo.PublishSetID AND o.OptionID = mo.OptionID LEFT OUTER JOIN dbo.CF_PriceListItemsByCat(@publishSetID, @seriesID, @modelID, @catID, @priceListID, @configDate) AS p    ON p.PublishSetID = mo.PublishSetID AND p.OptionID = mo.OptionID WHERE mo.PublishSetID = @publishSetID    AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID AND o.CatID = @catID    AND ( p.EffectiveDate IS NULL OR ( p.EffectiveDate IS NOT NULL AND p.Price IS NOT NULL ) )    AND ( 0 = @priceListExclusive OR p.PublishSetID IS NOT NULL ){0} ORDER BY mo.OptionID";
                        string sqlModelOptions = string.Format(sqlTemplate, ignoreConfigDates);

                        if (!IsTemporary) Spew.WriteLine(() => $"cc :: [{SSeriesId}] sqlTemplate:  {sqlTemplate}");

                        using (var command = new DataCommand(sqlModelOptions))
                        {
                            if (db != null)
                            {
                                command.Credentials = db.DatabaseCredentials;
                                command.CommandTimeout = db.CommandTimeout;
                            }

                            command.AddParameter("@publishSetID", DataType.Int)
                                .Value = seriesId.GetEarlyPublishSetId();
                            command.AddParameter("@seriesID", DataType.VarChar, 50)
                                .Value = seriesId.SeriesId;
                            command.AddParameter("@modelID", DataType.VarChar, 50)
                                .Value = modelId;
                            command.AddParameter("@catID", DataType.VarChar, 30)
                                .Value = catId;
                            // The price list id and effective date come from system properties; a
                            // missing price list id gives 0.
                            command.AddParameter("@priceListID", DataType.Int)
                                .Value = GetSystemProperty<int>(SystemProperty.configpricelistid);
                            command.AddParameter("@priceListExclusive", DataType.Int)
                                .Value = isPriceListExclusive ? 1 : 0;
                            command.AddParameter("@configDate", DataType.DateTime)
                                .Value = GetSystemProperty<DateTime>(SystemProperty.configeffectiveon);

                            using (SqlDataReader dr = Data.GetDataReader(command))
                            {
                                int c = 0;
                                // Same merge over the option-id row as above, writing each price
                                // into the price row's mapped position.
                                rfOptionId = GetCellText(rOpt, 0);
                                while (dr.Read())
                                {
                                    string optionId = dr.GetString(0);

                                    int state = -1;
                                    while ((rfOptionId != null) && ((state = optionId.CompareTo(rfOptionId)) > 0))
                                    {
                                        rfOptionId = GetCellText(rOpt, ++c);
                                    }
                                    if (!IsTemporary) Spew.WriteLine(() => $"cc :: [D] got rfOptionId: \"{rfOptionId}\"  (rOpt: {rOpt}, c: {c}, optionId: \"{optionId}\")");

                                    if (0 == state)
                                    {
                                        string propVal = dr.GetDecimal(1)
                                            .ToString();
                                        int nModelOption = rf + priceRow - r;
                                        if (!IsTemporary) Spew.WriteLine(() => $"cc :: [E] calling setProperty(propVal:{propVal}, rProp:{nModelOption}, c:{c})  (optionId: \"{optionId}\")");
                                        setProperty(propVal, nModelOption, c, PropSheetFlag.RowPropertyNum, false, updateCellDirectly);
                                        rfOptionId = (c + 1 < ColumnCount) ? GetCellText(rOpt, ++c) : null;
                                    }
                                }
                            }
                        }

                    }
                    else // compile time
                    {
                        if (!IsTemporary)
                        {
                            Spew.WriteLine(()=>"cc :: sqlOptionCount:  SELECT COUNT(*) FROM CT_ModelOption mo INNER JOIN CT_Option o ON mo.PublishSetID = o.PublishSetID AND mo.OptionID = o.OptionID " +
                                "WHERE o.PublishSetID = @publishSetID AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID AND o.CatID = @catID");
                        }
                        int nColumns;
                        // Compile time has no prices, so the price row gets "0" in one column per
                        // model option of the category, as counted in the database.
                        using (var command = new DataCommand("SELECT COUNT(*) FROM CT_ModelOption mo INNER JOIN CT_Option o ON mo.PublishSetID = o.PublishSetID AND mo.OptionID = o.OptionID " +
                            "WHERE o.PublishSetID = @publishSetID AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID AND o.CatID = @catID"))
                        {
                            if (db != null)
                            {
                                command.Credentials = db.DatabaseCredentials;
                                command.CommandTimeout = db.CommandTimeout;
                            }

                            command.AddParameter("@publishSetID", DataType.Int)
                                .Value = seriesId.GetEarlyPublishSetId();
                            command.AddParameter("@seriesID", DataType.VarChar, 50)
                                .Value = seriesId.SeriesId;
                            command.AddParameter("@modelID", DataType.VarChar, 50)
                                .Value = modelId;
                            command.AddParameter("@catID", DataType.VarChar, 30)
                                .Value = catId;
                            nColumns = Data.GetValue<int>(command, 0);
                        }

                        for (int c = 0; c < nColumns; c++)
                        {
                            string propVal = "0";
                            int nModelOption = rf + priceRow - r;

                            if (!IsTemporary) Spew.WriteLine(() => $"cc :: [F] calling setProperty(propVal:{propVal}, rProp:{nModelOption}, c:{c})  (optionId: N/A)");

                            setProperty(propVal, nModelOption, c, PropSheetFlag.RowPropertyNum, false, updateCellDirectly);
                        }
                    }
                }
            } 
            catch (Exception ex)
            {
                // Any failure is rethrown as an ArgumentException naming the category, with the
                // original as inner exception.
                var msg = $"Error setting rule flag properties for category {catId}: {ex.Message}";

                throw new ArgumentException(msg, ex);
            }
        }

        private static string getExtensionPropDefault(
            SeriesIdentifier seriesId, 
            string modelId,
            MasterCategoryExtensionQuery extensionQuery,
            string optId,
            string pid,
            bool isRuntime)
        {
            DataTable queryResults;

            // Runtime results come from the master cache for the model with no price list;
            // compile-time results from the compile-time query cache.
            if(isRuntime)
            {
                var priceListModelId = new PriceListModelIdentifier(
                    IdentifiersUtil.GetModelFromCache(seriesId, modelId), (string)null);

                queryResults = MasterCache.GetExtensionQueryResults(
                    priceListModelId, extensionQuery, optId);
            }
            else
            {
                var modelIdentifier = new ModelIdentifier(
                    seriesId, modelId);

                queryResults = MasterCategoryExtensionQueryCache.GetCompileTimeQueryResults(
                    modelIdentifier, extensionQuery, optId);
            }

            string returnValue;

            // Only the first result row is read. A DefaultFor mapping whose formula text equals
            // the property id wins over an auto-mapped column of that name; DBNull, no rows or no
            // mapping give null, which setProperty turns into 0 for numbers and empty text for
            // text rows.
            if (queryResults?.Rows.Count > 0)
            { 
                using (var reader = queryResults.CreateDataReader()) 
                { 
                    if(!reader.Read()) return null;

                    var col = extensionQuery.ColumnInfo.ColumnMappings
                        .FirstOrDefault(colMap => colMap.DefaultFor != null &&
                                            pid.IsEqualTo(colMap.DefaultFor.GetFormulaText()));
                    if(col != null)
                    {
                        return reader.IsDBNull(col.Ordinal)
                            ? null
                            : reader.GetValue(col.Ordinal)
                                .ToString();
                    }

                    col = extensionQuery.ColumnInfo.ColumnMappings
                        .FirstOrDefault(colMap => colMap.IsAutoMap && 
                                                    pid.IsEqualTo(extensionQuery.GetColumnName(colMap.Ordinal)));
                    if(col != null)
                    {
                        return reader.IsDBNull(col.Ordinal)
                            ? null
                            : reader.GetValue(col.Ordinal)
                                .ToString();
                    }
                } 

                returnValue = null;
            } 
            else
            {
                returnValue = null;
            }

            return returnValue;
        }

        private static bool hasExtensionPropDefault(
            MasterCategoryExtensionQuery extensionQuery, 
            string propId, string modelId)
        {
             // Without column mappings there are no defaults.
             if (extensionQuery?.ColumnInfo == null || !extensionQuery.ColumnInfo?.HasColumnMappings == true)
                 return false; 

            // At compile time ("All") a query that has a model id column is not used.
            if (modelId == "All" && !String.IsNullOrWhiteSpace(extensionQuery.ColumnModelId))
                return false;

            // Either an auto-mapped column named like the property or a DefaultFor mapping on it
            // qualifies.
            if (extensionQuery.ColumnInfo.ColumnMappings
                .Any(colMap => colMap.IsAutoMap && 
                                propId.IsEqualTo(extensionQuery.GetColumnName(colMap.Ordinal)))) 
                return true;

            if (extensionQuery.ColumnInfo.ColumnMappings
                .Any(colMap => colMap.DefaultFor != null && 
                                propId.IsEqualTo(colMap.DefaultFor.GetFormulaText()))) 
                return true;

            return false;
         }
         private MasterCategoryExtensionQuery loadExtensionQuery(string catId,
             SeriesIdentifier seriesIdentifier, string connectionString)
         {
             return MasterCategoryExtensionQuery.LoadExtensionQuery(catId, 
                seriesIdentifier, connectionString, true, CompatEngineProt);
         }

         private void loadRuleFlagPropsImpl(string catId, SeriesIdentifier seriesId, string modelId, bool isPriceListExclusive, int r, int rf, int optionRow, int priceRow, MpcQuery db)
         {
            // Non-Access queries go to the SQL Server path, with credentials taken from the
            // connection string.
            if (!db.IsAccessDb)
            {
                loadRuleFlagPropsImpl(catId, seriesId, modelId, isPriceListExclusive, r, rf, optionRow, priceRow, new DataConnectionInfo(DatabaseCredentials.FromConnectionString(db.ConnectionString), 60));
            }
            else
            {
                // The Access path repeats the merge with Access syntax (IIF and ISNULL for the
                // language fallback) and no runtime filter: it queries only the given model id and
                // reads every property of the category.
                bool isRuntime = modelId != "All";
                string propId = string.Empty;
                string rfOptionId = null;

                int rProp = 0;
                int rOpt = rf + optionRow - r;

                long dataType = 0;

                try
                {
                    // rule flags will not change between language versions of a publish set
                    MasterCategoryExtensionQuery extensionQuery = loadExtensionQuery(catId,
                        seriesId, db.ConnectionString);

                    if (extensionQuery != null && !extensionQuery.IsValidForRuleFlag)
                        extensionQuery = null;

                    bool hasExtensionQuery = extensionQuery != null;

                    CultureInfo language = LocalizationHelper.GetLanguageCulture(
                        seriesId, out var isEnglish, Engine?.UserState);

                    string sqlInitValue = isEnglish
                        ? "op.InitValue"
                        : "IIF(ISNULL(opl.InitValue), op.InitValue, opl.InitValue) AS [InitValue]";

                    string sqlPropValues1 = "SELECT op.PropID, op.OptionID, " + sqlInitValue +
                            " FROM CT_OptionProp op" +
                                (isEnglish ? string.Empty : 
                                    " LEFT OUTER JOIN CT_OptionProp_Lang opl ON op.PublishSetID = opl.PublishSetID " +
                                        "AND op.SeriesID = opl.SeriesID AND op.ModelID = opl.ModelID AND op.OptionID = opl.OptionID " +
                                        "AND op.PropID = opl.PropID AND op.CatID = opl.CatID AND opl.LangID = @LangID") +
                            " WHERE op.PublishSetID = @PublishSetID AND op.ModelID = @ModelID " +
                                "AND op.CatID = @CatID ORDER BY op.PropID, op.OptionID";
                
                    using (var command = db.CreateCommand(sqlPropValues1))
                    {
                        if (!isEnglish)
                            command.Parameters.ExpAddWithValue("@LangID", language.Name);
                        command.Parameters.ExpAddWithValue("@PublishSetID", seriesId.GetEarlyPublishSetId());
                        command.Parameters.ExpAddWithValue("@ModelID", modelId);
                        command.Parameters.ExpAddWithValue("@CatID", catId);

                        // The reader callback performs the same sorted merge as the SQL Server
                        // path.
                        db.GetData(command, dr =>
                        {
                            int c=0;
                            while (dr.Read())
                            {
                                string nextProp = dr.GetString(0);

                                if (propId != nextProp)
                                {
                                    propId = nextProp;
                                    int nRow = GetCellRow(catId, propId);
                                    dataType = RowDataType(nRow);
                                    rProp = rf + nRow - r;

                                    c = 0; // rewind
                                    rfOptionId = GetCellText(rOpt, 0);
                                }

                                if (rProp != 0)
                                {
                                    string optionId = dr.GetString(1);

                                    // a DBNull value is set as an empty string
                                    string propVal = dr.IsDBNull(2)
                                        ? string.Empty
                                        : dr.GetString(2);

                                    if ("All" == optionId)
                                    {
                                        while (ColumnCount > c && GetCellText(rOpt, c) != null)
                                        {
                                            if(hasExtensionQuery && 
                                                hasExtensionPropDefault(extensionQuery, propId, modelId))
                                            {
                                                string optIdToUse = GetCellText(rOpt, c);
                                                propVal = getExtensionPropDefault(
                                                    seriesId, modelId, extensionQuery,
                                                    optIdToUse, propId, isRuntime);
                                            }
                                            setProperty(propVal, rProp, c++, dataType, false, updateCellDirectly);
                                        }
                                    }
                                    else
                                    {
                                        if(hasExtensionQuery &&
                                            hasExtensionPropDefault(extensionQuery, propId, modelId))
                                        {
                                            propVal = getExtensionPropDefault(
                                                seriesId, modelId, extensionQuery,
                                                optionId, propId, isRuntime);
                                        }

                                        int state = -1;
                                        while ((rfOptionId != null) && ((state = optionId.CompareTo(rfOptionId)) > 0))
                                        {
                                            rfOptionId = GetCellText(rOpt, ++c);
                                        }

                                        if (0 == state)
                                        {
                                            setProperty(propVal, rProp, c, dataType, false, updateCellDirectly);
                                            rfOptionId = (c + 1 < ColumnCount) ? GetCellText(rOpt, ++c) : null;
                                        }
                                    }
                                } 

                            }
                        });
                    }

                    // instrument compiles w.r.t. count of model options
                    int nColumns;

                    // The price row is filled with zeros here, one per model option, whatever the
                    // row's flags or the model id.
                    using (var command = db.CreateCommand("SELECT COUNT(*) FROM CT_ModelOption mo INNER JOIN CT_Option o ON mo.PublishSetID = o.PublishSetID AND mo.OptionID = o.OptionID " +
                        "WHERE o.PublishSetID = @publishSetID AND mo.SeriesID = @seriesID AND mo.ModelID = @modelID AND o.CatID = @catID"))
                    {
                        command.Parameters.ExpAddWithValue("@publishSetID", seriesId.GetEarlyPublishSetId());
                        command.Parameters.ExpAddWithValue("@seriesID", seriesId.SeriesId);
                        command.Parameters.ExpAddWithValue("@modelID", modelId);
                        command.Parameters.ExpAddWithValue("@catID", catId);

                        nColumns = db.GetScalar<int>(command);
                    }

                    for (int i = 0; i < nColumns; i++)
                    {
                        string priceText = "0";
                        int nModelOption = rf + priceRow - r;

                        setProperty(priceText, nModelOption, i, PropSheetFlag.RowPropertyNum, false, updateCellDirectly);
                    }

                }
                catch (Exception ex)
                {
                    var msg = $"Error setting rule flag properties for category {catId}: {ex.Message}";
                
                    throw new ArgumentException(msg, ex);
                }
            }
        }
        #endregion
        #endregion facade

        public static string PropCode(string catId, string propId)
        {
            // Category ids have "-" turned into "_": category "ab-c" and property "Price" give
            // "_ab_c.Price_".
            return $"_{PropRefCatId(catId)}.{propId}_";
        }

        public static string PropRefCatId(string catId)
        {
            return catId.Replace("-", "_");
        }

        public static string GetCatFromPropCode(string propCode)
        {
            // Returns the text between the leading character and the first ".", so "_ab_c.Price_"
            // gives "ab_c", the converted id rather than the one passed to PropCode; a code
            // without "." throws.
            var i = propCode.IndexOf('.');
            if (-1 == i) throw new ArgumentException($"The value \"{propCode}\" is not a valid property reference; unable to determine category.");
            return propCode.Substring(1, i - 1);
        }

        public static string GetPropFromPropCode(string propCode)
        {
            // Returns the text between the first "." and the last character, so "_ab_c.Price_"
            // gives "Price"; without a "." it returns everything but the last character.
            var j = propCode.IndexOf('.') + 1;
            return propCode.Substring(j, propCode.Length - j -1);
        }

        #region control id

        /// <summary>
        /// Control ids are "P", a one-character control type code, the row's client id and, where
        /// given, the selection's client id.
        /// </summary>
        public string GetClientPropertyControlId(Selection selection, int propRow) => $"P{GetClientPropertyControlTypeCode(propRow)}{GetPropertyClientId(propRow)}{selection.ClientId}";       

        public string GetClientPropertyControlId(Selection selection, UserProperty prop) => prop.GetControlClientId(selection);
        public string GetClientPropertyControlId(int propRow) => $"P{GetClientPropertyControlTypeCode(propRow)}{GetPropertyClientId(propRow)}";
        public string GetClientPropertyControlId(char propControlTypeCode, string propClientId) => $"P{propControlTypeCode}{propClientId}";

        public static string GetPropertyClientId(int propRow)
        {
            // The row number is rendered in base 36 by MathUtil with a width argument of 4;
            // GetRowFromPropertyClientId parses such a string back through MathUtil.FromBase36.
            return MathUtil.ToBase36(propRow, 4);
        }

        public static int GetRowFromPropertyClientId(string clientId)
        {
            return MathUtil.FromBase36(clientId);
        }

        /// <summary>
        /// Any bit of 68719476864L gives 'C'. Rows with neither RowHasCR nor the 256L flag are
        /// labels unless they carry the Overridable flag; the rest take their code from the data
        /// type.
        /// </summary>
        public char GetClientPropertyControlTypeCode(int row)
        {
            if (HasAnyFlag(row, 68719476864L))
                return 'C';

            if (!HasFlag(row, PropSheetFlag.RowHasCR) && !HasFlag(row, PropSheetFlag.SrcRange))
            {
                if(HasFlag(row, PropSheetFlag.Overridable))
                    return getClientPropertyControlTypeCodeByDataType(row);
                
                return 'L'; // label
            }

            // Rows with RowHasCR or the range flag take the data type code: T for text and
            // numbers, O for bools, D for dates and times.
            return getClientPropertyControlTypeCodeByDataType(row);
        } 

        private char getClientPropertyControlTypeCodeByDataType(int row)
        {
            long propType = RowDataType(row);
            switch (propType)
            {
                case PropSheetFlag.RowPropertyText:
                case PropSheetFlag.RowPropertyNum:
                    return 'T';
                case PropSheetFlag.RowPropertyBool:
                    return 'O';
                case PropSheetFlag.RowPropertyDate:
                case PropSheetFlag.RowPropertyTime:
                case PropSheetFlag.RowPropertyTimespanDays:
                    return 'D';
            }

            Debug.Assert(false, "Unexpected data type in property sheet: " + propType + ". Assuming LABEL");
            return 'L';
        }

        public string GetClientPropertyControlType(int row)
        {            
            // Unlike GetClientPropertyControlTypeCode, range rows return "R" straight away, and
            // rows lacking both RowHasCR and Overridable are labels.
            if (HasAnyFlag(row, 68719476864L)) return "C";
            if (HasFlag(row, PropSheetFlag.SrcRange)) return "R";
            if (!HasFlag(row, PropSheetFlag.RowHasCR) && !HasFlag(row, PropSheetFlag.Overridable)) return "L"; // label

            return getClientPropertyControlTypeByDataType(row);
        }

        private string getClientPropertyControlTypeByDataType(int row)
        {
            // Dates give DO, times TO, timespans DT, bools B, text T, and numbers N, or R when the
            // row is overridable.
            var propType = RowDataType(row);

            switch (propType)
            {
                case PropSheetFlag.RowPropertyDate:
                    return "DO";
                case PropSheetFlag.RowPropertyTime:
                    return "TO";
                case PropSheetFlag.RowPropertyTimespanDays:
                    return "DT";
                case PropSheetFlag.RowPropertyNum:
                    // Numbers with the Overridable flag also give "R".
                    return  HasFlag(row, PropSheetFlag.Overridable) ? "R" : "N";
                case PropSheetFlag.RowPropertyBool:
                    return "B";
                case PropSheetFlag.RowPropertyText:
                    return "T";
            }

            Debug.Assert(false, "Unexpected data type in property sheet: " + propType + ". Assuming LABEL");
            return "L";
        }
        #endregion
        private bool allowNulls(int r)
        {
            // Nullable rows are the only ones whose empty values stay null on read and write.
            return (HasFlag(r, PropSheetFlag.RowIsNullable));
        }

        public string PopulateTextTemplate(string template, ISelection sel = null)
        {
            // Replaces each "[.Prop]" or "[Cat.Prop]" token with the formatted value; empty
            // templates give an empty string, and tokens that cannot be resolved stay as written.
            if(string.IsNullOrEmpty(template))
                return string.Empty;
        
            return _regexPropertyToken.Replace(template, m => processToken(m, sel));
        }

        private string processToken(Match m, ISelection sel)
        {
            var value = m.Groups["VALUE"].Value;
            var retVal = m.Value;

            // LongDescription token
            if ((value.IsEqualTo("LongDescription") || StringExt.EndsWith(value, ".LongDescription"))
                && sel != null)
            {
                // With a selection, a LongDescription token, relative or qualified, takes the
                // selected option's long description.
                retVal = sel.Option.LongDescription;
            }
            else
            {
                try
                {
                    // gather pieces
                    var catId = m.Groups["CATID"].Success
                        ? m.Groups["CATID"].Value
                        : sel != null
                            ? sel.Category.Id
                            : null;
                    var propId = m.Groups["PROPID"].Success
                        ? m.Groups["PROPID"].Value
                        : null;

                    // A relative token needs a selection for its category; without one the
                    // exception is caught below, logged, and the token left unchanged.
                    if (string.IsNullOrWhiteSpace(catId) && sel == null)
                    {
                        throw new ArgumentException(
                            "A relative property reference cannot be resolved in a context where no selection exists.");
                    }

                    // calc row
                    var propCode = PropCode(catId, propId);
                    // PropCode converts hyphens, so "[Body-Main.Color]" looks up
                    // "_Body_Main.Color_"; only a positive row is substituted.
                    var row = GetCellRow(propCode);

                    if (row > 0)
                    {
                        // The selection's column is used for relative tokens and for qualified
                        // tokens whose text starts with the category id and a dot; otherwise the
                        // value column.
                        var isSpecific = (m.Groups["RELATIVE"].Success)
                                         || (m.Groups["SPECIFIC"].Success && StringExt.StartsWith(value, catId + "."));
                        int col = (isSpecific && (sel != null)) ? sel.Col : PropSheet.ColVal;

                        retVal = GetPropValueFormatted(row, col);
                    }
                }
                catch (Exception e)
                {
                    Log.WriteException(e,
                        "Error processing token in text template: " + m.Value + ".\n\n" + e.Message);
                }
            }

            return retVal;
        }

        #region display state
        public ClientDisplayState GetCategoryDisplayStateDirect(int r)
        {
            // Boolean rows mean hidden when true; Number rows are truncated to int and mapped
            // through DisplayStateFormulaResult to the category states; any other type is logged
            // and treated as enabled.
            var dataType = GetPropDataType(r);
            ClientDisplayState displayState;
            switch (dataType)
            {
                case DataTypeBoolean:
                    displayState = evalBooleanDisplayState(GetPropBoolean(r, ColVal));
                    break;
                case DataTypeNumber:
                    {
                        var v = (int)GetPropDecimal(r, ColVal);
                        displayState = evalCategoryDisplayState(v);
                        break;
                    }
                default:
                    Log.Write($@"Invalid data type for category display state formula evaluation: {dataType}" +
                              $@" [{r}, {ColVal}]; expected Boolean or Number.");
                    displayState = ClientDisplayState.Enabled;
                    break;
            }

            return displayState;
        }

        // many properties are dragged along in the arrays, so there's a need to allow arbitrary col indices
        public ClientDisplayState GetOptionDisplayStateDirect(int r, int c = PropSheet.ColVal)
        {
            // Always read as a number: 1.9 truncates to 1 before mapping, and values outside the
            // known results give Enabled.
            var v = (int)GetPropDecimal(r, c);
            var displayState = evalOptionDisplayState(v);
            return displayState;
        }

        public int GetChildControlDisplayStateDirect(int r, int c = PropSheet.ColVal)
        {
            // The truncated number itself, with no mapping to a display state.
            var v = (int)GetPropDecimal(r, c);
            return v;
        }

        public ClientDisplayState GetPropertyDisplayStateDirect(int r, int c = PropSheet.ColVal)
        {
            // Same split as the category version, with numbers mapped through
            // PropertyDisplayStateFormulaResult to hidden or property-locked.
            var dataType = GetPropDataType(r);
            ClientDisplayState displayState;
            switch (dataType)
            {
                case DataTypeBoolean:
                    displayState = evalBooleanDisplayState(GetPropBoolean(r, c));
                    break;
                case DataTypeNumber:
                    {
                        var v = (int)GetPropDecimal(r, c);
                        displayState = evalPropertyDisplayState(v);
                        break;
                    }
                default:
                    Log.Write($@"Invalid data type for property display state formula evaluation: {dataType}" + 
                        $@" [{r}, {c}]; expected Boolean or Number.");
                    displayState = ClientDisplayState.Enabled;
                    break;
            }
            return displayState;
        }

        private static ClientDisplayState evalPropertyDisplayState(int value)
        {
            ClientDisplayState displayState;
            switch ((PropertyDisplayStateFormulaResult)value)
            {
                case PropertyDisplayStateFormulaResult.Hidden:
                    displayState = ClientDisplayState.Hidden;
                    break;
                case PropertyDisplayStateFormulaResult.ReadOnly:
                    displayState = ClientDisplayState.PropertyLocked;
                    break;
                default:
                    displayState = ClientDisplayState.Enabled;
                    break;
            }

            return displayState;
        }

        private static ClientDisplayState evalBooleanDisplayState(bool value)
        {
            // A true formula hides the item; a boolean formula has no way to lock it.
            return value ? ClientDisplayState.Hidden : ClientDisplayState.Enabled;
        }

        private ClientDisplayState evalCategoryDisplayState(int value)
        {
            ClientDisplayState displayState;
            // The same four results map to category-level states here and to option-level states
            // in evalOptionDisplayState.
            switch ((DisplayStateFormulaResult)value)
            {
                case DisplayStateFormulaResult.Hidden:
                    displayState = ClientDisplayState.Hidden;
                    break;
                case DisplayStateFormulaResult.OptionLocked:
                    displayState = ClientDisplayState.CategoryOptionLocked;
                    break;
                case DisplayStateFormulaResult.PropertyLocked:
                    displayState = ClientDisplayState.CategoryPropertyLocked;
                    break;
                case DisplayStateFormulaResult.FullyLocked:
                    displayState = ClientDisplayState.CategoryLocked;
                    break;
                default:
                    displayState = ClientDisplayState.Enabled;
                    break;
            }

            return displayState;
        }

        private ClientDisplayState evalOptionDisplayState(int value)
        {
            ClientDisplayState displayState;
            switch ((DisplayStateFormulaResult)value)
            {
                case DisplayStateFormulaResult.Hidden:
                    displayState = ClientDisplayState.Hidden;
                    break;
                case DisplayStateFormulaResult.OptionLocked:
                    displayState = ClientDisplayState.OptionLocked;
                    break;
                case DisplayStateFormulaResult.PropertyLocked:
                    displayState = ClientDisplayState.OptionPropertyLocked;
                    break;
                case DisplayStateFormulaResult.FullyLocked:
                    displayState = ClientDisplayState.OptionFullyLocked;
                    break;
                default:
                    displayState = ClientDisplayState.Enabled;
                    break;
            }

            return displayState;
        }

        #endregion
        public RuntimeListCacheItem FindRuntimeCacheItemForList(string listId)
        {
            RuntimeListCacheItem results = RuntimeListCacheItem.Missing;

            if (!string.IsNullOrEmpty(listId))
            {
                // A list id shaped like a property reference is resolved through that property:
                // only List-source properties with a non-empty cache key are looked up.
                Match match = new RegProperty().Match(listId);
                if (match.Success)
                {
                    // user is requesting a cache item for a specific property with command CreateListSQL
                    string catId = match.Groups["CATID"].Value;
                    string propId = match.Groups["PROPID"].Value;

                    UserProperty prop = Engine.CategoryOptionInfo.GetProperty(catId, propId);
                    if (prop != null)
                    {
                        String src = GetPropSource(prop.Row);
                        if (src == SrcList)
                        {
                            string cacheKey = (string)GetPropData(PropData.DynamicQueryCacheKey, prop.Row);
                            if (!string.IsNullOrEmpty(cacheKey))
                            {
                                results = GetCachedDynamicQueryResult<RuntimeListCacheItem>(cacheKey);
                            }
                        }
                    }
                }
                else
                {
                    // getting the cache item another way
                    foreach (var cache in DynamicQueryCachesProt)
                    {
                        // Otherwise each dynamic query cache is searched for an item whose
                        // QueryName equals the id; only CustomFunctionCache and
                        // CustomFunctionMemoryCache can be searched this way, the first hit wins,
                        // and Missing is returned when nothing matches or the id is empty.
                        RuntimeListCacheItem item = null;

                        Renlerio.MPC.Common.CustomFunctions.CustomFunctionCache cfc = cache as Renlerio.MPC.Common.CustomFunctions.CustomFunctionCache;
                        if (cfc != null)
                        {
                            item = cfc.FindValue(v => v.QueryName == listId);
                        }
                        else
                        {
                            Renlerio.MPC.Common.CustomFunctions.CustomFunctionMemoryCache mc = cache as Renlerio.MPC.Common.CustomFunctions.CustomFunctionMemoryCache;
                            if (mc != null)
                            {
                                item = mc.FindValue(v => v.QueryName == listId);
                            }
                        }
                        if (item != null)
                        {
                            results = item;
                            break;
                        }
                    }
                }
            }
            return results;
        }

        public T GetCachedDynamicQueryResult<T>(string cacheKey) where T : class, IDynamicQueryCacheItem
        {
            T results = getCachedDynamicQueryResult<T>(DynamicQueryCachesProt, cacheKey);

            return results;
        }

        public T GetCachedDynamicQueryResult<T>(string cacheKey, IUserCategory runtimeCat) where T : class, IDynamicQueryCacheItem
        {
            Spew.WriteLine(() => $"cc> [{SSeriesId}] PropSheet.GetCachedDynamicQueryResult - cacheKey: {Diag.StringInfo(cacheKey)}, cat: {Diag.StringInfo(runtimeCat?.Id)}");

            T result = null;

            // Runtime categories keep their results in the RUNTIMECAT function's per-category
            // cache; other categories, or none, use the sheet's dynamic query caches.
            if (runtimeCat is { IsRuntimeCategory: true })
            {
                Spew.WriteLine(()=>$"cc  [{SSeriesId}] PropSheet.GetCachedDynamicQueryResult - is runtime: true");

                CustomFunctions.RuntimeCat fn = (CustomFunctions.RuntimeCat)GetCustomFunctionByName("RUNTIMECAT");
                Spew.WriteLine(()=>$"cc  [{SSeriesId}] PropSheet.GetCachedDynamicQueryResult - fn: {fn?.Name}");
                var cache = fn.GetCategoryCache(runtimeCat);
                Spew.WriteLine(()=>$"cc  [{SSeriesId}] PropSheet.GetCachedDynamicQueryResult - cache: {Diag.ObjectInfo(cache)}");

                result = getCachedDynamicQueryResult<T>(cache.ToEnumerable(), cacheKey);
            }
            else
            {
                Spew.WriteLine(()=>$"cc  [{SSeriesId}] PropSheet.GetCachedDynamicQueryResult - is runtime: false");
                result = getCachedDynamicQueryResult<T>(DynamicQueryCachesProt, cacheKey);
            }

            Spew.WriteLine(()=>$"cc< [{SSeriesId}] PropSheet.GetCachedDynamicQueryResult - returning: {Diag.ObjectInfo(result)}");
            return result;
        }

        private static T getCachedDynamicQueryResult<T>(IEnumerable<ICustomFunctionCache> caches, string cacheKey) where T : class, IDynamicQueryCacheItem
        {
            Spew.WriteLine(()=>$"cc> PropSheet.getCachedDynamicQueryResult - caches ({caches.Count()}), cacheKey: {Diag.StringInfo(cacheKey)}");

            // Starts from a sentinel, RuntimeListCacheItem.Missing for list items and
            // QueryCacheItem_Null.Value otherwise, which an empty key returns as is. The first
            // cache holding the key decides, and an item that is not a T yields null rather than
            // the sentinel.
            T result = typeof(T) == typeof(RuntimeListCacheItem) ? (T)(IDynamicQueryCacheItem)RuntimeListCacheItem.Missing : (T)(IDynamicQueryCacheItem)QueryCacheItem_Null.Value;

            Spew.WriteLine(()=> "cc  PropSheet.getCachedDynamicQueryResult - result: " + Diag.ObjectInfo(result));

            if (!String.IsNullOrEmpty(cacheKey))
            {
                int i = 0;
                foreach (var cache in caches)
                {
                    Spew.WriteLine(()=>$"cc  PropSheet.getCachedDynamicQueryResult - cache [{i}]: {Diag.ObjectInfo(cache)}");
                    object item;
                    if (cache.TryGetValue(cacheKey, out item))
                    {
                        Spew.WriteLine(()=>$"cc  PropSheet.getCachedDynamicQueryResult - cache [{i}] item: {Diag.ObjectInfo(item)}");
                        result = item as T;
                        break;
                    }
                    Spew.WriteLine(()=>$"cc  PropSheet.getCachedDynamicQueryResult - cache [{i}] no item");
                    ++i;
                }
            }
            Spew.WriteLine(()=>"cc< PropSheet.getCachedDynamicQueryResult");
            return result;
        }


        #region property getter/setter
        internal PropSheetRowInfo GetRowInfo(int r)
        {
            var rowInfo = new PropSheetRowInfo()
            {
                CatId = GetCatId(r),
                PropId = GetPropId(r),
                Row = r,
            };
            // Rows without an id are state rows; they borrow the nearest id above, and the first
            // matching flag labels them.
            if(string.IsNullOrEmpty(rowInfo.PropId))
            {
                // The CategoryTop row is labelled as a system row.
                if(r == CategoryTop)
                    rowInfo.OtherInfo = "system row";
                else
                {
                    int propRow;
                    rowInfo.PropId = getPrevPropId(r, out propRow);

                    // The row directly after a property with the Overridable flag is that
                    // property's actual formula row.
                    if (propRow == r - 1 && HasFlag(propRow, PropSheetFlag.Overridable))
                        rowInfo.IsActualCalcRow = true;
                    else if (HasFlag(r, PropSheetFlag.Hide) || HasFlag(r, PropSheetFlag.PropStateFormula))
                        rowInfo.OtherInfo = "Display state formula";
                    else if (HasFlag(r, PropSheetFlag.RowHasError))
                        rowInfo.OtherInfo = "Error formula";
                    else if (HasFlag(r, PropSheetFlag.RowHasDynamicQuery))
                        rowInfo.OtherInfo = "Dynamic query";
                    else if (HasFlag(r, PropSheetFlag.RowHasChildConfigurationTrigger))
                        rowInfo.OtherInfo = "Child Config trigger";

                }
            }
            return rowInfo;
        }
        private string getPrevPropId(int r, out int propRow)
        {
            // Walks up to the nearest non-empty id; when there is none, propRow ends at 0 and the
            // id is empty or null.
            string propId = null;
            while(r > 0 && string.IsNullOrEmpty(propId = GetPropId(r)))
                --r;

            propRow = r;
            return propId;
        }

        internal string GetCatId(int r)
        {
            // The category is the id of the nearest row at or above r carrying RowCatProperty, or
            // "MPC" when there is none.
            while (r > 0 && !HasFlag(r, PropSheetFlag.RowCatProperty))
                r--;

            return (r > 0) ? GetCellText(r, 0) : "MPC";
        }
        
        protected object GetCellValue(int row, int column)
        {
            // Cell facade: each access is traced for non-temporary sheets unless isOkayToTrace
            // finds one of two excluded callers on the stack, then forwarded to the subclass.
            if (!IsTemporary) Spew.WriteLine(isOkayToTrace, () => $"cc> () [{SSeriesId}] {nameof(GetCellValue)}({row,2},{column,2}) ...");
            var value = GetCellValue_wrapped(row, column);
            if (!IsTemporary) Spew.WriteLine(isOkayToTrace, () => $"cc< () [{SSeriesId}] {nameof(GetCellValue)}({row,2},{column,2}) ... {DebugValueStr(value)}");
            return value;
        }        

        protected void SetCellValue(int row, int column, object value, bool isInitializing=false)
        {
            if (!IsTemporary) Spew.WriteLine(isOkayToTrace, () => $"cc> () [{SSeriesId}] {(isInitializing ? "[init] " : "")}{nameof(SetCellValue)}({row,2},{column,2}) ... {DebugValueStr(value)}");
            SetCellValue_wrapped(row, column, value, isInitializing);
            if (!IsTemporary) Spew.WriteLine(isOkayToTrace, () => $"cc< () [{SSeriesId}] {(isInitializing ? "[init] " : "")}{nameof(SetCellValue)}({row,2},{column,2}) ... {DebugValueStr(value)}");
        }

        protected string GetCellText(int row, int column)
        {
            if (!IsTemporary) Spew.WriteLine(isOkayToTrace, () => $"cc> () [{SSeriesId}] {nameof(GetCellText)}({row,2},{column,2}) ...");
            var text = GetCellText_wrapped(row, column);
            if (!IsTemporary) Spew.WriteLine(isOkayToTrace, () => $"cc< () [{SSeriesId}] {nameof(GetCellText)}({row,2},{column,2}) ... {text}");            
            return text;
        }

        private static bool isOkayToTrace() => 
            !Environment.StackTrace.Contains("PropSheetUtil2.GetAsConfigData") && !Environment.StackTrace.Contains("CalcEngine.FormulaRecordFactory.Create");

        protected IEnumerable<PositionReference> getReferencedCells(int baseRow, int baseCol, FarPoint.CalcEngine.Expression expression)
        {
            // Collects every cell a formula expression points at by walking its tree; constants
            // and other leaf types give nothing, and external references and names are resolved by
            // the subclass.
            var binaryOperator = expression as BinaryOperatorExpression;
            if (binaryOperator != null) return getReferencedCells_BinaryOperator(baseRow, baseCol, binaryOperator);

            var externalReference = expression as ExternalReferenceExpression;
            if (externalReference != null) return getReferencedCellsExternalReference(baseRow, baseCol, externalReference);

            var function = expression as FunctionExpression;
            if (function != null) return getReferencedCells_Function(baseRow, baseCol, function);

            var name = expression as NameExpression;
            if (name != null) return getReferencedCellsName(baseRow, baseCol, name);

            var parenthesis = expression as ParenthesesExpression;
            if (parenthesis != null) return getReferencedCellsParenthesis(baseRow, baseCol, parenthesis);

            var reference = expression as ReferenceExpression;
            if (reference != null) return getReferencedCellsReference(baseRow, baseCol, reference);

            var unaryOperator = expression as UnaryOperatorExpression;
            if (unaryOperator != null) return getReferencedCellsUnaryOperator(baseRow, baseCol, unaryOperator);

            return Enumerable.Empty<PositionReference>();
        }


        private IEnumerable<PositionReference> getReferencedCells_BinaryOperator(int baseRow, int baseCol, BinaryOperatorExpression expression)
        {
            return
                getReferencedCells(baseRow, baseCol, expression.Arg0).Concat(
                    getReferencedCells(baseRow, baseCol, expression.Arg1));
        }

        private IEnumerable<PositionReference> getReferencedCells_Function(int baseRow, int baseCol, FunctionExpression expression)
        {
            // Arguments are chained lazily; the empty list only seeds the concatenation.
            IEnumerable<PositionReference> retVal = new List<PositionReference>();

            for (int i = 0; i < expression.ArgCount; i++)
            {
                var cells = getReferencedCells(baseRow, baseCol, expression.GetArg(i));
                retVal = retVal.Concat(cells);
            }

            return retVal;
        }

        protected abstract IEnumerable<PositionReference> getReferencedCellsExternalReference(int baseRow, int baseCol, ExternalReferenceExpression expression);

        protected abstract IEnumerable<PositionReference> getReferencedCellsName(int baseRow, int baseCol, NameExpression expression);

        private IEnumerable<PositionReference> getReferencedCellsParenthesis(int baseRow, int baseCol, ParenthesesExpression expression)
        {
            return getReferencedCells(baseRow, baseCol, expression.Arg);
        }

        private IEnumerable<PositionReference> getReferencedCellsReference(int baseRow, int baseCol, ReferenceExpression expression)
        {
            // One position per cell of the referenced block: a 2-row, 3-column range yields 6,
            // with offsets (0,0) through (1,2).
            for (int r = 0; r < expression.RowCount; r++)
            {
                for (int c = 0; c < expression.ColumnCount; c++)
                {
                    yield return new PositionReference(baseRow, baseCol, expression, r, c);
                }
            }
        }

        private IEnumerable<PositionReference> getReferencedCellsUnaryOperator(int baseRow, int baseCol, UnaryOperatorExpression expression)
        {
            return getReferencedCells(baseRow, baseCol, expression.Arg);
        }

        [DebuggerDisplay("{Row}, {Column}")]
        protected sealed class PositionReference
        {
            public PositionReference(int baseRow, int baseCol, ReferenceExpression refExpr, int rowOffset = 0, int colOffset = 0)
                : this(baseRow, baseCol, refExpr.RowRelative, refExpr.ColumnRelative, refExpr.Row, refExpr.Column, rowOffset, colOffset)
            {
            }

            public PositionReference(int baseRow, int baseCol, ExternalReferenceExpression refExpr, int rowOffset = 0, int colOffset = 0)
                : this(baseRow, baseCol, refExpr.RowRelative, refExpr.ColumnRelative, refExpr.Row, refExpr.Column, rowOffset, colOffset)
            {
            }

            private PositionReference(int baseRow, int baseCol, bool isRowRelative, bool isColRelative, int refRow, int refCol, int rowOffset, int colOffset)
            {
                // Relative coordinates are added to the base cell and absolute ones used as is,
                // then the block offset is added: base row 10, relative row 2 and offset 1 give
                // 13, while absolute row 2 gives 3.
                Row = (isRowRelative ? refRow + baseRow : refRow) + rowOffset;
                Column = (isColRelative ? refCol + baseCol : refCol) + colOffset;
            }

            public int Row { get; private set; }
            public int Column { get; private set; }

            public Cell GetCell(SheetView sheet)
            {
                return sheet.Cells[Row, Column];
            }
        }

        /// <summary>
        /// Formats values as "(Int32) 5" or "(null)" for trace lines.
        /// </summary>
        protected static string DebugValueStr(object value) => value != null ? $"({value.GetType().Name}) {value}" : "(null)";
        #endregion

    }
}
