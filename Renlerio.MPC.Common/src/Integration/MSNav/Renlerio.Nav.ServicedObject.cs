/*
 * Describes where a server's web services live and how to reach them, and maps production order
 * statuses to entity types. NavIdentifier holds server, instance, port, SSL flag, company, version
 * and credentials. Each setter that feeds the address calls setUrl, which caches a root URL and a
 * company URL; the Get...Url methods only read those caches. FromURL goes the other way: it splits
 * a URL string into those parts, using one regex for online servers and another for on-premises
 * ones, chosen by the online prefix. Version names map to and from MSNavVersion, and
 * CredentialExtensions copies credentials when an identifier is cloned.
 */
namespace Renlerio.MPC.Common.Integration.MSNav
{
    #region NAMESPACE --> Renlerio.MPC.Common
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    using Renlerio.Core.Utility;
    using Renlerio.Core.Utility.Diagnostics;
    #endregion
    #region NAMESPACE --> Renlerio.MPC.Common.Integration.MSNav
    #endregion

    #region NAMESPACE --> LOCAL
        #region SCOPE -->  PUBLIC
        #region CLASS[CONFIG] -->  Renlerio.Nav.ServicedObject
        /// <summary>
        /// Instances are mutable and keep two derived URLs in step with their fields. Fields that
        /// shape the address must change through the properties, not by direct assignment, or the
        /// cached URLs no longer match them.
        /// </summary>
        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{IsEmpty ? 'Empty' : _companyPartialUrl}")]
        public sealed class NavIdentifier : ICloneable, Renlerio.Core.Utility.Diagnostics.IDiagnosticOutputable
        {
            #region CONSTANTS ███████████████████████████████████████████████████
            /// <summary>
            /// GetNavVersionFromString matches these display names exactly and case-sensitively.
            /// D365BC_old is matched only by GetBestNavVersionFromString, which maps it to BCv12.
            /// </summary>
            public const string Nav2009Sp1      = "NAV 2009 SP1";
            public const string Nav2009R2       = "NAV 2009 R2";
            public const string Nav2013         = "NAV 2013";
            public const string Nav2013R2       = "NAV 2013 R2";
            public const string Nav2015         = "NAV 2015";
            public const string Nav2016         = "NAV 2016";
            public const string Nav2017         = "NAV 2017";
            public const string Nav2018         = "NAV 2018";
            public const string BCv12           = "Business Central v12";
            public const string BCv13           = "Business Central v13";
            public const string BCv14           = "Business Central v14";
            public const string BCv15           = "Business Central v15";
            public const string BCv16           = "Business Central v16";
            public const string D365BC_old      = "D365 Business Central";
            /// <summary>
            /// Any server string starting with this, compared ignoring case, counts as online. No
            /// scheme or port is built for it, and its URLs are parsed by the online regex.
            /// </summary>
            public const string OnlineServerPrefix = "https://api.businesscentral.dynamics.com";
            #endregion
            #region PRIVATE MEMBERS ████████████████████████████████████████████
            private MSNavVersion _navVersion;
            private string _serverInstance;
            private string _webServiceServer;
            /// <summary>
            /// Cache for GetNavVersionString; the NavVersion setter clears it so the next call
            /// recomputes.
            /// </summary>
            private string _navVerStr;
            /// <summary>
            /// Filled on the first GetHashCode call and returned from then on; Clone does not copy
            /// it.
            /// </summary>
            private int?   _hashCode;
            private int    _webServicePort;
            private bool   _isWebServiceSSLEnabled;
            private NavCompanyIdentifier _company;
            private string _oauth_ClientId;
            private string _oauth_AuthUri;
            private string _oauth_ResourceUri;
            /// <summary>
            /// Root web service URL, rebuilt by setUrl whenever server, instance, port, SSL flag,
            /// company or version is set.
            /// </summary>
            private string _rootUrl;
            /// <summary>
            /// Root URL plus "/ws/" and the company's UrlEncodedName, or null while the company is
            /// Unspecified; GetWebServiceUrl builds on it directly.
            /// </summary>
            private string _companyPartialUrl;
            #endregion
            #region PUBLIC MEMBERS █████████████████████████████████████████████
            /// <summary>
            /// Clears the cached version text as well as rebuilding the URLs, so
            /// GetNavVersionString never returns the previous version's name.
            /// </summary>
            public MSNavVersion NavVersion { get { return _navVersion; } set { _navVersion = value; _navVerStr = null; setUrl(); } }
            public string ServerInstance { get { return _serverInstance; } set { _serverInstance = value; setUrl(); } }
            public string WebServiceServer { get { return _webServiceServer; } set { _webServiceServer = value; setUrl(); } }
            public int    WebServicePort { get { return _webServicePort; } set { _webServicePort = value; setUrl(); } }
            public bool   IsWebServiceSSLEnabled { get { return _isWebServiceSSLEnabled; } set { _isWebServiceSSLEnabled = value; setUrl(); } }
            public bool UseNtlmOnly { get; set; }
            public NavAuthType AuthType { get; set; } = NavAuthType.Windows;
            /// <summary> How an online (Business Central) server is signed in to; None for an on-premises server. </summary>
            public NavOnlineAuthType OnlineAuthType => !IsOnline() ? NavOnlineAuthType.None
                : AuthType == NavAuthType.AzureAD ? NavOnlineAuthType.AzureAD
                : AuthType == NavAuthType.Basic ? NavOnlineAuthType.Basic : NavOnlineAuthType.Unknown;
            /// <summary>
            /// OAuth values are not part of any URL, so their setters store the value without
            /// calling setUrl.
            /// </summary>
            public string OAuth_ClientId { get { return _oauth_ClientId; } set { _oauth_ClientId = value; } }
            /// <summary>
            /// The setters pass the value through StringExt.TrimSlash; the constructor stores these
            /// two values unchanged.
            /// </summary>
            public string OAuth_AuthUri { get { return _oauth_AuthUri; } set { _oauth_AuthUri = Renlerio.Core.Utility.StringExt.TrimSlash(value); } }
            public string OAuth_ResourceUri { get { return _oauth_ResourceUri; } set { _oauth_ResourceUri = Renlerio.Core.Utility.StringExt.TrimSlash(value); } }
            /// <summary>
            /// Null is stored as NavCompanyIdentifier.Unspecified, which keeps Company non-null and
            /// makes setUrl leave the company part out.
            /// </summary>
            public NavCompanyIdentifier Company { get { return _company; } set { _company = value ?? NavCompanyIdentifier.Unspecified; setUrl(); } }
            public NavExtensionModel ExtensionModel { get; set; } = NavExtensionModel.Fob;
            public Renlerio.Core.Network.ProxyCredential ProxyCredential { get; set; }
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2214:DoNotCallOverridableMethodsInConstructors")]
            public System.Net.NetworkCredential    ServiceCredential { get; set; }
            #endregion
            #region PUBLIC METHODS ██████████████████████████████████████████████
            /// <summary>
            /// Starts with no version; the default server, instance and port from Constants; SSL
            /// and NTLM-only off; no company; and empty OAuth values.
            /// </summary>
            public NavIdentifier() : this(MSNavVersion.None, Constants.DefaultServerInstance, Constants.DefaultWebServiceServer, Constants.DefaultWebServicePort, false, false, NavCompanyIdentifier.Unspecified, string.Empty, string.Empty, string.Empty) { }
            /// <summary>
            /// Assigns the backing fields directly so setUrl runs once at the end instead of after
            /// each property. ServiceCredential starts as the process default network credentials,
            /// which HasExplicitServiceCredentials treats as not explicit.
            /// </summary>
            public NavIdentifier(MSNavVersion navVersion, string serverInstance, string webServiceServer, int webServicePort, bool isWebServiceSSLEnabled, bool useNtlmOnly, NavCompanyIdentifier company, string oauth_ClientId, string oauth_AuthUri, string oauth_ResourceUri) {
                _navVersion = navVersion;
                _serverInstance = serverInstance;
                _webServiceServer = webServiceServer;
                _webServicePort = webServicePort;
                _isWebServiceSSLEnabled = isWebServiceSSLEnabled;
                UseNtlmOnly = useNtlmOnly;
                _company = company ?? NavCompanyIdentifier.Unspecified;
                _oauth_ClientId = oauth_ClientId;
                _oauth_AuthUri = oauth_AuthUri;
                _oauth_ResourceUri = oauth_ResourceUri;
                ServiceCredential = System.Net.CredentialCache.DefaultNetworkCredentials;
                setUrl();
            }

