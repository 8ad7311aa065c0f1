/*
 * Runs formulas through FormulaChecker and FormulaParser. The check helper gives every formula the
 * id F1 and the category CAT. It resolves references with a passthrough resolver of a single
 * property type and collects each reported message as text. A test can therefore assert both the
 * pass or fail result and the wording of the messages.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.FormulaParsing;
using Renlerio.MPC.Common.FormulaParsing.Checking;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class FormulaCheckerTests
    {
        static (bool ok, List<string> messages) check(string formula, string formulaType, string propertyType = "N")
        {
            var messages = new List<string>();
            var ok = FormulaChecker.CheckFormula("F1", formula, formulaType, "CAT", new PassthroughReferenceResolver(propertyType), m => messages.Add(m.ToString()));
            return (ok, messages);
        }

        [Fact]
        public void AWellTypedFormulaPasses()
        {
            var (ok, messages) = check("IF([CAT.Width] * 2 >= 10, \"wide\", \"narrow\") & \"!\"", "T");
            Assert.True(ok, string.Join("; ", messages));
        }

        [Fact]
        public void TypeAndSyntaxErrorsAreReported()
        {
            // A text argument where ROUND needs a number fails the type check.
            var (ok, messages) = check("ROUND(\"abc\", 2)", "N");
            Assert.False(ok);
            Assert.NotEmpty(messages);

            (ok, messages) = check("1 + (2 * 3", "N");
            Assert.False(ok);
            // The missing closing parenthesis is a syntax error; matching on rror accepts either
            // Error or error.
            Assert.Contains(messages, m => m.Contains("rror"));

            (ok, _) = check("NOSUCHFUNCTION(1)", "N");
            Assert.False(ok);
        }

        [Fact]
        public void ParserBuildsTheTreeWithOperatorsAndReferences()
        {
            // Covers unary minus, mixed precedence, an empty argument between two commas and a
            // doubled quote inside a string literal.
            var tree = FormulaParser.ParseToString("-[CAT.Width] + 2.5 * f(1,,\"x\"\"y\")");
            Assert.Contains("additive_expr", tree);
            Assert.Contains("multiplicative_expr", tree);
            Assert.Contains("unary_expr", tree);
            Assert.Contains("empty_arg", tree);
            // The literal keeps its doubled quote in the tree text.
            Assert.Contains("string_literal<\"x\"\"y\">", tree);
            // An incomplete expression yields no tree at all.
            Assert.Null(FormulaParser.ParseToParseTree("1 +"));
        }

        [Fact]
        public void GlobalAggregatesAndNestedConfigFunctionsAreCheckedWithinLargerFormulas()
        {
            // An ALL_CATEGORIES reference is refused once it is part of a larger expression.
            var (ok, messages) = check("[ALL_CATEGORIES.Width] + 1", "N");
            Assert.False(ok);
            Assert.Contains(messages, m => m.Contains("complex expression"));

            (ok, messages) = check("IF([CAT.Width] > 0, SUM(PARENTVALUE(\"W\")), 0)", "N");
            Assert.False(ok);
            Assert.Contains(messages, m => m.Contains("Nested configuration functions"));
        }
    }
}
