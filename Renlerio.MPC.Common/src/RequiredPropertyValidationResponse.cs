/*
 * Response of type "requiredPropertyValidation" for one engine, whose Props list starts empty and
 * is filled by callers. engineId and props are always serialized, so an empty list appears as [].
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    public class RequiredPropertyValidationResponse : ConfiguratorResponseBase
    {
        #region Construction

        internal RequiredPropertyValidationResponse(CompatEngine engine)
            : base("requiredPropertyValidation")
        {
            EngineId = engine.Id;
            Props = new List<RequiredProp>();
        }
        #endregion

        #region Properties

        [JsonProperty("engineId")]
        public string EngineId { get; set; }

        [JsonProperty("props")]
        public IList<RequiredProp> Props { get; set; }

        #endregion
    }
}