            /// <summary>
            /// Shorthand for the full overload with no default company and no OAuth values.
            /// </summary>
            public static NavIdentifier FromURL(MSNavVersion navVersion, string navUrl, bool useNtlmOnly = false)
            { return FromURL(navVersion, navUrl, NavCompanyIdentifier.Unspecified, useNtlmOnly, null, null, null); }

            /// <summary>
            /// Splits the URL and uses its company segment when there is one, otherwise
            /// defaultCompany. Throws InvalidOperationException when neither regex matches.
            /// </summary>
            public static NavIdentifier FromURL(MSNavVersion navVersion, string navUrl, NavCompanyIdentifier defaultCompany, bool useNtlmOnly = false, string oauth_ClientId = null, string oauth_AuthUri = null, string oauth_ResourceUri = null) {
                NavIdentifier retVal;
                string protocolStr, server, portStr, instance, company;
                bool isNavUrlValid = ExtractUrlComponents(navUrl, out protocolStr, out server, out portStr, out instance, out company);
                if (isNavUrlValid) {
                    // An on-premises URL that ends right after "/ws/" yields an empty company,
                    // which also falls back to defaultCompany.
                    var companyOrDefault = company.Length > 0 ? new NavCompanyIdentifier(company) : defaultCompany;
                    // SSL comes from the scheme: "https" ends in "s", "http" does not. Online URLs
                    // always report "https" and port "-1", so they get SSL on and port -1, which
                    // setUrl ignores for online servers.
                    retVal = new NavIdentifier(navVersion, instance, server, int.Parse(portStr), protocolStr.EndsWith("s"), useNtlmOnly, companyOrDefault, oauth_ClientId, oauth_AuthUri, oauth_ResourceUri);
                }
                else {
                    throw new System.InvalidOperationException("NAV URL has incorrect format:  " + navUrl);
                }
                return retVal;
            }

