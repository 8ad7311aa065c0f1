/*
 * Serves the local jQuery script, choosing the older build for browsers up to IE8. It answers 304
 * when the client's If-Modified-Since date is not older than the file's last write time, and
 * otherwise sends the file with a Last-Modified date and private caching.
 */
using System;
using System.Web;
using System.IO;

using Renlerio.Common.IO;
using Renlerio.Common.Web;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    public class JQuery : ConfigHandlerBase
    {
        public override void ProcessRequest(HttpContext context)
        {
            var response = context.Response;
            var request = context.Request;

            var expBrowser = ClientBrowser.GetCurrentRequestBrowser();

            // The cast compares the enum's numeric values, so every browser type numbered at or
            // below IE8 gets the 1.x file.
            var jqueryFilename = (int) expBrowser <= (int) BrowserType.IE8
                ? "jquery-1.11.1.min.js"
                : "jquery-2.1.3.min.js";
            var sourceFilePath = WebPath.GetPath(WebPathEntry.Scripts, jqueryFilename, WebPathType.File);

            // A missing file ends the request with an empty body that must not be cached.
            if (!sourceFilePath.SafeExists(false))
            {
                response.Cache.SetCacheability(HttpCacheability.NoCache);

                Log.WriteError("jQuery source file not found: " + sourceFilePath);

                return;
            }

            var sourceFileWriteDateTime = File.GetLastWriteTime(sourceFilePath);
            // Fractional seconds are dropped because HTTP dates carry whole seconds. For example,
            // a write at 10:15:30.700 becomes 10:15:30, so it can compare equal to the date the
            // browser sends back and a 304 becomes possible.
            var sourceUtcFileWriteSystemTime = new DateTime(
                sourceFileWriteDateTime.Year,
                sourceFileWriteDateTime.Month,
                sourceFileWriteDateTime.Day,
                sourceFileWriteDateTime.Hour,
                sourceFileWriteDateTime.Minute,
                sourceFileWriteDateTime.Second,
                DateTimeKind.Local).ToUniversalTime();

            if (!HandlerHelper.HasResourceBeenModifiedSince(request, sourceUtcFileWriteSystemTime))
            {
                response.StatusCode = 304;
                return;
            }

            response.StatusCode = 200;
            response.ContentType = "application/javascript";
            // The Last-Modified date set below is what the browser returns as If-Modified-Since on
            // its next request.
            response.AddFileDependency(sourceFilePath);
            response.Cache.SetCacheability(HttpCacheability.Private);
            response.Cache.SetLastModified(sourceUtcFileWriteSystemTime);
            response.WriteFile(sourceFilePath);
        }
    }
}
