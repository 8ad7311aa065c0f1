/*
 * Describes one AX web service endpoint and builds its URLs from the stored parts. The constructor
 * and each setter of version, company, instance, server, port or SSL flag run setUrl, which cleans
 * the server name and caches the root URL that RootUrl, AuthScopes, GetRootWebServiceUrl and
 * GetWebServiceUrl return. FromURL parses a full URL into these parts. The static helpers map
 * versions to display strings and report that only Ax7 needs OAuth. Clone copies every part,
 * optionally with a different credential.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Renlerio.Common;
using Renlerio.Core.Network;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.MSAx
{
    /// <summary>
    /// Marked serializable, so every field, including the cached root URL and the credential, is
    /// part of the serialized form.
    /// </summary>
    [Serializable]
    public sealed class AxIdentifier : IServiceIdentifier, ICloneable, IAuthFederatedServiceIdentifier
    {
        public const string Ax2009 = "AX 2009";
        public const string Ax2012 = "AX 2012";
        public const string Ax7 = "AX 7";

        private MSAxVersion _axVersion; // Ax 2009 , Ax 2012
        private AxCompanyIdentifier _company;
        private ProxyCredential _proxyCredential;
        private string _serverInstance;    // DyanmicsAx/Services
        private string _webServiceServer;   // someServer or someServer:8101
        private int _webServicePort;
        /// <summary>
        /// Zero makes GetNetTcpServiceUrl fall back to port 8201.
        /// </summary>
        private int _netTcpEndpointPort;
        private bool _isWebServiceSslEnabled;
        /// <summary>
        /// Kept current only because each setter of a part it is built from calls setUrl.
        /// </summary>
        private string _rootUrl; //Full http URL
        private string _configuratorUrl; //Full http URL e.g. http://10.10.50.1/DynamicsAx2012_Configurator_AOSService

        public MSAxVersion AxVersion
        {
            get { return _axVersion; }
            set
            {
                _axVersion = value;
                // Recomputed because the URL format depends on the version: Ax7 leaves out the
                // server instance, and the other versions include it.
                this.setUrl();
            }
        }

        public AxCompanyIdentifier Company
        {
            get { return _company; }
            set
            {
                // Null becomes Unspecified, so Clone can call Company.Clone() without a null
                // check.
                _company = value ?? AxCompanyIdentifier.Unspecified;
                this.setUrl();
            }
        }

        public AxIdentifier()
            : this(MSAxVersion.None, string.Empty, string.Empty, MSAxConstants.DefaultWebServicePort, MSAxConstants.DefaultNetTcpEndpointPort, false, AxCompanyIdentifier.Unspecified, null)
        { }

        public AxIdentifier(MSAxVersion axVersion, string serverInstance, string webServiceServer, int webServicePort, int netTcpEndpointPort, bool isWebServiceSslEnabled,
            AxCompanyIdentifier company, IAuthCredential authCredentials)
            : this(axVersion, serverInstance, webServiceServer, webServicePort, netTcpEndpointPort, isWebServiceSslEnabled, null, company, authCredentials)
        { }

        public AxIdentifier(MSAxVersion axVersion, string serverInstance, string webServiceServer, int webServicePort, int netTcpEndpointPort, bool isWebServiceSslEnabled,
            ProxyCredential credential, AxCompanyIdentifier company, IAuthCredential authCredentials)
        {
            _axVersion = axVersion;
            _company = company ?? AxCompanyIdentifier.Unspecified;
            // Both ends are trimmed of '/', so an instance given as /DynamicsAx/Services/ becomes
            // DynamicsAx/Services and gets a single slash in the root URL; a null string throws
            // here.
            _serverInstance = serverInstance.Trim(new[] {'/'});
            _webServiceServer = webServiceServer.Trim(new[] {'/'});
            _webServicePort = webServicePort;
            _netTcpEndpointPort = netTcpEndpointPort;
            _isWebServiceSslEnabled = isWebServiceSslEnabled;
            _proxyCredential = credential;
            // A null credential is replaced with the default user name and password credential, so
            // AuthCredentials starts out non-null.
            AuthCredentials = authCredentials ?? UserNamePasswordCredential.CreateDefault();
            // Runs last because it reads the server, port, SSL flag and instance that were just
            // assigned.
            setUrl();
        }
        #region clone
        object ICloneable.Clone()
        {
            return Clone();
        }

        IAuthServiceIdentifier IAuthServiceIdentifier.Clone(IAuthCredential withCredential) => Clone(withCredential);

        public AxIdentifier Clone(IAuthCredential withCredential = null)
        {
            // The proxy credential and, unless withCredential is given, the credential object are
            // passed to the copy as the same instances; only the company is cloned. The
            // configurator URL is not a constructor argument, so the initializer copies it
            // afterwards.
            var ret = new AxIdentifier(_axVersion, _serverInstance, _webServiceServer, _webServicePort, _netTcpEndpointPort, _isWebServiceSslEnabled,
                    this.ProxyCredential, this.Company.Clone(), withCredential ?? AuthCredentials)
            {
                ConfiguratorRootUrl = _configuratorUrl
            };
            return ret;
        }
        #endregion

        public string ServerInstance
        {
            get { return _serverInstance; }
            set
            {
                // Stored as given; only the constructor trims slashes.
                _serverInstance = value;
                this.setUrl();
            }
        }

        public string WebServiceServer
        {
            get { return _webServiceServer; }
            set
            {
                // setUrl strips any http or https prefix and everything from the first colon, so a
                // value with a scheme and port keeps only the host name, and the port must be set
                // separately.
                _webServiceServer = value;
                this.setUrl();
            }
        }

        public int WebServicePort
        {
            get { return _webServicePort; }
            set
            {
                _webServicePort = value;
                this.setUrl();
            }
        }

        public int NetTcpEndpointPort
        {
            get { return _netTcpEndpointPort; }
            // No setUrl call, because the net.tcp URL is built on each call to
            // GetNetTcpServiceUrl.
            set { _netTcpEndpointPort = value; }
        }

        public bool IsWebServiceSslEnabled
        {
            get { return _isWebServiceSslEnabled; }
            set
            {
                _isWebServiceSslEnabled = value;
                this.setUrl();
            }
        }

        /// <summary>
        /// The interface's differently spelled SSL property maps onto the same setter, so it also
        /// recomputes the URL.
        /// </summary>
        bool IServiceIdentifier.IsWebServiceSSLEnabled { get => IsWebServiceSslEnabled; set => IsWebServiceSslEnabled = value; }

        public string ConfiguratorRootUrl
        {
            get { return _configuratorUrl; }
            // Not part of the root URL, so setUrl is not called.
            set { _configuratorUrl = value.TrimSlash(); }
        }

        #region IServiceIdentifier
        public string RootUrl => this.GetRootWebServiceUrl();

        /// <summary>
        /// A single scope, the cached root URL, built anew on each read.
        /// </summary>
        public ICollection<string> AuthScopes => new[] {this.RootUrl};

        public IAuthCredential AuthCredentials { get; set; }

        public ProxyCredential ProxyCredential
        {
            get => _proxyCredential;
            set => _proxyCredential = value;
        }
        #endregion
        private void removeHttpPrefixAndPort()
        {
            const string http = "http://";
            const string https = "https://";
            if (_webServiceServer.StartsWith(https))
            {
                _webServiceServer = _webServiceServer.Substring(https.Length, _webServiceServer.Length - https.Length);
            }
            else if (_webServiceServer.StartsWith(http))
            {
                _webServiceServer = _webServiceServer.Substring(http.Length, _webServiceServer.Length - http.Length);
            }
            var index = _webServiceServer.IndexOf(":", StringComparison.InvariantCultureIgnoreCase);
            if (index > -1)
            {
                _webServiceServer = _webServiceServer.Substring(0, index);
            }
        }
        
        private void setUrl()
        {
            removeHttpPrefixAndPort();
            switch (this.AxVersion)
            {
                case MSAxVersion.Ax2009:
                case MSAxVersion.Ax2012:
                default:
                    _rootUrl = string.Format("{0}://{1}:{2}/{3}", (this.IsWebServiceSslEnabled ? "https" : "http"),
                                                WebServiceServer ?? string.Empty, WebServicePort, ServerInstance ?? string.Empty);
                    break; 
                case MSAxVersion.Ax7:
                    _rootUrl = string.Format("{0}://{1}:{2}", (this.IsWebServiceSslEnabled ? "https" : "http"), WebServiceServer ?? string.Empty, WebServicePort);
                    break;
            }
        }

        /// <summary>
        /// Requires a scheme, a host with no colon or slash, a numeric port, and a non-empty rest
        /// that is taken whole as the instance; ExplicitCapture keeps only the named groups.
        /// </summary>
        static readonly Regex UrlRegex = new Regex(@"^(?'PROTOCOL'https?)://(?'SERVER'[^:/]+):(?'PORT'\d+)/(?'INSTANCE'.+$)",
            RegexOptions.Singleline | RegexOptions.ExplicitCapture);
        /// <summary>
        /// Versions that need OAuth sign in interactively as the given client (through the given authority
        /// when there is one); the others use the default credential.
        /// </summary>
        public static AxIdentifier FromURL(MSAxVersion axVersion, string axUrl, int netTcpEndpointPort, string companyName, string oauthClientId, string oauthUri)
        {
            // A blank oauthUri gives a credential without an authority; a non-blank value must be
            // an absolute URI, or new Uri throws.
            var authCredentials = !IsOAuthRequired(axVersion) ? (IAuthCredential)UserNamePasswordCredential.CreateDefault()
                : string.IsNullOrWhiteSpace(oauthUri) ? new AzurePublicClientInteractiveCredential(oauthClientId)
                : new AzurePublicClientInteractiveCredential(oauthClientId, new Uri(oauthUri));
            return FromURL(axVersion, axUrl, netTcpEndpointPort, companyName, authCredentials);
        }

        public static AxIdentifier FromURL(MSAxVersion axVersion, string axUrl, int netTcpEndpointPort, string companyName, IAuthCredential authCredentials)
        {
            // A URL with no explicit port, or with nothing after the port, does not match and goes
            // to the fallback branch.
            var match = UrlRegex.Match(axUrl);
            AxIdentifier axId;
            if (match.Success)
            {
                var company = !string.IsNullOrEmpty(companyName) ? new AxCompanyIdentifier(companyName) : AxCompanyIdentifier.Unspecified;
                // A protocol ending in s, that is https, turns SSL on. A port with more digits
                // than an int holds makes int.Parse throw.
                axId = new AxIdentifier(axVersion, match.Groups["INSTANCE"].Value, match.Groups["SERVER"].Value, int.Parse(match.Groups["PORT"].Value),
                    netTcpEndpointPort, match.Groups["PROTOCOL"].Value.EndsWith("s"), company, authCredentials);
            }
            else
            {
                var ssl = axUrl.Contains("https://");
                axId = new AxIdentifier(axVersion, string.Empty, axUrl, ssl ? 443 : 80, netTcpEndpointPort, ssl, new AxCompanyIdentifier(companyName), authCredentials);
            }
            return axId;
        }

        public bool IsOAuthRequired()
        {
            return IsOAuthRequired(this.AxVersion);
        }

        public static bool IsOAuthRequired(MSAxVersion version)
        {
            // Only Ax7 uses OAuth; every other value, None included, returns false.
            return version == MSAxVersion.Ax7;
        }

        /// <summary>
        /// Judged by the server alone, so an identifier that has only a version or a port set still
        /// counts as empty.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(WebServiceServer);

        public string GetRootWebServiceUrl()
        {
            return _rootUrl;
        }

        public string GetWebServiceUrl(string webServiceName)
        {
            // Joins with one slash. Under Ax7 the name follows the port directly, because that
            // root URL has no instance.
            return _rootUrl + "/" + webServiceName;
        }

        public string GetNetTcpServiceUrl(string serviceName)
        {
            return string.Format("net.tcp://{0}:{1}/{2}/{3}", WebServiceServer ?? string.Empty, NetTcpEndpointPort == 0 ? 8201 : NetTcpEndpointPort, ServerInstance ?? string.Empty, serviceName);
        }

        public static MSAxVersion GetAxVersionFromString(string version)
        {
            // Exact, case-sensitive match on the three constants; any other string, including
            // null, gives None.
            switch (version)
            {
                case Ax2009: return MSAxVersion.Ax2009;
                case Ax2012: return MSAxVersion.Ax2012;
                case Ax7: return MSAxVersion.Ax7;
            }
            return MSAxVersion.None;
        }
        public static string GetAxVersionString(MSAxVersion version)
        {
            return getAxVersionString(version);
        }
        static string getAxVersionString(MSAxVersion axVersion)
        {
            return axVersion.ToStringValue();
        }

    }
}