            /// <summary>
            /// Throws ArgumentNullException on null. Otherwise it picks the parser by the online
            /// prefix and returns false, with every output null, when the URL does not fit.
            /// </summary>
            internal static bool ExtractUrlComponents(string navUrl, out string protocolStr, out string server, out string portStr, out string instance, out string company) {
                if (navUrl == null) { throw new ArgumentNullException("navUrl"); }
                var retVal = isServerOnline(navUrl) ?
                    extractUrlComponents_online(navUrl, out protocolStr, out server, out portStr, out instance, out company) :
                    extractUrlComponents_onprem(navUrl, out protocolStr, out server, out portStr, out instance, out company);
                return retVal;
            }

            private static bool extractUrlComponents_online(string navUrl, out string protocolStr, out string server, out string portStr, out string instance, out string company) {
                var cleanUrl = StringExt.Extract(navUrl, OnlineServerPrefix, "");
                // The regex runs on what StringExt.Extract returns, and the prefix is added back
                // to the server below. The lazy SERVERSUFFIX takes as little as it can, so
                // INSTANCE is the segment just before an optional "/ws/" part (matched ignoring
                // case). COMPANY is everything after it, slashes included. For "/a/b/ws/c", an
                // empty SERVERSUFFIX gives INSTANCE "a" followed by "/b", which fits neither
                // "/ws/" nor the end. The match therefore grows to SERVERSUFFIX "/a", INSTANCE
                // "b", COMPANY "c".
                var rexOnline = new System.Text.RegularExpressions.Regex(@"^(?'SERVERSUFFIX'.*?)/(?'INSTANCE'[^/]+)((?i)/ws/(?'COMPANY'.+))?$", System.Text.RegularExpressions.RegexOptions.ExplicitCapture | System.Text.RegularExpressions.RegexOptions.Singleline);
                var mOnline = rexOnline.Match(cleanUrl);
                var retVal = mOnline.Success;
                if (retVal) {
                    protocolStr = "https";
                    server = OnlineServerPrefix + mOnline.Groups["SERVERSUFFIX"].Value;
                    // Online URLs carry no port; "-1" still parses as an int in FromURL.
                    portStr = "-1";
                    instance = mOnline.Groups["INSTANCE"].Value;
                    company = mOnline.Groups["COMPANY"].Value;
                }
                else {
                    // Every out value must be assigned, so a failed match reports all of them as
                    // null.
                    company = instance = portStr = server = protocolStr = null;
                }
                return retVal;
            }

