using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Renlerio.MPC.WebComponents.Configurator.Tests
{
    /// <summary>
    /// Starts the web configurator with 003's start-site.sh (fastcgi-mono-server4 behind nginx) on a free
    /// port, from a copy of the site whose web.config and settings.config the test may adjust, and stops it at the end.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        private readonly string _copy;
        private readonly string _runDir;
        public readonly int Port;
        public readonly HttpClient Client;

        public SiteFixture() : this(null) { }

        protected SiteFixture(Func<string, string> editWebConfig, Func<string, string> editSettings = null)
        {
            string project = Path.Combine(findRoot(), "Renlerio.MPC.WebComponents.Configurator");
            _copy = Path.Combine(Path.GetTempPath(), "renlerio-site-" + Guid.NewGuid().ToString("N"));
            copyDir(Path.Combine(project, "site"), Path.Combine(_copy, "site"));
            copyDir(Path.Combine(project, "bin", "Debug", "net48"), Path.Combine(_copy, "bin", "Debug", "net48"));
            File.Copy(Path.Combine(project, "start-site.sh"), Path.Combine(_copy, "start-site.sh"));
            _runDir = Path.Combine(_copy, "run");
            // The site logs to its run's log/, not to the machine's default log folder or temp folder.
            Directory.CreateDirectory(Path.Combine(_runDir, "log"));
            edit("web.config", webConfig => webConfig.Replace("<logTarget>FileSystem</logTarget>",
                "<logTarget>FileSystem</logTarget><logPath>" + Path.Combine(_runDir, "log") + "</logPath>"));
            edit("web.config", editWebConfig);
            edit("settings.config", editSettings);
            Port = freePort();
            run("start");
            Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
            {
                BaseAddress = new Uri("http://127.0.0.1:" + Port + "/"),
                Timeout = TimeSpan.FromSeconds(120)
            };
        }

        public HttpResponseMessage Get(string path, string userAgent = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            if (userAgent != null) request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
            return Client.SendAsync(request).Result;
        }

        public string Log => File.Exists(Path.Combine(_runDir, "fastcgi.log")) ? File.ReadAllText(Path.Combine(_runDir, "fastcgi.log")) : "";

        /// <summary>The site's own log entries (Renlerio's file log writes one XML file an entry to the site's logPath).</summary>
        public string SiteLog
        {
            get
            {
                string dir = Path.Combine(_runDir, "log");
                var text = new System.Text.StringBuilder();
                if (Directory.Exists(dir))
                    foreach (string file in Directory.GetFiles(dir, "*.xml"))
                        text.AppendLine(File.ReadAllText(file));
                return text.ToString();
            }
        }

        public void Dispose()
        {
            Client?.Dispose();
            run("stop");
            Thread.Sleep(200);
            try { Directory.Delete(_copy, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private void edit(string file, Func<string, string> change)
        {
            if (change == null) return;
            string path = Path.Combine(_copy, "site", file);
            File.WriteAllText(path, change(File.ReadAllText(path)));
        }

        private void run(string arg)
        {
            var psi = new ProcessStartInfo("bash", "\"" + Path.Combine(_copy, "start-site.sh") + "\"" + (arg == "stop" ? " stop" : ""))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            psi.EnvironmentVariables["PORT"] = Port.ToString();
            psi.EnvironmentVariables["RUN_DIR"] = _runDir;
            // The host's temp folder is the run folder's tmp/.
            Directory.CreateDirectory(Path.Combine(_runDir, "tmp"));
            psi.EnvironmentVariables["TMPDIR"] = Path.Combine(_runDir, "tmp");
            using (var p = Process.Start(psi))
            {
                p.StandardOutput.ReadToEnd();
                p.WaitForExit(60000);
            }
        }

        private static int freePort()
        {
            for (;;)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                // start-site.sh puts the FastCGI server on the next port.
                try
                {
                    var next = new TcpListener(IPAddress.Loopback, port + 1);
                    next.Start();
                    next.Stop();
                    return port;
                }
                catch (SocketException) { }
            }
        }

        private static string findRoot()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "Renlerio.MPC.WebComponents.Configurator")))
                    return dir.FullName;
            throw new DirectoryNotFoundException("The repository root (with Renlerio.MPC.WebComponents.Configurator) was not found.");
        }

        private static void copyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                copyDir(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }

    /// <summary>The site with OAuth sign-in: the authentication module sends requests without a session token to the STS.</summary>
    public sealed class OAuthSiteFixture : SiteFixture
    {
        public const string StsUrl = "http://127.0.0.1:9/sts/authorize";

        public OAuthSiteFixture() : base(webConfig => webConfig
            .Replace("<authenticationType>Custom</authenticationType>", "<authenticationType>ConfiguratorOAuth</authenticationType>")
            .Replace("<stsUrl></stsUrl>", "<stsUrl>" + StsUrl + "</stsUrl>"))
        {
        }
    }

    /// <summary>
    /// The site with the WebConfig service disabled in settings.config, and exception details in faults on:
    /// Mono answers a service's plain FaultException with its text only then.
    /// </summary>
    public sealed class DisabledServiceSiteFixture : SiteFixture
    {
        public DisabledServiceSiteFixture() : base(
            webConfig => webConfig.Replace("includeExceptionDetailInFaults=\"false\"", "includeExceptionDetailInFaults=\"true\""),
            settings => settings.Replace("<webConfigurator enabled=\"true\"", "<webConfigurator enabled=\"false\""))
        {
        }
    }
}
