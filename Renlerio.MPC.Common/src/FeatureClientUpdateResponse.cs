using System.Collections.Generic;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.UI;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Tells the client which UI actions each feature has. Every message holds the complete set,
    /// not only the changes.
    /// </summary>
    public sealed class FeatureClientUpdateResponse : ConfiguratorResponseBase
    {
        #region Fields

        private const string MessageType = "feature";

        /// <summary>
        /// This is a public field initialised inline, so both constructors start with an empty map
        /// that is still serialised.
        /// </summary>
        [JsonProperty("actionMap")]
        public Dictionary<string, List<IUIAction>> ActionMap = new Dictionary<string, List<IUIAction>>();
        
        #endregion

        #region Ctor

        /// <summary>
        /// Constructor
        /// </summary>
        public FeatureClientUpdateResponse() : base(MessageType)
        {

        }

        /// <summary>
        /// Constructor: takes in a feed of 0 or more FeatureName/IUIAction tuples
        /// called whenever 1 or more features have action changes to report to client
        /// </summary>
        /// <param name="actionPackageFeed"></param>
        public FeatureClientUpdateResponse(IEnumerable<(string, IUIAction)> actionPackageFeed) : base(MessageType)
        {
            // currently completely stateless: each message is totally constructed whole (both this action and all that came before)
            foreach (var actionTuple in actionPackageFeed)
            {
                // This fetches the feature's list or starts a new one. A feature that appears more
                // than once keeps all its actions, in order.
                ActionMap[actionTuple.Item1] = ActionMap.SafeGetValue(actionTuple.Item1, new List<IUIAction>());
                ActionMap[actionTuple.Item1].Add(actionTuple.Item2);
            }
        }

        #endregion
    }


    /// <summary>
    /// Sends a single typed action for one feature under the same "feature" type. Both fields stay
    /// null until a caller sets them.
    /// </summary>
    public sealed class FeatureClientUpdateResponse<TPayload> : ConfiguratorResponseBase
    {
        #region Fields

        [JsonProperty("featureName")]
        public string FeatureName;

        [JsonProperty("action")]
        public IUIAction<TPayload> Action;

        #endregion

        #region Ctor
        public FeatureClientUpdateResponse() : base("feature") { }
        #endregion
    }
}
