/*
 * Groups EffectTarget entries under one category client id and one tab, along with that tab's
 * hidden and error flags. Json.NET writes the group under short keys such as "cat", "tabHide" and
 * "fx".
 */
using Renlerio.MPC.Common.StateManagement;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics;

namespace Renlerio.MPC.Common
{
    [DebuggerDisplay("EffectTargetGroup: {CatId} (Tab: {TabId}, Hide: {TabIsHidden}, Err: {TabIsError}), FxCount: {EffectTargets.Count}")]
    public class EffectTargetGroup
    {
        public EffectTargetGroup(string catClientId, string tabId, bool tabIsHidden, bool tabIsError)
        {
            CatId = catClientId;
            TabId = tabId;
            TabIsHidden = tabIsHidden;
            TabIsError = tabIsError;
            // Starts with an empty list so that Add can append without first creating one.
            EffectTargets = new List<EffectTarget>();
        }

        /// <summary>
        /// Null targets are dropped, so the "fx" list gets no null entries through this method. The
        /// public setter on EffectTargets can still replace the whole list.
        /// </summary>
        internal void Add(EffectTarget effectTarget)
        {
            if (null != effectTarget)
                EffectTargets.Add(effectTarget);
        }

        [JsonProperty("cat")]
        public string           CatId               { get; }
        [JsonProperty("tabId")]
        public string           TabId               { get; }
        [JsonProperty("tabHide")]
        public bool             TabIsHidden         { get; set; }
        [JsonProperty("tabError")]
        public bool             TabIsError          { get; set; }
        [JsonProperty("fx")]
        public List<EffectTarget>   EffectTargets       { get; set; }
    }
}
