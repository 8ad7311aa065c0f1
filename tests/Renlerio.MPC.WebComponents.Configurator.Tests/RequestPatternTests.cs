/*
 * Checks the request patterns the configurator handlers rely on, by running each pattern class on
 * sample input and reading its named groups. The theories cover client UI actions with and without
 * a version suffix and unknown actions that must be rejected, postback line-item ids with an
 * optional "L" prefix and the cases that must not match, and the culture in a Strings request. One
 * test counts the tooltip tokens in a line of text, and the last one reads the allMessages query
 * flag through the messages handler's private method.
 */
using System.Collections.Specialized;
using System.Reflection;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using Renlerio.RegexLib.WebConfig;
using Xunit;

namespace Renlerio.MPC.WebComponents.Configurator.Tests
{
    /// <summary>The request patterns the handlers read (ClientUI's actions, Strings' culture, postback line items, tooltip tokens).</summary>
    public class RequestPatternTests
    {
        [Theory]
        [InlineData("?INIT", "INIT")]
        [InlineData("?initchild&v=3", "INITCHILD")]
        [InlineData("?HOME&v=20240305", "HOME")]
        [InlineData("?GetCategoryHtml", "GETCATEGORYHTML")]
        public void ClientUIActionIsCapturedInItsGroup(string query, string group)
        {
            // The action may carry a trailing "&v=" version parameter, and "initchild" in lower
            // case still matches, so case does not matter here.
            var match = new RegRequestValidator().Match(query);
            Assert.True(match.Success);
            Assert.True(match.Groups[group].Success);
            // A query such as "?initchild" must set only INITCHILD and not also INIT, and "?INIT"
            // must not set INITCHILD.
            Assert.False(match.Groups[group == "INIT" ? "INITCHILD" : "INIT"].Success);
        }

        [Theory]
        [InlineData("")]
        [InlineData("?DROP")]
        [InlineData("?HOMEPAGE")]
        public void UnknownClientUIRequestIsRejected(string query)
        {
            // An empty query, an action the pattern doesn't know, and a known action followed by
            // extra letters ("HOMEPAGE") all fail.
            Assert.False(new RegRequestValidator().Match(query).Success);
        }

        [Fact]
        public void StringsCultureComesFromTheLangIdParameter()
        {
            var match = new RegStringsCulture().Match("/renlerio/configurator/handlers/Strings.ashx?20240305010709&langId=fr-CA");
            Assert.Equal("fr-CA", match.Groups["CULTURE"].Value);
            // Without a langId parameter there is no culture, so the whole match fails.
            Assert.False(new RegStringsCulture().Match("/Strings.ashx?20240305").Success);
        }

        [Theory]
        [InlineData("L42", "42")]
        [InlineData("17", "17")]
        [InlineData("-1", null)]
        [InlineData("LX", null)]
        public void LineItemIdOfAPostbackValue(string value, string id)
        {
            // The "L" prefix is optional; a minus sign or letters instead of digits mean there is
            // no match.
            var match = new RegLineItemId().Match(value);
            Assert.Equal(id != null, match.Success);
            if (id != null) Assert.Equal(id, match.Groups["LINEITEMID"].Value);
        }

        [Fact]
        public void TooltipTokensAreTold()
        {
            // Of the five braced tokens, only "{other}" has no pattern, so four match, in order of
            // appearance.
            var matches = new RegTooltipToken().Matches("{OptionImage} {UIString.TOOLTIP_NONE|de-DE} {PropValue.[C1.WIDTH]} {Label.P2} {other}");
            Assert.Equal(4, matches.Count);
            Assert.True(matches[0].Groups["OPTIONIMAGE"].Success);
            Assert.Equal("TOOLTIP_NONE", matches[1].Groups["TOKEN"].Value);
            Assert.Equal("de-DE", matches[1].Groups["PARAMS"].Value);
            Assert.Equal("C1", matches[2].Groups["CATID"].Value);
            Assert.Equal("WIDTH", matches[2].Groups["PROPID"].Value);
            // "{Label.P2}" is caught by the PROPLABELOLD alternative, with P2 in the TOKEN group.
            Assert.True(matches[3].Groups["PROPLABELOLD"].Success);
            Assert.Equal("P2", matches[3].Groups["TOKEN"].Value);
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData("false", false)]
        public void MessagesShowAllUnlessAskedNotTo(string allMessages, bool includeAll)
        {
            var query = new NameValueCollection();
            if (allMessages != null) query["allMessages"] = allMessages;
            // The handler's private static reader returns true when allMessages is missing and
            // false when it is "false".
            var read = typeof(MessagesHandler).GetMethod("getIncludeAllMessages", BindingFlags.Static | BindingFlags.NonPublic);
            Assert.Equal(includeAll, (bool)read.Invoke(null, new object[] { query }));
        }
    }
}
