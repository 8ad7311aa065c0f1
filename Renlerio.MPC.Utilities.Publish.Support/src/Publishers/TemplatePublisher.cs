/*
 * Gathers the .ascx templates for a catalog publish, copies them into a staging folder, then
 * copies the staged files into each target "controls" folder, and can delete published templates
 * again. OnStageData must run first: it works out SourcePath, runs OleDb queries to build a
 * page-set list and a global list of file names, stages both lists and wraps them in a
 * PublishManifest. OnPublish then copies from the staging folder, using the renamed entries in
 * that manifest. Every phase reports through Notify; a false result sets Status to Cancelled, and
 * an exception sets Failed and is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.IO;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers
{
    /// <summary>
    /// Publisher for user-control templates; the base class supplies Notify, CopyFile, target
    /// naming and the staging and target folder lookups used here.
    /// </summary>
    internal sealed class TemplatePublisher : FilePublisherBase
    {
        #region Constructors

        internal TemplatePublisher( PublishContextBase context, Verbosity maxEventVerbosity ) :
                base( context, maxEventVerbosity )
        {
        }

        #endregion

        #region Fields

        /// <summary>
        /// Subfolder passed to the base GetTargetPublishFolders, so every publish, unpublish and
        /// purge works under each target's "controls" folder.
        /// </summary>
        private const string DestTemplateSubdir = "controls";
        /// <summary>
        /// Wildcard for template files; OnUnpublish puts TargetFilePrefix and "_" in front of it,
        /// and OnPurge puts a publish-set GUID in front of it with no separator.
        /// </summary>
        private const string TemplateFileSpec = "*.ascx";

        #endregion

        #region Properties: Public

        public override string FriendlyName
        {
            get {
                return "TemplatePublisher";
            }
        }

        #endregion

        #region Methods: Protected

        /// <summary>
        /// Stages templates and returns the manifest for OnPublish, or null when cancelled. Steps
        /// run in order: resolve SourcePath, build the file lists, stage them, then build the
        /// manifest.
        /// </summary>
        protected override PublishManifest OnStageData()
        {
            Status = PublisherStatus.Running;
            CurActionInProgress = CurActionInProgress_Staging;
            CurActionDone = CurActionDone_Staging;

            try {
                MpcContext pubContext = (MpcContext) Context;
                NotifyTask( PublishTaskEvent.Staging );

                // Notify returning false means the user cancelled; the goto skips the remaining
                // steps and returns null with Status Cancelled.
                if( !Notify( "Template staging started.", PublishEventType.Phase ) )
                    goto Cancelled;

                // NOTE: Assume for now that SourcePath would be equal to the directory part (sans filename) of GetAccessDbFilePath()
                SourcePath = GetTemplateDir( pubContext );

                // GetTemplateDir returns null only when neither TemplatePath nor the Access
                // database path is set.
                if( SourcePath == null )
                    throw new PublishException( "Template Directory cannot be determined." );

                if( !Directory.Exists( SourcePath ) )
                    throw new PublishException( string.Format( "Template directory \"{0}\" does not exist or is inaccessible.", SourcePath ) );

                List<PublishManifestFileInfo> fileList = new List<PublishManifestFileInfo>();
                GlobalFileListContext globalFilesContext = new GlobalFileListContext();
                // Passing false also fills globalFilesContext. stageTemplates throws if that
                // global list is empty.
                getTemplateLists( pubContext, fileList, globalFilesContext, false );

                PublishManifest manifest = null;

                // The && short-circuits, so the completion notice is sent only after staging
                // succeeds. If staging fails or either call is cancelled, manifest stays null and
                // control falls through to Cancelled.
                if( stageTemplates( fileList, globalFilesContext.FileList ) &&
                        Notify( "Template staging completed.", PublishEventType.Phase, string.Empty ) ) {
                    manifest = createManifest( fileList, globalFilesContext.FileList );
                    NotifyTask( PublishTaskEvent.StagingCompleted );
                }

                if( manifest != null ) {
                    Status = PublisherStatus.Successful;
                    return manifest;
                }

                // Reached by the gotos and also by falling through when manifest is null.
                Cancelled:
                    Status = PublisherStatus.Cancelled;
                    return null;
            } catch( Exception ) {
                Status = PublisherStatus.Failed;
                throw;
            }
        }

        /// <summary>
        /// Uses TemplatePath when it is set. Otherwise it uses the folder of the Access database
        /// file: for a database at X\cat.mdb it returns X. If neither is available it returns null.
        /// </summary>
        internal static string GetTemplateDir( MpcContext pubContext )
        {
            string templateDir = pubContext.TemplatePath;

            if( string.IsNullOrEmpty( templateDir ) ) {
                templateDir = pubContext.ExtractAccessDbFilePath();
                templateDir = string.IsNullOrEmpty( templateDir ) ? null : Path.GetDirectoryName( templateDir );
            }

            return templateDir;
        }

        /// <summary>
        /// Appends template file names to files_pubSet, one query at a time. Each query builds
        /// names as a prefix, "_", a column value and ".ascx", and category, model and option
        /// queries filter by SeriesID unless SeriesList.IsAll. DISTINCT and UNION remove duplicates
        /// only within one query, so a name returned by two queries is added twice. The
        /// option-section query adds both "Option_X.ascx" and "Option_X_None.ascx". When
        /// categoryOnly is false, global templates also go into globalFilesContext.
        /// </summary>
        private static void getTemplateLists( MpcContext pubContext, List<PublishManifestFileInfo> files_pubSet,
                GlobalFileListContext globalFilesContext, bool categoryOnly )
        {
            // Result cols: ROW: (.*)Template

            // local vars
            VoidDataReaderCallback<List<PublishManifestFileInfo>> drc_addFiles_pubSet;
            // Reads rows of (setting name, template name) into GlobalFileListContext.FileList. It
            // needs PrefixMap to be assigned first.
            VoidDataReaderCallback<GlobalFileListContext> drc_readConsumedGlobalTemplates;

            // supplementary set definitions
            drc_addFiles_pubSet = ( dr, list ) => {
                // Only the first column is read, so each query above must return the complete file
                // name in column 0.
                while( dr.Read() )
                    list.Add( new PublishManifestFileInfo( dr.GetString( 0 ), true ) );
            };

            // global templates: target name is the mapped prefix plus the template file name
            drc_readConsumedGlobalTemplates = ( dr, context ) => {
                while( dr.Read() ) {
                    string settingName = dr.GetString( 0 );
                    // Example: the row ("LineItemTemplate", "Basic") gives templateFileName
                    // "Basic.ascx", and the PrefixMap entry "LineItem" gives the target name
                    // "LineItem_Basic.ascx".
                    string templateFileName = dr.GetString( 1 ) + ".ascx";
                    string targetFileName = context.PrefixMap.Lookup( settingName ) + "_" + templateFileName;
                    // Stores both the mapped target name and the source file name. The staging
                    // loop checks and copies the entry by its current Name.
                    context.FileList.Add( new PublishManifestFileInfo( targetFileName, templateFileName, true ) );
                }
            };

            // I. Catalog rows
            using( OleDbCommand md = new OleDbCommand(
                        string.Format( "SELECT DISTINCT '{0}_'+c.{1}+'.ascx' FROM CT_Category c INNER JOIN CT_SeriesCat x ON x.CatID = c.CatID {2}",
                            "Category", "Template", pubContext.SeriesList.IsAll ? string.Empty :
                                string.Format( "WHERE {0}", pubContext.SeriesList.GetList().CreateSqlInClause( "SeriesID" ) )
                        ) ) )
            {
                // Example: a category whose Template column is "Grid" gives "Category_Grid.ascx".
                // Because of the INNER JOIN, only categories linked to a series through
                // CT_SeriesCat are included.
                pubContext.QueryEngine.GetData( md, files_pubSet, drc_addFiles_pubSet );
            }

            // Both callers shown pass false, so the queries below always run from them.
            if( !categoryOnly ) {
                // II. Dependent templates
                using( OleDbCommand md = new OleDbCommand(
                            // Series, options, ext. configs (First)
                            string.Format( "SELECT DISTINCT '{0}_'+{1}+'.ascx' FROM CT_PublishSetInfo {2} AND {1} IS NOT NULL",
                                "Series", "SeriesTemplate", string.Format( "WHERE PublishSetID = {0}", 0 ) ) + " UNION " +
                            string.Format( "SELECT DISTINCT '{0}_'+{1}+'.ascx' FROM CT_PublishSetInfo {2} AND {1} IS NOT NULL",
                                "Option", "SeriesOptionTemplate", string.Format( "WHERE PublishSetID = {0}", 0 ) ) + " UNION " +
                            string.Format( "SELECT DISTINCT '{0}_'+{1}+'.ascx' FROM CT_PublishSetInfo {2} AND {1} IS NOT NULL",
                                "ConfigScreen", "ConfigScreenTemplate", string.Format( "WHERE PublishSetID = {0}", 0 ) )
                        ) )
                {
                    // The three SELECTs read publish set 0 only. Each one skips NULL columns,
                    // because a NULL concatenated into the name would yield a NULL row instead of
                    // a file name.
                    pubContext.QueryEngine.GetData( md, files_pubSet, drc_addFiles_pubSet );
                }

                // IIa. Models
                using( OleDbCommand md = new OleDbCommand(
                            // Series or model is fine as far as the WHERE clause is concerned. They are equal in terms of instances here.
                            string.Format( "SELECT DISTINCT '{0}_'+{1}+'.ascx' FROM CT_Series {2}", "Model", "ModelTemplate",
                                pubContext.SeriesList.IsAll ? string.Empty : string.Format( "WHERE {0}", pubContext.SeriesList.GetList().CreateSqlInClause( "SeriesID" ) ) )
                        ) )
                {
                    // Example: ModelTemplate "Std" gives "Model_Std.ascx". This query does not
                    // filter out NULL columns.
                    pubContext.QueryEngine.GetData( md, files_pubSet, drc_addFiles_pubSet );
                }

                // III. Page section templates
                using( OleDbCommand readAllSectionFileNamesQuery = new OleDbCommand(
                           // Category
                            string.Format( "SELECT DISTINCT '{0}_'+c.{1}+'.ascx' FROM CT_Category c INNER JOIN CT_SeriesCat x ON x.CatID = c.CatID {2} UNION " +
                                "SELECT DISTINCT '{0}_'+c.{1}+'_None.ascx' FROM CT_Category c INNER JOIN CT_SeriesCat x ON x.CatID = c.CatID {2}", "Option", "OptionTemplate",
                                    pubContext.SeriesList.IsAll ? string.Empty : string.Format( "WHERE {0}", pubContext.SeriesList.GetList().CreateSqlInClause( "SeriesID" ) ) ) + " UNION " +
                            // Series and models
                            string.Format( "SELECT DISTINCT '{0}_'+{1}+'.ascx' FROM CT_Series {2} UNION " +
                                "SELECT DISTINCT '{0}_'+{1}+'_None.ascx' FROM CT_Series {2}", "Option", "ModelOptionTemplate",
                                    pubContext.SeriesList.IsAll ? string.Empty : string.Format( "WHERE {0}", pubContext.SeriesList.GetList().CreateSqlInClause( "SeriesID" ) ) )
                        ) )
                {
                    // Result cols: ROW: (.*)Template & (.*)Template_None
                    pubContext.QueryEngine.GetData( readAllSectionFileNamesQuery, files_pubSet, drc_addFiles_pubSet );
                }

                // IV1. Global templates (Result cols: ROW: <web setting name>, <template name sans the '.ascx' extension>)
                // NOTE: Specified templates are not correlated with targetted series (unlike page section templates)
                const string readGlobalTemplatesQuery = "SELECT DISTINCT [Name], Setting FROM CT_WebSettings WHERE RIGHT([Name], 8) = 'Template'";

                // The map must be in place before the next query, because
                // drc_readConsumedGlobalTemplates looks up every row's prefix in it.
                globalFilesContext.PrefixMap = getGlobalTemplatePrefixMap();

                // Result cols: ROW: <web setting name>, <template name sans the '.ascx' extension>
                // read the prefix map to form the target file name prefix relative to the field name (sans the 'Template' suffix) found in the DB
                using( OleDbCommand readConsumedGlobalTemplatesQuery = new OleDbCommand( readGlobalTemplatesQuery ) ) {
                    // Picks every web setting whose name ends in "Template"; RIGHT(..., 8) is the
                    // length of that word. Unlike the section queries, this one is not restricted
                    // to the selected series.
                    pubContext.QueryEngine.GetData( readConsumedGlobalTemplatesQuery, globalFilesContext, drc_readConsumedGlobalTemplates );
                }
            }
        }

        /// <summary>
        /// Runs the same full gathering as staging, including global templates, without copying
        /// anything.
        /// </summary>
        internal static void GetAllPageSectionTemplates( MpcContext pubContext, List<PublishManifestFileInfo> files,
                GlobalFileListContext globalFilesContext )
        {
            getTemplateLists( pubContext, files, globalFilesContext, false );
        }

        // NOTE: Assume for now that DestPath will always be valid (e.g., already created) if publishing needed
        protected override void OnPublish( PublishManifest manifest )
        {
            // Copies the staged templates to every target folder. It expects a manifest from
            // OnStageData whose entries already carry target names.
            Status = PublisherStatus.Running;
            CurActionInProgress = CurActionInProgress_Publishing;
            CurActionDone = CurActionDone_Publishing;

            try {
                // A null manifest throws here; the catch below then sets Failed and rethrows the
                // exception.
                if( manifest == null )
                    throw new ArgumentNullException( "manifest", "You must supply a PublishManifest to publish templates." );

                NotifyTask( PublishTaskEvent.Publishing );

                if( !Notify( "Template publishing started.", PublishEventType.Phase ) )
                    goto Cancelled;

                if( !Notify( "Copying templates to publishing folder.", PublishEventType.Phase ) )
                    goto Cancelled;

                // With no templates, publishTemplates is skipped and only a notice is sent, so
                // target folders are not created.
                if( manifest.TemplateCount == 0 ) {
                    if( !Notify( "No templates to publish.", PublishEventType.Phase ) )
                        goto Cancelled;
                } else if( !publishTemplates( manifest ) )
                    goto Cancelled;

                if( !Notify( "Templates copied to publishing folder.", PublishEventType.Phase, string.Empty ) )
                    goto Cancelled;

                if( !Notify( "Template publishing completed.", PublishEventType.Phase ) )
                    goto Cancelled;

                NotifyTask( PublishTaskEvent.PublishingCompleted );
                Status = PublisherStatus.Successful;
                return;

                // The return above means this label is reached only through a goto.
                Cancelled:
                    Status = PublisherStatus.Cancelled;
            } catch( Exception ) {
                Status = PublisherStatus.Failed;
                throw;
            }
        }

        /// <summary>
        /// Reads from the staging folder, not SourcePath. It returns false on the first
        /// cancellation, even part-way through a folder. Files copied to earlier folders stay in
        /// place.
        /// </summary>
        private bool publishTemplates( PublishManifest manifest )
        {
            string sourcePath = Context.GetStagingFolder( NamedStagingFolder.Templates );

            foreach( string destPath in GetTargetPublishFolders() ) {
                // The counter restarts for each target folder, so progress runs from 1 to
                // TemplateCount once per folder.
                int iter = 0;
                int maxIter = manifest.TemplateCount;

                if( !Directory.Exists( destPath ) ) {
                    // A missing target folder is created before any copy is attempted.
                    Directory.CreateDirectory( destPath );

                    if( !Notify( "Creating target template folder: " + destPath ) )
                        return false;
                }

                foreach( PublishManifestFileInfo file in manifest.EnumTemplates() ) {
                    iter++;

                    // A false result here, or from CopyFile or NotifyMissing, stops publishing.
                    if( !NotifyInProgressAction( file, sourcePath, iter, maxIter ) )
                        return false;

                    // FileExists was set to false during staging for sources that were not found.
                    // Those entries are only reported here, never copied.
                    if( file.FileExists ) {
                        if( !CopyFile( file, sourcePath, destPath, false ) )
                            return false;
                    }
                    else {
                        // file.Name is the target name given during staging, so this path points
                        // into the staging folder under that name.
                        string missingFilePath = Path.Combine( sourcePath, file.Name );

                        // Missing "_None.ascx" variants are reported with false and all others
                        // with true, matching the staging rule that _None files may be ignored.
                        if( file.Name.EndsWith( "_None.ascx", StringComparison.InvariantCultureIgnoreCase ) ) {
                            if( !NotifyMissing( file, missingFilePath, false ) )
                                return false;
                        }
                        else {
                            if( !NotifyMissing( file, missingFilePath, true ) )
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Removes this publisher's files from each target folder. A file is removed when its name
        /// matches TargetFilePrefix, "_" and any .ascx name. A missing folder is reported as a
        /// warning and does not stop the loop.
        /// </summary>
        protected override void OnUnpublish( IsAlsoPublishing isAlsoPublishing )
        {
            Status = PublisherStatus.Running;

            try {
                NotifyTask( PublishTaskEvent.Unpublishing );

                // The 0-of-1 and 1-of-1 values on the start and end notices give a two-step
                // progress range for the whole unpublish.
                if( !Notify( "Template unpublishing started.", PublishEventType.Phase, 0, 1 ) )
                    goto Cancelled;

                foreach( string destPath in GetTargetPublishFolders() ) {
                    if( !Notify( "Deleting template files from: " + destPath ) )
                        goto Cancelled;

                    if( Directory.Exists( destPath ) ) {
                        // Example: if TargetFilePrefix formats as P, the pattern is "P_*.ascx".
                        DirectoryExt.DeleteFiles( destPath,
                                string.Format( "{0}_{1}", TargetFilePrefix, TemplateFileSpec ), false );

                        if( !Notify( "Template files deleted from: " + destPath ) )
                            goto Cancelled;
                    }
                    else {
                        if( !Notify( string.Format( "Template directory \"{0}\" does not exist or is inaccessible.",
                                    destPath ), PublishEventType.Warning ) )
                            goto Cancelled;
                    }
                }

                if( !Notify( "Template unpublishing completed.", PublishEventType.Phase, 1, 1 ) )
                    goto Cancelled;

                NotifyTask( PublishTaskEvent.UnpublishingCompleted );
                Status = PublisherStatus.Successful;
                return;

                Cancelled:
                    Status = PublisherStatus.Cancelled;
            } catch( Exception ) {
                Status = PublisherStatus.Failed;
                throw;
            }
        }

        /// <summary>
        /// Deletes templates for every published set, then the global templates once nothing else
        /// is left. It reports through the same Unpublishing task events as OnUnpublish.
        /// </summary>
        protected override void OnPurge( IsAlsoPublishing isAlsoPublishing )
        {
            Status = PublisherStatus.Running;

            try {
                NotifyTask( PublishTaskEvent.Unpublishing );

                if( !Notify( "Template purging started.", PublishEventType.Phase, 0, 1 ) )
                    goto Cancelled;

                foreach( string destPath in GetTargetPublishFolders() ) {
                    if( !Notify( "Deleting all template files from: " + destPath ) )
                        goto Cancelled;

                    if( Directory.Exists( destPath ) ) {
                        // Example: for a set whose GUID formats as G, this deletes files matching
                        // "G*.ascx" in the folder.
                        foreach( Renlerio.Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier id in Context.GetPublishedSetIds() )
                            DirectoryExt.DeleteFiles( destPath, id.PublishSetGuid + TemplateFileSpec, false );

                        // Shared global files are counted after the per-set files are gone.
                        // Example: with 4 .ascx files left, all 4 of them Global, the counts match
                        // and the globals are deleted; if a 5th non-global file remains, they are
                        // kept.
                        int globFileCount = Directory.GetFiles( destPath, "Global*.ascx" ).Length;

                        // Delete the global templates once no other templates remain
                        if( Directory.GetFiles( destPath, TemplateFileSpec ).Length == globFileCount )
                            DirectoryExt.DeleteFiles( destPath, "Global*.ascx", false );

                        if( !Notify( "Template files deleted from: " + destPath ) )
                            goto Cancelled;
                    }
                    else {
                        if( !Notify( string.Format( "Template directory \"{0}\" does not exist or is inaccessible.",
                                    destPath ), PublishEventType.Warning ) )
                            goto Cancelled;
                    }
                }

                if( !Notify( "Template purging completed.", PublishEventType.Phase, 1, 1 ) )
                    goto Cancelled;

                NotifyTask( PublishTaskEvent.UnpublishingCompleted );
                Status = PublisherStatus.Successful;
                return;

                Cancelled:
                    Status = PublisherStatus.Cancelled;
            } catch( Exception ) {
                Status = PublisherStatus.Failed;
                throw;
            }
        }

        #endregion

        #region Methods: Private

        /// <summary>
        /// Maps a web setting name to a target file prefix. Only these four names are mapped here.
        /// Example: "CustModelSelTemplate" becomes "CustomModelSelector", so its file is staged as
        /// "CustomModelSelector_&lt;name&gt;.ascx".
        /// </summary>
        private static SimpleLookup getGlobalTemplatePrefixMap()
        {
            SimpleLookup prefixMap = new SimpleLookup();

            // Templates with mismatched names from the data type registry (manual maintenance)
            prefixMap.Add( "CustModelSelTemplate", "CustomModelSelector" );
            prefixMap.Add( "LineItemOptTemplate", "LineItemOption" );
            prefixMap.Add( "LineItemTemplate", "LineItem" );
            prefixMap.Add( "ConfigScreenTemplate", "ConfigScreen" );

            return prefixMap;
        }

        /// <summary>
        /// Copies both lists from SourcePath into the staging folder and renames each entry to its
        /// target name, so createManifest records target names. It returns false on cancellation
        /// and throws if the global list is empty.
        /// </summary>
        private bool stageTemplates( List<PublishManifestFileInfo> files_pubSet, List<PublishManifestFileInfo> files_global )
        {
            // PART 0. Clear staging folder
            string stagePath = Context.GetStagingFolder( NamedStagingFolder.Templates );

            if( !Notify( "Clearing template staging folder.", PublishEventType.Phase ) )
                return false;

            // The staging folder is emptied first; publishTemplates later copies from this same
            // folder.
            DirectoryExt.Clear( stagePath );

            if( !Notify( "Template staging folder cleared.", PublishEventType.Phase ) )
                return false;

            // Part I. Stage files, preparing them to be published
            if( !Notify( "Copying templates to staging folder.", PublishEventType.Phase ) )
                return false;

            // Part IIa. Global templates (must not have been empty)
            if( files_global.Count == 0 )
                throw new PublishException( "Global templates not set." );

            // Part IIb. Resolve template file names and copy: page section templates, global
            if( files_pubSet.Count == 0 && files_global.Count == 0 ) {
                // Reached only when both lists are empty.
                if( !Notify( "No templates to stage.", PublishEventType.Phase ) )
                    return false;
            } else {
                int iter = 0;
                // Page-set files are numbered first, then global files. Example: with 10 page-set
                // files and 3 globals, the globals are reported as 11 to 13 of 13.
                int maxIter = files_pubSet.Count + files_global.Count;

                foreach( PublishManifestFileInfo file in files_pubSet ) {
                    iter++;

                    // A cancellation here stops staging.
                    if( !NotifyInProgressAction( file, SourcePath, iter, maxIter ) )
                        return false;

                    string missingFilePath = Path.Combine( SourcePath, file.Name );

                    // The source is checked before copying. A missing file is kept in the list
                    // with FileExists set to false, so it still reaches the manifest and is
                    // reported again at publish time.
                    if( File.Exists( missingFilePath ) ) {
                        if( !CopyFile( file, SourcePath, stagePath, true ) )
                            return false;
                    } else {
                        file.FileExists = false;

                        // Allow app to ignore _None missing files
                        if( missingFilePath.EndsWith( "_None.ascx", StringComparison.InvariantCultureIgnoreCase ) ) {
                            if( !NotifyMissing( file, missingFilePath, false ) )
                                return false;
                        }
                        else {
                            if( !NotifyMissing( file, missingFilePath, true ) )
                                return false;
                        }
                    }

                    // Renaming happens after the copy or missing check, because those steps need
                    // the source name. From here on, the entry holds the name the file has in
                    // staging and in the targets.
                    file.Name = GetTargetFileName( file.Name );

                }

                foreach( PublishManifestFileInfo file in files_global ) {
                    iter++;

                    if( !NotifyInProgressAction( file, SourcePath, iter, maxIter ) )
                        return false;

                    string missingFilePath = Path.Combine( SourcePath, file.Name );

                    if( File.Exists( missingFilePath ) ) {
                        // Globals are copied with Prefix_Global rather than the page-set flag, so
                        // their staged names differ from page-set templates. The rename below uses
                        // the same prefix to keep the entry in step.
                        if( !CopyFile( file, SourcePath, stagePath, Prefix_Global ) )
                            return false;
                    } else {
                        file.FileExists = false;

                        // Global template (not _None) missing?
                        if( !NotifyMissing( file, missingFilePath, true ) )
                            return false;
                    }

                    // Keeps the manifest name consistent with the prefixed copy made by CopyFile
                    // above.
                    file.Name = GetTargetFileName( Prefix_Global, file.Name );
                }
            }

            if( !Notify( "Templates copied to staging folder.", PublishEventType.Phase ) )
                return false;

            return true;
        }

        /// <summary>
        /// Page-set templates are added before globals, so manifest enumeration, and therefore
        /// publish order and progress numbering, follows that order.
        /// </summary>
        private PublishManifest createManifest( IEnumerable<PublishManifestFileInfo> files_pubSet, IEnumerable<PublishManifestFileInfo> files_global )
        {
            PublishManifest manifest = ( (MpcContext) Context ).CreateManifest();

            // Add to manifest
            foreach( PublishManifestFileInfo file in files_pubSet )
                manifest.AddTemplate( file );

            foreach( PublishManifestFileInfo file in files_global )
                manifest.AddTemplate( file );

            return manifest;
        }

        /// <summary>
        /// Every target root resolved by the base class is narrowed to its "controls" subfolder for
        /// publish, unpublish and purge.
        /// </summary>
        protected override IEnumerable<string> GetTargetPublishFolders()
        {
            return GetTargetPublishFolders( DestTemplateSubdir );
        }

        #endregion
    }
}
