/*
 * Moves image files through staging, publishing, unpublishing and purging. Staging gathers image
 * names from the database (series, model, option and object-link pictures), from page-section
 * templates (split into a per-publish-set list and a global list) and from visual image columns of
 * lists. It copies the images found into a cleared staging folder under target names and returns a
 * manifest of the renamed entries. Publishing copies each manifest entry from staging into every
 * target folder, while unpublish and purge delete matching files there. Each phase sets Status to
 * Running, then Successful at the end, Cancelled when a Notify returns false, or Failed when an
 * exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.Utility;

using Renlerio.TableDesigner.Support.Model;
using Renlerio.Core.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers
{
   internal sealed class ImagePublisher : FilePublisherBase
   {
      #region Private Contants
      /// <summary>
      /// Matches any file name; prefixes are put in front of it to build delete patterns.
      /// </summary>
      private const string ImageFileSpec = "*.*";
      #endregion


      #region Private MetadataInfo Class
      /// <summary>
      /// Pairs a ListID with its parsed metadata while getListsToCheck reads CT_ListMaster rows.
      /// </summary>
      private class MetadataInfo
      {
         public string ListId { get; }
         public ConfigTableMetadata Metadata { get; }
         public MetadataInfo(string listId, ConfigTableMetadata metadata)
         {
            ListId = listId;
            Metadata = metadata;
         }
      }
      #endregion


      #region Constructors
      internal ImagePublisher(PublishContextBase context, Verbosity maxEventVerbosity)
         :  base(context, maxEventVerbosity)
      {
      }
      #endregion


      #region Public Overridden Properties
      public override string  FriendlyName => "ImagePublisher";
      #endregion


      #region Protected Overridden Methods
      protected override PublishManifest OnStageData()
      {
         // Status changes happen inside this method, so the caller sees Cancelled or Failed
         // without a separate result code.
         Status = PublisherStatus.Running;

         // These labels are read by NotifyInProgressAction and copyFileWithNotify to prefix each
         // per-file event during staging.
         CurActionInProgress = CurActionInProgress_Staging;
         CurActionDone = CurActionDone_Staging;

         try
         {
            // The cast requires an MpcContext; any other context throws here, and the catch turns
            // that into Failed.
            MpcContext  pubContext = (MpcContext)Context;

            NotifyTask(PublishTaskEvent.Staging);

            if (Notify("Image staging started.", PublishEventType.Phase))
            {
               // Database images form the per-set list first. Template images are then appended to
               // it, or to the global list, and list-column images are added last.
               // checkAddFileImage skips names a list already holds.
               List<PublishManifestFileInfo>  files_PubSet = retrieveBaseImagesToStage(pubContext);
               var                            files_Global = new List<PublishManifestFileInfo>();
               addTemplateSettingImages(pubContext, files_PubSet, files_Global);
               // Adds the images referenced by visual columns of lists (e.g. a 'Price' image)
               addImagesFromLists(pubContext, files_PubSet);

               // SourcePath is resolved after collection but must be set before stageImages, which
               // reads every file from it.
               SourcePath = getImageDir(pubContext);

               if (SourcePath == null)
                  throw new PublishException("Image Directory cannot be determined.");
               // A missing or inaccessible image folder aborts staging with an exception, so
               // Status becomes Failed rather than Cancelled.
               if (!Directory.Exists(SourcePath))
                  throw new PublishException($"Image directory \"{SourcePath}\" does not exist or is inaccessible.");

               string  destFolder = Context.GetStagingFolder(NamedStagingFolder.Images);

               // stageImages renames each entry in place to its staged target name, so the
               // manifest built next records staged names, not source names.
               if (stageImages(destFolder, files_PubSet, files_Global))
               {
                  if (Notify("Image staging completed.", PublishEventType.Phase, string.Empty))
                  {
                     NotifyTask(PublishTaskEvent.StagingCompleted);

                     // Built only after both the staging and completion notifications were
                     // accepted.
                     PublishManifest  manifest = createManifest(files_PubSet, files_Global);

                     Status = PublisherStatus.Successful;
                     return manifest;
                  }
               }
            }

            // Reached when any Notify in the chain returns false; cancellation yields null instead
            // of a manifest.
            Status = PublisherStatus.Cancelled;
            return null;
         }
         catch (Exception)
         {
            Status = PublisherStatus.Failed;
            throw;
         }
      }



      protected override void OnPublish(PublishManifest manifest)
      {
         Status = PublisherStatus.Running;

         CurActionInProgress = CurActionInProgress_Publishing;
         CurActionDone = CurActionDone_Publishing;

         try
         {
            // The check sits inside the try, so a null manifest also sets Status to Failed before
            // the exception leaves.
            if (manifest == null)
               throw new ArgumentNullException(nameof(manifest),
                                               "You must supply a PublishManifest to publish images.");

            NotifyTask(PublishTaskEvent.Publishing);

            if (Notify("Image publishing started.", PublishEventType.Phase))
            {
               // Files are read from the staging folder that OnStageData filled. Manifest names
               // are already target names, which is why the copy below passes
               // fixupFileNameForTarget as false.
               string  srcFolder = Context.GetStagingFolder(NamedStagingFolder.Images);

               if (Notify("Copying images to publishing folder.", PublishEventType.Phase))
               {
                  // With no images, only the "no images" event is raised, and the flow continues
                  // to the completion events.
                  if (manifest.ImageCount == 0)
                  {
                     if (!Notify("No images to publish.", PublishEventType.Phase))
                        goto GiveUp;
                  }
                  else
                  {
                     // progMax is the manifest's image count, and progCounter is declared once,
                     // outside the folder loop.
                     int  progCounter = 0,
                          progMax     = manifest.ImageCount;

                     foreach (string destFolder in GetTargetPublishFolders())
                     {
                        // A missing target folder is created before the event is raised; refusing
                        // that event cancels the run, but the folder stays.
                        if (!Directory.Exists(destFolder))
                        {
                           Directory.CreateDirectory(destFolder);
                           if (!Notify("Creating target image folder: " + destFolder))
                              goto GiveUp;
                        }

                        //NOTE: We don't use IDirectoryPublisher::CopyFiles() because we only want to publish the delta files.
                        foreach (PublishManifestFileInfo file in manifest.EnumImages())
                        {
                           ++progCounter;

                           if (!NotifyInProgressAction(file, srcFolder, progCounter, progMax))
                              goto GiveUp;

                           // FileExists was set to false during staging for sources that were
                           // absent, and for placeholder entries built from blank picture fields.
                           // Those entries are reported as warnings instead of copied.
                           if (file.FileExists)
                           {
                              if (!CopyFile(file, srcFolder, destFolder, fixupFileNameForTarget: false))
                                 goto GiveUp;
                           }
                           else if (!NotifyMissing(file, Path.Combine(srcFolder, file.Name), warn: true))
                              goto GiveUp;
                        }
                     }
                  }

                  // Reached after the copy loops finish, and also after the no-images branch.
                  if (Notify("Images copied to publishing folder(s).", PublishEventType.Phase,
                             string.Empty) /*i.e. no detail text*/)
                  {
                     if (Notify("Image publishing completed.", PublishEventType.Phase))
                     {
                        NotifyTask(PublishTaskEvent.PublishingCompleted);

                        Status = PublisherStatus.Successful;
                        return;
                     }
                  }
               }
            }

         // Every goto and every rejected Notify ends here, leaving the phase Cancelled rather than
         // Failed.
         GiveUp:
            Status = PublisherStatus.Cancelled;
         }
         catch (Exception)
         {
            Status = PublisherStatus.Failed;
            throw;
         }
      }



      protected override void OnUnpublish(IsAlsoPublishing isAlsoPublishing)
      {
         // The flow mirrors OnPurge, with a narrower delete pattern.
         Status = PublisherStatus.Running;

         try
         {
            NotifyTask(PublishTaskEvent.Unpublishing);

            // Progress is reported only as 0 of 1 at the start and 1 of 1 at completion;
            // per-folder events carry no progress.
            if (Notify("Image unpublishing started.", PublishEventType.Phase, 0, 1))
            {
               foreach (string folder in GetTargetPublishFolders())
               {
                  if (!Notify("Deleting image files from: " + folder))
                     goto GiveUp;

                  // A missing folder raises a warning and is skipped; if that warning's Notify
                  // returns false, the whole run is cancelled.
                  if (!Directory.Exists(folder))
                  {
                     if (Notify($"Image directory \"{folder}\" does not exist or is inaccessible.", PublishEventType.Warning))
                        continue;

                     goto GiveUp;
                  }

                  // Deletes only files whose names start with TargetFilePrefix followed by an
                  // underscore; other files in the folder are left alone.
                  DirectoryExt.DeleteFiles(folder , TargetFilePrefix + "_" + ImageFileSpec);
                  if (!Notify("Image files deleted from: " + folder))
                     goto GiveUp;
               }

               // Completion is reported only after every target folder was handled or skipped.
               if (Notify("Image unpublishing completed.", PublishEventType.Phase, 1, 1))
               {
                  NotifyTask(PublishTaskEvent.UnpublishingCompleted);

                  Status = PublisherStatus.Successful;
                  return;
               }
            }

         GiveUp:
            Status = PublisherStatus.Cancelled;
         }
         catch (Exception)
         {
            Status = PublisherStatus.Failed;
            throw;
         }
      }



      protected override void OnPurge(IsAlsoPublishing isAlsoPublishing)
      {
         Status = PublisherStatus.Running;

         try
         {
            // Purge reuses the Unpublishing task events; only the phase messages and the deletion
            // rules differ.
            NotifyTask(PublishTaskEvent.Unpublishing);

            if (Notify("Image purging started.", PublishEventType.Phase, 0, 1))
            {
               foreach (string folder in GetTargetPublishFolders())
               {
                  if (!Notify("Deleting all image files from: " + folder))
                     goto GiveUp;

                  if (!Directory.Exists(folder))
                  {
                     // Missing folders are handled as in OnUnpublish: warn and continue, or cancel
                     // if the warning is rejected.
                     if (Notify($"Image directory \"{folder}\" does not exist or is inaccessible.", PublishEventType.Warning))
                        continue;

                     goto GiveUp;
                  }

                  // For every publish set the context reports as published, removes files whose
                  // names begin with that set's GUID.
                  foreach (PublishSetIdentifier psId in Context.GetPublishedSetIds())
                     DirectoryExt.DeleteFiles(folder, psId.PublishSetGuid + ImageFileSpec);

                  // Global images are shared across sets, so they are removed only when, after the
                  // per-set deletions, every file left in the folder matches "Global*.*". For
                  // example, 3 files left, all Global, are deleted; 4 files with 3 Global keep all
                  // of them.
                  int globalImagesCount = Directory.GetFiles(folder, "Global*.*").Length;
                  if (Directory.GetFiles(folder, ImageFileSpec).Length == globalImagesCount)
                     DirectoryExt.DeleteFiles(folder, "Global*.*");

                  if (!Notify("Image files deleted from: " + folder))
                     goto GiveUp;
               }

               // Progress jumps from 0 of 1 to 1 of 1 here, as in OnUnpublish.
               if (Notify("Image purging completed.", PublishEventType.Phase, 1, 1))
               {
                  NotifyTask(PublishTaskEvent.UnpublishingCompleted);

                  Status = PublisherStatus.Successful;
                  return;
               }
            }

         GiveUp:
            Status = PublisherStatus.Cancelled;
         }
         catch (Exception)
         {
            Status = PublisherStatus.Failed;
            throw;
         }
      }
      #endregion


      #region Private Static Methods
      /// <summary>
      /// Uses ImagePath when it is non-empty. Otherwise it uses the directory of the path returned
      /// by ExtractAccessDbFilePath. It returns null when both are empty, which OnStageData turns
      /// into a PublishException.
      /// </summary>
      private static string  getImageDir(MpcContext pubContext)
      {
         string  imageDir = pubContext.ImagePath;
         if (string.IsNullOrEmpty(imageDir))
         {
            imageDir = pubContext.ExtractAccessDbFilePath();
            imageDir = !string.IsNullOrEmpty(imageDir) ? Path.GetDirectoryName(imageDir) : null;
         }
         return imageDir;
      }



      private static List<PublishManifestFileInfo>  retrieveBaseImagesToStage(MpcContext context)
      {
         //NOTE: The first field of the recordset is a string, instead of an int, because it gets prefixed to the file name...
         //      E.g., "Model_Lexus45.jpg"
         VoidDataReaderCallback<List<PublishManifestFileInfo>>  dataReaderCallback = (IDataReader dr, List<PublishManifestFileInfo> files) =>
         {
            // Column 0 is the type label, column 1 the ID and column 2 the picture file name.
            while (dr.Read())
            {
               // A blank picture value produces a placeholder entry marked as not existing, whose
               // text names the type and ID. A non-blank value is added as existing, and
               // stageImages checks the disk later.
               string  fileSpec = dr.GetString(2);
               var     fileInfo = string.IsNullOrWhiteSpace(fileSpec)
                                  ? new PublishManifestFileInfo(
                                       $"( Invalid file specification for {dr.GetString(0)}ID: {dr.GetString(1)} )",
                                       exists: false)
                                  : new PublishManifestFileInfo(fileSpec, exists: true);
               files.Add(fileInfo);
            }
         };

         // The query callback fills this list row by row.
         var  imageFiles = new List<PublishManifestFileInfo>();
         string  sql;

         // IsAll takes every non-null picture. Otherwise series and models are filtered by the
         // series IN clause, and options by the SeriesID of their CT_ModelOption rows.
         if (context.SeriesList.IsAll)
         {
            sql = $@"SELECT 'Series' AS [Type], SeriesID AS [ID], PictureFile FROM CT_Series WHERE PictureFile IS NOT NULL
                     UNION SELECT 'Model', ModelID, PictureFile FROM CT_Model WHERE PictureFile IS NOT NULL
                     UNION SELECT 'Option', OptionID, PictureFile FROM CT_Option WHERE PictureFile IS NOT NULL";
         }
         else
         {
            sql = $@"SELECT 'Series' AS [Type], SeriesID AS [ID], PictureFile FROM CT_Series WHERE {context.SeriesList.GetList().CreateSqlInClause()} AND PictureFile IS NOT NULL
                     UNION SELECT 'Model', ModelID, PictureFile FROM CT_Model WHERE {context.SeriesList.GetList().CreateSqlInClause()} AND PictureFile IS NOT NULL
                     UNION SELECT 'Option', o.OptionID, o.PictureFile FROM CT_Option o
                     INNER JOIN CT_ModelOption x ON x.OptionID = o.OptionID
                     WHERE {context.SeriesList.GetList().CreateSqlInClause("x.SeriesID")} AND o.PictureFile IS NOT NULL";
         }

         //all links
         sql +=
            @" UNION
              SELECT 'ObjectLink', olm.ObjectID, ol.ImageURL
              FROM CT_ObjectLink ol
              INNER JOIN CT_ObjectLinkMap olm
              ON ol.LinkID = olm.LinkID
              WHERE ImageURL is not null
              AND ImageURL not like ':%'
              AND ImageURL not like 'http%'";

         // Object-link images are appended in both cases, excluding values that start with ':' or
         // 'http'. UNION drops identical rows only, so the same file can still arrive under a
         // different type or ID; the result is therefore made distinct by Name before it is
         // returned.
         using (var cmd = new OleDbCommand(sql))
            context.QueryEngine.GetData(cmd, imageFiles, dataReaderCallback);

         // Removing any duplicated images
         return
            imageFiles.Distinct(f => f.Name).ToList();
      }

      // Adds the images referenced by the visual image columns of lists (e.g. a 'Price Image' column)
      // so that they are placed in the images folder when publishing.
      private static void  addImagesFromLists(MpcContext context, List<PublishManifestFileInfo> files_PubSet)
      {
         // get any list with visual column
         var listsToCheck = getListsToCheck(context);
         // Lists without any visual column are excluded by getListsToCheck, so an empty dictionary
         // means there is nothing to query.
         if (listsToCheck.Count > 0)
         {
            // get the images to publish
            var imagesSource = getImagesToPublish(context, listsToCheck);
            if (imagesSource.Count > 0)
            {
               // add images to publish
               foreach (var image in imagesSource)
               {
                  // Names already collected from the database or templates are skipped, so each
                  // image appears once in the per-set list.
                  checkAddFileImage(files_PubSet, image);
               }
            }
         }
      }



      private static List<string>  getImagesToPublish(MpcContext context, Dictionary<string, string[]> listsToCheck)
      {
         // NULL cells are skipped; every other value of the column is read as a string.
         VoidDataReaderCallback<List<string>> dataReaderCallback = (IDataReader dr, List<string> visuals) =>
         {
            while (dr.Read())
            {
               if (!dr.IsDBNull(0))
                  visuals.Add(dr.GetString(0));
            }
         };

         var imageList = new List<string>();
         // Each dictionary entry maps a ListID to the visual column names to read from that list's
         // View table.
         foreach (var listItem in listsToCheck)
         {
            // get the visual columns and lookup values for display
            var listTableName = DbTableNameUtil.GetListName(0, listItem.Key, "View");
            var visuals       = new List<string>();
            foreach (var listColumn in listItem.Value)
            {
               // One query per visual column; values from all columns of a list build up in the
               // same visuals list before filtering.
               using (var cmd = new OleDbCommand($"SELECT {listColumn} FROM {listTableName}"))
                  context.QueryEngine.GetData(cmd, visuals, dataReaderCallback);
            }

            // we have something to look at
            if (visuals.Count > 0)
            {
               // this will strip out the metadata from images and leave a clean list of strings for images in the list
               var lti = getImagesFromVisuals(visuals);
               // Images from different lists are concatenated without removing duplicates;
               // checkAddFileImage drops them when they are added to the stage list.
               imageList.AddRange(lti);
            }
         }

         return imageList;
      }



      // this would help us find any possible image files from the visual column, and also in case future visual types are added
      private static List<string> getImagesFromVisuals(IEnumerable<string> visuals)
      {
         var imageList = new List<string>();
         foreach (var visual  in visuals)
         {
            // Only values VisualStringUtil classifies as Image are considered. GetVisual extracts
            // the image reference from the visual string, and PublishUtil.ShouldAddImage decides
            // whether it is kept.
            if (VisualStringUtil.GetType(visual) == VisualType.Image)
            {
               string item = VisualStringUtil.GetVisual(visual);
               if (PublishUtil.ShouldAddImage(item))
                  imageList.Add(item);
            }
         }

         return imageList;
      }




      private static Dictionary<string, string[]>  getListsToCheck(MpcContext context)
      {
         // Each row's metadata XML is parsed as it is read, so the list holds parsed metadata
         // rather than raw text.
         VoidDataReaderCallback<List<MetadataInfo>> dataReaderCallback = (IDataReader dr, List<MetadataInfo> list) =>
         {
            while (dr.Read())
            {
               string  listId   = dr.GetString(0);
               var     metadata = ConfigTableMetadata.FromXml(dr.GetString(1));
               list.Add(new MetadataInfo(listId, metadata));
            }
         };

         // get the pool of lists that have metadata defined
         var     metaInclDataList = new List<MetadataInfo>();
         // Only lists with metadata and SourceType 0 are candidates.
         using (var cmd = new OleDbCommand("SELECT ListID, Metadata FROM CT_ListMaster WHERE Metadata IS NOT NULL AND SourceType = 0"))
            context.QueryEngine.GetData(cmd, metaInclDataList, dataReaderCallback);

         // create a collection of ListID/Column array only for Visual column and that is a Visual Image Dynamo List
         var  listsToCheck = new Dictionary<string, string[]>();
         foreach (var metaInclData in metaInclDataList)
         {
            // Keeps the names of visual columns only; the column order follows EnumColumns.
            var listCols = metaInclData.Metadata.EnumColumns.Where(column => column.IsVisualColumn)  // filter out with only Visual Columns
                                                            .Select(column => column.Name).ToArray(); //.. and only need the Names
            // Lists with no visual column are left out, so every entry returned has at least one
            // column to query.
            if (listCols.Length > 0)
               listsToCheck.Add(metaInclData.ListId, listCols);
         }

         return listsToCheck;
      }



      // Collects the images referenced by the page section templates of the publish set and the global ones.
      private static void addTemplateSettingImages(MpcContext context, List<PublishManifestFileInfo> files_PubSet,
                                                   List<PublishManifestFileInfo> files_Global)
      {
         // Template names from both lists are resolved against this folder before being scanned
         // for image references.
         string  tplParentFolder = TemplatePublisher.GetTemplateDir(context);

         var  pageSections   = new List<PublishManifestFileInfo>();
         var  globalFileList = new GlobalFileListContext();

         // The loops below treat pageSections as the publish set's templates and
         // globalFileList.FileList as the global ones.
         TemplatePublisher.GetAllPageSectionTemplates(context, pageSections, globalFileList);

         // Get the image in the defined in a page section in the publish set
         foreach (PublishManifestFileInfo file in pageSections)
         {
            string  tplFile = Path.Combine(tplParentFolder, file.Name);
            // The images found in each per-set template are added to the per-set list.
            List<string>  images = PublishUtil.GetImagesInTemplate(tplFile);
            foreach (string img in images)
               checkAddFileImage(files_PubSet, img);
         }

         // Get the image in the defined in a global page section
         foreach (PublishManifestFileInfo file in globalFileList.FileList)
         {
            string tplFile = Path.Combine(tplParentFolder, file.Name);
            // Global-template images go to files_Global. The duplicate check covers only that
            // list, so an image used by both kinds of template appears in both lists and is staged
            // twice, once under the Global prefix.
            List<string> images = PublishUtil.GetImagesInTemplate(tplFile);
            foreach (string img in images)
               checkAddFileImage(files_Global, img);
         }

      }



      /// <summary>
      /// Linear search by Name using AreEqual, stopping at the first match. For example, with names
      /// A and B, adding B finds a match at index 1 and adds nothing, while adding C scans both and
      /// appends C as existing.
      /// </summary>
      private static void  checkAddFileImage(List<PublishManifestFileInfo> files, string imageLoc)
      {
         bool    added = false;
         int _i        = 0;
         while (!added && _i < files.Count)
         {
            added = files[_i++].Name.AreEqual(imageLoc);
         }

         if (!added)
            files.Add(new PublishManifestFileInfo(imageLoc, exists: true));
      }
      #endregion


      #region Private Methods
      /// <summary>
      /// Each step is guarded by a Notify; any false result returns false at once, leaving the
      /// staging folder partly filled.
      /// </summary>
      private bool  stageImages(string destFolder, List<PublishManifestFileInfo> files_pubSet,
                                List<PublishManifestFileInfo> files_global)
      {
         if (!Notify("Clearing image staging folder.", PublishEventType.Phase))
            return false;
         // The folder is cleared first, so only images from this run remain in staging.
         DirectoryExt.Clear(destFolder);
         if (!Notify("Image staging folder cleared.", PublishEventType.Phase))
            return false;

         if (!Notify("Copying images to staging folder.", PublishEventType.Phase))
            return false;

         if (files_pubSet.Count == 0 && files_global.Count == 0)
         {
            if (!Notify("No images to stage.", PublishEventType.Phase, 1, 1))
               return false;
         }
         else
         {
            // One progress sequence spans both lists; for example, 3 per-set images and 2 global
            // images count 1 to 5 of 5.
            int progCounter = 0,
                progMax     = files_pubSet.Count + files_global.Count;

            foreach (PublishManifestFileInfo file in files_pubSet)
            {
               ++progCounter;

               if (!NotifyInProgressAction(file, SourcePath, progCounter, progMax))
                  return false;

               string sourceFilePath = Path.Combine(SourcePath, file.Name);
               // Existence is checked here rather than trusted from collection; a missing source
               // is flagged so that OnPublish warns instead of copying.
               if (File.Exists(sourceFilePath))
               {
                  if (!CopyFile(file, SourcePath, destFolder, fixupFileNameForTarget: true))
                     return false;
               }
               else
               {
                  file.FileExists = false;
                  if (!NotifyMissing(file, sourceFilePath, warn: true))
                     return false;
               }

               // The entry is renamed whether or not the copy happened, so the manifest and
               // OnPublish use the staged name. The copy above used fixupFileNameForTarget true,
               // which produces the same GetTargetFileName(Name).
               file.Name = GetTargetFileName(file.Name);
            }

            foreach (PublishManifestFileInfo file in files_global)
            {
               ++progCounter;

               if (!NotifyInProgressAction(file, SourcePath, progCounter, progMax))
                  return false;

               string sourceFilePath = Path.Combine(SourcePath, file.Name);
               if (File.Exists(sourceFilePath))
               {
                  // Global images are copied under the Prefix_Global form of the name, which the
                  // rename below keeps consistent.
                  if (!CopyFile(file, SourcePath, destFolder, Prefix_Global))
                     return false;
               }
               else
               {
                  file.FileExists = false;
                  if (!NotifyMissing(file, sourceFilePath, warn: true))
                     return false;
               }

               // Missing global images are renamed too, so their manifest entries match the name
               // the copy would have produced.
               file.Name = GetTargetFileName(Prefix_Global, file.Name);
            }
         }

         // Reached after both loops, or after the no-images branch.
         if (!Notify("Images copied to staging folder.", PublishEventType.Phase))
            return false;

         return true;
      }



      /// <summary>
      /// Resolves the target folders for the "images" category through the base class overload.
      /// </summary>
      protected override IEnumerable<string>  GetTargetPublishFolders()
         => GetTargetPublishFolders("images");



      private PublishManifest  createManifest(IEnumerable<PublishManifestFileInfo> files_pubSet,
                                              IEnumerable<PublishManifestFileInfo> files_global)
      {
         // The cast again requires an MpcContext; per-set entries are added before global ones,
         // and all entries already carry staged names and their FileExists flags.
         PublishManifest  manifest = ((MpcContext)Context).CreateManifest();

         foreach (PublishManifestFileInfo file in files_pubSet)
            manifest.AddImage(file);
         foreach (PublishManifestFileInfo file in files_global)
            manifest.AddImage(file);

         return manifest;
      }
      #endregion
   }
}
