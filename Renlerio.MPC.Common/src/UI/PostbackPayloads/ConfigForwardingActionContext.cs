/*
 * Tells a forwarding postback whether it concerns an item or an item selection; Json.NET writes
 * and reads it as text, and Invalid keeps its own name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.UI.PostbackPayloads
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ConfigForwardingActionContext
    {
        Invalid = 0,
        [EnumMember(Value = "item")]
        Item,
        [EnumMember(Value = "itemSelection")]
        ItemSelection
    }
}
