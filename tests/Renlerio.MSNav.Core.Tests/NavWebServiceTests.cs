/*
 * Runs the integration-codeunit and UI-setup proxies over SOAP against an in-process NAV server
 * holding two companies. The server is created for each test and disposed by Dispose. Each test
 * makes a NavContext from the server's company URL, opens a proxy and asserts on what the calls
 * return. Several calls report failure by returning false; a throwOnError flag, or a server that
 * has gone away, turns some of them into exceptions.
 */
using System;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.RenlerioServiceProxies;
using Renlerio.MSNav.Core.WebService;
using Renlerio.Stubs.NavServer;
using Xunit;

namespace Renlerio.MSNav.Core.Tests
{
    /// <summary>011's integration-codeunit and UI-setup proxies against the NAV replacement on loopback.</summary>
    public sealed class NavWebServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own server and seeded
        /// users or stored settings do not carry over.
        /// </summary>
        private readonly NavServer _nav = new NavServer("DynamicsNAV", "CRONUS International Ltd.", "Second Company");

        public void Dispose() => _nav.Dispose();

        // As a NAV target site is set up: the identifier from the company's URL as NAV writes it (".../WS/{company}").
        private NavContext context(string company = null) => new NavContext(NavIdentifier.FromURL(MSNavVersion.BCv14, _nav.CompanyUrl(company)));

        /// <summary>
        /// Buttons differ only by ButtonID on the same page object 42. Each *Specified flag is set
        /// so the SOAP serializer sends the matching value.
        /// </summary>
        private static RenlerioUiSetup button(int buttonId, bool enabled) => new RenlerioUiSetup
        {
            ObjectType = ObjectType.Page, ObjectTypeSpecified = true, ObjectID = 42, ObjectIDSpecified = true,
            ButtonID = buttonId, ButtonIDSpecified = true, IsUIEnabled = enabled, IsUIEnabledSpecified = true
        };

        [Fact] // NAV URLs with an upper-case "/WS/", on premises (the replacement's) and online
        public void Identifier_from_an_upper_case_WS_url_addresses_its_company()
        {
            // The company named in the URL decides which company the service answers for.
            using (var svc = new IntegrationServiceProxy(context("Second Company")))
            {
                Assert.Equal("Second Company", svc.WhoAmI().CompanyName);
            }
            // An online URL given with "/WS/" is rebuilt with a lower-case "/ws/".
            var online = NavIdentifier.FromURL(MSNavVersion.BCv14, NavIdentifier.OnlineServerPrefix + "/v2.0/tenant/Production/WS/CRONUS");
            Assert.Equal(NavIdentifier.OnlineServerPrefix + "/v2.0/tenant/Production/ws/CRONUS", online.GetRootCompanyWebServiceUrl());
        }

        [Fact] // V3: a configuration stored compressed and read back; one too short to gain is stored as it is
        public void Integration_configuration_compressed_round_trip()
        {
            // Forty copies of the same element make the XML compress well, so the stored form
            // differs from the input.
            var xml = "<Configuration Id=\"1\">" + string.Concat(Enumerable.Repeat("<Option Cat=\"COLOR\" Value=\"RED\"/>", 40)) + "</Configuration>";
            using (var svc = new IntegrationServiceProxy(context()))
            {
                Assert.True(svc.SaveConfigurationXml(MSNavEntityType.SalesOrder, "SO00001", xml, compressConfigurations: true));
                var stored = svc.LoadConfigurationXml(MSNavEntityType.SalesOrder, "SO00001");
                Assert.NotEqual(xml, stored);
                // The stored value is base64 of the compressed XML, and decompressing it restores
                // the input exactly.
                Assert.True(CompressionUtil.DecompressFromBase64(stored, out var read));
                Assert.Equal(xml, read);

                // This XML is too short to gain from compression, so it is stored and read back
                // unchanged.
                Assert.True(svc.SaveConfigurationXml(MSNavEntityType.SalesQuote, "SQ00001", "<C/>", compressConfigurations: true));
                Assert.Equal("<C/>", svc.LoadConfigurationXml(MSNavEntityType.SalesQuote, "SQ00001"));
                Assert.True(svc.DeleteConfiguration(MSNavEntityType.SalesOrder, "SO00001"));
                // After deletion a load gives null.
                Assert.Null(svc.LoadConfigurationXml(MSNavEntityType.SalesOrder, "SO00001"));
            }
        }

