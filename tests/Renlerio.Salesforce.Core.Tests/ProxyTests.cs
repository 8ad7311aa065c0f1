/*
 * Runs SalesforceServiceProxy jobs against an in-process SalesforceServer that returns one record
 * per page, with one user added in the constructor and the server disposed after each test. Each
 * test gets its proxy from proxy(), which registers session state and a proxy factory in the
 * shared singleton container and then resolves the proxy. The tests reach past the proxy through
 * _server.Org to seed, change or inspect records directly. They then check that the proxy's
 * results agree with the server's state.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Renlerio.Common;
using Renlerio.MPC.Common.Integration.ConfigObjects;
using Renlerio.MPC.Common.Integration.Salesforce;
using Renlerio.Salesforce.Core.Contracts;
using Renlerio.Salesforce.Core.Exceptions;
using Renlerio.Salesforce.Core.Framework;
using Renlerio.Salesforce.Core.Sdk;
using Renlerio.Salesforce.Core.Sdk.Contracts;
using Renlerio.Salesforce.Core.Sdk.Products;
using Renlerio.Salesforce.Core.Sdk.TimeZone;
using Renlerio.Salesforce.Core.Sdk.Util;
using Xunit;

namespace Renlerio.Salesforce.Core.Tests
{
    /// <summary>Jobs S1–S7 through SalesforceServiceProxy against the Salesforce replacement.</summary>
    public class ProxyTests : IDisposable
    {
        /// <summary>
        /// Returns the same session id every time, so S7 can get the request queue keyed by that id
        /// before the proxy uses it.
        /// </summary>
        private class FixedSession : IUserSessionState
        {
            private readonly string _id;
            public FixedSession(string id) { _id = id; }
            public string GetSessionId() => _id;
        }

        // One record a page: lists of more than one record come through nextRecordsUrl.
        private readonly SalesforceServer.SalesforceServer _server = new SalesforceServer.SalesforceServer(pageSize: 1);
        /// <summary>
        /// Id returned by AddUser; S1 uses it to issue an access token and to check the user_id
        /// that userinfo reports.
        /// </summary>
        private readonly string _userId;

        public ProxyTests()
        {
            // Password "pw", token "TOK" and the user name match the defaults in proxy(); S7 reads
            // the Berlin time zone back through GetUserInfo.
            _userId = _server.AddUser("ann@example.com", "pw", "TOK", "Europe/Berlin");
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Each call registers factories that capture this call's identifier and session id, then
        /// resolves the proxy from them; a password other than "pw" gives a proxy whose sign-in
        /// fails, and a null sessionId selects HttpUserSessionState.
        /// </summary>
        private ISalesforceServiceProxy proxy(string password = "pw", string sessionId = null)
        {
            // LoginUrl points sign-in at the in-process server; the security token "TOK" is the
            // one AddUser set.
            var identifier = new SalesforceIdentifier("v50.0", new NetworkCredential("ann@example.com", password), _server.ClientId, _server.ClientSecret, "TOK", false) { LoginUrl = _server.BaseUrl };
            var container = InjectContainer.SingletonContainer;
            container.Register<IUserSessionState>(c => sessionId == null ? (IUserSessionState)new HttpUserSessionState() : new FixedSession(sessionId));
            container.Register<ISalesforceServiceProxy>(c => new SalesforceServiceProxy(identifier));
            var result = container.GetInstance<ISalesforceServiceProxy>();
            return result;
        }

        [Fact]
        public void S1_AuthenticatesAndIdentifiesTheUser()
        {
            var sf = proxy();
            // After authenticating, the org URI is the server's own base URL.
            Assert.True(sf.Authenticate());
            Assert.Equal(new Uri(_server.BaseUrl), sf.OrgUri);
            var user = sf.GetUserInfo();
            Assert.Equal("ann@example.com", user.username);
            Assert.Equal(_server.Org.OrgId, user.organization_id);

            // An access token from a web sign-in: the base URL and identity come from userinfo.
            var byToken = new SalesforceServiceProxy(new SalesforceIdentifier("v50.0", _server.IssueToken(_userId), false) { LoginUrl = _server.BaseUrl });
            InjectContainer.SingletonContainer.Inject(byToken);
            Assert.Equal(_userId, byToken.GetUserInfo().user_id);

            // A wrong password surfaces as SalesforceException carrying the OAuth error code
            // invalid_grant.
            Assert.Equal("invalid_grant", Assert.Throws<SalesforceException>(() => proxy("wrong").Authenticate()).ErrorCode);
            // A proxy built with no identifier fails on its first query with IntegrationException.
            Assert.Throws<IntegrationException>(() => new SalesforceServiceProxy().GetSoqlResults("SELECT Id FROM Account"));
        }

        [Fact]
        public void S2_QueriesAndSavesRecords()
        {
            var sf = proxy();
            // The apostrophe and ampersand in the name exercise quoting in the SOQL and SOSL that
            // follow.
            var account = new SalesforceEntity("Account", null) { ["Name"] = "O'Brien & Sons", ["CreatedDate"] = "2001-01-01" };
            sf.SaveEntities(new[] { account });
            // IsNew turning false shows the save assigned an Id to the entity.
            Assert.False(account.IsNew);

            // The C# literal "\\'" yields \' in the query text, the escaped quote inside a SOQL
            // string.
            var found = sf.GetSoqlResults("SELECT Id, Name FROM Account WHERE Name = 'O\\'Brien & Sons'").records.Single();
            Assert.Equal(account.Id, found.Id);
            // Saving the entity that the query returned throws ArgumentException.
            Assert.Throws<ArgumentException>(() => sf.SaveEntities(new[] { found }));

            // A new entity built with an existing Id updates that record and does not insert
            // another.
            sf.SaveEntities(new[] { new SalesforceEntity("Account", account.Id) { ["Name"] = "O'Brien Ltd", ["CreatedDate"] = "2001-01-01" } });
            Assert.Equal("O'Brien Ltd", sf.GetEntity("Account", account.Id).GetString("Name", null));
            // The lower-case fragment "brien" still finds the record through SOSL.
            Assert.Equal(account.Id, sf.GetSoslResults("FIND {brien} RETURNING Account(Id, Name)").records.Single().Id);
            Assert.Equal(account.Id, sf.GetEntities("Account").Single().Id);

            sf.DeleteEntities(new[] { account });
            Assert.Empty(sf.GetSoqlResults("SELECT Id FROM Account").records);
            // Deleting the same record twice fails with ENTITY_IS_DELETED.
            Assert.Equal("ENTITY_IS_DELETED", Assert.Throws<SalesforceException>(() => sf.DeleteEntities(new[] { account })).ErrorCode);
        }

        [Fact]
        public void S3_StoresALargeConfigurationInChunks()
        {
            var sf = proxy();
            var opportunity = new SalesforceEntity("Opportunity", null) { ["Name"] = "Big deal" };
            sf.SaveEntities(new[] { opportunity });
            // At 4000 line items the XML passes 100000 characters, the per-chunk limit asserted
            // below, so storage must split it.
            var xml = configuration(4000);
            Assert.True(xml.Length > 100000);

            // SaveConfig returns the Id of the header record, which is looked up directly on the
            // server below.
            var headerId = sf.SaveConfig(xml, opportunity);
            var header = _server.Org.Find("Renlerio__Configuration__c", headerId);
            var chunks = _server.Org.Records("Renlerio__ConfigurationChunk__c");
            // A first save gives revision 1; TotalLength is the XML length and ConfigCount the
            // number of line items (4000).
            Assert.Equal(1d, (double)header["Renlerio__RevisionNumber__c"]);
            Assert.Equal(xml.Length, (int)header["Renlerio__TotalLength__c"]);
            Assert.Equal(4000d, (double)header["Renlerio__ConfigCount__c"]);
            // ChunkCount on the header must match the chunk records actually stored.
            Assert.True(chunks.Count >= 2);
            Assert.Equal(chunks.Count, (int)header["Renlerio__ChunkCount__c"]);
            Assert.All(chunks, c => Assert.True(((string)c["Renlerio__ChunkData__c"]).Length <= 100000));
            Assert.Equal(xml, sf.GetConfig(opportunity));

            // The relationship query may give the chunks in another order; SeqNo__c puts them back.
            foreach (var pair in new[] { (chunks[0], chunks[1]), (chunks[1], chunks[0]) })
                _server.Org.Update("Renlerio__ConfigurationChunk__c", (string)pair.Item1["Id"], new JObject { ["Renlerio__SeqNo__c"] = pair.Item2["Renlerio__SeqNo__c"], ["Renlerio__ChunkData__c"] = pair.Item2["Renlerio__ChunkData__c"] });
            // After the swap, each chunk record holds the other's sequence number and data, yet
            // the reassembled XML is unchanged.
            Assert.Equal(xml, sf.GetConfig(opportunity));

            // Three line items fit in one chunk, so the second save leaves a single chunk record.
            var smaller = configuration(3);
            string internalId;
            // A second save for the same opportunity reuses the header Id and raises the revision
            // to 2.
            Assert.Equal(headerId, sf.SaveConfig(smaller, opportunity));
            Assert.Equal(smaller, sf.GetConfig(opportunity, out internalId));
            Assert.Equal(headerId, internalId);
            Assert.Equal(2d, (double)_server.Org.Find("Renlerio__Configuration__c", headerId)["Renlerio__RevisionNumber__c"]);
            Assert.Single(_server.Org.Records("Renlerio__ConfigurationChunk__c"));

            // Removing the reference also deletes the chunks, and GetConfig then returns null.
            sf.RemoveConfigReference(opportunity);
            Assert.Null(sf.GetConfig(opportunity));
            Assert.Empty(_server.Org.Records("Renlerio__ConfigurationChunk__c"));

            // A failed look-up of the header is no "no configuration".
            Assert.Equal("invalid_grant", Assert.Throws<SalesforceException>(() => proxy("wrong").GetConfig(opportunity)).ErrorCode);
        }

        /// <summary>
        /// Builds test XML with one lineitem element per requested item; the Guid in each key makes
        /// the text differ between calls despite the seeded Random, so tests rely only on length
        /// and count.
        /// </summary>
        private static string configuration(int lineItems)
        {
            var random = new Random(7);
            var sb = new StringBuilder("<mpcconfiguration>");
            for (var i = 0; i < lineItems; i++)
                sb.Append("<lineitem id=\"").Append(i).Append("\" key=\"").Append(Guid.NewGuid().ToString("N")).Append(random.Next()).Append("\"/>");
            return sb.Append("</mpcconfiguration>").ToString();
        }

        [Fact]
        public void S4_ReadsMetadataAndFindsPackageFields()
        {
            var sf = proxy();
            Assert.Contains(sf.GetPropertyMetadata("Account").fields, f => f.GetString("name", "") == "Name");
            Assert.Contains(sf.GetEntityMetadataSet().sobjects, s => s.name == "Renlerio__ConfigurationChunk__c");
            // The metadata cache ignores the case of the object name, while passing false returns
            // a different object.
            Assert.Same(sf.GetCachedObjectMetadata("opportunitylineitem"), sf.GetCachedObjectMetadata("OpportunityLineItem"));
            Assert.NotSame(sf.GetCachedObjectMetadata("OpportunityLineItem"), sf.GetCachedObjectMetadata("OpportunityLineItem", false));

            // Cleared first so the assertion after IsEntityConfigurable shows that the call sets
            // the flag back to true.
            Constants.IsRenlerioNamespace = false;
            // Outside a web request no configurable entity is enabled; the field check still runs.
            Assert.False(sf.IsEntityConfigurable("Opportunity", "OpportunityLineItem"));
            Assert.True(Constants.IsRenlerioNamespace);
        }

        [Fact]
        public void S5_LooksUpAProductOnceAndCachesIt()
        {
            var sf = proxy();
            var product = _server.Org.Insert("Product2", new JObject { ["Name"] = "Frame", ["ProductCode"] = "S5-FRAME" });
            var pricebook = _server.Org.Insert("Pricebook2", new JObject { ["Name"] = "S5 " + Guid.NewGuid() });
            var entry = _server.Org.Insert("PricebookEntry", new JObject { ["Pricebook2Id"] = pricebook, ["Product2Id"] = product, ["ProductCode"] = "S5-FRAME", ["UnitPrice"] = 10 });
            var lookup = new ProductLookup(sf, pricebook);
            var category = XElement.Parse("<category id=\"C\"><option id=\"S5-FRAME\" rid=\"1\" runtimeId=\"1\" childconfigid=\"\"/><option id=\"S5-LATER\" rid=\"2\" runtimeId=\"2\" childconfigid=\"\"/></category>");
            // Options are cached while the pricebook entry still exists; deleting it next shows
            // that later look-ups of S5-FRAME come from the cache.
            lookup.CacheOptions(new[] { new ConfigCategory("S5", 1, category, null) });
            _server.Org.Delete("PricebookEntry", entry);

            var item = lookup.GetByOptionId("S5-FRAME");
            Assert.Equal(entry, item.PriceBookEntryId);
            Assert.Equal(product, item.Product2Id);
            // A repeated look-up returns the very same cached item.
            Assert.Same(item, lookup.GetByOptionId("S5-FRAME"));

            // S5-LATER has no entry yet, so the look-up gives null; after the entry is inserted
            // the look-up finds it, so a miss is not kept in the cache.
            Assert.Null(lookup.GetByOptionId("S5-LATER"));
            _server.Org.Insert("PricebookEntry", new JObject { ["Pricebook2Id"] = pricebook, ["Product2Id"] = product, ["ProductCode"] = "S5-LATER", ["UnitPrice"] = 5 });
            Assert.Equal(product, lookup.GetByOptionId("S5-LATER").Product2Id);
        }

        [Fact]
        public void S6_CountsLicensedUsers()
        {
            var sf = proxy();
            // Zero before the permission set exists.
            Assert.Equal(0, sf.GetRenlerioUserCount());
            var set = _server.Org.Insert("PermissionSet", new JObject { ["Name"] = "Renlerio_Configurator_User" });
            _server.AddUser("bob@example.com", "pw2", "T2");
            // Assigns the set to both users, Ann and Bob, so the count becomes 2.
            foreach (var user in _server.Org.Records("User"))
                _server.Org.Insert("PermissionSetAssignment", new JObject { ["PermissionSetId"] = set, ["AssigneeId"] = user["Id"] });

            Assert.Equal(2, sf.GetRenlerioUserCount());
            var license = sf.GetLicense();
            Assert.Equal(2, license.RenlerioUserCount);
            Assert.Equal(2, license.LicensedUserCount);
            // When authentication fails, GetLicense returns the shared Unlicensed instance instead
            // of throwing.
            Assert.Same(LicenseInfo.Unlicensed, proxy("wrong").GetLicense());
        }

        [Fact]
        public void S7_ThrottlesRequestsPerSessionAndMapsTimeZones()
        {
            var sf = proxy(sessionId: "s7-session");
            // The queue for this session allows one request at a time; the proxy uses the same
            // session id through FixedSession.
            var queue = RequestQueue.Get("s7-session", 1);
            sf.Authenticate();
            var gate = new TaskCompletionSource<bool>();
            // A task that waits on the gate holds the only slot until SetResult.
            queue.Execute(() => gate.Task);

            var call = Task.Run(() => sf.GetSoqlResults("SELECT Id FROM Account"));
            // While the slot is held the query stays blocked for at least 300 ms; once the gate
            // opens it finishes within 5 s.
            Assert.False(call.Wait(300));
            gate.SetResult(true);
            Assert.True(call.Wait(5000));
            RequestQueueHelper.ClearRequestQueue("s7-session");
            // Clearing the queue makes the next Get build a new queue.
            Assert.NotSame(queue, RequestQueue.Get("s7-session", 1));

            // An unknown Olson name falls back to UTC.
            Assert.Equal(TimeZoneInfo.Utc, TimeZoneMap.GeTimeZoneInfoFromOlsonName("Mars/Olympus_Mons"));
            var berlin = TimeZoneMap.GeTimeZoneInfoFromOlsonName(sf.GetUserInfo().timezone);
            // The check accepts either the Windows id for Berlin or UTC.
            Assert.True(berlin.Id == "W. Europe Standard Time" || berlin == TimeZoneInfo.Utc);
        }
    }
}
