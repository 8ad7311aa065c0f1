/*
 * Reads '.targetsite' XML files from a folder, by default NamedPath.RenlerioDocPath, and turns
 * each into a TargetSiteInfo. Each holds the site name taken from the file name, the web
 * configurator paths, the publisher service and proxy settings, and an integration descriptor
 * chosen by the xsi:type of the integration element. The enumerators list names or load every
 * file, and LoadByName and LoadFromFilePath give null for a missing or empty file. The
 * Get...TargetSiteInfos filters reload the whole folder on each call and pick sites by the
 * descriptor's IntegrationTypeName.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Renlerio.Common;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.MPC.Common.Integration.Salesforce;
using Renlerio.Common.IO;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration;
using Renlerio.Core.Network;
using Newtonsoft.Json;

/// <summary>
/// Used by Data/integratorSettings.cs to parse TargetSite settings on SettingsVirtualizationStorage Configurators.
/// Also used by the TargetSite.Tests.
/// </summary>
namespace Renlerio.MPC.Common.TargetSite
{
    public static class TargetSiteHelper
    {
        /// <summary>
        /// Matched against the xsi:type attribute text in LoadFromXML through an ordinal,
        /// case-sensitive string switch; a type not listed here leaves the site with no
        /// integration.
        /// </summary>
        public const string MSCrmIntegrationTypeName = "MSCrmIntegration";
        public const string MSNavIntegrationTypeName = "MSNavIntegration";
        public const string MSAxIntegrationTypeName = "MSAxIntegration";
        public const string NetSuiteIntegrationTypeName = "NetSuiteIntegration";
        public const string SalesforceIntegrationTypeName = "SalesforceIntegration";

        /// <summary>
        /// Returns bare file names, so 'Main.targetsite' gives 'Main'; Directory.GetFiles throws
        /// when the folder does not exist. LoadByName always looks in NamedPath.RenlerioDocPath, so
        /// these names resolve through it only for the default folder.
        /// </summary>
        public static IEnumerable<string> EnumTargetSiteNames(string targetSiteDir = null)
        {
            targetSiteDir = targetSiteDir ?? NamedPath.RenlerioDocPath;

            var siteFilePaths = Directory.GetFiles(targetSiteDir, "*.targetsite");
            return siteFilePaths.Select(f => Path.GetFileNameWithoutExtension(f));
        }

        /// <summary>
        /// Because this is an iterator, the folder is listed and the files parsed only when the
        /// result is enumerated, and again on each enumeration. Files that load as null (missing or
        /// empty) are dropped. A site passes when the Direct flag is set and it does not use the
        /// publisher service, or when the PublisherService flag is set and it does; with only
        /// Direct, a file with usesPublisherService="true" is skipped.
        /// </summary>
        public static IEnumerable<TargetSiteInfo> EnumTargetSites(TargetSiteFlag flags = TargetSiteFlag.All, string targetSiteDir = null)
        {
            targetSiteDir = targetSiteDir ?? NamedPath.RenlerioDocPath;

            var targetSiteFiles = Directory.GetFiles(targetSiteDir, "*.targetsite");
            var targetSiteInfos = targetSiteFiles.Select(LoadFromFilePath);
            
            foreach (var info in targetSiteInfos)
            {
                var include = (info != null) &&
                              ((flags.HasAllFlags(TargetSiteFlag.Direct) && (!info.UsesPublisherService)) ||
                              (flags.HasAllFlags(TargetSiteFlag.PublisherService) && info.UsesPublisherService));

                if (include)
                    yield return info;
            }
        }

        /// <summary>
        /// Gives null when the file is missing or its content is empty, so callers must check;
        /// malformed XML still throws from XDocument.Parse inside LoadFromXML.
        /// </summary>
        public static TargetSiteInfo LoadFromFilePath(string filePath)
        {
            if (File.Exists(filePath))
            {
                var name = Path.GetFileNameWithoutExtension(filePath);
                string content = File.ReadAllText(filePath);
                if (!string.IsNullOrEmpty(content))
                    return LoadFromXML(name, content);
            }
            return null;
        }

        /// <summary>
        /// Appends the extension after Path.Combine, so 'Main' becomes the doc path joined with
        /// 'Main.targetsite'; a null or empty name gives an empty string, which File.Exists reports
        /// as absent, so LoadByName then returns null.
        /// </summary>
        public static string GetTargetSitePathByName(string targetSiteName)
        {
            if (!string.IsNullOrEmpty(targetSiteName))
                return Path.Combine(NamedPath.RenlerioDocPath, targetSiteName) + ".targetsite";
            else
                return string.Empty;
        }

        public static TargetSiteInfo LoadByName(string targetSiteName)
        {
            var filePath = GetTargetSitePathByName(targetSiteName);
            return LoadFromFilePath(filePath);
        }

        /// <summary>
        /// Missing elements outside the integration element do not throw: strings come back null,
        /// booleans false and the path list empty. The '//targetSite/...' paths search the whole
        /// document, while the integration fields use child names relative to the integration
        /// element.
        /// </summary>
        public static TargetSiteInfo LoadFromXML(string name, string xml)
        {
            var result = new TargetSiteInfo { Name = name };
            var targetSiteXml = XDocument.Parse(xml);
            var usesPublisherServiceAttr = targetSiteXml.Root.Attribute("usesPublisherService");
            // The attribute is optional; when it is absent, the site is treated as not using the
            // publisher service.
            result.UsesPublisherService = usesPublisherServiceAttr != null && usesPublisherServiceAttr.Value.AreEqual("true");
            var webRootPath = targetSiteXml.Root.XPathSelectElement("//targetSite/webConfiguratorRootPath");
            // A missing element gives an empty array rather than null, so WebConfiguratorPaths can
            // be iterated on any parsed site without a null check.
            result.WebConfiguratorPaths = (webRootPath != null) ? parseWebSitePaths(webRootPath.Value)
                                                                : new string[0];
            result.PublisherServiceUrl = getStringValue(targetSiteXml.Root, "//targetSite/publisherServiceUrl");
            result.ProxyAuthenticationEnabled = getBoolValue(targetSiteXml.Root, "//targetSite/proxyAuthenticationEnabled");
            // ProxyCredential has no setter; the constructor creates it, so its fields are filled
            // in place here.
            result.ProxyCredential.ProxyUserName = getStringValue(targetSiteXml.Root, "//targetSite/proxyCredential/proxyUserName");
            result.ProxyCredential.ProxyPassword = getStringValue(targetSiteXml.Root, "//targetSite/proxyCredential/proxyPassword");
            result.PromptForCredentials = getBoolValue(targetSiteXml.Root, "//targetSite/integrationPrompt");
            // When this element, its xsi:type attribute or a known type value is absent,
            // Integration stays null and the site counts as standard in
            // GetStandardTargetSiteInfos.
            var integration = targetSiteXml.Root.XPathSelectElement("//targetSite/integration");
            if (integration != null)
            {
                // xsi:type lives in the XML Schema instance namespace, so the lookup needs that
                // namespace; a plain 'type' attribute is not read.
                var type = integration.Attribute(XName.Get("type", "http://www.w3.org/2001/XMLSchema-instance"));
                if (type != null)
                {
                    var typeValue = type.Value;
                    switch (typeValue)
                    {
                        case MSCrmIntegrationTypeName:
                            var crmVersionString = getStringValue(integration, "crmVersion");
                            var crmUrl = getStringValue(integration, "url");
                            var crmConfigUrl = getStringValue(integration, "configuratorUrl");
                            var orgId = getStringValue(integration, "organizationId");
                            var orgName = getStringValue(integration, "organizationName");
                            var oauthClientId = getStringValue(integration, "oauth_clientId");
                            // With an organizationId, the identifier carries the name and the id
                            // converted by GetGuid with Guid.Empty as its fallback argument;
                            // without one, it carries the name alone.
                            var orgIdentifier = !string.IsNullOrEmpty(orgId) ? new CrmOrganizationIdentifier(orgName, orgId.GetGuid(Guid.Empty))
                                                                             : new CrmOrganizationIdentifier(orgName);

                            var crmVersion = CrmIdentifier.GetCrmVersionFromString(crmVersionString);
                            // A non-blank oauth_clientId selects an interactive Azure public
                            // client credential, and anything else the default user name and
                            // password credential; the cast gives both branches the common
                            // IAuthCredential type.
                            var authCred = (!string.IsNullOrWhiteSpace(oauthClientId)) ? (IAuthCredential)new AzurePublicClientInteractiveCredential(oauthClientId)
                                                                                       : UserNamePasswordCredential.CreateDefault();
                            var ident = new CrmConfiguratorIdentifier(crmVersion, crmUrl, crmConfigUrl, orgIdentifier, authCred);

                            result.Integration = new MSCrmIntegrationInfo(ident);

                            break;
                        case MSNavIntegrationTypeName:
                            var navVersionString = getStringValue(integration, "version");
                            var navVersion = NavIdentifier.GetNavVersionFromString(navVersionString);
                            var navUrl = getStringValue(integration, "url");
                            var navCompanyName = getStringValue(integration, "companyName");
                            // This property applies to Renlerio Gateway/Service Broker only see AUT-95
                            var navUseNtlm = getBoolValue(integration, "useNtlmOnly");
                            var navCompanyIdent = new NavCompanyIdentifier(navCompanyName);
                            var navInfo = NavIdentifier.FromURL(navVersion, navUrl, navCompanyIdent, navUseNtlm);
                            var navExtensionModelStr = getStringValue(integration, "extensionModel");
                            // Fob and Windows are passed to ToEnumValue as the default arguments
                            // for these two settings.
                            navInfo.ExtensionModel = navExtensionModelStr.ToEnumValue(NavExtensionModel.Fob);
                            var navAuthStr = getStringValue(integration, "authType");
                            var navAuthType = navAuthStr.ToEnumValue<NavAuthType>(NavAuthType.Windows);
                            navInfo.AuthType = navAuthType;
                            NavOAuthParams navOAuthParams = null;
                            // OAuth parameters are read only for AzureAD; for other auth types,
                            // NavOAuthParams stays null on the result.
                            if (navAuthType == NavAuthType.AzureAD)
                            {
                                navOAuthParams = new NavOAuthParams(oauthClientId: getStringValue(integration, "oauthClientId"));
                                navOAuthParams.AuthorityUri = getStringValue(integration, "oauthAuthorityUri");
                                navOAuthParams.ResourceUri = getStringValue(integration, "oauthResourceUri");
                            }
                            result.Integration = new MSNavIntegrationInfo(navInfo) { NavOAuthParams = navOAuthParams };
                            break;

                        case MSAxIntegrationTypeName:
                            var axVersionString = getStringValue(integration, "version");
                            var axUrl = getStringValue(integration, "url");
                            var axCompanyName = getStringValue(integration, "companyName");
                            var axOauthClientId = getStringValue(integration, "oauth_clientId");
                            var axOauthAuthUri = getStringValue(integration, "oauth_authUri");
                            var axNetTcpEndpointPortStr = getStringValue(integration, "netTcpEndpointPort");
                            // A blank or missing netTcpEndpointPort means port 8201; non-numeric
                            // text makes int.Parse throw, which aborts loading the whole site.
                            var axNetTcpEndpointPort = !string.IsNullOrWhiteSpace(axNetTcpEndpointPortStr) ? int.Parse(axNetTcpEndpointPortStr) : 8201;

                            var axVersion = AxIdentifier.GetAxVersionFromString(axVersionString);
                            // Here the credential is chosen from the parsed version through
                            // IsOAuthRequired, not from whether a client id element is present.
                            var axOauthAuthCred = (AxIdentifier.IsOAuthRequired(axVersion)) ? (IAuthCredential)new AzurePublicClientInteractiveCredential(axOauthClientId)
                                                                                                            : UserNamePasswordCredential.CreateDefault();

                            var axCompanyIdent = AxIdentifier.FromURL(axVersion, axUrl, axNetTcpEndpointPort, axCompanyName, axOauthAuthCred);

                            result.Integration = new MSAxIntegrationInfo(axCompanyIdent);

                            break;
                        case NetSuiteIntegrationTypeName:
                            var nsVersionString = getStringValue(integration, "version");
                            // The configuratorUrl element is stored as ConfiguratorRootUrl, and
                            // the version is kept as raw text rather than parsed.
                            var nsRestUrl = getStringValue(integration, "configuratorUrl");
                            var nsAccount = getStringValue(integration, "account");
                            var nsIsSandbox = getBoolValue(integration, "isSandbox");
                            var nsIsBeta = getBoolValue(integration, "isBeta");
                            result.Integration = new NetSuiteIntegrationInfo
                            {
                                VersionString = nsVersionString,
                                Account = nsAccount,
                                ConfiguratorRootUrl = nsRestUrl,
                                IsSandbox = nsIsSandbox,
                                IsBeta = nsIsBeta
                            };

                            break;
                        case SalesforceIntegrationTypeName:
                            var sfVersionString = getStringValue(integration, "version");
                            var sfIsSandbox = getBoolValue(integration, "isSandbox");
                            var sfClientId = getStringValue(integration, "app_id");
                            var sfClientSecret = getStringValue(integration, "app_secret");
                            var sfCompressConfigurations = getBoolValue(integration, "compressConfigurations");
                            result.Integration = new SalesforceIntegrationInfo
                            {
                                VersionString = sfVersionString,
                                IsSandbox = sfIsSandbox,
                                AppId = sfClientId,
                                AppSecret = sfClientSecret,
                                CompressConfigurations = sfCompressConfigurations
                            };

                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A '//' path searches the whole document, while a bare name such as 'url' selects a
        /// direct child of containerElem. The first match wins, and defaultValue (null unless
        /// given) is returned when nothing matches.
        /// </summary>
        static string getStringValue(XElement containerElem, string xpath, string defaultValue = null)
        {
            var element = containerElem.XPathSelectElement(xpath);
            return (element != null) ? element.Value : defaultValue;
        }

        static bool getBoolValue(XElement containerElem, string xpath)
        {
            // The empty default keeps AreEqual from being called on null, so a missing element
            // reads as false.
            return getStringValue(containerElem, xpath, "").AreEqual("true");
        }

        private static string[] parseWebSitePaths(string webConfiguratorPaths)
        {
            // Split keeps empty entries: 'a||b' gives 'a', '' and 'b', and an empty element gives
            // a one-item array holding ''.
            return webConfiguratorPaths.Split(new[] { '|' });
        }

        // Supports comparing enum TargetSiteFlags with '.Has..' method syntax (for nicer code readability):
        //
        //    if (targetsiteInfo.integrationTypeFlags.HasAllFlags(TargetSiteFlag.Direct)) { ... }
        //
        public static bool HasAllFlags(this TargetSiteFlag value, TargetSiteFlag testFlags)
        {
            return (value & testFlags) != 0;
        }

        /// <summary>
        /// Files that are missing or empty give null and are left out of the list. The list is
        /// read in full on every call.
        /// </summary>
        public static IEnumerable<TargetSiteInfo> GetAllTargetSiteInfos()
        {
            var targetsites = new List<TargetSiteInfo>();
            // The names come from the default folder and LoadByName resolves them there too, so
            // both steps agree; null results are skipped.
            foreach (var targetSiteName in EnumTargetSiteNames())
            {
                TargetSiteInfo info = LoadByName(targetSiteName);
                if (info != null)
                    targetsites.Add(info);
            }
            return targetsites;
        }

        public static IEnumerable<TargetSiteInfo> GetCrmTargetSiteInfos()
        {
            // nameof(MSCrmIntegration) yields the same text that MSCrmIntegrationInfo returns as
            // its IntegrationTypeName, which is how CRM sites are recognised; like each filter
            // below, this reloads every file.
            return GetAllTargetSiteInfos().Where(t => t.Integration != null && t.Integration.IntegrationTypeName.AreEqual(nameof(MSCrmIntegration)));
        }
        public static IEnumerable<TargetSiteInfo> GetAxTargetSiteInfos()
        {
            return GetAllTargetSiteInfos().Where(t => t.Integration != null && t.Integration.IntegrationTypeName.AreEqual(nameof(MSAxIntegration)));
        }

        public static IEnumerable<TargetSiteInfo> GetNavTargetSiteInfos()
        {
            // Matches MSNavIntegrationInfo, whose IntegrationTypeName is also built from
            // nameof(MSNavIntegration).
            return GetAllTargetSiteInfos().Where(t => t.Integration != null && t.Integration.IntegrationTypeName.AreEqual(nameof(MSNavIntegration)));
        }

        public static IEnumerable<TargetSiteInfo> GetNetSuiteTargetSiteInfos()
        {
            return GetAllTargetSiteInfos().Where(t => t.Integration != null && t.Integration.IntegrationTypeName.AreEqual(nameof(NetSuiteIntegration)));
        }

        public static IEnumerable<TargetSiteInfo> GetSalesforceTargetSiteInfos()
        {
            return GetAllTargetSiteInfos().Where(t => t.Integration != null && t.Integration.IntegrationTypeName.AreEqual(nameof(SalesforceIntegration)));
        }

        public static IEnumerable<TargetSiteInfo> GetStandardTargetSiteInfos()
        {
            // Sites whose file had no integration element, no xsi:type, or a type not handled by
            // LoadFromXML.
            return GetAllTargetSiteInfos().Where(t => t.Integration == null);
        }
    }

    /// <summary>
    /// Holds one parsed .targetsite file; the setters and the constructor are internal, and
    /// LoadFromXML fills these properties from the XML.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public sealed class TargetSiteInfo
    {
        public String Name { get; internal set; }
        public string[] WebConfiguratorPaths { get; internal set; }
        public bool UsesPublisherService { get; internal set; }
        public string PublisherServiceUrl { get; internal set; }

        public bool ProxyAuthenticationEnabled { get; internal set; }
        /// <summary>
        /// Created once in the constructor and never replaced, so it is non-null even when the file
        /// has no proxy settings.
        /// </summary>
        public ProxyCredential ProxyCredential { get; }

        public bool PromptForCredentials { get; internal set; }
            
        public TargetSiteIntegrationInfoBase Integration { get; internal set; }

        internal TargetSiteInfo()
        {
            ProxyCredential = new ProxyCredential();
        }
    }

    /// <summary>
    /// Base for the integration descriptors; IntegrationTypeName is what the Get...TargetSiteInfos
    /// filters compare, and the virtual members return null unless a subclass overrides them.
    /// </summary>
    public abstract class TargetSiteIntegrationInfoBase
    {
        public abstract string IntegrationTypeName { get; }
        public abstract string FriendlyName { get; }

        public virtual Guid? OAuthClientId => null;
        public virtual string RootUrl => null;
        public virtual IAuthServiceIdentifier AuthIdentifier => null;
    }

    public sealed class MSCrmIntegrationInfo : TargetSiteIntegrationInfoBase
    {
        public override string IntegrationTypeName => nameof(MSCrmIntegration);
        public override string FriendlyName => "Microsoft CRM";

        /// <summary>
        /// Null-conditional, so a descriptor whose CrmIdentifier is null reports a null root URL
        /// instead of throwing.
        /// </summary>
        public override string RootUrl => CrmIdentifier?.RootUrl;
        public CrmIdentifier CrmIdentifier { get; internal set; }
        /// <summary>
        /// The CRM identifier doubles as the auth service identifier; it is the same object as
        /// CrmIdentifier.
        /// </summary>
        public override IAuthServiceIdentifier AuthIdentifier => CrmIdentifier;

        internal MSCrmIntegrationInfo(CrmConfiguratorIdentifier crmIdentifier)
        {
            CrmIdentifier = crmIdentifier;
        }
    }

    /// <summary>
    /// Overrides none of the virtual members, so RootUrl, OAuthClientId and AuthIdentifier are
    /// null; NavOAuthParams is set only for AzureAD sites parsed by LoadFromXML.
    /// </summary>
    public sealed class MSNavIntegrationInfo : TargetSiteIntegrationInfoBase
    {
        public override string IntegrationTypeName => nameof(MSNavIntegration);
        public override string FriendlyName => "Microsoft NAV";
        public NavIdentifier NavIdentifier { get; internal set; }
        public NavOAuthParams NavOAuthParams { get; internal set; }

        internal MSNavIntegrationInfo(NavIdentifier navIdentifier)
        {
            NavIdentifier = navIdentifier;
        }
    }
}
