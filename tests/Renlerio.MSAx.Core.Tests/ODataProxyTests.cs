/*
 * Tests a generated AX 7 OData client built through DynamicProxyBase. BomODataProxy sets up
 * generation. It adds this test assembly as a reference so the generated Resources class can
 * implement IBomClient, limits the client to the ExpBomVersions set, and appends a snippet with
 * the interface methods before compilation. The first test queries and creates records against
 * AxServer loaded with AxMetadata.Csdl, then checks that the proxy was cached. The second test
 * posts JSON straight to a service operation with JsonHttpClient.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using DynamicsAx;
using Microsoft.OData.Client;
using Newtonsoft.Json.Linq;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MPC.Utilities.DynamicServiceProxy.HttpHandling;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// What the generated AX 7 client offers once a definition has added its members.
    /// </summary>
    public interface IBomClient
    {
        /// <summary>
        /// Returns object because the entity type exists only in the generated assembly; the result
        /// is null when no record matches.
        /// </summary>
        object GetBomVersion(string bomId, string company);
        DataServiceResponse CreateBomVersion(object version);
    }

    /// <summary>
    /// An OData proxy over the AX 7 data service, made the way Ax7DynamicODataProxy makes its own:
    /// used entity sets, and a snippet appended to the generated Resources class.
    /// </summary>
    public sealed class BomODataProxy : DynamicProxyBase<IBomClient>
    {
        public BomODataProxy(LoopbackIdentifier identifier) : base(identifier, null, DynamicProxyBindingType.Http)
        {
            // Without this reference the appended snippet could not compile its IBomClient base
            // type.
            _includeAssemblies.Add(Assembly.GetExecutingAssembly().Location);
            _usedEntitySets.Add("ExpBomVersions");
        }

        public override string ProxyIdentifier => "TestBomProxy";
        /// <summary>
        /// This name must match the one passed to GetProxy for the client to be found.
        /// </summary>
        protected override List<string> ClientTypeNames => new List<string> { "ODataClient.Microsoft.Dynamics.DataEntities.Resources" };
        protected override string DynamicProxyAssemblyName => "DynamicAx7";
        protected override string ServiceName => "data";
        protected override DynamicServiceType ServiceType => DynamicServiceType.Odata;
        protected override string ODataAuthorizationHeader => "Bearer test-token";

        /// <summary>
        /// The cast assumes the unit is a snippet unit. GetBomVersion doubles single quotes in
        /// bomId, so "BOM-O'Neil" becomes the literal 'BOM-O''Neil'. CreateBomVersion tracks a new
        /// entity, copies two properties, and posts only the properties that were set.
        /// </summary>
        protected override void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
        {
            ((CodeSnippetCompileUnit)e.CodeCompileUnit).Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                using System.Linq;
                using global::Microsoft.OData.Client;
                public partial class Resources : Renlerio.MSAx.Core.Tests.IBomClient {
                    public object GetBomVersion(string bomId, string company) {
                        return ExpBomVersions.AddQueryOption(""$filter"", string.Format(""BOMId eq '{0}' and dataAreaId eq '{1}'"", bomId.Replace(""'"", ""''""), company)).FirstOrDefault();
                    }
                    public DataServiceResponse CreateBomVersion(object version) {
                        var tracked = new DataServiceCollection<ExpBomVersion>(this);
                        var target = new ExpBomVersion();
                        tracked.Add(target);
                        target.ItemNumber = ((ExpBomVersion)version).ItemNumber;
                        target.ProductConfigurationId = ((ExpBomVersion)version).ProductConfigurationId;
                        return SaveChanges(SaveChangesOptions.PostOnlySetProperties);
                    }
                }
            }";
            // The base call runs after the snippet is appended, so the base handler sees the
            // complete unit.
            base.OnBeforeCodeCompilation(sender, e);
        }
    }

    /// <summary>
    /// A2/A3 on AX 7: a client generated from the service's $metadata reads and creates records
    /// of the AX replacement; A3's activation goes through the JSON service operation.
    /// </summary>
    public class ODataProxyTests
    {
        [Fact]
        public void GeneratedClientFindsAndCreatesRecords()
        {
            using (var server = new AxServer(AxMetadata.Csdl))
            {
                // The apostrophe in the id checks the quote doubling in the generated filter.
                server.Add("ExpBomVersions", new JObject { ["dataAreaId"] = "dat", ["BOMId"] = "BOM-O'Neil", ["ItemNumber"] = "CHAIR", ["IsActive"] = "No", ["ValidFromDate"] = "2024-01-01T00:00:00Z" });
                var proxy = new BomODataProxy(new LoopbackIdentifier(server.BaseUri));

                var client = proxy.GetProxy("ODataClient.Microsoft.Dynamics.DataEntities.Resources");
                var found = new DynamicEntity(client.GetBomVersion("BOM-O'Neil", "dat"));
                Assert.Equal("CHAIR", found.GetValue("ItemNumber"));
                // No match makes FirstOrDefault return null.
                Assert.Null(client.GetBomVersion("BOM-0002", "dat"));

                // The entity type is fetched by name at run time because the test cannot reference
                // the generated assembly when it is compiled.
                var versionType = proxy.DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpBomVersion");
                var draft = new DynamicEntity(Activator.CreateInstance(versionType));
                draft.SetValue("ItemNumber", "TABLE");
                draft.SetValue("ProductConfigurationId", "C-7");
                var response = client.CreateBomVersion(DynamicEntityUtil.CreateObjectFromDynamicEntity(draft, versionType));

                // The single change response carries the tracked entity, updated from the server's
                // reply, so a BOMId the draft never set can be read here.
                var created = new DynamicEntity(((EntityDescriptor)((ChangeOperationResponse)response.Single()).Descriptor).Entity);
                Assert.StartsWith("BOM-", (string)created.GetValue("BOMId"));
                // Index 1 is the record created here, after the one seeded at the start.
                Assert.Equal((string)server.Records("ExpBomVersions")[1]["BOMId"], created.GetValue("BOMId"));
                Assert.Equal("dat", created.GetValue("dataAreaId"));
                Assert.Equal("C-7", (string)server.Records("ExpBomVersions")[1]["ProductConfigurationId"]);
                // The cache is keyed by the identifier, the service name and ProxyIdentifier, so a
                // new identifier with the same root still finds the proxy.
                Assert.True(DynamicProxyBase<IBomClient>.IsProxyCached(new LoopbackIdentifier(server.BaseUri), "data", "TestBomProxy"));
            }
        }

        [Fact]
        public void ActivationThroughTheServiceOperation()
        {
            using (var server = new AxServer(AxMetadata.Csdl))
            {
                // B1 is active and B2 is not, both for the same item, so activating B2 must also
                // switch B1 off.
                server.Add("ExpBomVersions", JObject.Parse("{'dataAreaId':'dat','BOMId':'B1','ItemNumber':'CHAIR','IsActive':'Yes','ValidFromDate':'2024-01-01T00:00:00Z'}"));
                server.Add("ExpBomVersions", JObject.Parse("{'dataAreaId':'dat','BOMId':'B2','ItemNumber':'CHAIR','IsActive':'No','ValidFromDate':'2024-01-01T00:00:00Z'}"));
                var url = server.BaseUri + "api/services/Renlerio/RenlerioServices/activateBOMVersion";

                // Success returns an empty body; the next line shows B1 set to No and B2 to Yes.
                Assert.Equal(string.Empty, JsonHttpClient.Post(url, "{\"itemId\":\"CHAIR\",\"bomId\":\"B2\"}", "Bearer t"));
                Assert.Equal(new[] { "No", "Yes" }, server.Records("ExpBomVersions").Select(r => (string)r["IsActive"]));
                // An unknown BOM id comes back as a response naming it, not as an HTTP failure.
                Assert.Contains("B9", JsonHttpClient.Post(url, "{\"itemId\":\"CHAIR\",\"bomId\":\"B9\"}", "Bearer t"));
                // An unknown operation makes the HTTP call throw WebException; no authorization
                // header is sent here.
                Assert.Throws<WebException>(() => JsonHttpClient.Post(server.BaseUri + "api/services/Renlerio/RenlerioServices/noSuchOperation", "{}", null));
            }
        }
    }
}
