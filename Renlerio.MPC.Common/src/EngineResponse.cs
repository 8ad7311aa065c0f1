/*
 * Collects the per-engine part of an update: category bar items, status values and effect targets
 * grouped by category. Targets enter through the Add overloads, which find or create the group for
 * a category client id. AddGroup creates an empty group, Contains checks for a target, and
 * EffectTargetGroups exposes the groups as the fxGroups JSON array. The serialized type is
 * "engineState".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Configurator;

namespace Renlerio.MPC.Common
{
    public class EngineResponse : ConfiguratorResponseBase
    {
        // Cannot be null in normal operation, but need to handle Settings.xml.
        private readonly CompatEngine _engine;
        /// <summary>
        /// Keyed by category client id ignoring case, so ids that differ only in case share one
        /// group.
        /// </summary>
        private readonly CaseInsensitiveDictionary<EffectTargetGroup> _effectTargetGroups;

        #region Construction

        internal EngineResponse(string engineId) : base("engineState")
        {
            EngineId = engineId;
            CatBarItems = new List<CategoryBarItem>();
            _effectTargetGroups = new CaseInsensitiveDictionary<EffectTargetGroup>();
        }

        /// <summary>
        /// engine must be non-null, because its Id is read before the body runs. The string
        /// constructor leaves _engine null.
        /// </summary>
        internal EngineResponse(CompatEngine engine) : this(engine.Id) => 
            _engine = engine;

        #endregion

        #region Properties

        [JsonProperty("engineId")]
        public string EngineId { get; set; }

        [JsonProperty("catBar")]
        public IList<CategoryBarItem> CatBarItems { get; set; }

        [JsonProperty("catIds", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IList<string> AffectedCategoryClientIds { get; set; }

        [JsonProperty("error", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool ErrorsExist { get; set; }

        [JsonProperty("child", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsChildConfig { get; set; }

        [JsonProperty("price", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string UpdatedPrice { get; set; }

        [JsonProperty("statusBar")]
        public string StatusBar { get; set; }

        [JsonProperty("quickActionBar")]
        public string QuickActionBar { get; set; }

        [JsonProperty("enableValidate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool enableValidate { get; set; }

        [JsonProperty("showMsg", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HasDisplayMessages { get; set; }

        [JsonProperty("msgId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CorrelationId { get; set; }

        [JsonProperty("deferredRules", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsRunningDeferredRules { get; set; }

        [JsonProperty("fxGroups")]
        public IList<EffectTargetGroup> EffectTargetGroups => 
            _effectTargetGroups.Values.ToList();

        [JsonProperty("hideFixErrorsButton", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool HideFixErrorsButton { get; set; }

        internal int EffectTargetGroupsCount =>
            _effectTargetGroups.Count;

        #endregion

        #region Methods

        internal void Add(IUserCategory cat, EffectTarget effectTarget)
        {
            // A category merged into another reports its effects under the category it is joined
            // to, so both land in one group.
            if (cat.JoinBehavior == JoinBehavior.Merge && cat.JoinedToCat != null)
            {
                cat = cat.JoinedToCat;
            }
            Add(cat.ClientId, cat.ConfigTab.Id, cat.ConfigTab.IsHidden, cat.ConfigTab.IsError, effectTarget);
        }

        internal void Add(string catClientId, string catTabId, bool catTabIsHidden, bool catTabIsError, EffectTarget effectTarget)
        {
            // A null target is dropped without creating a group.
            if (effectTarget == null)
                return;

            // The first Add for a category fixes the group's tab id and flags. Later calls with
            // different tab values only append the target.
            if (!_effectTargetGroups.TryGetValue(catClientId, out EffectTargetGroup group))
            {
                group = new EffectTargetGroup(catClientId, catTabId, catTabIsHidden, catTabIsError);
                _effectTargetGroups.Add(catClientId, group);
            }
            group.Add(effectTarget);
        }

        internal void AddGroup(string catClientId, UserConfigTab tab)
        {
            // An existing group is left untouched, so calling this twice, or after Add, changes
            // nothing.
            if (!_effectTargetGroups.TryGetValue(catClientId, out EffectTargetGroup group))
            {
                var newGroup = new EffectTargetGroup(catClientId, tab.Id, tab.IsHidden, tab.IsError);
                _effectTargetGroups.Add(catClientId, newGroup);
            }
        }

        internal bool Contains(IUserCategory cat, string controlCode, string targetId) => 
            Contains(cat.ClientId, cat.ConfigTab.Id, controlCode, targetId);

        internal bool Contains(string catClientId, string catTabId, string controlCode, string targetId)
        {
            if (!_effectTargetGroups.TryGetValue(catClientId, out EffectTargetGroup group))
                return false;

            // The client id lookup ignores case, but the control code and target id must match
            // exactly, since string.Equals compares ordinally and case-sensitively.
            return group.EffectTargets.Any(x => 
                string.Equals(controlCode, x.C) && string.Equals(targetId, x.T));
        }

        internal bool TryGetEffectTargetGroup(string catClientId, out EffectTargetGroup result) =>
            _effectTargetGroups.TryGetValue(catClientId, out result);

        #endregion
    }
}
