/*
 * Runs publish-support calls against a Publisher service stub started in the constructor under a
 * unique temp folder and stopped and deleted in Dispose. xUnit creates one instance per fact, so
 * each fact gets its own server and folder. The facts read a site's host-system identifier through
 * basic auth, publish an archive offline and unpublish it again while checking the service's
 * listing, and check the upload file rules and licence comparison, which need no server.
 */
using System;
using System.IO;
using System.Linq;
using Renlerio.Common.Archive;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Network.Services;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Utilities.Publish.Support.Archive;
using Renlerio.Stubs.PublisherServer;
using Xunit;

namespace Renlerio.MPC.Utilities.Publish.Support.Tests
{
    public class PubServiceTests : IDisposable
    {
        /// <summary>
        /// The Guid suffix keeps separate instances and runs from sharing a root folder.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "pubsvc002-" + Guid.NewGuid().ToString("N"));
        private readonly PublisherServer _server;

        public PubServiceTests() => _server = PublisherServer.Start(_root);

        public void Dispose()
        {
            // The folder is the server's root, so the server is disposed before the recursive
            // delete.
            _server.Dispose();
            Directory.Delete(_root, true);
        }

        // P4: the host system a site is set up for is read through PubServiceUtil's own (basic-auth) client.
        [Fact]
        public void P4_TheSiteIdentifierComesFromThePublisherService()
        {
            // The stub answers the integration-info call with these values; the identifier must
            // split the service URL into host and port and carry the net.tcp port and configurator
            // URL as given.
            _server.Service.IntegrationInfo = new GetIntegrationInfoResults
            {
                IntegrationType = "Microsoft Dynamics AX", MSAxVersion = "Ax2012", MSAxUrl = "http://ax.example:8101/DynamicsAx/Services",
                MSAxNetTcpPort = 8201, ConfiguratorUrl = "http://cpq.example/renlerio"
            };
            var creds = new PublisherServiceCredentials(_server.MtomAddress.ToString(), PublisherServiceAuthType.Basic, new System.Net.NetworkCredential("publisher", "secret"), null, null);

            // The result must be the AX identifier type: host ax.example and port 8101 come from
            // the URL, while 8201 comes from MSAxNetTcpPort.
            var axId = Assert.IsType<AxIdentifier>(PubServiceUtil.RetrieveIdentifier(creds));
            Assert.Equal((MSAxVersion.Ax2012, "ax.example", 8101, 8201, "http://cpq.example/renlerio"),
                (axId.AxVersion, axId.WebServiceServer, axId.WebServicePort, axId.NetTcpEndpointPort, axId.ConfiguratorRootUrl));
        }

        // P5: an existing .publish archive goes to the Publisher service through Orchestrator's offline publish
        // and is listed there under its own publish set; an offline unpublish of that set takes it off again.
        [Fact]
        public void P5_OfflinePublishUploadsTheArchiveAndUnpublishRemovesIt()
        {
            // A fixed guid lets the listing read after the publish be matched against the
            // manifest's publishSetGuid.
            var guid = new Guid("6f1c2d3e-0000-4000-8000-00000000abcd");
            var staging = Path.Combine(_root, "staging");
            Directory.CreateDirectory(staging);
            // A minimal manifest: its set name, guid, source database and target database version
            // are what the listing later reports.
            File.WriteAllText(Path.Combine(staging, PublishManifest.FileName),
                $"<publishManifest publishSetName=\"Bikes\" publishSetGuid=\"{guid}\" targetDbVersion=\"08.00.0038\" sourceDbPath=\"Bikes.mdb\" sourceUser=\"ann\" sourceMachine=\"PC1\">" +
                "<seriesList spec=\"S1\" isAll=\"False\"/><tables selectedForPublish=\"True\"/></publishManifest>");
            var archive = Path.Combine(_root, "Bikes.publish");
            // The staging folder holds only the manifest, so the archive carries no data files.
            PublishSetArchiveFile.CreateFromManifest(archive, staging, ArchiveCompression.GZip);
            // The site points at the stub's MTOM address with the same basic-auth user and
            // password as the identifier fact.
            var site = new TargetSite("site")
            {
                UsesPublisherService = true, PublisherServiceUrl = _server.MtomAddress.ToString(),
                PubServiceUsesBasicAuth = true, PubServiceBasicAuthUserName = "publisher", PubServiceBasicAuthPassword = "secret"
            };
            var options = PublishOptions.CreateOfflinePublishOptions(archive);
            // With the synchronous service the listing can be read straight after Publish returns
            // Completed.
            options.UseSynchronousService = true;

            Assert.Equal(OrchestratorResult.Completed, new Orchestrator().Publish(site, options));
            // The listing uses credentials built from the same site the Orchestrator used; the
            // version it reports comes from targetDbVersion.
            PubServiceUtil.RetrievePublishedInfo(PubServiceUtil.CredsFromTargetSite(site), out var sets, out _, out var dbVersion, out _);
            Assert.Equal((guid, "Bikes", "Bikes.mdb"), sets.Select(s => (s.Identifier, s.Name, s.SourceDb)).Single());
            Assert.Equal("08.00.0038", dbVersion);

            // Unpublish needs only the set's guid, and afterwards the listing holds no sets.
            var unpublish = PublishOptions.CreateOfflineUnpublishOptions(guid);
            unpublish.UseSynchronousService = true;
            Assert.Equal(OrchestratorResult.Completed, new Orchestrator().Unpublish(site, unpublish));
            PubServiceUtil.RetrievePublishedInfo(PubServiceUtil.CredsFromTargetSite(site), out sets, out _, out _, out _);
            Assert.Empty(sets);
        }

        // P4: user string tables may be uploaded, the server's base string tables may not; each file type has its folder.
        [Fact]
        public void P4_FileRulesKeepServerStringsOut()
        {
            // Per-language user string tables are accepted, a strings.base table and an executable
            // are not.
            Assert.True(PubServiceUtil.IsValidForUpload("strings.fr.config"));
            Assert.False(PubServiceUtil.IsValidForUpload("strings.base.fr.config"));
            Assert.False(PubServiceUtil.IsValidForUpload("setup.exe"));
            // The target folder depends on the kind of file: base string tables go under
            // configurator/serverfiles, and a css file goes to site/resources/styles under its own
            // name whatever folder it came from.
            Assert.Equal(Path.Combine("configurator", "serverfiles", "strings.base.fr.config"), PubServiceUtil.GetTargetFileFolder("strings.base.fr.config"));
            Assert.Equal(Path.Combine("site", "resources", "styles", "a.css"), PubServiceUtil.GetTargetFileFolder(Path.Combine("x", "a.css")));
        }

        // P4: two unlicensed sides match; licensed sides match only on the same key.
        [Fact]
        public void P4_LicenseComparisonMatchesOnTheKey()
        {
            // Keys compare exactly, case included: the same key with other organisation and count
            // values matches, the lower-case key does not, and two sides without a key match
            // whatever their other fields.
            var published = new DispLicenseInfo("ABCD-EFGH-IJKL-MNOP", "Acme", 5, default);
            Assert.True(DispLicenseInfo.Compare(published, new DispLicenseInfo("ABCD-EFGH-IJKL-MNOP", "Other", 9, default)).IsMatch);
            Assert.False(DispLicenseInfo.Compare(published, new DispLicenseInfo("abcd-efgh-ijkl-mnop", "Acme", 5, default)).IsMatch);
            Assert.True(DispLicenseInfo.Compare(new DispLicenseInfo(null, null, 0, default), new DispLicenseInfo(null, "Acme", 5, default)).IsMatch);
        }
    }
}
