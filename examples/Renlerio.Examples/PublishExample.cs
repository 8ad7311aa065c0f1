/*
 * Works in one of two modes, chosen by the file's extension. For a manifest it prints the publish
 * set, the included content, the series and each table with its row count. It then prints the
 * table scripts before and after publish, the images, the templates and the database binaries. For
 * a .publish archive it starts a publisher server in a fresh temporary folder and publishes the
 * archive offline through an Orchestrator. It then asks that service which publish sets it now
 * holds. Exit code 2 means bad usage, and 1 means a failed or empty publish.
 */
using System;
using System.IO;
using System.Linq;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Utilities.Publish.Support;
using Renlerio.Stubs.PublisherServer;

namespace Renlerio.Examples
{
    /// <summary>
    /// publish MANIFEST.xml: loads a publish manifest and prints what the publish would carry: the
    /// content kinds included, the tables (a repeated friendly name is loaded once), the table
    /// scripts in the order they run, the files and the database binaries.
    /// publish ARCHIVE.publish: starts the Publisher replacement and publishes the archive to it through
    /// Orchestrator's offline publish, then lists the publish sets the service holds.
    /// </summary>
    public static class PublishExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: publish MANIFEST.xml | publish ARCHIVE.publish");
                return 2;
            }
            // The extension is matched ignoring case, and any other existing file is read as a
            // manifest.
            if (args[0].EndsWith(".publish", StringComparison.OrdinalIgnoreCase))
                return publishOffline(Path.GetFullPath(args[0]));

            var manifest = PublishManifest.LoadFromFile(args[0]);
            Console.WriteLine("publish set: {0} {1} (target database {2})", manifest.TargetInfo.Ident.PublishSetName, manifest.TargetInfo.Ident.PublishSetGuid, manifest.TargetInfo.TargetDbVersion);
            Console.WriteLine("includes:    {0} ({1})", PublishUtil.PublishIncludeToString(manifest.IncludeOptions), manifest.IncludeOptions);
            Console.WriteLine("series:      {0}", manifest.SeriesIdList.GetList().CreateStringList());
            foreach (PublishManifestTableInfo table in manifest.EnumTables())
                Console.WriteLine("table:       {0} <- {1}, {2} rows", table.FriendlyName, table.Name, table.RowCount);
            // Scripts are printed in the order they run: before-publish first, then after-publish.
            // Each has the fixed publish set id 7 put into its text.
            foreach (var succession in new[] { TableScriptExecutionSuccession.BeforePublish, TableScriptExecutionSuccession.AfterPublish })
                foreach (var script in manifest.EnumTableScripts(succession))
                    Console.WriteLine("script:      {0} {1}: {2}", succession, script.Name, script.GetContentsWithPublishSetId(7));
            foreach (PublishManifestFileInfo image in manifest.EnumImages())
                Console.WriteLine("image:       {0}{1}", image.FriendlyName, image.FileExists ? "" : " (missing, not archived)");
            foreach (PublishManifestFileInfo template in manifest.EnumTemplates())
                Console.WriteLine("template:    {0}", template.FriendlyName);
            foreach (var binary in manifest.EnumBinaries())
                Console.WriteLine("binary:      {0} -> {1}.{2} where {3} = {4}", binary.FriendlyName, binary.TableName, binary.FieldName, binary.KeyFieldName, binary.RecordId);
            return 0;
        }

        private static int publishOffline(string archivePath)
        {
            // A new Guid in N format (32 hex digits, no hyphens) keeps each run's folder distinct.
            var root = Path.Combine(Path.GetTempPath(), "publisher-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var server = PublisherServer.Start(root))
                {
                    // The basic-auth binding is the one Mono's WCF has (PubServiceUtil's other one is a WSHttpContextBinding).
                    var site = new TargetSite("example")
                    {
                        UsesPublisherService = true, PublisherServiceUrl = server.MtomAddress.ToString(),
                        PubServiceUsesBasicAuth = true, PubServiceBasicAuthUserName = "publisher", PubServiceBasicAuthPassword = "secret"
                    };
                    var options = PublishOptions.CreateOfflinePublishOptions(archivePath);
                    options.UseSynchronousService = true;
                    var orchestrator = new Orchestrator();
                    // The handler is attached before Publish, so progress prints as it arrives.
                    // Empty messages are skipped, and triple line breaks are folded to a space.
                    orchestrator.OrchestratorFeedback += (s, e) =>
                    {
                        if (!string.IsNullOrEmpty(e.Message))
                            Console.WriteLine("{0,-8} {1}", e.EventType, e.Message.Replace("\n\n\n", " "));
                    };
                    var result = orchestrator.Publish(site, options);
                    Console.WriteLine("result:  {0}", result);

                    // The credentials come from the same site, so the query reaches the server
                    // that received the publish. The last out value is discarded.
                    PubServiceUtil.RetrievePublishedInfo(PubServiceUtil.CredsFromTargetSite(site), out var sets, out var dbName, out var dbVersion, out _);
                    Console.WriteLine("published on {0} (version {1}):", dbName, dbVersion);
                    foreach (var set in sets)
                        Console.WriteLine("  {0} {1}, from {2} by {3} on {4}", set.Identifier, set.Name, set.SourceDb, set.User, set.Machine);
                    // Success needs both a Completed result and at least one publish set on the
                    // server.
                    return result == OrchestratorResult.Completed && sets.Length > 0 ? 0 : 1;
                }
            }
            finally
            {
                // The folder is removed after the using block has disposed the server, whether the
                // publish succeeded or threw.
                Directory.Delete(root, true);
            }
        }
    }
}