            private static bool extractUrlComponents_onprem(string navUrl, out string protocolStr, out string server, out string portStr, out string instance, out string company) {
                // Needs an http or https scheme, a host without ':' or '/', and an explicit
                // numeric port, so a URL without a port does not match. The "/ws/" part is
                // case-insensitive, and COMPANY may be empty or contain slashes.
                var rexOnprem = new System.Text.RegularExpressions.Regex(
                    @"^(?'PROTOCOL'https?)://(?'SERVER'[^:/]+):(?'PORT'\d+)/(?'INSTANCE'[^/]+)((?i)/ws/(?'COMPANY'.*))?$",
                    System.Text.RegularExpressions.RegexOptions.ExplicitCapture | System.Text.RegularExpressions.RegexOptions.Singleline
                );
                var m = rexOnprem.Match(navUrl);
                var retVal = m.Success;
                if (retVal) {
                    protocolStr = m.Groups["PROTOCOL"].Value;
                    server      = m.Groups["SERVER"].Value;
                    portStr     = m.Groups["PORT"].Value;
                    instance    = m.Groups["INSTANCE"].Value;
                    company     = m.Groups["COMPANY"].Value;
                }
                else {
                    company = instance = portStr = server = protocolStr = null;
                }
                return retVal;
            }

            private void setUrl() {
                // An online root is just the server, with trailing slashes trimmed, plus "/" and
                // the instance; port and SSL take no part. An on-premises root joins scheme,
                // server, port and instance: SSL off, server srv, port 7047 and instance Inst give
                // scheme http followed by srv:7047/Inst. A null server or instance becomes empty
                // text rather than failing.
                _rootUrl = IsOnline() ?
                    $@"{(WebServiceServer?.TrimEnd('/') ?? string.Empty)}/{(ServerInstance ?? string.Empty)}" :
                    $@"{(IsWebServiceSSLEnabled ? "https" : "http")}://{(WebServiceServer?.TrimEnd('/') ?? string.Empty)}:{WebServicePort}/{(ServerInstance ?? string.Empty)}";
                // A null or Unspecified company gives null, so GetRootCompanyWebServiceUrl falls
                // back to the root.
                _companyPartialUrl = (Company == null || NavCompanyIdentifier.Unspecified == Company) ?
                    null :
                    $@"{_rootUrl}/ws/{(Company.UrlEncodedName ?? string.Empty)}";
            }
            /// <summary>
            /// Only the server decides emptiness; an identifier with instance and port but no
            /// server still counts as empty.
            /// </summary>
            public bool IsEmpty { get { return string.IsNullOrEmpty(WebServiceServer); } }
            public string GetRootWebServiceUrl() { return _rootUrl; }
            public string GetRootCompanyWebServiceUrl() {
                // Falls back to the root when no company is set.
                return _companyPartialUrl ?? _rootUrl;
            }
            /// <summary>
            /// The system service sits under the root, not under a company, so it works while
            /// Company is Unspecified.
            /// </summary>
            public string GetSystemWebServiceUrl() { return _rootUrl + @"/ws/SystemService"; }
            /// <summary>
            /// Joins the company URL, the enum name of the object type and the service name with
            /// '/', so the type appears in the path exactly as its enum member is written.
            /// </summary>
            public string GetWebServiceUrl(string webServiceName, MSNavObjectType webServiceObjectType) { return $@"{_companyPartialUrl}/{webServiceObjectType}/{webServiceName}"; }

