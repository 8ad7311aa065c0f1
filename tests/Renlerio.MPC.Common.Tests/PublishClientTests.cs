/*
 * Runs PublishClient against an in-process stub publisher server whose storage is a fresh
 * temporary folder for each test. The main test goes through configs, uploads, downloads, file
 * sizes, a refused publish and the zipped log on one connection, each step reading back what the
 * last one wrote. Another test shows that an upload with an extension not in its allowed list
 * raises a fault and leaves no file. The last test uses its own listener, which asks for basic
 * authentication, to capture the user name and password the service client sends.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading.Tasks;
using Renlerio.MPC.Common.Network.Services;
using Renlerio.MPC.Common.Utility;
using Renlerio.Stubs.PublisherServer;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class PublishClientTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "pubsvc-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Started in the constructor and disposed in Dispose before its root folder is deleted.
        /// </summary>
        private readonly PublisherServer _server;

        public PublishClientTests() => _server = PublisherServer.Start(_root);

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Builds a new client for each use, on the stub's own binding and address; callers dispose
        /// it with using.
        /// </summary>
        private PublishClient client() => new PublishClient(PublisherServer.CreateBinding(), new EndpointAddress(_server.Address));

        [Fact]
        public void ConfigsFilesPublishAndLogsGoThroughTheService()
        {
            using (var c = client())
            {
                Assert.True(c.VerifyTargetSite(new VerifyTargetSiteParameters()).Result);

                c.SaveConfig(new SaveConfigParameters { Config = new ConfigInfo { Name = "settings.config", Contents = "<settings />" } });
                var config = Assert.Single(c.GetConfigs(new GetConfigsParameters()).Configs);
                Assert.Equal("settings.config", config.Name);
                Assert.Equal("<settings />", config.Contents);

                // The upload path "images/a.png" comes back split into the name "a.png" and the
                // subpath "images".
                c.UploadFiles(new UploadFilesParameters { FileInfos = new[] { new NewFileInfo { File = "images/a.png", Extensions = new[] { ".png" }, Contents = new byte[] { 1, 2, 3 } } } });
                var file = Assert.Single(c.GetAvailableFiles(new GetAvailableFilesParameters()).Files);
                Assert.Equal(("a.png", "images"), (file.Name, file.SubPath));
                Assert.Equal(new byte[] { 1, 2, 3 }, Assert.Single(c.DownloadFiles(new DownloadFilesParameters { Files = new[] { "images/a.png" } }).FileInfos).Contents);
                // FileSize counts the three uploaded bytes.
                Assert.Equal(3, c.FileExists(new GetFileExistsParameters { File = "images/a.png" }).FileSize);

                // A file that is no publish archive is refused.
                var result = c.PublishSynchronous(new PublishParameters { PublishArchive = new MemoryStream(new byte[] { 42 }) });
                Assert.Equal(PublishStatus.Error, result.PublishStatus);
                Assert.Empty(c.GetPublishedInfo(new GetPublishedInfoParameters()).PublishedData);

                var logs = c.GetLogs(new LogParameters());
                Assert.Equal(1, logs.LogFileCount);
                // Logs arrive as a zip archive; the count above shows it holds a single entry,
                // which must mention the missing manifest.
                using (var zip = new ZipArchive(logs.Logs))
                using (var reader = new StreamReader(zip.Entries.Single().Open()))
                    Assert.Contains("Publish manifest not found", reader.ReadToEnd());
            }
        }

        [Fact]
        public void AnUploadWithAnExtensionNotAllowedIsRefused()
        {
            using (var c = client())
            {
                // ".exe" is not in the allowed extensions, so the service answers with a fault
                // instead of storing the file.
                Assert.ThrowsAny<FaultException>(() => c.UploadFile(new UploadFileParameters { FileInfo = new NewFileInfo { File = "x.exe", Extensions = new[] { ".png" }, Contents = new byte[1] } }));
                // A null last-modified time shows that no file was stored under that name.
                Assert.Null(c.FileExists(new GetFileExistsParameters { File = "x.exe" }).FileLastModified);
            }
        }

        [Fact]
        public void ASiteThatUsesBasicAuthenticationSendsItsUserName()
        {
            // Binding to port 0 lets the OS choose a free port; the probe stops at once so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // a publisher service that asks for basic authentication
            var listener = new HttpListener { AuthenticationSchemes = AuthenticationSchemes.Basic };
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            try
            {
                // The wait for a request starts before the client sends its call, so that first
                // request is captured.
                var request = listener.GetContextAsync();
                var creds = new PublisherServiceCredentials($"http://127.0.0.1:{port}{PublisherServiceHelper.PublisherServicePath}", PublisherServiceAuthType.Basic, new NetworkCredential("publisher", "secret"), null, null);
                // The client call runs on another task and its outcome is never awaited; only the
                // request headers the listener receives are checked.
                Task.Run(() => { using (var c = PublisherServiceHelper.CreateServiceClient(creds)) c.GetPublishSvcStatus(new GetPublishSvcStatusParameters()); });

                Assert.True(request.Wait(TimeSpan.FromSeconds(10)));
                // HttpListenerBasicIdentity exposes the password that came in the Basic
                // Authorization header.
                Assert.Equal(("publisher", "secret"), (request.Result.User.Identity.Name, ((HttpListenerBasicIdentity)request.Result.User.Identity).Password));
            }
            finally
            {
                // Closing in finally frees the port even when an assertion above fails.
                listener.Close();
            }
        }
    }
}
