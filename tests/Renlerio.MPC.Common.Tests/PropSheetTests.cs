/*
 * Builds property sheets in two ways and runs formulas that call registered custom functions.
 * compileAndLoad writes a compiled PropSheet to the series' config file, reads it back through
 * PropSheetPoolProxy and registers the sheet functions by reflection. calcEngineSheet instead
 * wires a ConfigDataAdapter, a ConfigContext and formula records into the provider's
 * ICalculationEngine and wraps that engine in a PropSheetCalcEngine. Each test then sets inputs,
 * recalculates and reads the value column, checking results, error values, iteration and
 * evaluation per selection column. The config file name comes from _series, and Dispose deletes
 * the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using FarPoint.CalcEngine;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Renlerio.CalcEngine;
using Renlerio.CalcEngine.Context;
using Renlerio.CalcEngine.Data;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.StateManagement;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary> Property sheet (M6, M7): a compiled sheet saved as the compiler saves it, taken from the series' sheet pool as FromCache takes it, its custom functions registered as FromCache registers them. </summary>
    public class PropSheetTests : IDisposable
    {
        /// <summary>
        /// compileAndLoad builds the sheet's config file name from this identifier, and its "Frame"
        /// references are what the formulas below read.
        /// </summary>
        private readonly SeriesIdentifier _series = new SeriesIdentifier(7, Guid.NewGuid(), "Bikes", "S1");

        // outside a web request the site's config folder is the working folder
        private string file => SeriesCompiler.CreateConfigFileName(_series);

        /// <summary>
        /// Removes the config file the test wrote, so the saved sheet does not outlive the test.
        /// </summary>
        public void Dispose() => File.Delete(file);

        // row 0 holds the layout; each property row its id, flags, name and value or formula, as the compiler writes them
        private PropSheet compileAndLoad(params (string id, long flags, object value, string formula)[] rows)
        {
            // The sheet is sized from the property count, and the value column is allocated before
            // any value or formula is written to it.
            var compiled = PropSheet.ForCompile(rows.Length + 2);
            compiled.AllocateColumn(PropSheet.ColVal);
            // The layout row marks the first and last property rows; with four properties the
            // category spans rows 1 to 4.
            compiled.SetCellValueDirect(PropSheet.RowLayout, PropSheet.ColCategoryTop, 1);
            compiled.SetCellValueDirect(PropSheet.RowLayout, PropSheet.ColCategoryBottom, rows.Length);
            for (int i = 0; i < rows.Length; i++)
            {
                // Row 0 is the layout row, so property i sits at row i + 1; Qty is always row 1.
                int r = i + 1;
                compiled.SetPropId(r, rows[i].id);
                compiled.AddFlag(r, rows[i].flags);
                // Maps the reference Frame.<id> to this row, so a formula naming [Frame.Qty] reads
                // row 1.
                compiled.SetPropRef(PropSheet.PropCode("Frame", rows[i].id), r);
                // A formula is converted before it is stored, while a plain value goes straight
                // into the value column.
                if (rows[i].formula != null) compiled.SetFormula(r, PropSheetUtil.ConvertFormula(rows[i].formula));
                else compiled.SetCellValueDirect(r, PropSheet.ColVal, rows[i].value);
            }
            // The sheet is saved to the config file first, because the sheet returned below is
            // loaded through the series' pool and not taken from compiled.
            Assert.True(PropSheetUtil.Save(compiled, file));

            var sheet = PropSheet.FromSheetDirect(new PropSheetPoolProxy().Retrieve(_series));
            // InitSheetFunctions is private, so it is called by reflection; without it, calls such
            // as BITAND or TEXTEX have nothing registered to run.
            typeof(PropSheet).GetMethod("InitSheetFunctions", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sheet, null);
            // While this flag is off, custom functions give CalcError.NotAvailable, as the third
            // test shows.
            sheet.AllowCustomFunctionRecalc = true;
            return sheet;
        }

        [Fact]
        public void FormulasCallRegisteredFunctionsOnTheCompiledSheet()
        {
            // With Qty at 6, Mask is BITAND(6, 3) + SHIFTLEFT(1, 2) = 2 + 4 = 6, Listed is true
            // because 6 is in the list, and Code is "ab-##" joined with 6 formatted as "6.0".
            var sheet = compileAndLoad(
                ("Qty", PropSheetFlag.RowPropertyNum | PropSheetFlag.RowPropertyCore, 6d, null),
                ("Mask", PropSheetFlag.RowPropertyNum, null, "BITAND([Frame.Qty], 3) + SHIFTLEFT(1, 2)"),
                ("Listed", PropSheetFlag.RowPropertyBool, null, "ISINLIST([Frame.Qty], 4, 6)"),
                ("Code", PropSheetFlag.RowPropertyText, null, "REGEXREPLACE(\"ab-12\", \"[0-9]\", \"#\") & TEXTEX([Frame.Mask], \"0.0\")"));

            sheet.Recalculate();

            // Row 2 holds Mask, and its value comes back as the decimal 6 even though Qty was
            // stored as a double.
            Assert.Equal(6m, sheet.GetPropValue(2, PropSheet.ColVal));
            Assert.Equal(true, sheet.GetPropValue(3, PropSheet.ColVal));
            Assert.Equal("ab-##6.0", sheet.GetPropValue(4, PropSheet.ColVal));
            // A lowercase name finds the function registered as BITAND, so lookup by name ignores
            // case.
            Assert.Equal("BITAND", sheet.GetCustomFunctionByName("bitand").Name);

            // an input changes; the formulas that read it follow
            Assert.True(sheet.SetProperty("5", 1, PropSheet.ColVal));
            // Qty is now 5, so Mask becomes BITAND(5, 3) + 4 = 1 + 4 = 5, and Listed turns false.
            sheet.Recalculate();
            Assert.Equal(5m, sheet.GetPropValue(2, PropSheet.ColVal));
            Assert.Equal(false, sheet.GetPropValue(3, PropSheet.ColVal));
        }

        [Fact]
        public void ADecimalValueIsSavedWithATypeSoTheCellsAfterItStillLoad()
        {
            // Qty is a decimal, and the Code cell saved after it must still load with its text.
            var sheet = compileAndLoad(
                ("Qty", PropSheetFlag.RowPropertyNum, 6m, null),
                ("Code", PropSheetFlag.RowPropertyText, "ab", null));

            Assert.Equal(6m, sheet.GetPropValue(1, PropSheet.ColVal));
            Assert.Equal("ab", sheet.GetPropValue(2, PropSheet.ColVal));
        }

        [Fact]
        public void TypeErrorsMissingFunctionsAndCircularReferencesStayInTheCell()
        {
            // Qty is 2. Bad adds text to a number, Missing calls an unknown function, Loop reads
            // itself, and Guarded calls a custom function.
            var sheet = compileAndLoad(
                ("Qty", PropSheetFlag.RowPropertyNum, 2d, null),
                ("Bad", PropSheetFlag.RowPropertyNum, null, "[Frame.Qty] + \"two\""),
                ("Missing", PropSheetFlag.RowPropertyNum, null, "NOSUCHFUNCTION([Frame.Qty])"),
                ("Loop", PropSheetFlag.RowPropertyNum, null, "[Frame.Loop] + [Frame.Qty]"),
                ("Guarded", PropSheetFlag.RowPropertyBool, null, "ISINLIST([Frame.Qty], 2)"));
            // The iteration cap sets how far Loop runs: five passes each add Qty (2), giving 10.
            sheet.RecalcMaximumIterations = 5;
            // Custom functions are turned off, so Guarded is expected to give NotAvailable rather
            // than a result.
            sheet.AllowCustomFunctionRecalc = false;

            sheet.Recalculate();

            // Adding the text "two" to a number leaves the Value error in the cell instead of
            // throwing.
            Assert.Equal(CalcError.Value, sheet.GetPropValue(2, PropSheet.ColVal));
            // An unknown function leaves the Name error in the cell, and IsPropSheetError
            // recognises that value as an error.
            Assert.Equal(CalcError.Name, sheet.GetPropValue(3, PropSheet.ColVal));
            Assert.True(sheet.IsPropSheetError(sheet.GetPropValue(3, PropSheet.ColVal)));
            // iterated: each pass adds Qty to the last value
            Assert.Equal(10m, sheet.GetPropValue(4, PropSheet.ColVal));
            // custom functions wait until the sheet allows them
            Assert.Equal(CalcError.NotAvailable, sheet.GetPropValue(5, PropSheet.ColVal));
            // Unlike a formula that names an unknown function, a direct lookup by name throws.
            Assert.Throws<ArgumentException>(() => sheet.GetCustomFunctionByName("NOSUCHFUNCTION"));
        }

        // a compiled sheet's rows as ConfigDataAdapterFactory maps them (Frame's id row, then its
        // properties), and the context and formulas ConfigContextFactory and FormulaRecordFactory make
        private static PropSheetCalcEngine calcEngineSheet(params (string id, long flags, Type type, string formula)[] props)
        {
            // MasterServiceProvider is initialized before use, because the adapter's logger and
            // the calculation engine are taken from its Current provider.
            MasterServiceProvider.Initialize();
            var services = MasterServiceProvider.Current;
            // Row 1 is Frame's id row, so properties start at row 2; with six properties they take
            // rows 2 to 7, each keyed as Frame plus the property id.
            var rows = Enumerable.Range(0, props.Length).ToDictionary(i => i + 2, i => new Renlerio.CalcEngine.PropertyReference("Frame", props[i].id));
            // The flags map gives each row the flags of its property, so row r carries props[r -
            // 2].flags, and row 1 is registered under the category name "Frame".
            var adapter = new ConfigDataAdapter(5, rows, new HashSet<int>(), new HashSet<int>(), new HashSet<int>(), new Dictionary<int, (string, bool)> { [1] = ("Frame", false) },
                new HashSet<int>(), new HashSet<int>(), new List<string>(), new HashSet<int>(), new HashSet<int>(), new Dictionary<int, string>(), new RuleFlagPropRowsLookup(),
                new List<(int, int, object)>(), new HashSet<string>(), new Dictionary<int, int> { [0] = props.Length + 3, [1] = props.Length + 2, [2] = 1, [3] = props.Length + 1, [4] = 0, [5] = 0, [6] = 0 },
                rows.Keys.ToDictionary(r => r, r => props[r - 2].flags), new Dictionary<int, object>(), new Dictionary<string, object>(), services.GetRequiredService<ILogger<ConfigDataAdapter>>());
            // The parse modifier is built from the adapter, and external function calls go through
            // CustomFunctionExecutor, which is how a formula reaches TEXTEX or BITAND.
            var context = new ConfigContext { Id = "S1", FormulaParseModifier = new FormulaParseModifier(adapter), ExternalFunctions = new CustomFunctionExecutor() };
            var formulas = new FormulaRecordLookup();
            foreach (var p in props)
            {
                // Every property gets a typed context, but only properties with a formula get a
                // formula record, bound to the row reference whose key is that property's id.
                context.Properties[p.id] = new PropertyContext { Type = p.type };
                if (p.formula != null)
                    formulas[p.id] = new FormulaRecord { Code = p.formula, BoundProperties = { new PropertyBinding { PropRef = rows.Values.First(r => r.PropertyKey == p.id) } } };
            }
            var engine = services.GetRequiredService<ICalculationEngine>();
            // The engine receives the formulas through a callback, so records added to the lookup
            // before it is called are the ones used.
            engine.Initialize(context, () => formulas);

            // the sheet FromCache makes, its functions registered and its layout read; no configuration
            // session can start here (it loads the series from SQL Server), so the sheet has none
            var sheet = new PropSheetCalcEngine(engine, adapter, Renlerio.Common.Messaging.MessageHelper.GetConfigStateChannel(), services.GetRequiredService<ILogger<PropSheetCalcEngine>>(),
                TimeZoneInfo.Utc, (CompatEngine)FormatterServices.GetUninitializedObject(typeof(CompatEngine)));
            // The protected engine field is then set to null, so the sheet holds no compatibility
            // engine while it calculates.
            typeof(PropSheet).GetField("CompatEngineProt", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sheet, null);
            // The function registration runs before the flag setup, and both run before
            // Initialize, in the same order as the steps listed here.
            foreach (var step in new[] { "InitSheetFunctions", "initFlags" })
                typeof(PropSheet).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sheet, null);
            sheet.Initialize();
            // As with the compiled sheet, custom functions only evaluate once this flag is set.
            sheet.AllowCustomFunctionRecalc = true;
            return sheet;
        }

        [Fact]
        public void TheCalcEngineSheetRunsTheFormulasWithItsRegisteredFunctions()
        {
            // Qty is at row 2, followed by Mask, Listed, Code, Bad and Missing at rows 3 to 7;
            // only the properties flagged Calc have formulas.
            var sheet = calcEngineSheet(
                ("Qty", PropSheetFlag.RowPropertyNum, typeof(double), null),
                ("Mask", PropSheetFlag.RowPropertyNum | PropSheetFlag.Calc, typeof(double), "BITAND([.Qty], 3) + 4"),
                ("Listed", PropSheetFlag.RowPropertyBool | PropSheetFlag.Calc, typeof(bool), "ISINLIST([.Qty], 4, 6)"),
                ("Code", PropSheetFlag.RowPropertyText | PropSheetFlag.Calc, typeof(string), "REGEXREPLACE(\"ab-12\", \"[0-9]\", \"#\") & TEXTEX([.Mask], \"0.0\")"),
                ("Bad", PropSheetFlag.RowPropertyNum | PropSheetFlag.Calc, typeof(double), "BITAND(\"two\", 1)"),
                ("Missing", PropSheetFlag.RowPropertyNum | PropSheetFlag.Calc, typeof(double), "NOSUCHFUNCTION([.Qty])"));

            // a selection is added as Selection.addProperties adds it: its input, then its calculated properties
            Assert.True(sheet.SetProperty("6", 2, PropSheet.ColVal));
            // AddCalculatedProperties returns the Calc-flagged ids of Frame in row order and
            // leaves out the input Qty.
            Assert.Equal(new[] { "Mask", "Listed", "Code", "Bad", "Missing" }, sheet.AddCalculatedProperties("Frame", PropSheet.ColVal).ToArray());
            sheet.Recalculate();

            // With Qty at 6, Mask is BITAND(6, 3) + 4 = 6.
            Assert.Equal(6m, sheet.GetPropValue(3, PropSheet.ColVal));
            Assert.Equal(true, sheet.GetPropValue(4, PropSheet.ColVal));
            // TEXTEX takes its first argument as a reference: the property's row, flags and value
            Assert.Equal("ab-##6.0", sheet.GetPropValue(5, PropSheet.ColVal));
            // a function's CalcError and an unknown function are the engine's special values
            Assert.Equal("#VALUE!", sheet.GetPropValue(6, PropSheet.ColVal));
            // Here the errors come back as their display text, whereas the compiled sheet returned
            // CalcError values.
            Assert.Equal("#NAME?", sheet.GetPropValue(7, PropSheet.ColVal));

            Assert.True(sheet.SetProperty("5", 2, PropSheet.ColVal));
            // With Qty at 5, Mask is 1 + 4 = 5, Listed is false, and Code shows 5.0.
            sheet.Recalculate();
            Assert.Equal(5m, sheet.GetPropValue(3, PropSheet.ColVal));
            Assert.Equal(false, sheet.GetPropValue(4, PropSheet.ColVal));
            Assert.Equal("ab-##5.0", sheet.GetPropValue(5, PropSheet.ColVal));
        }

        [Fact]
        public void AFormulaOfOneLiteralTokenGivesItsValue()
        {
            // The formula is a single literal token and no function call, and the sheet still
            // evaluates it to 5.
            var sheet = calcEngineSheet(("Fixed", PropSheetFlag.RowPropertyNum | PropSheetFlag.Calc, typeof(double), "[@5]"));

            Assert.Equal(new[] { "Fixed" }, sheet.AddCalculatedProperties("Frame", PropSheet.ColVal).ToArray());
            sheet.Recalculate();

            // Row 2 is the only property row, and the literal comes back as a decimal.
            Assert.Equal(5m, sheet.GetPropValue(2, PropSheet.ColVal));
        }

        [Fact]
        public void ACustomFunctionReadsTheReferenceInTheSelectionBeingEvaluated()
        {
            var sheet = calcEngineSheet(
                ("Height", PropSheetFlag.RowPropertyNum, typeof(double), null),
                ("Label", PropSheetFlag.RowPropertyText | PropSheetFlag.Calc, typeof(string), "TEXTEX([.Height], \"0.0 cm\")"));

            // two selections of Frame, each added as Selection.addProperties adds it, in its own column
            foreach (var (col, height) in new[] { (PropSheet.ColVal, "72"), (PropSheet.ColVal + 1, "74") })
            {
                // Each column is a separate selection, and Height sits at row 2 within its column.
                Assert.True(sheet.SetProperty(height, 2, col));
                Assert.Equal(new[] { "Label" }, sheet.AddCalculatedProperties("Frame", col).ToArray());
            }
            sheet.Recalculate();

            // Label reads the Height of its own column, so each column gets its own formatted
            // height.
            Assert.Equal("72.0 cm", sheet.GetPropValue(3, PropSheet.ColVal));
            Assert.Equal("74.0 cm", sheet.GetPropValue(3, PropSheet.ColVal + 1));
        }

        [Fact]
        public void ConcatenateExReadsItsOwnCategoryInTheSelectionBeingEvaluated()
        {
            var sheet = calcEngineSheet(
                ("Height", PropSheetFlag.RowPropertyNum, typeof(double), null),
                ("Heights", PropSheetFlag.RowPropertyText | PropSheetFlag.Calc, typeof(string), "CONCATENATEEX([.Height], \",\")"));

            // three selections of Frame, as in the TEXTEX test; the second reads its own height, as the compiler's relative reference does
            foreach (var (col, height) in new[] { (PropSheet.ColVal, "72"), (PropSheet.ColVal + 1, "74"), (PropSheet.ColVal + 2, "70") })
            {
                Assert.True(sheet.SetProperty(height, 2, col));
                Assert.Equal(new[] { "Heights" }, sheet.AddCalculatedProperties("Frame", col).ToArray());
            }
            sheet.Recalculate();

            // The second column's CONCATENATEEX sees only its own height, 74, and not the list
            // 72,74,70.
            Assert.Equal("74", sheet.GetPropValue(3, PropSheet.ColVal + 1));
        }
    }
}
