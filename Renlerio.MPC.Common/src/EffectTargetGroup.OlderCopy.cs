/*
 * Holds the effect targets of one category for JSON serialization, tagged with the category id and
 * its tab's id, hidden flag and error flag. EngineResponse creates one group per category client
 * id and appends targets through Add.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    [Serializable]
    public class EffectTargetGroup
    {
        [JsonProperty("catId")]
        public string CatId { get; set; }

        [JsonProperty("catTabId")]
        public string CatTabId { get; set; }

        [JsonProperty("catTabIsHidden", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CatTabIsHidden { get; set; }

        [JsonProperty("catTabIsError", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CatTabIsError { get; set; }

        [JsonProperty("fx")]
        public List<EffectTarget> EffectTargets { get; set; }

        internal int EffectTargetCount => EffectTargets.Count;

        public EffectTargetGroup()
        {
            EffectTargets = new List<EffectTarget>();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so EffectTargets starts as an empty list rather
        /// than null.
        /// </summary>
        public EffectTargetGroup(string catId, string catTabId, bool catTabIsHidden, bool catTabIsError) : this()
        {
            CatId = catId;
            CatTabId = catTabId;
            CatTabIsHidden = catTabIsHidden;
            CatTabIsError = catTabIsError;
        }

        internal void Add(EffectTarget effect) => EffectTargets.Add(effect);
    }
}
