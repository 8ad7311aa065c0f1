/*
 * Stores strings by full property control id, ignoring case. List ids and dynamic query keys go in
 * the same dictionary under the ":L" and ":Q" suffixes, so each control can hold three values
 * without clashing. Clear removes all three kinds at once, and every getter returns null for a key
 * that was never set.
 */
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common
{
    sealed class VisCalc
    {
        private readonly CaseInsensitiveDictionary<string> _items = new CaseInsensitiveDictionary<string>();

        internal void Clear()
        {
            _items.Clear();
        }

        internal void Set(string fullPropertyControlId, string value)
        {
            // Setting a key that already exists overwrites its value.
            _items[fullPropertyControlId] = value;
        }

        internal void SetList(string fullPropertyControlId, string listId)
        {
            _items[fullPropertyControlId + ":L"] = listId;
        }

        internal void SetDynamicQuery(string fullPropertyControlId, string dynamicQueryKey)
        {
            _items[fullPropertyControlId + ":Q"] = dynamicQueryKey;
        }

        internal string Get(string fullPropertyControlId)
        {
            _items.TryGetValue(fullPropertyControlId, out string obj);
            return obj;
        }

        internal string GetList(string fullPropertyControlId)
        {
            _items.TryGetValue(fullPropertyControlId + ":L", out string obj);
            return obj;
        }

        internal string GetDynamicQuery(string fullPropertyControlId)
        {
            _items.TryGetValue(fullPropertyControlId + ":Q", out string obj);
            return obj;
        }
    }
}
