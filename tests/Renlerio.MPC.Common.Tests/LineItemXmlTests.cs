using System;
using System.Linq;
using System.Xml.Linq;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Sdk;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary> Line-item XML queries (M4): Documents.Configuration's Extract… and the SDK's ConfigurationDataUtil. </summary>
    public class LineItemXmlTests
    {
        const string Config = @"<mpcconfiguration seriesid=""DESKS"" modelid=""STANDING"">
  <lineitem id=""3"" seriesid=""DESKS"" modelid=""STANDING"" haserrors=""1"">
    <category id=""DESK""><option id=""DESK1"" childconfigid=""9"" /></category>
    <childconfigs>
      <lineitem id=""9"" parentconfigid=""3"" seriesid=""LAMPS"" modelid=""ARM""><category id=""SHADE""><option id=""GREEN"" /></category></lineitem>
    </childconfigs>
  </lineitem>
  <lineitem id=""5"" seriesid=""CHAIRS"" modelid=""OFFICE"" />
</mpcconfiguration>";

        [Fact]
        public void LineItemsAreFoundByIdPositionAndFilter()
        {
            Assert.Equal(new[] { 3, 5 }, ConfigurationDataUtil.ExtractLineItemIds(Config));
            Assert.Equal(2, Configuration.GetLineItemCount(Config));

            var second = ConfigurationDataUtil.ExtractLineItemXml(Config, 5, false);
            Assert.Equal(("CHAIRS", "OFFICE"), (Configuration.ExtractSeriesId(second), Configuration.ExtractModelId(second)));
            Assert.Equal(second, Configuration.ExtractLineItemXml(Config, 1, true));

            // the outer line's id, not its nested child's; the child is found at any depth
            var first = Configuration.ExtractLineItemXml(Config, 3, false);
            Assert.Equal(3, ConfigurationDataUtil.ExtractLineItemId(first));
            Assert.True(Configuration.ExtractHasErrors(first));
            Assert.Equal("3", (string)XElement.Parse(Configuration.ExtractChildLineItemXml(Config, 9)).Attribute("parentconfigid"));

            Assert.Equal(new[] { "DESKS", "LAMPS" }, Configuration.ExtractAllSeriesId(Config, 3).OrderBy(s => s));
            Assert.Equal(new[] { "CHAIRS", "DESKS", "LAMPS" }, Configuration.ExtractAllSeriesId(Config).OrderBy(s => s));
            Assert.Equal(new[] { 3 }, Configuration.ExtractFilteredLineItemIds(Config, "[@haserrors='1']"));
        }

        [Fact]
        public void MissingAndMalformedInputIsReported()
        {
            // An unknown id returns markup holding a notfound element rather than throwing.
            Assert.Contains("<notfound />", Configuration.ExtractLineItemXml(Config, 7, false));
            Assert.Null(Configuration.GetLineItemNav(Config, -1));
            // id 0 falls back to the first line only when that line has no id
            Assert.Null(Configuration.GetLineItemNav(Config, 0));
            Assert.Equal("A", Configuration.GetLineItemNav("<mpcconfiguration><lineitem seriesid='A' /></mpcconfiguration>", 0).GetAttribute("seriesid", ""));

            // Empty text, unclosed XML and a root other than mpcconfiguration are each rejected
            // with ArgumentException.
            Assert.Throws<ArgumentException>(() => ConfigurationDataUtil.ExtractLineItemXml("", 3, false));
            Assert.Throws<ArgumentException>(() => Configuration.ExtractLineItemIds("<mpcconfiguration>"));
            Assert.Throws<ArgumentException>(() => Configuration.GetLineItemCount("<order />"));
        }
    }
}
