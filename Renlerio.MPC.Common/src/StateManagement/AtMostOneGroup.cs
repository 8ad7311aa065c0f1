/*
 * GroupTargets wraps the given list read-only without copying it, so later changes to that list
 * show through, and registers the new group with each target. CheckForSwap removes every target in
 * the group except excludeTarget, or all of them when excludeTarget is null.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Rules;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Tracks a group of rule targets and removes all but one of them
    /// from the configuration when a swap is checked
    /// </summary>
    public sealed class AtMostOneGroup
    {
        readonly System.Collections.ObjectModel.ReadOnlyCollection<IRuleTarget> _ruleTargets;

        private AtMostOneGroup(IList<IRuleTarget> ruleTargets)
        {
            _ruleTargets = new System.Collections.ObjectModel.ReadOnlyCollection<IRuleTarget>(ruleTargets);
        }
        public static AtMostOneGroup GroupTargets(IList<IRuleTarget> ruleTargets)
        {
            var atMostOneGroup = new AtMostOneGroup(ruleTargets);
            foreach (var target in ruleTargets)
            {
                target.AddToGroup(atMostOneGroup);
            }
            return atMostOneGroup;
        }

        public void CheckForSwap(IRuleTarget excludeTarget = null)
        {
            IEnumerable<IRuleTarget> targets = _ruleTargets.AsEnumerable();
            if (excludeTarget != null)
            {
                var excludeTargetType = excludeTarget.GetType();
                // A target is kept only when it has the same runtime type as excludeTarget and an
                // equal Id per AreEqual.
                targets = targets.Where(x => excludeTargetType != x.GetType() || !excludeTarget.Id.AreEqual(x.Id));
            }
            foreach (var target in targets)
            {
                // User options are removed through DeleteForSwap, and any other target through
                // DeleteFromConfig.
                if (target is UserOption option)
                {
                    option.DeleteForSwap();
                }
                else
                {
                    target.DeleteFromConfig();
                }
            }
        }


        public System.Collections.Generic.IReadOnlyCollection<IRuleTarget> RuleTargets { get { return _ruleTargets; } }
    }
}
