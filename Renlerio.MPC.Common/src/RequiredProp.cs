/*
 * Pairs a Selection with a UserProperty but hides both from Json.NET. Only the control and engine
 * ids and values derived from them are serialized: the category client id, the property label and
 * a message id.
 */
using Renlerio.MPC.Common.StateManagement;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    public class RequiredProp
    {
        public RequiredProp(Selection sel, UserProperty prop, string propControlId, string engineId)
        {
            Selection = sel;
            Property = prop;
            PropControlId = propControlId;
            EngineId = engineId;
        }

        [JsonIgnore]
        public Selection       Selection       { get; }
        [JsonIgnore]
        public UserProperty    Property        { get; }

        [JsonProperty("catId")]
        public string CatId       => Selection.Category.ClientId;
        [JsonProperty("propControlId")]
        public string PropControlId     { get; }
        [JsonProperty("propLabel")]
        public string PropLabel         => Property.Label;
        [JsonProperty("msgId")]
        public string MessageId         => (PropertyDataType.Number == Property.DataType) ? "GEN_MSG_REQZERO" : "GEN_MSG_REQBLANK";
        [JsonProperty("engineId")]
        public string EngineId          { get; }
    }
}
