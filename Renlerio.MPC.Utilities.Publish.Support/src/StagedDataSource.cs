/*
 * File source for data staged to a folder. It accepts the folder only if it holds
 * PublishManifest.xml and fails at construction otherwise.
 */
using System;
using System.IO;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public sealed class StagedDataSource : FileDataSource
    {
        public StagedDataSource(string stagedDataRootDirectory)
        {
            // A null or missing folder fails the first test, so Path.Combine never sees null.
            if (Directory.Exists(stagedDataRootDirectory) &&
                File.Exists(Path.Combine(stagedDataRootDirectory, "PublishManifest.xml")))
            {
                SourcePath = stagedDataRootDirectory;
                return;
            }

            throw new ArgumentException("Unable to locate valid staged data for publication.  Verify that the folder exists with a valid manifest file.");
        }
    }
}
