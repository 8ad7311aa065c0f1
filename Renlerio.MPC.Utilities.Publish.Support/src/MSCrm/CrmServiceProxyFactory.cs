// The product's Dynamics CRM connector (Renlerio.MSCrm.Core), kept to what the publisher calls: the
// signed-in user and an entity's metadata, read from the organization's Web API.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Renlerio.Common.Network;
using Renlerio.Core.Network.Security;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MSCrm.Core.Types;

namespace Renlerio.MSCrm.Core
{
    /// <summary> Which parts of an entity's metadata to read. </summary>
    [Flags]
    public enum CrmMetadataItems
    {
        Entity = 1,
        Attributes = 2,
        Relationships = 4
    }

    public static class CrmServiceProxyFactory
    {
        /// <summary> Connects to the organization service; the proxy knows the signed-in user. </summary>
        public static CrmServiceProxy CreateServiceProxy(CrmIdentifier crmId) => new CrmServiceProxy(crmId);

        public static CrmMetadataServiceProxy CreateMetadataServiceProxy(CrmIdentifier crmId) => new CrmMetadataServiceProxy(crmId);
    }

    public class CrmServiceProxy : IDisposable
    {
        private readonly HttpClient _http;

        public CrmServiceProxy(CrmIdentifier crmId)
        {
            var webApiUrl = crmId.GetUrl(IdentifierSvcUrl2.CrmWebApi);
            if (string.IsNullOrEmpty(webApiUrl))
                throw new InvalidOperationException($"CRM version {crmId.GetCrmVersionString()} has no Web API address.");
            var credential = crmId.AuthCredentials as IAuthUserNamePasswordCredential;
            var handler = new HttpClientHandler();
            if (credential == null || credential.IsDefault)
                handler.UseDefaultCredentials = true;
            else
                handler.Credentials = credential.ToNetworkCredential();
            if (crmId.ProxyCredential != null)
                handler.Proxy = NetworkHelper.GetProxyServer((NetworkCredential)crmId.ProxyCredential);
            _http = new HttpClient(handler) { BaseAddress = new Uri(webApiUrl.TrimEnd('/') + "/") };
            _http.DefaultRequestHeaders.Add("Accept", "application/json");
            _http.DefaultRequestHeaders.Add("OData-MaxVersion", "4.0");
            _http.DefaultRequestHeaders.Add("OData-Version", "4.0");
            UserId = (Guid)Get("WhoAmI")["UserId"];
        }

        /// <summary> The CRM user the proxy signed in as (WhoAmI). </summary>
        public Guid UserId { get; }

        /// <summary> GETs <paramref name="relativeUrl"/> from the Web API and reads the JSON reply. </summary>
        protected JObject Get(string relativeUrl)
        {
            using (var response = _http.GetAsync(relativeUrl).GetAwaiter().GetResult())
                return JObject.Parse(response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }

        public void Dispose() => _http.Dispose();
    }

    public class CrmMetadataServiceProxy : CrmServiceProxy
    {
        public CrmMetadataServiceProxy(CrmIdentifier crmId) : base(crmId) { }

        /// <summary> Reads the entity's definition, with its attributes and relationships when asked for. </summary>
        public CrmEntityMetadata GetEntityMetadata(CrmName entityName, CrmMetadataItems items)
        {
            var expand = new[] { items.HasFlag(CrmMetadataItems.Attributes) ? "Attributes($select=LogicalName)" : null,
                items.HasFlag(CrmMetadataItems.Relationships) ? "OneToManyRelationships,ManyToOneRelationships" : null }.Where(x => x != null).ToArray();
            var reply = Get($"EntityDefinitions(LogicalName='{Uri.EscapeDataString((string)entityName)}')?$select=LogicalName"
                + (expand.Length > 0 ? "&$expand=" + string.Join(",", expand) : ""));
            return new CrmEntityMetadata
            {
                LogicalName = (string)reply["LogicalName"],
                Attributes = (reply["Attributes"] as JArray ?? new JArray()).Select(a => new CrmAttributeMetadata { LogicalName = (string)a["LogicalName"] }).ToArray()
            };
        }
    }
}

namespace Renlerio.MSCrm.Core.Types
{
    public class CrmEntityMetadata
    {
        public string LogicalName { get; set; }
        public CrmAttributeMetadata[] Attributes { get; set; }
    }

    public class CrmAttributeMetadata
    {
        public string LogicalName { get; set; }
    }
}
