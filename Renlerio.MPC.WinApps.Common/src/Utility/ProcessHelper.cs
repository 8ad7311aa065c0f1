using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace Renlerio.MPC.WinApps.Common.Utility
{
    /// <summary>
    /// Starts the companion tools (TemplateUtil and the like) installed next to the running
    /// application.
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// Starts <paramref name="appName"/> from the application's folder, or from the PATH when it
        /// is not there. With <paramref name="waitForExit"/> the call returns when the tool ends;
        /// <paramref name="hideWindow"/> gives it no window; with <paramref name="throwOnError"/> a
        /// tool that cannot start, or that exits with a non-zero code, throws.
        /// </summary>
        public static void StartProcess(string appName, string arguments, bool waitForExit, bool hideWindow, bool throwOnError)
        {
            string localPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.HasExtension(appName) ? appName : appName + ".exe");
            var startInfo = new ProcessStartInfo(File.Exists(localPath) ? localPath : appName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = hideWindow,
                WindowStyle = hideWindow ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal
            };

            try
            {
                using (var process = Process.Start(startInfo))
                {
                    if (!waitForExit) return;

                    process.WaitForExit();
                    if (throwOnError && process.ExitCode != 0)
                        throw new InvalidOperationException(string.Format("{0} exited with code {1}.", appName, process.ExitCode));
                }
            }
            catch (Win32Exception) when (!throwOnError)
            {
                Trace.TraceWarning("{0} could not be started.", appName);
            }
        }
    }
}
