/*
 * Drives the calculation engine end to end, test by test. Each test builds formula records and
 * starts an engine whose custom functions come from the Functions double. It then fills ConfigData
 * and a change set, runs ApplyChanges and reads the computed properties back. createEngine calls
 * Initialize and then InitializeFormulas, while the rule-flag test calls only Initialize, with a
 * parse modifier in its context. The asserts carry worked values for dependency ordering,
 * incremental recalculation, error values, rule-flag formulas, by-reference arguments, spreadsheet
 * operators and functions, and the parser's node kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.CalcEngine;
using Renlerio.CalcEngine.Context;
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Diagnostics;
using Renlerio.CalcEngine.Formulas;
using Renlerio.CalcEngine.Formulas.Parsing;
using Renlerio.CalcEngine.SpecialValues;
using Xunit;

namespace Renlerio.Common.Tests
{
    public class CalcEngineTests
    {
        // The host's custom functions, as a property sheet registers them.
        private sealed class Functions : IExternalFunctionExecutor
        {
            public readonly Dictionary<string, Func<ExternalFunctionContext, object[], object>> Registered =
                new Dictionary<string, Func<ExternalFunctionContext, object[], object>>(StringComparer.OrdinalIgnoreCase);

            public IEnumerable<string> RegisteredFunctions => Registered.Keys;
            public bool IsRegistered(string functionName) => Registered.ContainsKey(functionName);
            /// <summary>
            /// REFOF asks for a property reference at every argument index. Every other function
            /// gets null, and the tests show their arguments arriving as evaluated values.
            /// </summary>
            public Type GetArgumentType(string functionName, int argumentIndex) => functionName == "REFOF" ? typeof(IPropertyReference) : null;
            public bool IsAggregateFunction(string functionName) => functionName == "JOINALL";
            /// <summary>
            /// JOINALL is an aggregate whose first argument is aggregated. In the first test that
            /// argument arrives as an object[] of the Frame.Code values across selections, which
            /// are joined to a1+b2.
            /// </summary>
            public bool IsAggregateArgument(string functionName, int argumentIndex) => functionName == "JOINALL" && argumentIndex == 0;

            /// <summary>
            /// An unregistered name returns FunctionNotPresentFlag and no value. A registered one
            /// runs with the argument array as the engine passes it.
            /// </summary>
            public (ExternalFunctionExecutionFlags, object) Execute(ExternalFunctionContext context, string functionName, object[] functionArgs) =>
                Registered.TryGetValue(functionName, out var f)
                    ? (ExternalFunctionExecutionFlags.Default, f(context, functionArgs))
                    : (ExternalFunctionExecutionFlags.FunctionNotPresentFlag, null);

            /// <summary>
            /// Each token evaluates to its own text, unchanged.
            /// </summary>
            public (ExternalTokenEvaluationFlags, object) EvaluateToken(ExternalFunctionContext context, string tokenText, FormulaNodeType nodeType) =>
                (ExternalTokenEvaluationFlags.Default, tokenText);
        }

        /// <summary>
        /// Each (category, property) pair becomes a bound property, the place where the formula's
        /// result is written.
        /// </summary>
        private static FormulaRecord formula(string code, params (string cat, string prop)[] bound) => new FormulaRecord
        {
            Code = code,
            BoundProperties = bound.Select(b => new PropertyBinding { PropRef = new PropertyReference(b.cat, b.prop) }).ToList(),
        };

        /// <summary>
        /// Builds an engine over context S1, with Label declared a string, and prepares the
        /// formulas before any change is applied.
        /// </summary>
        private static ICalculationEngine createEngine(Functions functions, FormulaRecordLookup formulas)
        {
            var engine = new CalculationEngine(new FormulaParser());
            var context = new ConfigContext { Id = "S1", ExternalFunctions = functions };
            context.Properties["Label"] = new PropertyContext { Type = typeof(string) };
            engine.Initialize(context, () => formulas);
            engine.InitializeFormulas();
            return engine;
        }

        /// <summary>
        /// A missing property yields the marker "(absent)", so a failing assert tells it apart from
        /// a stored null.
        /// </summary>
        private static object value(ConfigData data, string cat, int sel, string prop) =>
            data.TryGetProperty(new SelectionPath(cat, sel, prop), out var v) ? v : "(absent)";

        [Fact]
        public void ApplyChanges_computes_formulas_with_property_references_and_custom_functions_in_dependency_order()
        {
            var functions = new Functions();
            // DISCOUNT(p, r) takes r percent off p, for example DISCOUNT(150, 10) = 150 * 0.9 =
            // 135.
            functions.Registered["DISCOUNT"] = (ctx, args) => (double)args[0] * (1 - (double)args[1] / 100);
            functions.Registered["JOINALL"] = (ctx, args) => string.Join("+", ((object[])args[0]).Select(a => a?.ToString()));
            var formulas = new FormulaRecordLookup
            {
                // listed before the formula it reads: the engine orders them
                ["Net"] = formula("IF([.ExtPrice] > 100, DISCOUNT([.ExtPrice], 10), [.ExtPrice])", ("Frame", "Net")),
                ["ExtPrice"] = formula("[.Price] * [.Quantity]", ("Frame", "ExtPrice")),
                ["Total"] = formula("SUM([Frame.Net])", ("MPC", "Total")),
                ["Label"] = formula("UPPER([Frame.Code]) & \": \" & JOINALL([Frame.Code]) & \" \" & ROUND([MPC.Total] / 3, 2)", ("MPC", "Label")),
            };
            var engine = createEngine(functions, formulas);

            var data = new ConfigData();
            data.SetProperty(new SelectionPath("MPC", 1, "Total"), null);
            var changes = new ConfigData(isChangeContext: true, null);
            changes.SetProperty(new SelectionPath("Frame", 1, "Code"), "a1");
            changes.SetProperty(new SelectionPath("Frame", 1, "Price"), 30d);
            changes.SetProperty(new SelectionPath("Frame", 1, "Quantity"), 5);
            changes.SetProperty(new SelectionPath("Frame", 2, "Code"), "b2");
            // Price arrives as text, and the multiplication reads "12.5" as 12.5, so Frame 2's
            // ExtPrice is 12.5 * 2 = 25.
            changes.SetProperty(new SelectionPath("Frame", 2, "Price"), "12.5");
            changes.SetProperty(new SelectionPath("Frame", 2, "Quantity"), 2d);
            var instrumenter = new CalculationInstrumenter();

            engine.ApplyChanges(data, changes, instrumenter);

            // For Frame 1, 30 * 5 = 150 exceeds 100, so Net = DISCOUNT(150, 10) = 135. For Frame
            // 2, 25 does not exceed 100 and stays as Net. Total = 135 + 25 = 160.
            Assert.Equal(150d, value(data, "Frame", 1, "ExtPrice"));
            Assert.Equal(135d, value(data, "Frame", 1, "Net"));
            Assert.Equal(25d, value(data, "Frame", 2, "Net"));
            Assert.Equal(160d, value(data, "MPC", 1, "Total"));
            // UPPER on the Frame.Code range gives A1, from its first value a1. JOINALL gives
            // a1+b2, and ROUND(160 / 3, 2) = 53.33.
            Assert.Equal("A1: a1+b2 53.33", value(data, "MPC", 1, "Label"));
            Assert.Equal(0, instrumenter.Diagnostics.ErrorCount);

            // a later change recalculates only what depends on it
            instrumenter = new CalculationInstrumenter();
            // The same change set is reused after being emptied, so only the new quantity counts
            // as changed.
            changes.Clear();
            changes.SetProperty(new SelectionPath("Frame", 2, "Quantity"), 10d);
            engine.ApplyChanges(data, changes, instrumenter);
            // Frame 2 is now 12.5 * 10 = 125, which exceeds 100, so its Net is 112.5 and Total =
            // 135 + 112.5 = 247.5. The label gets 247.5 / 3 = 82.5.
            Assert.Equal(247.5d, value(data, "MPC", 1, "Total"));
            Assert.Equal("A1: a1+b2 82.5", value(data, "MPC", 1, "Label"));
            Assert.DoesNotContain(instrumenter.Diagnostics.Evaluations, e => e.SelectionPath == "Frame[1].ExtPrice" && e.FormulaId != "ExtPrice");
            // Each reference maps to the formula that reads it: ExtPrice to Net, Frame.Net to
            // Total, Price to ExtPrice and MPC.Total to Label. A null category matches the
            // relative [.X] form. Both sides are sorted, so order is not checked.
            Assert.Equal(new[] { "Net", "ExtPrice", "Total", "Label" }.OrderBy(x => x),
                engine.GetFormulasReferencingProperties(new[] { new PropertyReference(null, "ExtPrice"), new PropertyReference("Frame", "Net"), new PropertyReference(null, "Price"), new PropertyReference("MPC", "Total") }).OrderBy(x => x));
        }

        [Fact]
        public void Errors_become_special_values_and_are_reported_in_the_diagnostics()
        {
            var functions = new Functions();
            var formulas = new FormulaRecordLookup
            {
                ["Ratio"] = formula("[.A] / [.B]", ("C", "Ratio")),
                ["Uses"] = formula("IFERROR([.Ratio], -1) + ISERROR([.Ratio])", ("C", "Uses")),
                ["Unknown"] = formula("NOSUCHFUNCTION([.A])", ("C", "Unknown")),
                ["Broken"] = formula("1 + * 2", ("C", "Broken")),
            };
            var engine = createEngine(functions, formulas);
            var data = new ConfigData();
            var changes = new ConfigData(true, null);
            changes.SetProperty(new SelectionPath("C", 1, "A"), 1d);
            changes.SetProperty(new SelectionPath("C", 1, "B"), 0d);
            // Broken reads no property that changes, and marking it puts it into this run.
            changes.MarkForRecalculate(new SelectionPath("C", 1, "Broken"));
            var instrumenter = new CalculationInstrumenter();

            engine.ApplyChanges(data, changes, instrumenter);

            // 1 / 0 gives the text #DIV/0!, which SpecialValueUtility recognizes as a special
            // value.
            Assert.Equal("#DIV/0!", value(data, "C", 1, "Ratio"));
            Assert.True(SpecialValueUtility.IsSpecial(value(data, "C", 1, "Ratio")));
            // IFERROR turns the error into -1, and ISERROR gives TRUE, which counts as 1, so -1 +
            // 1 = 0.
            Assert.Equal(0d, value(data, "C", 1, "Uses"));
            // NOSUCHFUNCTION is neither built in nor registered in Functions, and the syntax error
            // in Broken becomes #VALUE!.
            Assert.Equal("#NAME?", value(data, "C", 1, "Unknown"));
            Assert.Equal("#VALUE!", value(data, "C", 1, "Broken"));
            var errors = instrumenter.Diagnostics.Evaluations.Where(e => e.Error != null).Select(e => e.FormulaId).OrderBy(x => x);
            // Uses is not listed: it reads an error, but IFERROR absorbs it, so only the three
            // formulas that produce errors are recorded.
            Assert.Equal(new[] { "Broken", "Ratio", "Unknown" }, errors);
            // The error message text names the failing formula.
            Assert.Contains(instrumenter.Diagnostics.Errors, e => e.Contains("Broken"));
        }

        // Replaces "[@n]" tokens by number literals, as the host's parse modifier does.
        private sealed class TokenModifier : IFormulaParseModifier, Renlerio.CalcEngine.Utilities.ITreeVisitor2<FormulaNode>
        {
            public bool ModifyFormulaTree(string formulaId, FormulaTree tree)
            {
                Renlerio.CalcEngine.Utilities.TreeUtility2.Visit(tree.Root, n => n.Children, this, null);
                return true;
            }

            public object Visit(FormulaNode node, FormulaNode nodeParent, int depth, int childIndex, bool isLastChild, object recursiveData)
            {
                // A LiteralToken such as [@2] is replaced in its parent's child list by a double
                // literal. The literal holds the token text with the brackets and @ trimmed, here
                // 2.
                if (node.NodeType == FormulaNodeType.LiteralToken)
                    nodeParent.Children[childIndex] = new FormulaNode(FormulaNodeType.Literal, node.Token.Trim('[', '@', ']'), typeof(double), false, false, (0, 0));
                return null;
            }
        }

        [Fact]
        public void Rule_flag_formulas_read_their_option_values_after_the_parse_modifier_ran()
        {
            var functions = new Functions();
            var formulas = new FormulaRecordLookup
            {
                ["F1_RF_OPT1"] = new FormulaRecord
                {
                    Code = "[.Price] * [@2] > [Frame.Limit]",
                    RuleFlagIds = ("Frame", "OPT1"),
                    BoundProperties = { new PropertyBinding { PropRef = SelectionPath.FromRuleFlagFormula("OPT1").GetPropertyReference() } },
                },
            };
            // Only Initialize is called here, with the modifier in the context, so [@2] has become
            // the number 2 before evaluation.
            var engine = new CalculationEngine(new FormulaParser());
            engine.Initialize(new ConfigContext { ExternalFunctions = functions, FormulaParseModifier = new TokenModifier() }, () => formulas);
            var data = new ConfigData();
            data.InitRuleFlagFormula("OPT1");
            data.InitializeRuleFlagProperty("OPT1", "Price");
            var changes = new ConfigData(true, null);
            changes.SetProperty(SelectionPath.MakeForRuleFlagPropertyValue("OPT1", "Price"), 40d);
            changes.SetProperty(SelectionPath.MakeForRuleFlagPropertyValue("OPT1", "Limit"), 50d);

            engine.ApplyChanges(data, changes);

            // Traced: 40 * 2 = 80 > 50, so the flag formula stores the boolean true at the rule
            // flag's own path.
            Assert.True(data.TryGetProperty(SelectionPath.FromRuleFlagFormula("OPT1"), out var result));
            Assert.Equal(true, result);
        }

        /// <summary>
        /// Traced: 1 + 2 * 3^2 = 19. Unary minus binds before ^, so -2^2 = 4. + binds before &amp;,
        /// and &amp; before =, so "a3" = "A3" is true regardless of case. The untaken 1 / 0 branch
        /// gives no error. "ab""c" is ab"c, of length 4. ROUND(2.675, 2) = 2.68, ROUNDUP(1.01, 0) =
        /// 2 and MOD(-3, 2) = 1, summing to 5.68. 45292.75 ends at 18:00, and 0.76046296296 days is
        /// 18:15:04. WEEKDAY types 1, 2 and 3 give 2, 1 and 0.
        /// </summary>
        [Theory]
        [InlineData("1 + 2 * 3 ^ 2", 19d)]
        [InlineData("-2 ^ 2", 4d)]
        [InlineData("\"a\" & 1 + 2 = \"A3\"", true)]
        [InlineData("IF(AND(2 > 1, NOT(FALSE)), \"yes\", 1 / 0)", "yes")]
        [InlineData("MID(\"configurator\", 4, 3) & LEN(\"ab\"\"c\")", "fig4")]
        [InlineData("ROUND(2.675, 2) + ROUNDUP(1.01, 0) + MOD(-3, 2)", 5.68d)]
        [InlineData("\"10\" + 5 < 20", true)]
        [InlineData("TEXT(1234.5, \"#,##0.00\") & \"|\" & TEXT(45292.75, \"yyyy-mm-dd hh:mm\") & \"|\" & TEXT(\"x\", \"0\") & \"|\" & FIXED(1234.567, 1) & \"|\" & FIXED(-1234.5, 0, TRUE)", "1,234.50|2024-01-01 18:00|x|1,234.6|-1235")]
        [InlineData("VLOOKUP(10, [Sizes.Width], 3, FALSE) & MATCH(25, [Sizes.Width]) & INDEX([Sizes.Code], 4) & LOOKUP(35, [Sizes.Width], [Sizes.Code]) & MATCH(\"C*\", [Sizes.Code], 0)", "302dc3")]
        [InlineData("COUNTIF([Sizes.Width], \">15\") + SUMIF([Sizes.Code], \"<>b\", [Sizes.Width])", 83d)]
        [InlineData("YEAR(45292) & \"-\" & MONTH(45292) & \"-\" & DAY(45292) & \" \" & HOUR(0.76046296296) & \":\" & MINUTE(0.76046296296) & \":\" & SECOND(0.76046296296) & \" \" & WEEKDAY(45292) & WEEKDAY(45292, 2) & WEEKDAY(45292, 3)", "2024-1-1 18:15:4 210")]
        [InlineData("PROPER(\"2-way STREET\") & REPLACE(\"abcdef\", 2, 3, \"X\") & CHAR(65) & CODE(\"a\")", "2-Way StreetaXefA97")]
        [InlineData("EXP(0) + LN(EXP(2)) + LOG(1000) + LOG(8, 2) + LOG10(0.01) + SIGN(-3) + PI()", 9.1415926536d)]
        [InlineData("PRODUCT([Sizes.Width]) / 10000 + SUMSQ(1, 2) + VARP([Sizes.Width]) + VAR(1, 2, 3, 4) + STDEVP(2, 4, 4, 4, 5, 5, 7, 9) + STDEV(1, 3)", 159.08088022904d)]
        [InlineData("ISNA(MATCH(5, [Sizes.Width])) & ISNA(VLOOKUP(99, [Sizes.Width], 2, FALSE)) & ISERROR(LN(0)) & ISERROR(INDEX([Sizes.Code], 5)) & ISERROR(LOG(2, 1))", "TRUETRUETRUETRUETRUE")]
        public void Operators_and_built_in_functions_follow_spreadsheet_rules(string code, object expected)
        {
            var engine = createEngine(new Functions(), new FormulaRecordLookup { ["F"] = formula(code, ("C", "F")) });
            var data = new ConfigData();
            // The change set below is empty, and marking F is what makes this run evaluate it.
            data.MarkForRecalculate(new SelectionPath("C", 1, "F"));
            // a range: a property's values over the selections of its category
            for (int s = 1; s <= 4; s++)
            {
                // Widths 10, 20, 30, 40 and codes a to d fill selections 1 to 4. The range acts as
                // one row: VLOOKUP finds 10 in its first cell and returns the third, 30. MATCH(25)
                // gives 2, LOOKUP(35) gives c and MATCH("C*", ..., 0) gives 3. COUNTIF >15 gives
                // 3, and SUMIF skipping b gives 10 + 30 + 40 = 80. PRODUCT / 10000 = 24 and VARP =
                // 125. MATCH(5) and VLOOKUP(99) give #N/A, and INDEX 5 lies past the end.
                data.SetProperty(new SelectionPath("Sizes", s, "Width"), 10d * s);
                data.SetProperty(new SelectionPath("Sizes", s, "Code"), ((char)('a' + s - 1)).ToString());
            }

            engine.ApplyChanges(data, new ConfigData(true, null));

            var actual = value(data, "C", 1, "F");
            // Doubles are compared to 10 decimal places. For example, 24 + 5 + 125 + 5/3 + 2 + √2
            // = 159.0808802290, and 1 + 2 + 3 + 3 - 2 - 1 + π = 9.1415926536.
            if (expected is double d) Assert.Equal(d, (double)actual, 10);
            else Assert.Equal(expected, actual);
        }

        [Fact]
        public void Arguments_the_host_takes_by_reference_get_the_reference_and_other_values_as_evaluated()
        {
            var functions = new Functions();
            // Renders each argument: a PropertyReference as "ref" plus its text, anything else by
            // ToString.
            functions.Registered["REFOF"] = (ctx, args) => string.Join("|", args.Select(a => a is PropertyReference r ? "ref " + r : a?.ToString()));
            var engine = createEngine(functions, new FormulaRecordLookup { ["F"] = formula("REFOF([.Width], [Other.Depth], 2 * 3, \"x\")", ("C", "F")) });
            var data = new ConfigData();
            data.MarkForRecalculate(new SelectionPath("C", 1, "F"));

            // Every REFOF argument index asks for a reference, yet 2 * 3 arrives as 6 and "x" as
            // text. Only property references are passed unevaluated.
            engine.ApplyChanges(data, new ConfigData(true, null));

            // a relative reference names the category calculated
            Assert.Equal("ref [C.Width]|ref [Other.Depth]|6|x", value(data, "C", 1, "F"));
        }

        [Fact]
        public void Parser_builds_calls_references_and_tokens()
        {
            // A leading = is accepted. The four arguments are a [&...] Special, a relative
            // property, an empty slot between two commas, and a [@...] literal token whose quoted
            // ] does not end it.
            var tree = new FormulaParser().Parse("=CREATELISTSQL([&List:Colors;View], [.Width], , [@\"x]\"])");
            var call = tree.Root;
            Assert.Equal(FormulaNodeType.ExternalFunctionCall, call.NodeType);
            Assert.Equal(new[] { FormulaNodeType.Special, FormulaNodeType.CalcProperty, FormulaNodeType.EmptyArgument, FormulaNodeType.LiteralToken },
                call.Children.Select(c => c.NodeType).ToArray());
            Assert.Equal("[.Width]", call.Children[1].Token);
            // Built-in names match regardless of case, and a category name may contain - and
            // digits.
            Assert.Equal(FormulaNodeType.InternalFunctionCall, new FormulaParser().Parse("sum([C-1.P])").Root.NodeType);
            // An unclosed bracket throws.
            Assert.Throws<Renlerio.CalcEngine.Parsing.FormulaSyntaxException>(() => new FormulaParser().Parse("[Cat.Prop"));
        }
    }
}
