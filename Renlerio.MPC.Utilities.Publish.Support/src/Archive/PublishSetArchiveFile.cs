/*
 * Builds and reads ".publish" archives from a staging folder. CreateFromManifest loads
 * PublishManifest.xml and uses its publish set Guid to open the archive. It then adds the manifest
 * and every file the manifest lists that exists, each under a category folder, adds a UTC
 * publish-date comment, and locks the archive. ExtractPublishManifest reverses the first step: it
 * finds the manifest entry by name and parses it from UTF-8 XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Renlerio.Common.Archive;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support.Archive {
    public static class PublishSetArchiveFile { 
        public const string Extension = ".publish";

        #region Generate File Name

        public static string GenerateFileName(string publishSetName) {
            // Uses local time rather than UTC, unlike the comment that CreateFromManifest adds.
            return PublishSetArchiveFile.GenerateFileName(publishSetName,DateTime.Now);
        }

        /// <summary>
        /// Yields the set name, an underscore, an eight-digit year-month-day, a hyphen, a six-digit
        /// 24-hour time and the extension, as in "Sales_yyyyMMdd-HHmmss.publish".
        /// </summary>
        public static string GenerateFileName(string publishSetName, DateTime timeStamp) {
            return String.Format("{0}_{1:yyyyMMdd}-{1:HHmmss}{2}",
                publishSetName,timeStamp,Extension);
        }        
        #endregion

        #region Extract Publish Manifest

        public static PublishManifest ExtractPublishManifest(string archiveFileName) {
            using(ArchiveFile archive=ArchiveFile.Open(archiveFileName)) {
                string[] fileList=archive.Header.GetFileList();
                int manifestFileIndex=-1;
                // Searches linearly and keeps the first match, so if the name appears more than
                // once, only the first of those entries is used.
                for(int idx=0;idx<fileList.Length;++idx) {
                    if(fileList[idx].AreEqual("PublishManifest.xml")) {
                        manifestFileIndex=idx;
                        break;
                    }
                }
                if(-1==manifestFileIndex) {
                    // Raised when no entry matches the manifest name, for example for an archive
                    // that was not built by CreateFromManifest.
                    throw new ArgumentException("The archive file does not represent a staged data source.  Publish manifest not found.");
                }
                try {
                    // A cast failure, an extraction error or an XML parse error all end in the
                    // catch and come back as one ArgumentException, with the cause kept as the
                    // inner exception.
                    ArchiveStagedItem manifestItem=(ArchiveStagedItem) archive.ExtractItem(manifestFileIndex);
                    return PublishManifest.LoadFromXml(Encoding.UTF8.GetString(manifestItem.Contents));
                } catch (System.Exception er) {
                    throw new ArgumentException("Unable to extract the publish manifest from the staged data source.",er);
                }
            }
        }
        #endregion

        #region Create From File List

        public static void CreateFromManifest (string fileName, string stagingPath, ArchiveCompression compression) {
            if(String.IsNullOrEmpty(fileName)) {
                throw new ArgumentException("FileName cannot be NULL or EMPTY.");
            }
            if(String.IsNullOrEmpty(stagingPath)) {
                throw new ArgumentException("StagingPath cannot be NULL or EMPTY.");
            }
            string manifestFileName=Path.Combine(stagingPath,"PublishManifest.xml");
            if(!File.Exists(manifestFileName)) {
                throw new ArgumentException("Publish manifest file missing.  Cannot create staging archive.");
            }
            string archiveFileName=fileName;
            // A bare file name has an empty directory part, so the archive is placed inside the
            // staging folder; a name with a directory is kept as given.
            if(0==Path.GetDirectoryName(archiveFileName).Length) {
                archiveFileName=Path.Combine(stagingPath,archiveFileName);
            }
            // Load the manifest to determine the Guid
            PublishManifest manifest=PublishManifest.LoadFromFile(manifestFileName);
            // The manifest is loaded before the archive is opened, because this Guid is passed to
            // ArchiveFile.Open.
            Guid publishSetGuid=manifest.TargetInfo.Ident.PublishSetGuid;
            // Continue to create the staging archive
            using(ArchiveFile archive=ArchiveFile.Open(archiveFileName,compression,publishSetGuid)) {
                loadFromManifest(archive,manifest,stagingPath);
                archive.AddComment(String.Format(
                    "PUBLISH DATE: {0:yyyy-MM-ddTHH:mm:ss}",DateTime.UtcNow),CommentAuthor.Publish);
                // Called last, after every item and the publish-date comment have been added.
                archive.LockArchive();
            }
        }

        /// <summary>
        /// Adds the manifest first and then each category in a fixed order. Main tables and auth
        /// tables both use ArchiveItemType.Table and are told apart only by their "tables" or
        /// "authTables" folder.
        /// </summary>
        private static void loadFromManifest(ArchiveFile archive, PublishManifest manifest, string stagingPath) {
            // Manifest file
            archive.Add(new ArchiveStagedItem(ArchiveItemType.Manifest,"PublishManifest.xml",Path.Combine(stagingPath,"PublishManifest.xml")));
            // Publish tables
            foreach(PublishManifestTableInfo tableInfo in manifest.EnumTables()) {
                addPublishArchiveItem(archive,ArchiveItemType.Table,tableInfo,"tables",stagingPath);
            }
            // Images 
            foreach(PublishManifestFileInfo fileInfo in manifest.EnumImages()) {
                addPublishArchiveItem(archive,ArchiveItemType.Image,fileInfo,"images",stagingPath);
            }
            // Image compositing files
            foreach(PublishManifestFileInfo fileInfo in manifest.EnumImageCompositionFiles()) {
                addPublishArchiveItem(archive,ArchiveItemType.Composition,fileInfo,"imageCompositingFiles",stagingPath);
            }
            // Templates
            foreach(PublishManifestFileInfo fileInfo in manifest.EnumTemplates()) {
                addPublishArchiveItem(archive,ArchiveItemType.Template,fileInfo,"templates",stagingPath);
            }
            // Auth tables
            foreach(PublishManifestTableInfo tableInfo in manifest.EnumAuthTables()) {
                addPublishArchiveItem(archive,ArchiveItemType.Table,tableInfo,"authTables",stagingPath);
            }
            // Binaries
            foreach (PublishManifestBinaryInfo fileInfo in manifest.EnumBinaries()) {
                addPublishArchiveItem(archive, ArchiveItemType.Binary, fileInfo, "binaries", stagingPath);
            }
            // Server Binary Files
            foreach (PublishManifestServerBinaryFileInfo fileInfo in manifest.EnumServerBinaryFiles()) {
                addPublishArchiveItem(archive, ArchiveItemType.ServerBinaryFile, fileInfo, "serverBinaryFiles", stagingPath);
            }
        }

        private static void addPublishArchiveItem(ArchiveFile archive, ArchiveItemType itemType, PublishManifestFileInfo fileInfo, string treePath, string stagingPath) {
            // The archive path uses a backslash separator on every platform. The same relative
            // path, joined to stagingPath, locates the file on disk.
            string itemPath=treePath+"\\"+fileInfo.Name;
            // Entries whose manifest record reports FileExists as false are skipped silently,
            // without any error.
            if(fileInfo.FileExists) {
                archive.Add(new ArchiveStagedItem(itemType,itemPath,Path.Combine(stagingPath,itemPath)));
            }
        }
        #endregion
    }
}
