/*
 * Holds one DefinitionTarget per rule, keyed by the rule's Key; GetById returns null when the key
 * is unknown.
 */
using Renlerio.Common;
using System.Web;

namespace Renlerio.MPC.Common.Rules
{
    public sealed class DefinitionTargetCollection : IndexedDictionaryBase<DefinitionTarget>
    {
        internal DefinitionTargetCollection() : base(false) { }

        public void Add(UserRule rule)
        {
            var defn = new DefinitionTarget(rule);
            AddItem(rule.Key, defn);
        }

        public DefinitionTarget GetById(string id)
        {
            DefinitionTarget result;
            return TryGetValue(id, out result) ? result : null;
        }
    }
}
