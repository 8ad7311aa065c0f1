namespace Renlerio.MPC.Utilities.Publish.Support.Publishers
{
    using Renlerio.MPC.Common;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Renlerio.Common.IO;

    /// <summary>Handles the publishing tasks for Image Compositing files.</summary>
    /// <remarks>Objects of this class are to be created only by a <see cref="PublishManager">PublishManager</see>.</remarks>
    internal sealed class ImageCompositingPublisher : FilePublisherBase
    {
        private const string ImageCompositingFileSpec = "*.xml|*.png|*.bmp|*.gif|*.jpg|*.jpeg|*.tif|*.tiff";

        /// <summary>The name of the folder for publishing Image Compositing channel files.</summary>
        public const string ImageCompositingFolderName = "imaging";

        public const string PublisherName = "Image Compositing";

        public const string PublisherContentFiles = "Image Compositing files";

        internal ImageCompositingPublisher(PublishContextBase context, Verbosity maxEventVerbosity) : base(context, maxEventVerbosity) { }

        #region PublisherBase overrides

        /// <summary>A short, descriptive, friendly name for the publisher.</summary>
        public override string FriendlyName
        {
            get { return "ImageCompositingPublisher"; }
        }

        /// <summary>Does the work of staging files.</summary>
        protected override PublishManifest OnStageData()
        {
            Status = PublisherStatus.Running;
            CurActionInProgress = CurActionInProgress_Staging;
            CurActionDone = CurActionDone_Staging;

            try
            {
                MpcContext pubContext = (MpcContext)Context;

                // folder/file list staging archive will contain
                List<PublishManifestFileInfo> filesPubSet = new List<PublishManifestFileInfo>();

                NotifyTask(PublishTaskEvent.Staging);

                if (Notify("Image Compositing staging started.", PublishEventType.Phase))
                {
                    // discover Image Compositing files that need to be staged
                    addImageCompositingFiles(pubContext, filesPubSet);

                    SourcePath = getImageCompositingDir(pubContext);
                    if (SourcePath == null)
                    {
                        throw new PublishException("Image Compositing directory cannot be determined.");
                    }

                    string stagingFolder = Context.GetStagingFolder(NamedStagingFolder.ImageCompositingFiles);
                    if (stageImageCompositingFiles(stagingFolder, filesPubSet))
                    {
                        if (Notify("Image Compositing staging completed.", PublishEventType.Phase, string.Empty))
                        {
                            NotifyTask(PublishTaskEvent.StagingCompleted);

                            // create manifest file containing staged files list
                            var pubManifest = createManifest(filesPubSet);
                            Status = PublisherStatus.Successful;
                            return pubManifest; // return staging manifest
                        }
                    }
                }

                // if we're here, cancelled
                Status = PublisherStatus.Cancelled;
                return null;
            }
            catch (Exception ex)
            {
                Status = PublisherStatus.Failed;
                throw;
            }
        }

        /// <summary>Does the work of publishing files.</summary>
        protected override void OnPublish(PublishManifest manifest)
        {
            Status = PublisherStatus.Running;
            CurActionInProgress = CurActionInProgress_Publishing;
            CurActionDone = CurActionDone_Publishing;

            try
            {
                if (manifest == null) throw new ArgumentNullException("manifest", "You must supply a PublishManifest to publish Image Compositing files.");

                NotifyTask(PublishTaskEvent.Publishing);

                if (Notify("Image Compositing publishing started.", PublishEventType.Phase))
                {
                    string sourceFolder = Context.GetStagingFolder(NamedStagingFolder.ImageCompositingFiles);

                    // publish to each publishing set
                    if (Notify("Copying Image Compositing files to publishing folder.", PublishEventType.Phase))
                    {
                        if (manifest.ImageCompositionFileCount == 0)
                        {
                            if (Notify("No Image Compositing files to publish.", PublishEventType.Phase)) goto SuccessfulReturn;
                            else goto CancelledReturn;
                        }

                        int index = 0;
                        int stepsMax = manifest.ImageCompositionFileCount;
                        foreach (string destFolder in GetTargetPublishFolders())
                        {
                            List<Renlerio.Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier> pubSetIds = null;
                            if (Context.TargetInfo != null)
                            {
                                pubSetIds = new List<Renlerio.Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier>() { Context.TargetInfo.Ident };
                            }
                            else
                            {
                                var publishedSetIds = Context.GetPublishedSetIds();
                                if (publishedSetIds != null) pubSetIds = new List<Renlerio.Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier>(publishedSetIds);
                            }

                            if (pubSetIds == null)
                            {
                                // then nothing to copy
                                Notify("No Image Compositing files to publish.", PublishEventType.Phase);
                                goto CancelledReturn;
                            }

                            foreach (var pubSetId in pubSetIds)
                            {
                                // publish files
                                string publishPath = Path.Combine(destFolder, pubSetId.PublishSetGuid.ToString());
                                if (!Directory.Exists(publishPath))
                                {
                                    Directory.CreateDirectory(publishPath);

                                    if (!Notify("Creating target Image Compositing folder: " + publishPath))
                                    {
                                        goto CancelledReturn;
                                    }
                                }

                                foreach (PublishManifestFileInfo fileInfo in manifest.EnumImageCompositionFiles())
                                {
                                    // copy file
                                    index++;
                                    if (!NotifyInProgressAction(fileInfo, sourceFolder, index, stepsMax)) goto CancelledReturn;

                                    if (fileInfo.FileExists)
                                    {
                                        if (!CopyFile(fileInfo, sourceFolder, publishPath, false))
                                        {
                                            goto CancelledReturn;
                                        }
                                    }
                                    else
                                    {
                                        if (!NotifyMissing(fileInfo, Path.Combine(sourceFolder, fileInfo.Name), true))
                                        {
                                            goto CancelledReturn;
                                        }
                                    }
                                }
                            }
                        }

                    SuccessfulReturn:
                        var staginContext = (StagedContext)Context;
                        var dataConnectionInfo = staginContext.TargetSite.GetDataConnectionInfo();

                        var pubsetids = staginContext.TargetInfo != null
                            ? new List<Renlerio.Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier>() { staginContext.TargetInfo.Ident }
                            : PublishContextBase.GetPublishedSets(dataConnectionInfo);

                        foreach (Renlerio.Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier pubSetIdent in pubsetids)
                        {
                            if (!updateCacheFiles(pubSetIdent))
                            {
                                goto CancelledReturn;
                            }
                        }
                    }
                    else goto CancelledReturn;

                    if (Notify("Image Compositing files copied to publishing folder(s).", PublishEventType.Phase, string.Empty))
                    {
                        if (Notify("Image Compositing publishing completed.", PublishEventType.Phase))
                        {
                            NotifyTask(PublishTaskEvent.PublishingCompleted);
                            Status = PublisherStatus.Successful;
                            return;
                        }
                    }
                }
            CancelledReturn:
                Status = PublisherStatus.Cancelled;
                return;
            }
            catch (Exception ex)
            {
                Status = PublisherStatus.Failed;
                throw;
            }

        }

        /// <summary>Does the work of unpublishing files.</summary>
        protected override void OnUnpublish(IsAlsoPublishing isAlsoPublishing)
        {
            Status = PublisherStatus.Running;

            try
            {
                NotifyTask(PublishTaskEvent.Unpublishing);

                if (Notify("Image Compositing unpublishing started.", PublishEventType.Phase, 0, 1))
                {
                    foreach (string publishPath in GetTargetPublishFolders())
                    {
                        var path = publishPath;
                        if (Context?.TargetInfo?.Ident != null) path = Path.Combine(path, Context.TargetInfo.Ident.PublishSetGuid.ToString());

                        if (Directory.Exists(path))
                        {
                            if (!Notify("Deleting all Image Compositing files from: " + publishPath))
                            {
                                goto CancelledReturn;
                            }

                            string[] fileSpecs = ImageCompositingFileSpec.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var filespec in fileSpecs)
                            {
                                DirectoryExt.DeleteFiles(path, filespec, true);
                            }

                            foreach (var dir in Directory.GetDirectories(path))
                            {
                                if (Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Length == 0)
                                {
                                    Directory.Delete(dir, true);
                                }
                            }

                            if (DirectoryExt.IsEmpty(path)) Directory.Delete(path);

                            if (!Notify("Image Compositing files deleted from: " + path))
                            {
                                goto CancelledReturn;
                            }
                        }
                        else
                        {
                            if (!Notify("Image Compositing directory \"" + path + "\" does not exist or is inaccessible.", PublishEventType.Warning))
                                goto CancelledReturn;
                        }

                        if (!Notify("Image Compositing purging completed.", PublishEventType.Phase, 1, 1))
                        {
                            goto CancelledReturn;
                        }

                        NotifyTask(PublishTaskEvent.UnpublishingCompleted);
                        Status = PublisherStatus.Successful;
                    }

                    return;
                }
            CancelledReturn:
                Status = PublisherStatus.Cancelled;
                return;
            }
            catch (Exception ex)
            {
                Status = PublisherStatus.Failed;
                throw;
            }
        }

        /// <summary>Does the work of purging files.</summary>
        protected override void OnPurge(IsAlsoPublishing isAlsoPublishing)
        {
            Status = PublisherStatus.Running;

            try
            {
                NotifyTask(PublishTaskEvent.Unpublishing);

                if (Notify("Image Compositing purging started.", PublishEventType.Phase, 0, 1))
                {
                    foreach (string publishPath in GetTargetPublishFolders())
                    {
                        if (!Notify("Deleting all Image Compositing files from: " + publishPath))
                        {
                            goto CancelledReturn;
                        }

                        if (Directory.Exists(publishPath))
                        {
                            foreach (var psi in Context.GetPublishedSetIds())
                            {
                                var path = publishPath + @"\" + psi.PublishSetGuid;

                                if (Directory.Exists(path))
                                {
                                    string[] fileSpecs = ImageCompositingFileSpec.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (var filespec in fileSpecs)
                                    {
                                        DirectoryExt.DeleteFiles(path, filespec, true);
                                    }

                                    try
                                    {
                                        foreach (var dir in Directory.GetDirectories(path))
                                        {
                                            if (Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Length == 0)
                                            {
                                                Directory.Delete(dir);
                                            }
                                        }

                                        if (DirectoryExt.IsEmpty(path)) Directory.Delete(path);
                                    }
                                    catch (Exception except)
                                    {
                                        var message = "Unable to purge publish set directory " + path + ": " + except.Message;
                                        Renlerio.Common.Utility.Log.WriteException(except, message);

                                        if (!Notify(message, PublishEventType.Warning))
                                        {
                                            goto CancelledReturn;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!Notify("Image Compositing directory \"" + path + "\" does not exist or is inaccessible.", PublishEventType.Warning))
                                        goto CancelledReturn;
                                }
                            }

                            if (!Notify("Image Compositing files deleted from: " + publishPath))
                            {
                                goto CancelledReturn;
                            }
                        }
                        else
                        {
                            if (!Notify("Image Compositing directory \"" + publishPath + "\" does not exist or is inaccessible.", PublishEventType.Warning))
                                goto CancelledReturn;
                        }

                        if (!Notify("Image Compositing purging completed.", PublishEventType.Phase, 1, 1))
                        {
                            goto CancelledReturn;
                        }

                        NotifyTask(PublishTaskEvent.UnpublishingCompleted);
                        Status = PublisherStatus.Successful;
                    }

                    return;
                }
            CancelledReturn:
                Status = PublisherStatus.Cancelled;
            }
            catch (Exception ex)
            {
                Status = PublisherStatus.Failed;
                throw;
            }
        }

        #endregion PublisherBase overrides

        #region private methods

        private static string getImageCompositingDir(MpcContext pubContext)
        {
            var imageCompositingDir = pubContext.ImageCompositingPath;
            if (string.IsNullOrEmpty(imageCompositingDir))
            {
                imageCompositingDir = Path.Combine(Path.GetDirectoryName(pubContext.ExtractAccessDbFilePath()), ImageCompositingFolderName);
            }
            return imageCompositingDir;
        }

        private static void addImageCompositingFiles(MpcContext pubContext, List<PublishManifestFileInfo> filesPubSet)
        {
            var imageCompositingDir = getImageCompositingDir(pubContext);
            if (Directory.Exists(imageCompositingDir))
            {
                string[] fileSpecs = ImageCompositingFileSpec.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var filespec in fileSpecs)
                {
                    string[] filenames = Directory.GetFiles(imageCompositingDir, filespec, SearchOption.AllDirectories);
                    foreach (var filepath in filenames)
                    {
                        var subPath = filepath.Replace(imageCompositingDir, string.Empty);

                        var pubfi = new PublishManifestFileInfo(subPath.TrimStart(new char[] { '\\' }), Path.GetFileName(filepath), true);
                        filesPubSet.Add(pubfi);
                    }
                }
            }
        }

        private bool stageImageCompositingFiles(string destFolder, List<PublishManifestFileInfo> filesPubSet)
        {
            // clear destination folder
            if (!Notify("Clearing Image Compositing staging folder.", PublishEventType.Phase)) return false;

            DirectoryExt.Clear(destFolder);

            if (!Notify("Image Compositing staging folder cleared.", PublishEventType.Phase)) return false;

            // For each file specified, copy it to the destination folder
            if (!Notify("Copying Image Compositing files to staging folder.", PublishEventType.Phase)) return false;

            if (filesPubSet.Count == 0)
            {
                // no files to copy - just notify and carry on
                if (!Notify("No Image Compositing files to stage.", PublishEventType.Phase, 1, 1)) return false;
            }
            else
            {
                int index = 0;
                int stepsMax = filesPubSet.Count;
                foreach (PublishManifestFileInfo fileInfo in filesPubSet)
                {
                    index++;
                    if (!NotifyInProgressAction(fileInfo, SourcePath, index, stepsMax)) return false;

                    string sourceFile = Path.Combine(SourcePath, fileInfo.Name);
                    if (File.Exists(sourceFile))
                    {
                        if (!CopyFile(fileInfo, SourcePath, destFolder, false)) return false;
                    }
                    else
                    {
                        fileInfo.FileExists = false;
                        if (!NotifyMissing(fileInfo, sourceFile, true)) return false;
                    }
                }
            }

            if (!Notify("Image Compositing files copied to staging folder.", PublishEventType.Phase)) return false;

            return true;
        }

        protected override IEnumerable<string> GetTargetPublishFolders()
        {
            return GetTargetPublishFolders(ImageCompositingFolderName);
        }

        private PublishManifest createManifest(IEnumerable<PublishManifestFileInfo> filesPubSet)
        {
            // folder/file list manifest describing all publish set files staged
            PublishManifest pubManifest = ((MpcContext)Context).CreateManifest();
            foreach (var fileInfo in filesPubSet)
            {
                pubManifest.AddCompositingFile(fileInfo);
            }

            return pubManifest;
        }

        private bool updateCacheFiles(Renlerio.Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier pubSetIdent)
        {
            if (!Notify("Updating cache dependencies.", "Cache dependency")) return false;

            // Touch Publish Set cache dependency files
            if (!Notify("Updating Publish Set cache dependency files.")) return false;

            foreach (string path in getPubSetCacheDepFilenames(pubSetIdent))
            {
                if (File.Exists(path))
                {
                    File.WriteAllText(path, string.Format("***** This is a Publish Set cache dependency file -- DO NOT EDIT OR DELETE! *****\r\n{0} ({1})\r\nPublished on {2:yyyy-MMM-dd HH:mm:ss}", pubSetIdent.PublishSetName, pubSetIdent.PublishSetGuid, DateTime.Now));
                }
            }

            if (!Notify("Updated cache dependencies.")) return false;

            return true;
        }

        private IEnumerable<string> getPubSetCacheDepFilenames(Renlerio.Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier pubSetIdent)
        {
            var destFilename = string.Format("{0}-cache.config", pubSetIdent.PublishSetGuid);
            return GetTargetPublishFolders("config").Select(path => Path.Combine(path, destFilename));
        }

        #endregion private methods
    }
}
