/*
 * Checks the UI-building helpers through their exact output: fluent HTML and XML elements,
 * FormatString substitution, culture string tables read from .config files, the JavaScript form of
 * a string table, input helper attributes and display settings read from JSON. Each fact builds
 * its inputs inline and compares full strings or values, so any change to escaping, attribute
 * order or separators shows up as a mismatch. The string-table fact writes its files to the
 * working folder, deletes them in finally and passes its own Cache instance.
 */
using System.Globalization;
using System.IO;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.UI.Components;
using Renlerio.MPC.Common.Web;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class UiBuilderTests
    {
        [Fact]
        public void FluentHtmlMergesAttributesEncodesContentAndRendersModes()
        {
            // The two class attributes merge into one value using the space separator set on the
            // first, style properties are joined as name:value; pairs, hidden is dropped because
            // its If condition is false, and the text content is encoded while the nested br stays
            // markup.
            var div = "div".AsHtmlElement()
                .Having("class".AsAttribute("xRgn").UsingSeparator(" "))
                .Having("class".AsAttribute("fixed"))
                .Having("color".InStyle("red").WithProp("width", "10px"))
                .Having("hidden".AsAttribute().If(false))
                .WithContent("a < b & c")
                .WithContent("br".AsHtmlElement());

            // Attributes come out in the order they were first added, class then style, and in the
            // default mode br has no closing slash.
            Assert.Equal("<div class=\"xRgn fixed\" style=\"color:red;width:10px;\">a &lt; b &amp; c<br></div>", div.Write());
            // Only XHTML self-closes an empty element; nested elements are always written as HTML.
            Assert.Equal("<br />", "br".AsHtmlElement().Write(RenderCompatibilityMode.Xhtml));

            // An element left out when it has no content renders nothing at all.
            Assert.Equal(string.Empty, "span".AsHtmlElement().UnlessMissing(ElementCollectionSelection.Content).Write());
            // br takes no content, so adding text to it throws instead of writing markup.
            Assert.Throws<System.InvalidOperationException>(() => "br".AsHtmlElement().WithContent("x"));

            // XML elements close themselves when empty and keep child elements as XML.
            var xml = "line".AsXmlElement().Having("id".AsAttribute("1"))
                .WithContent("item".AsXmlElement().Having(("qty", "2").AsAttribute()))
                .WithAllContent(new[] { "note".AsXmlElement().WithContent("\"a\" & b") });
            // Here the double quotes in text content become &quot;, which the HTML content above
            // never needed; the tuple overload of AsAttribute gives qty="2", and WithAllContent
            // appends after the earlier child.
            Assert.Equal("<line id=\"1\"><item qty=\"2\" /><note>&quot;a&quot; &amp; b</note></line>", xml.Write());
        }

        [Fact]
        public void SingleQuotedAttributesEncodeTheirValues()
        {
            // In single-quote style the apostrophe is written as &#39; and the ampersand as &amp;,
            // so the value cannot close the attribute early.
            Assert.Equal("title='O&#39;Brien &amp; Co'", FluentHtmlExtensions.AsAttribute("title", "O'Brien & Co").UsingQuoteStyle(QuoteStyle.SingleQuote).Write());
            // The extension form must give the same text as the static call above.
            Assert.Equal("title='O&#39;Brien &amp; Co'", "title".AsAttribute("O'Brien & Co").UsingQuoteStyle(QuoteStyle.SingleQuote).Write());
        }

        [Fact]
        public void FormatStringFillsKnownParametersAndKeepsTheOthers()
        {
            // The count parameter takes an array and a formatter, so {count} becomes the
            // formatter's result: an array of length 3 gives 3.
            var text = FormatString.New("Hello {name}, you have {count} items {later}.")
                .AddParam("name", "Ann")
                .AddParam("count", new[] { 1, 2, 3 }, items => items.Length.ToString());

            // {later} has no parameter yet and stays in the output as written.
            Assert.Equal("Hello Ann, you have 3 items {later}.", text.ToString());
            // The copy keeps name and count, as the expected text shows, so setting only later
            // completes the sentence.
            Assert.Equal("Hello Ann, you have 3 items now.", new FormatString(text).SetParam("later", "now").ToString());
        }

        [Fact]
        public void StringsComeFromTheCulturesFilesWithTheLanguageAndBaseFilesBehind()
        {
            // outside a request the server files and site resources folders are the working folder
            var files = new[]
            {
                ("Strings.base.config", "<add key=\"Save\" value=\"Save\" /><add key=\"Cancel\" value=\"Cancel\" /><add key=\"Close\" value=\"Close\" />"),
                ("Strings.base.de.config", "<add key=\"Save\" value=\"Speichern\" /><add key=\"Cancel\" value=\"Abbrechen\" />"),
                ("Strings.de-CH.config", "<add key=\"cancel\" value=\"Annullieren\" />"),
            };
            try
            {
                // Each body is wrapped in a strings root element; the bare names put the files in
                // the working folder.
                foreach (var (name, text) in files) File.WriteAllText(name, "<strings>" + text + "</strings>");
                var cache = new System.Web.Caching.Cache();

                // For de-CH three layers combine: the de-CH table gives Cancel although its key is
                // lower case, the base German table gives Save, and the neutral base table gives
                // Close, which no German table defines.
                var swiss = StringCache.GetStrings(new CultureInfo("de-CH"), cache);
                Assert.Equal(("Speichern", "Annullieren", "Close"), (swiss["Save"], swiss["Cancel"], swiss["Close"]));
                // A key found in no layer resolves to a #MISSING marker holding the key without
                // its leading colon.
                Assert.Equal("#MISSING (Print)", swiss.ResolveString(":Print"));
                // A second lookup for the same culture and cache returns the very same instance.
                Assert.Same(swiss, StringCache.GetStrings(new CultureInfo("de-CH"), cache));
                // fr-FR has no tables of its own, so the neutral base value is used.
                Assert.Equal("Save", StringCache.GetStrings(new CultureInfo("fr-FR"), cache)["Save"]);
            }
            finally
            {
                foreach (var (name, _) in files) File.Delete(name);
            }
        }

        [Fact]
        public void StringsScriptEscapesLineBreaksAndBackslashes()
        {
            var strings = new StringCacheEntry(new[] { ("HelpText", "Files go to C:\\Export.\r\nAsk your administrator.") });
            // The single backslash in the value comes out doubled, and the CR LF pair comes out as
            // backslash-r backslash-n escapes inside a quoted key:value pair.
            Assert.Contains("\"HelpText\":\"Files go to C:\\\\Export.\\r\\nAsk your administrator.\"", strings.JavaScript);
        }

        [Fact]
        public void InputHelpersWriteTheirClientAttributes()
        {
            var reset = InputHelperValueFactory.Create(InputHelperType.Reset);
            // Exactly one pair is produced, with First as the attribute name and Second as its
            // value.
            Assert.Collection(reset.GetHtmlAttributes(), a => { Assert.Equal("helper", a.First); Assert.Equal("reset", a.Second); });

            var dialog = (InputHelperValueDialog)InputHelperValueFactory.Create(InputHelperType.CustomDialog);
            dialog.Url = "/helpers/colour.aspx";
            // The custom dialog gives two pairs in order: its type value first, then its Url under
            // helperUrl.
            Assert.Collection(dialog.GetHtmlAttributes(),
                a => Assert.Equal("customdialog", a.Second),
                a => { Assert.Equal("helperUrl", a.First); Assert.Equal("/helpers/colour.aspx", a.Second); });
            // The None type has no helper object, so the factory returns null.
            Assert.Null(InputHelperValueFactory.Create(InputHelperType.None));
        }

        [Fact]
        public void DisplaySettingsReadFromStoredJson()
        {
            // A stored PageSize of 0 makes the effective page size the AutoPageSize constant, and
            // AllowOptionReordering, absent from the JSON, stays false.
            var cat = Renlerio.Common.Utility.Serializer.FromJsonString<CategoryDisplaySettings>("{\"Paging\":{\"Enabled\":true,\"PageSize\":0,\"Mechanism\":\"NextPrevious\"}}");
            Assert.True(cat.UsesPaging);
            Assert.Equal(CategoryPaging.AutoPageSize, cat.Paging.EffectivePageSize);
            Assert.False(cat.AllowOptionReordering);
            Assert.False(CategoryDisplaySettings.None.UsesPaging);
            Assert.True(CategoryPaging.IsDefault(new CategoryPaging()));
            // BottomRight includes the Footer flag, so it is a combined value of the flags enum.
            Assert.True(CatPagingLocation.BottomRight.HasFlag(CatPagingLocation.Footer));
        }
    }
}
