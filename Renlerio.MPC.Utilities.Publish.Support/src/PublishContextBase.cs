/*
 * Holds the state one publish run shares across its steps: the target site, the source data, the
 * publish sets already on the target, the resolved target info and a root staging folder.
 * GetContext is the entry point. It resolves the target, reads the existing sets when all of them
 * are to be purged, and picks a concrete context by the source data's runtime type. Subclass
 * constructors set TargetInfo and RootStagingFolder, and GetStagingFolder builds subfolders under
 * that root. Target info comes either from reserving an ID through a stored procedure or, for
 * publisher-service targets, from a placeholder with ID -1.
 */
using System;
using System.Collections.Generic;
using Renlerio.MPC.Common.Integration;
using System.IO;
using System.Xml.XPath;
using Renlerio.Common;
using Renlerio.Common.Xml;
using Renlerio.Common.DataAccess;
using System.Data;
using Renlerio.MPC.Utilities.Publish.Support.IdLists;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    /// <summary>
    /// The base constructor stores only its three arguments; TargetInfo and RootStagingFolder are
    /// left for the subclass constructors to set.
    /// </summary>
    internal abstract class PublishContextBase
    {
        private readonly DataSourceBase _sourceData;
        /// <summary>
        /// May be null: GetContext reads the list only for purge-all runs against an online,
        /// non-service target, and TargetOnlyContext always passes null.
        /// </summary>
        private readonly List<PublishSetIdentifier> _publishedIds;

        protected PublishContextBase(TargetSite targetSite, DataSourceBase sourceData, List<PublishSetIdentifier> publishedSetIds)
        {
            this.TargetSite = targetSite;
            this._sourceData = sourceData;
            this._publishedIds = publishedSetIds;
        }

        /// <summary>
        /// PurgeOnlyContext never sets this, and Path.Combine throws on a null first part, so
        /// GetStagingFolder needs a context that assigned a root.
        /// </summary>
        protected string RootStagingFolder { get; set; }

        #region Accessors

        internal TargetSite TargetSite { get; private set; }

        protected DataSourceBase SourceData { get { return this._sourceData; } }
        public PublishSetTargetInfo TargetInfo { get; protected set; }

        public DataMaintOption DataMaintOption { get; set; }

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller that changes it changes the
        /// context's list.
        /// </summary>
        public List<PublishSetIdentifier> GetPublishedSetIds()
        {
            return this._publishedIds;
        }

        #endregion

        /// <summary>
        /// Maps the enum to a fixed subfolder name, joins it to RootStagingFolder and creates the
        /// folder. Directory.CreateDirectory does nothing for an existing folder, so repeated calls
        /// return the same path. Example: a root of stage\abc with Images gives stage\abc\images.
        /// </summary>
        public String GetStagingFolder(NamedStagingFolder namedStagingFolder)
        {
            string path;
            switch (namedStagingFolder)
            {
                // Path.Combine with an empty second part returns the root unchanged, so Root
                // creates and returns the staging folder itself.
                case NamedStagingFolder.Root: path = String.Empty; break;
                case NamedStagingFolder.Tables: path = "tables"; break;
                case NamedStagingFolder.Images: path = "images"; break;
                case NamedStagingFolder.ImageCompositingFiles: path = "imageCompositingFiles"; break;
                case NamedStagingFolder.Templates: path = "templates"; break;
                case NamedStagingFolder.Auth: path = "authTables"; break;
                case NamedStagingFolder.Binaries: path = "binaries"; break;
                case NamedStagingFolder.ServerBinaryFiles: path = "serverBinaryFiles"; break;
                case NamedStagingFolder.Mappings: path = "mappings"; break;

                // Thrown before the try, so an unmapped value surfaces as ArgumentException rather
                // than PublishException.
                default: throw new ArgumentException("Invalid staging path specification: " + namedStagingFolder);
            }

            String tablesDir = this.RootStagingFolder;
            tablesDir = Path.Combine(tablesDir, path);
            try
            { 
                Directory.CreateDirectory(tablesDir);
                return tablesDir;
            }
            catch (Exception e) { throw new PublishException("Unable to create staging folder: " + tablesDir, e); }
        }

        /// <summary>
        /// Reserves a publish set ID on the target database through CP_ReservePublishSet, passing
        /// the GUID and name and reading the new ID from an output parameter. Service targets are
        /// rejected before any call. Any failure inside the call is rethrown as PublishException.
        /// </summary>
        public static PublishSetTargetInfo CreatePublishSetTargetInfo(TargetSite targetSite, Guid pubSetGuid, string pubSetName, string targetDbVersion)
        {
            if(targetSite.UsesPublisherService) { throw new ArgumentException("Not valid for publisher service target sites.", "targetSite"); }
            
            try
            {
                using (var procCmd = new DataCommand("dbo.CP_ReservePublishSet", CommandType.StoredProcedure))
                {
                    procCmd.AddParameter("@PublishSetGUID", DataType.Guid).Value = pubSetGuid;
                    // Left(50) keeps the value within the 50-character NVarChar parameter size.
                    procCmd.AddParameter("@Name", DataType.NVarChar, 50).Value = pubSetName.Left(50);
                    procCmd.AddParameter("@PublishSetID", DataType.Int).Direction = ParameterDirection.Output;
                    procCmd.Credentials = targetSite.CopyDatabaseCredentials();
                    procCmd.CommandTimeout = targetSite.CommandTimeout;
                    Data.Execute(procCmd);

                    // The output parameter holds the ID only after Execute returns; the identifier
                    // built here keeps the untruncated name.
                    int pubSetId = (int) procCmd.Parameters["@PublishSetID"].Value;
                    return new PublishSetTargetInfo(new PublishSetIdentifier(pubSetId, pubSetGuid, pubSetName), targetDbVersion);
                }
            }
            catch(Exception e)
            { throw new PublishException("Failed to reserve the PublishSetID.", e); }
        }

        /// <summary>
        /// Builds target info without any database call; no reservation is made for service
        /// targets, so the ID is -1.
        /// </summary>
        protected static PublishSetTargetInfo CreatePublishSetServiceTargetInfo(Guid pubSetGuid, string pubSetName, string targetDbVersion)
        {
            return new PublishSetTargetInfo(new PublishSetIdentifier(-1, pubSetGuid, pubSetName), targetDbVersion);
        }

        /// <summary>
        /// Resolves the destination site, optionally loads the target's existing sets, and then
        /// returns a context. The choice is purge-only when all sets are purged and there is no
        /// source; otherwise the source type decides. Offline staging runs and publisher-service
        /// targets skip both database steps, so their pubSetIds stays null.
        /// </summary>
        internal static PublishContextBase GetContext(PublishOptions options, TargetSite target, DirectoryProvisioner dirProv)
        {
            if (StageOption.Offline != options.StageOption && !target.UsesPublisherService)
            {
                // Any failure while resolving the destination is rewrapped as PublishException
                // with the same message.
                try { target = target.GetTargetSiteDestination(); }
                catch(Exception e) { throw new PublishException(e.Message, e); }
            }

            // See if this is a purge operation, which doesn't require source data 
            List<PublishSetIdentifier> pubSetIds = null;
            // Only purge-all runs need the list, and only online non-service targets have a
            // database to read it from.
            if (PurgeOption.All == options.PurgeOption && StageOption.Offline != options.StageOption && !target.UsesPublisherService)
            {
                // We need to find the number of published sets for use in calculating UI progress bars
                pubSetIds = GetPublishedSets(target.GetDataConnectionInfo());
            }

            // Purge-only operation
            if (PurgeOption.All == options.PurgeOption && options.SourceData == null)
            { return new PurgeOnlyContext(target, pubSetIds); }

            // The type checks run in this order. A source that is none of the three, including
            // null when not purging all, falls through to TargetOnlyContext.
            var sourceData = options.SourceData;

            var mpcData = sourceData as MpcDatabaseSource;
            if (mpcData != null)
            { return new MpcContext(target, mpcData, options.SeriesList, dirProv, pubSetIds, options.ExcludePublishOptions, options.SelectivePublishOptions); }

            var stagedData = sourceData as StagedDataSource;
            if (stagedData != null)
            { return new StagedContext(target, stagedData, pubSetIds, options.ExcludePublishOptions, options.SelectivePublishOptions); }

            var guidSource = sourceData as GuidDataSource;
            if (guidSource != null)
            { return new GuidContext(target, guidSource, dirProv, pubSetIds); }

            // In absence of any of the above source data, we'll treat this as a target-only operation
            return new TargetOnlyContext(target, dirProv);
        }

        /// <summary>
        /// Turns an MpcContext into a StagedContext that reads from the MpcContext's root staging
        /// folder and keeps its target and published set list; any other context gives null. The
        /// StagedContext constructor requires PublishManifest.xml in that folder, and for
        /// non-service targets it reserves a set ID.
        /// </summary>
        internal static StagedContext ConvertToStagedContext(PublishContextBase context, PublishOptions options)
        {
            var mpcContext = context as MpcContext;
            StagedContext stagedCtx = null;
            if (mpcContext != null)
            {
                var rootPath = mpcContext.GetStagingFolder(NamedStagingFolder.Root);
                var sets = mpcContext.GetPublishedSetIds();
                // Fills the list when purging all but GetContext left it null, as happens after an
                // offline staging pass.
                if(PurgeOption.All == options.PurgeOption && null == sets) { sets = GetPublishedSets(mpcContext.TargetSite.GetDataConnectionInfo()); }
                
                // Create a new PublishContext for the staged data
                stagedCtx = new StagedContext(mpcContext.TargetSite, new StagedDataSource(rootPath), sets, 
                    options.ExcludePublishOptions, options.SelectivePublishOptions);
            }

            return stagedCtx;
        }

        /// <summary>
        /// Reads every row of CT_PublishSet into identifiers using the given credentials and
        /// timeout; an empty table gives an empty list, not null.
        /// </summary>
        public static List<PublishSetIdentifier> GetPublishedSets(DataConnectionInfo targetDbCreds)
        {
            // We need to find the number of published sets for use in calculating UI progress bars
            var list = new List<PublishSetIdentifier>();
            using (var commands = new DataCommand("SELECT PublishSetID, PublishSetGUID, [Name] FROM CT_PublishSet", CommandType.Text))
            {
                commands.Credentials = targetDbCreds.DatabaseCredentials;
                commands.CommandTimeout = targetDbCreds.CommandTimeout;
                using (var existingPubSets = Data.GetDataReader(commands))
                {
                    while (existingPubSets.Read())
                    { list.Add(new PublishSetIdentifier(existingPubSets.GetInt32(0), existingPubSets.GetGuid(1), existingPubSets.GetString(2))); }
                }
            }

            return list;
        }
    }
}
