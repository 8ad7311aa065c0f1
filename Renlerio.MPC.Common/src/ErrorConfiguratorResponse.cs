/*
 * Error response of type "error" carrying an optional code and description, each omitted from the
 * JSON when null.
 */
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    public class ErrorConfiguratorResponse : ConfiguratorResponseBase
    {
        #region Construction
        public ErrorConfiguratorResponse(string description = null)
            : base("error")
        {
            Description = description;
        }

        /// <summary>
        /// A call with a single string argument binds to the description-only constructor, because
        /// that overload needs no defaulted parameter. Pass two arguments to set the code.
        /// </summary>
        public ErrorConfiguratorResponse(string code = null, string description = null)
            : this(description)
        {
            Code = code;
        }
        #endregion

        #region Properties
        [JsonProperty("errCode", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Code { get; set; }

        [JsonProperty("errDesc", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty("deferredRules", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsRunningDeferredRules { get; set; }
        #endregion
    }
}
