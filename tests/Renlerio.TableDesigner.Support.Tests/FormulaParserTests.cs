/*
 * Checks the formula parsers for library, SQL and CRM query formulas by handing each one a formula
 * string and reading back the parts that Parse recovered. The SQL test first builds a formula with
 * SqlFormulaParser.Build from a properties object and two parameter collections. It then parses
 * that formula together with the full statement text, so the test covers both directions. Every
 * formula embeds the same connection id, and each parser must return it as a Guid.
 */
using System;
using System.Linq;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.Utility;
using Renlerio.TableDesigner.Support;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.Util;
using Xunit;

namespace Renlerio.TableDesigner.Support.Tests
{
    public class FormulaParserTests
    {
        private static readonly Guid Cn = new Guid("4f8c6a2e-1b2d-4c3e-9f00-0123456789ab");

        // T2: a library (plug-in method) query formula parsed into connection, method, parameters and output XML.
        [Fact]
        public void T2_LibQueryFormulaParses()
        {
            var parser = new LibFormulaParser();
            // Inside the formula the output XML is escaped with &lt; and &quot;, and
            // OutputParamXml must return it unescaped (see the assert on OutputParamXml below).
            // The leading '=' is accepted, and [Finish.Code] is the only parameter source value.
            Assert.True(parser.Parse("=QueryLibVolatile(\"" + Cn + "\", \"Acme.Pricing\", \"GetRate\", 1, \"code:System.String\", [Finish.Code], \"&lt;out name=&quot;(result)&quot; /&gt;\", 0, -1)"));

            Assert.True(parser.IsVolatile);
            Assert.Equal(Cn, parser.ConnectionId);
            Assert.Equal("Acme.Pricing", parser.FullTypeName);
            Assert.Equal("GetRate", parser.MethodName);
            Assert.Equal("[Finish.Code]", parser.ParameterSourceValues.Single().Value);
            Assert.Equal("<out name=\"(result)\" />", parser.OutputParamXml);
            Assert.Equal("-1", parser.ErrorValue);
            // A QuerySQL formula is not a library formula, so the library parser reports false
            // instead of throwing.
            Assert.False(new LibFormulaParser().Parse("=QuerySQL(\"" + Cn + "\", \"SELECT 1\", 0, 0, 0)"));
        }

        // T2: a query formula is built from its parts and parsed back into them.
        [Fact]
        public void T2_SqlQueryFormulaRoundTrips()
        {
            // Because the properties are both conditional and volatile, Build emits
            // QuerySQLVolatileIF with the condition as the first argument.
            var props = new DynamicQueryProperties(ConfigTableType.Query, DynamicQuerySourceType.SQLStatement,
                new SavedConnection(Cn, "Parts", "Data Source=parts", SavedConnectionType.Unknown))
            { IsConditional = true, Condition = "[Ready] = \"Y\"", IsVolatile = true, DataType = FormulaType.Number, DefaultValue = "0", ErrorValue = "-1" };
            // The substitution collection names slot i as "{i}" and the SQL collection names it as
            // "@i", which matches '{0}' and '@1' in the statement given to Parse.
            var subst = new DynamicQueryInputParameterCollection(i => "{" + i + "}");
            subst.Add(0);
            subst.SetSource(0, FormulaTokenBase.Parse("[Color]"));
            var sql = new DynamicQueryInputParameterCollection(i => "@" + i);
            // Only ordinal 1 gets a source, but parsing yields two SQL parameter values: slot 0
            // becomes MissingParameterValue, so values stay positional by ordinal.
            sql.Add(1);
            sql.SetSource(1, FormulaTokenBase.Parse("[Qty]"));

            // The formula carries the name QueryFormula_Price rather than the statement, which is
            // why Parse is handed the full statement separately and QueryText echoes it.
            string formula = SqlFormulaParser.Build("QueryFormula_Price", ConfigTableType.Query, "SELECT Price FROM Parts", subst, sql, props);
            Assert.StartsWith("QuerySQLVolatileIF([Ready] = \"Y\", \"" + Cn + "\", \"QueryFormula_Price\", 1, ", formula);
            Assert.EndsWith(", 0, -1)", formula);

            var parser = new SqlFormulaParser();
            Assert.True(parser.Parse(formula, "SELECT Price FROM Parts WHERE Color = '{0}' AND Qty > @1"));
            Assert.True(parser.IsVolatile);
            Assert.Equal("[Ready] = \"Y\"", parser.Condition);
            Assert.Equal(Cn, parser.ConnectionId);
            Assert.Equal("SELECT Price FROM Parts WHERE Color = '{0}' AND Qty > @1", parser.QueryText);
            Assert.Single(parser.SubstParameterSourceValues);
            Assert.Equal(2, parser.SqlParameterSourceValues.Count());
            Assert.Equal(SqlFormulaParser.MissingParameterValue, parser.SqlParameterSourceValues.First());
            Assert.Equal("0", parser.DefaultValue);
            Assert.Equal("-1", parser.ErrorValue);
        }

        [Fact]
        public void T2_SqlListFormulaWithEmbeddedStatement()
        {
            var parser = new SqlFormulaParser();
            // With null as the statement, the text is read from the formula itself, and its
            // escaped \" quotes come back as plain quotes.
            Assert.True(parser.Parse("CreateListSQL(\"" + Cn + "\", \"SELECT Name FROM Parts WHERE Family = \\\"{0}\\\"\", 1, [Family])", null));
            Assert.Equal("SELECT Name FROM Parts WHERE Family = \"{0}\"", parser.QueryText);
            Assert.Equal(new[] { "[Family]" }, parser.SubstParameterSourceValues);
            Assert.False(new SqlFormulaParser().Parse("SUM([A], [B])", null));
        }

        [Fact]
        public void T2_CrmQueryFormulaWithAttributes()
        {
            var parser = new CrmFormulaParser();
            // CRM arguments in order: condition, connection, query type, escaped fetch XML,
            // escaped attribute XML, then 1, the source [Account], the default value and the error
            // value.
            Assert.True(parser.Parse("QueryCRMIF([Ready], \"" + Cn + "\", \"FetchXml\", \"&lt;fetch /&gt;\", " +
                "\"&lt;attribs&gt;&lt;attrib id=&quot;1&quot; name=&quot;price&quot; displayName=&quot;Price&quot; /&gt;&lt;/attribs&gt;\", 1, [Account], \"none\", \"error\")", null));
            Assert.Equal("[Ready]", parser.Condition);
            Assert.Equal("FetchXml", parser.QueryType);
            Assert.Equal("<fetch />", parser.QueryText);
            // AttributeXml is the unescaped attribs element, and its first attrib child gives the
            // name "price".
            Assert.Equal("price", (string)parser.AttributeXml.Element("attrib").Attribute("name"));
            Assert.Equal(new[] { "[Account]" }, parser.SubstParameterSourceValues);
            Assert.Equal("none", parser.DefaultValue);
            Assert.Equal("error", parser.ErrorValue);
        }

        [Fact]
        public void T2_InputParametersOfTheStatement()
        {
            // Both forms are found in order of appearance, {0} as a substituted value and @2 as a
            // SQL parameter, each keeping the ordinal written in the text.
            var found = SqlFormulaParser.EnumInputParameters("SELECT * FROM T WHERE A = '{0}' AND B = @2").ToList();
            Assert.Equal(2, found.Count);
            Assert.True(found[0].Type == InputParameterType.SubstitutedValue && found[0].Ordinal == 0);
            Assert.True(found[1].Type == InputParameterType.SqlParameter && found[1].Ordinal == 2);
        }
    }
}