        [Fact] // V3: settings, who am I, users and licence
        public void Integration_settings_users_and_licence()
        {
            // Two users with one role each, and a licence count of 3 that differs from the user
            // count of 2.
            _nav.Users["ANNA"] = new[] { "SUPER" };
            _nav.Users["BEN"] = new[] { "RENLERIO-USER" };
            _nav.LicensedUsers = 3;
            using (var svc = new IntegrationServiceProxy(context()))
            {
                // A missing setting makes TryReadSetting false; after deletion, ReadSetting gives
                // an empty string rather than null.
                Assert.False(svc.TryReadSetting("CompressConfigurations", out _));
                Assert.True(svc.SaveSetting("CompressConfigurations", "true"));
                Assert.True(svc.TryReadSetting("CompressConfigurations", out var value));
                Assert.Equal("true", value);
                Assert.True(svc.DeleteSetting("CompressConfigurations"));
                Assert.Equal("", svc.ReadSetting("CompressConfigurations"));

                var me = svc.WhoAmI();
                Assert.Equal("CRONUS International Ltd.", me.CompanyName);
                // With no company in the URL, WhoAmI answers for the first company and the
                // server's default user.
                Assert.Equal(_nav.DefaultUserId, me.UserId);
                Assert.Equal(3, svc.GetNavLicenseCount());
                Assert.Equal(2, svc.GetNavUserCount());
                Assert.Equal(1, svc.GetRoleMemberCount("SUPER"));
                // Role checks ignore case in both the user id and the role name.
                Assert.True(svc.CheckRoleMember("ben", "renlerio-user"));
                Assert.False(svc.CheckRoleMember("ANNA", "RENLERIO-USER"));
                Assert.Equal("EXP8.31", svc.GetExtensionVersion());
            }
        }

        [Fact] // V3: with the server gone, a configuration read fails rather than reading as absent, and TryReadSetting answers false
        public void Integration_reads_when_the_server_is_unreachable()
        {
            using (var svc = new IntegrationServiceProxy(context()))
            {
                // Disposing the server while the proxy is open makes every later call fail to
                // connect.
                _nav.Dispose();
                // A failed load throws, so an outage is not mistaken for a missing configuration.
                Assert.ThrowsAny<Exception>(() => svc.LoadConfigurationXml(MSNavEntityType.SalesOrder, "SO00001"));
                // TryReadSetting absorbs the failure, returning false and setting the out value to
                // an empty string.
                Assert.False(svc.TryReadSetting("CompressConfigurations", out var value));
                Assert.Equal("", value);
            }
        }

        [Fact] // V3: a codeunit error (a missing production order) comes back from the proxy as false
        public void Integration_codeunit_errors_come_back_as_false()
        {
            using (var svc = new IntegrationServiceProxy(context()))
            {
                // Production order RPO99999 does not exist, so both calls return false.
                Assert.False(svc.RecalculateProdOrder(WebService_ProdOrderStatus.Released, "RPO99999", new DateTime(2026, 1, 31)));
                Assert.False(svc.CreateReservation("SO00001", 10000, WebService_ProdOrderStatus.Released, "RPO99999", 10000));
            }
        }

        [Fact] // V4: button states created, listed and updated; a repeated button and a stale update are refused
        public void UiSetup_button_states()
        {
            using (var ui = new UISetupServiceProxy(context()))
            {
                Assert.True(ui.CreateButtonState(button(1, true)));
                Assert.True(ui.CreateButtonState(button(2, false)));
                // A second button 1 is refused: with throwOnError false the call returns false,
                // and by default it throws.
                Assert.False(ui.CreateButtonState(button(1, false), throwOnError: false));
                Assert.Throws<Exception>(() => ui.CreateButtonState(button(1, false)));

                // Edits the record as read back from the server; sending the same object again
                // afterwards is refused as stale.
                var off = ui.GetButtonStates().Single(b => b.ButtonID == 2);
                off.IsUIEnabled = true;
                Assert.True(ui.UpdateButtonState(off));
                Assert.Equal(new[] { true, true }, ui.GetButtonStates().Select(b => b.IsUIEnabled));
                Assert.False(ui.UpdateButtonState(off, throwOnError: false));
            }
        }
    }
}
