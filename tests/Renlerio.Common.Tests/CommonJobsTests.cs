/*
 * Checks the shared helpers of the common library, one behaviour per test, mostly by round trip or
 * by a traced expected value. The settings and log tests load an on-disk config into the static
 * ExpSettings, so they belong to a collection that runs them one at a time. Each test that touches
 * the disk makes its own folder under the temp path. The first-load case runs in a second
 * AppDomain, because that domain has no settings loaded yet. The other tests are independent of
 * each other and of any shared state.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Renlerio.Common;
using Renlerio.Common.AbstractDataTypes.Middleware;
using Renlerio.Common.Archive;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Configurator;
using Renlerio.Common.Network;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Xunit;

namespace Renlerio.Common.Tests
{
    /// <summary> Settings and logging share the process-wide ExpSettings, so they run one after the other. </summary>
    [CollectionDefinition("settings", DisableParallelization = true)]
    public class SettingsCollection { }

    [Collection("settings")]
    public class SettingsAndLogTests
    {
        /// <summary>
        /// Registers three section types by assembly-qualified name and fills them in: diagnostics
        /// level 2, a log with maxLogEntries 25 and async off, and the verbosity taken from the
        /// argument. The tests below assert exactly these numbers after a load.
        /// </summary>
        internal static string WriteSettings(string dir, string verbosity = "Standard")
        {
            string path = Path.Combine(dir, "settings.config");
            File.WriteAllText(path,
                "<configuration><configSections>" +
                "<section name='site' type='Renlerio.Common.Configuration.Settings.SiteSection, Renlerio.Common' />" +
                "<section name='diagnostics' type='Renlerio.Common.Configuration.Settings.DiagnosticsSection, Renlerio.Common' />" +
                "<section name='log' type='Renlerio.Common.Configuration.Settings.LogSection, Renlerio.Common' />" +
                "</configSections><site /><diagnostics level='2' />" +
                "<log verbosity='" + verbosity + "' maxLogEntries='25' async='false' /></configuration>");
            return path;
        }

        static string NewDir()
        {
            // A fresh GUID-named folder per test keeps one test's log files from being picked up
            // by another test's GetLogs.
            string dir = Path.Combine(Path.GetTempPath(), "rc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact] // C1
        public void SettingsFileIsReadIntoSections()
        {
            string dir = NewDir();
            // Init reports whether the file loaded, and the typed sections then carry its values:
            // 25 entries, synchronous logging, and level 2, which counts as level two but not
            // level three.
            Assert.True(ExpSettings.Init<GlobalSettingsBase>(null, WriteSettings(dir), false));
            Assert.Equal(25, ExpSettings.Log.MaxLogEntries);
            Assert.False(ExpSettings.Log.Async);
            Assert.Equal(2, ExpSettings.Diagnostics.Level);
            Assert.True(ExpSettings.Diagnostics.IsLevelTwo() && !ExpSettings.Diagnostics.IsLevelThree());
        }

        [Fact] // C1: a first load (in a new app domain) gives the defaults for an out-of-range value, as a reload does
        public void FirstLoadWithAnOutOfRangeValueKeepsTheDefault()
        {
            string path = WriteSettings(NewDir());
            // Level 9 is out of range, and the expected result "True 0 25" traces the rule: the
            // load still succeeds and Level falls back to 0, while the valid maxLogEntries of 25
            // is still read, so only the bad value is defaulted.
            File.WriteAllText(path, File.ReadAllText(path).Replace("level='2'", "level='9'"));
            // A new domain has no settings loaded yet. It is not unloaded: that would abort the log's background write.
            var domain = AppDomain.CreateDomain("first-load", null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("path", path);
            // FirstLoad is static, so no test instance has to cross into the new domain. Input and
            // output pass only through the domain's SetData and GetData slots, and the second
            // domain has its own copy of the static settings.
            domain.DoCallBack(FirstLoad);
            Assert.Equal("True 0 25", domain.GetData("result"));
        }

        static void FirstLoad()
        {
            var domain = AppDomain.CurrentDomain;
            bool loaded = ExpSettings.Init<GlobalSettingsBase>(null, (string)domain.GetData("path"), false);
            // The three values are joined into one string so that a single GetData call carries
            // them back to the calling domain.
            domain.SetData("result", loaded + " " + ExpSettings.Diagnostics.Level + " " + ExpSettings.Log.MaxLogEntries);
        }

        [Fact] // C1: the embedded schema
        public void SettingsXmlIsCheckedAgainstTheSchema()
        {
            // A settings element with a name and a named value passes with no warnings. One
            // without a name and with an unknown child fails and reports at least one warning.
            Assert.True(ExpSettings.IsValidSettingsConfigXml(
                "<renlerioSettings xmlns='midatia:settings.1.0'><settings name='a'><value name='b'>c</value></settings></renlerioSettings>", out var none));
            Assert.Empty(none);
            Assert.False(ExpSettings.IsValidSettingsConfigXml(
                "<renlerioSettings xmlns='midatia:settings.1.0'><settings><other /></settings></renlerioSettings>", out var warnings));
            Assert.NotEmpty(warnings);
        }

        [Fact] // C2
        public void ExceptionIsLoggedToAnXmlFile()
        {
            string dir = NewDir();
            // The return value is ignored here; the call only gives Log its settings before
            // anything is written.
            ExpSettings.Init<GlobalSettingsBase>(null, WriteSettings(dir), false);
            string logDir = Path.Combine(dir, "log");

            // The exception has an inner exception, so the log has to record the whole chain and
            // not just the outer message.
            Log.WriteExceptionToTarget(new LogTarget("Tests", logDir), new InvalidOperationException("outer", new ArgumentException("inner")), "while testing");

            // Single requires exactly one error file in the folder, and the _Err.xml suffix marks
            // it as the error log.
            var file = Log.GetLogs(logDir, LogSourceFilterType.Error).Single();
            Assert.EndsWith("_Err.xml", file.Name);
            var msg = XDocument.Load(file.FullName).Root;
            Assert.Equal("msg", msg.Name.LocalName);
            Assert.Equal("while testing", (string)msg.Element("body"));
            // Each exception in the chain becomes one child element, outer first and then inner,
            // each with its own Message.
            Assert.Equal(new[] { "outer", "inner" }, msg.Element("exceptions").Elements().Select(e => (string)e.Element("Message")));
            // An error entry must not be counted under the warning filter.
            Assert.Empty(Log.GetLogs(logDir, LogSourceFilterType.Warning));
        }
    }

    public class ArchiveAndCryptoTests
    {
        [Fact] // C3
        public void ArchiveKeepsFilesAndComments()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ra-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string src = Path.Combine(dir, "part.txt");
            File.WriteAllText(src, "width=42");
            string path = Path.Combine(dir, "set.archive");

            // The path does not exist yet, so Open creates the archive. Disposing the first
            // archive has to persist it, because the second Open reads the entry back.
            using (var archive = ArchiveFile.Open(path))
            {
                // "docs" becomes the entry's folder inside the archive, as the extracted path
                // out/docs/part.txt shows.
                var item = archive.Add(src, "docs");
                archive.AddComment(item, "first draft", CommentAuthor.System);
            }

            using (var archive = ArchiveFile.Open(path))
            {
                var entry = archive.EnumEntries().Single();
                // ExtractItem returns the bytes in memory, while ExtractAll writes every entry to
                // disk under the target folder.
                Assert.Equal("width=42", Encoding.UTF8.GetString(archive.ExtractItem(entry).Contents));
                archive.ExtractAll(Path.Combine(dir, "out"));
            }
            Assert.Equal("width=42", File.ReadAllText(Path.Combine(dir, "out", "docs", "part.txt")));
        }

        [Fact] // C4
        public void CompressionRoundTripsAndReportsGain()
        {
            // 200 copies of a 17-character tag make 3400 characters of highly repetitive text, so
            // compression is expected to report Compressed.
            string text = string.Concat(Enumerable.Repeat("<option id='A1'/>", 200));
            Assert.Equal(CompressionResult.Compressed, CompressionUtil.CompressToBase64(text, out string packed));
            // Decompress takes raw bytes, so the base64 text is decoded first.
            Assert.True(CompressionUtil.Decompress(Convert.FromBase64String(packed), out string unpacked));
            Assert.Equal(text, unpacked);
            // Empty input is reported as Failure, not as compressed.
            Assert.Equal(CompressionResult.Failure, CompressionUtil.CompressToBase64("", out _));
        }

        [Fact] // C4: the key is withheld; a plain value stays as it is and empty values need no key
        public void PlainValueComesBackFromTryDecrypt()
        {
            // A value that is not ciphertext makes TryDecrypt return false and hands the input
            // back unchanged. Callers can therefore read stored values whether or not they were
            // encrypted.
            Assert.False("secret".TryDecrypt(out string plain));
            Assert.Equal("secret", plain);
            Assert.Null(StringEncryptor.Encrypt(null));
            Assert.Equal("", StringEncryptor.Encrypt(""));
        }

        [Fact] // C4
        public void EncryptedPayloadIsDecrypted()
        {
            const string key = "0123456789abcdef";
            byte[] plain = Encoding.UTF8.GetBytes("{\"user\":\"ann\"}");
            // PaddingMode.None accepts only whole 16-byte blocks. The 14-byte JSON is rounded up
            // to 16 with two zero bytes, and DecryptPayload must still return the 14-character
            // text without them.
            Array.Resize(ref plain, 16 * ((plain.Length + 15) / 16));
            using (var aes = Aes.Create())
            {
                // A 16-byte key selects AES-128.
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.Padding = PaddingMode.None;
                aes.GenerateIV();
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                // The payload is the base64 IV followed directly by the base64 ciphertext, with no
                // separator. A 16-byte IV always encodes to 24 base64 characters.
                string payload = Convert.ToBase64String(aes.IV) + Convert.ToBase64String(cipher);
                Assert.Equal("{\"user\":\"ann\"}", EncryptedQueryParameterUtil.DecryptPayload(key, payload));
            }
        }
    }

    public class TextAndPipelineTests
    {
        [Fact] // C5
        public void TokensAreReplacedByTheCallback()
        {
            // The callback gets each token's name and the text after its colon. "$seriesid" with
            // "url" gives "S%201", "$name" gives "chair", and the literal text between tokens is
            // kept.
            var ts = new TokenString("{$seriesid:url}/img/{$name}.png");
            Assert.Equal("S%201/img/chair.png", ts.PerformReplacement((token, data) =>
                token == "$seriesid" ? (data == "url" ? "S%201" : "S 1") : "chair"));
        }

        [Fact] // C5
        public void TwoColumnPropParsesNamedAndPlainPairs()
        {
            // The two named pairs are looked up by name with case ignored, so "WIDTH" finds width.
            var prop = new TwoColumnProp("{width:{10;20},depth:{5;6}}");
            Assert.Equal(2, prop.Count());
            Assert.Equal("20", prop["WIDTH"].Second);
            // In the merge, an empty first column leaves depth's 5 in place and the second column
            // becomes 9. ToString writes the same brace format back.
            prop.MergeInto("{depth:{;9}}");
            Assert.Equal("{width:{10;20},depth:{5;9}}", prop.ToString());
            // Text without braces is parsed as one plain pair stored under the given name "x",
            // with "a" as its first column.
            Assert.Equal("a", new TwoColumnProp("a;b", "x")["x"].First);
        }

        [Fact] // C5
        public void SmallUtilities()
        {
            // 7 lies above the range 0..3, so it is clamped to 3.
            Assert.Equal(3, 7.ToRange(0, 3));
            Assert.Equal("[[\"alpha\",\"1.0\"]]", JavascriptWriter.GetMultiDimensionalArray(new[] { new Pair<string>("alpha", "1.0") }));
            // GetNodeValue converts the node text to the type of its default argument: "1433"
            // becomes an int and "1" becomes true. The missing /db/user node yields the default
            // "none".
            var nav = Renlerio.Core.Utility.Xml.XmlCommon.GetNavigator("<db><port>1433</port><on>1</on></db>");
            Assert.Equal(1433, Renlerio.Core.Utility.Xml.XmlCommon.GetNodeValue(nav, "/db/port", 0));
            Assert.True(Renlerio.Core.Utility.Xml.XmlCommon.GetNodeValue(nav, "/db/on", false));
            Assert.Equal("none", Renlerio.Core.Utility.Xml.XmlCommon.GetNodeValue(nav, "/db/user", "none"));
        }

        [Fact] // C5: an IPv4-mapped IPv6 block, whose bounds have leading zero bytes
        public void MappedAddressBlockHoldsItsAddresses()
        {
            var range = new IPAddressRange("::ffff:192.168.1.0/120");
            Assert.True(range.IsValid);
            Assert.True(range.IsInRange("::ffff:192.168.1.200"));
            Assert.False(range.IsInRange("::ffff:192.168.2.0"));
        }

        [Fact] // series/model constraints: an intersection never allows more than either side
        public void IntersectedConstraintsAllowOnlyWhatBothAllow()
        {
            // In each case one side refuses what is checked, and that includes a fully constrained
            // side. The intersection must then refuse it too.
            Assert.False(SeriesModelConstraints.Intersect(new SeriesModelConstraints("A:x;B"), new SeriesModelConstraints("A:y;B")).IsAllowed("A", "x"));
            Assert.False(SeriesModelConstraints.Intersect(new SeriesModelConstraints("A"), new SeriesModelConstraints("[C]")).IsAllowed("B"));
            Assert.False(SeriesModelConstraints.Intersect(SeriesModelConstraints.GetFullyConstrained(), new SeriesModelConstraints("A")).IsAllowed("A"));
        }

        sealed class NameIndex : IndexedDictionaryBase<int>
        {
            public NameIndex() : base(false) { }
            public void Put(string key, int value) => AddItem(key, value);
        }

        [Fact] // C6: a case-insensitive key deleted in other letter case leaves the positions in step
        public void DeletedKeyLeavesThePositions()
        {
            var index = new NameIndex();
            index.Put("Width", 1);
            index.Put("Depth", 2);
            // Deleting "Width" by its upper-case form has to remove its position as well, so
            // Depth's value 2 moves to index 0.
            index.DeleteItem("WIDTH");
            Assert.Equal(2, index[0]);
        }

        [Fact] // C5: clearing a uint mask leaves the upper 32 bits of a long or ulong as they were
        public void SetOffWithAUintMaskKeepsTheUpperBits()
        {
            // 0x10000000F has bit 32 and bits 0 to 3 set. Clearing bit 0 gives 0x10000000E, and
            // bit 32 must survive even though the mask is only 32 bits wide.
            long wide = 0x10000000FL;
            ulong uwide = 0x10000000FUL;
            Assert.Equal(0x10000000EL, BitOp.SetOff(ref wide, 1u));
            Assert.Equal(0x10000000EUL, BitOp.SetOff(ref uwide, 1u));
        }

        [Fact] // C5: a comma-decimal culture, a quote char and a form feed still give valid JSON
        public void JsonWriterEscapesCharsAndIgnoresTheCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under de-DE, culture formatting would print 1.5 as "1,5", so the expected "1.5"
                // shows the writer formats invariantly. The finally block restores the thread's
                // culture for the tests that follow.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                var jw = new JsonWriter();
                jw.WriteProperty("w", 1.5);
                jw.WriteProperty("q", '"');
                jw.WriteProperty("t", "a\fb");
                // The quote char is written as \" and the form feed as \f, so the output stays
                // valid JSON.
                Assert.Equal("{\"w\":1.5,\"q\":\"\\\"\",\"t\":\"a\\fb\"}", jw.ToString());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact] // C5: a UTF-8 file without a byte-order mark; a caller's writer stays open after WriteJson
        public void JsonFileInUtf8IsReadAndTheWriterStaysOpen()
        {
            string path = Path.Combine(Path.GetTempPath(), "rj-" + Guid.NewGuid().ToString("N") + ".json");
            // UTF8Encoding(false) writes no byte-order mark.
            File.WriteAllText(path, "{\"width\":42}", new UTF8Encoding(false));
            Assert.Equal(42, Serializer.FromJsonFile<System.Collections.Generic.Dictionary<string, int>>(path)["width"]);

            var sw = new StringWriter();
            // WriteJson must leave the caller's StringWriter open, since writing "!" to a disposed
            // StringWriter would throw ObjectDisposedException.
            sw.WriteJson(new[] { 1, 2 });
            sw.Write("!");
            Assert.Equal("[1,2]!", sw.ToString());
        }

        [Fact] // C8: a tag with an unquoted attribute value stays markup; only the text is encoded
        public void EncodeNonMarkupKeepsTagsWithUnquotedAttributes()
        {
            // Only the ampersand in the text is encoded to &amp;, and the tag with href=x is kept
            // as markup.
            Assert.Equal("<a href=x>b&amp;c</a>", Renlerio.Common.Web.WebCommon.EncodeNonMarkup("<a href=x>b&c</a>", Renlerio.Common.Web.EncodingType.Xml));
        }

        [Fact] // C6
        public void MiddlewareAddedLastRunsFirst()
        {
            var pipeline = new ExecutionPipeline<Func<string, string>>(s => s + "!");
            // Trace for "  hi ": the upper-casing step was added last, so it runs first and gives
            // "  HI ". Trim then gives "HI", and the inner handler appends "!" to make "HI!".
            pipeline.AddMiddleware(next => s => next(s.Trim()));
            pipeline.AddMiddleware(next => s => next(s.ToUpperInvariant()));
            Assert.Equal("HI!", pipeline.Execute("  hi "));
        }
    }
}
