/*
 * Shared helpers for publishers that copy files from a source folder into staging and target
 * folders. The instance CopyFile overloads build a destination name and pass it to
 * copyFileWithNotify. That method reports the copy as an event and turns any exception into a
 * failure event, returning the Notify result so callers can stop when it is false. The static
 * CopyFile and MoveFile create the destination folder, overwrite any existing file and reset its
 * attributes to Normal. Event text shows full paths when verbose events can be shown, and friendly
 * names otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Renlerio.Common;
using Renlerio.Common.IO;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers
{
   internal abstract class FilePublisherBase : PublisherBase
   {
      #region File Decorating
      /// <summary>
      /// Prefix given to staged names of files shared by all publish sets; ImagePublisher uses it
      /// when staging global images, and its purge matches files named "Global*.*".
      /// </summary>
      public const string Prefix_Global = "Global";
      #endregion


      #region Protected Fields
      /// <summary>
      /// Folder that the instance copy helpers read from; derived classes assign it (ImagePublisher
      /// sets it to the image directory during staging), and GetSourcePath exposes it.
      /// </summary>
      protected string  SourcePath;
      #endregion


      #region Internal Classes
      /// <summary>
      /// Holder for global files found while collecting per-set files; ImagePublisher passes one to
      /// TemplatePublisher.GetAllPageSectionTemplates and then reads FileList. PrefixMap is not set
      /// by the constructor, so it stays null unless the caller assigns it.
      /// </summary>
      internal class GlobalFileListContext
      {
         #region Public Instance Methods
         public GlobalFileListContext()
         {
            FileList = new List<PublishManifestFileInfo>();
         }
         #endregion

         #region Public Instance Fields
         #region FileList
         public List<PublishManifestFileInfo>  FileList;
         #endregion

         #region PrefixMap
         public SimpleLookup  PrefixMap;
         #endregion
         #endregion
      }
      #endregion


      #region Protected Abstract Methods
      /// <summary>
      /// Folders a derived publisher writes into; ImagePublisher's publish, unpublish and purge
      /// steps each loop over them.
      /// </summary>
      protected abstract IEnumerable<string>  GetTargetPublishFolders();
      #endregion


      #region Protected Methods
      /// <summary>
      /// Copies sourceDirectory plus the file's Name into targetDirectory. When
      /// fixupFileNameForTarget is true the destination name is GetTargetFileName(Name); otherwise
      /// the source name is kept unchanged.
      /// </summary>
      protected bool  CopyFile(PublishManifestFileInfo sourceFileInfo, string sourceDirectory,
                                                       string targetDirectory, bool fixupFileNameForTarget)
      {
         return copyFileWithNotify(sourceDirectory, sourceFileInfo.Name, sourceFileInfo.FriendlyName,
                              Path.Combine(targetDirectory, fixupFileNameForTarget
                                                            ? GetTargetFileName(sourceFileInfo.Name)
                                                            : sourceFileInfo.Name));
      }



      /// <summary>
      /// Same as the other overload, except the destination name is GetTargetFileName(prefix,
      /// Name); ImagePublisher passes Prefix_Global here for global images.
      /// </summary>
      protected bool  CopyFile(PublishManifestFileInfo sourceFileInfo, string sourceDirectory,
                                                       string targetDirectory, string destFileNamePrefix)
      {
         return copyFileWithNotify(sourceDirectory, sourceFileInfo.Name, sourceFileInfo.FriendlyName,
                              Path.Combine(targetDirectory, GetTargetFileName(destFileNamePrefix,
                                                                              sourceFileInfo.Name)));
      }



      protected bool  NotifyInProgressAction(PublishManifestFileInfo file, string srcFolder,
                                             int progressCounter, int progressMax)
      {
         //NOTE: We don't use the Notify(action, file) overload because it looks strange when doing a publish...
         //      e.g. "Publishing Image: File 'PrettyName'" vs. "Publishing Image: 'PrettyName'"
         string  evtDesc = CurActionInProgress + ": "
                           + (CanShowEvent(Verbosity.Verbose) ? Path.Combine(srcFolder, file.Name)
                                                              : file.FriendlyName);
         // The counter and maximum drive progress display, and the friendly name is passed as
         // detail text; a false result means the caller should stop.
         return Notify(evtDesc, progressCounter, progressMax, file.FriendlyName);
      }



      protected bool  NotifyMissing(PublishManifestFileInfo file, string sourceFilePath, bool warn)
      {
         // The same verbosity rule as the copy events: the full source path when verbose,
         // otherwise the friendly name.
         string  evtDesc = CanShowEvent(Verbosity.Verbose) ? sourceFilePath : file.FriendlyName;
         // warn raises a Warning event; without it a plain event reports that the file is skipped.
         return warn ? Notify($"Missing file: {evtDesc}", PublishEventType.Warning)
                     : Notify($"Missing file (skipping): {evtDesc}");
      }
      #endregion


      #region Internal Static Methods
      /// <summary>
      /// Creates the destination folder if needed and overwrites any existing file. It then sets
      /// attributes to Normal, so a read-only flag carried over from the source does not block a
      /// later overwrite or delete. Exceptions propagate to the caller.
      /// </summary>
      internal static void  CopyFile(string fqSource, string fqDest)
      {
         ensureFolderExists(Path.GetDirectoryName(fqDest));
         File.Copy(fqSource, fqDest, true);
         setFileAttribs(fqDest);
      }



      /// <summary>
      /// Moves the file by copy then delete. The source is deleted only after CopyFile returns; if
      /// the copy throws, the source stays in place.
      /// </summary>
      internal static void  MoveFile(string fqSource, string fqDest)
      {
         if (File.Exists(fqDest))
            File.Delete(fqDest);
         CopyFile(fqSource, fqDest);
         setFileAttribs(fqDest);
         File.Delete(fqSource);
      }
      #endregion


      #region Internal Instance Methods
      internal string  GetSourcePath() => SourcePath;
      #endregion


      #region Constructors and Finalizer
      protected FilePublisherBase(PublishContextBase context, Verbosity maxEventVerbosity)
         :  base(context, maxEventVerbosity)
      {
      }
      #endregion


      #region Methods (Private)
      /// <summary>
      /// Success is reported with the CurActionDone label set by the derived publisher. Any copy
      /// exception is caught and reported with the exception attached, and the Notify result is
      /// returned on both paths.
      /// </summary>
      private bool  copyFileWithNotify(string sourceDirectory, string sourceFileName,
                                       string sourceFriendlyName, string fqDest)
      {
         string  pathSource = Path.Combine(sourceDirectory, sourceFileName),
                 evtDesc    = CanShowEvent(Verbosity.Verbose) ? pathSource
                                                              : sourceFriendlyName;
         try
         {
            CopyFile(pathSource, fqDest);
            return Notify($"{CurActionDone}: {evtDesc}");
         }
         catch (Exception ex)
         {
            return Notify($"Failed to copy file: {evtDesc}", ex, false);
         }
      }



      /// <summary>
      /// Only creates the folder when it is absent.
      /// </summary>
      private static void  ensureFolderExists(string folder)
      {
         if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);
      }



      /// <summary>
      /// Clears every attribute flag, leaving a plain writable file.
      /// </summary>
      private static void  setFileAttribs(string filepath)
      {
         File.SetAttributes(filepath, FileAttributes.Normal);
      }
      #endregion
   }
}