            /// <summary>
            /// Static form without the per-instance cache.
            /// </summary>
            public static string GetNavVersionString(MSNavVersion version) { return getNavVersionString(version); }
            /// <summary>
            /// Computed once per version and kept in _navVerStr until NavVersion is set again.
            /// </summary>
            public string GetNavVersionString()  { return _navVerStr ?? (_navVerStr = getNavVersionString(this.NavVersion)); }
			/// <summary>
			/// Exact, case-sensitive match against the display constants. Null, D365BC_old or any
			/// other text gives MSNavVersion.None rather than an error.
			/// </summary>
			public static MSNavVersion GetNavVersionFromString(string version) {
				switch (version)
				{
					// NAV versions
					case Nav2009Sp1: return MSNavVersion.Nav2009Sp1;
					case Nav2009R2:  return MSNavVersion.Nav2009R2;
					case Nav2013:    return MSNavVersion.Nav2013;
					case Nav2013R2:  return MSNavVersion.Nav2013R2;
					case Nav2015:    return MSNavVersion.Nav2015;
					case Nav2016:    return MSNavVersion.Nav2016;
					case Nav2017:    return MSNavVersion.Nav2017;
					case Nav2018:    return MSNavVersion.Nav2018;
					// Business Central versions
					case BCv12:      return MSNavVersion.BCv12;
					case BCv13:      return MSNavVersion.BCv13;
					case BCv14:      return MSNavVersion.BCv14;
					case BCv15:      return MSNavVersion.BCv15;
					case BCv16:      return MSNavVersion.BCv16;
					// default
					default: return MSNavVersion.None;
				}
			}
			/// <summary>
			/// Looser than GetNavVersionFromString. The literal "None" gives None, then exact names
			/// are tried, then D365BC_old or any text with the prefix checked below (ignoring case)
			/// becomes BCv12; anything else throws. A later version name with that prefix that no
			/// constant matches therefore becomes BCv12.
			/// </summary>
			public static MSNavVersion GetBestNavVersionFromString(string navVersionString) {
				if (navVersionString.AreEqual("None")) return MSNavVersion.None;
				var retVal = GetNavVersionFromString(navVersionString);
				if (retVal == MSNavVersion.None) {
					if      (navVersionString.AreEqual(D365BC_old))              retVal = MSNavVersion.BCv12;
					else if (navVersionString.StartsWith("Business Central", StringComparison.OrdinalIgnoreCase)) retVal = MSNavVersion.BCv12;
				}
				if (retVal == MSNavVersion.None) throw new System.Exception($"Unable to determine appropriate NAV/BC version from string \"{navVersionString}\".");
				return retVal;
			}

			/// <summary>
			/// Yields the versions that GetSupportedNavVersions subtracts; a value added here drops
			/// out of the supported list.
			/// </summary>
			public static System.Collections.Generic.IEnumerable<MSNavVersion> GetUnsupportedNavVersions() {
                yield return MSNavVersion.Nav2009Sp1;
                yield return MSNavVersion.Nav2009R2;
            }
            public static System.Collections.Generic.IEnumerable<MSNavVersion> GetSupportedNavVersions() {
                var unsupported = GetUnsupportedNavVersions();
                // All enum values listed by BindableEnumHelper, minus None and the unsupported
                // ones. Except also removes duplicates, and the query is deferred, so it is
                // re-evaluated on each enumeration.
                var retVal = BindableEnumHelper.GetEnumValues(typeof(MSNavVersion)).Select(b => (MSNavVersion) b.Value).Except(new[] { MSNavVersion.None });
                retVal = retVal.Except(unsupported);
                return retVal;
            }
            private static string getNavVersionString(MSNavVersion navVersion)
            {
                // GetField returns null when the value is not a named member, such as an
                // out-of-range cast, and then the plain ToString is used.
                System.Reflection.FieldInfo fi = navVersion.GetType().GetField(navVersion.ToString());
                if ((System.Reflection.FieldInfo)null == fi)
                    return navVersion.ToString();

                System.Xml.Serialization.XmlEnumAttribute[] attrs =
                    fi.GetCustomAttributes(typeof(System.Xml.Serialization.XmlEnumAttribute), false)
                    as System.Xml.Serialization.XmlEnumAttribute[];

                // When an XmlEnum name is present, it is what GetNavVersionString returns and what
                // GetHashCode mixes in; otherwise the member name is used.
                return (attrs == null || attrs.Length == 0) ?
                        navVersion.ToString() : attrs[0].Name;
            }

