/*
 * Response of type "updateResults" holding one EngineResponse per engine added through Add. The
 * protected constructor lets subclasses such as NewPageConfiguratorResponse set their own type
 * while still starting with an empty Engines list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    public class UpdateConfiguratorResponse : ConfiguratorResponseBase
    {
        #region Constructors
        public UpdateConfiguratorResponse()
            : this("updateResults")
        {
        }

        protected UpdateConfiguratorResponse(string type)
            : base(type)
        {
            Engines = new List<EngineResponse>();
        }

        #endregion

        #region Properties
        [JsonProperty("engines")]
        public IList<EngineResponse> Engines { get; set; }
        #endregion

        #region Methods
        internal void Add(EngineResponse engine) =>
            Engines.Add(engine);
        #endregion
    }
}
