/*
 * Checks, through reflection on two private static methods, that a log entry parsed from a log
 * file's XML reaches the server logs panel's entry object with its title and body encoded exactly
 * once.
 */
using System.IO;
using System.Reflection;
using System.Web;
using Renlerio.Common.Utility;
using Renlerio.MPC.WebComponents.Configurator.Diag;
using Xunit;

namespace Renlerio.MPC.WebComponents.Configurator.Tests
{
    /// <summary>The server logs panel's entries as the page sends them (private, reached by reflection).</summary>
    public class ServerLogsTests
    {
        private const BindingFlags Flags = BindingFlags.Static | BindingFlags.NonPublic;

        [Fact]
        public void ALogFilesTitleAndBodyAreEncodedOnce()
        {
            // The title and body are written XML-escaped in the file, and the assertions expect
            // that same escaped text back, so neither the raw characters nor a doubled "&amp;amp;"
            // may reach the entry.
            var msg = (LogMessage)typeof(ServerLogsHelper).GetMethod("getLogMessageFromXml", Flags)
                .Invoke(null, new object[] { "<msg><title>Tom &amp; Jerry</title><body>a &lt; b</body></msg>" });
            // logEntryObject runs with a minimal request context in place, which is cleared again
            // right after the call.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            object entry = typeof(ServerLogs).GetMethod("logEntryObject", Flags)
                .Invoke(null, new object[] { "1_Err.xml", "1_Err", msg.Title, msg.Body, null, null, null });
            HttpContext.Current = null;
            Assert.Equal("Tom &amp; Jerry", entry.GetType().GetProperty("title").GetValue(entry));
            Assert.Equal("a &lt; b", entry.GetType().GetProperty("description").GetValue(entry));
        }
    }
}
