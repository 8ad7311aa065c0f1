/*
 * Serves the compiled format file as JavaScript, with Last-Modified headers and 304 replies. The
 * script ends by setting JSUI.Configurator.formatsLoaded, which tells the client that loading
 * finished. When the file is missing, it sends an empty expFmt array followed by the same flag,
 * turns off caching and logs the missing path.
 */
using System;
using System.IO;
using System.Web;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Compiler;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    public class Formats : ConfigHandlerBase
    {
        public override void ProcessRequest(HttpContext context)
        {
            HttpResponse resp = context.Response;
            resp.Buffer = true;
            resp.ContentType = "application/javascript";

            // Output compiled formats.
            var compiledFormatsFile = FormatCompiler.GetFormatFile();
            if (FileExt.SafeExists(compiledFormatsFile, false))
            {
                var date = File.GetLastWriteTime(compiledFormatsFile);
                // Milliseconds are dropped because the Last-Modified header carries whole seconds.
                // For example, a write at 10:15:30.700 local time becomes 10:15:30 before
                // conversion to UTC, so this value matches what SetLastModified sends.
                var modified = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, DateTimeKind.Local).ToUniversalTime();
                if (!HandlerHelper.HasResourceBeenModifiedSince(context.Request, modified))
                {
                    // not modified since requested
                    resp.StatusCode = 304;
                    return;
                }

                resp.StatusCode = 200;
                resp.ContentType = "application/javascript";
                resp.Cache.SetLastModified(modified);
                resp.Cache.SetCacheability(HttpCacheability.Private);
                // Ties the response to the file, so a server-side cached copy is invalidated when
                // the file changes.
                resp.AddFileDependency(compiledFormatsFile);
                resp.WriteFile(compiledFormatsFile);
                resp.Write("JSUI.Configurator.formatsLoaded = true;");
            }
            else
            {
                resp.Cache.SetCacheability(HttpCacheability.NoCache);
                resp.Write("var expFmt = [];");
                resp.Write("JSUI.Configurator.formatsLoaded = true;");

                Log.WriteError("Unable to process request for compiled format file.\r\n" + 
                                "File not found: " + compiledFormatsFile);
            }
        }
    }
}
