using System;
using System.IO;
using System.Linq;
using Renlerio.MPC.Utilities.Publish.Support;

namespace Renlerio.Examples
{
    /// <summary>
    /// publish MANIFEST.xml: loads a publish manifest and prints what the publish would carry: the
    /// content kinds included, the tables (a repeated friendly name is loaded once), the table
    /// scripts in the order they run, the files and the database binaries.
    /// </summary>
    public static class PublishExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: publish MANIFEST.xml");
                return 2;
            }

            var manifest = PublishManifest.LoadFromFile(args[0]);
            Console.WriteLine("publish set: {0} {1} (target database {2})", manifest.TargetInfo.Ident.PublishSetName, manifest.TargetInfo.Ident.PublishSetGuid, manifest.TargetInfo.TargetDbVersion);
            Console.WriteLine("includes:    {0} ({1})", PublishUtil.PublishIncludeToString(manifest.IncludeOptions), manifest.IncludeOptions);
            Console.WriteLine("series:      {0}", manifest.SeriesIdList.GetList().CreateStringList());
            foreach (PublishManifestTableInfo table in manifest.EnumTables())
                Console.WriteLine("table:       {0} <- {1}, {2} rows", table.FriendlyName, table.Name, table.RowCount);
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
    }
}