            /// <summary>
            /// Relies on the enum's numeric order: every member whose value is at least BCv12's
            /// counts.
            /// </summary>
            public bool IsD365BusinessCentral() => _navVersion >= MSNavVersion.BCv12;
            /// <summary>
            /// Needs both a version of BCv12 or later and a server under the online prefix; either
            /// one alone gives false.
            /// </summary>
            public bool IsD365BusinessCentralOnline() => IsD365BusinessCentral() && IsOnline();
            public bool IsOnline() { return isServerOnline(_webServiceServer); }
            /// <summary>
            /// A null server gives false; the prefix is compared ignoring case.
            /// </summary>
            private static bool isServerOnline(string webServiceServer) => webServiceServer?.StartsWith(OnlineServerPrefix, StringComparison.InvariantCultureIgnoreCase) == true;
            #region IMPL --> ICloneable
            object ICloneable.Clone() { return this.Clone(); }
            /// <summary>
            /// Copies the company through its Clone and each credential through
            /// CredentialExtensions, so changing the copy's credential objects leaves this instance
            /// alone. The process default network credentials stay shared, and the hash cache is
            /// not copied.
            /// </summary>
            public NavIdentifier Clone() {
                return new NavIdentifier(this.NavVersion, this.ServerInstance, this.WebServiceServer, this.WebServicePort,
                                         this.IsWebServiceSSLEnabled, this.UseNtlmOnly, this.Company.Clone(), _oauth_ClientId, _oauth_AuthUri, _oauth_ResourceUri) {
                    AuthType = AuthType,
                    ExtensionModel = ExtensionModel,
                    ProxyCredential = ProxyCredential.Clone(),
                    ServiceCredential = ServiceCredential.Clone(),
                };
            }
            /// <summary>
            /// The same copy as Clone but with Company Unspecified, so the copy's company URL is
            /// null and GetRootCompanyWebServiceUrl returns its root.
            /// </summary>
            public NavIdentifier CloneWithoutCompany() {
                return new NavIdentifier(
                    this.NavVersion, this.ServerInstance, this.WebServiceServer,
                    this.WebServicePort, this.IsWebServiceSSLEnabled, this.UseNtlmOnly, NavCompanyIdentifier.Unspecified, _oauth_ClientId, _oauth_AuthUri, _oauth_ResourceUri) {
                    AuthType = AuthType,
                    ExtensionModel = ExtensionModel,
                    ProxyCredential = ProxyCredential.Clone(),
                    ServiceCredential = ServiceCredential.Clone()
                };
            }
            #endregion
            #region OVERRIDE --> Object
            public override int GetHashCode() {
                // Mixes company, both cached URLs, flags, version name, instance, port and server
                // into one string and hashes it once. Credentials, auth type, extension model and
                // OAuth values take no part. String hashes may differ between processes, so the
                // value only means something within one run.
                if (!_hashCode.HasValue) _hashCode = $"{_company}:{_companyPartialUrl}:{_isWebServiceSSLEnabled}:{UseNtlmOnly}:{getNavVersionString(this._navVersion)}:{_rootUrl}:{_serverInstance}:{_webServicePort}:{_webServiceServer}".GetHashCode();
                return _hashCode.Value;
            }
            #endregion
            public bool HasExplicitServiceCredentials {
                // True only for a non-null credential that is neither of the process default
                // credential objects and has a user name, so the constructor's default counts as
                // not explicit. These are reference comparisons: a separate credential object with
                // equal values and a user name still counts as explicit.
                get { return ( ServiceCredential != null &&
                               System.Net.CredentialCache.DefaultNetworkCredentials != ServiceCredential &&
                              !(System.Net.CredentialCache.DefaultCredentials        == ServiceCredential) &&
                              !String.IsNullOrEmpty(ServiceCredential.UserName)); }
            }
            public string ToDebugString(string linePrefix = "") {
                // The text starts with a line break, and linePrefix goes before every field line.
                // Passwords go through Diag.SensitiveStringInfo, and OAuth values are left out.
                var retVal = $@"
{linePrefix}NavVersion             : {Diag.ObjectInfo(this.NavVersion)}
{linePrefix}WebServiceServer       : {Diag.StringInfo(this.WebServiceServer)}
{linePrefix}ServerInstance         : {Diag.StringInfo(this.ServerInstance)}
{linePrefix}WebServicePort         : {Diag.NumberInfo(this.WebServicePort)}
{linePrefix}IsWebServiceSSLEnabled : {Diag.ObjectInfo(this.IsWebServiceSSLEnabled)}
{linePrefix}UseNtlmOnly            : {Diag.ObjectInfo(this.UseNtlmOnly)}
{linePrefix}AuthType               : {Diag.EnumInfo(this.AuthType)}
{linePrefix}ExtensionModel         : {Diag.EnumInfo(this.ExtensionModel)}
{linePrefix}IsOnline               : {Diag.ObjectInfo(IsOnline())}
{linePrefix}Company                : {Diag.DiagInfo(this.Company)}
{linePrefix}ProxyCredential        : {Diag.ObjectInfo(this.ProxyCredential, c => c.ToDebugString())}
{linePrefix}ServiceCredential      : {Diag.ObjectInfo(this.ServiceCredential, c => c.ToDebugString())}";
                return retVal;
            }
            #endregion
        }
        /// <summary>
        /// Copy and debug helpers for the two credential types NavIdentifier carries. The Clone
        /// extensions accept null, so NavIdentifier.Clone needs no null checks.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        static class CredentialExtensions {
            /// <summary>
            /// Null stays null; otherwise this returns a new object with the same user name and
            /// password.
            /// </summary>
            public static Renlerio.Core.Network.ProxyCredential Clone(this Renlerio.Core.Network.ProxyCredential proxyCredential) {
                return (proxyCredential == null) ? null : new Renlerio.Core.Network.ProxyCredential() { ProxyUserName = proxyCredential.ProxyUserName, ProxyPassword = proxyCredential.ProxyPassword };
            }
            public static System.Net.NetworkCredential Clone(this System.Net.NetworkCredential networkCredential) {
                // A new credential holding the same domain, user and password, so a later change
                // to one does not show in the other. The process default credentials are kept as is.
                if (ReferenceEquals(networkCredential, System.Net.CredentialCache.DefaultNetworkCredentials)) return networkCredential;
                return (networkCredential == null) ? null : new System.Net.NetworkCredential() { Domain = networkCredential.Domain, UserName = networkCredential.UserName, Password = networkCredential.Password };
            }
            /// <summary>
            /// Expects a non-null credential. The user name is shown through StringInfo, and the
            /// password only through SensitiveStringInfo.
            /// </summary>
            public static string ToDebugString(this Renlerio.Core.Network.ProxyCredential proxyCredential) {
                return $"(user: {Diag.StringInfo(proxyCredential.ProxyUserName)} / pwd: {Diag.SensitiveStringInfo(proxyCredential.ProxyPassword)})";
            }
            public static string ToDebugString(this System.Net.NetworkCredential serviceCredential) {
                // Same pattern as the proxy form, with domain, user and password.
                return $"(domain: {Diag.StringInfo(serviceCredential.Domain)} / user: {Diag.StringInfo(serviceCredential.UserName)} / pwd: {Diag.SensitiveStringInfo(serviceCredential.Password)})";
            }
        }
        #endregion
        // ===============================================================================
        #region CLASS[CONFIG] -->  Renlerio.Nav.ProductionOrderStatus
        [System.Diagnostics.DebuggerDisplay("{GetLogText()}")]
        public sealed class ProductionOrderStatus {
            /// <summary>
            /// Pairs an entity type with its matching status; the two mappings below are inverses
            /// for the five production order kinds. The public constructor maps an unmatched status
            /// to MSNavEntityType.Unknown, while FromEntityType throws for any entity type outside
            /// those five.
            /// </summary>
            private ProductionOrderStatus(MSNavEntityType entityType, NavProductionOrderStatus webServiceStatus) {
                this.EntityType = entityType;
                this.WebServiceStatus = webServiceStatus;
            }
            public ProductionOrderStatus(NavProductionOrderStatus webServiceStatus) : this(configurableTypeFromWebServiceStatus(webServiceStatus), webServiceStatus) { }
            public static ProductionOrderStatus FromEntityType(MSNavEntityType entityType) { return new ProductionOrderStatus(entityType, webServiceStatusFromConfigurableType(entityType)); }
            public MSNavEntityType EntityType { get; }
            public NavProductionOrderStatus WebServiceStatus { get; }
            /// <summary>
            /// A null element or empty text keeps defaultStatus. Text that ToEnumValue turns into
            /// Unknown throws, so unrecognized data is not silently defaulted.
            /// </summary>
            public static ProductionOrderStatus FromElement(XElement elem, ProductionOrderStatus defaultStatus) {
                ProductionOrderStatus retVal = defaultStatus;
                if (elem != null) {
                    var val = elem.Value;
                    if (!string.IsNullOrEmpty(val)) {
                        var webServiceStatus = val.ToEnumValue(NavProductionOrderStatus.Unknown, false);
                        if (NavProductionOrderStatus.Unknown == webServiceStatus) throw new System.Exception(string.Format("Unrecognized production order web service status option:  \"{0}\"", val));
                        retVal = new ProductionOrderStatus(webServiceStatus);
                    }
                }

                return retVal;
            }
            /// <summary>
            /// A null element gives an empty array, never null. Each child goes through FromElement
            /// with a null default, so an empty child becomes a null entry.
            /// </summary>
            public static ProductionOrderStatus[] FromElementArray(XElement elem, XName arrayItemNodeName) {
                ProductionOrderStatus[] retVal = null;
                if (elem != null)
                retVal = elem.Elements(arrayItemNodeName).Select(e => ProductionOrderStatus.FromElement(e, null)).ToArray();
                if (retVal == null) {
                    retVal = new ProductionOrderStatus[0];
                }

                return retVal;
            }

            /// <summary>
            /// Any status outside the five, Unknown included, maps to MSNavEntityType.Unknown
            /// instead of throwing.
            /// </summary>
            private static MSNavEntityType configurableTypeFromWebServiceStatus(NavProductionOrderStatus webServiceStatus) {
                switch (webServiceStatus) {
                    case NavProductionOrderStatus.Simulated:    return MSNavEntityType.SimulatedProductionOrder;
                    case NavProductionOrderStatus.Planned:      return MSNavEntityType.PlannedProductionOrder;
                    case NavProductionOrderStatus.Firm_Planned: return MSNavEntityType.FirmPlannedProductionOrder;
                    case NavProductionOrderStatus.Released:     return MSNavEntityType.ReleasedProductionOrder;
                    case NavProductionOrderStatus.Finished:     return MSNavEntityType.FinishedProductionOrder;
                    default:                                    return MSNavEntityType.Unknown;
                }
            }
            /// <summary>
            /// The inverse of the mapping above; any other entity type throws ArgumentException
            /// naming the parameter.
            /// </summary>
            private static NavProductionOrderStatus webServiceStatusFromConfigurableType(MSNavEntityType entityType) {
                switch (entityType) {
                    case MSNavEntityType.SimulatedProductionOrder:      return NavProductionOrderStatus.Simulated;
                    case MSNavEntityType.PlannedProductionOrder:        return NavProductionOrderStatus.Planned;
                    case MSNavEntityType.FirmPlannedProductionOrder:    return NavProductionOrderStatus.Firm_Planned;
                    case MSNavEntityType.ReleasedProductionOrder:       return NavProductionOrderStatus.Released;
                    case MSNavEntityType.FinishedProductionOrder:       return NavProductionOrderStatus.Finished;
                    default:                                            throw new ArgumentException(String.Format("Cannot determine Prod. Order Status from entity type: {0}", entityType), "entityType");
                }
            }
            /// <summary>
            /// Gets the Display text.
            /// </summary>
            public static string GetDisplayText(MSNavEntityType entityType) {
                // Goes through FromEntityType, so an entity type that is not a production order
                // throws ArgumentException.
                return FromEntityType(entityType).WebServiceStatus.ToStringValue();
            }
            public string GetLogText() {
                // Status name, a colon, then the entity type name; the debugger display uses this
                // too. Released gives "Released: ReleasedProductionOrder".
                return string.Format("{0}: {1}", (this.WebServiceStatus).ToString(), this.EntityType.ToString());
            }
        }
        #endregion
        #endregion
    #endregion
}
