/*
 * Builds, classifies and formats the service endpoint URLs of one CRM deployment from a version, a
 * root URL, an organization and a credential. The main constructor keeps the raw root in RootUrl
 * and stores a cleaned copy in CrmUrl. Cleaning and classification use the online-host regex and
 * suffix list, then the internet-facing regexes, with an optional list of URL prefixes read from
 * the registry as a fallback. The URL getters then add the organization as a subdomain (online and
 * internet-facing) or as a path segment (on-premise), and append the XRMServices path, the 2011
 * endpoint segment and a service file name. Static helpers also turn loose version text into
 * MSCrmVersion values and build Web API URLs, and the explicit ICrmIdentifier members expose the
 * same results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Core.Network;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility;
using Microsoft.Win32;

#pragma warning disable 1591

namespace Renlerio.MPC.Common.Integration.MSCrm
{
    /// <summary>
    /// Properties marked XmlIgnore, the get-only properties and CrmUrl with its private setter are
    /// left out of XML serialization, so only CrmServicesUrl, CrmVersion and Organization travel
    /// that way. Clone rebuilds a full instance from RootUrl instead.
    /// </summary>
    [Serializable]
    public class CrmIdentifier : ICrmIdentifier, IAuthFederatedServiceIdentifier, ICloneable
    {
        /// <summary>
        /// GetCrmVersionFromString matches the 5.0 to 9.0 and preview strings exactly, alongside
        /// the enum member names.
        /// </summary>
        public const string CrmVersion30 = "CRM 3.0";
        public const string CrmVersion40 = "CRM 4.0";
        public const string CrmVersion50 = "CRM 5.0";
        public const string CrmVersion60 = "CRM 6.0";
        public const string CrmVersion70 = "CRM 7.0";
        public const string CrmVersion80 = "CRM 8.0";
        public const string CrmVersion90 = "CRM 9.0";
        public const string CrmVersion91 = "CRM 9.1";
        public const string CrmVersionPreview = "CRM Preview";
        public const string CrmSoapApi = "SOAP";
        public const string CrmWebApi = "Web API/OData";
        public const string CrmWebApiVersion82 = "8.2";
        public const string CrmWebApiVersion90 = "9.0";
        /// <summary>
        /// Returned by AuthScopes as the scope for an online identifier whose organization is the
        /// default, and exposed as the global discovery URL.
        /// </summary>
        public const string CrmOnlineGlobalDiscoveryUrl = "https://globaldisco.crm.dynamics.com";
        /// <summary>
        /// An exact match with this string marks a URL as online in isCrmOnline and isCrmOnlineUrl,
        /// even though it ends in no host from CrmOnlineUrls.
        /// </summary>
        public const string CrmOnlineGenericUrl = "https://crm.dynamics.com";
        public const string DefaultCrmServicesUrl = "";

        private const string CrmOnlineAdfsDiscoPrefix = "disco";
        private const string CrmOnlineServer_NA = "crm.dynamics.com";
        private const string CrmOnlineServer_SA = "crm2.dynamics.com";
        private const string CrmOnlineServer_CAN = "crm3.dynamics.com";
        private const string CrmOnlineServer_EMEA = "crm4.dynamics.com";
        private const string CrmOnlineServer_APAC = "crm5.dynamics.com";
        private const string CrmOnlineServer_AUS = "crm6.dynamics.com";
        private const string CrmOnlineServer_JAP = "crm7.dynamics.com";
        private const string CrmOnlineServer_IND = "crm8.dynamics.com";
        private const string CrmOnlineServer_NA2 = "crm9.dynamics.com";
        private const string CrmOnlineServer_UK = "crm11.dynamics.com";
        /// <summary>
        /// Service URLs are composed as base + /XRMServices + /2011 + / + Organization.svc or
        /// Discovery.svc.
        /// </summary>
        private const string Crm50_OrganizationServiceSvc = "Organization.svc";
        private const string Crm50_DiscoveryServiceSvc = "Discovery.svc";
        private const string Crm50_SvcPath = "/XRMServices";
        private const string CrmOnPremWebApiTemplate = "{0}/api/data/v{1}/";
        private const string CrmOnlineWebApiTemplate = "https://{0}.api.{1}/api/data/v{2}/";

        /// <summary>
        /// Host suffixes that isCrmOnlineUrl tests with EndsWith after trailing slashes are
        /// removed, so a URL that still has a path after the host does not pass that test.
        /// </summary>
        public static readonly string[] CrmOnlineUrls =
        {
            CrmOnlineServer_NA, CrmOnlineServer_SA, CrmOnlineServer_CAN, CrmOnlineServer_EMEA, CrmOnlineServer_APAC,
            CrmOnlineServer_AUS, CrmOnlineServer_JAP, CrmOnlineServer_IND, CrmOnlineServer_NA2, CrmOnlineServer_UK
        };

        /// <summary>
        /// Versions that use the 2011 endpoint layout. They select the stricter internet-facing
        /// regex and default a missing scheme to https.
        /// </summary>
        private static readonly MSCrmVersion[] Crm2011Versions = { MSCrmVersion.Crm50, MSCrmVersion.Crm60, MSCrmVersion.Crm70, MSCrmVersion.Crm80, MSCrmVersion.Crm90, MSCrmVersion.CrmPreview };
        private static readonly Regex _regCrmOnline = new Regex(@"^(https://)?((?'ORGNAME'[^.]+)\.)?(?'HOSTNAME'crm([23456789]|11)?\.dynamics\.com)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        private static readonly Regex _regExtractOrgName = new Regex(@"^https?://
              (
                 # Identify CRM Online URLs
                 (?'ORGNAME'[^\.:/]+?)\.crm([23456789]|11)?\.dynamics.com
              |
                 # Identify URLs consisting of a hostname, extracting
                 # the first sub-path, provided it doesn't contain a period
                 .+?/(?'ORGNAME'[^/\.]+)(/|$)
              |
                 # Identify URLs containing embedded periods
                 (?'ORGNAME'[^\.:/]+?)\.
              )", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Used for versions before the 2011 endpoint. It needs a first label of dev or ifd and
        /// accepts http or https. For "ifd.contoso.com:444/x", FULLHOSTNAME is ifd.contoso.com:444
        /// and HOSTNAME is contoso.com:444.
        /// </summary>
        private static readonly Regex _regInternetFacing40 = new Regex(@"^(?'SCHEME'https?://)?(?'FULLHOSTNAME'(dev|ifd)\.(?'HOSTNAME'[^/]+(:[\d]+)?))", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        private static readonly Regex _regInternetFacing50 = new Regex(@"^(?'SCHEME'https://)?(?'FULLHOSTNAME'(dev|ifd|.*?adfs.*?)\.(?'HOSTNAME'[^/]+(:[\d]+)?))", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        private static readonly Regex _regInternetFacingUSER = new Regex(@"^(?'SCHEME'https?://)?(?'FULLHOSTNAME'[^\.]+\.(?'HOSTNAME'[^/]+(:[\d]+)?))", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        /// <summary>
        /// Root URL after cleanRootUrl and TrimSlash. The URL getters check it for emptiness and
        /// build on it.
        /// </summary>
        private string _crmUrl;

        /// <summary>
        /// Explicit services base set by the caller. When it is empty, the getters fall back to the
        /// default service URLs; it is never null because the setter rejects null.
        /// </summary>
        private string _crmServicesUrl;
        /// <summary>
        /// Cache for GetCrmVersionString, filled on the first call.
        /// </summary>
        private string _crmVerStr;

        /// <summary>
        /// An identifier with no version and an empty root. The URL getters that check CrmVersion
        /// or _crmUrl then return empty strings.
        /// </summary>
        public CrmIdentifier()
            : this(MSCrmVersion.None, string.Empty, DefaultCrmServicesUrl, CrmOrganizationIdentifier.Unspecified,
                null)
        {
        }

        public CrmIdentifier(MSCrmVersion crmVersion, string crmDiscoUrl, CrmOrganizationIdentifier organization,
            IAuthCredential authCredentials)
            : this(crmVersion, crmDiscoUrl, DefaultCrmServicesUrl, organization, authCredentials)
        {
        }

        /// <summary>
        /// Both URL arguments must be non-null, because the CrmUrl and CrmServicesUrl setters throw
        /// ArgumentNullException.
        /// </summary>
        public CrmIdentifier(MSCrmVersion crmVersion, string crmDiscoUrl, string crmServicesUrl, CrmOrganizationIdentifier organization,
            IAuthCredential authCredentials)
        {
            // Must come before the CrmUrl assignment, because the setter cleans the URL according
            // to CrmVersion (the IFD regex and the default scheme depend on it).
            CrmVersion = crmVersion;
            // The raw, uncleaned value is kept so that Clone can re-run cleaning and
            // IsOAuthRequired can test the URL as given.
            RootUrl = crmDiscoUrl;
            CrmUrl = crmDiscoUrl;
            CrmServicesUrl = crmServicesUrl;
            // Null organization and null credentials are replaced, so later code can read
            // Organization and AuthCredentials without null checks. AuthCredentials can still be
            // set to null afterwards.
            Organization = organization ?? CrmOrganizationIdentifier.Unspecified;
            AuthCredentials = authCredentials ?? UserNamePasswordCredential.CreateDefault();
        }

        public string CrmUrl
        {
            get => _crmUrl;
            private set
            {
                if (value == null) throw new ArgumentNullException(nameof(value), "Please specify a non-NULL CRM URL.");
                _crmUrl = cleanRootUrl(CrmVersion, value).TrimSlash();
            }
        }

        public string CrmServicesUrl
        {
            get => _crmServicesUrl;
            // Only trimmed, not cleaned; fixupServicesUrl adds the organization and XRMServices
            // path when the URLs are read.
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value), "Please specify a non-NULL CRM Services URL.");
                _crmServicesUrl = value.TrimSlash();
            }
        }

        /// <summary>
        /// Changing this after construction does not re-clean CrmUrl, and it does not reset a
        /// version string already cached by GetCrmVersionString.
        /// </summary>
        public MSCrmVersion CrmVersion { get; set; }

        /// <summary>
        /// Online wins over internet-facing: 1 when the cleaned URL is online, 2 when it is
        /// internet-facing, 0 otherwise.
        /// </summary>
        public MSCrmAuthMode CrmAuthMode => (MSCrmAuthMode) (IsCrmOnline ? 1 : IsInternetFacing ? 2 : 0);

        /// <summary>
        /// Same decision for a bare URL. The internet-facing test uses Crm50, so the 2011-endpoint
        /// regex applies.
        /// </summary>
        public static MSCrmAuthMode GetCrmAuthMode(string crmUrl)
        {
            return (MSCrmAuthMode) (IsCrmOnlineUrl(crmUrl) ? 1 : IsInternetFacingUrl(crmUrl) ? 2 : 0);
        }

        public string GetVersionAuthString()
        {
            return GetVersionAuthString(this);
        }

        /// <summary>
        /// e.g. a version string followed by " (IFD)" for an internet-facing identifier; on-premise
        /// identifiers get the version string alone.
        /// </summary>
        public static string GetVersionAuthString(ICrmIdentifier crmIdentifier)
        {
            return GetCrmVersionString(crmIdentifier.CrmVersion) +
                   (crmIdentifier.IsCrmOnline ? " (CRM Online - Federation)" : crmIdentifier.IsInternetFacing ? " (IFD)" : string.Empty);
        }

        /// <summary>
        /// True when the version-appropriate IFD regex, or a registry prefix with the generic
        /// regex, matches the cleaned URL.
        /// </summary>
        public bool IsInternetFacing => isInternetFacing(CrmVersion, CrmUrl);

        public static bool IsInternetFacingUrl(string crmUrl)
        {
            return isInternetFacing(MSCrmVersion.Crm50, crmUrl);
        }

        public bool IsCrmOnline => isCrmOnline(CrmUrl);

        public static bool IsCrmOnlineUrl(string crmUrl)
        {
            return isCrmOnline(crmUrl);
        }

        /// <summary>
        /// Returns null when none of the regex alternatives match, for example for a URL without an
        /// http or https scheme.
        /// </summary>
        public static string ExtractCrmOrganizationName(string crmUrl)
        {
            var m = _regExtractOrgName.Match(crmUrl);
            return m.Success ? m.Groups["ORGNAME"].Value : null;
        }

        /// <summary>
        /// Requires a credential that carries a client id. Any other credential type, or a null
        /// one, gives false.
        /// </summary>
        public bool IsOAuthRequired()
        {
            return AuthCredentials is IAuthClientCredential c && IsOAuthRequired(c.ClientId, RootUrl);
        }

        /// <summary>
        /// Both conditions are needed: a non-blank client id and a root that passes the online
        /// test. The root is tested as given, so a trailing path after the host makes it fail.
        /// </summary>
        public static bool IsOAuthRequired(string clientId, string crmRootUrl)
        {
            return !string.IsNullOrWhiteSpace(clientId) && IsCrmOnlineUrl(crmRootUrl);
        }

        public CrmOrganizationIdentifier Organization { get; set; }

        [XmlIgnore]
        public ProxyCredential ProxyCredential { get; set; }

        /// <summary>
        /// The constructor argument before cleaning, never changed afterwards.
        /// </summary>
        [XmlIgnore]
        public string RootUrl { get; }


        /// <summary>
        /// A new one-element array on each read. A default organization gets the global discovery
        /// URL when online and the discovery URL otherwise. A named organization gets the explicit
        /// services URL if one is set, else the org web URL.
        /// </summary>
        [XmlIgnore]
        public ICollection<string> AuthScopes => new[]
        {
            Organization.IsDefault ? (IsCrmOnline ? CrmOnlineGlobalDiscoveryUrl : GetDiscoveryUrl()) :
                (!string.IsNullOrEmpty(CrmServicesUrl) ? CrmServicesUrl : GetUrl(IdentifierPathUrl.CrmWeb))
        };

        [XmlIgnore]
        public IAuthCredential AuthCredentials { get; set; }

        public static string GetCrmVersionString(MSCrmVersion crmVersion)
        {
            return getCrmVersionString(crmVersion);
        }

        /// <summary>
        /// The cached value is not refreshed when CrmVersion changes later.
        /// </summary>
        public string GetCrmVersionString()
        {
            return _crmVerStr ?? (_crmVerStr = getCrmVersionString(CrmVersion));
        }

        /// <summary>
        /// Resolution order: exact strings and enum names, then the four-part preview pattern, then
        /// a leading "N." prefix or a single digit, then year names compared in lower case.
        /// Anything else, including null, gives None.
        /// </summary>
        public static MSCrmVersion GetCrmVersionFromString(string version)
        {
            if (version == null) return MSCrmVersion.None;
            switch (version)
            {
                case CrmVersion50:
                case nameof(MSCrmVersion.Crm50):
                    return MSCrmVersion.Crm50;
                case CrmVersion60:
                case nameof(MSCrmVersion.Crm60):
                    return MSCrmVersion.Crm60;
                case CrmVersion70:
                case nameof(MSCrmVersion.Crm70):
                    return MSCrmVersion.Crm70;
                case CrmVersion80:
                case nameof(MSCrmVersion.Crm80):
                    return MSCrmVersion.Crm80;
                case CrmVersion90:
                case nameof(MSCrmVersion.Crm90):
                    return MSCrmVersion.Crm90;
                case CrmVersionPreview:
                case nameof(MSCrmVersion.CrmPreview):
                    return MSCrmVersion.CrmPreview;
            }
            // Must run before the "9." prefix test; otherwise "9.0.0.1044" would resolve to Crm90
            // instead of CrmPreview.
            if (isPreviewVersion(version)) return MSCrmVersion.CrmPreview;

            if (!string.IsNullOrEmpty(version))
            {
                if (version.Length > 2)
                {
                    var v = version.Substring(0, 2);
                    if ("5." == v) return MSCrmVersion.Crm50;
                    if ("6." == v) return MSCrmVersion.Crm60;
                    if ("7." == v) return MSCrmVersion.Crm70;
                    if ("8." == v) return MSCrmVersion.Crm80;
                    if ("9." == v) return MSCrmVersion.Crm90; //9.0, 9.1, 9.2...
                }
                else if (1 == version.Length)
                {
                    if ("5" == version) return MSCrmVersion.Crm50;
                    if ("6" == version) return MSCrmVersion.Crm60;
                    if ("7" == version) return MSCrmVersion.Crm70;
                    if ("8" == version) return MSCrmVersion.Crm80;
                    if ("9" == version) return MSCrmVersion.Crm90;
                }
                // e.g. "CRM 2016" is lowered to "crm 2016" and gives Crm80. "2017" and "crm 2017"
                // give Crm90.
                switch (version.ToLowerInvariant())
                {
                    case "2011":
                    case "crm 2011":
                        return MSCrmVersion.Crm50;
                    case "2013":
                    case "crm 2013":
                        return MSCrmVersion.Crm60;
                    case "2015":
                    case "crm 2015":
                        return MSCrmVersion.Crm70;
                    case "2016":
                    case "crm 2016":
                        return MSCrmVersion.Crm80;
                    case "2017":
                    case "crm 2017":
                        return MSCrmVersion.Crm90;
                }
            }
            return MSCrmVersion.None;
        }

        /// <summary>
        /// Needs at least four dot-separated integers; extra parts are ignored. Major must be 9,
        /// minor and revision zero or below, and build at most 1044. "9.0.0.1044" passes and
        /// "9.0.0.1045" fails.
        /// </summary>
        private static bool isPreviewVersion(string version)
        {
            //A preview release should be stored as one of the enum values but this is how it is for now.
            var parts = version.Split(new[] {'.'});
            if ((parts.Length == 0) || !int.TryParse(parts[0], out int major)) return false;
            if ((parts.Length < 2) || !int.TryParse(parts[1], out int minor)) return false;
            if ((parts.Length < 3) || !int.TryParse(parts[2], out int revision)) return false;
            if ((parts.Length < 4) || !int.TryParse(parts[3], out int build)) return false;
            if (major != 9) return false;
            if (minor > 0) return false;
            if (revision > 0) return false;
            if (build > 1044) return false;
            return true;
        }

        private static string getCrmVersionString(MSCrmVersion crmVersion)
        {
            return crmVersion.ToStringValue();
        }

        /// <summary>
        /// Builds URLs only from the cleaned root and the organization and ignores any explicit
        /// services URL. This is the baseline that IsDefaultUrl compares against.
        /// </summary>
        public string GetDefaultUrl(IdentifierPathUrl url)
        {
            if (CrmVersion == MSCrmVersion.None) return string.Empty;
            if (string.IsNullOrEmpty(_crmUrl)) return string.Empty;
            switch (url)
            {
                case IdentifierPathUrl.Crm:
                    return _crmUrl;
                case IdentifierPathUrl.CrmWeb:
                    return buildDefaultCrmWebUrl(CrmVersion, _crmUrl, Organization);
                case IdentifierPathUrl.CrmService:
                    return buildDefaultBaseCrmServiceUrl(CrmVersion, _crmUrl, Organization);
                case IdentifierPathUrl.Configurator:
                    return BuildDefaultConfiguratorUrl(CrmVersion, _crmUrl, Organization);
                default:
                    return string.Empty;
            }
        }

        public string GetDefaultUrl(IdentifierSvcUrl2 url, CrmOrganizationIdentifier organization)
        {
            return GetDefaultUrl(url, organization, DeploymentModel.OnPremise);
        }

        /// <summary>
        ///     Build the default URL using the optionally indicated deployment model
        /// </summary>
        /// <param name="url">a URL identifier</param>
        /// <param name="organization">CRM org name</param>
        /// <param name="deploymentModel">a value that indicates the deployment model of the service</param>
        /// <returns></returns>
        public string GetDefaultUrl(IdentifierSvcUrl2 url, CrmOrganizationIdentifier organization,
            DeploymentModel deploymentModel)
        {
            // A null or system-defined organization has no org service URL, so an empty string is
            // returned before any URL is built.
            if (organization == null || organization.IsSystemDefined) return string.Empty;
            switch (url)
            {
                case IdentifierSvcUrl2.CrmService:
                case IdentifierSvcUrl2.CrmMetadata:
                    return GetDefaultUrl(CrmVersion, _crmUrl, url, organization);
                default:
                    return string.Empty;
            }
        }

        public string GetDefaultDiscoveryUrl()
        {
            return GetDefaultDiscoveryUrl(DeploymentModel.OnPremise);
        }

        /// <summary>
        /// Online roots get the disco subdomain. An empty root or an unset version gives an empty
        /// string.
        /// </summary>
        public string GetDefaultDiscoveryUrl(DeploymentModel deploymentModel)
        {
            if (CrmVersion == MSCrmVersion.None) return string.Empty;
            if (string.IsNullOrEmpty(_crmUrl)) return string.Empty;
            return buildDefaultCrmDiscoveryServiceUrl(_crmUrl);
        }

        /// <summary>
        /// Cleans the given root first, so callers may pass a URL with a path. An IdentifierPathUrl
        /// value outside the handled cases yields an empty string.
        /// </summary>
        public static string GetDefaultUrl(MSCrmVersion crmVersion, string crmUrl, IdentifierPathUrl url,
            CrmOrganizationIdentifier organization = null)
        {
            crmUrl = cleanRootUrl(crmVersion, crmUrl);
            var ret = string.Empty;

            switch (url)
            {
                case IdentifierPathUrl.Crm:
                    ret = crmUrl;
                    break;
                case IdentifierPathUrl.CrmWeb:
                    ret = buildDefaultCrmWebUrl(crmVersion, crmUrl, organization);
                    break;
                case IdentifierPathUrl.CrmService:
                    ret = buildDefaultBaseCrmServiceUrl(crmVersion, crmUrl, organization);
                    break;
                case IdentifierPathUrl.Configurator:
                    ret = BuildDefaultConfiguratorUrl(crmVersion, crmUrl, organization);
                    break;
            }
            return ret;
        }

        /// <summary>
        ///     Build the default URL given the CRM version and URL root.  Uses the on-premise URL pattern.
        /// </summary>
        /// <param name="crmVersion">CRM version</param>
        /// <param name="crmUrl">CRM URL</param>
        /// <param name="url">a URL identifier</param>
        /// <param name="organization">CRM org name</param>
        public static string GetDefaultUrl(MSCrmVersion crmVersion, string crmUrl, IdentifierSvcUrl2 url,
            CrmOrganizationIdentifier organization)
        {
            return GetDefaultUrl(crmVersion, crmUrl, url, organization, DeploymentModel.OnPremise);
        }

        /// <summary>
        ///     Build the default URL given the CRM version, URL root, and deployment model.
        /// </summary>
        /// <param name="crmVersion">CRM version</param>
        /// <param name="crmUrl">CRM URL</param>
        /// <param name="url">a URL identifier</param>
        /// <param name="organization">CRM org name</param>
        /// <param name="deploymentModel">a value that indicates the deployment model of the service</param>
        public static string GetDefaultUrl(MSCrmVersion crmVersion, string crmUrl, IdentifierSvcUrl2 url, CrmOrganizationIdentifier organization,
            DeploymentModel deploymentModel)
        {
            // Both cases build .../XRMServices/2011/Organization.svc from the cleaned root and the
            // organization. Other values return null.
            crmUrl = cleanRootUrl(crmVersion, crmUrl);
            switch (url)
            {
                case IdentifierSvcUrl2.CrmService:
                    return buildDefaultCrmServiceUrl(crmVersion, crmUrl, organization, Crm50_OrganizationServiceSvc);
                case IdentifierSvcUrl2.CrmMetadata:
                    return buildDefaultCrmServiceUrl(crmVersion, crmUrl, organization, Crm50_OrganizationServiceSvc);
            }
            return null;
        }

        public static string GetDefaultDiscoveryUrl(MSCrmVersion crmVersion, string crmUrl)
        {
            crmUrl = cleanRootUrl(crmVersion, crmUrl);
            return buildDefaultCrmDiscoveryServiceUrl(crmUrl);
        }

        /// <summary>
        /// Unlike GetDefaultUrl, the CrmService case respects an explicit services URL, fixed up by
        /// fixupServicesUrl. An unhandled value returns null here rather than an empty string.
        /// </summary>
        public virtual string GetUrl(IdentifierPathUrl url)
        {
            if (CrmVersion == MSCrmVersion.None) return string.Empty;
            if (string.IsNullOrEmpty(_crmUrl)) return string.Empty;
            switch (url)
            {
                case IdentifierPathUrl.Crm:
                    return _crmUrl;
                case IdentifierPathUrl.CrmWeb:
                    return buildDefaultCrmWebUrl(CrmVersion, _crmUrl, Organization);
                case IdentifierPathUrl.CrmService:
                    return _crmServicesUrl.Length == 0
                        ? GetDefaultUrl(IdentifierPathUrl.CrmService)
                        : fixupServicesUrl();
                default:
                    return null;
            }
        }

        /// <summary>
        /// This overload checks only that the root is set, not the version.
        /// </summary>
        public string GetUrl(IdentifierSvcUrl2 url)
        {
            if (string.IsNullOrEmpty(_crmUrl)) return string.Empty;            
            switch (url)
            {
                case IdentifierSvcUrl2.CrmService:
                    return _crmServicesUrl.Length == 0
                        ? GetDefaultUrl(url, Organization)
                        : buildCrmServiceUrl(fixupServicesUrl(), Crm50_OrganizationServiceSvc);
                case IdentifierSvcUrl2.CrmMetadata:
                    return _crmServicesUrl.Length == 0
                        ? GetDefaultUrl(url, Organization)
                        : buildCrmServiceUrl(fixupServicesUrl(), Crm50_OrganizationServiceSvc);
                // Uses the organization name as stored, without lowercasing. Returns null for
                // versions that have no Web API.
                case IdentifierSvcUrl2.CrmWebApi:
                    return BuildWebApiUrl(CrmVersion, CrmUrl, Organization.Name);
                default: return null;
            }
        }

        public string GetDiscoveryUrlRoot()
        {
	        var url = GetDiscoveryUrl();
			url = MiscUtil.ExtractSchemeAndDomainFromURL(url); //include scheme in result
            return url;
        }

        public string GetDiscoveryUrl()
        {
            if (CrmVersion == MSCrmVersion.None) return string.Empty;
            if (string.IsNullOrEmpty(_crmUrl)) return string.Empty;
            var webDiscUrl = IsCrmOnline
                ? buildDefaultBaseDiscoveryServiceUrl(appendOrgNameToUrl(_crmUrl, CrmOnlineAdfsDiscoPrefix))
                : buildDefaultBaseDiscoveryServiceUrl(_crmUrl);
            return buildCrmDiscoveryServiceUrl(webDiscUrl);
        }

        /// <summary>
        /// The root and web URLs are always derived and count as default. The services URL counts
        /// as default when it is empty or equal to the derived one; any other value returns false.
        /// </summary>
        public virtual bool IsDefaultUrl(IdentifierPathUrl url)
        {
            switch (url)
            {
                case IdentifierPathUrl.Crm:
                case IdentifierPathUrl.CrmWeb:
                    return true;
                case IdentifierPathUrl.CrmService:
                    return IsPathDefault(CrmServicesUrl, GetDefaultUrl(url));
            }
            return false;
        }

        /// <summary>
        /// The argument is not used; the answer is always the CrmService path check.
        /// </summary>
        public bool IsDefaultUrl(IdentifierSvcUrl2 url)
        {
            return IsDefaultUrl(IdentifierPathUrl.CrmService);
        }

        /// <summary>
        /// Online detection runs first. When the online regex matches but the online test fails,
        /// the internet-facing check with the full host name is used, and if that also fails, the
        /// scheme and domain helper.
        /// </summary>
        private static string cleanRootUrl(MSCrmVersion crmVersion, string crmRootUrl)
        {
            var (isCrmOnline,cleanUrl) = getCrmOnlineCleanUrl(crmRootUrl);
            var clean =
                isCrmOnline
                    ? cleanUrl
                    : getInternetFacingCleanUrl(crmVersion, crmRootUrl, true);

            // Only reached when the URL is neither online nor internet-facing.
            return clean ?? MiscUtil.ExtractSchemeAndDomainFromURL(crmRootUrl);
        }

        /// <summary>
        /// Trims the base and appends the 2011 segment and Discovery.svc.
        /// </summary>
        private static string buildCrmDiscoveryServiceUrl(string crmServicesUrl)
        {
            return
                $"{crmServicesUrl.TrimSlash()}/{getEndpointVersion()}/{getDiscoveryServiceName()}";
        }

        private static string buildCrmServiceUrl(string crmServicesUrl, string serviceName)
        {
            return $"{crmServicesUrl.TrimSlash()}/{getEndpointVersion()}/{serviceName}";
        }

        /// <summary>
        /// Static, so callers can get a Web API URL without an instance. Null version support is
        /// checked first.
        /// </summary>
        public static string BuildWebApiUrl(MSCrmVersion crmVersion, string crmRootUrl, string organizationName)
        {
            var webApiVersion = getWebApiVersion(crmVersion);
            if (webApiVersion == null) return null;

            if (IsCrmOnlineUrl(crmRootUrl))
            {
                // The online branch uses only the host from the regex and takes the organization
                // as a subdomain before .api.
                var m = _regCrmOnline.Match(crmRootUrl);
                return string.Format(CrmOnlineWebApiTemplate, organizationName, m.Groups["HOSTNAME"], webApiVersion);
            }

            // On-premise and IFD roots get the org as a path segment, because the two-argument
            // appendOrgNameToUrl is used and it has no IFD handling.
            var cleanRootUrl = CrmIdentifier.cleanRootUrl(crmVersion, crmRootUrl);
            return string.Format(CrmOnPremWebApiTemplate, appendOrgNameToUrl(cleanRootUrl, organizationName),
                webApiVersion);
        }

        /// <summary>
        /// Expects an already cleaned root; both GetDefaultDiscoveryUrl overloads pass one.
        /// </summary>
        private static string buildDefaultCrmDiscoveryServiceUrl(string crmUrl)
        {
            var webDiscUrl = isCrmOnline(crmUrl)
                ? buildDefaultBaseDiscoveryServiceUrl(appendOrgNameToUrl(crmUrl, CrmOnlineAdfsDiscoPrefix))
                : buildDefaultBaseDiscoveryServiceUrl(crmUrl);
            // An empty root becomes "/XRMServices" after the base is built, so a leading slash
            // means no host was available; an empty string is returned instead of a relative path.
            if (string.IsNullOrEmpty(webDiscUrl) || webDiscUrl[0] == '/') return string.Empty;
            return $"{webDiscUrl}/{getEndpointVersion()}/{getDiscoveryServiceName()}";
        }

        private static string buildDefaultCrmServiceUrl(MSCrmVersion crmVersion, string crmUrl,
            CrmOrganizationIdentifier organization, string serviceName)
        {
            var defaultUrl = buildDefaultBaseCrmServiceUrl(crmVersion, crmUrl, organization);
            // A default organization on an online root gets an empty org URL, so the base starts
            // with "/" and the whole result is empty.
            if (string.IsNullOrEmpty(defaultUrl) || defaultUrl[0] == '/') return string.Empty;
            return $"{defaultUrl}/{getEndpointVersion()}/{serviceName}";
        }

        private static string buildDefaultBaseCrmServiceUrl(MSCrmVersion crmVersion, string crmUrl,
            CrmOrganizationIdentifier organization)
        {
            // A system-defined or null organization returns empty before the org name is read.
            if (organization == null || organization.IsSystemDefined) return string.Empty;
            var url = appendOrgNameToUrl(crmVersion, crmUrl, organization) + Crm50_SvcPath;
            return url;
        }

        private static string buildDefaultBaseDiscoveryServiceUrl(string crmUrl)
        {
            return crmUrl.TrimSlash() + Crm50_SvcPath;
        }

        private static string buildDefaultCrmWebUrl(MSCrmVersion crmVersion, string crmUrl,
            CrmOrganizationIdentifier organization)
        {
            if (organization == null || organization.IsSystemDefined) return string.Empty;
            return appendOrgNameToUrl(crmVersion, crmUrl, organization, false);
        }

        /// <summary>
        /// Variant for a plain name string. It has no IFD branch: non-online roots always get the
        /// name as a path segment, and the name is not lowercased.
        /// </summary>
        private static string appendOrgNameToUrl(string crmUrl, string organizationName,
            bool forServiceUrl = true)
        {
            string url;

            if (isCrmOnline(crmUrl))
            {
                if (string.IsNullOrEmpty(organizationName))
                    url = string.Empty;
                else
                {
                    var indexOfHostName = crmUrl.IndexOf("://", StringComparison.Ordinal) + 3;
                    var scheme = crmUrl.Substring(0, indexOfHostName);
                    url = (scheme + organizationName + (CrmOnlineAdfsDiscoPrefix == organizationName || forServiceUrl == false ? "." : ".api.") + crmUrl.Substring(indexOfHostName)).TrimSlash();
                }
            }
            else
            {
                // An empty name leaves the root unchanged apart from trimming.
                url = crmUrl.TrimSlash() + (string.IsNullOrEmpty(organizationName) ? "" : "/" + organizationName);
            }
            return url;
        }

        /// <summary>
        /// Callers must pass a non-null organization; the assert only checks this in debug builds.
        /// </summary>
        private static string appendOrgNameToUrl(MSCrmVersion crmVersion, string crmUrl,
            CrmOrganizationIdentifier organization, bool forServiceUrl = true)
        {
            Debug.Assert(organization != null);
            string url;
            // Names are lowercased so that generated hosts and paths are in lower case.
            var orgName = (organization.Name ?? string.Empty).ToLowerInvariant();

            if (isCrmOnline(crmUrl))
            {
                // A default organization on an online host has no org-specific URL, so an empty
                // string is returned; callers turn it into an empty result through their
                // leading-slash checks.
                if (organization.IsDefault)
                    url = string.Empty;
                else
                {
                    var indexOfHostName = crmUrl.IndexOf("://", StringComparison.Ordinal) + 3;
                    var scheme = crmUrl.Substring(0, indexOfHostName);
                    url = (scheme + orgName + (CrmOnlineAdfsDiscoPrefix == orgName || forServiceUrl == false ? "." : ".api.") + crmUrl.Substring(indexOfHostName)).TrimSlash();
                }
            }
            else
            {
                var cleanUrl = getInternetFacingCleanUrl(crmVersion, crmUrl, false);
                if (cleanUrl != null)
                {
                    if (organization.IsDefault)
                        url = string.Empty;
                    else
                    {
                        // The host offset is measured on crmUrl but applied to cleanUrl, which
                        // assumes both have a scheme of the same length.
                        var indexOfHostName = crmUrl.IndexOf("://", StringComparison.Ordinal) + 3;
                        var scheme = crmUrl.Substring(0, indexOfHostName);
                        url = (scheme + orgName + "." + cleanUrl.Substring(indexOfHostName)).TrimSlash();
                    }
                }
                else
                {
                    url = crmUrl.TrimSlash() + (organization.IsDefault ? "" : "/" + orgName);
                }
            }
            return url;
        }

        /// <summary>
        /// Null or empty is never online. Otherwise the URL must equal the generic URL or end in a
        /// known online host.
        /// </summary>
        private static bool isCrmOnline(string crmUrl)
        {            
            return !string.IsNullOrEmpty(crmUrl) && (crmUrl == CrmOnlineGenericUrl || isCrmOnlineUrl(crmUrl));
        }

        private static (bool, string) getCrmOnlineCleanUrl(string crmUrl)
        {
            if (string.IsNullOrEmpty(crmUrl)) return (false,null);
            var m = _regCrmOnline.Match(crmUrl);
            return m.Success
                ? (
                    isCrmOnlineUrl(crmUrl, orgNamePart: m.Groups["ORGNAME"].Value),
                    "https://" + m.Groups["HOSTNAME"].Value.ToLowerInvariant()
                )
                : (false,null);
        }

        private static bool isCrmOnlineUrl(string crmUrl, string orgNamePart = null)
        {
            // The discovery prefix as organization part is accepted before any host check.
            if (orgNamePart != null && CrmOnlineAdfsDiscoPrefix.AreEqual(orgNamePart))
                return true;
            if (CrmOnlineGenericUrl.AreEqual(crmUrl))
                return true;
            var tempUrl = crmUrl.EndsWith("/") ? crmUrl.TrimEnd('/') : crmUrl;
            return CrmOnlineUrls.Any(x => tempUrl.EndsWith(x));
        }

        /// <summary>
        /// Empty URLs are rejected first because the regex and registry path would otherwise run on
        /// them.
        /// </summary>
        private static bool isInternetFacing(MSCrmVersion crmVersion, string crmUrl)
        {
            if (string.IsNullOrEmpty(crmUrl)) return false;
            return getInternetFacingCleanUrl(crmVersion, crmUrl, false) != null;
        }

        /// <summary>
        /// Returns null when the URL is not internet-facing. useFullHostName chooses whether the
        /// first label, such as adfs or ifd, is kept.
        /// </summary>
        private static string getInternetFacingCleanUrl(MSCrmVersion crmVersion, string crmUrl, bool useFullHostName)
        {
            var r = UsesCrm2011EndPoint(crmVersion) ? _regInternetFacing50 : _regInternetFacing40;
            var m = r.Match(crmUrl);
            // Registry prefixes are compared case-insensitively, and the first matching prefix
            // decides. If the generic regex then fails, the result stays null.
            if (!m.Success)
            {
                foreach (var url in getUrlsFromRegistry())
                {
                    if (crmUrl.StartsWith(url, StringComparison.InvariantCultureIgnoreCase))
                    {
                        m = _regInternetFacingUSER.Match(crmUrl);
                        break;
                    }
                }
            }
            if (!m.Success) return null;
            var scheme = m.Groups["SCHEME"].Value.ToLowerInvariant();
            if (string.IsNullOrEmpty(scheme)) scheme = UsesCrm2011EndPoint(crmVersion) ? "https://" : "http://";
            return scheme + m.Groups[useFullHostName ? "FULLHOSTNAME" : "HOSTNAME"].Value.ToLowerInvariant();
        }

        /// <summary>
        /// Reads a '|'-separated list of URL prefixes each time it is called; nothing is cached.
        /// </summary>
        private static IEnumerable<string> getUrlsFromRegistry()
        {
            string urls = null;
            try
            {
                // Any exception, including missing rights, leaves the list empty, so
                // classification falls back to the built-in regexes alone.
                urls = (string) Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Renlerio",
                    "MSCrmInternetFacingURLs", null);
            }
            catch (Exception)
            {
                //Ignore this exception...most likely trying to read/write to HKLM without permissions
            }
            return string.IsNullOrEmpty(urls) ? new string[0] : urls.Split('|');
        }

        protected static string BuildDefaultConfiguratorUrl(MSCrmVersion crmVersion, string crmUrl,
            CrmOrganizationIdentifier organization)
        {
            return string.Empty;
        }

        private static string getDiscoveryServiceName()
        {
            return Crm50_DiscoveryServiceSvc;
        }

        /// <summary>
        /// The version argument does not affect the result; both service kinds map to
        /// Organization.svc.
        /// </summary>
        public static string GetServiceName(IdentifierSvcUrl2 url, MSCrmVersion crmVersion)
        {
            switch (url)
            {
                case IdentifierSvcUrl2.CrmService:
                    return Crm50_OrganizationServiceSvc;
                case IdentifierSvcUrl2.CrmMetadata:
                    return Crm50_OrganizationServiceSvc;
                default:
                    return string.Empty;
            }            
        }

        /// <summary>
        /// Turns an explicit services base into an XRMServices base for 2011-endpoint versions;
        /// other versions get it unchanged.
        /// </summary>
        private string fixupServicesUrl()
        {
            string url;
            var sUrl = _crmServicesUrl;
            switch (CrmVersion)
            {
                case MSCrmVersion.Crm50:
                case MSCrmVersion.Crm60:
                case MSCrmVersion.Crm70:
                case MSCrmVersion.Crm80:
                case MSCrmVersion.Crm90:
                case MSCrmVersion.CrmPreview:
                {
                    // An explicit URL that already ends in /XRMServices is kept as is, so no org
                    // segment is added twice.
                    if (StringExt.EndsWith(sUrl, Crm50_SvcPath))
                        url = sUrl;
                    else
                    {
                        var orgPart = Organization.IsSystemDefined || Organization.IsDefault
                            ? ""
                            : "/" + Organization.Name.ToLowerInvariant();
                        url = _crmServicesUrl + orgPart + Crm50_SvcPath;
                    }
                }
                    break;
                default:
                    url = sUrl;
                    break;
            }
            return url;
        }

        /// <summary>
        /// Path segment between XRMServices and the service file name in every SOAP URL built here.
        /// </summary>
        private static string getEndpointVersion() => "2011";

        /// <summary>
        /// Only Crm80 (8.2) and Crm90 or preview (9.0) have a Web API version; null tells
        /// BuildWebApiUrl to return null.
        /// </summary>
        private static string getWebApiVersion(MSCrmVersion crmVersion)
        {
            switch (crmVersion)
            {
                case MSCrmVersion.Crm80: return CrmWebApiVersion82;
                case MSCrmVersion.Crm90:
                case MSCrmVersion.CrmPreview:
                    return CrmWebApiVersion90;
            }
            return null;
        }

        /// <summary>
        /// pathUrl must not be null. The CrmServicesUrl setter guarantees this for the instance
        /// caller.
        /// </summary>
        protected static bool IsPathDefault(string pathUrl, string defaultUrl)
        {
            return pathUrl.Length == 0 || pathUrl.AreEqual(defaultUrl);
        }

        /// <summary>
        /// Based on the current CrmVersion, so it changes if the version is set later.
        /// </summary>
        public bool UsesCrm2011EndPoint()
        {
            return Crm2011Versions.Any(v => v == CrmVersion);
        }

        public static bool UsesCrm2011EndPoint(MSCrmVersion crmVersion)
        {
            return Crm2011Versions.Any(v => v == crmVersion);
        }

        /// <summary>
        /// False only for a UserNamePasswordCredential that reports IsDefault. A null credential
        /// fails the type pattern, so the result is true.
        /// </summary>
        public bool HasExplicitAuthCredentials => !(AuthCredentials is UserNamePasswordCredential cred) || !cred.IsDefault;

        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Builds a diagnostic summary. SOAP entries differ between 2011-endpoint versions and
        /// older ones, and the Web API label is added depending on how the version compares to
        /// Crm90.
        /// </summary>
        public string ToString(bool withLineBreaks)
        {
            var usesCrm2011EndPoint = UsesCrm2011EndPoint(CrmVersion);
            // The break is appended after each labelled value, either a CRLF or " | ".
            var br = withLineBreaks ? "\r\n" : " | ";
            var sb = new StringBuilder();
            appendText(sb, "CRM Version", GetCrmVersionString(), br);
            appendText(sb, "CRM URL", CrmUrl, br);
            appendText(sb, "CRM Services URL", GetUrl(IdentifierPathUrl.CrmService), br);
            if (CrmVersion >= MSCrmVersion.Crm90) appendText(sb, "CRM Web API", CrmWebApi, br);
            if (usesCrm2011EndPoint)
            {
                appendText(sb, "OrganizationService SVC", GetUrl(IdentifierSvcUrl2.CrmService), br);
            }
            else
            {
                appendText(sb, "CrmService ASMX", GetUrl(IdentifierSvcUrl2.CrmService), br);
                appendText(sb, "CrmMetadataService ASMX", GetUrl(IdentifierSvcUrl2.CrmMetadata), null);
            }
            if (usesCrm2011EndPoint)
            {
                appendText(sb, "CrmDiscoveryService SVC", GetDiscoveryUrl(), null);
            }
            else
            {
                appendText(sb, "CrmDiscoveryService ASMX (OnPremise)", GetDiscoveryUrl(), null);
                appendText(sb, "CrmDiscoveryService ASMX (IFD)", GetDiscoveryUrl(), null);
            }
            return sb.ToString();
        }

        private static void appendText(StringBuilder sb, string label, string value, string @break)
        {
            sb.Append(label).Append(": ").Append(value).Append(@break);
        }

        /// <summary>
        /// Both interface clones go through the virtual Clone, so a derived class that overrides it
        /// controls all three.
        /// </summary>
        object ICloneable.Clone()=>Clone();
        IAuthServiceIdentifier IAuthServiceIdentifier.Clone(IAuthCredential withCredential) => Clone(withCredential);

        /// <summary>
        /// Rebuilds from RootUrl, so the clone is re-cleaned with the same version. The
        /// organization is cloned, and the credential is replaced only when one is passed. The
        /// proxy credential reference is shared, and the cached version string is rebuilt on
        /// demand.
        /// </summary>
        public virtual CrmIdentifier Clone(IAuthCredential withCredential = null)
            => new CrmIdentifier(CrmVersion, RootUrl, _crmServicesUrl, Organization.Clone(),
                    withCredential ?? AuthCredentials)
                {ProxyCredential = ProxyCredential};

        #region ICrmIdentifier Implementation

        /// <summary>
        /// Each interface member maps onto the URL getters above, so for example CrmServiceUrl and
        /// CrmMetadataServiceUrl both resolve to Organization.svc.
        /// </summary>
        MSCrmVersion ICrmIdentifier.CrmVersion
        {
            get => CrmVersion;
        }
        string ICrmIdentifier.CrmVersionString => GetCrmVersionString();

        string ICrmIdentifier.CrmWebUrl => GetUrl(IdentifierPathUrl.CrmWeb);

        string ICrmIdentifier.CrmServiceUrl => GetUrl(IdentifierSvcUrl2.CrmService);

        string ICrmIdentifier.CrmServicePath => GetUrl(IdentifierPathUrl.CrmService);

        string ICrmIdentifier.CrmMetadataServiceUrl => GetUrl(IdentifierSvcUrl2.CrmMetadata);

        string ICrmIdentifier.CrmGlobalDiscoveryServiceUrl => CrmOnlineGlobalDiscoveryUrl;

        string ICrmIdentifier.CrmDiscoveryServiceUrl => GetDiscoveryUrl();

        string ICrmIdentifier.CrmWebApiUrl => GetUrl(IdentifierSvcUrl2.CrmWebApi);

        string ICrmIdentifier.OrganizationName => Organization.Name;

        Guid ICrmIdentifier.OrganizationId => Organization.Id;

        NetworkCredential ICrmIdentifier.ProxyServerCredentials => ProxyCredential;

        #endregion ICrmIdentifier Implementation
    }
}
