/*
 * Returns the server logs as a zip download when the log panel settings allow saving. The
 * configured log target decides whether log files or database entries are zipped. Both helpers
 * write into one memory stream owned by ProcessRequest, and each reports its entry count through
 * an out parameter and any failure text through a ref parameter. ProcessRequest then sends either
 * the zip bytes as an attachment or a plain-text body that starts with the expFileHandlerError:
 * marker.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using LogSettings = Renlerio.Common.Configuration.Settings.DiagnosticsSettings.WebSettings.ServerLogsPanelSettings;
using ExpSettings = Renlerio.Common.Configuration.Settings.ExpSettings;
using Renlerio.MPC.WebComponents.Configurator.Diag;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    public class Download : ConfigHandlerBase
    {
        public override void ProcessRequest(HttpContext context)
        {
            var response = context.Response;
            // Buffering holds the body until Flush, so the headers set later in each branch still
            // reach the client.
            response.Buffer = true;

            var panelSettings = ExpSettings.Diagnostics.Web.Panels.ServerLogs;
            if (!panelSettings.AllowSave)
            {
                response.ContentType = "text/plain";
                response.OutputStream.Write(Encoding.UTF8.GetBytes("expFileHandlerError: Permission to save logs has been denied."), 0, "expFileHandlerError: Permission to save logs has been denied.".Length);
                response.Flush();

                return;
            }

            using (var ms = new MemoryStream())
            {
                var errorMessage = String.Empty;
                // Any target other than FileSystem falls to the database branch.
                var currentLogTarget = SharedSettings.LogTarget;
                int count;

                var result = currentLogTarget == LogTargetType.FileSystem
                    ? tryZipLogsFromFile(out count, ms, ref errorMessage)
                    : tryZipLogsFromDatabase(out count, ms, ref errorMessage);

                // Both conditions are needed because a failing helper keeps its count, so a
                // failure with logs present still lands in the error branch.
                if (result && count > 0)
                {
                    // ToArray returns the whole content of a memory stream even after the zip
                    // writer has closed it.
                    var buffer = ms.ToArray();

                    response.AddHeader("Content-Disposition", "attachment; filename=logs.zip");
                    response.ContentType = "application/octet-stream";
                    response.OutputStream.Write(buffer, 0, buffer.Length);
                    response.Flush();
                }
                else
                {
                    // Example: a file target with no allowed entries gives result true and count
                    // 0, so the message becomes "No logs to save."; a failed helper leaves result
                    // false and its own error text stands.
                    if (result && count == 0)
                    {
                        errorMessage = "No logs to save.";
                    }

                    var error = "expFileHandlerError: " + errorMessage;
                    var errorBytes = Encoding.UTF8.GetBytes(error);

                    response.ContentType = "text/plain";
                    response.OutputStream.Write(errorBytes, 0, errorBytes.Length);
                    response.Flush();
                }
            }
        }

        private static bool tryZipLogsFromDatabase(out int logCount, MemoryStream ms, ref string errorMessage)
        {
            var options = new LogReaderOptions();
            var logEntries = ServerLogsHelper.GetAllowedLogEntriesFromDatabase(options).ToArray();

            logCount = logEntries.Length;

            var success = true;

            if (logCount > 0)
            {
                try
                {
                    // Disposing the zip stream at the end of this block writes the archive's
                    // closing records into ms, and ProcessRequest reads that finished archive.
                    using (var zipOutputStream = new ZipOutputStream(ms))
                    {
                        foreach (var logItem in logEntries)
                        {
                            var buffer = Encoding.UTF8.GetBytes(logItem.MessageXml);
                            // Each log becomes one XML file inside the archive, named after its
                            // entry name and stamped with the log's date.
                            var entry = new ZipEntry($"{logItem.EntryName}.xml") { DateTime = logItem.Date };

                            zipOutputStream.PutNextEntry(entry);

                            zipOutputStream.Write(buffer, 0, buffer.Length);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception abandons the whole archive. The count still equals the number
                    // of entries read, so the caller relies on the false result.
                    success = false;
                    errorMessage = $"Error creating zip files: {e}";

                    Log.WriteError(errorMessage);
                }
            }

            return success;
        }

        private static bool tryZipLogsFromFile(out int logCount, MemoryStream ms, ref string errorMessage)
        {
            var logEntries = ServerLogsHelper.GetAllAllowedEntriesFromFile().ToArray();

            logCount = logEntries.Length;

            var success = true;

            if (logCount > 0)
            {
                using (var zipFile = new ZipFile(ms))
                {
                    foreach (var logEntry in logEntries)
                    {
                        // Each file is added in its own update, so a failing file is logged and
                        // skipped while the rest are still added. Only the last error text
                        // survives, and the false result turns the whole response into an error.
                        try
                        {
                            zipFile.BeginUpdate();
                            // The second argument is the name the file gets inside the archive.
                            zipFile.Add(logEntry.FullPath, logEntry.FileName);
                            zipFile.CommitUpdate();
                        }
                        catch (Exception e)
                        {
                            success = false;
                            errorMessage = $"Error creating zip file: {e}";

                            Log.WriteError(errorMessage);
                        }
                    }
                }
            }

            return success;
        }
    }
}
