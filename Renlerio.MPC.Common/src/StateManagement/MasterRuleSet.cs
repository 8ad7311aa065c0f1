using Renlerio.Common;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// <see cref="IndexedDictionaryBase{T}"/> implementation to load, store and retrieve master rules.
    /// </summary>
    internal sealed class MasterRuleSet : IndexedDictionaryBase<MasterRule>
    {
        /// <summary>
        /// Private so instances come only from Create.
        /// </summary>
        MasterRuleSet()
            : base(false)
        {
        }

        public static MasterRuleSet Create()
        {
            return new MasterRuleSet();
        }

        public void Add(MasterRule value)
        {
            // Definition rules are keyed by conclusion and others by ID; a second rule with the
            // same key is not added.
            AddItemIfUnique(value.Key, value);
        }
    }
}
