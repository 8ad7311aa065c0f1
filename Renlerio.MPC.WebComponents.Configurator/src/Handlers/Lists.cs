/*
 * Concatenates the cached list data files into one JavaScript response. It uses the latest file
 * write time for Last-Modified and 304 replies. The response ends with
 * JSUI.Configurator.listsLoaded so the client knows the lists are loaded. With no cached files, it
 * still sends the flag by itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    public class Lists : ConfigHandlerBase
    {
        public override void ProcessRequest(HttpContext context)
        {
            HttpResponse resp = context.Response;
            resp.Buffer = true;

            var cachedDataFiles = CompatEngineCache.GetCachedListFileNames();
            if (cachedDataFiles.Any())
            {
                // Max picks the most recent write, so a change to any one file makes the whole
                // response newer. Seconds are then truncated to match the header's precision.
                var oldest = cachedDataFiles.Max(f => File.GetLastWriteTime(f));
                var modified = new DateTime(oldest.Year, oldest.Month, oldest.Day, oldest.Hour, oldest.Minute, oldest.Second, DateTimeKind.Local).ToUniversalTime();
                if (!HandlerHelper.HasResourceBeenModifiedSince(context.Request, modified))
                {
                    // not modified since requested
                    resp.StatusCode = 304;
                    return;
                }

                resp.StatusCode = 200;
                resp.ContentType = "application/javascript";
                resp.Cache.SetCacheability(HttpCacheability.Private);
                resp.Cache.SetLastModified(modified);
                // Files are written in the order they are returned. Each one is added as a
                // dependency, so a change to any of them invalidates a cached copy.
                foreach (var file in cachedDataFiles)
                {
                    resp.WriteFile(file);
                    resp.AddFileDependency(file);
                }
                resp.Write("JSUI.Configurator.listsLoaded = true;");
            }
            else
            {
                resp.StatusCode = 200;
                resp.ContentType = "application/javascript";
                resp.Cache.SetCacheability(HttpCacheability.Private);
                // Stamped with the current time, so each empty response looks freshly modified.
                resp.Cache.SetLastModified(DateTime.UtcNow);
                resp.Write("JSUI.Configurator.listsLoaded = true;");
            }
        }
    }
}
