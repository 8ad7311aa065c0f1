/*
 * Tests how picker column filters typed by a user become query filters and row filters. It also
 * covers the regular expressions for postback ids and property references, attribute listing on an
 * XPath navigator, culture-aware date filters and FetchXML result column names. Column sets are
 * built as a list picker builds them. The same set feeds PickerFilterParser for a query and
 * OptionQueryFilter for rows already loaded in a DataTable. describe flattens a Filter into
 * operator(condition, …, subfilter) text so that a whole tree can be compared as one string.
 */
using System;
using System.Data;
using System.Linq;
using Renlerio.MPC.Common.Integration.Query;
using Renlerio.MPC.Common.Picker;
using Renlerio.RegexLib.WebConfig;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class PickerFilterTests
    {
        // the picker's columns as a list picker makes them, with the filters the user typed
        private static PickerColumnSet columns(params (string name, string dataType, string filter)[] cols) =>
            new PickerColumnSet(cols.Select((c, i) => new PickerColumn(new PickerColumnInfo(c.name, c.name, c.dataType, null), null,
                new PickerColumnDisplaySettings(i + 1, c.name, c.name, c.dataType, false, null, null, true) { ColumnFilter = c.filter }, "en-US")).ToList());

        /// <summary>
        /// Recursive: a condition prints as attribute, operator and values joined by |, trimmed
        /// when it has no values, and nested filters follow the conditions.
        /// </summary>
        private static string describe(Filter f) => f.FilterOperator + "(" + string.Join(", ",
            f.Conditions.Select(c => (c.AttributeName + " " + c.Operator + " " + string.Join("|", c.Values ?? Enumerable.Empty<object>())).TrimEnd()).Concat(f.Filters.Select(describe))) + ")";

        [Fact]
        public void ColumnFiltersBecomeTheQueryFilterAndSelectTheLoadedRows()
        {
            var set = columns(("Name", "Text", "red* OR blue"), ("Width", "Number", ">=10 AND <=20"), ("Code", "Text", "NOT NULL"), ("Depth", "Number", "5..9"));
            var parseData = new PickerFilterParseData();
            // Match behavior And, exact match off, and the quick filter text R applied to Name,
            // the column at index 0.
            parseData.InitForTesting(set, MatchBehavior.And, false, 0, "R");

            // for a query: the quick filter (names starting with R) and the columns' terms
            var filter = new PickerFilterParser(parseData, TimeZoneInfo.Utc).Parse();
            // Each column's text becomes its own subfilter: * turns into %, OR and AND into or-
            // and and-filters, NOT NULL into NotNull, and 5..9 into Between 5|9. A term without *
            // still uses IsLike.
            Assert.Equal("And(Name IsLike R%, And(Or(Name IsLike red%, Name IsLike blue), And(Width GreaterEqual 10, Width LessOrEqualThan 20), And(Code NotNull), And(Depth Between 5|9)))", describe(filter));

            // for rows already loaded (column 0 numbers them)
            var rows = new DataTable();
            foreach (var (name, type) in new[] { ("RowIndex", typeof(int)), ("Name", typeof(string)), ("Width", typeof(decimal)), ("Code", typeof(string)), ("Depth", typeof(decimal)) })
                rows.Columns.Add(name, type);
            rows.Rows.Add(1, "Red", 12m, "A", 6m);
            rows.Rows.Add(2, "blue", 25m, "B", 6m);
            rows.Rows.Add(3, "green", 15m, "C", 6m);
            rows.Rows.Add(4, "BLUE", 10m, "D", 9m);
            rows.Rows.Add(5, "red oak", 20m, null, 6m);
            rows.Rows.Add(6, "red", 20m, "E", 2m);
            var loaded = new OptionQueryFilter(LogicalOp.Or, set, false);
            // Rows 1 and 4 pass every column. Name matching ignores case, width 10 and depth 9
            // show the bounds are inclusive, and BLUE passing shows the quick filter R plays no
            // part here. Row 2 fails on width 25, row 3 on its name, row 5 on the null code and
            // row 6 on depth 2.
            Assert.Equal(new[] { 1, 4 }, rows.Rows.Cast<DataRow>().Where(loaded.Apply).Select(r => (int)r[0]));
        }

        [Fact]
        public void ExactMatchSkipsAColumnWhoseTextIsNotOfItsType()
        {
            var set = columns(("Name", "Text", "red"), ("Width", "Number", "wide"));
            var parseData = new PickerFilterParseData();
            parseData.InitForTesting(set, MatchBehavior.And, true, -1, null);
            // With exact match, Name gives Equal; Width's text wide is no number, so that column
            // adds nothing.
            Assert.Equal("Or(Name Equal red)", describe(new PickerFilterParser(parseData, TimeZoneInfo.Utc).Parse()));
        }

        [Fact]
        public void NumberFiltersPassOverEmptyCellsOfLoadedRows()
        {
            var set = columns(("Depth", "Number", "5..9"), ("Width", "Number", ">=10"));
            var rows = new DataTable();
            foreach (var (name, type) in new[] { ("RowIndex", typeof(int)), ("Depth", typeof(decimal)), ("Width", typeof(decimal)) })
                rows.Columns.Add(name, type);
            rows.Rows.Add(1, DBNull.Value, 12m);
            rows.Rows.Add(2, 6m, DBNull.Value);
            rows.Rows.Add(3, 6m, 12m);
            var loaded = new OptionQueryFilter(LogicalOp.Or, set, false);
            // An empty Depth or Width cell fails its number filter, leaving only row 3.
            Assert.Equal(new[] { 3 }, rows.Rows.Cast<DataRow>().Where(loaded.Apply).Select(r => (int)r[0]));
        }

        [Fact]
        public void PostbackIdsAndPropertyReferencesAreTakenApart()
        {
            var change = new RegConfigPostback().Match("PT000A0001000");
            Assert.Equal("000A", change.Groups["propId"].Value);
            Assert.Equal("0001000", change.Groups["clientId"].Value);
            // RECALC matches the postback pattern on its own, without any ids.
            Assert.True(new RegConfigPostback().IsMatch("RECALC"));
            Assert.False(new RegConfigPostback().IsMatch("X12"));

            // Spaces around the category, the dot and the property are allowed.
            var prop = new RegProperty().Match("[ CAT1 . Width ]");
            Assert.Equal("CAT1", prop.Groups["CATID"].Value);
            Assert.Equal("Width", prop.Groups["PROPID"].Value);
            // An empty category before the dot still matches, while a third part is refused.
            Assert.Equal("", new RegProperty().Match("[.Width]").Groups["CATID"].Value);
            Assert.False(new RegProperty().IsMatch("[CAT1.Width.FullValue]"));

            // FULLPROPID holds category and property together, and the match spans the whole
            // braced token, including its cpq: prefix.
            var token = new Renlerio.RegexLib.Common.Query.RegToken_Property().Match("SELECT * FROM T WHERE W > {cpq:[CAT1.Width]}");
            Assert.Equal("CAT1.Width", token.Groups["FULLPROPID"].Value);
            Assert.Equal("{cpq:[CAT1.Width]}", token.Value);
            // Both the cpq: prefix and the category are optional.
            Assert.Equal("Width", new Renlerio.RegexLib.Common.Query.RegToken_Property().Match("= {[Width]}").Groups["PROPID"].Value);
        }

        [Fact]
        public void ConfigColumnAttributesAreListedInOrder()
        {
            var nav = new System.Xml.XPath.XPathDocument(new System.IO.StringReader("<columns><column name=\"Size\" width=\"80px\"/></columns>")).CreateNavigator().SelectSingleNode("//column");
            var attributes = Renlerio.Core.Utility.Xml.XPathNavigatorExtensions.GetAttributes(nav);
            // Attributes come back as First and Second pairs in document order.
            Assert.Equal(new[] { "name=Size", "width=80px" }, attributes.Select(a => a.First + "=" + a.Second));
            // Listing the attributes leaves the navigator on the element.
            Assert.Equal("column", nav.Name);
        }

        [Fact]
        public void ListDateFiltersReadCellTextInTheUsersCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
            try
            {
                // Under en-GB the text is read day first, so 04/03/2020 names a different day and
                // is rejected.
                var filter = ListPickerUtil.GetColumnListFilter("L1", columns(("Made", "DateTime", null))[0], "03/04/2020", false, LogicalOp.And);
                Assert.True(filter.Accept("03/04/2020"));
                Assert.False(filter.Accept("04/03/2020"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FetchQueryColumnsAreNamedAsCrmReturnsThem()
        {
            const string fetch = "<fetch><entity name='account'><attribute name='name'/><attribute name='revenue' alias='rev'/>"
                + "<link-entity name='contact' alias='c'><attribute name='fullname'/></link-entity></entity></fetch>";
            // Attributes give their name, or their alias when one is set; link-entity attributes
            // are prefixed with the link alias and a dot.
            Assert.Equal(new[] { "name", "rev", "c.fullname" }, Renlerio.MPC.Common.Integration.MSCrm.FetchXmlHelper.EnumResultColumnNames(fetch, false));
            // With true, the first column is accountid instead of name.
            Assert.Equal("accountid", Renlerio.MPC.Common.Integration.MSCrm.FetchXmlHelper.EnumResultColumnNames(fetch, true).First());
        }
    }
}
