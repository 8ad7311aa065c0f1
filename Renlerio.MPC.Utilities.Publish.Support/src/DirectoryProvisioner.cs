using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    /// <summary>
    /// Hands out empty working folders under the user's temp folder for one publish operation and
    /// deletes them again when disposed.
    /// </summary>
    internal sealed class DirectoryProvisioner : IDisposable
    {
        private readonly string _rootPath;
        private readonly List<string> _provisioned = new List<string>();

        internal DirectoryProvisioner()
        {
            _rootPath = Path.Combine(Path.GetTempPath(), "Renlerio.Publish");
        }

        /// <summary>
        /// A folder with a generated name.
        /// </summary>
        internal string CreateSubDirectory()
        {
            return CreateSubDirectory(Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Anything left in the folder by an earlier run is deleted, so staging starts empty.
        /// </summary>
        internal string CreateSubDirectory(string name)
        {
            var path = Path.Combine(_rootPath, name);
            if (Directory.Exists(path))
            { Directory.Delete(path, true); }

            Directory.CreateDirectory(path);
            _provisioned.Add(path);
            return path;
        }

        /// <summary>
        /// A folder that cannot be deleted (a file still open) is left behind with a trace
        /// warning, so the outcome of the operation is not replaced by a clean-up error.
        /// </summary>
        public void Dispose()
        {
            foreach (var path in _provisioned)
            {
                try
                {
                    if (Directory.Exists(path))
                    { Directory.Delete(path, true); }
                }
                catch (IOException e) { Trace.TraceWarning("Unable to delete staging folder {0}: {1}", path, e.Message); }
                catch (UnauthorizedAccessException e) { Trace.TraceWarning("Unable to delete staging folder {0}: {1}", path, e.Message); }
            }
            _provisioned.Clear();
        }
    }
}
