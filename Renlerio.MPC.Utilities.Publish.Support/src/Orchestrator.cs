/*
 * Drives publish, unpublish and data maintenance runs against a target site. It turns the options
 * into a set of publisher step managers and steps them through staging, archiving and deployment.
 * Each public entry point resets the shared cancel flag and a query cache, then builds a publish
 * context inside a DirectoryProvisioner scope and hands it to an implementation method. That
 * method either sends an archive or request to the Publisher Service, or works on the target
 * directly inside a maintenance-mode scope. Progress, warnings and errors go out through the
 * OrchestratorFeedback event, and a handler can stop the run by setting Cancel on the event args.
 * Failures are reported as errors, mark the run cancelled and are rethrown, after which relayed
 * publisher events are answered with a cancel.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.IO;
using Renlerio.Common.Xml;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Utilities.Publish.Support.Publishers;
using Renlerio.MPC.WinApps.Common.Services;
using Renlerio.MPC.WinApps.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.MPC.Utilities.Publish.Support
{
	/// <summary>
	/// Runs share this instance's cancel flag, which each run resets in preInit, so two runs
	/// overlapping on one instance would see each other's cancellations.
	/// </summary>
	public sealed class Orchestrator
	{
        public const int MaxInsertBatchSize = 255;

		public Orchestrator()
		{
		}

		/// <summary>
		/// Single channel for orchestrator messages and for relayed publisher events. A handler can
		/// set Cancel on a message event to end the run as Interrupted, and a handler that throws
		/// while relaying publisher feedback is treated as a failure that cancels the run.
		/// </summary>
		public event EventHandler<PublishEventArgs> OrchestratorFeedback;

		/// <summary>
		/// Copied onto the args of message, error and relayed publisher events so handlers can
		/// match events to the caller's state; task events from notifyTask don't carry it.
		/// </summary>
		public object EventState { get; set; }

		/// <summary>
		/// Set by abortOperation and read by publisherFeedback, which can run on other threads, so
		/// every read and write goes through _cancelSyncObj. preInit sets it back to false at the
		/// start of each run.
		/// </summary>
		private bool Cancel
		{
			get
			{
                lock (_cancelSyncObj)
				{
					return _cancel;
				}
			}
			set
			{
                lock (_cancelSyncObj)
				{
					_cancel = value;
				}
			}
		}

		/// <summary>
		/// Announces the run, resets state, builds the context from options and target, then runs
		/// publishImpl. Returns Interrupted when a handler cancels during setup, while a null
		/// context throws ArgumentException instead of returning a result.
		/// </summary>
		public OrchestratorResult Publish(TargetSite target, PublishOptions options)
        {
            if (notify("Initializing.", PublishEventType.Phase) == false)
            {
                return OrchestratorResult.Interrupted;
            }

            // prepare for next run
            if (preInit() == false)
            {
                return OrchestratorResult.Interrupted;
            }

            // The provisioner passed to GetContext is disposed only after the implementation
            // returns or throws, so the context can use it for the whole run.
            using (var provisioner = new DirectoryProvisioner())
            {
                PublishContextBase context;
                try
                {
                    context = PublishContextBase.GetContext(options, target, provisioner);
                }
                catch (Exception err)
                {
                    // Reports the error to handlers and sets the cancel flag, then rethrows the
                    // original exception with its stack intact.
                    abortOperation("Publish initialization failed.", err);
                    throw;
                }

                // GetContext can return null without throwing. That case is thrown as a bad
                // argument rather than passed through abortOperation, so the cancel flag stays
                // clear.
                if (context == null)
                {
                    throw new ArgumentException("Invalid data source specification for Orchestrator.Publish().");
                }

                return this.publishImpl(context, options);
            }
        }

        /// <summary>
        /// Same setup as Publish; only the messages and the final call to unpublishImpl differ.
        /// </summary>
        public OrchestratorResult Unpublish(TargetSite target, PublishOptions options)
        {
            if (notify("Initializing.", PublishEventType.Phase) == false)
            {
                return OrchestratorResult.Interrupted;
            }

            if (preInit() == false)
            {
                return OrchestratorResult.Interrupted;
            }

            using (var provisioner = new DirectoryProvisioner())
            {
                PublishContextBase context;
                try
                {
                    context = PublishContextBase.GetContext(options, target, provisioner);
                }
                catch (Exception err)
                {
                    abortOperation("Unpublish initialization failed.", err);
                    throw;
                }

                if (context == null)
                {
                    throw new ArgumentException("Invalid data source specification for Orchestrator.Unpublish().");
                }

                return this.unpublishImpl(context, options);
            }
        }

        /// <summary>
        /// Same setup as Publish, except the maintenance flags are stored on the context before
        /// dataMaintImpl runs.
        /// </summary>
        public OrchestratorResult DataMaintenance(TargetSite target, PublishOptions options, DataMaintOption dataMaintOption)
        {
            if (notify("Initializing.", PublishEventType.Phase) == false)
            {
                return OrchestratorResult.Interrupted;
            }

            if (preInit() == false)
            {
                return OrchestratorResult.Interrupted;
            }

            using (var provisioner = new DirectoryProvisioner())
            {
                PublishContextBase context;
                try
                {
                    context = PublishContextBase.GetContext(options, target, provisioner);
                }
                catch (Exception err)
                {
                    abortOperation("Data maintenance initialization failed.", err);
                    throw;
                }

                if (context == null)
                {
                    throw new ArgumentException("Invalid data source specification for Orchestrator.DataMaintenance().");
                }
                // Must be set before dataMaintImpl, because dataMaintToService reads the Compile
                // and Optimize flags from the context rather than from a parameter.
                context.DataMaintOption = dataMaintOption;

                return this.dataMaintImpl(context, options);
            }
        }

        /// <summary>
        /// Clears any cancellation left by an earlier run on this instance. Without it, a run after
        /// a failure would have every publisher event answered with cancel. Returns false only when
        /// a handler cancels the cache message.
        /// </summary>
        private bool preInit()
        {
            Cancel = false;
            // clear runtime cache
            if (notify("Clearing temporary cache.", PublishEventType.Phase) == false)
            {
                return false;
            }
            MasterCategoryExtensionQueryCache.ReinitCompileTimeCache();
            return true;
        }

        /// <summary>
        /// Order of work: validate the target, check prepublishability for deploying runs, stage
        /// and archive (MPC contexts only), then deploy through the Publisher Service or directly.
        /// Stage-only options stop after staging and archiving. A handler or publisher cancel
        /// returns Interrupted, and exceptions are reported, mark the run cancelled and are
        /// rethrown.
        /// </summary>
        private OrchestratorResult publishImpl(PublishContextBase context, PublishOptions options)
		{
			try
			{
                // Read once and reused by publishDirectly for purging old archives and copying the
                // new one to each path.
                IList<string> targetPaths = context.TargetSite.GetRenlerioWebConfiguratorPaths();
                // Builds one step manager per included content type. PublishInclude.None throws
                // ArgumentException, which the catch below reports as a publish failure.
                ManagerCollection managers = getPublishManagers(context, options);
                string archiveFilePath = null;
				
                if(context.TargetSite != null)
                {
                    string reason;
                    // A failed validation becomes a PublishException carrying the site's reason
                    // text.
                    if(context.TargetSite.Validate(out reason) != TargetSite.ValidateResult.Success)
                    {
                        throw new PublishException(reason);
                    }

                    // Applied before staging so the integration holds the site's proxy credential
                    // from the start of the run. checkTargetAvailability applies it again after
                    // the integration reloads its settings.
                    updateProxyAuthenticationInfo(context.TargetSite);
                }

                // Only runs that will deploy check prepublishability; stage-only options skip this
                // check.
                if (options.StageOption == StageOption.FullPublish || options.StageOption == StageOption.FullPublishAndArchive)
                {
                    // verify all publishers are ready to publish before we begin
                    if (managers.Simul_CheckPrepublishability() != PublisherStatus.Successful)
                    {
                        return OrchestratorResult.Interrupted;
                    }
                }

                #region Stage Data & Auth/Archive
                // 1. stage the publish data
                // 2. archive the staged data to a compressed file
                // 3. (optional) preserve archive file
                
                if(context is MpcContext)
                {
                    // prepare data, including pre-compilation, and images in staged directory
                    if (PublishUtil.CanShowEvent(Verbosity.Verbose, options.Verbosity))
                    {
                        if (notify("Checking pre-stage conditions.", PublishEventType.Phase) == false)
                        {
                            return OrchestratorResult.Interrupted;
                        }
                    }
                    // Stageability is checked for all managers before StageData runs, so a failing
                    // check stops the run before any staging begins.
                    if (managers.Simul_CheckStageability() != PublisherStatus.Successful)
                    {
                        return OrchestratorResult.Interrupted;
                    }
                    if (managers.Simul_StageData() != PublisherStatus.Successful)
                    {
                        return OrchestratorResult.Interrupted;
                    }

                    // archive the successfully staged data
                    if (PublishUtil.CanShowEvent(Verbosity.Verbose, options.Verbosity))
                    {
                        if (notify("Archiving staged data.", PublishEventType.Phase) == false)
                        {
                            return OrchestratorResult.Interrupted;
                        }
                    }
                    // The returned path is reused for retention, for the service upload and for
                    // the target copy, so a run that stages here needs no later search for the
                    // file.
                    archiveFilePath = managers.CreateArchive();

                    // keep a copy of the archive file, if desired
                    if (options.StageOption == StageOption.FullPublishAndArchive ||
                        options.StageOption == StageOption.StageAndArchive)
                    {
                        // archive retention
                        if (keepArchive(archiveFilePath) == false)
                        {
                            return OrchestratorResult.Interrupted;
                        }
                    }

                    if (PublishUtil.CanShowEvent(Verbosity.Verbose, options.Verbosity))
                    {
                        if (notify("Archived staged data.") == false)
                        {
                            return OrchestratorResult.Interrupted;
                        }
                    }
                }
                #endregion

                #region Publish/Commit
                // if full publish option, deploy the staged data to the web folder
                if (options.StageOption == StageOption.FullPublish || options.StageOption == StageOption.FullPublishAndArchive)
                { // final step
                    // Service-based targets receive the archive file; every other target is
                    // written directly by publishDirectly.
                    if (context.TargetSite.UsesPublisherService)
                    {
                        // When this run didn't stage (a non-MPC context), the archive must already
                        // exist. A StagedContext is asked to locate it, and for any other context,
                        // or when the lookup finds nothing, the run throws.
                        if (String.IsNullOrEmpty(archiveFilePath))
                        {
                            if(context is StagedContext)
                                archiveFilePath = ((StagedContext)context).FindArchiveFile();

                            if(String.IsNullOrEmpty(archiveFilePath))
                                throw new PublishException("Cannot proceed with undetermined publish archive file.");
                        }

                        // publishToService returns false only when a handler cancels one of its
                        // messages.
                        if (publishToService(context.TargetSite, options, archiveFilePath) == false)
                        {
                            return OrchestratorResult.Interrupted;
                        }
                    }
                    else if (publishDirectly(context, managers, options, targetPaths, archiveFilePath) == false)
                    {
                        return OrchestratorResult.Interrupted;
                    }
                }
                #endregion
            }
			catch(Exception ex)
			{
				abortOperation("Publish failed.", ex);
				throw;
			}

			// Reached only when no step returned Interrupted and nothing threw.
			notifyTask(PublishTaskEvent.AllCompleted);
			return OrchestratorResult.Completed;
		}

        /// <summary>
        /// Uploads the archive either asynchronously, reporting the returned status, or
        /// synchronously, waiting and then reporting status and message. PurgeOption.All is passed
        /// as the final flag of the upload. Returns false only when a handler cancels a message;
        /// the service results are reported, not checked.
        /// </summary>
        private bool publishToService(TargetSite targetSite, PublishOptions options, string archiveFilePath)
        {
            var creds = PubServiceUtil.CredsFromTargetSite(targetSite);

            string[] recipients = targetSite.NotificationRecipients;
            if (options.UseSynchronousService == false)
            {
                // asynchronous operation
                if (notify("Sending publish archive to Publisher Service.", PublishEventType.Phase) == false)
                {
                    return false;
                }

                var returnStatus = PubServiceUtil.UploadPublishArchive(creds, archiveFilePath, recipients, options.PurgeOption == PurgeOption.All);

                if (notify("Publish archive sent - " + returnStatus.GetStatusText()) == false)
                {
                    return false;
                }
            }
            else
            {
                // synchronous operation
                if (notify("Sending publish archive to the Publisher Service and waiting for operation to complete.", PublishEventType.Phase) == false)
                {
                    return false;
                }

                var pubResult = PubServiceUtil.UploadPublishArchiveSynchronous(creds, archiveFilePath, recipients, options.PurgeOption == PurgeOption.All);

                if (notify("Publish archive sent and operation completed - " + pubResult.PublishStatus + "\n\n\n" + pubResult.Message) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the prechecks, then inside maintenance mode clears old content and converts the
        /// context to staged form if needed. It then publishes, optionally rewrites the server
        /// database reference and copies the archive to each path. Old content is cleared first so
        /// the publish lands on a target without the previous copy of this set, or of all sets with
        /// PurgeOption.All. Returns false to stop the run, which the caller maps to Interrupted.
        /// </summary>
        private bool publishDirectly(PublishContextBase context, ManagerCollection managers, PublishOptions options, IList<string> publishingPaths, string archiveFilePath)
        {
            if (PublishUtil.CanShowEvent(Verbosity.Verbose, options.Verbosity))
            {
                if (notify("Checking pre-publish conditions.", PublishEventType.Phase) == false)
                {
                    return false;
                }
            }

            // Both checks throw PublishException rather than returning false; publishImpl reports
            // and rethrows it.
            checkPublishingWithData(options, context);
            checkTargetAvailability(context.TargetSite);

            // verify all publishers are ready to publish before we begin

            if (managers.Simul_CheckSanity() != PublisherStatus.Successful)
            {
                return false;
            }

            if (context is StagedContext)
            {
                // load the manifest to get the correct publish id
                managers.ReadManifest();
            }

            // The using block disposes the MaintenanceMode object on every exit, including the
            // early false returns and any exception below.
            using (new MaintenanceMode(context.TargetSite))
            {
                if (PurgeOption.All == options.PurgeOption)
                {
                    if (managers.Simul_Purge(IsAlsoPublishing.Yes) != PublisherStatus.Successful)
                    {
                        return false;
                    }
                    // delete all existing archives
                    foreach(string publishingPath in publishingPaths)
                    {
                        // Removes archives for every set the context reports as published, on each
                        // configurator path; the first path that fails stops the run.
                        if (purgeArchives(publishingPath, context.GetPublishedSetIds()) == false)
                        { // failed to erase extant archives
                            return false;
                        }
                    }
                }
                else
                {
                    // Without a full purge, this set's existing content is unpublished first so
                    // the publish below replaces it.
                    if (managers.Simul_Unpublish(IsAlsoPublishing.Yes) != PublisherStatus.Successful)
                    {
                        return false;
                    }
                    // This set's old archives are removed only for a full-content publish that
                    // will write a new archive. Partial publishes keep earlier archives, and
                    // pushArchive gives the new one the next free sequence number.
                    if (options.PublishIncludeHas(PublishInclude.All) && (options.TargetArchiveOption == TargetArchiveOption.CreateArchive))
                    {
                        // delete existing Publish Set archives
                        foreach (string publishingPath in publishingPaths)
                        {
                            if (purgeArchives(publishingPath, context.TargetInfo.Ident.PublishSetGuid) == false)
                            { // failed to erase extant archives
                                return false;
                            }
                        }
                    }
                }

                // publish the staged data

                if (context is StagedContext == false)
                {
                    // Non-staged contexts are converted so that the publish checks and steps below
                    // run against staged data.
                    managers.ConvertToStagedContexts(options);
                }

                if (context.TargetSite == null)
                {
                    throw new PublishException("Missing Target Site.");
                }

                // check each publish step
                if (managers.Simul_CheckPublishability() != PublisherStatus.Successful)
                {
                    return false;
                }

                // publish each step
                if (managers.Simul_Publish() != PublisherStatus.Successful)
                {
                    return false;
                }

                // Runs only after every publish step has succeeded, so a failed publish leaves the
                // server configuration untouched.
                if (options.UpdateServerDbRef)
                {
                    // update database and server reference in server-side web.config file
                    if (updateServerDbRef(context.TargetSite, options.Verbosity) == false)
                    {
                        return false;
                    }
                }

                // copy archive file to server, if desired
                if (options.TargetArchiveOption == TargetArchiveOption.CreateArchive)
                {
                    if (PublishUtil.CanShowEvent(Verbosity.Verbose, options.Verbosity))
                    {
                        if (notify("Copying publish archive to file system.", PublishEventType.Phase) == false)
                        {
                            return false;
                        }
                    }
                    // ensure we have the file path
                    if (archiveFilePath == null)
                    {
                        // A staged run that didn't create the archive in this call looks for it in
                        // the staging root. findArchiveFile has already reported why it returned
                        // null, so this just stops.
                        archiveFilePath = findArchiveFile((StagedContext)context);
                        if (archiveFilePath == null)
                            return false;
                    }
                    // Each configurator path gets its own copy, and the first failed copy stops
                    // the loop.
                    foreach (string publishingPath in publishingPaths)
                    {
                        if (pushArchive(archiveFilePath, publishingPath, context.TargetInfo.Ident, options.PublishInclude) == false)
                        {
                            return false;
                        }
                    }

                    if (PublishUtil.CanShowEvent(Verbosity.Verbose, options.Verbosity))
                    {
                        if (notify("Copied publish archive to file system.") == false)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Does nothing when either the integration or the credential is missing, so any credential
        /// the integration already holds stays in place.
        /// </summary>
        private static void updateProxyAuthenticationInfo(TargetSite targetSite)
        {
            if(targetSite.Integration != null && targetSite.ProxyCredential != null)
            {
                targetSite.Integration.ProxyCredential = targetSite.ProxyCredential;
            }
        }

        /// <summary>
        /// Requires the publish set to already exist in the target database unless Data is included
        /// without selective publish ids. For example, Data with no selective options skips the
        /// check. Data excluded, or Data with selective publish ids, runs it and throws when the
        /// set isn't there.
        /// </summary>
        private static void checkPublishingWithData(PublishOptions options, PublishContextBase context)
        {
            if (!(options.PublishIncludeHas(PublishInclude.Data) && (options.SelectivePublishOptions == null || !options.SelectivePublishOptions.HasPublishIds())))
            {
                if (!isPublishSetDataCurrent(context.TargetSite.GetDataConnectionInfo(), context.TargetInfo.Ident.PublishSetGuid))
                {
                    throw new PublishException("Prohibited attempt to publish without Data.  Either the Data option must be selected or this Publish Set must currently exist in the target database.");
                }
            }
        }

        /// <summary>
        /// Counts rows carrying the set's GUID, passed as a typed parameter, using the target's
        /// credentials and timeout. Returns true only when exactly one row matches, so zero or
        /// duplicate rows both count as not current.
        /// </summary>
        private static bool isPublishSetDataCurrent(DataConnectionInfo targetDbCreds, Guid publishSetGuid)
        {
            bool doesPublishSetExistInDb;
            using (var pubSetCheckCmd = new DataCommand("SELECT COUNT(PublishSetID) FROM CT_PublishSet WHERE PublishSetGUID = @publishSetGUID", CommandType.Text))
            {
                pubSetCheckCmd.Credentials = targetDbCreds.DatabaseCredentials;
                pubSetCheckCmd.CommandTimeout = targetDbCreds.CommandTimeout;
                pubSetCheckCmd.AddParameter("@publishSetGUID", DataType.UniqueIdentifier).Value = publishSetGuid;
                doesPublishSetExistInDb = (Data.GetValue<int>(pubSetCheckCmd, 0) == 1);
            }
            return doesPublishSetExistInDb;
        }

        /// <summary>
        /// Copies the archive, under its own file name, into the local PublishArchives named path.
        /// A copy failure is reported as an error and returns false, which ends the run as
        /// Interrupted.
        /// </summary>
        private bool keepArchive(string archiveFileName)
        {
            bool success = true;

            string name = Path.GetFileName(archiveFileName);
            string to = NamedPath.PublishArchives;
            string toFile = Path.Combine(to, name);

            try
            {
                FilePublisherBase.CopyFile(archiveFileName, toFile);
            }
            catch(Exception err)
            {
                notify(String.Format("Unable to preserve archive file: \"{0}\" to \"{1}\".", name, to), err);
                success = false;
            }
            
            return success;
        }

        /// <summary>
        /// Copies the archive into the publishArchives subfolder of the expanded root, under a name
        /// built from the set GUID and a sequence number. If that folder doesn't exist the copy is
        /// skipped and true is returned. Errors while choosing the name or copying, including too
        /// many archives, are reported and return false.
        /// </summary>
        private bool pushArchive(string archiveFileName, string rootRenlerioPath, PublishSetIdentifier pubSetId, PublishInclude includeOptions)
        {
            bool success = true;
            string fileName = Path.GetFileName(archiveFileName);
            // Environment variables in the configured root are expanded before the subfolder is
            // appended.
            string publishArchivesDir = Path.Combine(Environment.ExpandEnvironmentVariables(rootRenlerioPath), @"offlineSync\publishArchives");
            if (Directory.Exists(publishArchivesDir))
            {
                try
                {
                    bool isFullPublish = PublishUtil.PublishIncludeHas(includeOptions, PublishInclude.All);
                    string targetFile = this.getTargetArchiveFilename(publishArchivesDir, pubSetId.PublishSetGuid.ToString(), isFullPublish);
                    FilePublisherBase.CopyFile(archiveFileName, targetFile);
                }
                catch(Exception err)
                {
                    notify(String.Format("Unable to push archive file: \"{0}\" to \"{1}\".", fileName, publishArchivesDir), err);
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Full publishes first call purgeArchivesImpl for this prefix, ignoring its result, and
        /// always take sequence 0. Partial publishes take the first unused sequence number.
        /// </summary>
        private string getTargetArchiveFilename(string targetPath, string guidPrefix, bool isFullPublish)
        {
            // Adds a trailing separator because getSeqFileName appends the prefix directly to the
            // path; an empty path would throw here, since the last-character index is -1.
            if (targetPath[targetPath.Length - 1] != Path.DirectorySeparatorChar)
                targetPath += Path.DirectorySeparatorChar;

            string targetFile;
            if (isFullPublish)
            {
                // purge everything starting w/ seq 000
                this.purgeArchivesImpl(targetPath, guidPrefix);
                targetFile = getSeqFileName(targetPath, guidPrefix, ".publish", 0);
            }
            else
            {
                // find next available file name
                targetFile = findSeqFileName(targetPath, guidPrefix, ".publish");
            }

            return targetFile;
        }

        /// <summary>
        /// Builds path + prefix + "_" + five-digit sequence + extension, adding no separator. For
        /// example, path D:\a\ with prefix g, extension .publish and sequence 7 gives
        /// D:\a\g_00007.publish.
        /// </summary>
        private static string getSeqFileName(string filePathWithTrailingSlash, string prefix, string extensionWithDot, int seqNum)
        {
            StringBuilder retval = new StringBuilder(filePathWithTrailingSlash);
            retval.Append(prefix);
            retval.AppendFormat("_{0:00000}", seqNum);
            retval.Append(extensionWithDot);
            return retval.ToString();
        }

        /// <summary>
        /// Probes sequence numbers upward from 0 and returns the first name not on disk, so gaps
        /// are reused: with _00000 and _00002 present, _00001 is returned. When all 100000 names
        /// from 0 to 99999 exist, it throws ArgumentOutOfRangeException.
        /// </summary>
        private static string findSeqFileName(string filePathWithTrailingSlash, string prefix, string extensionWithDot)
        {
            // find next available file name
            int seqNum = 0;
            string targetFile = null;
            bool fileNotExistFound = false;
            while (!fileNotExistFound && seqNum <= 99999)
            {
                targetFile = getSeqFileName(filePathWithTrailingSlash, prefix, extensionWithDot, seqNum);
                fileNotExistFound = !System.IO.File.Exists(targetFile);
                if (!fileNotExistFound)
                    seqNum++;
            }
            if (seqNum > 99999)
                throw new ArgumentOutOfRangeException("seqNum", $"Too many (>{99999}) publish archive files in target path \"{filePathWithTrailingSlash}\".");
            return targetFile;
        }

		/// <summary>
		/// Single-set form: deletes only archives whose names start with this GUID.
		/// </summary>
		private bool purgeArchives(string rootRenlerioPath, Guid guidPrefix)
		{
			return purgeArchivesImpl(rootRenlerioPath, guidPrefix.ToString());
		}

		/// <summary>
		/// Uses &amp;= so every set is tried even after one fails; the result is false if any
		/// deletion failed, and an empty list returns true.
		/// </summary>
		private bool purgeArchives(string rootRenlerioPath, List<PublishSetIdentifier> publishSets)
		{
			bool success = true;
			foreach(PublishSetIdentifier pubSetId in publishSets)
			{
				// delete ALL archives in target
				success &= purgeArchivesImpl(rootRenlerioPath, pubSetId.PublishSetGuid.ToString());
			}
			return success;
		}

		/// <summary>
		/// Works on the publishArchives subfolder of the expanded root, and a missing folder counts
		/// as success. A null or empty prefix clears every file there; otherwise only files
		/// matching prefix_*.publish, the pattern getSeqFileName produces, are deleted. Any
		/// exception is reported and turned into false.
		/// </summary>
		private bool purgeArchivesImpl(string rootRenlerioPath, string guidPrefix)
		{
			string path = Path.Combine(Environment.ExpandEnvironmentVariables(rootRenlerioPath), @"offlineSync\publishArchives");
			try
			{
				if(Directory.Exists(path))
				{
					if(String.IsNullOrEmpty(guidPrefix))
						DirectoryExt.Clear(path, DirectoryContents.FilesOnly); // everything
					else
						DirectoryExt.DeleteFiles(path, guidPrefix + "_*.publish", false);
				}
				return true;
			}
			catch(Exception err)
			{
				notify(String.Format("Unable to purge archive files from: \"{0}\".", path), err);
				return false;
			}
		}

		/// <summary>
		/// Expects exactly one .publish file in the staging root. None or several are reported as
		/// detail messages and return null, and the caller then stops.
		/// </summary>
		private string findArchiveFile(StagedContext context)
		{
			string stagingFolder = context.GetStagingFolder(NamedStagingFolder.Root);

			string archiveFile = null;
			string[] archiveFiles = Directory.GetFiles(stagingFolder, "*.publish");
			if(archiveFiles.Length == 0)
			{
				notify(String.Format("No {0} files found in \"{1}\" to push to server.", ".publish", stagingFolder));
			}
			else if(archiveFiles.Length > 1)
			{
				notify(String.Format("Multiple {0} files found in \"{1}\" to push to server.", ".publish", stagingFolder));
			}
			else
			{
				archiveFile = archiveFiles[0];
			}

			return archiveFile;
		}

        /// <summary>
        /// Applies only to MSCrm-integrated sites; a null site or another integration returns true
        /// without change. For each configurator path it loads web.config, reads the database name
        /// and server, then either calls UpdateDbRef on the config database or rewrites those two
        /// nodes, and saves the file. On any error it reports a message and returns the handler's
        /// reply at once, so later paths aren't processed.
        /// </summary>
        private bool updateServerDbRef(TargetSite targetSite, Verbosity maxVerbosity)
		{
			if(targetSite == null)
                return true;

            MSCrmIntegration crmInt = targetSite.Integration as MSCrmIntegration;
			if(crmInt == null)
                return true;

            foreach (string configPath in targetSite.GetRenlerioWebConfiguratorPaths())
            {
                string webConfFile;
                try
                {
                    // get the file name of the server-side web configurator's web.config file
                    webConfFile = getConfigFileName(configPath);
                    if (String.IsNullOrEmpty(webConfFile))
                    {
                        return notify(String.Format("Unable to locate web.config file relative to \"{0}\" to update it.", configPath));
                    }
                }
                catch (Exception err)
                {
                    return notify(String.Format("An error occurred locating the web.config file relative to \"{0}\".  Error: {1}", configPath, err.Message));
                }
                try
                {
                    // attempt to update the database reference in server web config
                    XmlDocument doc = new XmlDocument();
                    // A null resolver keeps Load from fetching external DTDs or entities that the
                    // file refers to.
                    doc.XmlResolver = null;
                    doc.Load(webConfFile);
                    XmlNode nDbName = doc.SelectSingleNode("//configuration/Renlerio/database/dbName");
                    if (nDbName == null)
                    {
                        throw new InvalidOperationException("Unable to update database reference; database settings not found in web.config file.");
                    }
                    XmlNode nServer = doc.SelectSingleNode("//configuration/Renlerio/database/server");
                    if (nServer == null)
                    {
                        throw new InvalidOperationException("Unable to update server reference; database settings not found in web.config file.");
                    }
                    string dbName = nDbName.InnerText;
                    string server = nServer.InnerText;

                    // An empty name, or one that Data.IsConfigDatabase recognizes, is normalized
                    // so both take the config-database branch below.
                    if (String.IsNullOrEmpty(dbName) || Data.IsConfigDatabase(dbName))
                        dbName = "Renlerio_CONFIG";

                    // Runs UpdateDbRef on the server named in web.config with integrated (SSPI)
                    // credentials, passing the organization name and the target's server and
                    // database. The XML nodes keep their values, though the file is still written
                    // back below.
                    if ("Renlerio_CONFIG" == dbName)
                    { // CONFIG - Call SP
                        DatabaseCredentials dbCred = new DatabaseCredentials(server, dbName, "SSPI", null);

                        using (DataCommand cmd = new DataCommand("UpdateDbRef", CommandType.StoredProcedure))
                        {
                            cmd.Credentials = dbCred;
                            cmd.CommandTimeout = targetSite.CommandTimeout;

                            cmd.AddParameter("@AssociationID", DataType.NVarChar, 32).Value = crmInt.OrganizationName;
                            cmd.AddParameter("@Server", DataType.NChar).Value = targetSite.DatabaseServer;
                            cmd.AddParameter("@DbName", DataType.NChar).Value = targetSite.DatabaseName;

                            Data.Execute(cmd);
                        }
                    }
                    else
                    { // VIEWER
                        // Any other database name means the two nodes themselves are replaced with
                        // the target's database and server.
                        nDbName.InnerText = targetSite.DatabaseName;
                        nServer.InnerText = targetSite.DatabaseServer;
                    }

                    XmlCommon.WriteXmlToFile(webConfFile, doc);

                    if (PublishUtil.CanShowEvent(Verbosity.Verbose, maxVerbosity))
                    {
                        if (notify(String.Format("Updated the server-side database reference.")) == false)
                            return false;
                    }
                }
                catch (Exception err)
                {
                    return notify(String.Format("Unable to update the server-side database reference.  Error: {0}", err.Message));
                }
            }

            return true;
		}

		/// <summary>
		/// Looks for web.config in the configurator folder, then in its parent folder; returns null
		/// when neither exists so the caller can report it.
		/// </summary>
		private static string getConfigFileName(string rootRenlerioPath)
        {
			string file = Path.Combine(rootRenlerioPath, "web.config");
			if(File.Exists(file))
				return file;

			file = Path.Combine(rootRenlerioPath, @"..\web.config");
			if(File.Exists(file))
				return file;

			return null;
        }

		/// <summary>
		/// Builds the managers, validates the target, then unpublishes through the Publisher
		/// Service or directly. Managers are built even for the service path, so
		/// PublishInclude.None throws here too. A handler cancel returns Interrupted, and
		/// exceptions are reported, mark the run cancelled and are rethrown.
		/// </summary>
		private OrchestratorResult unpublishImpl(PublishContextBase context, PublishOptions options)
		{
			try
			{
                ManagerCollection managers = getPublishManagers(context, options);
                IList<string> targetPaths = context.TargetSite.GetRenlerioWebConfiguratorPaths();

                if (context.TargetSite == null)
                {
                    throw new PublishException("Missing Target Site.");
                }

                string reason;
                if(context.TargetSite.Validate(out reason) != TargetSite.ValidateResult.Success)
                {
                    throw new PublishException(reason);
                }

                if (context.TargetSite.UsesPublisherService)
                {
                    if (unpublishToService(context, options) == false)
                        return OrchestratorResult.Interrupted;
                }
                else
                {
                    if (unpublishDirectly(context, options, targetPaths, managers) == false)
                        return OrchestratorResult.Interrupted;
                }
			}
			catch(Exception ex)
			{
				abortOperation("Unpublish failed.", ex);
				throw;
			}

            notifyTask(PublishTaskEvent.AllCompleted);
			return OrchestratorResult.Completed;
		}

        /// <summary>
        /// A purge sends Guid.Empty instead of the set's GUID, with the purge flag set. Synchronous
        /// mode waits and reports status and message; asynchronous mode reports only the returned
        /// status.
        /// </summary>
        private bool unpublishToService(PublishContextBase context, PublishOptions options)
        {
            var creds = PubServiceUtil.CredsFromTargetSite(context.TargetSite);

            bool isPurge = options.PurgeOption == PurgeOption.All;
            Guid pubSetGuid = isPurge ? Guid.Empty : context.TargetInfo.Ident.PublishSetGuid;

            string[] recipients = context.TargetSite.NotificationRecipients;
            if (options.UseSynchronousService == false)
            {
                // asynchronous operation
                if (notify("Sending unpublish request to Publisher Service.", PublishEventType.Phase) == false)
                {
                    return false;
                }

                var returnStatus = PubServiceUtil.Unpublish(creds, pubSetGuid, recipients, isPurge);

                if (notify("Unpublish request sent - " + returnStatus.GetStatusText()) == false)
                {
                    return false;
                }
            }
            else
            {
                // synchronous operation
                if (notify("Sending unpublish request to Publisher Service and waiting for operation to complete.", PublishEventType.Phase) == false)
                {
                    return false;
                }

                var pubResult = PubServiceUtil.UnpublishSynchronous(creds, pubSetGuid, recipients, isPurge);

                if (notify("Unpublish request sent and operation completed. - " + pubResult.PublishStatus + "\n\n\n" + pubResult.Message) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Inside maintenance mode, PurgeOption.PublishSet removes one set only if it exists in the
        /// target database, and otherwise warns and still returns true. PurgeOption.All purges
        /// everything. Archive cleanup follows only with TargetArchiveOption.CreateArchive, and a
        /// PurgeOption value not handled by the switch does nothing and returns true.
        /// </summary>
        private bool unpublishDirectly(PublishContextBase context, PublishOptions options, IEnumerable<string> paths, ManagerCollection managers)
        {
            using (new MaintenanceMode(context.TargetSite))
            {
                switch (options.PurgeOption)
                {
                    case PurgeOption.PublishSet:
                        if (publishSetExists(context.TargetSite.GetDataConnectionInfo(), context.TargetInfo.Ident))
                        {
                            // this one publish set
                            if (managers.Simul_Unpublish(IsAlsoPublishing.No) != PublisherStatus.Successful)
                            {
                                return false;
                            }
                            if (options.TargetArchiveOption == TargetArchiveOption.CreateArchive)
                            {
                                foreach (string path in paths)
                                {
                                    if (purgeArchives(path, context.TargetInfo.Ident.PublishSetGuid) == false)
                                    { // failed to erase archives
                                        return false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            notify(String.Format("Publish Set with GUID \"{0}\" doesn't exist in target.  Nothing to unpublish.", context.TargetInfo.Ident.PublishSetGuid), PublishEventType.Warning);
                        }
                        break;

                    case PurgeOption.All:
                        // everything
                        if (managers.Simul_Purge(IsAlsoPublishing.No) != PublisherStatus.Successful)
                        {
                            return false;
                        }

                        if (options.TargetArchiveOption == TargetArchiveOption.CreateArchive)
                        {
                            // delete ALL archives in target
                            foreach (string path in paths)
                            {
                                // Deletes archives for every set the context lists as published
                                // from each path; the first failing path stops the loop.
                                if (purgeArchives(path, context.GetPublishedSetIds()) == false)
                                { // failed to erase archives
                                    return false;
                                }
                            }
                        }
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Same validate-then-dispatch shape as unpublishImpl. Managers are built first, so
        /// PublishInclude.None throws even on the service path.
        /// </summary>
        private OrchestratorResult dataMaintImpl(PublishContextBase context, PublishOptions options)
        {
            try
            {
                ManagerCollection managers = getPublishManagers(context, options);

                if (context.TargetSite == null)
                {
                    throw new PublishException("Missing Target Site.");
                }

                string reason;
                if(context.TargetSite.Validate(out reason) != TargetSite.ValidateResult.Success)
                {
                    throw new PublishException(reason);
                }

                if (context.TargetSite.UsesPublisherService)
                {
                    if (dataMaintToService(context) == false)
                        return OrchestratorResult.Interrupted;
                }
                else
                {
                    if (dataMaintDirectly(context, managers) == false)
                        return OrchestratorResult.Interrupted;
                }
            }
            catch (Exception ex)
            {
                abortOperation("Data maintenance failed.", ex);
                throw;
            }

            notifyTask(PublishTaskEvent.AllCompleted);
            return OrchestratorResult.Completed;
        }

        /// <summary>
        /// A missing publish set only raises a warning, and maintenance still runs. With no
        /// TargetInfo the existence check is skipped entirely.
        /// </summary>
        private bool dataMaintDirectly(PublishContextBase context, ManagerCollection managers)
        {
            if(context.TargetInfo != null)
            {
                // verify it exists
                if(publishSetExists(context.TargetSite.GetDataConnectionInfo(), context.TargetInfo.Ident) == false)
                {
                    notify(String.Format("Publish Set with GUID \"{0}\" doesn't exist in target.", context.TargetInfo.Ident.PublishSetGuid), PublishEventType.Warning);
                }
            }

            using (new MaintenanceMode(context.TargetSite))
            {
                if (managers.Simul_DataMaint() != PublisherStatus.Successful)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Always asynchronous: the returned status is reported and UseSynchronousService isn't
        /// consulted. With no TargetInfo, Guid.Empty is sent as the set. Compile and Optimize come
        /// from the context's flags, so either, both or neither may be requested.
        /// </summary>
        private bool dataMaintToService(PublishContextBase context)
        {
            if (notify("Running data maintenance through Publisher Service.", PublishEventType.Phase) == false)
            {
                return false;
            }

            var creds = PubServiceUtil.CredsFromTargetSite(context.TargetSite);
            string[] recipients = context.TargetSite.NotificationRecipients;
            Guid pubSetGuid = context.TargetInfo != null ? context.TargetInfo.Ident.PublishSetGuid: Guid.Empty;
            bool includeCompile = context.DataMaintOption.HasFlag(DataMaintOption.Compile);
            bool includeOptimize = context.DataMaintOption.HasFlag(DataMaintOption.Optimize);

            var returnStatus = PubServiceUtil.DataMaint(creds, pubSetGuid, recipients, includeCompile, includeOptimize);

            if (notify("Data maintenance started - " + returnStatus.GetStatusText()) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a step manager for each content type flagged in PublishInclude, passes null for
        /// the rest, and bundles them into a ManagerCollection. Each publisher's feedback goes to
        /// publisherFeedback, and each manager gets abortOperation as its cancel callback, so a
        /// failing step reports its error and sets the shared cancel flag.
        /// </summary>
        private ManagerCollection getPublishManagers(PublishContextBase context, PublishOptions options)
		{
			if (options.PublishInclude == PublishInclude.None)
			{
				throw new ArgumentException("PublishInclude cannot be None.");
			}

			PublishStepManager images = null;
			PublishStepManager compFiles = null;
			PublishStepManager templates = null;
			PublishStepManager data = null;
			PublishStepManager auth = null;

			CancelCallbackMethod cancelCallback = new CancelCallbackMethod(this.abortOperation);

			if(options.PublishIncludeHas(PublishInclude.Images))
				images = getPublishManager(new ImagePublisher(context, options.Verbosity), cancelCallback);

			if(options.PublishIncludeHas(PublishInclude.ImageCompositionFiles))
				compFiles = getPublishManager(new ImageCompositingPublisher(context, options.Verbosity), cancelCallback);

			if (options.PublishIncludeHas(PublishInclude.Templates))
				templates = getPublishManager(new TemplatePublisher(context, options.Verbosity), cancelCallback);

			if(options.PublishIncludeHas(PublishInclude.Data))
			{
				// The full DatabasePublisher is used when there are no selective options, or when
				// exclude options are present. Only selective options without exclude options use
				// SelectiveDataPublisher, which gets no coerced-data or empty-column settings.
				if(options.SelectivePublishOptions == null || options.ExcludePublishOptions != null)
				{
					DatabasePublisher dataPub = new DatabasePublisher(context, options.Verbosity);
					dataPub.DoCompile = options.CompileOption == CompileOption.Compile;
					dataPub.DoPreCompile = options.PreCompileOption == PreCompileOption.PreCompile;
					dataPub.NotifyOfCoercedData = options.DisplayCoercedData;
					dataPub.PublishEmptyColumns = options.PublishEmptyColumns;
					dataPub.SuppressCircularRefDetection = options.SuppressCircularRefDetection;
					data = getPublishManager(dataPub, cancelCallback);
				}
				else
				{
					SelectiveDataPublisher selPub = new SelectiveDataPublisher(context, options.Verbosity);
					selPub.DoCompile = options.CompileOption == CompileOption.Compile;
					selPub.DoPreCompile = options.PreCompileOption == PreCompileOption.PreCompile;
					selPub.SuppressCircularRefDetection = options.SuppressCircularRefDetection;
					data = getPublishManager(selPub, cancelCallback);
				}
			}

			if(options.PublishIncludeHas(PublishInclude.Auth))
			{
				AuthPublisher authPub = new AuthPublisher(context, options.Verbosity);
				auth = getPublishManager(authPub, cancelCallback);
			}

			return new ManagerCollection(context, options.PublishInclude, images, compFiles, templates, data, auth);
		}

		/// <summary>
		/// Subscribes before the manager is created, so every event the publisher raises reaches
		/// publisherFeedback. The subscription isn't removed here.
		/// </summary>
		private PublishStepManager getPublishManager(PublisherBase publisher, CancelCallbackMethod cancelCallback)
		{
			publisher.PublishFeedback += this.publisherFeedback;
			return new PublishStepManager(cancelCallback, publisher);
		}

		/// <summary>
		/// Reads the first matching PublishSetID using the target's credentials and timeout, and
		/// treats any positive value as present.
		/// </summary>
		private static bool publishSetExists(DataConnectionInfo targetDbCreds, PublishSetIdentifier pubSetId)
		{
			using(DataCommand doesPubSetExist = new DataCommand("SELECT PublishSetID FROM CT_PublishSet WHERE PublishSetGUID = @pubSetGuid", CommandType.Text))
			{
				doesPubSetExist.Credentials = targetDbCreds.DatabaseCredentials;
				doesPubSetExist.CommandTimeout = targetDbCreds.CommandTimeout;
				doesPubSetExist.Parameters.Add("@pubSetGuid", SqlDbType.UniqueIdentifier).Value = pubSetId.PublishSetGuid;

				return Data.GetValue<int>(doesPubSetExist) > 0;
			}
		}

		/// <summary>
		/// Throws PublishException with the collected messages when the target isn't reachable.
		/// After the integration reloads settings from the first configurator path, the site's own
		/// proxy credential, when set, is applied again, so it overrides whatever was loaded. An
		/// empty path list would throw at the index.
		/// </summary>
		private static void checkTargetAvailability(TargetSite targetSite)
		{
			TargetSite.TargetAvailableResult tsar = targetSite.IsTargetAvailable();
			if(TargetSite.TargetAvailableResult.Success != tsar)
			{
				throw new PublishException(tsar.GetErrorMessages());
			}

			// acquire proxy authentication credentials from web.config
			if(targetSite.Integration != null)
			{
				targetSite.Integration.InitFromConfig(targetSite.GetRenlerioWebConfiguratorPaths()[0]);
				updateProxyAuthenticationInfo(targetSite);
			}
		}

		/// <summary>
		/// Used both for failures here and as the managers' cancel callback. The error goes out
		/// first and the flag is set after, so handlers still receive the error message while later
		/// publisher events are answered with cancel.
		/// </summary>
		private void abortOperation(string message, Exception er)
		{
			notify(message, er);
			Cancel = true;
		}

		/// <summary>
		/// Once abortOperation has run, publisher events are no longer forwarded, and each returned
		/// args object tells its publisher to cancel.
		/// </summary>
		private void publisherFeedback(object sender, PublishEventArgs e)
		{
			// give the publisher a chance to cancel, then announce
			e.Cancel = Cancel;
			if(!Cancel)
				notify(e);
		}

		/// <summary>
		/// Forwards the publisher's own args, stamped with EventState, so a handler's Cancel
		/// reaches the publisher directly. If a handler throws, the exception is reported as an
		/// error, the run is marked cancelled and e.Cancel is set so the publisher sees it.
		/// </summary>
		private void notify(PublishEventArgs e)
		{
			try
			{
				if(OrchestratorFeedback != null)
				{
					e.EventState = EventState;
					OrchestratorFeedback(this, e);
				}
			}
			catch(Exception er)
			{
				// treat this as an error
				abortOperation(er.Message, er);
				e.Cancel = true;
			}
		}

		private bool notify(string message)
		{
			return notify(message, PublishEventType.Detail);
		}
		
		/// <summary>
		/// Builds fresh args for an orchestrator message and returns true unless a handler set
		/// Cancel; callers turn false into Interrupted. Unlike the publisher relay, an exception
		/// thrown by a handler isn't caught here.
		/// </summary>
		private bool notify(string message, PublishEventType eventType)
		{
			PublishEventArgs e = new PublishEventArgs();

			if(OrchestratorFeedback != null)
			{
				e.SourcePublisher = this.GetType().Name;
				e.Message = message;
				e.EventType = eventType;
				e.EventState = EventState;
				OrchestratorFeedback(this, e);
			}

			// true for continue
			return !e.Cancel;
		}

		/// <summary>
		/// Error messages carry the exception. The return value is dropped, so a handler cannot
		/// cancel through them, and callers decide the outcome themselves.
		/// </summary>
		private void notify(string message, Exception er)
		{
			PublishEventArgs e = new PublishEventArgs();

			if(OrchestratorFeedback != null)
			{
				e.SourcePublisher = this.GetType().Name;
				e.Message = message;
				e.EventType = PublishEventType.Error;
				e.EventState = EventState;
				e.Exception = er;
				OrchestratorFeedback(this, e);
			}
		}

		/// <summary>
		/// Task events carry only the source name, event type and task event, with no message or
		/// EventState. AllCompleted is sent once a run finishes without interruption.
		/// </summary>
		private void notifyTask(PublishTaskEvent taskEvent)
		{
			PublishEventArgs e = new PublishEventArgs();

			if(OrchestratorFeedback != null)
			{
				e.SourcePublisher = this.GetType().Name;
				e.EventType = PublishEventType.TaskRelated;
				e.TaskEvent = taskEvent;
				OrchestratorFeedback(this, e);
			}
		}

		/// <summary>
		/// Backing value for Cancel; read and write it only through the property, so the lock is
		/// always taken.
		/// </summary>
		private bool _cancel;
        private readonly object _cancelSyncObj = new object();

    }

}
