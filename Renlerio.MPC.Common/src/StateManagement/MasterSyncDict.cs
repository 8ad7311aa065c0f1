/*
 * Holds one sync object per computed string key, creating it on first request and giving it its
 * identifier, so every caller asking for the same key gets the same lock and the same cache keys.
 * Keys are matched without regard to case.
 */
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Collections;
using System;
using System.Linq;

namespace Renlerio.MPC.Common.StateManagement
{
    internal class MasterSyncDict<K, V>
        where K : IPublishSetIdentifier
        where V : IMasterSyncObj<K>, new()
    {
        private readonly ConcurrentCaseInsensitiveDictionary<V> _dict = new ConcurrentCaseInsensitiveDictionary<V>();

        private readonly Func<K, string> _fnCalcKey;

        /// <summary>
        /// fnCalcKey turns an identifier into the string key, and Get and Remove(K) both rely on
        /// it, so equal identifiers must map to the same key.
        /// </summary>
        public MasterSyncDict(Func<K, string> fnCalcKey)
        {
            _fnCalcKey = fnCalcKey;
        }

        internal string[] Keys => _dict.Keys.ToArray();

        internal void Remove(K key) => Remove(_fnCalcKey(key));

        internal void Remove(string fullKey)
        {
            _dict.TryRemove(fullKey, out var _);
        }

        internal bool TryGet(string fullKey, out V result)
        {
            return _dict.TryGetValue(fullKey, out result);
        }

        internal V Get(K key)
        {
            return tryAlloc(key);
        }

        /// <summary>
        /// A new V is created and handed its identifier in the GetOrAdd factory, which runs when no
        /// entry for the key exists yet.
        /// </summary>
        private V tryAlloc(K key)
        {
            var fullKey = _fnCalcKey(key);

            return _dict.GetOrAdd(fullKey, (keyName)=>
            {
                var obj = new V();
                obj.AssignIdentifier(key);
                return obj;
            });
        }
    }
}
