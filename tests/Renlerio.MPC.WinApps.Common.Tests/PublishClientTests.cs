/*
 * Runs PublishClient against a local publisher stub that serves a fresh temporary folder. Configs
 * and files are saved, listed, uploaded, downloaded and deleted through it. xUnit builds a new
 * instance for each test, so each test starts its own server on its own folder. Dispose stops the
 * server first and then removes the folder with everything in it.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.WinApps.Common.Services;
using Renlerio.Stubs.PublisherServer;
using Xunit;

namespace Renlerio.MPC.WinApps.Common.Tests
{
    public class PublishClientTests : IDisposable
    {
        /// <summary>
        /// The GUID makes each instance's folder unique, so two tests never share files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "pubsvc004-" + Guid.NewGuid().ToString("N"));
        private readonly PublisherServer _server;

        public PublishClientTests() => _server = PublisherServer.Start(_root);

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_root, true);
        }

        [Fact]
        public void ConfigsAndFilesGoThroughThePublisher()
        {
            using (var c = new PublishClient(PublisherServer.CreateBinding(), new EndpointAddress(_server.Address)))
            {
                // Null credentials and false are passed to every call. The check reports its
                // outcome in ok, and the returned message is used as the assertion text if it
                // fails.
                string message = c.VerifyTargetSite(null, null, false, out bool ok);
                Assert.True(ok, message);

                c.SaveConfig(new ConfigInfo { Name = "settings.config", Contents = "<settings />" }, null, null, false);
                ConfigInfo config = Assert.Single(c.GetConfigs(null, null, false));
                Assert.Equal(("settings.config", "<settings />"), (config.Name, config.Contents));

                // The uploaded path "images/a.png" is listed back as SubPath "images" and Name
                // "a.png".
                c.UploadFiles(null, null, false, new[] { new NewFileInfo { File = "images/a.png", Extensions = new[] { ".png" }, Contents = new byte[] { 1, 2, 3 } } });
                AvailableFile file = Assert.Single(c.GetAvailableFiles(null, null, false, false));
                Assert.Equal(("a.png", "images"), (file.Name, file.SubPath));
                Assert.Equal(new byte[] { 1, 2, 3 }, c.DownloadFiles(null, null, false, new[] { "images/a.png" }).Single().Contents);

                c.DeleteFiles(null, null, false, new[] { "images/a.png" });
                // After the delete the listing may come back as null or as empty. The ?? treats
                // both the same.
                Assert.Empty(c.GetAvailableFiles(null, null, false, true) ?? new AvailableFile[0]);
            }
        }

        [Fact]
        public void HelperClientReachesThePublisherAtItsServicePath()
        {
            // (The helper's other calls encrypt the host account with StringEncryptor, whose key is a placeholder here.)
            var creds = new PublisherServiceCredentials($"http://127.0.0.1:{_server.Address.Port}{Utility.PublisherServiceHelper.PublisherServicePath}", null, null);
            using (PublishClient c = Utility.PublisherServiceHelper.CreateServiceClient(creds))
            {
                c.SaveConfig(new ConfigInfo { Name = "web.config", Contents = "<configuration />" }, null, null, false);
                Assert.Equal("web.config", Assert.Single(c.GetConfigs(null, null, false)).Name);
            }
        }
    }
}
