/*
 * Stages and publishes compiled configuration for publish sets. Staging can pre-compile each
 * series into a file under the staging root and queue CT_SeriesCat and CT_Category update scripts
 * on the manifest. Publishing writes database binaries, then compiles series, rules, lists and
 * formats into the target config and scripts folders, validates integration field mappings and
 * refreshes cache files. Unpublish and purge delete compiled files by name pattern, and DataMaint
 * reruns compile using the context's maintenance flags and no manifest. Every phase reports
 * through Notify; a false return sets Status to Cancelled and stops that phase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.MPC.Utilities.Publish.Support.IdLists;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers;

/// <summary>
/// A DataPublisherBase whose own state is just the DoCompile, DoPreCompile and CompileOptions
/// switches plus _crmCheckStatus. Each entry point (OnStageData, OnPublish, OnUnpublish, OnPurge,
/// DataMaint and the two Check methods) sets Status to Running at the start. It ends in Successful,
/// Cancelled or Failed, and any exception is rethrown after Failed is recorded.
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]

internal sealed class CompilerPublisher : DataPublisherBase
{
    /// <summary>
    /// Bit flags tested in compile as (CompileOptions &amp; X) == X. Series, rules and formulas sit
    /// in one else-if chain, so at most one of them runs per call and series wins when several are
    /// set. Lists are tested on their own, after that chain.
    /// </summary>
    [Flags]
    public enum CompileOption
    {
        // ReSharper disable once UnusedMember.Global
        None = 0x0,
        CompileSeries = 0x1,
        CompileLists = 0x2,
        CompileRules = 0x4,
        CompileFormulas = 0x8,
        /// <summary>
        /// Equals 0x1 | 0x2 | 0x4 | 0x8, which is 0xF (15), so every single-flag test in compile
        /// succeeds.
        /// </summary>
        All = CompileSeries | CompileLists | CompileRules | CompileFormulas
    }

    // Series List File Name Specs
    private const string NewSpec_ListScriptFileName = "{0}_Lists.js";
    /// <summary>
    /// Delete pattern for the current list files, formatted with PublishSetId: for set 7 it becomes
    /// "7_*Lists.js". That matches "7_Lists.js" and any other name that starts with "7_" and ends
    /// with "Lists.js". Purge passes "*" instead of an id.
    /// </summary>
    private const string DelSpec_ListScriptFileName = "{0}_*Lists.js";
    /// <summary>
    /// Older list names also carried the database name: formatted as
    /// "{dbName}_{PublishSetId}_*Lists.js" in unpublish and "{dbName}_*_*Lists.js" in purge.
    /// </summary>
    private const string LegacyDelSpec_ListScriptFileName = "{0}_{1}_*Lists.js";

    // Series Format File Name Specs
    private const string NewSpec_FormatScriptFileName = "Formats.js";
    /// <summary>
    /// Has no placeholder or wildcard, so purge removes exactly the single Formats.js file in each
    /// scripts folder.
    /// </summary>
    private const string DelSpec_FormatScriptFileName = "Formats.js";
    /// <summary>
    /// Older format script name, prefixed with the database name, e.g. "{dbName}_Formats.js".
    /// </summary>
    private const string LegacyDelSpec_FormatScriptFileName = "{0}_Formats.js";

    // Flags of the pre-compiled CT_SeriesCat update scripts.
    private const int PrecompiledScriptFlags = 4;

    /// <summary>
    /// Starts as NotChecked. verifyMSCrmAccess moves it to Checking and then Succeeded. compile
    /// skips CRM field validation only when this holds Failed.
    /// </summary>
    private CrmCheckStatus _crmCheckStatus = CrmCheckStatus.NotChecked;

    public override string FriendlyName => "CompilerPublisher";

    internal override string TableGroup => "main";

    internal CompilerPublisher(PublishContextBase context, Verbosity maxEventVerbosity)
        : base(context, maxEventVerbosity)
    {
        // Defaults to every flag. Because of the else-if chain in compile, the default runs the
        // series branch (which also flags rule dependencies) plus lists and formats.
        CompileOptions = CompileOption.All;
    }

    /// <summary>
    /// Gates compilation in OnPublish. It also has to be true for pre-compilation during staging to
    /// happen.
    /// </summary>
    public bool DoCompile { get; set; }

    /// <summary>
    /// Takes effect only together with DoCompile. When both are true, OnStageData pre-compiles
    /// series so that publishing can copy the resulting prop sheets instead of compiling them
    /// again.
    /// </summary>
    public bool DoPreCompile { get; set; }

    public CompileOption CompileOptions { get; set; }

    protected override SimpleLookup GetTableMap()
    {
        // Returns SQLName in both columns, so the lookup maps each name to itself. Only
        // CT_SeriesCat and CT_Category rows are selected, which are the two tables that the
        // pre-compiled scripts attach to.
        const string sql =
            "SELECT SQLName, SQLName FROM CT_Upgrade WHERE SQLName = 'CT_SeriesCat' OR SQLName = 'CT_Category'";
        return FillSimpleLookup1(sql);
    }

    protected override SimpleLookup GetFieldMap()
    {
        // No field-level filtering in compiler publisher.
        var tableMap = new SimpleLookup();
        // An empty lookup, so no field map entries come from this publisher.
        return tableMap;
    }

    private void markCancelled()
    {
        Status = PublisherStatus.Cancelled;
    }

    /// <summary>
    /// Runs the staging phase and returns the manifest on success, or null when any Notify call or
    /// step reports cancellation. The order is: clear the binary staging folder, pre-compile,
    /// attach scripts, stage binary data. Exceptions mark the publisher Failed and propagate.
    /// </summary>
    protected override PublishManifest OnStageData()
    {
        Status = PublisherStatus.Running;

        // Additional pre-compiled script data to publish later (after staged script scripts)
        var seriesCatScripts = new List<PublishManifestTableScript>();
        var categoryScripts = new List<PublishManifestTableScript>();

        try
        {
            // Staging needs an MpcContext. Any other context type throws an InvalidCastException,
            // which the catch below turns into Failed.
            var pubContext = (MpcContext)Context;

            NotifyTask(PublishTaskEvent.Staging);
            if (!Notify("Database staging started.", PublishEventType.Phase)) { markCancelled(); return null; }
            var tablesDir = pubContext.GetStagingFolder(NamedStagingFolder.Tables);
            var serverBinaryFilesdir = pubContext.GetStagingFolder(NamedStagingFolder.ServerBinaryFiles);

            var manifest = pubContext.CreateManifest();

            // Clear binary staging folder before starting.
            if (!Notify("Clearing database staging folder.", PublishEventType.Phase)) { markCancelled(); return null; }
            // The folder is emptied before pre-compilation runs, so files left by an earlier
            // staging run are not carried into this manifest.
            DirectoryExt.Clear(serverBinaryFilesdir);
            if (!Notify("Database staging folder cleared.", PublishEventType.Phase)) { markCancelled(); return null; }

            // Do pre-compile
            if (!Notify("Pre-Compiling.", PublishEventType.Phase)) { markCancelled(); return null; }
            // Both switches are required. In every other case the phase is only reported as
            // skipped and both script lists stay empty.
            if (DoCompile && DoPreCompile)
            {
                if (!compileSeriesEarly(pubContext, pubContext.QueryEngine, manifest, seriesCatScripts, categoryScripts))
                {
                    markCancelled();
                    return null;
                }

                if (!Notify("Pre-Compiled.", PublishEventType.Phase)) { markCancelled(); return null; }
            }
            else
            {
                if (!Notify("Pre-Compilation phase skipped.", PublishEventType.Phase)) { markCancelled(); return null; }
            }

            // Attach pre-compiled scripts to manifest.
            if (seriesCatScripts.Count > 0 || categoryScripts.Count > 0)
            {
                // This block is entered only when pre-compilation produced at least one script, so
                // tables are staged here only if there is something to attach. Both lists are
                // attached even if one of them is empty.
                if (!Notify("Attaching pre-compiled scripts.", PublishEventType.Phase)) { markCancelled(); return null; }
                if (!StageTables(manifest, pubContext, tablesDir)) { markCancelled(); return null; }
                manifest.AttachTableScripts("CT_SeriesCat", seriesCatScripts);
                manifest.AttachTableScripts("CT_Category", categoryScripts);
                if (!Notify("Attached pre-compiled scripts.", PublishEventType.Phase, string.Empty)) { markCancelled(); return null; }
            }

            if (!Notify("Staging binary data.", PublishEventType.Phase)) { markCancelled(); return null; }
            // Binary data is staged whether or not pre-compilation ran.
            if (!stageBinaryData(manifest, pubContext)) { markCancelled(); return null; }
            if (!Notify("Binary data staged.", PublishEventType.Phase, string.Empty)) { markCancelled(); return null; }

            if (!Notify("Database staging completed.", PublishEventType.Phase)) { markCancelled(); return null; }
            NotifyTask(PublishTaskEvent.StagingCompleted);

            Status = PublisherStatus.Successful;
            return manifest;
        }
        catch (Exception)
        {
            Status = PublisherStatus.Failed;
            throw;
        }
    }

    private bool stageBinaryData(PublishManifest manifest, MpcContext pubContext)
    {
        // Notify is handed over as the progress callback, so a cancellation inside the stager
        // surfaces as a false return.
        return StagingHelpers.BinaryDataStager.Stage(manifest, pubContext, Notify);
    }

    /// <summary>
    /// Runs the publishing phase against a staged manifest: first database binaries, then
    /// compilation when DoCompile is set. It returns early as Cancelled on any false step and
    /// rethrows exceptions after setting Failed.
    /// </summary>
    protected override void OnPublish(PublishManifest manifest)
    {
        Status = PublisherStatus.Running;

        try
        {
            // A null manifest is rejected with ArgumentNullException inside the try, so Status
            // still ends as Failed.
            if (manifest == null)
                throw new ArgumentNullException("manifest",
                    "You must supply a PublishManifest to publish database tables.");

            // Publishing needs a StagedContext. compileSeries later reads that context's
            // SeriesIdList to decide which series to process.
            var pubContext = (StagedContext)Context;
            var db = pubContext.TargetSite.GetDataConnectionInfo();

            NotifyTask(PublishTaskEvent.Publishing);

            // Publish binary data.
            if (!Notify("Publishing binary data.", PublishEventType.Phase)) { markCancelled(); return; }
            if (!doBinaryPublishing(manifest, pubContext, db)) { markCancelled(); return; }
            if (!Notify("Published binary data.", PublishEventType.Phase, string.Empty)) { markCancelled(); return; }

            // Compile
            if (!Notify("Compiling.", PublishEventType.Phase)) { markCancelled(); return; }
            if (DoCompile)
            {
                // isDataMaint is false and the manifest is passed in, so compileSeries can reuse
                // the pre-compiled prop sheets recorded during staging.
                if (!compile(pubContext, db, false, manifest)) { markCancelled(); return; }

                if (!Notify("Compiled.", PublishEventType.Phase)) { markCancelled(); return; }
            }
            else
            {
                if (!Notify("Compilation phase skipped.", PublishEventType.Phase)) { markCancelled(); return; }
            }


            NotifyTask(PublishTaskEvent.PublishingCompleted);
            Status = PublisherStatus.Successful;
        }
        catch (Exception)
        {
            Status = PublisherStatus.Failed;
            throw;
        }
    }

    /// <summary>
    /// Publishes only the manifest binaries whose source is Database, reading them from the
    /// Binaries staging folder. It returns false when PublishBinaries does.
    /// </summary>
    private bool doBinaryPublishing(PublishManifest manifest, StagedContext pubContext, DataConnectionInfo db)
    {
        // A missing TargetSite throws a PublishException rather than returning false, so OnPublish
        // marks the publisher Failed.
        if (pubContext.TargetSite == null) throw new PublishException("Missing Target Site information.");

        // Stage Binary Data
        if (
            !PublishBinaries(
                manifest.EnumBinaries().Where(b => b.SourceType == PublishManifestBinaryInfo.BinarySourceType.Database)
                    .ToList(), NamedStagingFolder.Binaries, pubContext, db)
           )
            return false;

        return true;
    }

    // Binary file updater
    private bool publishBinary(StagedContext pubContext, DataConnectionInfo db, PublishManifestBinaryInfo binInfo,
        NamedStagingFolder stagingFolder)
    {
        // The binary's bytes are read from the named staging folder before the insert check below,
        // so the file has to exist even for entries marked ForInsert.
        var path = Path.Combine(pubContext.GetStagingFolder(stagingFolder), binInfo.FileName);
        var data = File.ReadAllBytes(path);

        // Entries marked ForInsert return false without touching the database. Only existing rows
        // are updated by this method.
        if (binInfo.ForInsert) return false;

        // Table, field and key-field names are formatted into the statement, while data, publish
        // set id and record id go in as parameters. For example, table T, field F and key K give
        // "UPDATE dbo.T SET F = @data WHERE PublishSetID = @publishSetID AND K = @recordID".
        const string commandTemplate =
            "UPDATE dbo.{0} SET {1} = @data WHERE PublishSetID = @publishSetID AND {2} = @recordID";
        var strCommand =
            string.Format(commandTemplate, binInfo.TableName, binInfo.FieldName, binInfo.KeyFieldName);

        using (var cmd = new DataCommand(strCommand))
        {
            cmd.Credentials = db.DatabaseCredentials;
            cmd.CommandTimeout = db.CommandTimeout;
            // The image parameter's size is set to the byte count, so the whole file is written in
            // one statement.
            cmd.AddParameter("@data", DataType.Image, data.Length).Value = data;
            cmd.AddParameter(Token_PublishSetId, DataType.Int).Value = PublishSetId;
            cmd.AddParameter("@recordID", DataType.BigInt).Value = binInfo.RecordId;
            Data.Execute(cmd);
        }

        // The result depends on the publish notification, so a cancelled notification returns
        // false after the row has already been updated.
        return NotifyPublished(binInfo);
    }


    // Do not use compilation lists to handle compilation sequence. The order of compilation operations
    // must not change. Also, utilizing compilation lists for optional steps would require conditional
    // checking between every step (i.e. if (DoCompile && compiler.DoRule))!!!

    private bool compile(PublishContextBase pubContext, DataConnectionInfo db, bool isDataMaint,
        PublishManifest manifest)
    {
        // Runs the compile sequence that OnPublish and DataMaint share: one of series, rules or
        // formulas; then lists and formats; then integration field validation and cache-file
        // updates for each publish set. isDataMaint decides which maintenance flags restrict the
        // work. The manifest is only used to find pre-compiled prop sheets. The steps run in a
        // fixed order, and a false result from any step stops the rest.
        var maintOptions = (int)pubContext.DataMaintOption;

        // Not DataMaint, OR DataMaint and DataMaintOption.Compile
        var doCompile = !isDataMaint || (maintOptions & (int)DataMaintOption.Compile) != 0;

        // Not DataMaint, OR DataMaint and DataMaintOption.RegenIds
        var doClientIdGen = !isDataMaint || (maintOptions & (int)DataMaintOption.RegenIds) != 0;

        // Validation is allowed only when the target site asks for it and the CRM access check has
        // not been recorded as Failed.
        var bValidCrmFields = pubContext.TargetSite != null &&
                              pubContext.TargetSite.ValidateIntegrationFields &&
                              _crmCheckStatus != CrmCheckStatus.Failed;

        // Starts as true, so the first condition in each branch below is met on entry.
        var compileRetVal = true;

        // In C#, | binds tighter than &&, so this reads compileRetVal && (doCompile |
        // doClientIdGen) && series flag. Example: DataMaint with only RegenIds set gives doCompile
        // false and doClientIdGen true, so the branch still runs and compileSeries only
        // regenerates client ids.
        if (compileRetVal && doCompile | doClientIdGen && (CompileOptions & CompileOption.CompileSeries) == CompileOption.CompileSeries)
        {
            // DataMaint runs and calls without a manifest use an empty list, so every series is
            // compiled fresh instead of being copied from a pre-compiled file.
            var precompiled = isDataMaint || manifest == null
                ? new List<PublishManifestServerBinaryFileInfo>()
                : manifest
                    .EnumServerBinaryFiles()
                    .Where(f => f.FileType == PublishManifestServerBinaryFileInfo.ServerFileType.PreCompiledPropSheet)
                    .ToList();
            // && short-circuits, so compileModelCalcDates runs only when compileSeries returns
            // true.
            compileRetVal = compileSeries(pubContext, db, isDataMaint, precompiled)
                            && compileModelCalcDates(pubContext);
        }
        else if (compileRetVal && doCompile | doClientIdGen &&
                 (CompileOptions & CompileOption.CompileRules) == CompileOption.CompileRules)
        {
            // This is reached only when CompileSeries is not set. In that case only rule
            // dependencies are flagged, with no config files and no client ids.
            compileRetVal = compileRules(pubContext, db);
        }

        else if (compileRetVal && doCompile | doClientIdGen &&
                 (CompileOptions & CompileOption.CompileFormulas) == CompileOption.CompileFormulas)
        {
            // Compiles series with an empty set of pre-compiled files.
            compileRetVal = compileSeries(pubContext, db, isDataMaint, new List<PublishManifestServerBinaryFileInfo>());
        }

        List<PublishSetIdentifier> publishSets;
        // A run with a target covers that single publish set. DataMaint without a target walks
        // every set returned by GetPublishedSets.
        if (pubContext.TargetInfo != null)
        {
            publishSets = new List<PublishSetIdentifier>();
            publishSets.Add(pubContext.TargetInfo.Ident);
        }
        else
        {
            publishSets = PublishContextBase.GetPublishedSets(db);
        }


        // The non-short-circuit & makes no difference between two bools here. Lists and formats
        // need doCompile, so a RegenIds-only maintenance run skips them.
        if (compileRetVal & doCompile && (CompileOptions & CompileOption.CompileLists) == CompileOption.CompileLists)
        {
            var stagingFolder = pubContext.GetStagingFolder(NamedStagingFolder.Root);
            foreach (var publishSet in publishSets)
            {
                // One list file is built per publish set. The loop stops at the first set that
                // fails or is cancelled.
                compileRetVal = compileDepLists(publishSet.PublishSetId, stagingFolder, db);
                if (!compileRetVal) break;
            }

            if (!compileRetVal) return false;

            // Compile formats.
            compileRetVal = compileFormats(stagingFolder, db);
            // Formats are compiled once, not per set, because the format compiler takes no publish
            // set id.
            if (!compileRetVal) return false;
        }

        if (!compileRetVal) return false;

        // From here TargetSite is dereferenced without a null check. Each as-cast yields null
        // unless the integration has that type, and the null results skip the matching validator
        // below.
        var crmIntegration = pubContext.TargetSite.Integration as MSCrmIntegration;
        var navIntegration = pubContext.TargetSite.Integration as MSNavIntegration;
        var axIntegration = pubContext.TargetSite.Integration as MSAxIntegration;

        foreach (var publishSet in publishSets)
        {
            // Validation and cache updates repeat for each publish set. Both need the previous
            // steps to have succeeded.
            if (compileRetVal && doCompile &&
                pubContext.TargetSite.Integration != null)
            {
                // The last matching validator assigned wins. When no cast succeeds, fieldValidator
                // stays null and compileRetVal is left unchanged.
                if (bValidCrmFields)
                {
                    FieldValidatorBase fieldValidator = null;
                    if (crmIntegration != null)
                    {
                        fieldValidator = new CrmFieldValidator(this, publishSet.PublishSetId,
                            crmIntegration.CopyCrmIdentifier(), db);
                    }

                    if (navIntegration != null)
                    {
                        fieldValidator = new NavFieldValidator(this, publishSet.PublishSetId,
                            navIntegration.CopyNavIdentifier(), db);
                    }

                    if (axIntegration != null)
                    {
                        fieldValidator = new AxFieldValidator(this, publishSet.PublishSetId,
                            axIntegration.CopyAxIdentifier(), db);
                    }

                    if (fieldValidator != null)
                    {
                        compileRetVal = fieldValidator.ValidateFields();
                    }
                }
                else
                {
                    string skipMessage = null;
                    if (crmIntegration != null)
                    {
                        // The reason is picked from the site option first, then the Failed check
                        // status, and is otherwise empty. For example, with
                        // ValidateIntegrationFields false the message becomes "Skipping CRM field
                        // verification - option is not selected.".
                        skipMessage = CrmFieldValidator.GetSkipMessage(!pubContext.TargetSite.ValidateIntegrationFields
                            ? "option is not selected"
                            : _crmCheckStatus == CrmCheckStatus.Failed
                                ? "insufficient permissions in " + pubContext.TargetSite.Integration.FriendlyName
                                : string.Empty);
                    }

                    // GetSkipMessage always returns a non-empty string, so this notification is
                    // sent whenever the integration is an MSCrmIntegration and validation is
                    // skipped.
                    if (!string.IsNullOrEmpty(skipMessage))
                    {
                        compileRetVal = Notify(skipMessage);
                    }
                }
            }

            // Cache files for each set are refreshed only while everything before has succeeded,
            // including that set's validation.
            if (compileRetVal) compileRetVal = UpdateCacheFiles(publishSet, db.DatabaseCredentials);
            if (!compileRetVal) break;
        }

        // The global cache is refreshed once, after every publish set has been processed.
        if (compileRetVal) UpdateGlobalCacheFiles();

        return compileRetVal;
    }

    /// <summary>
    /// Runs up to three passes per series, in order: produce the config file (compile it, or copy
    /// the pre-compiled prop sheet), generate client ids, and flag rule dependencies. Each pass
    /// needs the earlier one to have succeeded for that series. A failure there is reported as a
    /// warning, and the loop moves on to the next series. The method returns false only when a
    /// notification is cancelled, and true once the loop completes.
    /// </summary>
    private bool compileSeries(PublishContextBase pubContext, DataConnectionInfo db, bool isDataMaint,
        List<PublishManifestServerBinaryFileInfo> preCompiledSeriesFiles)
    {
        var maintOptions = (int)pubContext.DataMaintOption;

        // Not DataMaint, OR DataMaint and DataMaintOption.Compile
        var doCompile = !isDataMaint || (maintOptions & (int)DataMaintOption.Compile) != 0;

        // Not DataMaint, OR DataMaint and DataMaintOption.RegenIds
        var doClientIdGen = !isDataMaint || (maintOptions & (int)DataMaintOption.RegenIds) != 0;

        var stagingFolder = pubContext.GetStagingFolder(NamedStagingFolder.Root);

        // This is decided by whether a target exists, independently of the isDataMaint argument.
        // Without a target, series are read across all publish sets and each one is resolved
        // through the series map.
        var dataMaint = pubContext.TargetInfo == null;

        // -1 tells getSeries to read every publish set. getSeries throws when no series are found.
        var serverVersionSeries =
            getSeries(dataMaint ? -1 : pubContext.TargetInfo.Ident.PublishSetId, db);
        // In a staged publish the series come from the staged list. Otherwise the list read from
        // the server is used.
        var proxyVersionSeries =
            (pubContext is StagedContext) ? ((StagedContext)pubContext).SeriesIdList : serverVersionSeries;

        var pubSetSeriesMap = dataMaint ? getPublishSetSeriesMap(db) : null;

        // One progress step per series when only ids are regenerated; three when compiling (config
        // file, client ids, rule dependencies).
        var pass = doCompile ? 3 : 1;

        var seriesProcessed = 0;
        // Example: 10 server series, 12 proxy series and 3 passes give 30 + (12 - 10) = 32
        // progress steps.
        var seriesTotal = (serverVersionSeries.Count * pass) +
                          (proxyVersionSeries.Count - serverVersionSeries.Count);

        // An empty total only raises a warning. The method returns false only if that warning is
        // cancelled.
        if (seriesTotal == 0 && !Notify("No series to compile.", PublishEventType.Warning))
            return false;

        foreach (var seriesEntry in proxyVersionSeries.GetSorted())
        {
            // For DataMaint, the series has to be present in CT_Series; otherwise the dictionary
            // indexer throws KeyNotFoundException.
            SeriesIdentifier ident = dataMaint
                ? new SeriesIdentifier(pubSetSeriesMap[seriesEntry], seriesEntry)
                : new SeriesIdentifier(pubContext.TargetInfo.Ident, seriesEntry);
            var seriesDisplayName = dataMaint
                ? $"{ident.PublishSetName}:{seriesEntry}"
                : seriesEntry;
            // The final config file name is derived from the series identifier. The staged name
            // used for pre-compiled files comes from a different factory method.
            var fileName = SeriesCompiler.CreateConfigFileName(ident);
            var tmpDestFilepath = Path.Combine(stagingFolder, fileName);
            var compiler = new SeriesCompiler(ident, db);
            compiler.DoCircularRefDetection = !SuppressCircularRefDetection;
            // Non-verbose compiler messages are always forwarded. Verbose ones are forwarded only
            // when verbose events can be shown. A cancelled Notify sets args.Cancel, which stops
            // the compiler.
            compiler.Notify += (sender, args) =>
            {
                if ((CanShowEvent(Verbosity.Verbose) &&
                     args.MessageType == CompilerMessageType.Verbose) ||
                    args.MessageType != CompilerMessageType.Verbose)
                {
                    if (!Notify(args.Message, GetPublishEventType(args.MessageType))) args.Cancel = true;
                }
            };

            var compileOutcomeSuccess = true;

            // Compile Config Files
            // Look for pre-compiled prop sheet
            var stagedPropSheetName = SeriesCompiler.CreateConfigFileNameForStaging(ident);
            // The lookup uses the staging name that compileSeriesEarly gave the file when it added
            // it to the manifest.
            var preCompiledSeriesFile = preCompiledSeriesFiles.FirstOrDefault(f => f.Name == stagedPropSheetName);

            // This is the fresh-compile path, taken only when no pre-compiled file matches this
            // series.
            if (compileOutcomeSuccess && doCompile && preCompiledSeriesFile == null)
            {
                seriesProcessed++;
                if (!Notify($"Compiling series {seriesDisplayName}.", seriesProcessed, seriesTotal,
                        seriesDisplayName))
                    return false;
                // The compiler writes into the staging root. The file is then copied to each
                // target config folder under the same name and deleted from staging.
                var compileResult = (SeriesCompileResult)compiler.Compile(tmpDestFilepath);
                compileOutcomeSuccess = compileResult.Success;
                if (compileOutcomeSuccess)
                {
                    // Copy from temp location to "target system" configuration folder(s).
                    foreach (var destPath in GetTargetPublishFolders("config"))
                        FilePublisherBase.CopyFile(tmpDestFilepath,
                            Path.Combine(destPath, fileName));

                    // Remove temporary output.
                    File.Delete(tmpDestFilepath);
                    if (!Notify($"Compiled series {seriesDisplayName}.")) return false;
                }
                else if (!Notify($"Failed to compile series {seriesDisplayName}.",
                             PublishEventType.Warning))
                    return false;
            }

            // This path copies the pre-compiled prop sheet from the ServerBinaryFiles staging
            // folder. It is stored under the final config file name, not the staged name.
            if (compileOutcomeSuccess && doCompile && preCompiledSeriesFile != null)
            {
                seriesProcessed++;
                if (!Notify($"Publishing pre-compiled series {seriesDisplayName}.",
                        seriesProcessed, seriesTotal, seriesDisplayName))
                    return false;
                var sourcePath = pubContext.GetStagingFolder(NamedStagingFolder.ServerBinaryFiles);
                foreach (var destPath in GetTargetPublishFolders("config"))
                    FilePublisherBase.CopyFile(Path.Combine(sourcePath, preCompiledSeriesFile.Name),
                        Path.Combine(destPath, fileName));
                if (!Notify($"Published pre-compiled series {seriesDisplayName}.")) return false;
            }

            // Generate Client IDs
            if (compileOutcomeSuccess && (doCompile || doClientIdGen))
            {
                // Unlike the config pass, this step also runs in a RegenIds-only maintenance run.
                seriesProcessed++;
                if (!Notify($"Generating client IDs for series {seriesEntry}.", seriesProcessed,
                        seriesTotal, seriesEntry))
                    return false;

                // The false argument is passed as it stands. A false result stops rule flagging
                // for this series only.
                compileOutcomeSuccess = compiler.GenerateClientIds(false);

                if (compileOutcomeSuccess)
                {
                    if (!Notify($"Generated client IDs for series {seriesEntry}.")) return false;
                }
                else if (!Notify($"Failed to generate client IDs for series {seriesEntry}.",
                             PublishEventType.Warning))
                    return false;
            }


            // Generate Rule Dependencies
            if (compileOutcomeSuccess && doCompile)
            {
                // Rule dependency flagging needs doCompile, so a RegenIds-only run ends each
                // series after the client ids.
                seriesProcessed++;
                if (!Notify($"Evaluating rule dependencies for series {seriesEntry}.", seriesProcessed, seriesTotal,
                        seriesEntry))
                    return false;
                compileOutcomeSuccess = compiler.FlagRuleDependencies();
                if (compileOutcomeSuccess)
                {
                    if (!Notify($"Evaluated rule dependencies for series {seriesEntry}.")) return false;
                    continue;
                }

                if (!Notify($"Failed to evaluate rule dependencies for series {seriesEntry}.",
                        PublishEventType.Warning))
                    return false;
            }
        }

        // Reached after every series has been visited. Per-series failures have already been
        // reported as warnings.
        return true;
    }

    /// <summary>
    /// Flags rule dependencies for each series without producing config files or client ids, using
    /// the same series sources as compileSeries. Failures are warnings, and only a cancelled
    /// notification returns false.
    /// </summary>
    private bool compileRules(PublishContextBase pubContext, DataConnectionInfo db)
    {
        var dataMaint = pubContext.TargetInfo == null;

        var serverVersionSeries =
            getSeries(dataMaint ? -1 : pubContext.TargetInfo.Ident.PublishSetId, db);
        var proxyVersionSeries =
            (pubContext is StagedContext) ? ((StagedContext)pubContext).SeriesIdList : serverVersionSeries;

        var pubSetSeriesMap = dataMaint ? getPublishSetSeriesMap(db) : null;

        var seriesProcessed = 0;
        // The server counts cancel out, so the total equals the proxy list's count; 12 proxy
        // series give 12 steps.
        var seriesTotal = (serverVersionSeries.Count) +
                          (proxyVersionSeries.Count - serverVersionSeries.Count);

        if (seriesTotal == 0 && !Notify("No series to compile.", PublishEventType.Warning))
            return false;

        foreach (var seriesEntry in proxyVersionSeries.GetSorted())
        {
            var compiler = new SeriesCompiler(dataMaint
                ? new SeriesIdentifier(pubSetSeriesMap[seriesEntry], seriesEntry)
                : new SeriesIdentifier(pubContext.TargetInfo.Ident, seriesEntry), db);
                compiler.DoCircularRefDetection = !SuppressCircularRefDetection;
                compiler.Notify += (sender, args) =>
                {
                    if ((CanShowEvent(Verbosity.Verbose) &&
                         args.MessageType == CompilerMessageType.Verbose) ||
                        args.MessageType != CompilerMessageType.Verbose)
                    {
                        if (!Notify(args.Message, GetPublishEventType(args.MessageType))) args.Cancel = true;
                    }
                };

            // Generate Rule Dependencies
            seriesProcessed++;
            if (!Notify($"Evaluating rule dependencies for series {seriesEntry}.", seriesProcessed, seriesTotal,
                    seriesEntry))
                return false;
            if (compiler.FlagRuleDependencies())
            {
                if (!Notify($"Evaluated rule dependencies for series {seriesEntry}.")) return false;
                continue;
            }

            if (!Notify($"Failed to evaluate rule dependencies for series {seriesEntry}.",
                    PublishEventType.Warning))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Runs during staging. It compiles each series into the staging root's "serverBinaryFiles"
    /// subfolder and turns the per-category results into CT_SeriesCat and CT_Category update
    /// scripts. On success it records the file on the manifest as a PreCompiledPropSheet, which is
    /// how compileSeries finds it at publish time. It requires TargetInfo to be set.
    /// </summary>
    private bool compileSeriesEarly(PublishContextBase pubContext, MpcQuery db, PublishManifest man,
        List<PublishManifestTableScript> seriesCatScripts, List<PublishManifestTableScript> categoryScripts)
    {
        var stagingFolder = pubContext.GetStagingFolder(NamedStagingFolder.Root);

        // Series are read for the publish set id that GetEarlyPublishSetId returns, using the
        // MpcQuery overload of getSeries.
        var targetVersionSeries =
            getSeries(pubContext.TargetInfo.Ident.GetEarlyPublishSetId(), db);
        var proxyVersionSeries =
            (pubContext is MpcContext) ? (((MpcContext)pubContext).SeriesList).GetList() : targetVersionSeries;

        var seriesProcessed = 0;
        // Multiplying by one leaves a single step per series, so the total equals the proxy list's
        // count.
        var seriesTotal = (targetVersionSeries.Count * 1) + (proxyVersionSeries.Count - targetVersionSeries.Count);

        if (seriesTotal == 0 && !Notify("No series to pre-compile.", PublishEventType.Warning))
            return false;

        foreach (var seriesEntry in proxyVersionSeries.GetSorted())
        {
            var ident = new SeriesIdentifier(pubContext.TargetInfo.Ident, seriesEntry);
            var seriesDisplayName = seriesEntry;
            var fileName = SeriesCompiler.CreateConfigFileNameForStaging(ident);
            // The staged name is used here, matching the name that compileSeries searches for.
            var tmpDestFilepath = Path.Combine(stagingFolder, Path.Combine("serverBinaryFiles", fileName));
            var compiler = new SeriesCompiler(ident, db);
            compiler.DoCircularRefDetection = !SuppressCircularRefDetection;
            compiler.Notify += (sender, args) =>
            {
                if ((CanShowEvent(Verbosity.Verbose) &&
                     args.MessageType == CompilerMessageType.Verbose) ||
                    args.MessageType != CompilerMessageType.Verbose)
                {
                    if (!Notify(args.Message, GetPublishEventType(args.MessageType))) args.Cancel = true;
                }
            };

            seriesProcessed++;
            if (!Notify($"Pre-Compiling series {seriesDisplayName}.", seriesProcessed, seriesTotal,
                    seriesDisplayName))
                return false;
            // When compilation succeeds, PrecompiledDataPerCat holds one entry per category, each
            // with the row offsets and compiled filter formulas for that category.
            var compileResult = (SeriesCompileResult)compiler.Compile(tmpDestFilepath);
            if (compileResult.Success)
            {
                // Update CT_SeriesCat
                foreach (var pair in compileResult.PrecompiledDataPerCat.KeyValuePairs)
                {
                    var catId = pair.Key;
                    var preCompData = pair.Value;
                    // Quotes are doubled because both ids are embedded in N'...' literals. For
                    // example, a series id "A'1" becomes "A''1".
                    var sqlSeriesId = seriesEntry.Replace("'", "''");
                    var sqlCatId = catId.Replace("'", "''");

                    // Update CT_SeriesCat w/ offsets, based on category.
                    var updatePropSheetQuery =
                        $@"UPDATE dbo.CT_SeriesCat SET TopRow={preCompData.RowOffsets.TopRow}, BotMultRow={preCompData.RowOffsets.BotMultRow}, BotRow={preCompData.RowOffsets.BotRow}, OptionRow={preCompData.RowOffsets.OptionRow}, DescRow={preCompData.RowOffsets.DescRow}, RuleFlagRow={preCompData.RowOffsets.RuleFlagRow}, PriceRow={
                            preCompData.RowOffsets.PriceRow
                        }, SavedPriceRow={preCompData.RowOffsets.SavedPriceRow}, QtyRow={
                            preCompData.RowOffsets.QtyRow
                        }, CatIDRow={preCompData.RowOffsets.CatIdRow}, SubCatIDRow={
                            preCompData.RowOffsets.SubCatIdRow
                        }, SuperCatIDRow={preCompData.RowOffsets.SuperCatIdRow}, CatDescRow={
                            preCompData.RowOffsets.CatDescRow
                        }, CatSeqNoRow={preCompData.RowOffsets.CatSeqNoRow}, SubCatDescRow={
                            preCompData.RowOffsets.SubCatDescRow
                        }, SuperCatDescRow={preCompData.RowOffsets.SuperCatDescRow}, RecordIDRow={
                            preCompData.RowOffsets.RecordIdRow
                        }, FixedRow={preCompData.RowOffsets.FixedRow}, FirstPropRow={
                            preCompData.RowOffsets.FirstPropRow
                        }, CatStateFormulaRow={
                            preCompData.RowOffsets.CatStateFormulaRow
                        }, CatRuntimeFormulaRow={
                            preCompData.RowOffsets.CatRuntimeFormulaRow
                        }, HostOptionIDRow={preCompData.RowOffsets.HostOptionIdRow}, FirstStaticRow={
                            preCompData.RowOffsets.FirstStaticRow
                        }, RuleFlagOffset={
                            preCompData.RuleFlagOffset
                        } WHERE SeriesID=N'{sqlSeriesId}' AND CatID=N'{sqlCatId}'";
                    // Each script is scheduled with TableScriptExecutionSuccession.AfterPublish
                    // and PrecompiledScriptFlags. It is keyed
                    // "precompiled:CT_SeriesCat:{series}:{category}", and the filter-formula
                    // scripts below reuse the same key.
                    seriesCatScripts.Add(new PublishManifestTableScript(
                        $"precompiled:CT_SeriesCat:{seriesEntry}:{catId}",
                        TableScriptExecutionSuccession.AfterPublish,
                        PrecompiledScriptFlags, updatePropSheetQuery));

                    // Series-specific filter formulas go to the CT_SeriesCat list along with the
                    // series id.
                    if (preCompData.SeriesCompiledFilterFormula != null)
                    {
                        seriesCatScripts.Add(
                            new PublishManifestFilterFormulaScript($"precompiled:CT_SeriesCat:{seriesEntry}:{catId}",
                                catId, preCompData.SeriesCompiledFilterFormula, seriesEntry));
                    }

                    if (preCompData.SeriesCompiledGlobalFilterFormula != null)
                    {
                        seriesCatScripts.Add(
                            new PublishManifestGlobalFilterFormulaScript(
                                $"precompiled:CT_SeriesCat:{seriesEntry}:{catId}", catId,
                                preCompData.SeriesCompiledGlobalFilterFormula, seriesEntry));
                    }

                    // Category-wide formulas go to the CT_Category list with a null series.
                    if (preCompData.CompiledFilterFormula != null)
                    {
                        // Series = NULL
                        categoryScripts.Add(
                            new PublishManifestFilterFormulaScript($"precompiled:CT_Category:{seriesEntry}:{catId}",
                                catId, preCompData.CompiledFilterFormula, null));
                    }

                    if (preCompData.CompiledGlobalFilterFormula != null)
                    {
                        categoryScripts.Add(
                            new PublishManifestGlobalFilterFormulaScript(
                                $"precompiled:CT_Category:{seriesEntry}:{catId}", catId,
                                preCompData.CompiledGlobalFilterFormula, null));
                    }
                }

                // Add Pre-compiled series to Manifest
                man.AddServerBinaryFile(new PublishManifestServerBinaryFileInfo(fileName,
                    $"Compiled Series: {seriesEntry}", PublishManifestServerBinaryFileInfo.ServerFileType.PreCompiledPropSheet));

                // The manifest entry has already been added at this point, so a cancellation here
                // still leaves the file recorded.
                if (!Notify($"Pre-Compiled series {seriesDisplayName}.")) return false;
                continue;
            }

            // A failed series adds neither scripts nor a manifest entry, so at publish time
            // compileSeries compiles it fresh.
            if (!Notify($"Failed to pre-compile series {seriesDisplayName}.",
                    PublishEventType.Warning))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the distinct series ids that appear in CT_SeriesCat: for every publish set when
    /// pubSetId is -1, otherwise for that set only. It throws PublishException when none are found,
    /// so callers never receive an empty list from it.
    /// </summary>
    private static SeriesIdList getSeries(int pubSetId, DataConnectionInfo db)
    {
        var seriesList = new List<string>();
        var allPubSets = pubSetId == -1;

        using (var cmd = new DataCommand(allPubSets
                   ? "SELECT DISTINCT SeriesID FROM CT_SeriesCat"
                   : "SELECT DISTINCT SeriesID FROM CT_SeriesCat WHERE PublishSetID = @publishSetId"))
        {
            if (!allPubSets) cmd.AddParameter("@publishSetId", DataType.Int).Value = pubSetId;
            cmd.Credentials = db.DatabaseCredentials;
            cmd.CommandTimeout = db.CommandTimeout;
            using (var reader = Data.GetDataReader(cmd))
            {
                while (reader.Read())
                    seriesList.Add(reader.GetString(0));
            }
        }

        if (seriesList.Count == 0) throw new PublishException("There are no series with assigned categories.");
        return SeriesIdList.Create(seriesList);
    }

    private static SeriesIdList getSeries(int pubSetId, MpcQuery db)
    {
        // For a non-Access database the work goes to the DataConnectionInfo overload, built from
        // the connection string with 60 as the second argument.
        if (!db.IsAccessDb)
            return getSeries(pubSetId,
                new DataConnectionInfo(DatabaseCredentials.FromConnectionString(db.ConnectionString), 60));

        // On Access the query always filters by PublishSetID, so -1 is used as an ordinary filter
        // value here.
        var seriesList = new List<string>();

        const string sqlCountQuery = "SELECT DISTINCT SeriesID FROM CT_SeriesCat WHERE PublishSetID = @publishSetId";
        // The callback fills seriesList while GetData owns the reader.
        VoidDataReaderCallback callback = delegate(System.Data.IDataReader dr)
        {
            while (dr.Read()) seriesList.Add(dr.GetString(0));
        };
        using (var cmd = db.CreateCommand(sqlCountQuery))
        {
            cmd.Parameters.AddWithValue("@publishSetId", pubSetId);
            db.GetData(cmd, callback);
        }

        if (seriesList.Count == 0) throw new PublishException("There are no series with assigned categories.");
        return SeriesIdList.Create(seriesList);
    }

    /// <summary>
    /// Maps each SeriesID in CT_Series to the publish set that owns it. Dictionary.Add throws
    /// ArgumentException when the same SeriesID appears under two publish sets.
    /// </summary>
    private static Dictionary<string, PublishSetIdentifier> getPublishSetSeriesMap(DataConnectionInfo db)
    {
        var pubSetSeriesMap = new Dictionary<string, PublishSetIdentifier>();
        using (var cmd = new DataCommand(@"SELECT s.SeriesID, p.PublishSetID, p.PublishSetGUID, p.Name FROM CT_Series s INNER JOIN CT_PublishSet p ON s.PublishSetID = p.PublishSetID"))
        {
            cmd.Credentials = db.DatabaseCredentials;
            cmd.CommandTimeout = db.CommandTimeout;
            using (var reader = Data.GetDataReader(cmd))
            {
                while (reader.Read())
                    pubSetSeriesMap.Add(reader.GetString(0),
                        new PublishSetIdentifier(reader.GetInt32(1), reader.GetGuid(2), reader.GetString(3)));
            }
        }

        return pubSetSeriesMap;
    }

    /// <summary>
    /// Compiles one publish set's list script in the staging root and copies it to each scripts
    /// folder. Any localized list files the compiler reports are copied the same way. A compile
    /// failure is only a warning; false means a notification was cancelled.
    /// </summary>
    private bool compileDepLists(int publishSetId, string stagingFolder, DataConnectionInfo db)
    {
        if (!Notify("Compiling lists.", "Lists")) return false;

        // Example: publish set 12 gives "12_Lists.js".
        var fileName = string.Format(NewSpec_ListScriptFileName, publishSetId);
        var tmpListScriptFile = Path.Combine(stagingFolder, fileName);
        var compiler = new ListCompiler(publishSetId, db);
        var succeeded = compiler.Compile(tmpListScriptFile).Success;
        if (succeeded)
        {
            // Copy list file to establish (main) published state.
            foreach (var destPath in GetTargetPublishFolders("scripts"))
                FilePublisherBase.CopyFile(tmpListScriptFile, Path.Combine(destPath, fileName));

            // Only the file name of each localized path is kept, and the file is read from the
            // staging root.
            foreach (var destPath in compiler.LocalizedListFiles)
            {
                fileName = Path.GetFileName(destPath) ?? string.Empty;
                tmpListScriptFile = Path.Combine(stagingFolder, fileName);

                // Copy list file to target publish location.
                foreach (var path in GetTargetPublishFolders("scripts"))
                    FilePublisherBase.CopyFile(tmpListScriptFile, Path.Combine(path, fileName));
            }

            // Deletes the file that tmpListScriptFile points at now: the main list file when there
            // are no localized files, otherwise the last localized one.
            File.Delete(tmpListScriptFile); // We're done with this temporary list ;)

            if (!Notify("Compiled lists.")) return false;
        }
        else
        {
            // A failed compile still returns true unless the warning is cancelled.
            if (!Notify("Failed to compile lists.", PublishEventType.Warning)) return false;
        }

        return true;
    }

    /// <summary>
    /// Builds Formats.js in the staging root and copies it to each scripts folder. Exceptions from
    /// the compiler become a warning and count as a failed compile, so only cancelled notifications
    /// return false.
    /// </summary>
    private bool compileFormats(string stagingFolder, DataConnectionInfo db)
    {
        if (!Notify("Compiling formats.", "Formats")) return false;

        var tmpFormatScriptFile = Path.Combine(stagingFolder, NewSpec_FormatScriptFileName);
        var compiler = new FormatCompiler(db);
        var succeeded = true;
        try
        {
            succeeded = compiler.Compile(tmpFormatScriptFile).Success;
        }
        catch (Exception ex)
        {
            if (!Notify(ex.Message, PublishEventType.Warning))
                return false;
            // Reached only when the warning was accepted. The failure then runs through the same
            // warning path as a false Success.
            succeeded = false;
        }

        if (succeeded)
        {
            foreach (var path in GetTargetPublishFolders("scripts"))
                FilePublisherBase.CopyFile(tmpFormatScriptFile, Path.Combine(path, NewSpec_FormatScriptFileName));

            File.Delete(tmpFormatScriptFile);

            if (!Notify("Compiled formats.")) return false;
        }
        else
        {
            if (!Notify("Failed to compile formats.", PublishEventType.Warning)) return false;
        }

        return true;
    }

    /// <summary>
    /// For each model joined to its series, stores the overlap of the two date ranges as
    /// CalcStartDate and CalcEndDate. Example: model starting day 10 and series starting day 15
    /// gives CalcStartDate day 15. A series end later than the model end keeps the model end, and a
    /// null series date keeps the model's own date.
    /// </summary>
    private bool compileModelCalcDates(PublishContextBase pubContext)
    {
        try
        {
            // Without a target no WHERE clause is added, and every model in every publish set is
            // updated.
            var addedWhere = pubContext.TargetInfo == null
                ? ""
                : $"\r\nWHERE m.PublishSetID = {pubContext.TargetInfo.Ident.PublishSetId}";

            const string sqlStatement =
                @"UPDATE m
SET m.CalcStartDate = CASE WHEN s.StartDate IS NULL THEN m.StartDate
                           WHEN s.StartDate < m.StartDate THEN m.StartDate
                           ELSE s.StartDate
                      END,
    m.CalcEndDate =   CASE WHEN s.EndDate IS NULL THEN m.EndDate
                           WHEN s.EndDate > m.EndDate THEN m.EndDate
                           ELSE s.EndDate
                      END
FROM CT_Model m
INNER JOIN CT_Series s
ON m.PublishSetID = s.PublishSetID AND m.SeriesID = s.SeriesID";

            using (var cmd = new DataCommand(sqlStatement + addedWhere, CommandType.Text))
            {
                // Credentials and timeout come from TargetSite rather than from a
                // DataConnectionInfo argument.
                cmd.Credentials = pubContext.TargetSite.CopyDatabaseCredentials();
                cmd.CommandTimeout = pubContext.TargetSite.CommandTimeout;
                Data.Execute(cmd);
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged. The false return makes compile stop without a Notify call.
            Log.WriteError("Error during compiling model dates: " + ex.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Deletes this publish set's compiled config and script files, both older database-prefixed
    /// names and current ones, then purges obsolete files. It refreshes global cache files only
    /// when no publish follows.
    /// </summary>
    protected override void OnUnpublish(IsAlsoPublishing isAlsoPublishing)
    {
        Status = PublisherStatus.Running;

        var step = 0;

        try
        {
            NotifyTask(PublishTaskEvent.Unpublishing);

            // step++ passes 0 and then increments, so the reported steps are 0, 1 and 2 out of 3.
            if (!Notify("Database unpublishing started.", PublishEventType.Phase, step++, 3))
            {
                markCancelled();
                return;
            }

            var pubSetGuid = PublishSetGuid;
            var db = Context.TargetSite.GetDataConnectionInfo();

            if (!Notify("Deleting compiled configuration files.", PublishEventType.Phase)) { markCancelled(); return; }

            // Remove legacy DB-specific files.
            var dbName = db.DatabaseCredentials.Database;
            // Example: guid G and database D give the pattern "G_D_*.xml".
            clearFolder("config",
                string.Format("{0}_{1}_*.xml", pubSetGuid, dbName));
            clearFolder("config",
                string.Format("{0}_{1}_*.cfg", pubSetGuid, dbName));
            clearFolder("config",
                string.Format("{0}_{1}-cache.config", pubSetGuid, dbName));
            clearFolder("scripts",
                string.Format(LegacyDelSpec_ListScriptFileName, dbName, PublishSetId));
            clearFolder("scripts", string.Format(LegacyDelSpec_FormatScriptFileName, dbName));

            // Remove current non-DB-specific generic files
            clearFolder("config", string.Format("{0}_*.xml", pubSetGuid));
            // The current names start with the publish set guid alone, e.g. "G_*.cfg".
            clearFolder("config", string.Format("{0}_*.cfg", pubSetGuid));
            clearFolder("config", string.Format("{0}-cache.config", pubSetGuid));
            clearFolder("scripts", string.Format(DelSpec_ListScriptFileName, PublishSetId));

            if (!Notify("Deleted compiled configuration files.", PublishEventType.Phase, step++, 3))
            {
                markCancelled();
                return;
            }

            if (!Notify("Purging obsolete files.", PublishEventType.Phase)) { markCancelled(); return; }
            clearObsoleteFiles();
            if (!Notify("Purged obsolete files.", PublishEventType.Phase, step++, 3)) { markCancelled(); return; }

            if (!Notify("Updating global cache files.", PublishEventType.Phase)) { markCancelled(); return; }

            // When a publish follows, its compile refreshes the global cache afterwards, so this
            // step is skipped here.
            if (isAlsoPublishing == IsAlsoPublishing.No)
                // Update global cache dependencies to detect series change.
                UpdateGlobalCacheFiles();

            if (!Notify("Updated global cache files.", PublishEventType.Phase)) { markCancelled(); return; }

            if (!Notify("Database unpublishing completed.", PublishEventType.Phase)) { markCancelled(); return; }
            NotifyTask(PublishTaskEvent.UnpublishingCompleted);

            Status = PublisherStatus.Successful;
        }
        catch (Exception)
        {
            Status = PublisherStatus.Failed;
            throw;
        }
    }

    /// <summary>
    /// Like OnUnpublish, but for every publish set at once: the patterns put wildcards where the
    /// guid or id would go. The global cache is not refreshed here.
    /// </summary>
    protected override void OnPurge(IsAlsoPublishing isAlsoPublishing)
    {
        Status = PublisherStatus.Running;

        try
        {
            NotifyTask(PublishTaskEvent.Unpublishing);

            int step = 0, steps = 3;
            // The first call passes 0 (post-increment) and the later ones use pre-increment, so
            // the reported steps are 0, 2 and 3 out of 3.
            if (!Notify("Data purging started.", PublishEventType.Phase, step++, steps)) { markCancelled(); return; }

            var db = Context.TargetSite.GetDataConnectionInfo();

            if (!Notify("Purging compiled configuration files.", PublishEventType.Phase)) { markCancelled(); return; }

            // Remove legacy DB-specific files.
            var dbName = db.DatabaseCredentials.Database;
            // Example: database D gives "*_D_*.xml", which matches older files from any publish
            // set.
            clearFolder("config", string.Format("*_{0}_*.xml", dbName));
            clearFolder("config", string.Format("*_{0}_*.cfg", dbName));
            clearFolder("config", string.Format("*_{0}-cache.config", dbName));
            clearFolder("scripts", string.Format(LegacyDelSpec_ListScriptFileName, dbName, "*"));
            clearFolder("scripts", string.Format(LegacyDelSpec_FormatScriptFileName, dbName));

            // Remove current non-DB-specific generic files
            clearFolder("config", "*.cfg");
            // Every "*-cache.config" file goes, so the global-cache.config file is removed as
            // well.
            clearFolder("config", "*-cache.config");
            clearFolder("scripts", string.Format(DelSpec_ListScriptFileName, "*"));
            clearFolder("scripts", DelSpec_FormatScriptFileName);

            if (!Notify("Purged compiled configuration files.", PublishEventType.Phase, ++step, steps)) { markCancelled(); return; }

            if (!Notify("Purging obsolete files.", PublishEventType.Phase)) { markCancelled(); return; }
            clearObsoleteFiles();
            if (!Notify("Purged obsolete files.", PublishEventType.Phase, ++step, steps)) { markCancelled(); return; }

            if (!Notify("Data purging completed.", PublishEventType.Phase)) { markCancelled(); return; }
            NotifyTask(PublishTaskEvent.UnpublishingCompleted);

            Status = PublisherStatus.Successful;
        }
        catch (Exception)
        {
            Status = PublisherStatus.Failed;
            throw;
        }
    }

    /// <summary>
    /// Runs the maintenance options found on the context. Compile and RegenIds both go through
    /// compile with isDataMaint true and no manifest. Optimize only adds to the step count.
    /// </summary>
    [SuppressMessage("ReSharper", "IdentifierTypo")]
    public void DataMaint()
    {
        Status = PublisherStatus.Running;

        var maintOptions = Context.DataMaintOption;
        var doCompile = (maintOptions & DataMaintOption.Compile) != 0;
        var doRegenIds = (maintOptions & DataMaintOption.RegenIds) != 0;
        var doOptimize = (maintOptions & DataMaintOption.Optimize) != 0;

        // Example: Compile and Optimize give 1 + 1 = 2 steps; RegenIds alone gives 1.
        var steps = (doCompile || doRegenIds ? 1 : 0) + (doOptimize ? 1 : 0);
        var step = 0;

        try
        {
            NotifyTask(PublishTaskEvent.Publishing);

            if (!Notify("Database maintenance started.", PublishEventType.Phase, step++, steps)) { markCancelled(); return; }

            var db = Context.TargetSite.GetDataConnectionInfo();

            // Compile
            if (doCompile || doRegenIds)
            {
                var name = Context.TargetInfo != null ? Context.TargetInfo.Ident.PublishSetName : "all publish sets";
                if (!Notify($"Compiling {name}.", PublishEventType.Phase, step++, steps)) { markCancelled(); return; }
                // Passing true makes compile apply the Compile and RegenIds flags. The null
                // manifest means no pre-compiled files are used.
                if (!compile(Context, db, true, null)) { markCancelled(); return; }
                if (!Notify($"Compiled {name}.", PublishEventType.Phase)) { markCancelled(); return; }
            }

            // The result of this notification is not checked, so it cannot cancel the run.
            if (!doCompile && !doRegenIds && !doOptimize)
                // Nothing was done!
                Notify("No data maintenance tasks specified; nothing to do.", PublishEventType.Detail);

            if (!Notify("Database maintenance finished.", PublishEventType.Phase)) { markCancelled(); return; }
            NotifyTask(PublishTaskEvent.PublishingCompleted);

            Status = PublisherStatus.Successful;
        }
        catch (Exception)
        {
            Status = PublisherStatus.Failed;
            throw;
        }
    }

    /// <summary>
    /// Deletes files matching fileSpec in each target publish folder under subDir. Folders that do
    /// not exist are skipped, so a missing folder is not an error.
    /// </summary>
    private void clearFolder(string subDir, string fileSpec)
    {
        foreach (var path in GetTargetPublishFolders(subDir))
            if (Directory.Exists(path))
                DirectoryExt.DeleteFiles(path, fileSpec, false);
    }

    /// <summary>
    /// Both unpublish and purge call this after their own deletions.
    /// </summary>
    private void clearObsoleteFiles()
    {
        // Any legacy/obsolete script files can be deleted here.
        clearFolder("scripts", @"DependentLists.js");
    }

    /// <summary>
    /// Checks CRM in two steps: authentication (WhoAmI), then metadata query access. The second
    /// check runs only if the first succeeded. The first failure is reported as detail and rethrown
    /// as a PublishException that wraps it. On success the check status becomes Succeeded.
    /// </summary>
    private bool verifyMSCrmAccess(MSCrmIntegration crmIntegration)
    {
        var succeeded = true;
        var crmIdent = crmIntegration.CopyCrmIdentifier();
        Exception exception = null;
        string errorMsg = null;

        var userName = getAttemptedUsername(crmIntegration.ServiceCredential);

        // If a check throws, the status is left at Checking.
        _crmCheckStatus = CrmCheckStatus.Checking;

        // 1. Check Auth
        try
        {
            MSCrmPubUtil.WhoAmI(crmIdent);
        }
        catch (Exception ex)
        {
            exception = ex;
            errorMsg = !string.IsNullOrEmpty(userName)
                ? $"Unable to authenticate to CRM with the given user credentials ({userName})."
                : "Unable to authenticate to CRM with the publishing user.";
        }

        // 2. Check Query Access
        if (exception == null)
        {
            try
            {
                MSCrmPubUtil.CheckMetadataQueryAccess(crmIdent);
            }
            catch (Exception ex)
            {
                exception = ex;
                errorMsg = !string.IsNullOrEmpty(userName)
                    ? $"Given user credentials ({getAttemptedUsername(crmIntegration.ServiceCredential)}) not authorized to query CRM metadata."
                    : "Publishing user is not authorized to query CRM metadata.";
            }
        }

        if (exception != null)
        {
            Notify(errorMsg, PublishEventType.Detail);
            throw new PublishException(exception.Message, exception);
        }

        _crmCheckStatus = CrmCheckStatus.Succeeded;
        return succeeded;
    }

    private static string getAttemptedUsername(NetworkCredential cred)
    {
        if (cred == null || string.IsNullOrEmpty(cred.UserName)) cred = CredentialCache.DefaultNetworkCredentials;
        return (!string.IsNullOrEmpty(cred.Domain) ? cred.Domain + @"\" : string.Empty) + cred.UserName;
    }

    /// <summary>
    /// After the base checks pass, verifies CRM access only when the site has an MSCrmIntegration
    /// and asks for field validation. Failures from that check are thrown, and the catch sets
    /// Failed.
    /// </summary>
    public override void CheckPrepublishability()
    {
        Status = PublisherStatus.Running;

        try
        {
            base.CheckPrepublishability();

            // Runs only when the base check left Status neither Failed nor Cancelled.
            if (Status != PublisherStatus.Failed && Status != PublisherStatus.Cancelled)
            {
                var bValidCrmFields = Context.TargetSite != null &&
                                      Context.TargetSite.ValidateIntegrationFields;
                var crmIntegration = Context.TargetSite.Integration as MSCrmIntegration;

                var succeeded = true;

                if (crmIntegration != null && bValidCrmFields)
                {
                    succeeded = verifyMSCrmAccess(crmIntegration);
                }

                Status = succeeded ? PublisherStatus.Successful : PublisherStatus.Failed;
            }
        }
        catch
        {
            Status = PublisherStatus.Failed;
            throw;
        }
    }

    /// <summary>
    /// Runs the base checks, then rejects the publish if another publish set already uses this
    /// set's name or owns any of the staged series. Either conflict throws PublishException, and
    /// the catch sets Failed.
    /// </summary>
    public override void CheckPublishability()
    {
        Status = PublisherStatus.Running;
        try
        {
            base.CheckPublishability();

            var pubContext = (StagedContext)Context;
            verifyPubSetNameUniqueness(pubContext);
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
    /// Any row found means a different publish set id has the same name, and the method throws.
    /// </summary>
    private static void verifyPubSetNameUniqueness(StagedContext pubContext)
    {
        using (var cmd =
               new DataCommand(
                   @"SELECT PublishSetID, [Name] FROM CT_PublishSet WHERE PublishSetID <> @publishSetId AND [Name] = @publishSetName",
                   CommandType.Text))
        {
            cmd.Credentials = pubContext.TargetSite.CopyDatabaseCredentials();
            cmd.CommandTimeout = pubContext.TargetSite.CommandTimeout;
            cmd.Parameters.AddWithValue("@publishSetId", pubContext.TargetInfo.Ident.PublishSetId);
            cmd.Parameters.AddWithValue("@publishSetName", pubContext.TargetInfo.Ident.PublishSetName);
            using (var reader = Data.GetDataReader(cmd))
            {
                if (reader.Read()) throw new PublishException("There is a different database with the same name already published.");
            }
        }
    }

    /// <summary>
    /// Searches CT_Series in other publish sets for series that are being published now and throws
    /// one PublishException listing them grouped by owning publish set.
    /// </summary>
    private static void verifySeriesUniqueness(StagedContext pubContext)
    {
        var whereClause = new SimpleWhereBuilder();
        var seriesList = pubContext.SeriesIdList;

        whereClause.AppendExpression("s.PublishSetID <> @publishSetId");
        // When the staged list is AllSeries, the series already defined in this publish set are
        // compared instead of an explicit IN list.
        if (seriesList == SeriesIdList.AllSeries)
            whereClause.AppendExpression(
                "s.SeriesID IN (SELECT SeriesID FROM CT_Series WHERE PublishSetID = @publishSetId)");
        else
            whereClause.AppendExpression(seriesList.CreateSqlInClause("s.SeriesID"));

        var sqlQuery =
            $@"SELECT s.PublishSetID, p.Name AS [PublishSetName], s.SeriesID FROM CT_Series s INNER JOIN CT_PublishSet p ON p.PublishSetID = s.PublishSetID {whereClause}";

        var duplicates = new Dictionary<string, List<string>>();
        using (var cmd =
               new DataCommand(sqlQuery, CommandType.Text))
        {
            cmd.Credentials = pubContext.TargetSite.CopyDatabaseCredentials();
            cmd.CommandTimeout = pubContext.TargetSite.CommandTimeout;
            cmd.AddParameter("@publishSetId", DataType.Int).Value = pubContext.TargetInfo.Ident.PublishSetId;
            using (var reader = Data.GetDataReader(cmd))
            {
                while (reader.Read())
                {
                    // Rows with a null PublishSetID are ignored.
                    if (reader.IsDBNull(0)) continue;

                    var pubSetName = reader.GetString(1);
                    if (!duplicates.ContainsKey(pubSetName))
                        duplicates.Add(pubSetName, new List<string>());

                    duplicates[pubSetName].Add(reader.GetString(2));
                }
            }
        }

        if (duplicates.Count > 0)
        {
            var msg = new DelimitedString("; ");
            // Builds one entry per publish set, joined by "; ", e.g. Publish set "A" defines
            // followed by that set's series list.
            foreach (var kvp in duplicates)
                msg.Append(
                    $"Publish set \"{kvp.Key}\" defines {SeriesIdList.Create(kvp.Value.ToArray()).CreateStringList()}");

            throw new PublishException(
                $"You are attempting to publish series that are already defined by one or more publish sets.  {msg}");
        }
    }

    /// <summary>
    /// Returns a global-cache.config path inside each target config folder.
    /// </summary>
    private IEnumerable<string> getGlobalCacheDepFilenames()
    {
        return GetTargetPublishFolders("config").Select(path => Path.Combine(path, "global-cache.config"));
    }

    private IEnumerable<string> getPubSetCacheDepFilenames(PublishSetIdentifier pubSetIdent)
    {
        // Example: guid G gives "G-cache.config" in each config folder, the same name that
        // unpublish deletes.
        var destFilename = $"{pubSetIdent.PublishSetGuid}-cache.config";
        var destFileList = GetTargetPublishFolders("config").Select(path => Path.Combine(path, destFilename));
        return destFileList;
    }

    /// <summary>
    /// Tells the CRM integration to drop cached data for the given token. A missing ConfiguratorUrl
    /// throws inside the try and becomes a warning, so the method returns false only when a
    /// notification is cancelled.
    /// </summary>
    private bool invalidateMSCrmCache(MSCrmIntegration crmIntegration,
        Renlerio.MSCrm.Core.Web.CacheInvalidatorToken invalidatorToken = Renlerio.MSCrm.Core.Web.CacheInvalidatorToken.All)
    {
        if (!Notify("Refreshing CRM cache.")) return false;

        try
        {
            if (string.IsNullOrEmpty(crmIntegration?.ConfiguratorUrl))
                throw new Exception("Renlerio CPQ URL not specified; cache not cleared.");
            if (crmIntegration != null)
                Renlerio.MSCrm.Core.Web.CacheInvalidator.InvalidateCache(crmIntegration.CopyCrmIdentifier(), invalidatorToken);
        }
        catch (Exception ex)
        {
            if (!Notify("Error while updating cache dependencies: " + ex.Message, PublishEventType.Warning))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Works like invalidateMSCrmCache, using the AX invalidator and its AllMSAx default token.
    /// </summary>
    private bool invalidateMSAxCache(MSAxIntegration axIntegration,
        Renlerio.MSAx.Core.Web.CacheInvalidatorToken invalidatorToken = Renlerio.MSAx.Core.Web.CacheInvalidatorToken.AllMSAx)
    {
        if (!Notify("Refreshing AX cache.")) return false;

        try
        {
            if (string.IsNullOrEmpty(axIntegration?.ConfiguratorUrl))
                throw new Exception("Renlerio CPQ URL not specified; cache not cleared.");
            if (axIntegration != null)
                Renlerio.MSAx.Core.Web.CacheInvalidator.InvalidateCache(axIntegration.CopyAxIdentifier(), invalidatorToken);
        }
        catch (Exception ex)
        {
            if (!Notify("Error while updating cache dependencies: " + ex.Message, PublishEventType.Warning))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Works like invalidateMSCrmCache, using the NetSuite invalidator and identifier.
    /// </summary>
    private bool invalidateNetSuiteCache(NetSuiteIntegration nsIntegration,
        Renlerio.NetSuite.Core.Web.CacheInvalidatorToken invalidatorToken = Renlerio.NetSuite.Core.Web.CacheInvalidatorToken.All)
    {
        if (!Notify("Refreshing NetSuite cache.")) return false;

        try
        {
            if (string.IsNullOrEmpty(nsIntegration?.ConfiguratorUrl))
                throw new Exception("Renlerio CPQ URL not specified; cache not cleared.");
            if (nsIntegration != null)
                Renlerio.NetSuite.Core.Web.CacheInvalidator.InvalidateCache(nsIntegration.CopyNetSuiteIdentifier(), invalidatorToken);
        }
        catch (Exception ex)
        {
            if (!Notify("Error while updating cache dependencies: " + ex.Message, PublishEventType.Warning))
                return false;
        }

        return true;
    }

    /// <summary>
    /// compile builds one validator per publish set and uses its ValidateFields result as the step
    /// result.
    /// </summary>
    private abstract class FieldValidatorBase
    {
        public abstract bool ValidateFields();
    }

    /// <summary>
    /// Loads the mapped CRM entity names, the parent/detail entity type pairs and the CRM field
    /// metadata when constructed. ValidateFields then disables outbound mapped properties and
    /// inbound context properties whose CRM field no longer exists.
    /// </summary>
    private sealed class CrmFieldValidator : FieldValidatorBase
    {
        private readonly CompilerPublisher _dbPub;
        private readonly int _pubSetId;
        private readonly CrmIdentifier _crm;
        private readonly DataConnectionInfo _db;
        private readonly Exception _initEx;
        /// <summary>
        /// Distinct entity types from outbound MSCRM mappings. loadMetadata reads fields for these.
        /// </summary>
        private readonly CrmName[] _crmEntities;
        /// <summary>
        /// Size of the parallel arrays built by getCrmEntityFields and getMissingFields.
        /// </summary>
        private int _crmEntityTypeCount;
        /// <summary>
        /// Index 0 selects a pair's First (parent entity type); index 1 selects Second (detail
        /// entity type).
        /// </summary>
        private const int Idx_CrmEntityTypeName = 0;
        private const int Idx_CrmEntityDetailTypeName = 1;
        /// <summary>
        /// Maps each entity type to its set of field names, both compared case-insensitively. Only
        /// the keys matter, and the values are null.
        /// </summary>
        private readonly CaseInsensitiveDictionary<Dictionary<string, object>> _metaData = new CaseInsensitiveDictionary<Dictionary<string, object>>();
        /// <summary>
        /// One pair per distinct parent/detail entity type combination. The same order indexes the
        /// per-type arrays.
        /// </summary>
        private readonly List<Pair<string, string>> _crmEntityTypes;

        public CrmFieldValidator(CompilerPublisher dbPub, int pubSetId, CrmIdentifier crm, DataConnectionInfo db)
        {
            _dbPub = dbPub;
            _pubSetId = pubSetId;
            _crm = crm;
            _db = db;

            try
            {
                // ToArray forces the iterator to run inside this try. A lazy sequence would defer
                // its database errors past the catch.
                _crmEntities = loadMappedCrmEntityNames().ToArray();
                _crmEntityTypes = loadCrmEntityTypes();
                _crmEntityTypeCount = _crmEntityTypes.Count;
                // Reads _crmEntities, so it has to run after they are loaded.
                loadMetadata();
            }
            catch (Exception ex)
            {
                _initEx = ex;
            }
        }

        private List<Pair<string, string>> loadCrmEntityTypes()
        {
            var entityTypes = new List<Pair<string, string>>();

            // Joins each mapping to its parent mapping. The string is formatted with 1 before it
            // runs, so {0} becomes the MappingKind value.
            const string sqlQuery = @"
SELECT DISTINCT [pe].[EntityType], [me].[EntityType] AS [DetailType]
FROM [CT_MappedEntity] [me]
INNER JOIN [CT_MappedEntity] [pe] ON [pe].[MappedEntityID] = [me].[ParentEntityID]
WHERE [me].[Direction] = 1 AND [me].[MappingKind] = {0}";

            // Outbound (1), Detail (1)
            var formattedSql = string.Format(sqlQuery, 1);

            using (var cmd = new DataCommand(formattedSql))
            {
                cmd.Credentials = _db.DatabaseCredentials;
                cmd.CommandTimeout = _db.CommandTimeout;
                using (var dr = Data.GetDataReader(cmd))
                {
                    while (dr.Read())
                    {
                        entityTypes.Add(new Pair<string, string>(dr.GetString(0), dr.GetString(1)));
                    }
                }
            }

            return entityTypes;
        }


        /// <summary>
        /// An iterator: the query runs, and the reader is disposed, only as the sequence is
        /// enumerated.
        /// </summary>
        private IEnumerable<CrmName> loadMappedCrmEntityNames()
        {
            const string sqlQuery = @"SELECT DISTINCT [EntityType] FROM [CT_MappedEntity] WHERE [IntegrationType] = 'MSCRM' AND [Direction] = 1";

            using (var cmd = new DataCommand(sqlQuery))
            {
                cmd.Credentials = _db.DatabaseCredentials;
                cmd.CommandTimeout = _db.CommandTimeout;
                using (var dr = Data.GetDataReader(cmd))
                {
                    while (dr.Read())
                    {
                        yield return new CrmName(dr.GetString(0));
                    }
                }
            }
        }

        /// <summary>
        /// Opens an MpcQuery only to tell Access apart from SQL Server; the query is disposed right
        /// away.
        /// </summary>
        private SavedConnectionType getDbConnectionType(string connectionString)
        {
            using (var query = MpcQuery.Create(connectionString))
                return query.IsAccessDb ? SavedConnectionType.Access : SavedConnectionType.SqlServer_OleDb;
        }

        /// <summary>
        /// Example: "option is not selected" gives "Skipping CRM field verification - option is not
        /// selected."; an empty reason gives "Skipping CRM field verification.".
        /// </summary>
        public static string GetSkipMessage(string skipReason)
        {
            return "Skipping CRM field verification" +
                   (!string.IsNullOrEmpty(skipReason) ? " - " + skipReason : string.Empty) + ".";
        }

        public override bool ValidateFields()
        {
            // Errors from the constructor are reported here instead of running validation.
            if (_initEx != null)
                return _dbPub.Notify("Unable to verify CRM fields due to an error.", _initEx, true);

            // Counts distinct target attribute names. The two count queries differ only in the
            // MappingKind pair they are formatted with.
            const string sqlCountHeaderEntityFields = @"
SELECT COUNT([TargetAttributeName])
FROM ( SELECT DISTINCT [p].[TargetAttributeName]
       FROM [CT_MappedOutboundProp] AS [p]
       INNER JOIN [CT_MappedEntity] [me] ON [me].[MappedEntityID] = [p].[MappedEntityID]
       WHERE [me].[IntegrationType] = '{0}' AND [me].[PublishSetID] = {1} AND ( [me].[MappingKind] = {2} OR [me].[MappingKind] = {3} ) ) AS [t1]";

            // Only the filter is formatted now. The {0} left in this part is filled with an entity
            // type in getMissingFields.
            const string sqlGetHeaderEntityFieldsByType =
                @"SELECT [p].[TargetAttributeName], [p].[MappedOutboundPropID] FROM " +
                @" [CT_MappedOutboundProp] [p] INNER JOIN [CT_MappedEntity] [me] ON [me].[MappedEntityID] = [p].[MappedEntityID]" +
                @" WHERE [me].[EntityType] = '{0}' AND [TargetAttributeName] IS NOT NULL";

            const string sqlMappedEntityFilter =
                @" AND [me].[IntegrationType] = '{0}' AND [me].[PublishSetID] = {1} AND ( [me].[MappingKind] = {2} OR [me].[MappingKind] = {3} )";

            // Outbound (1), Header (0) or All (4)
            var sqlCountHeaderFields = string.Format(sqlCountHeaderEntityFields, "MSCRM", _pubSetId, 0, 4);
            // Outbound (1), Header (0) or All (4)
            var sqlGetHeaderFields = sqlGetHeaderEntityFieldsByType +
                                     string.Format(sqlMappedEntityFilter, "MSCRM", _pubSetId, 0, 4);


            const string sqlCountDetailEntityFields = @"
SELECT COUNT([TargetAttributeName])
FROM ( SELECT DISTINCT [p].[TargetAttributeName]
       FROM [CT_MappedOutboundProp] AS [p]
       INNER JOIN [CT_MappedEntity] [me] ON [me].[MappedEntityID] = [p].[MappedEntityID]
       WHERE [me].[IntegrationType] = '{0}' AND [me].[PublishSetID] = {1} AND ( [me].[MappingKind] = {2} OR [me].[MappingKind] = {3} ) ) AS [t1]";

            const string sqlGetDetailEntityFieldsByType =
                @"SELECT  [p].[TargetAttributeName], [p].[MappedOutboundPropID] FROM " +
                @" [CT_MappedOutboundProp] [p] INNER JOIN [CT_MappedEntity] [me] ON [me].[MappedEntityID] = [p].[MappedEntityID]" +
                @" WHERE [me].[EntityType] = '{0}' AND [p].[TargetAttributeName] IS NOT NULL";

            // Outbound (1), Detail (1) or Header+Detail (3)
            var sqlCountDetailFields = string.Format(sqlCountDetailEntityFields, "MSCRM", _pubSetId, 1, 3);
            // Outbound (1), Detail (1) or Header+Detail (3)
            var sqlGetDetailFields = sqlGetDetailEntityFieldsByType +
                                     string.Format(sqlMappedEntityFilter, "MSCRM", _pubSetId, 1, 3);



            if (!_dbPub.Notify("Verifying CRM fields."))
                return false;

            int headerFields, detailFields;
            // Chained assignment: headerFields and totalFields both take the header count, then
            // the detail count is added.
            var totalFields = headerFields = countMappedFields(sqlCountHeaderFields);
            totalFields += detailFields = countMappedFields(sqlCountDetailFields);

            if (_dbPub.CanShowEvent(Verbosity.Verbose) &&
                !_dbPub.Notify($"Detected {totalFields} mapped fields ({headerFields} header, {detailFields} detail)."))
                return false;

            // With no mapped fields, the CRM field lookups and update passes are skipped.
            if (totalFields > 0)
            {
                var header = getCrmEntityFields(Idx_CrmEntityTypeName);
                var detail = getCrmEntityFields(Idx_CrmEntityDetailTypeName);

                // In the update template, {0} takes the publish set id and {1} the
                // MappedOutboundPropID guid.
                if (!findAndFlagMissingFields(header, sqlGetHeaderFields,
                        "UPDATE [CT_MappedOutboundProp] SET [IsEnabled] = 0 WHERE [PublishSetID] = {0} AND [MappedOutboundPropID] = '{1}'",
                        Idx_CrmEntityTypeName))
                    return false;
                if (!findAndFlagMissingFields(detail, sqlGetDetailFields,
                        "UPDATE [CT_MappedOutboundProp] SET [IsEnabled] = 0 WHERE [PublishSetID] = {0} AND [MappedOutboundPropID] = '{1}'",
                        Idx_CrmEntityDetailTypeName))
                    return false;
            }

            if (!_dbPub.Notify("Verified CRM fields."))
                return false;


            if (!_dbPub.Notify("Verifying CRM context properties."))
                return false;

            // Inbound context properties are checked for every mapped entity in the publish set.
            if (!findAndDeleteMissingContextProperties(
                    "SELECT [e].[EntityType], [p].[AttributeName], [p].[MappedInboundPropID] FROM [CT_MappedInboundProp] [p] INNER JOIN [CT_MappedEntity] [e] ON [e].[MappedEntityID] = [p].[MappedEntityID] WHERE [e].[PublishSetID] = {0}",
                    "UPDATE [CT_MappedInboundProp] SET [IsEnabled] = 0 WHERE [PublishSetID] = {0} AND [MappedInboundPropID] = '{1}'"))
                return false;

            if (!_dbPub.Notify("Verified CRM context properties."))
                return false;

            return true;
        }

         /// <summary>
         /// Runs the formatted COUNT query and returns its single value as an int.
         /// </summary>
         private int countMappedFields(string sqlCountQuery)
        {
            using (var cmd = new DataCommand(sqlCountQuery))
            {
                cmd.Credentials = _db.DatabaseCredentials;
                cmd.CommandTimeout = _db.CommandTimeout;
                return Data.GetValue<int>(cmd, 0);
            }
        }

        /// <summary>
        /// Builds _metaData from CRM. Entities whose field enumeration fails with the matching
        /// ApplicationException are left out, so their properties later count as missing.
        /// </summary>
        private void loadMetadata()
        {
            _metaData.Clear();
            using (var util = new MSCrmPubUtil.CrmFieldUtil(_crm))
            {
                foreach (var entity in _crmEntities)
                {
                    var entityType = (string)entity;

                    try
                    {
                        Dictionary<string, object> lookup = new CaseInsensitiveDictionary<object>();
                        foreach (var field in util.EnumFields(entityType))
                            lookup.Add(field, null);
                        _metaData.Add(entityType, lookup);
                    }
                    catch (ApplicationException ex) when (ex.Message.StartsWith("An error occurred enumerating fields for the CRM"))
                    {
                        // Ignore these types of failures, ugh...
                    }
                }
            }
        }

        /// <summary>
        /// Returns one field lookup per entity type pair, in _crmEntityTypes order. A type without
        /// metadata gets null.
        /// </summary>
        private Dictionary<string, object>[] getCrmEntityFields(int crmFieldDataIdx)
        {
            var metadata = new Dictionary<string, object>[_crmEntityTypeCount];
            var i = 0;
            foreach (var pair in _crmEntityTypes)
            {
                var entityType = crmFieldDataIdx == Idx_CrmEntityTypeName ? pair.First : pair.Second;
                metadata[i++] = _metaData.ContainsKey(entityType) ? _metaData[entityType] : null;
            }

            return metadata;
        }

        /// <summary>
        /// Reads inbound properties for this publish set and sets IsEnabled to 0 for those whose
        /// field is missing from an entity that does have metadata. The updates run after the
        /// reader is closed. Entities with no metadata are only noted and keep their properties.
        /// </summary>
        private bool findAndDeleteMissingContextProperties(string getQuerySql, string disableQuerySql)
        {
            var entityTypeCache = new List<StringPair>();
            using (var cmd = new DataCommand(string.Format(getQuerySql, _pubSetId)))
            {
                cmd.Credentials = _db.DatabaseCredentials;
                cmd.CommandTimeout = _db.CommandTimeout;
                using (var dr = Data.GetDataReader(cmd))
                {
                    while (dr.Read())
                    {
                        var entityType = dr.GetString(0);
                        var propName = dr.GetString(1);
                        var guid = dr.GetGuid(2);

                        // Ensure the entity and prop exist
                        Dictionary<string, object> lookup;
                        // An entity with no metadata does not disable its properties.
                        if (!_metaData.TryGetValue(entityType, out lookup))
                        {
                            if (_dbPub.CanShowEvent(Verbosity.Verbose) &&
                                !_dbPub.Notify($"An unresolved entity was detected for Microsoft CRM: {entityType}.",
                                    PublishEventType.Detail))
                                return false;
                            continue;
                        }

                        if (!lookup.ContainsKey(propName))
                        {
                            if (_dbPub.CanShowEvent(Verbosity.Verbose) &&
                                !_dbPub.Notify(
                                    $"An unresolved CRM context property was detected and will be removed: {entityType}.{propName}",
                                    PublishEventType.Warning))
                                return false;
                            entityTypeCache.Add(new StringPair(entityType, guid.ToString()));
                        }
                    }
                }
            }

            // The GUID is formatted into the quoted id slot of disableQuerySql.
            if (entityTypeCache.Count > 0)
                foreach (var item in entityTypeCache)
                    using (var cmd = new DataCommand(string.Format(disableQuerySql, _pubSetId, item.Second)))
                    {
                        cmd.Credentials = _db.DatabaseCredentials;
                        cmd.CommandTimeout = _db.CommandTimeout;
                        Data.Execute(cmd);
                    }

            return true;
        }

        /// <summary>
        /// A null log means a notification was cancelled, and nothing is updated in that case.
        /// </summary>
        private bool findAndFlagMissingFields(Dictionary<string, object>[] crmEntityFields, string getQuerySql, string updateQuerySql, int crmFieldDataIdx)
        {
            var log = getMissingFields(crmEntityFields, getQuerySql, crmFieldDataIdx);
            if (log == null)
                return false;

            flagMissingFields(log, updateQuerySql, crmFieldDataIdx);

            return true;
        }

        /// <summary>
        /// Collects, for each entity type pair, the MappedOutboundPropID of every mapped attribute
        /// not found in that type's CRM fields. A null lookup fails the ?. check, so every
        /// attribute of an unresolved type counts as missing. Returns null if a notification is
        /// cancelled.
        /// </summary>
        private List<Guid>[] getMissingFields(Dictionary<string, object>[] crmEntityFields, string querySql, int crmFieldDataIdx)
        {
            var log = new List<Guid>[_crmEntityTypeCount];
            var i = 0;
            for (; i < _crmEntityTypeCount; i++) log[i] = new List<Guid>();

            i = 0;
            for (; i < _crmEntityTypeCount; i++)
            {
                var pair = _crmEntityTypes[i];
                var entityType = crmFieldDataIdx == Idx_CrmEntityTypeName ? pair.First : pair.Second;
                // Quotes in the entity type are doubled because it is placed inside a '...'
                // literal.
                using (var cmd = new DataCommand(string.Format(querySql, entityType.Replace("'", "''"))))
                {
                    cmd.Credentials = _db.DatabaseCredentials;
                    cmd.CommandTimeout = _db.CommandTimeout;
                    using (var dr = Data.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            var propName = dr.GetString(0);
                            // Empty attribute names are skipped and never flagged.
                            if (string.IsNullOrEmpty(propName)) continue;
                            if (crmEntityFields[i]?.ContainsKey(propName) != true)
                            {
                                if (_dbPub.CanShowEvent(Verbosity.Verbose) &&
                                    !_dbPub.Notify(
                                        $"An unresolved CRM field name was detected and will be flagged: {entityType}.{propName}",
                                        PublishEventType.Warning))
                                    return null;
                                log[i].Add(dr.GetGuid(1));
                            }
                        }
                    }
                }
            }

            return log;
        }

        /// <summary>
        /// Runs one UPDATE per logged GUID, setting IsEnabled to 0 for that property in this
        /// publish set.
        /// </summary>
        private void flagMissingFields(List<Guid>[] missingFields, string updateSql, int crmFieldDataIdx)
        {
            for (var i = 0; i < _crmEntityTypeCount; i++)
            {
                foreach (var guid in missingFields[i])
                    using (var cmd = new DataCommand(string.Format(updateSql, _pubSetId, guid)))
                    {
                        cmd.Credentials = _db.DatabaseCredentials;
                        cmd.CommandTimeout = _db.CommandTimeout;
                        Data.Execute(cmd);
                    }
            }
        }
    }

    /// <summary>
    /// Its constructor keeps none of its arguments, and ValidateFields always returns true, so
    /// compile continues.
    /// </summary>
    private sealed class NavFieldValidator : FieldValidatorBase
    {
        public NavFieldValidator(CompilerPublisher dbPub, int pubSetId, NavIdentifier nav, DataConnectionInfo db)
        {
        }

        public override bool ValidateFields()
        {
            return true;
        }
    }

    /// <summary>
    /// Works the same way as NavFieldValidator: nothing is stored and validation always returns
    /// true.
    /// </summary>
    private sealed class AxFieldValidator : FieldValidatorBase
    {
        public AxFieldValidator(CompilerPublisher dbPub, int pubSetId, AxIdentifier ax, DataConnectionInfo db)
        {
        }

        public override bool ValidateFields()
        {
            return true;
        }
    }

    /// <summary>
    /// The only values _crmCheckStatus takes.
    /// </summary>
    private enum CrmCheckStatus
    {
        NotChecked,
        Checking,
        Succeeded,
        Failed
    }
}
