/*
 * Runs NsServiceProxy against an in-process NetSuite server built from NetSuiteAccountData. The
 * class fixture creates the account, starts the server, points NetSuiteService.DataCenterUrl at it
 * and adds one estimate for the account's only customer; each test then logs in through the
 * fixture. The tests cover login and roles, storing a configuration in a custom record linked to
 * the estimate, loading and saving records, field metadata, item search and paging, manufacturing
 * routing, and web service URLs. All tests share one account, so records one test adds stay
 * visible to the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetSuiteServer;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using Xunit;

namespace Renlerio.NetSuite.Core.Sdk.Tests
{
    /// <summary>
    /// One running NetSuite replacement for the job tests; the proxy's custom record type cache
    /// is process-wide, so every test talks to this one account.
    /// </summary>
    public sealed class NetSuiteFixture : IDisposable
    {
        /// <summary>
        /// DataCenterUrl is static and set before any proxy exists, so every proxy created by the
        /// tests reaches this server.
        /// </summary>
        public NetSuiteFixture()
        {
            Account = NetSuiteAccountData.Create();
            Server = new NetSuiteServer.NetSuiteServer(Account);
            NetSuiteService.DataCenterUrl = Server.DataCenterUrl;
            // Single throws unless the account data holds exactly one customer.
            CustomerId = Account.Records.OfType<Customer>().Single().internalId;
            // One line of two CHAIR-1 with memo "first" and title "Kitchen"; N3 relies on these
            // values and N2 attaches its configuration to this estimate.
            EstimateId = Account.AddRecord(new Estimate { entity = new RecordRef { internalId = CustomerId, type = RecordType.customer, typeSpecified = true },
                tranId = "EST-1", memo = "first", title = "Kitchen", itemList = new EstimateItemList { item = new[] {
                    new EstimateItem { item = new RecordRef { internalId = ItemId("CHAIR-1"), type = RecordType.inventoryItem, typeSpecified = true }, quantity = 2, quantitySpecified = true } } },
                customFieldList = new CustomFieldRef[] { new StringCustomFieldRef { scriptId = "custbody_note", value = "n" } } });
        }

        public NetSuiteAccount Account { get; }
        public NetSuiteServer.NetSuiteServer Server { get; }
        public string CustomerId { get; }
        public string EstimateId { get; }

        public string ItemId(string itemId)
        {
            // Record classes differ, so itemId is read by reflection; records without that
            // property give null and never match, and Single throws unless exactly one record has
            // the id.
            var item = Account.Records.Single(r => itemId.Equals(r.GetType().GetProperty("itemId")?.GetValue(r, null)));
            return (string)item.GetType().GetProperty("internalId").GetValue(item, null);
        }

        /// <summary>
        /// Each call builds a new proxy; SetCredentials logs in, as N1 shows by expecting it to
        /// throw on a wrong password.
        /// </summary>
        public INsServiceProxy Login()
        {
            var proxy = new NsServiceProxy();
            proxy.SetCredentials(new NsServiceCredential(Identifier(), NetSuiteAccountData.Email, NetSuiteAccountData.Password));
            return proxy;
        }

        /// <summary>
        /// The password parameter lets N1 build an identifier that must fail; "3" matches the first
        /// role the login returns.
        /// </summary>
        public static NetSuiteIdentifier Identifier(string password = NetSuiteAccountData.Password) =>
            new NetSuiteIdentifier(NsVersion.Ns2018_2, NetSuiteAccountData.AccountId, NetSuiteAccountData.Email, password, false, false, "3");

        public void Dispose() => Server.Dispose();
    }

    /// <summary>
    /// Jobs N1 to N7 through NsServiceProxy against the NetSuite replacement (the test
    /// configuration sets webServiceAuthType Email).
    /// </summary>
    public class NsServiceProxyTests : IClassFixture<NetSuiteFixture>
    {
        private readonly NetSuiteFixture _ns;

        public NsServiceProxyTests(NetSuiteFixture ns)
        {
            _ns = ns;
        }

        [Fact]
        public void N1_PasswordAndTokenLoginsGiveTheUsersRoles()
        {
            var proxy = _ns.Login();
            // The URL ends in "?c=" followed by the account, matching the pattern N7 checks.
            Assert.Equal(new[] { "3", "1001" }, proxy.GetAvailableUserRoles().Select(r => r.InternalId));
            Assert.StartsWith(_ns.Server.DataCenterUrl + "/services/NetSuitePort_2018_2?c=", proxy.GetNetSuiteUrl());

            // an OAuth credential takes the single sign-on path and fills the credential's roles
            var sso = new NsServiceCredential(NetSuiteFixture.Identifier()) { NsOAuth = new NsOAuth("ck", "cs", "tk", "ts"), SsoEmail = NetSuiteAccountData.Email };
            var ssoProxy = new NsServiceProxy();
            ssoProxy.SetCredentials(sso);
            Assert.Equal(new[] { "Administrator", "Sales" }, sso.SsoRoles.Select(r => r.Name));
            Assert.Contains("ssoLogin", _ns.Account.Calls);

            // A wrong password may fail with any exception type, while an OAuth credential whose
            // fourth value is null is rejected with ApplicationException.
            Assert.ThrowsAny<Exception>(() => new NsServiceProxy().SetCredentials(new NsServiceCredential(NetSuiteFixture.Identifier("wrong"), NetSuiteAccountData.Email, "wrong")));
            var incomplete = new NsServiceCredential(NetSuiteFixture.Identifier()) { NsOAuth = new NsOAuth("ck", "cs", "tk", null) };
            Assert.Throws<ApplicationException>(() => new NsServiceProxy().SetCredentials(incomplete));
        }

        [Fact]
        public void N2_ConfigurationIsCreatedUpdatedAndLinked()
        {
            var proxy = _ns.Login();
            var estimate = new NsRecordRef(NsRecordType.Estimate, _ns.EstimateId);
            // With no configuration linked, GetConfig returns an empty string rather than null.
            Assert.Equal(string.Empty, proxy.GetConfig(estimate));

            // An empty id creates a custom record and returns its id; passing that id back updates
            // the same record, which is why only one CustomRecord exists afterwards.
            var id = proxy.SaveConfig("<config v=\"1\"/>", string.Empty, estimate);
            Assert.False(string.IsNullOrEmpty(id));
            string readId;
            Assert.Equal("<config v=\"1\"/>", proxy.GetConfig(estimate, out readId));
            Assert.Equal(id, readId);

            Assert.Equal(id, proxy.SaveConfig("<config v=\"2\"/>", id, estimate));
            Assert.Equal("<config v=\"2\"/>", proxy.GetConfig(estimate));
            Assert.Single(_ns.Account.Records.OfType<CustomRecord>());

            // Setting or removing the reference only changes the loaded record; it reaches the
            // server on Save, and a fresh Load confirms it.
            var record = proxy.Load(estimate);
            proxy.UpdateConfigReference(record, id);
            proxy.Save(record);
            Assert.Equal(id, proxy.GetConfigInternalId(proxy.Load(estimate)));

            record = proxy.Load(estimate);
            proxy.RemoveConfigReference(record);
            proxy.Save(record);
            Assert.Null(proxy.GetConfigInternalId(proxy.Load(estimate)));
            // An unknown custom record type throws instead of returning null.
            Assert.Throws<ApplicationException>(() => proxy.GetCustomRecordTypeId("customrecord_missing"));
        }

        [Fact]
        public void N3_RecordsMapBothWaysAndOnlyChangesAreSent()
        {
            var proxy = _ns.Login();
            var estimateRef = new NsRecordRef(NsRecordType.Estimate, _ns.EstimateId);
            var record = proxy.Load(estimateRef);
            Assert.Equal("EST-1", record["tranId"].Value);
            Assert.Equal(_ns.CustomerId, ((NsRecordRef)record["entity"].Value).InternalId);
            // Sublists nest as NsObject values keyed by bracketed position, here itemList, then
            // item, then "[0]".
            var lines = (NsObject)((NsObject)record["itemList"].Value)["item"].Value;
            Assert.Equal(2.0, ((NsObject)lines["[0]"].Value)["quantity"].Value);

            // changed on the server after the load: an unchanged field must not be sent back
            ((Estimate)_ns.Account.GetRecord("estimate", _ns.EstimateId)).title = "Changed elsewhere";
            record["memo"].Value = "second";
            proxy.Save(record);
            var stored = (Estimate)_ns.Account.GetRecord("estimate", _ns.EstimateId);
            Assert.Equal("second", stored.memo);
            Assert.Equal("Changed elsewhere", stored.title);

            var order = proxy.CreateRecord(NsRecordType.SalesOrder);
            order["entity"].Value = new NsRecordRef(NsRecordType.Customer, _ns.CustomerId);
            order["memo"].Value = "new order";
            // The line number 7 comes back as the long custom field custcolexp_linenumber; the key
            // "[0]" matches the key under which the line is stored in the item object.
            var line = proxy.CreateLineItem(NsRecordType.SalesOrder, new NsRecordRef(NsRecordType.InventoryItem, _ns.ItemId("LAMP-1")), 7, "7.1", "R-9", "[0]");
            var itemList = new NsObject();
            itemList.Add(new NsProperty(NsPropType.Object, "item", new NsObject(new Dictionary<string, NsProperty> { { "[0]", line } })));
            order["itemList"].Value = itemList;
            var saved = proxy.Save(order);

            var created = (SalesOrder)_ns.Account.GetRecord("salesOrder", saved.InternalId);
            Assert.Equal("new order", created.memo);
            var savedLine = created.itemList.item.Single();
            Assert.Equal(_ns.ItemId("LAMP-1"), savedLine.item.internalId);
            Assert.Equal(7L, savedLine.customFieldList.OfType<LongCustomFieldRef>().Single(f => f.scriptId == "custcolexp_linenumber").value);

            // After Delete the account no longer has the order, so GetRecord returns null.
            proxy.Delete(saved);
            Assert.Null(_ns.Account.GetRecord("salesOrder", saved.InternalId));
        }

        [Fact]
        public void N4_MetadataListsStandardAndCustomFields()
        {
            var proxy = _ns.Login();
            var meta = proxy.GetPropertyMetaData(NsRecordType.SalesOrder);

            // Standard fields carry their type, custbody_region is a select tied to record type
            // "7", and the fields custbodyexp_config, custbody_scan and custcolexp_linenumber are
            // left out of the metadata.
            Assert.Contains(meta.Properties, p => p.Name == "memo" && p.MetaPropType == NsMetaPropType.Standard && p.PropType == NsPropType.String);
            Assert.Contains(meta.Properties, p => p.Name == "entity" && p.PropType == NsPropType.RecordRef);
            var region = meta.Properties.Single(p => p.Name == "custbody_region");
            Assert.Equal(NsPropType.SelectRef, region.PropType);
            Assert.Equal("7", region.SelectRecordTypeId);
            Assert.DoesNotContain(meta.Properties, p => p.Name == "custbodyexp_config" || p.Name == "custbody_scan");
            Assert.Equal(NsPropType.String, meta.LineProperties.Single(p => p.Name == "custcol_color").PropType);
            var size = meta.LineProperties.Single(p => p.Name == "custcol_size");
            Assert.Equal(NsMetaPropType.ItemOption, size.MetaPropType);
            Assert.True(size.IsMandatory);
            Assert.DoesNotContain(meta.LineProperties, p => p.Name == "custcolexp_linenumber");

            // The account has a single custom list, whose values come back in order.
            var list = proxy.GetListReferences().Single();
            Assert.Equal(new[] { "Red", "Blue" }, proxy.GetList(list).Values.Select(v => v.Value));
        }

        [Fact]
        public void N5_ItemsAreSearchedFilteredAndPaged()
        {
            var proxy = _ns.Login();
            // Without filters all five items come back; InternalId is the record type and internal
            // id joined by a bar, a form GetItemsByInternalId accepts again.
            var all = proxy.GetItems();
            Assert.Equal(5, all.Length);
            var chair = all.Single(i => (string)i["ItemId"].Value == "CHAIR-1");
            Assert.Equal("Chair oak", chair["DisplayName"].Value);
            Assert.Equal("inventoryItem|" + _ns.ItemId("CHAIR-1"), chair["InternalId"].Value);
            Assert.Equal("Pine chair", all.Single(i => (string)i["ItemId"].Value == "CHAIR-2")["SalesDescription"].Value);

            Assert.Equal(2, proxy.GetItems(new[] { new NsSearchFilter("displayName", "chair") }).Length);
            Assert.Equal(new[] { "DESK-1" }, proxy.GetItems(new[] { new NsSearchFilter("type", "assemblyItem") }).Select(i => i["ItemId"].Value));
            Assert.Single(proxy.GetItems(new[] { new NsSearchFilter("salesDescription", "oak", true) }));

            // The first call starts the search and returns its id through searchId, and later
            // pages reuse it; five items at two per page give pages of 2, 2 and 1 with no repeats.
            string searchId = null;
            var pages = new List<NsObject[]>();
            for (var page = 1; page <= 3; page++)
                pages.Add(proxy.GetItemsPage(2, page, ref searchId));
            Assert.Equal(new[] { 2, 2, 1 }, pages.Select(p => p.Length));
            Assert.Equal(5, pages.SelectMany(p => p).Select(i => i["ItemId"].Value).Distinct().Count());

            Assert.Equal("CHAIR-1", proxy.GetItemsByInternalId(new[] { (string)chair["InternalId"].Value }).Single()["ItemId"].Value);
            // Unknown item ids such as NOPE are dropped instead of raising an error.
            Assert.Equal(new[] { "LAMP-1" }, proxy.GetItemsByItemId(new[] { "LAMP-1", "NOPE" }).Select(i => i["ItemId"].Value));
            Assert.Equal("CHAIR-1", proxy.GetItemsByExternalId(new[] { "X-CH1" }).Single()["DisplayName"].Value);
            // GetItem returns the record's own field names such as displayName, unlike the ItemId
            // and DisplayName keys of the search results.
            var lamp = proxy.GetItem("LAMP-1");
            Assert.Equal("Lamp", lamp["displayName"].Value);
            Assert.Equal(NsRecordType.InventoryItem, lamp.RecordRef.RecordType);
        }

        [Fact]
        public void N6_RoutingIsAppliedAndRenlerioUsersAreCounted()
        {
            var proxy = _ns.Login();
            var desk = _ns.ItemId("DESK-1");
            // The routing and work order are added straight to the shared account; a name with no
            // routing for the item gives null.
            var routeId = _ns.Account.AddRecord(new ManufacturingRouting { name = "Standard", item = new RecordRef { internalId = desk } });
            var workOrderId = _ns.Account.AddRecord(new WorkOrder { assemblyItem = new RecordRef { internalId = desk } });

            Assert.Equal(routeId, proxy.GetRouteIdByItemInternalIdAndName(desk, "Standard"));
            Assert.Null(proxy.GetRouteIdByItemInternalIdAndName(desk, "Express"));
            proxy.ApplyManufacturingRoutingToWorkOrder(workOrderId, routeId);
            var workOrder = (WorkOrder)_ns.Account.GetRecord("workOrder", workOrderId);
            Assert.Equal(routeId, workOrder.manufacturingRouting.internalId);
            // Applying the routing links it to the work order and also sets isWip.
            Assert.True(workOrder.isWip);

            Assert.Equal(2, proxy.GetRenlerioUserCount());
        }

        [Fact]
        public void N6_RoutingAWorkOrderTheServerRejectsFails()
        {
            var proxy = _ns.Login();
            // An unknown work order id is reported as an ApplicationException whose message says
            // it does not exist.
            var e = Assert.Throws<ApplicationException>(() => proxy.ApplyManufacturingRoutingToWorkOrder("999999", "1"));
            Assert.Contains("does not exist", e.Message);
        }

        [Fact]
        public void N6_RoutingMetadataListsTheRoutingSteps()
        {
            var meta = _ns.Login().GetPropertyMetaData(NsRecordType.ManufacturingRouting);
            Assert.Contains(meta.LineProperties, p => p.Name == "operationName");
        }

        [Fact]
        public void N7_WebServiceUrlFollowsTheVersion()
        {
            // The URL is the data center, then /services/NetSuitePort_ plus the version, then ?c=
            // and the account; an unsupported version returns a message string instead of
            // throwing.
            Assert.Equal("https://dc.example/services/NetSuitePort_2017_2?c=ACME", Globals.GetWebServiceUrlFromVersion(NsVersion.Ns2017_2, "https://dc.example", "ACME"));
            Assert.Equal("https://dc.example/app/common/integration/ssoapplistener.nl", Globals.GetSsoVerifyUrlFromVersion(NsVersion.Ns2013_1, "https://dc.example"));
            Assert.Equal("Version not supported.", Globals.GetWebServiceUrlFromVersion(NsVersion.None, "https://dc.example", "ACME"));
        }
    }
}
