using System;
using System.Linq;
using System.Web.Services.Protocols;
using Renlerio.MSNav.Core.WebService;
using Renlerio.Stubs.NavServer;
using Xunit;

namespace Renlerio.MSNav.Core.Tests
{
    /// <summary>011's generated SOAP clients against the NAV replacement on loopback.</summary>
    public sealed class NavWebServiceTests : IDisposable
    {
        private readonly NavServer _nav = new NavServer("DynamicsNAV", "CRONUS International Ltd.", "Second Company");

        public void Dispose() => _nav.Dispose();

        private RenlerioIntegrationService integration(string company = null) =>
            new RenlerioIntegrationService { Url = _nav.CompanyUrl(company) + "/Codeunit/RenlerioIntegrationService" };

        private RenlerioUiSetup_Service uiSetup() => new RenlerioUiSetup_Service { Url = _nav.CompanyUrl() + "/Page/RenlerioUiSetup" };

        private static RenlerioUiSetup button(ObjectType type, int objectId, int buttonId, bool enabled) => new RenlerioUiSetup
        {
            ObjectType = type, ObjectTypeSpecified = true, ObjectID = objectId, ObjectIDSpecified = true,
            ButtonID = buttonId, ButtonIDSpecified = true, IsUIEnabled = enabled, IsUIEnabledSpecified = true
        };

        [Fact] // V3: configurations through the integration codeunit, per company
        public void Integration_configurations_save_read_copy_delete()
        {
            using (var svc = integration())
            {
                svc.SaveConfig(1, "SO00001", "<Configuration Id=\"1\"/>");
                var xml = "";
                svc.ReadConfig(1, "SO00001", ref xml);
                Assert.Equal("<Configuration Id=\"1\"/>", xml);

                Assert.True(svc.CopyConfiguration(1, "SO00001", 2, "SQ00001"));
                Assert.False(svc.CopyConfiguration(1, "MISSING", 2, "SQ00002"));
                Assert.True(svc.UpdateDocType(2, "SQ00001", 1, "SO00002"));
                Assert.True(svc.DeleteConfig(1, "SO00001"));
                Assert.False(svc.DeleteConfig(1, "SO00001"));
                xml = "";
                svc.ReadConfig(1, "SO00002", ref xml);
                Assert.Equal("<Configuration Id=\"1\"/>", xml);
            }
            using (var other = integration("Second Company"))
            {
                var xml = "";
                other.ReadConfig(1, "SO00002", ref xml);
                Assert.Equal("", xml);
            }
        }

        [Fact] // V3: settings, who am I, users and licence
        public void Integration_settings_users_and_licence()
        {
            _nav.Users["ANNA"] = new[] { "SUPER" };
            _nav.Users["BEN"] = new[] { "RENLERIO-USER" };
            _nav.LicensedUsers = 3;
            using (var svc = integration())
            {
                var value = "";
                Assert.False(svc.TryReadSetting("CompressConfigurations", ref value));
                svc.SaveSetting("CompressConfigurations", "true");
                Assert.True(svc.TryReadSetting("CompressConfigurations", ref value));
                Assert.Equal("true", value);
                Assert.True(svc.DeleteSetting("CompressConfigurations"));
                value = "x";
                svc.ReadSetting("CompressConfigurations", ref value);
                Assert.Equal("", value);

                string company = "", user = "";
                svc.WhoAmI(ref company, ref user);
                Assert.Equal("CRONUS International Ltd.", company);
                Assert.Equal(_nav.DefaultUserId, user);

                Assert.Equal(3, svc.GetNavLicenseCount());
                Assert.Equal(2, svc.CountNavUsers());
                Assert.Equal(1, svc.CountRoleMembers("SUPER"));
                Assert.True(svc.CheckRoleMember("ben", "renlerio-user"));
                Assert.False(svc.CheckRoleMember("ANNA", "RENLERIO-USER"));
                Assert.Equal("EXP8.31", svc.GetExtensionVersion());
            }
        }

        [Fact] // V3: a codeunit error comes back as a SOAP fault
        public void Integration_recalculating_a_missing_production_order_faults()
        {
            using (var svc = integration())
            {
                var ex = Assert.Throws<SoapException>(() => svc.RecalculateProdOrder(3, "RPO99999", new DateTime(2026, 1, 31)));
                Assert.Contains("RPO99999", ex.Message);
                Assert.False(svc.CreateReservation("SO00001", 10000, 3, "RPO99999", 10000));
            }
        }

        [Fact] // V4 and V1: page create, read, filtered read, update with NAV's concurrency key, delete
        public void UiSetup_page_crud()
        {
            using (var svc = uiSetup())
            {
                var first = button(ObjectType.Page, 42, 1, true);
                svc.Create(ref first);
                Assert.False(string.IsNullOrEmpty(first.Key));
                var second = button(ObjectType.Page, 42, 2, false);
                svc.Create(ref second);
                var report = button(ObjectType.Report, 7, 1, true);
                svc.Create(ref report);

                Assert.Equal(3, svc.ReadMultiple(null, null, 0).Length);
                var onPage = svc.ReadMultiple(new[] { new RenlerioUiSetup_Filter { Field = RenlerioUiSetup_Fields.ObjectID, Criteria = "40..50" },
                                                      new RenlerioUiSetup_Filter { Field = RenlerioUiSetup_Fields.ButtonID, Criteria = "1|3" } }, null, 0);
                Assert.Equal(42, onPage.Single().ObjectID);
                var page = svc.ReadMultiple(null, null, 2);
                Assert.Single(svc.ReadMultiple(null, page.Last().Key, 2));

                var stale = svc.Read("Page", 42, 2);
                var change = svc.Read("Page", 42, 2);
                change.IsUIEnabled = true;
                svc.Update(ref change);
                Assert.True(svc.Read("Page", 42, 2).IsUIEnabled);
                Assert.Throws<SoapException>(() => svc.Update(ref stale));
                Assert.True(svc.IsUpdated(stale.Key));

                Assert.True(svc.Delete(change.Key));
                Assert.Null(svc.Read("Page", 42, 2));
                var duplicate = button(ObjectType.Report, 7, 1, false);
                Assert.Throws<SoapException>(() => svc.Create(ref duplicate));
            }
        }
    }
}
