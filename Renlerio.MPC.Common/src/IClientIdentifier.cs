/*
 * Read-only identity of a configuration object as sent to the client, serialized by Json.NET under
 * the property names given in JsonProperty.
 */
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    public interface IClientIdentifier
    {
        [JsonProperty("id")]
        string Id { get; }

        [JsonProperty("clientId")]
        string ClientId { get; }

        [JsonProperty("parentClientId")]
        string ParentClientId { get; }

        [JsonProperty("tabId")]
        string TabId { get; }

        [JsonProperty("type")]
        ConfigObjectType Type { get; }
    }
}
