using System;
using System.IO;
using System.Reflection;
using FarPoint.CalcEngine;
using Microsoft.Extensions.DependencyInjection;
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
        private readonly SeriesIdentifier _series = new SeriesIdentifier(7, Guid.NewGuid(), "Bikes", "S1");

        // outside a web request the site's config folder is the working folder
        private string file => SeriesCompiler.CreateConfigFileName(_series);

        public void Dispose() => File.Delete(file);

        // row 0 holds the layout; each property row its id, flags, name and value or formula, as the compiler writes them
        private PropSheet compileAndLoad(params (string id, long flags, object value, string formula)[] rows)
        {
            var compiled = PropSheet.ForCompile(rows.Length + 2);
            compiled.AllocateColumn(PropSheet.ColVal);
            compiled.SetCellValueDirect(PropSheet.RowLayout, PropSheet.ColCategoryTop, 1);
            compiled.SetCellValueDirect(PropSheet.RowLayout, PropSheet.ColCategoryBottom, rows.Length);
            for (int i = 0; i < rows.Length; i++)
            {
                int r = i + 1;
                compiled.SetPropId(r, rows[i].id);
                compiled.AddFlag(r, rows[i].flags);
                compiled.SetPropRef(PropSheet.PropCode("Frame", rows[i].id), r);
                if (rows[i].formula != null) compiled.SetFormula(r, PropSheetUtil.ConvertFormula(rows[i].formula));
                else compiled.SetCellValueDirect(r, PropSheet.ColVal, rows[i].value);
            }
            Assert.True(PropSheetUtil.Save(compiled, file));

            var sheet = PropSheet.FromSheetDirect(new PropSheetPoolProxy().Retrieve(_series));
            typeof(PropSheet).GetMethod("InitSheetFunctions", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sheet, null);
            sheet.AllowCustomFunctionRecalc = true;
            return sheet;
        }

        [Fact]
        public void FormulasCallRegisteredFunctionsOnTheCompiledSheet()
        {
            var sheet = compileAndLoad(
                ("Qty", PropSheetFlag.RowPropertyNum | PropSheetFlag.RowPropertyCore, 6d, null),
                ("Mask", PropSheetFlag.RowPropertyNum, null, "BITAND([Frame.Qty], 3) + SHIFTLEFT(1, 2)"),
                ("Listed", PropSheetFlag.RowPropertyBool, null, "ISINLIST([Frame.Qty], 4, 6)"),
                ("Code", PropSheetFlag.RowPropertyText, null, "REGEXREPLACE(\"ab-12\", \"[0-9]\", \"#\") & TEXTEX([Frame.Mask], \"0.0\")"));

            sheet.Recalculate();

            Assert.Equal(6m, sheet.GetPropValue(2, PropSheet.ColVal));
            Assert.Equal(true, sheet.GetPropValue(3, PropSheet.ColVal));
            Assert.Equal("ab-##6.0", sheet.GetPropValue(4, PropSheet.ColVal));
            Assert.Equal("BITAND", sheet.GetCustomFunctionByName("bitand").Name);

            // an input changes; the formulas that read it follow
            Assert.True(sheet.SetProperty("5", 1, PropSheet.ColVal));
            sheet.Recalculate();
            Assert.Equal(5m, sheet.GetPropValue(2, PropSheet.ColVal));
            Assert.Equal(false, sheet.GetPropValue(3, PropSheet.ColVal));
        }

        [Fact]
        public void TypeErrorsMissingFunctionsAndCircularReferencesStayInTheCell()
        {
            var sheet = compileAndLoad(
                ("Qty", PropSheetFlag.RowPropertyNum, 2d, null),
                ("Bad", PropSheetFlag.RowPropertyNum, null, "[Frame.Qty] + \"two\""),
                ("Missing", PropSheetFlag.RowPropertyNum, null, "NOSUCHFUNCTION([Frame.Qty])"),
                ("Loop", PropSheetFlag.RowPropertyNum, null, "[Frame.Loop] + [Frame.Qty]"),
                ("Guarded", PropSheetFlag.RowPropertyBool, null, "ISINLIST([Frame.Qty], 2)"));
            sheet.RecalcMaximumIterations = 5;
            sheet.AllowCustomFunctionRecalc = false;

            sheet.Recalculate();

            Assert.Equal(CalcError.Value, sheet.GetPropValue(2, PropSheet.ColVal));
            Assert.Equal(CalcError.Name, sheet.GetPropValue(3, PropSheet.ColVal));
            Assert.True(sheet.IsPropSheetError(sheet.GetPropValue(3, PropSheet.ColVal)));
            // iterated: each pass adds Qty to the last value
            Assert.Equal(10m, sheet.GetPropValue(4, PropSheet.ColVal));
            // custom functions wait until the sheet allows them
            Assert.Equal(CalcError.NotAvailable, sheet.GetPropValue(5, PropSheet.ColVal));
            Assert.Throws<ArgumentException>(() => sheet.GetCustomFunctionByName("NOSUCHFUNCTION"));
        }

        [Fact]
        public void TheCalcEngineCallsTheRegisteredFunctionsAndReportsTheirErrors()
        {
            // the engine and its function registry as MasterCache and ConfigContextFactory make them
            MasterServiceProvider.Initialize();
            var engine = MasterServiceProvider.Current.GetRequiredService<ICalculationEngine>();
            var functions = new CustomFunctionExecutor();
            var host = PropSheet.ForCompile(1);
            host.AllowCustomFunctionRecalc = true;
            foreach (var fn in new CustomFunctionBase[] { new BitAnd(), new IsInList(), new RegexReplace() })
                functions.Register(new CustomFunction(host, fn));
            FormulaRecord formula(string code, string prop) => new FormulaRecord
            {
                Code = code,
                BoundProperties = { new PropertyBinding { PropRef = new Renlerio.CalcEngine.PropertyReference("Frame", prop) } },
            };
            var formulas = new FormulaRecordLookup
            {
                ["Mask"] = formula("BITAND([.Qty], 3) + 4", "Mask"),
                ["Listed"] = formula("ISINLIST([.Qty], 4, 6)", "Listed"),
                ["Code"] = formula("REGEXREPLACE(\"ab-12\", \"[0-9]\", \"#\") & [.Mask]", "Code"),
                ["Bad"] = formula("BITAND(\"two\", 1)", "Bad"),
                ["Missing"] = formula("NOSUCHFUNCTION([.Qty])", "Missing"),
            };
            engine.Initialize(new ConfigContext { Id = "S1", ExternalFunctions = functions }, () => formulas);
            engine.InitializeFormulas();
            var data = new ConfigData();
            var changes = new ConfigData(isChangeContext: true, null);
            changes.SetProperty(new SelectionPath("Frame", 1, "Qty"), 6d);
            changes.MarkForRecalculate(new SelectionPath("Frame", 1, "Bad"));

            engine.ApplyChanges(data, changes);

            object value(string prop) => data.TryGetProperty(new SelectionPath("Frame", 1, prop), out var v) ? v : null;
            Assert.Equal(6d, Convert.ToDouble(value("Mask")));
            Assert.Equal(true, value("Listed"));
            Assert.Equal("ab-##6", value("Code"));
            // a function's CalcError comes back as the engine's special value
            Assert.Equal("#VALUE!", value("Bad"));
            Assert.Equal("#NAME?", value("Missing"));
            Assert.True(PropSheetCalcEngine.IsPropSheetErrorImpl(value("Bad")));
        }
    }
}
