/*
 * Response of type "propError" reporting a rejected property value, identified by category,
 * property and control ids, with the old value and an optional message.
 */
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    public class PropertyValidationErrorResponse : ConfiguratorResponseBase
    {
        /// <summary>
        /// oldVal is sent as origVal. Any null argument, including the default message, is left out
        /// of the JSON.
        /// </summary>
        public PropertyValidationErrorResponse(string catId, string propId, string controlId, string oldVal, string validationMessage = null)
            : base("propError")
        {
            CatId = catId;
            PropId = propId;
            ControlId = controlId;
            OriginalValue = oldVal;
            ValidationMessage = validationMessage;
        }

        [JsonProperty("catId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CatId { get; set; }

        [JsonProperty("propId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PropId { get; set; }

        [JsonProperty("controlId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ControlId { get; set; }

        [JsonProperty("origVal", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string OriginalValue { get; set; }

        [JsonProperty("validationMsg", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ValidationMessage { get; set; }
    }
}
