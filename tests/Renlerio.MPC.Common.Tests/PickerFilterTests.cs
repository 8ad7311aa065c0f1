using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.RegexLib.WebConfig;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class PickerFilterTests
    {
        [Fact]
        public void ColumnFilterTextSplitsIntoLinkedTerms()
        {
            var terms = new RegOptionPickerFilter().Matches("red* OR >=10 AND NOT NULL -\"big box\" 1.5..2.5").Cast<Match>().ToArray();

            Assert.Equal(5, terms.Length);
            Assert.True(terms[0].Groups["COMPARISON"].Success);
            Assert.Equal("red*", terms[0].Groups["OPERAND"].Value);
            Assert.Equal("OR", terms[1].Groups["LOGICAL"].Value);
            Assert.Equal(">=", terms[1].Groups["OPERATOR"].Value);
            Assert.Equal("10", terms[1].Groups["OPERAND"].Value);
            Assert.Equal("AND", terms[2].Groups["LOGICAL"].Value);
            Assert.True(terms[2].Groups["NEGNULL"].Success);
            Assert.Equal("-", terms[3].Groups["LOGICAL"].Value);
            Assert.Equal("big box", terms[3].Groups["OPERAND"].Value);
            Assert.True(terms[4].Groups["RANGE"].Success);
            Assert.Equal("1.5", terms[4].Groups["V1"].Value);
            Assert.Equal("2.5", terms[4].Groups["V2"].Value);
        }

        [Fact]
        public void PostbackIdsAndPropertyReferencesAreTakenApart()
        {
            var change = new RegConfigPostback().Match("PT000A0001000");
            Assert.Equal("000A", change.Groups["propId"].Value);
            Assert.Equal("0001000", change.Groups["clientId"].Value);
            Assert.True(new RegConfigPostback().IsMatch("RECALC"));
            Assert.False(new RegConfigPostback().IsMatch("X12"));

            var prop = new RegProperty().Match("[ CAT1 . Width ]");
            Assert.Equal("CAT1", prop.Groups["CATID"].Value);
            Assert.Equal("Width", prop.Groups["PROPID"].Value);
            Assert.Equal("", new RegProperty().Match("[.Width]").Groups["CATID"].Value);
            Assert.False(new RegProperty().IsMatch("[CAT1.Width.FullValue]"));

            var token = new Renlerio.RegexLib.Common.Query.RegToken_Property().Match("SELECT * FROM T WHERE W > {cpq:[CAT1.Width]}");
            Assert.Equal("CAT1.Width", token.Groups["FULLPROPID"].Value);
            Assert.Equal("{cpq:[CAT1.Width]}", token.Value);
            Assert.Equal("Width", new Renlerio.RegexLib.Common.Query.RegToken_Property().Match("= {[Width]}").Groups["PROPID"].Value);
        }

        [Fact]
        public void ConfigColumnAttributesAreListedInOrder()
        {
            var nav = new System.Xml.XPath.XPathDocument(new System.IO.StringReader("<columns><column name=\"Size\" width=\"80px\"/></columns>")).CreateNavigator().SelectSingleNode("//column");
            var attributes = Renlerio.Core.Utility.Xml.XPathNavigatorExtensions.GetAttributes(nav);
            Assert.Equal(new[] { "name=Size", "width=80px" }, attributes.Select(a => a.First + "=" + a.Second));
            Assert.Equal("column", nav.Name);
        }

        [Fact]
        public void FetchQueryColumnsAreNamedAsCrmReturnsThem()
        {
            const string fetch = "<fetch><entity name='account'><attribute name='name'/><attribute name='revenue' alias='rev'/>"
                + "<link-entity name='contact' alias='c'><attribute name='fullname'/></link-entity></entity></fetch>";
            Assert.Equal(new[] { "name", "rev", "c.fullname" }, Renlerio.MPC.Common.Integration.MSCrm.FetchXmlHelper.EnumResultColumnNames(fetch, false));
            Assert.Equal("accountid", Renlerio.MPC.Common.Integration.MSCrm.FetchXmlHelper.EnumResultColumnNames(fetch, true).First());
        }
    }
}
