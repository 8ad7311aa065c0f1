/*
 * Base of the configurator responses. Each instance gets a process-wide sequential id and a fixed
 * type string from its subclass. It also gets a globals block built from the current user state's
 * engine graph at construction time.
 */
using System;
using Renlerio.MPC.Common.StateManagement;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    public abstract class ConfiguratorResponseBase
    {
        private static long _responseIdCounter;

        #region Construction

        protected ConfiguratorResponseBase(string type)
        {
            // Post-increment, so the first response gets id "0" and the next "1".
            ResponseId = (_responseIdCounter++).ToString();
            Type = type;
            // A missing user state gives a null graph, which ConfigGlobalsResponse accepts and
            // leaves empty.
            var graph = UserState.Get(false)?.CompatEngineGraph;
            ConfigGlobals = new ConfigGlobalsResponse(graph);
        }

        #endregion

        #region Properties

        [JsonProperty("responseId")]
        public string ResponseId { get; set; }

        [JsonProperty("type")]
        public string Type { get; }

        [JsonProperty("sourceWindow", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SourceWindow { get; set; }

        [JsonProperty("replayChanges", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool ReplayChanges { get; set; }

        [JsonProperty("globals")]
        public ConfigGlobalsResponse ConfigGlobals { get; set; }

        #endregion
    }
}
