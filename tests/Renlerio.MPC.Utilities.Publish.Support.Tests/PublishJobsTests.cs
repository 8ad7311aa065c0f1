/*
 * Tests the offline publish building blocks without a database or service: loading a publish
 * manifest, merging two manifests and reading the result back, packing a staged folder into a
 * .publish archive and opening it offline, parsing include and selective id specs, building series
 * IN lists and WHERE clauses, and undoing maintenance mode across several configurator folders.
 * Most facts start from the shared ManifestXml and make variants of it by string replacement or
 * removal. Facts that write to disk use unique temp folders and delete them in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Renlerio.Common.Archive;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Utilities.Publish.Support;
using Renlerio.MPC.Utilities.Publish.Support.Archive;
using Renlerio.MPC.Utilities.Publish.Support.IdLists;
using Xunit;

namespace Renlerio.MPC.Utilities.Publish.Support.Tests
{
    public class PublishJobsTests
    {
        /// <summary>
        /// Guid of the publish set; staged names carry it plus an underscore as a prefix, which the
        /// loader strips for friendly names, as CT_Series.xml shows.
        /// </summary>
        const string Guid1 = "6f1c2d3e-0000-4000-8000-00000000abcd";

        // A manifest as a staging run writes it: a table with scripts (named by attribute), an older
        // table node (named by its text), a missing image and a binary from a source type the
        // loader does not keep.
        static readonly string ManifestXml =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
            "<publishManifest publishSetName=\"Bikes\" publishSetGuid=\"" + Guid1 + "\" targetDbVersion=\"08.00.0038\" sourceDbPath=\"Bikes.mdb\" " +
            "sourceUser=\"ann\" sourceMachine=\"PC1\" registeredOrgName=\"Acme\" registeredUserCount=\"5\" productSku=\"0\">" +
            "<seriesList spec=\"S1, S-2\" isAll=\"False\" totalCount=\"7\"/>" +
            "<tables selectedForPublish=\"True\">" +
            "<table name=\"" + Guid1 + "_CT_Series.xml\" rowCount=\"2\" length=\"120\" lastModifiedTime=\"2024-03-05 14:07:09Z\"><scripts>" +
            "<script name=\"late\" succession=\"AfterPublish\" precedence=\"9\">UPDATE a</script>" +
            "<script name=\"early\" succession=\"AfterPublish\" precedence=\"1\">UPDATE b</script>" +
            "<script name=\"first\">UPDATE c</script></scripts></table>" +
            "<table friendlyName=\"Models\" rowCount=\"3\" length=\"80\" lastModifiedTime=\"2024-03-05 14:07:10Z\">" + Guid1 + "_CT_Model.xml</table>" +
            "</tables>" +
            "<images><image>" + Guid1 + "_bike.png</image><image exists=\"False\">" + Guid1 + "_gone.png</image></images>" +
            "<templates selectedForPublish=\"False\"><template>" + Guid1 + "_page.htm</template></templates>" +
            "<binaries><binary sourceType=\"Database\" friendlyName=\"Logo\" tableName=\"CT_Image\" keyFieldName=\"ImageID\" fieldName=\"Data\" recordId=\"4\">" +
            Guid1 + "_CT_Image_4.bin</binary><binary sourceType=\"File\">x.bin</binary></binaries>" +
            "</publishManifest>";

        // P1: load, merge with a second manifest, write and read back.
        [Fact]
        public void P1_ManifestLoadsMergesAndRoundTrips()
        {
            var m = PublishManifest.LoadFromXml(ManifestXml);

            // Root attributes such as publishSetName are reached through TargetInfo.Ident.
            Assert.Equal("Bikes", m.TargetInfo.Ident.PublishSetName);
            // Data by its flag, images by having entries, templates switched off by their flag.
            Assert.Equal(PublishInclude.Data | PublishInclude.Images, m.IncludeOptions);
            // A friendlyName attribute wins; without one the friendly name is the file name minus
            // its guid prefix.
            var tables = m.EnumTables().Cast<PublishManifestTableInfo>().ToList();
            Assert.Equal(new[] { "CT_Series.xml", "Models" }, tables.Select(t => t.FriendlyName));
            // The text-named table keeps its full prefixed name in Name.
            Assert.Equal(Guid1 + "_CT_Model.xml", tables[1].Name);
            // AfterPublish scripts come out sorted by precedence, 1 before 9, not in document
            // order; a script without a succession attribute counts as BeforePublish.
            Assert.Equal(new[] { "early", "late" }, m.EnumTableScripts(TableScriptExecutionSuccession.AfterPublish).Select(s => s.Name));
            Assert.Equal("first", m.EnumTableScripts(TableScriptExecutionSuccession.BeforePublish).Single().Name);
            // exists="False" on the last image gives FileExists false.
            Assert.False(m.EnumImages().Cast<PublishManifestFileInfo>().Last().FileExists);
            // Only the Database binary is enumerated, and it keeps its recordId as the string "4".
            Assert.Equal("4", m.EnumBinaries().Single().RecordId);

            // The variant renames CT_Series to CT_Option and renames the images element so it is
            // not read, giving two tables and no images.
            var other = PublishManifest.LoadFromXml(ManifestXml.Replace("CT_Series", "CT_Option").Replace("<images>", "<imagesX>").Replace("</images>", "</imagesX>"));
            // Merging adds them up: 2 + 2 = 4 tables and 2 + 0 = 2 images.
            var merged = PublishManifest.Merge(m.TargetInfo, PublishInclude.All, m, other);
            Assert.Equal(4, merged.TableCount);
            Assert.Equal(2, merged.ImageCount);

            // After writing and reloading, IncludeOptions reflects the All passed to Merge.
            var back = PublishManifest.LoadFromXml(merged.CreateManifestDocument());
            Assert.Equal(PublishInclude.All, back.IncludeOptions);
            // The series spec text survives the round trip unchanged.
            Assert.Equal("S1, S-2", back.SeriesIdList.GetList().CreateStringList());
            // Merge keeps both "Models" tables; loading keeps the first table of a friendly name.
            Assert.Equal(new[] { "CT_Series.xml", "Models", "CT_Option.xml" }, back.EnumTables().Cast<PublishManifestTableInfo>().Select(t => t.FriendlyName));
            // Scripts from both scripted tables are pooled and sorted by precedence, so both
            // precedence-1 scripts come before both precedence-9 ones.
            Assert.Equal(new[] { "early", "early", "late", "late" }, back.EnumTableScripts(TableScriptExecutionSuccession.AfterPublish).Select(s => s.Name));
            // The missing-image flag is written back and read again.
            Assert.False(back.EnumImages().Cast<PublishManifestFileInfo>().Last().FileExists);
            // Binary attributes such as tableName survive the round trip.
            Assert.Equal("CT_Image", back.EnumBinaries().First().TableName);

            // A bare root element without the set attributes is rejected.
            Assert.Throws<ArgumentException>(() => PublishManifest.LoadFromXml("<publishManifest/>"));
        }

        // A manifest carrying only images has no table scripts to run.
        [Fact]
        public void P1_AManifestWithoutTablesHasNoTableScripts()
        {
            // Cuts everything from the tables element up to the images element, leaving images,
            // templates and binaries.
            var xml = ManifestXml.Remove(ManifestXml.IndexOf("<tables"), ManifestXml.IndexOf("<images>") - ManifestXml.IndexOf("<tables"));
            var m = PublishManifest.LoadFromXml(xml);

            // Without tables the count is 0 and enumerating scripts gives an empty sequence
            // instead of failing.
            Assert.Equal(0, m.TableCount);
            Assert.Empty(m.EnumTableScripts(TableScriptExecutionSuccession.AfterPublish));
        }

        // P2: a staged folder packs into a .publish archive whose manifest reads back, and offline
        // publish options take their contents from it.
        [Fact]
        public void P2_StagedFolderArchivesAndOpensOffline()
        {
            // The name is the base name, an underscore and the time as yyyyMMdd-HHmmss, with the
            // .publish extension.
            Assert.Equal("Main_20240305-140709.publish", PublishSetArchiveFile.GenerateFileName("Main", new DateTime(2024, 3, 5, 14, 7, 9)));

            var staging = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(staging, "tables"));
            Directory.CreateDirectory(Path.Combine(staging, "images"));
            try
            {
                // With no manifest in the staging folder, archiving throws.
                Assert.Throws<ArgumentException>(() => PublishSetArchiveFile.CreateFromManifest("a.publish", staging, ArchiveCompression.GZip));

                // Files go into subfolders by kind; gone.png and x.bin are not created.
                File.WriteAllText(Path.Combine(staging, PublishManifest.FileName), ManifestXml);
                File.WriteAllText(Path.Combine(staging, "tables", Guid1 + "_CT_Series.xml"), "<rows/>");
                File.WriteAllText(Path.Combine(staging, "tables", Guid1 + "_CT_Model.xml"), "<rows/>");
                File.WriteAllText(Path.Combine(staging, "images", Guid1 + "_bike.png"), "png");
                Directory.CreateDirectory(Path.Combine(staging, "templates"));
                File.WriteAllText(Path.Combine(staging, "templates", Guid1 + "_page.htm"), "<html/>");
                Directory.CreateDirectory(Path.Combine(staging, "binaries"));
                File.WriteAllBytes(Path.Combine(staging, "binaries", Guid1 + "_CT_Image_4.bin"), new byte[] { 1, 2 });

                // A bare name puts the archive in the staging folder.
                PublishSetArchiveFile.CreateFromManifest("Bikes.publish", staging, ArchiveCompression.GZip);
                var archivePath = Path.Combine(staging, "Bikes.publish");

                using (var archive = ArchiveFile.Open(archivePath))
                {
                    // The archive header's identifier is the manifest's publishSetGuid.
                    Assert.Equal(new Guid(Guid1), archive.Header.Identifier);
                    // Manifest, two tables, the image found at staging, one template and one binary; the
                    // missing image is left out.
                    Assert.Equal(6, archive.Header.GetFileList().Length);
                }

                // The manifest can be read straight from the archive without unpacking it first.
                Assert.Equal(2, PublishSetArchiveFile.ExtractPublishManifest(archivePath).TableCount);

                // Offline options take their include flags from the manifest, so templates stay
                // off, ignore the target archive, and point SourcePath at a folder holding the
                // extracted manifest.
                var options = PublishOptions.CreateOfflinePublishOptions(archivePath);
                Assert.Equal(PublishInclude.Data | PublishInclude.Images, options.PublishInclude);
                Assert.Equal(TargetArchiveOption.Ignore, options.TargetArchiveOption);
                Assert.True(File.Exists(Path.Combine(options.SourceData.SourcePath, PublishManifest.FileName)));
            }
            finally
            {
                Directory.Delete(staging, true);
            }
        }

        // P3: include specs, selective id specs, series id lists and WHERE fragments.
        [Fact]
        public void P3_OptionsIdListsAndSqlFragments()
        {
            // Lower-case letters are accepted: t, i and d select Templates, Images and Data, and
            // the string form lists them as D, I, T.
            var include = PublishUtil.GetPublishIncludeSpec("tid");
            Assert.Equal(PublishInclude.Data | PublishInclude.Images | PublishInclude.Templates, include);
            Assert.Equal("DIT", PublishUtil.PublishIncludeToString(include));

            // Items are Type or Type:ids; the type matches whatever its case, quoted ids lose
            // their quotes, a bare type means all ids, and the unknown type is skipped, so two
            // types are counted.
            var selective = PublishUtil.GetPublishIdSpec<SelectivePublishOptions>(new[] { "rules:R1,\"R2\"", "Formulas", "Bogus:1" });
            Assert.Equal(new[] { "R1", "R2" }, selective.GetPublishIds(PublishSelectiveType.Rules));
            Assert.True(selective.IsAllPublishIds(PublishSelectiveType.Formulas));
            Assert.Equal(2, selective.GetPublishTypesCount());
            // An id such as R1|X is rejected with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => PublishUtil.GetPublishIdSpec<SelectivePublishOptions>(new[] { "Rules:R1|X" }));

            // Blanks are trimmed and an item that is no identifier is dropped; quotes are doubled.
            var series = SeriesIdList.Create(" S1 , S-2,bad id");
            // The default column is SeriesID, and the values are single-quoted and separated by
            // comma and space.
            Assert.Equal("SeriesID IN('S1', 'S-2')", series.CreateSqlInClause());
            // The all spec returns the shared AllSeries instance rather than a new list.
            Assert.Same(SeriesIdList.AllSeries, SeriesIdList.Create("all"));
            // A spec that leaves no items throws.
            Assert.Throws<ArgumentException>(() => SeriesIdList.Create(" , "));

            // The given column name replaces SeriesID, and each expression is wrapped in
            // parentheses and joined with AND.
            var where = new SimpleWhereBuilder(series.CreateSqlInClause("s.SeriesID"), "s.Active = 1");
            Assert.Equal("WHERE (s.SeriesID IN('S1', 'S-2')) AND (s.Active = 1)", where.ToString());
            // true selects OR joining; with no expressions the builder writes an empty string, not
            // a bare WHERE.
            var or = new SimpleWhereBuilder(true);
            Assert.Equal(string.Empty, or.ToString());
            or.AppendExpression("a = 1");
            or.AppendExpression("b = 2");
            Assert.Equal("WHERE (a = 1) OR (b = 2)", or.ToString());

            int tables, images, comps, templates, auth, mappings;
            System.Collections.Generic.Dictionary<string, string> rootAttribs;
            // Counts are read straight from the manifest XML: two tables, two image entries
            // including the missing one, no components, one template and no auth entries, plus the
            // root attributes as a dictionary.
            var fromManifest = PublishUtil.GetPublishIncludeFromManifest(XmlCommon.GetNavigator(ManifestXml), out tables, out images, out comps, out templates, out auth, out mappings, out rootAttribs);
            Assert.Equal(PublishInclude.Data | PublishInclude.Images, fromManifest);
            Assert.Equal(new[] { 2, 2, 0, 1, 0 }, new[] { tables, images, comps, templates, auth });
            Assert.Equal("Bikes", rootAttribs["publishSetName"]);
        }

        // P3: a bare type gives the fixed list ["ALL"]; ids given later for the same type join it.
        [Fact]
        public void P3_IdsForATypeGivenTwiceAreMerged()
        {
            var selective = PublishUtil.GetPublishIdSpec<SelectivePublishOptions>(new[] { "Lists", "Lists:L1,L2" });
            // ALL stays first, and the later ids are appended after it.
            Assert.Equal(new[] { "ALL", "L1", "L2" }, selective.GetPublishIds(PublishSelectiveType.Lists));
        }

        // A site with two configurator folders, the second under administrative maintenance: the
        // first, entered before the failure, leaves maintenance again and the second keeps its mode.
        [Fact]
        public void MaintenanceModeResetsTheFoldersItEnteredWhenALaterOneFails()
        {
            var root = Path.Combine(Path.GetTempPath(), "maint002-" + Guid.NewGuid().ToString("N"));
            var first = Path.Combine(root, "a");
            var second = Path.Combine(root, "b");
            try
            {
                Directory.CreateDirectory(first);
                Directory.CreateDirectory(second);
                // The first settings file has no maintenanceMode attribute and reads as Normal;
                // the second is already in Admin.
                File.WriteAllText(Path.Combine(first, ExpSettings.SettingsConfigFileName), "<configuration><site /></configuration>");
                File.WriteAllText(Path.Combine(second, ExpSettings.SettingsConfigFileName), "<configuration><site maintenanceMode=\"Admin\" /></configuration>");
                // Several configurator folders are given in this one property, separated by |.
                var site = new TargetSite("site") { WebConfiguratorRootPath = first + "|" + second };

                // The constructor enters the first folder, then throws at the second; the checks
                // below show the first back in Normal and the second still in Admin.
                Assert.Throws<PublishException>(() => new MaintenanceMode(site));
                Assert.Equal(SiteMaintenanceMode.Normal, ExpSettings.GetSiteMaintenanceModeDirect(Path.Combine(first, ExpSettings.SettingsConfigFileName)));
                Assert.Equal(SiteMaintenanceMode.Admin, ExpSettings.GetSiteMaintenanceModeDirect(Path.Combine(second, ExpSettings.SettingsConfigFileName)));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
