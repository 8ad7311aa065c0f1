/*
 * Immutable pair of an id and the HasSel flag, written by Json.NET under the keys "id" and
 * "hasSel".
 */
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    public class CategoryBarItem
    {
        public CategoryBarItem(string id, bool hasSel)
        {
            Id = id;
            HasSel = hasSel;
        }

        [JsonProperty("id")]
        public string Id { get; }
        [JsonProperty("hasSel")]
        public bool HasSel { get; }
    }
}
