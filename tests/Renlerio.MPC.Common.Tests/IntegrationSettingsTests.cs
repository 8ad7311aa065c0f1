/*
 * Checks that target-site settings for several host systems survive a save to their site file and
 * a load back, and that the identifiers copied from the loaded settings build the expected service
 * URLs. xUnit makes a new instance for each test, so every test gets its own temporary folder: the
 * constructor creates it and Dispose deletes it with everything saved there. Most tests call
 * TargetSiteManager.Save into that folder and then load from the path built with the site's
 * GetFileName. The other tests cover binary serialization of an AX identifier, how CRM default
 * URLs are built, a legacy host that must be connected first, and configurable-entity quantity
 * flags.
 */
using System;
using System.IO;
using System.Text;
using Renlerio.Core.Network.Security;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.ConfigurableEntities;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.MPC.Common.Integration.Salesforce;
using Renlerio.MPC.Common.TargetSite;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class IntegrationSettingsTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format makes the folder name unique for each test instance, so tests
        /// never share or overwrite each other's site files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "d1-sites-" + Guid.NewGuid().ToString("N"));

        public IntegrationSettingsTests() => Directory.CreateDirectory(_folder);

        /// <summary>
        /// The recursive delete also removes the site files the test saved, so nothing is left in
        /// the temp folder.
        /// </summary>
        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public void SalesforceTargetSiteRoundTripsThroughItsFile()
        {
            // Qualified as Integration.TargetSite because, inside this namespace, the bare name
            // TargetSite would resolve to the Renlerio.MPC.Common.TargetSite namespace.
            var site = new Integration.TargetSite("Sales")
            {
                Integration = new SalesforceIntegration { Version = "v52.0", IsSandbox = true, AppId = "app-1", AppSecret = "s3cret", ConfiguratorUrl = "https://cfg.example.com/cpq/" }
            };

            TargetSiteManager.Save(site, _folder);
            // The path is rebuilt from GetFileName, so the test depends on Save writing the file
            // under exactly that name in the given folder.
            var path = Path.Combine(_folder, site.GetFileName());
            var loaded = TargetSiteManager.Load(path);

            var sf = Assert.IsType<SalesforceIntegration>(loaded.Integration);
            Assert.Equal("Sales", loaded.Name);
            Assert.True(loaded.Targets(HostIntegrationType.Salesforce));
            var id = sf.CopySalesforceIdentifier();
            Assert.Equal("v52.0", id.VersionString);
            Assert.Equal("https://cfg.example.com/cpq", id.ConfiguratorRootUrl);
            // A sandbox org signs in at test.salesforce.com unless a login host is given.
            Assert.Equal("https://test.salesforce.com/services/oauth2/token", id.GetTokenUri());
            // A login URL that ends in a slash is joined to "services/oauth2/authorize" without
            // doubling the slash.
            id.LoginUrl = "http://127.0.0.1:9/";
            Assert.Equal("http://127.0.0.1:9/services/oauth2/authorize", id.GetAuthorizeUri());

            // The lightweight reader of the same file sees the connected app.
            var info = Assert.IsType<SalesforceIntegrationInfo>(TargetSiteHelper.LoadFromXML("Sales", File.ReadAllText(path)).Integration);
            // The reader's AppId and IsSandbox match what the full loader saved, so both readers
            // agree on the same element.
            Assert.Equal("app-1", info.AppId);
            Assert.True(info.IsSandbox);
        }

        [Fact]
        public void AxAndNavTargetSitesRoundTripAndAddressTheirServices()
        {
            // The HTTP service URL and the separate net.tcp port are both stored on the AX
            // integration, and both addresses are checked after the load.
            var ax = new Integration.TargetSite("Ax")
            {
                Integration = new MSAxIntegration { Version = MSAxVersion.Ax2012, Url = "https://aos.contoso.local:8101/DynamicsAx/Services", CompanyName = "USMF", NetTcpEndpointPort = 8202 }
            };
            var nav = new Integration.TargetSite("Nav")
            {
                Integration = new MSNavIntegration { Version = "NAV 2018", Url = "http://nav.contoso.local:7047/DynamicsNAV110/ws/CRONUS", ConfiguratorUrl = "https://cfg.contoso.local/cpq" }
            };
            TargetSiteManager.Save(ax, _folder);
            TargetSiteManager.Save(nav, _folder);

            var loadedAx = TargetSiteManager.Load(Path.Combine(_folder, ax.GetFileName()));
            Assert.True(loadedAx.Targets(HostIntegrationType.MSAx));
            var axId = ((MSAxIntegration)loadedAx.Integration).CopyAxIdentifier();
            // One tuple compares the company name and the AX version in a single assertion.
            Assert.Equal(("USMF", MSAxVersion.Ax2012), (axId.Company.Name, axId.AxVersion));
            Assert.Equal("https://aos.contoso.local:8101/DynamicsAx/Services/ExpConfigService", axId.GetWebServiceUrl("ExpConfigService"));
            // The net.tcp URL keeps the host and path of the HTTP URL but swaps the scheme and
            // moves the port from 8101 to NetTcpEndpointPort 8202.
            Assert.Equal("net.tcp://aos.contoso.local:8202/DynamicsAx/Services/ExpConfigService", axId.GetNetTcpServiceUrl("ExpConfigService"));

            // the company from the URL is stored beside the server's root URL
            var loadedNav = (MSNavIntegration)TargetSiteManager.Load(Path.Combine(_folder, nav.GetFileName())).Integration;
            var navId = loadedNav.CopyNavIdentifier();
            // The text "NAV 2018" loads back as the Nav2018 enum value, and CRONUS, the last
            // segment of the saved URL, becomes the company name.
            Assert.Equal(("CRONUS", MSNavVersion.Nav2018), (loadedNav.CompanyName, loadedNav.NavVersion));
            // An object URL is rebuilt as root, company, object type and object name.
            Assert.Equal("http://nav.contoso.local:7047/DynamicsNAV110/ws/CRONUS/Page/SalesOrder", navId.GetWebServiceUrl("SalesOrder", MSNavObjectType.Page));
            // The system service sits directly under the server's ws root, with no company
            // segment.
            Assert.Equal("http://nav.contoso.local:7047/DynamicsNAV110/ws/SystemService", navId.GetSystemWebServiceUrl());
            Assert.Equal(Integration.TargetSite.ValidateResult.Success, loadedNav.Validate());
            loadedNav.ConfiguratorUrl = "cpq";
            // A relative configurator URL such as "cpq" fails validation, while the absolute https
            // URL above passes.
            Assert.Equal(Integration.TargetSite.ValidateResult.InvalidConfiguratorUrl, loadedNav.Validate());
        }

        [Fact]
        public void AxIdentifierSurvivesBinarySerializationWithItsReservedCompany()
        {
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                // Round-trips through BinaryFormatter an identifier whose company is the shared
                // Prompt instance.
                formatter.Serialize(stream, new AxIdentifier(MSAxVersion.Ax2012, "DynamicsAx/Services", "aos", 8101, 8201, false, AxCompanyIdentifier.Prompt, null));
                stream.Position = 0;
                var copy = (AxIdentifier)formatter.Deserialize(stream);
                // Assert.Same shows that deserialization gives back the Prompt instance itself,
                // not an equal copy, and that Clone returns that same instance too.
                Assert.Same(AxCompanyIdentifier.Prompt, copy.Company);
                Assert.Same(AxCompanyIdentifier.Prompt, copy.Company.Clone());
            }
        }

        [Fact]
        public void Ax7TargetSiteKeepsItsOAuthAuthorityThroughItsFile()
        {
            // An Ax7 site keeps its OAuth client id and authority URI in the site file; the
            // authority comes back unchanged, trailing slash included.
            var site = new Integration.TargetSite("Ax7")
            {
                Integration = new MSAxIntegration { Version = MSAxVersion.Ax7, Url = "https://ax.contoso.local/", OAuth_ClientId = "11111111-2222-3333-4444-555555555555", OAuth_AuthUri = "https://login.microsoftonline.com/contoso.example/" }
            };

            TargetSiteManager.Save(site, _folder);
            var loaded = (MSAxIntegration)TargetSiteManager.Load(Path.Combine(_folder, site.GetFileName())).Integration;

            Assert.Equal("https://login.microsoftonline.com/contoso.example/", loaded.OAuth_AuthUri);
            Assert.Equal("11111111-2222-3333-4444-555555555555", loaded.OAuth_ClientId);
        }

        [Fact]
        public void NetSuiteVersionAliasesSerializeUnderTheVersionText()
        {
            // The site is built with the alias v2016_1, yet the file holds the text Ns2016.1 and
            // loads back equal to Ns2016_1, so both names share one value.
            var site = new Integration.TargetSite("Ns") { Integration = new NetSuiteIntegration { Version = NsVersion.v2016_1, Account = "TSTDRV1" } };

            TargetSiteManager.Save(site, _folder);
            var xml = File.ReadAllText(Path.Combine(_folder, site.GetFileName()));
            // LoadFromXML parses the file text directly instead of a path.
            var loaded = (NetSuiteIntegration)TargetSiteManager.LoadFromXML("Ns", xml).Integration;

            Assert.Contains("<version>Ns2016.1</version>", xml);
            Assert.Equal(NsVersion.Ns2016_1, loaded.Version);
            Assert.Equal("TSTDRV1", loaded.CopyNetSuiteIdentifier().Account);
        }

        [Fact]
        public void CrmUrlsCarryTheOrganizationUnlessItIsTheDefault()
        {
            var sales = CrmIdentifier.GetDefaultUrl(MSCrmVersion.Crm90, "http://crm.contoso.local/", IdentifierPathUrl.CrmWeb, new CrmOrganizationIdentifier("Sales"));
            var byDefault = CrmIdentifier.GetDefaultUrl(MSCrmVersion.Crm90, "http://crm.contoso.local/", IdentifierPathUrl.CrmWeb, new CrmOrganizationIdentifier(""));
            var unspecified = CrmIdentifier.GetDefaultUrl(MSCrmVersion.Crm90, "http://crm.contoso.local/", IdentifierPathUrl.CrmWeb, CrmOrganizationIdentifier.Unspecified);

            // A named organization is appended to the root URL in lower case: "Sales" gives
            // "/sales".
            Assert.Equal("http://crm.contoso.local/sales", sales);
            // An empty organization name counts as the default and gives the bare root with its
            // trailing slash removed, while Unspecified gives an empty string.
            Assert.Equal("http://crm.contoso.local", byDefault);
            Assert.Equal(string.Empty, unspecified);
        }

        [Fact]
        public void CrmIdentifierCloneKeepsItsRootUrl()
        {
            // Cloning an identifier that has an OAuth credential must keep its root URL, its need
            // for OAuth and the URLs it builds.
            var id = new CrmConfiguratorIdentifier(MSCrmVersion.Crm90, "https://contoso.crm.dynamics.com", "https://cfg.example.com/cpq",
                new CrmOrganizationIdentifier("contoso"), new AzurePublicClientInteractiveCredential("11111111-2222-3333-4444-555555555555"));

            var clone = id.Clone();

            Assert.Equal("https://contoso.crm.dynamics.com", clone.RootUrl);
            Assert.True(clone.IsOAuthRequired());
            Assert.Equal(id.GetUrl(IdentifierPathUrl.CrmWeb), clone.GetUrl(IdentifierPathUrl.CrmWeb));
        }

        // a host behind the older IWebIntegrator4 interface, which answers only once connected
        private sealed class Host4 : IWebIntegrator4
        {
            /// <summary>
            /// Set only by Connect, so it records whether the integrator connected before it asked
            /// for the configuration.
            /// </summary>
            private bool _connected;
            /// <summary>
            /// The assignment expression also yields true as Connect's result.
            /// </summary>
            public bool Connect(IWebIntegratorConnect connectParameters) => _connected = true;
            public object this[string key] => null;
            public WebIntegratorContext AcquireContext() => new WebIntegratorContext();
            /// <summary>
            /// Answers null before Connect, so the assertion below fails if the integrator loads
            /// first.
            /// </summary>
            public string LoadConfiguration() => _connected ? "<mpcconfiguration />" : null;
            public bool SaveConfiguration(string xmlConfiguration, SaveContext saveContext) => _connected;
            public WebIntegratorExtensionBase Extension => null;
            public void Dispose() { }
        }

        [Fact]
        public void LegacyHostIsConnectedBeforeItsConfigurationLoads()
        {
            // With PerformAcquireContext false, Load must still call Connect itself before
            // LoadConfiguration, or it would get null.
            var result = new LegacyIntegrator(new Host4(), new WebIntegratorExecutionContext()).Load(new LoadParameters { PerformAcquireContext = false });

            Assert.Equal("<mpcconfiguration />", ((FullXmlLoadResult)result).ConfigurationXml);
        }

        [Fact]
        public void ConfigurableEntityQuantityFlagsReadTheirOwnAttributes()
        {
            // The two flags have opposite values, so an entity that read one attribute for both
            // flags would fail one of the asserts.
            var xml = "<configurableEntities><entity integrationType=\"MSCrm\" entityName=\"quote\" supportsNegativeQuantity=\"false\" supportsZeroQuantity=\"true\" /></configurableEntities>";
            var entity = ConfigurableEntityContext.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml))).Entities[0];

            Assert.True(entity.SupportsZeroQuantity);
            Assert.False(entity.SupportsNegativeQuantity);
        }
    }
}
