/*
 * Stages and publishes the main configuration database for a publish set, and also unpublishes,
 * purges and maintains it on a target site. Staging clears the staging folders and lets a nested
 * CompilerPublisher stage first, merging its manifest. It then writes main, miscellaneous,
 * list/lookup, localized list, price-list property and binary data into a PublishManifest.
 * Publishing replays that manifest against the target database: it runs table scripts around index
 * disabling and table loading, updates license and price data, then compacts the database and
 * re-enables indexes. Every phase reports through Notify; a false return sets Status to Cancelled,
 * and any exception sets Failed and is rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Utilities.Publish.Support.Configuration;
using Renlerio.MPC.Utilities.Publish.Support.IdLists;
using Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers;
using Renlerio.TableDesigner.Support;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers
{
	/// <summary>
	/// Entry points cast Context to different types: staging casts to MpcContext, while publishing
	/// and CheckPublishability cast to StagedContext. Each must therefore run with the matching
	/// context, or the cast throws InvalidCastException before any work is done.
	/// </summary>
	internal sealed class DatabasePublisher : DataPublisherBase
	{
		#region Constructors
		internal DatabasePublisher(PublishContextBase context, Verbosity maxEventVerbosity)
			: base(context, maxEventVerbosity)
		{
		}
		#endregion
		#region Public Properties
		public override string FriendlyName
		{
			get { return nameof(DatabasePublisher); }
		}

		/// <summary>
		/// Read only by compile, which copies it onto the nested CompilerPublisher for staging,
		/// publishing and data maintenance alike.
		/// </summary>
		public bool DoCompile
		{
			get;
			set;
		}

		/// <summary>
		/// Like DoCompile, this is read only when compile builds the nested CompilerPublisher.
		/// </summary>
		public bool DoPreCompile
		{
			get;
			set;
		}

		internal override string TableGroup
		{
			get { return "main"; }
		}
		#endregion
		#region Protected Methods
		/// <summary>
		/// Both selected columns are SQLName, so each qualifying table maps to its own name. A row
		/// qualifies only if its name starts with CT_ and SQLSkip is 0; the LEFT(SQLName,7) test
		/// drops every name whose first seven characters are CT_Auth.
		/// </summary>
		protected override SimpleLookup GetTableMap()
		{
			return FillSimpleLookup1(
				"SELECT SQLName, SQLName FROM CT_Upgrade WHERE SQLName LIKE 'CT_%' AND SQLSkip = 0 "
				// never stage/publish this table, it is specific to InSite
				+ " AND LEFT(SQLName,7) <> 'CT_Auth'"
				);
		}

		protected override SimpleLookup GetFieldMap()
		{
			// no field renaming required at this time
			return new SimpleLookup();
		}

		/// <summary>
		/// The HashSet uses the default string comparer, so a table matches this set only by exact,
		/// case-sensitive name.
		/// </summary>
		protected override HashSet<string> GetSeriesIdAllTables()
		{
			return new HashSet<string>()
			{
				"CT_OptionProp",
				"CT_OptionProp_Lang",
				"CT_Price",
				"CT_PriceListMaster",
			};
		}

		/// <summary>
		/// Only CT_OptionProp is given a validator; it is keyed by the same table name the table
		/// map produces.
		/// </summary>
		protected override Dictionary<string, MpcTableFieldValidatorBase> GetTableFieldValidators()
		{
			return new Dictionary<string, MpcTableFieldValidatorBase>
			{
				{ "CT_OptionProp", new OptionPropFieldValidator() },
			};
		}

		/// <summary>
		/// Each table maps to an array of conditions, so more filters for CT_SeriesHeaderProp would
		/// be added to that array. Rows whose SourcePropID is NULL do not satisfy the one given
		/// here.
		/// </summary>
		protected override Dictionary<string, string[]> GetExtraWhereExpressions()
		{
			var whereExpressions = new Dictionary<string, string[]>();

			whereExpressions.Add("CT_SeriesHeaderProp", new string[] { "SourcePropID IS NOT NULL" });

			return whereExpressions;
		}

		/// <summary>
		/// Adjusts the list options so that lists built from lookup tables follow the lookups they
		/// depend on. For a list whose source lookup is not among the excluded lookup ids, the list
		/// id is moved into the publish set. It is either added to the selective options or removed
		/// from the excluded list ids. It must run before StageTables and the list stagers read
		/// these options.
		/// </summary>
		private void addDependencies(MpcContext pubContext)
		{
			// ToList takes a snapshot, so the changes made below to the exclude options cannot
			// disturb this enumeration.
			foreach (PublishSelectiveType selectiveType in pubContext.ExcludePublishOptions.GetPublishTypes().ToList())
			{
				// The work is needed only for the Lists type, and only when the exclude options do
				// not report IsAllPublishIds for lookup tables.
				if (selectiveType == PublishSelectiveType.Lists && !pubContext.ExcludePublishOptions.IsAllPublishIds(PublishSelectiveType.LookupTables))
				{
					var dependentIds = new List<string>();

					// Selects only lists whose SourceType is the lookup-table value. The one-hour
					// timeout allows for large CT_ListMaster tables.
					using (var queryCmd = new OleDbCommand(string.Format("SELECT ListID, Source FROM CT_ListMaster WHERE SourceType = {0}", (int)ConfigTableSourceType.LookupTable)))
					{
						queryCmd.CommandTimeout = 3600;
						var dataSet = pubContext.QueryEngine.GetDataSet(queryCmd);

						foreach (DataRow row in dataSet.Tables[0].Rows)
						{
							var source = row["Source"].ToString();
							if (!string.IsNullOrEmpty(source))
							{
								// Source must hold both tags in order. For
								// "<LookupName>Colors</LookupName>", index is 0 and endIndex is
								// 18, so the length is 18 - 0 - 12 = 6 and the id is "Colors". If
								// a tag is absent the length goes negative and Substring throws.
								var index = source.IndexOf("<LookupName>", StringComparison.OrdinalIgnoreCase);
								var endIndex = source.IndexOf("</LookupName>", StringComparison.OrdinalIgnoreCase);
								var lookupId = source.Substring(index + "<LookupName>".Length, endIndex - index - "<LookupName>".Length);

								// if not a publish id then this lookup is being excluded such that the list is excluded
								if (!pubContext.ExcludePublishOptions.ContainsId(PublishSelectiveType.LookupTables, lookupId))
								{
									dependentIds.Add(row["ListID"].ToString());
								}
							}
						}
					}

					// When the exclude options report IsAllPublishIds for lists, the ids are added
					// to the selective options. Otherwise they are removed from the explicit
					// exclude list, so either way these lists end up staged.
					if (dependentIds.Count > 0)
					{
						if (pubContext.ExcludePublishOptions.IsAllPublishIds(PublishSelectiveType.Lists))
						{
							pubContext.SelectivePublishOptions.AddPublishIds(PublishSelectiveType.Lists, dependentIds);
						}
						else
						{
							pubContext.ExcludePublishOptions.RemovePublishIds(PublishSelectiveType.Lists, dependentIds);
						}
					}
				}
			}
		}
		#endregion
		#region Protected Method Overrides
		/// <summary>
		/// Phases run in a fixed order. The compiler's stage goes first and its manifest is merged.
		/// Dependencies are added before any table stager reads the selective and exclude options.
		/// Binary data goes last. A cancelled run returns null instead of a manifest, so callers
		/// must check for null.
		/// </summary>
		protected override PublishManifest OnStageData()
		{
			Status = PublisherStatus.Running;
			try
			{
				var pubContext = (MpcContext)Context;

				NotifyTask(PublishTaskEvent.Staging);

				if (!Notify("Database staging started.", PublishEventType.Phase))
					goto Cancel;

				// Two separate folders are cleared: table files go to Tables and binaries to
				// ServerBinaryFiles, so leftovers from an earlier stage cannot leak into this
				// manifest.
				var destDir = pubContext.GetStagingFolder(NamedStagingFolder.Tables);
				var binaryDestDir = pubContext.GetStagingFolder(NamedStagingFolder.ServerBinaryFiles);
				var manifest = pubContext.CreateManifest();

				if (!Notify("Clearing database staging folder.", PublishEventType.Phase))
					goto Cancel;
				DirectoryExt.Clear(destDir);
				DirectoryExt.Clear(binaryDestDir);
				if (!Notify("Database staging folder cleared.", PublishEventType.Phase))
					goto Cancel;

				// compileStage returns a new merged manifest, so the variable is replaced.
				// Everything staged after this point is added to the merged manifest.
				manifest = this.compileStage(manifest);

				if (!Notify("Staging main database tables.", PublishEventType.Phase))
					goto Cancel;

				// add dependencies (adds any list or lookup table ids whose source is a lookup table id that is going to be staged)
				this.addDependencies(pubContext);

				if (!this.StageTables(manifest, pubContext, destDir))
					goto Cancel;

				if (!Notify("Main database tables staged.", PublishEventType.Phase, string.Empty))
					goto Cancel;

				if (!Notify("Staging miscellaneous tables.", PublishEventType.Phase))
					goto Cancel;
				if (!this.stageMiscTables(manifest, pubContext, destDir))
					goto Cancel;
				if (!Notify("Miscellaneous tables staged.", PublishEventType.Phase, string.Empty))
					goto Cancel;

				if (!Notify("Staging list and lookup tables.", PublishEventType.Phase))
					goto Cancel;
				if (!this.stageLookupData(manifest, pubContext, destDir))
					goto Cancel;
				if (!Notify("List and lookup tables staged.", PublishEventType.Phase))
					goto Cancel;

				if (!Notify("Staging list localization tables.", PublishEventType.Phase))
					goto Cancel;
				if (!this.stageLocalizedLists(manifest, pubContext, destDir))
					goto Cancel;
				if (!Notify("List localization tables staged.", PublishEventType.Phase))
					goto Cancel;

				// The price-list property table is staged only when the context reports price-list
				// property definitions; otherwise a skip notice is still sent and can cancel the
				// run.
				if (pubContext.HasPriceListPropDefs())
				{
					if (!Notify("Staging price-list-specific property table.", PublishEventType.Phase))
						goto Cancel;
					if (!this.stagePriceListPropTable(manifest, pubContext, destDir))
						goto Cancel;
					if (!Notify("Price-list-specific property table staged.", PublishEventType.Phase))
						goto Cancel;
				}
				else
				{
					if (!Notify("Skipping price-list-specific property table.", PublishEventType.Phase))
						goto Cancel;
				}

				if (!Notify("Staging binary data.", PublishEventType.Phase))
					goto Cancel;
				if (!this.stageBinaryData(manifest, pubContext))
					goto Cancel;
				if (!Notify("Binary data staged.", PublishEventType.Phase, string.Empty))
					goto Cancel;

				if (!Notify("Database staging completed.", PublishEventType.Phase))
					goto Cancel;

				NotifyTask(PublishTaskEvent.StagingCompleted);
				Status = PublisherStatus.Successful;
				return manifest;
			}
			catch (Exception)
			{
				Status = PublisherStatus.Failed;
				throw;
			}

		Cancel:
			Status = PublisherStatus.Cancelled;
			return null;
		}

		/// <summary>
		/// The table list holds one entry, so progress is reported as 1 of 1. More tables can be
		/// added to the array without other changes.
		/// </summary>
		private bool stageMiscTables(
			PublishManifest manifest, MpcContext pubContext, string destDir)
		{
			var outerProgressEntryCounter = 0;
			var stager = new MiscTableStager(new TableStageParams(
				pubContext, manifest, destDir, this.TargetFilePrefix, FormattingCulture, this.DatabaseSchemaName,
				new TableStageParams.NotifyDelegate(Notify), new ItemProgressNotifier(NotifyOfItemProgress)
				));

			var tableIds = new string[]
			{
				"CT_ExtDatabase"
			};

			foreach (var tableId in tableIds)
			{
				++outerProgressEntryCounter;

				if (!this.NotifyStaging(tableId, outerProgressEntryCounter, tableIds.Length))
					return false;

				if (!stager.StageMiscTable(tableId))
					return false;

				if (!this.NotifyStaged(tableId))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Each list or lookup configuration is staged in turn. The pending table scripts are
		/// attached to the manifest only after every table succeeds; a cancel returns early and
		/// attaches none.
		/// </summary>
		private bool stageLookupData(PublishManifest manifest, MpcContext pubContext, string destDir)
		{
			var stager = new ListLookupTableStager(new TableStageParams(
				pubContext, manifest, destDir, this.TargetFilePrefix, FormattingCulture, this.DatabaseSchemaName,
				new TableStageParams.NotifyDelegate(Notify), new ItemProgressNotifier(NotifyOfItemProgress)
				));

			var tablesToStage = stager.GetTablesToStage().ToList();
			var outerProgressMax = tablesToStage.Count;
			var outerProgressEntryCounter = 0;

			// preload schema info from DB server to avoid unnecessary queries
			if (!Notify("Loading database schema info."))
				return false;
			// Loads every table definition once so that the per-table staging calls below do not
			// each query the server schema.
			stager.PreloadAllTableDefs();
			if (!Notify("Loaded database schema info."))
				return false;

			foreach (var config in tablesToStage)
			{
				++outerProgressEntryCounter;
				// This label is both shown in progress messages and passed to the stager.
				var tableId = $"({config.TableType.PublisherDisplayTableType()}) {config.Id}";
				if (!this.NotifyStaging(tableId, outerProgressEntryCounter, outerProgressMax))
					return false;

				if (!stager.StageListLookupTable(config, tableId))
					return false;

				if (!this.NotifyStaged(tableId))
					return false;
			}

			stager.AttachPendingManifestTableScripts();

			return true;
		}

		/// <summary>
		/// A configuration whose schema is missing does not stop staging. It is reported through
		/// NotifyMissing and skipped, and only a false return from that notice cancels the run.
		/// </summary>
		private bool stageLocalizedLists(PublishManifest manifest, MpcContext pubContext, string destDir)
		{
			var stager = new LocalizedListTableStager(new TableStageParams(
				pubContext, manifest, destDir, this.TargetFilePrefix, FormattingCulture, this.DatabaseSchemaName,
				new TableStageParams.NotifyDelegate(Notify), new ItemProgressNotifier(NotifyOfItemProgress)
				));

			var tablesToStage = stager.GetTablesToStage().ToList();
			var outerProgressMax = tablesToStage.Count;
			var outerProgressEntryCounter = 0;

			foreach (var config in tablesToStage)
			{
				++outerProgressEntryCounter;
				string tableId = $"({config.TableType.PublisherDisplayTableType()}) {config.Id}";
				if (!this.NotifyStaging(tableId, outerProgressEntryCounter, outerProgressMax))
					return false;

				if (stager.CheckSchemaExistence(config, tableId))
				{
					if (!stager.StageLocalizedListTable(config, tableId))
					{
						return false;
					}

					if (!this.NotifyStaged(tableId))
					{
						return false;
					}
				}
				else if (!this.NotifyMissing(tableId, false))
				{
					return false;
				}
			}

			stager.AttachPendingManifestTableScripts();

			return true;
		}

		/// <summary>
		/// This stager also gets NotifyOfCoercedData, so values changed to fit the price table can
		/// be reported. As with the other stagers, scripts are attached only after a successful
		/// stage.
		/// </summary>
		private bool stagePriceListPropTable(PublishManifest manifest, MpcContext pubContext, string destDir)
		{
			var stager = new PriceExtTableStager(new PriceExtTableStageParams(
				pubContext, manifest, destDir, this.TargetFilePrefix, FormattingCulture, this.DatabaseSchemaName,
				new TableStageParams.NotifyDelegate(Notify), new ItemProgressNotifier(NotifyOfItemProgress),
				NotifyOfCoercedData
				));

			if (!stager.StagePriceExtTable())
				return false;

			stager.AttachPendingManifestTableScripts();

			return true;
		}

		private bool stageBinaryData(PublishManifest manifest, MpcContext mpcPubContext)
		{
			return BinaryDataStager.Stage(manifest, mpcPubContext,
				new BinaryDataStager.NotifyDelegate(Notify));
		}

		/// <summary>
		/// Expects a manifest produced by staging and a StagedContext. It prepares the publish set,
		/// clears CT_WebSettings, publishes tables and database binaries, then runs the compiler's
		/// publish step. A null manifest throws ArgumentNullException, which is caught below and
		/// sets Status to Failed.
		/// </summary>
		protected override void OnPublish(PublishManifest manifest)
		{
			Status = PublisherStatus.Running;
			try
			{
				if (manifest == null)
					throw new ArgumentNullException("manifest", "You must supply a PublishManifest to publish database tables.");

				var pubContext = (StagedContext)Context;
				var db = pubContext.TargetSite.GetDataConnectionInfo();

				NotifyTask(PublishTaskEvent.Publishing);

				if (!this.Notify("Database publishing started.", PublishEventType.Phase))
					goto Cancel;

				if (!this.Notify("Preparing database.", PublishEventType.Phase))
					goto Cancel;
				// Runs before anything is written, so the publish set row for this target
				// identifier exists when tables are loaded.
				DataPublisherBase.PrepPublishSet(db, pubContext.TargetInfo.Ident, manifest.SourceIdentifier);

				try
				{
					// Any failure here is rethrown as a PublishException that keeps the original
					// as its inner exception.
					clearSettingsTables(db);
				}
				catch (Exception ex)
				{
					throw new PublishException("Unable to clear settings tables.", ex);
				}

				if (!this.Notify("Publishing database tables.", PublishEventType.Phase))
					goto Cancel;
				if (!this.doTablePublishing(manifest, pubContext, db))
					goto Cancel;
				if (!this.Notify("Published database tables.", PublishEventType.Phase, string.Empty))
					goto Cancel;

				if (!this.Notify("Publishing binary data.", PublishEventType.Phase))
					goto Cancel;
				if (!doBinaryPublishing(manifest, pubContext, db))
					goto Cancel;
				if (!Notify("Published binary data.", PublishEventType.Phase, string.Empty))
					goto Cancel;

				// The compiler publish runs after tables and binaries are in place. No Notify
				// guards it, so it cannot be cancelled by a notice.
				compilePublish(manifest);

				if (!Notify("Database publishing completed.", PublishEventType.Phase))
					goto Cancel;

				NotifyTask(PublishTaskEvent.PublishingCompleted);
				Status = PublisherStatus.Successful;
			}
			catch (Exception)
			{
				Status = PublisherStatus.Failed;
				throw;
			}

			return;

		Cancel:
			Status = PublisherStatus.Cancelled;
			return;
		}

		/// <summary>
		/// The steps are ordered so that table data loads into a database with indexes disabled.
		/// The before-publish scripts run first and the after-publish scripts see the loaded data.
		/// postOpDatabaseCleanup re-enables the indexes through optimizeData at the end. Any false
		/// return stops the sequence and is treated as a cancel.
		/// </summary>
		private bool doTablePublishing(PublishManifest manifest, StagedContext pubContext, DataConnectionInfo db)
		{
			if (pubContext.TargetSite == null)
				throw new PublishException("Missing Target Site information.");

			if (!this.RunManifestScripts(manifest.EnumTableScripts(TableScriptExecutionSuccession.BeforePublish), pubContext, db))
				return false;

			if (!this.DisableIndexes(db))
				return false;

			if (!this.PublishTables(manifest.EnumTables(), manifest.TableCount, NamedStagingFolder.Tables, pubContext,
				PublishSupportSettings.BatchSize, db))
				return false;

			if (!this.RunManifestScripts(manifest.EnumTableScripts(TableScriptExecutionSuccession.AfterPublish), pubContext, db))
				return false;

			if (!this.doPostPublishTasks(manifest, pubContext, db))
				return false;

			if (!this.postOpDatabaseCleanup(db))
				return false;

			return true;
		}

		/// <summary>
		/// Only binaries whose SourceType is Database are published here; other binary entries in
		/// the manifest are left untouched by this method.
		/// </summary>
		private bool doBinaryPublishing(PublishManifest manifest, StagedContext pubContext, DataConnectionInfo db)
		{
			if (pubContext.TargetSite == null)
				throw new PublishException("Missing Target Site information.");

			var dbBinaries = manifest.EnumBinaries().Where(
				b => b.SourceType == PublishManifestBinaryInfo.BinarySourceType.Database).ToList();
			if (!PublishBinaries(dbBinaries, NamedStagingFolder.Binaries, pubContext, db))
				return false;

			return true;
		}

		/// <summary>
		/// Price cleanup runs only if the license update returned true.
		/// </summary>
		private bool doPostPublishTasks(PublishManifest manifest, StagedContext pubContext, DataConnectionInfo db)
		{
			var success = this.updateLicenseInformation(manifest.SourceIdentifier, db);
			if (success)
				success = cleanupPriceData(db, this.PublishSetId);

			return success;
		}

		/// <summary>
		/// Progress notices are sent only when verbose events can be shown; in that case a false
		/// Notify result cancels before or after the update.
		/// </summary>
		private bool updateLicenseInformation(PublishSourceIdentifier sourceIdentifier, DataConnectionInfo db)
		{
			if (this.CanShowEvent(Verbosity.Verbose) &&
				!this.Notify("Updating license information.", PublishEventType.Phase, string.Empty))
				return false;

			// The UPDATE has no WHERE clause, so every row of CT_Renlerio receives the same
			// values. OrganizationName is sized to 50 characters and LicenseKey to 19, and MNM is
			// sent as 1 or 0.
			using (var cmd = new DataCommand(
				"UPDATE CT_Renlerio SET RUC=@RUC, SKU=@SKU, MNM=@MNM, OrganizationName=@OrganizationName, LicenseKey=@LicenseKey")
			{
				Credentials = db.DatabaseCredentials,
				CommandTimeout = db.CommandTimeout
			})
			{
				cmd.AddParameter("@RUC", DataType.Integer).Value = sourceIdentifier.RegisteredUserCount;
				cmd.AddParameter("@SKU", DataType.Integer).Value = sourceIdentifier.ProductSku;
				cmd.AddParameter("@MNM", DataType.Bit).Value = sourceIdentifier.RegisteredUserCountMayNotMatch ? 1 : 0;
				cmd.AddParameter("@OrganizationName", DataType.VarChar, 50).Value = sourceIdentifier.RegisteredOrgName;
				cmd.AddParameter("@LicenseKey", DataType.VarChar, 19).Value = sourceIdentifier.RegisteredLicenseKey;
				Data.Execute(cmd);
			}

			if (this.CanShowEvent(Verbosity.Verbose) &&
				!this.Notify("License information updated.", PublishEventType.Phase, string.Empty))
				return false;

			return true;
		}

		/// <summary>
		/// Shrinks the database log file. Version 8 finds the log by name pattern in sysfiles, and
		/// any other nonzero version reads sys.database_files. A version of 0 throws, which
		/// postOpDatabaseCleanup turns into a warning.
		/// </summary>
		private static void compactDatabaseFiles(DataConnectionInfo db)
		{
			string shrinkQuery = null;
			int serverVersion = DataUtil.GetServerVersion(db.DatabaseCredentials.GetServerCredentials());
			if (serverVersion != 0)
			{
				if (serverVersion == 8)
				{
					shrinkQuery = @"
                     DECLARE @log sysname
                     SET @log = ( SELECT RTRIM(name) FROM sysfiles WHERE RTRIM(name) LIKE '%_Log' )
                     DBCC SHRINKFILE ( @log )
                  ";
				}
				else
				{
					shrinkQuery = @"
                     DECLARE @log sysname
                     SET @log = ( SELECT name FROM sys.database_files WHERE type = 1 )
                     DBCC SHRINKFILE ( @log )
                  ";
				}
			}

			if (shrinkQuery == null)
				throw new Exception("Unable to determine the version of SQL Server.");

			using (var clean = new DataCommand(shrinkQuery))
			{
				clean.Credentials = db.DatabaseCredentials;
				clean.CommandTimeout = db.CommandTimeout;
				Data.Execute(clean);
			}
		}

		/// <summary>
		/// Merges the compiler's staged manifest into the one given and returns the result.
		/// </summary>
		private PublishManifest compileStage(PublishManifest manifest)
		{
			return this.compile(manifest, true);
		}

		private void compilePublish(PublishManifest manifest)
		{
			this.compile(manifest, false);
		}

		/// <summary>
		/// Passes a null manifest, which is safe only because the data maintenance branch never
		/// touches the manifest.
		/// </summary>
		private void compileDataMaint()
		{
			this.compile(null, false, true);
		}

		/// <summary>
		/// Runs a CompilerPublisher with this publisher's context, verbosity and flags. Its events
		/// are forwarded through Notify while it runs. Exactly one of three actions runs: data
		/// maintenance, staging with a merge, or publishing the given manifest. The manifest is
		/// returned unchanged except in the staging case.
		/// </summary>
		private PublishManifest compile(PublishManifest manifest, bool isStageOnly, bool isDataMaint = false)
		{
			// compile and deploy the data
			var nestedPublisher = new CompilerPublisher(this.Context, this.MaxEventVerbosity)
			{
				DoCompile = this.DoCompile,
				DoPreCompile = this.DoPreCompile,
				SuppressCircularRefDetection = this.SuppressCircularRefDetection
			};
			nestedPublisher.PublishFeedback += this.Compiler_PublishFeedback;

			if (isDataMaint)
			{
				nestedPublisher.DataMaint();
			}
			else if (isStageOnly)
			{
				var secondManifest = nestedPublisher.StageData();
				// The merged manifest uses the include options of the first manifest and the
				// context's target info.
				manifest = PublishManifest.Merge(Context.TargetInfo, manifest.IncludeOptions, manifest, secondManifest);
			}
			else
			{
				nestedPublisher.Publish(manifest);
			}

			nestedPublisher.PublishFeedback -= this.Compiler_PublishFeedback;

			return manifest;
		}

		private void Compiler_PublishFeedback(object sender, PublishEventArgs e)
		{
			this.Notify(e);
		}

		/// <summary>
		/// Deletes every CT_WebSettings row, not just those of one publish set. Publishing calls it
		/// after preparing the set, and purging calls it after all sets are removed.
		/// </summary>
		private static void clearSettingsTables(DataConnectionInfo db)
		{
			using (var cmd = new DataCommand("DELETE CT_WebSettings"))
			{
				cmd.Credentials = db.DatabaseCredentials;
				cmd.CommandTimeout = db.CommandTimeout;
				Data.Execute(cmd);
			}
		}

		/// <summary>
		/// Removes one publish set: its CT_PublishSet row and its list, lookup and price objects.
		/// It then deletes its compiled config and script files and purges obsolete files. Progress
		/// is reported as steps 0 to 3 of 3. Compaction, index rebuild and global cache updates run
		/// only when isAlsoPublishing is No.
		/// </summary>
		protected override void OnUnpublish(IsAlsoPublishing isAlsoPublishing)
		{
			Status = PublisherStatus.Running;
			var progressEntryCounter = 0;

			try
			{
				NotifyTask(PublishTaskEvent.Unpublishing);

				if (!this.Notify("Database unpublishing started.", PublishEventType.Phase, progressEntryCounter++, 3))
					goto Cancel;

				var pubSetGuid = this.PublishSetGuid;
				var db = this.Context.TargetSite.GetDataConnectionInfo();

				// The numeric id is read before the publish set row is deleted; object names and
				// script file names below are built from it.
				var pubSetId = DataPublisherBase.ReadExistingTargetSitePubSetId(db, PublishSetGuid);

				if (!this.Notify("Deleting publish set data.", PublishEventType.Phase))
					goto Cancel;
				deletePublishSet(db, pubSetGuid);
				removePublishSetSpecificTables(db, pubSetId, this.Context);

				if (isAlsoPublishing == IsAlsoPublishing.No)
				{
					postOpDatabaseCleanup(db);
				}

				if (!this.Notify("Deleted publish set data.", PublishEventType.Phase, progressEntryCounter++, 3))
					goto Cancel;

				if (!this.Notify("Deleting compiled configuration files.", PublishEventType.Phase))
					goto Cancel;
				var databaseName = db.DatabaseCredentials.Database;
				// Compiled files use two naming schemes, and both are removed. For a GUID g and
				// database Sales, the first set removes g_Sales_*.xml, and the later set removes
				// g_*.xml. For publish set 3, the legacy list pattern becomes Sales_3_*Lists.js.
				this.clearFolder("config", $"{pubSetGuid}_{databaseName}_*.xml");
				this.clearFolder("config", $"{pubSetGuid}_{databaseName}_*.cfg");
				this.clearFolder("config", $"{pubSetGuid}_{databaseName}-cache.config");
				this.clearFolder("scripts", string.Format(DatabasePublisher.LegacyDelSpec_ListScriptFileName, databaseName, PublishSetId));
				this.clearFolder("scripts", string.Format(DatabasePublisher.LegacyDelSpec_FormatScriptFileName, databaseName));
				this.clearFolder("config", $"{pubSetGuid}_*.xml");
				this.clearFolder("config", $"{pubSetGuid}_*.cfg");
				this.clearFolder("config", $"{pubSetGuid}-cache.config");
				this.clearFolder("scripts", string.Format(DatabasePublisher.DelSpec_ListScriptFileName, PublishSetId));
				if (!this.Notify("Deleted compiled configuration files.", PublishEventType.Phase,
					progressEntryCounter++, 3))
					goto Cancel;

				if (!this.Notify("Purging obsolete files.", PublishEventType.Phase))
					goto Cancel;
				clearObsoleteFiles();
				if (!this.Notify("Purged obsolete files.", PublishEventType.Phase, progressEntryCounter++, 3))
					goto Cancel;

				if (!this.Notify("Updating global cache files.", PublishEventType.Phase))
					goto Cancel;
				if (isAlsoPublishing == IsAlsoPublishing.No)
				{
					UpdateGlobalCacheFiles();
				}
				if (!this.Notify("Updated global cache files.", PublishEventType.Phase))
					goto Cancel;

				if (!this.Notify("Database unpublishing completed.", PublishEventType.Phase))
					goto Cancel;

				NotifyTask(PublishTaskEvent.UnpublishingCompleted);
				Status = PublisherStatus.Successful;
			}
			catch (Exception)
			{
				Status = PublisherStatus.Failed;
				throw;
			}

			return;

		Cancel:
			Status = PublisherStatus.Cancelled;
			return;
		}

		/// <summary>
		/// Removes every published set from the target database and clears CT_WebSettings. It then
		/// deletes compiled files for all sets using wildcard patterns. The publish set ids are
		/// read once, before any deletion, so each set present at the start is removed.
		/// </summary>
		protected override void OnPurge(IsAlsoPublishing isAlsoPublishing)
		{
			Status = PublisherStatus.Running;
			var pubSetIds = this.Context.GetPublishedSetIds();

			try
			{
				NotifyTask(PublishTaskEvent.Unpublishing);

				if (!this.Notify("Data purging started.", PublishEventType.Phase, 0, 3))
					goto Cancel;

				if (!this.Notify("Purging from database.", PublishEventType.Phase))
					goto Cancel;
				var db = this.Context.TargetSite.GetDataConnectionInfo();

				unpublishAll(db, pubSetIds, this.Context);

				clearSettingsTables(db);

				if (isAlsoPublishing == IsAlsoPublishing.No)
				{
					postOpDatabaseCleanup(db);
				}

				if (!this.Notify("Purged from database.", PublishEventType.Phase, 1, 3))
					goto Cancel;

				if (!this.Notify("Purging compiled configuration files.", PublishEventType.Phase))
					goto Cancel;
				var databaseName = db.DatabaseCredentials.Database;
				// "*" replaces the GUID and publish set id, so the list pattern becomes
				// Sales_*_*Lists.js for database Sales and *_*Lists.js in the newer form.
				this.clearFolder("config", $"*_{databaseName}_*.xml");
				this.clearFolder("config", $"*_{databaseName}_*.cfg");
				this.clearFolder("config", $"*_{databaseName}-cache.config");
				this.clearFolder("scripts", string.Format(
					DatabasePublisher.LegacyDelSpec_ListScriptFileName, databaseName, "*"));
				this.clearFolder("scripts", string.Format(
					DatabasePublisher.LegacyDelSpec_FormatScriptFileName, databaseName));
				this.clearFolder("config", "*.cfg");
				this.clearFolder("config", "*-cache.config");
				this.clearFolder("scripts", string.Format(DatabasePublisher.DelSpec_ListScriptFileName, "*"));
				this.clearFolder("scripts", DatabasePublisher.DelSpec_FormatScriptFileName);
				if (!this.Notify("Purged compiled configuration files.", PublishEventType.Phase, 2, 3))
					goto Cancel;

				if (!this.Notify("Purging obsolete files.", PublishEventType.Phase))
					goto Cancel;
				clearObsoleteFiles();
				if (!this.Notify("Purged obsolete files.", PublishEventType.Phase, 3, 3))
					goto Cancel;

				if (!this.Notify("Data purging completed.", PublishEventType.Phase))
					goto Cancel;

				NotifyTask(PublishTaskEvent.UnpublishingCompleted);
				Status = PublisherStatus.Successful;
			}
			catch (Exception)
			{
				Status = PublisherStatus.Failed;
				throw;
			}

			return;

		Cancel:
			Status = PublisherStatus.Cancelled;
			return;
		}

		/// <summary>
		/// Runs the maintenance tasks chosen in the context's DataMaintOption flags. Compile and
		/// RegenIds share one compiler run; optimize compacts the database and rebuilds indexes.
		/// </summary>
		public void DataMaint()
		{
			Status = PublisherStatus.Running;

			var options = this.Context.DataMaintOption;
			bool doCompile = (options & DataMaintOption.Compile) != 0;
			bool doRegenIds = (options & DataMaintOption.RegenIds) != 0;
			bool doOptimize = (options & DataMaintOption.Optimize) != 0;

			// Compile and RegenIds count as one step. With Compile and Optimize set, totalSteps is
			// 2 and the notices report steps 0, 1 and 2. With no flags set it is 0, and only the
			// start, nothing-to-do and finish notices are sent.
			int totalSteps = (doCompile || doRegenIds ? 1 : 0) + (doOptimize ? 1 : 0);
			int stepsEntered = 0;

			try
			{
				NotifyTask(PublishTaskEvent.Publishing);

				if (!this.Notify("Database maintenance started.", PublishEventType.Phase, stepsEntered++, totalSteps))
					goto Cancel;

				var db = this.Context.TargetSite.GetDataConnectionInfo();

				if (doCompile || doRegenIds)
				{
					if (!this.Notify("Compiling.", PublishEventType.Phase, stepsEntered++, totalSteps))
						goto Cancel;
					this.compileDataMaint();
				}

				// optimize must follow compile
				if (doOptimize)
				{
					if (!this.Notify("Optimizing.", PublishEventType.Phase, stepsEntered++, totalSteps))
						goto Cancel;
					if (!postOpDatabaseCleanup(db))
						goto Cancel;
					if (!this.Notify("Optimized.", PublishEventType.Phase))
						goto Cancel;
				}

				// The result of this notice is ignored, so it cannot cancel the run.
				if (doCompile == false && doRegenIds == false && doOptimize == false)
					this.Notify("No data maintenance tasks specified; nothing to do.", PublishEventType.Detail);

				if (!this.Notify("Database maintenance finished.", PublishEventType.Phase))
					goto Cancel;

				NotifyTask(PublishTaskEvent.PublishingCompleted);
				Status = PublisherStatus.Successful;
			}
			catch (Exception)
			{
				Status = PublisherStatus.Failed;
				throw;
			}

			return;

		Cancel:
			Status = PublisherStatus.Cancelled;
			return;
		}

		/// <summary>
		/// Null ids throw. For each set, the CT_PublishSet row is deleted first, then the set's
		/// list, lookup and price objects are dropped.
		/// </summary>
		private static void unpublishAll(DataConnectionInfo targetConnInfo, IEnumerable<PublishSetIdentifier> publishedIds, PublishContextBase pubContext)
		{
			if (publishedIds == null)
				throw new ArgumentNullException(nameof(publishedIds));

			foreach (var psInfo in publishedIds)
			{
				deletePublishSet(targetConnInfo, psInfo.PublishSetId);
				removePublishSetSpecificTables(targetConnInfo, psInfo.PublishSetId, pubContext);
			}
		}

		/// <summary>
		/// Deletes matching files in the subfolder of every target publish folder; folders that do
		/// not exist are skipped.
		/// </summary>
		private void clearFolder(string subDir, string fileSpec)
		{
			foreach (var dir in this.GetTargetPublishFolders(subDir))
			{
				if (Directory.Exists(dir))
					DirectoryExt.DeleteFiles(dir, fileSpec, false);
			}
		}

		private void clearObsoleteFiles()
		{
			this.clearFolder("scripts", "DependentLists.js");
		}

		/// <summary>
		/// A compaction error is reported only as a warning, and the run continues if that warning
		/// is accepted. Index rebuilding then runs through optimizeData. The result is false as
		/// soon as any notice returns false or index enabling fails.
		/// </summary>
		private bool postOpDatabaseCleanup(DataConnectionInfo db)
		{
			bool success = this.Notify("Optimizing data (compacting database files).", PublishEventType.Phase, string.Empty);
			if (success)
			{
				try
				{
					compactDatabaseFiles(db);
				}
				catch (Exception ex)
				{
					success = this.Notify("Error while compacting database files: " + ex.Message, PublishEventType.Warning);
				}
			}
			if (success)
			{
				success = this.Notify("Optimizing data (building database indexes).", PublishEventType.Phase, string.Empty);
				if (success)
					success = optimizeData(db);
			}

			return success;
		}

		/// <summary>
		/// Deletes, for this publish set, non-'All' price rows in categories whose Price property
		/// comes from a source type marked Calculated. A database error becomes a warning. The
		/// method returns false only if that warning or a verbose notice is refused.
		/// </summary>
		private bool cleanupPriceData(DataConnectionInfo db, int publishSetId)
		{
			var success = true;
			if (this.CanShowEvent(Verbosity.Verbose))
			{
				success = this.Notify("Performing price record cleanup.", PublishEventType.Phase, string.Empty);
			}
			if (success)
			{
				try
				{
					using (var cmd = new DataCommand(
						"DELETE FROM CT_Price WHERE PublishSetID = @publishSetID AND SeriesID <> 'All' AND "
						+ "CatID IN(SELECT cp.CatID FROM CT_CatProp cp INNER JOIN CT_SourceType st ON st.PublishSetID = cp.PublishSetID AND cp.Source = st.Source "
							+ "WHERE cp.PublishSetID = @publishSetID AND cp.PropID = 'Price' AND st.Calculated = 1)",
						CommandType.Text)
						)
					{
						cmd.Credentials = db.DatabaseCredentials;
						cmd.CommandTimeout = db.CommandTimeout;
						cmd.AddParameter(Token_PublishSetId, DataType.Int).Value = publishSetId;
						// This overrides the connection timeout set just above, so the delete runs
						// with a timeout of 0.
						cmd.CommandTimeout = 0;
						Data.Execute(cmd);
					}
				}
				catch (Exception ex)
				{
					if (!this.Notify("Error while cleaning up price records: " + ex.Message, PublishEventType.Warning))
					{
						return false;
					}
				}
			}
			if (success && this.CanShowEvent(Verbosity.Verbose))
			{
				success = this.Notify("Price record cleanup complete.", PublishEventType.Phase, string.Empty);
			}

			return success;
		}

		private bool optimizeData(DataConnectionInfo db)
		{
			return this.EnableIndexes(db);
		}

		/// <summary>
		/// Both overloads delete the CT_PublishSet row, one by numeric id and one by GUID. Each
		/// sets the timeout to 0 after the connection's timeout.
		/// </summary>
		private static void deletePublishSet(DataConnectionInfo db, int publishSetId)
		{
			using (var cmd = new DataCommand("DELETE FROM CT_PublishSet WHERE PublishSetID = @publishSetID", CommandType.Text))
			{
				cmd.Credentials = db.DatabaseCredentials;
				cmd.CommandTimeout = db.CommandTimeout;
				cmd.AddParameter(Token_PublishSetId, DataType.Int).Value = publishSetId;
				cmd.CommandTimeout = 0;
				Data.Execute(cmd);
			}
		}

		private static void deletePublishSet(DataConnectionInfo db, Guid publishSetGuid)
		{
			using (var cmd = new DataCommand("DELETE FROM CT_PublishSet WHERE PublishSetGUID = @publishSetGuid", CommandType.Text))
			{
				cmd.Credentials = db.DatabaseCredentials;
				cmd.CommandTimeout = db.CommandTimeout;
				cmd.AddParameter("@publishSetGuid", DataType.Guid).Value = publishSetGuid;
				cmd.CommandTimeout = 0;
				Data.Execute(cmd);
			}
		}

		private static void removePublishSetSpecificTables(DataConnectionInfo db, int pubSetId, PublishContextBase pubContext)
		{
			removeListLookupTables(db, pubSetId, pubContext);
			removePriceListPropTable(db, pubSetId);
		}

		/// <summary>
		/// Contexts other than MpcContext and StagedContext leave both option sets null. In that
		/// case the early return below cannot fire and no object is filtered out, so every list and
		/// lookup object of the set is dropped.
		/// </summary>
		private static void removeListLookupTables(DataConnectionInfo db, int publishSetId, PublishContextBase pubContext)
		{
			ExcludePublishOptions excludePublishOptions = null;
			SelectivePublishOptions selectivePublishOptions = null;

			if (pubContext is MpcContext mpcPubContext)
			{
				excludePublishOptions = mpcPubContext.ExcludePublishOptions;
				selectivePublishOptions = mpcPubContext.SelectivePublishOptions;
			}
			else if (pubContext is StagedContext stagedPubContext)
			{
				excludePublishOptions = stagedPubContext.ExcludePublishOptions;
				selectivePublishOptions = stagedPubContext.SelectivePublishOptions;
			}

			removeListLookupTables(db, publishSetId, excludePublishOptions, selectivePublishOptions, PublishSelectiveType.Lists);
			removeListLookupTables(db, publishSetId, excludePublishOptions, selectivePublishOptions, PublishSelectiveType.LookupTables);
		}

		private static void removeListLookupTables(DataConnectionInfo db, int publishSetId, 
			ExcludePublishOptions excludePublishOptions, SelectivePublishOptions selectivePublishOptions, PublishSelectiveType selectiveType)
		{
			// Nothing is dropped when the exclude options report IsAllPublishIds for this type and
			// the selective options hold no entry for it.
			if (excludePublishOptions != null && excludePublishOptions.IsAllPublishIds(selectiveType)
				&& selectivePublishOptions != null && !selectivePublishOptions.ContainsType(selectiveType))
			{
				return;
			}

			var objects = getListLookupTables(db, publishSetId, excludePublishOptions, selectivePublishOptions, selectiveType);
			if (objects != null)
			{
				foreach (var pair in objects)
				{
					DataPublisherBase.DropObject(db, pair.First, pair.Second);
				}
			}
		}

		/// <summary>
		/// Finds views and tables of the publish set by name prefix, then keeps only those whose id
		/// passes the exclude and selective filters. Types other than Lists and LookupTables return
		/// null, which the caller skips.
		/// </summary>
		private static IEnumerable<Pair<string>> getListLookupTables(DataConnectionInfo db, int publishSetId, 
			ExcludePublishOptions excludePublishOptions, SelectivePublishOptions selectivePublishOptions,
			PublishSelectiveType selectiveType)
		{
			string viewNameTemplate, tableNameTemplate;

			switch (selectiveType)
			{
				case PublishSelectiveType.Lists:
					// The id is zero-padded to four digits, so publish set 7 gives the pattern
					// listv0007%.
					viewNameTemplate = "SELECT [name] FROM sys.views WHERE [type] = 'V' AND [name] LIKE 'listv{0:0000}%'";
					tableNameTemplate = "SELECT [name] FROM sys.tables WHERE [type] = 'U' AND [name] LIKE 'listt{0:0000}%'";
					break;

				case PublishSelectiveType.LookupTables:
					viewNameTemplate = "SELECT [name] FROM sys.views WHERE [type] = 'V' AND [name] LIKE 'lookv{0:0000}%'";
					tableNameTemplate = "SELECT [name] FROM sys.tables WHERE [type] = 'U' AND [name] LIKE 'lookt{0:0000}%'";
					break;

				default:
					return null;
			}

			IList<Pair<string>> results = new List<Pair<string>>();
			List<Pair<string>> tempResults = new List<Pair<string>>();

			// get all list/lookup tables and views
			foreach (var viewName in ReadStrings(db, string.Format(viewNameTemplate, publishSetId)))
			{
				tempResults.Add(new Pair<string>("VIEW", viewName));
			}
			foreach (var tableName in ReadStrings(db, string.Format(tableNameTemplate, publishSetId)))
			{
				tempResults.Add(new Pair<string>("TABLE", tableName));
			}

			// filter out list/lookup tables and views that are to be excluded from publishing
			var excludeIds = excludePublishOptions?.GetPublishIds(selectiveType);
			var publishIds = selectivePublishOptions?.GetPublishIds(selectiveType);
			foreach (var tempResult in tempResults)
			{
				// The id is the last underscore-separated part, or the one before it when the name
				// ends in Lang. Both listt0007_Colors and listt0007_Colors_Lang yield Colors.
				var objectParts = tempResult.Second.Split('_');
				var objectLookupId = !tempResult.Second.EndsWith("Lang", StringComparison.OrdinalIgnoreCase)
					? objectParts[objectParts.Length - 1] : objectParts[objectParts.Length - 2];
				// With no exclude ids every object is kept. Otherwise an object is kept if its id
				// is not excluded and it is either in the selective ids or no selective ids exist.
				if (excludeIds == null
					|| (!excludeIds.Contains(objectLookupId) && (publishIds == null || publishIds.Contains(objectLookupId))))
				{
					results.Add(tempResult);
				}
			}

			return results;
		}

		/// <summary>
		/// For set 7, this drops price0007_PriceListItems and price0007_PriceListItemsByCat as
		/// inline table functions and price0007_PriceExt as a user table.
		/// </summary>
		private static void removePriceListPropTable(DataConnectionInfo db, int publishSetId)
		{
			removeObject(db, "FUNCTION", "IF", string.Format("price{0:0000}_PriceListItems", publishSetId));
			removeObject(db, "FUNCTION", "IF", string.Format("price{0:0000}_PriceListItemsByCat", publishSetId));
			removeObject(db, "TABLE", "U", string.Format("price{0:0000}_PriceExt", publishSetId));
		}

		/// <summary>
		/// The object is dropped only when sys.objects has a row with that exact name and type
		/// code, so a missing object is passed over without error.
		/// </summary>
		private static void removeObject(DataConnectionInfo db, string objectType, string objectTypeCode, string objectName)
		{
			var actualObjectName = ReadStrings(db, "SELECT [name] FROM sys.objects WHERE [type] = '" + objectTypeCode + "' AND [name] = '" + objectName + "'").FirstOrDefault();
			if (actualObjectName != null)
			{
				DataPublisherBase.DropObject(db, objectType, actualObjectName);
			}
		}

		/// <summary>
		/// Checks CRM access in two stages, authentication first and then metadata query rights;
		/// the second runs only if the first succeeded. A failure sends a detail notice naming the
		/// attempted user, then throws a PublishException carrying the original message. Otherwise
		/// it returns true.
		/// </summary>
		private bool verifyMSCrmAccess(MSCrmIntegration crmIntegration)
		{
			var success = true;

			var crmIdent = crmIntegration.CopyCrmIdentifier();
			Exception exception = null;
			string errMsg = null;
			var attemptedUsername = getAttemptedUsername(crmIntegration.ServiceCredential);

			// attempt to authenticate
			try
			{
				MSCrmPubUtil.WhoAmI(crmIdent);
			}
			catch (Exception ex)
			{
				exception = ex;
				errMsg = !string.IsNullOrEmpty(attemptedUsername)
					? string.Format("Unable to authenticate to CRM with the given user credentials ({0}).", attemptedUsername)
					: "Unable to authenticate to CRM with the publishing user.";
			}

			if (exception == null)
			{
				// attempt to get metadata that we know will be queried during publishing
				try
				{
					MSCrmPubUtil.CheckMetadataQueryAccess(crmIdent);
				}
				catch (Exception ex)
				{
					exception = ex;
					errMsg = !string.IsNullOrEmpty(attemptedUsername)
						? string.Format("Given user credentials ({0}) not authorized to query CRM metadata.", getAttemptedUsername(crmIntegration.ServiceCredential))
						: "Publishing user is not authorized to query CRM metadata.";
				}
			}

			if (exception != null)
			{
				Notify(errMsg, PublishEventType.Detail);
				throw new PublishException(exception.Message, exception);
			}

			return success;
		}

		private enum CrmCheckStatus
		{
			NotChecked,
			Checking,
			Succeeded,
			Failed
		}

		private static string getAttemptedUsername(NetworkCredential cred)
		{			
			// user cred may not be specified and/or may not include a username, in which case we need to use the default network credentials
			if (cred == null || string.IsNullOrEmpty(cred.UserName))
			{
				cred = CredentialCache.DefaultNetworkCredentials;
			}

			// return what we came up with
			return (string.IsNullOrEmpty(cred.Domain) ? string.Empty : cred.Domain + @"\") + cred.UserName;
		}

		/// <summary>
		/// The CRM check runs only after the base check leaves Status neither Failed nor Cancelled.
		/// It also requires the target site to have an MSCrmIntegration and
		/// ValidateIntegrationFields set. A failed CRM check arrives as an exception, which the
		/// catch turns into Failed.
		/// </summary>
		public override void CheckPrepublishability()
		{
			Status = PublisherStatus.Running;
			try
			{
				base.CheckPrepublishability();

				if (this.Status != PublisherStatus.Failed && this.Status != PublisherStatus.Cancelled)
				{
					// validate MS CRM integration if configured
					var validateIntegrationFields = Context.TargetSite != null && Context.TargetSite.ValidateIntegrationFields;
					var crmIntegration = Context.TargetSite?.Integration as MSCrmIntegration;
					var crmCheckSuccess = true;
					if (crmIntegration != null && validateIntegrationFields)
					{
						crmCheckSuccess = verifyMSCrmAccess(crmIntegration);
					}

					// set checkout status
					Status = crmCheckSuccess
						? PublisherStatus.Successful
						: PublisherStatus.Failed;
				}
			}
			catch
			{
				this.Status = PublisherStatus.Failed;
				throw;
			}
		}

		/// <summary>
		/// Rejects the publish if another set already has this name or defines any series this set
		/// would publish. Either check throws a PublishException, and Status becomes Failed.
		/// </summary>
		public override void CheckPublishability()
		{
			Status = PublisherStatus.Running;
			try
			{
				base.CheckPublishability();
				var pubContext = (StagedContext)Context;

				// reject if the publish set name already exists
				verifyPubSetNameUniqueness(pubContext);

				// reject series that are already published
				verifySeriesUniqueness(pubContext);

				Status = PublisherStatus.Successful;
			}
			catch
			{
				Status = PublisherStatus.Failed;
				throw;
			}
		}

		/// <summary>
		/// Any row with the same name but a different id is enough to reject the publish.
		/// </summary>
		private static void verifyPubSetNameUniqueness(StagedContext pubContext)
		{
			using (var cmd = new DataCommand(
				"SELECT PublishSetID, [Name] FROM CT_PublishSet WHERE PublishSetID <> @publishSetId AND [Name] = @publishSetName", CommandType.Text))
			{
				cmd.Credentials = pubContext.TargetSite.CopyDatabaseCredentials();
				cmd.CommandTimeout = pubContext.TargetSite.CommandTimeout;

				cmd.Parameters.AddWithValue("@publishSetId", pubContext.TargetInfo.Ident.PublishSetId);
				cmd.Parameters.AddWithValue("@publishSetName", pubContext.TargetInfo.Ident.PublishSetName);

				using (var reader = Data.GetDataReader(cmd))
				{
					if (reader.Read())
					{
						throw new PublishException("There is a different database with the same name already published.");
					}
				}
			}
		}

		/// <summary>
		/// Collects series of other publish sets that overlap this set's series, grouped by owning
		/// set name, and throws one message listing all of them.
		/// </summary>
		private static void verifySeriesUniqueness(StagedContext pubContext)
		{
			var seriesFilter = new SimpleWhereBuilder();
			var seriesIdList = pubContext.SeriesIdList;
			seriesFilter.AppendExpression("s.PublishSetID <> @publishSetId");
			// For all series, the overlap is tested against the series this set has in CT_Series;
			// otherwise against an IN clause built from the explicit id list.
			if (seriesIdList == SeriesIdList.AllSeries)
			{
				// site all series
				seriesFilter.AppendExpression("s.SeriesID IN (SELECT SeriesID FROM CT_Series WHERE PublishSetID = @publishSetId)");
			}
			else
			{
				// site some series
				seriesFilter.AppendExpression(seriesIdList.CreateSqlInClause("s.SeriesID"));
			}

			var seriesQuery = "SELECT s.PublishSetID, p.Name AS [PublishSetName], s.SeriesID FROM CT_Series s INNER JOIN CT_PublishSet p ON p.PublishSetID = s.PublishSetID " + seriesFilter;

			// check for duplicates
			var serieses = new Dictionary<string, List<string>>();
			using (var cmd = new DataCommand(seriesQuery, CommandType.Text))
			{
				cmd.Credentials = pubContext.TargetSite.CopyDatabaseCredentials();
				cmd.CommandTimeout = pubContext.TargetSite.CommandTimeout;

				cmd.AddParameter("@publishSetId", DataType.Int).Value = pubContext.TargetInfo.Ident.PublishSetId;

				using (var reader = Data.GetDataReader(cmd))
				{
					while (reader.Read())
					{
						// Rows whose PublishSetID is null are skipped.
						if (!reader.IsDBNull(0))
						{
							// publish set name
							var publishSetName = reader.GetString(1);
							if (!serieses.ContainsKey(publishSetName))
								serieses.Add(publishSetName, new List<string>());
							// series id
							serieses[publishSetName].Add(reader.GetString(2));
						}
					}
				}
			}

			// prepare and issue error when duplicates are found
			if (serieses.Count > 0)
			{
				// Entries are joined with "; ", so two conflicting sets give two "Publish set ...
				// defines ..." clauses in one message.
				var delimitedString = new DelimitedString("; ");
				foreach (var series in serieses)
				{
					delimitedString.Append(string.Format("Publish set \"{0}\" defines {1}", series.Key, SeriesIdList.Create(series.Value.ToArray()).CreateStringList()));
				}
				throw new PublishException(string.Format("You are attempting to publish series that are already defined by one or more publish sets.  {0}", delimitedString));
			}
		}
        #endregion
        #region Constants
        private const string NewSpec_ListScriptFileName = "{0}_Lists.js";
		/// <summary>
		/// Placeholder {0} takes the publish set id, or "*" when purging.
		/// LegacyDelSpec_ListScriptFileName also takes the database name first.
		/// </summary>
		private const string DelSpec_ListScriptFileName = "{0}_*Lists.js";
		private const string LegacyDelSpec_ListScriptFileName = "{0}_{1}_*Lists.js";

		private const string NewSpec_FormatScriptFileName = DatabasePublisher.DelSpec_FormatScriptFileName;
		private const string DelSpec_FormatScriptFileName = "Formats.js";
		private const string LegacyDelSpec_FormatScriptFileName = "{0}_Formats.js";
		#endregion
	}
}
