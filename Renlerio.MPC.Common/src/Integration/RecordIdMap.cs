/*
 * Maps record identifiers, each a RID paired with an optional nested configuration path, to host
 * ids of type T, backed by one dictionary. Every string overload wraps its arguments in a RecordId
 * and forwards; the single-string forms use a null nested path. Reads through the indexer return
 * default(T) when the key is absent. The Extract methods both read and remove an entry, so an id
 * can be taken only once.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Integration
{
    public sealed class RecordIdMap<T>
    {
        readonly Dictionary<RecordId, T> _map = new Dictionary<RecordId, T>();

        [Obsolete("Please update your code to use the composite RecordId consisting of the RID and NestedConfigPath", false)]
        public T this[string rid] { get { return this[new RecordId(rid, null)]; } }

        public T this[RecordId recordId]
        { 
            get
            {
                T r;
                // When the exact key is missing and the id names the root config through a nested
                // path, the lookup retries with the same RID and a null path, so entries added
                // through the single-RID overloads are still found. Example: an entry added under
                // ("R1", null) is returned for ("R1", root path) but not for ("R1", a non-root
                // path).
                if (!_map.TryGetValue(recordId, out r))
                {
                    // as a backup, lets legacy connectors still participate
                    // This is needed to allow legacy connectors to WORK with nested configs still
                    // without updating the connector code.
                    if (recordId.HasNestedConfigPath && recordId.IsRootConfig)
                    {
                        recordId = new RecordId(recordId.Rid, null);
                        if (!_map.TryGetValue(recordId, out r))
                        {
                            r = default(T);
                        }
                    }
                    else
                    {
                        // Any other miss, including a nested non-root path, yields default(T):
                        // null for reference types, zero for numeric types.
                        r = default(T);
                    }
                }
                return r;
            }
        }
        
        public T this[string rid, string nestedConfigPath] { get { return this[new RecordId(rid, nestedConfigPath)]; } }
        
        public int Count { get { return _map.Count; } }

        [Obsolete("Please update your code to use the composite RecordId consisting of the RID and NestedConfigPath", false)]
        public bool Contains(string rid) { return Contains(new RecordId(rid, null)); }

        public bool Contains(RecordId recordId) { return _map.ContainsKey(recordId); }

        public bool Contains(string rid, string nestedConfigPath) { return _map.ContainsKey(new RecordId(rid, nestedConfigPath)); }

        /// <summary>
        /// Keys and values are live views of the dictionary; adding or removing entries while
        /// enumerating them throws.
        /// </summary>
        public IEnumerable<RecordId> EnumRids() { return _map.Keys; }

        public IEnumerable<T> EnumHostIds() { return _map.Values; }

        [Obsolete("Please update your code to use the composite RecordId consisting of the RID and NestedConfigPath", false)]
        public T Add(string rid, T hostId) { return Add(new RecordId(rid, null), hostId); }

        public T Add(RecordId recordId, T hostId)
        {
            // Dictionary.Add throws ArgumentException when the key is already present, so a
            // RecordId can be mapped only once until it is removed.
            _map.Add(recordId, hostId);
            return hostId;
        }
        
        public T Add(string rid, string nestedConfigPath, T hostId)
        {
            return Add(new RecordId(rid, nestedConfigPath), hostId);
        }

        [Obsolete("Please update your code to use the composite RecordId consisting of the RID and NestedConfigPath", false)]
        public void Remove(string rid) { Remove(new RecordId(rid, null)); }

        /// <summary>
        /// Removing a key that is not present does nothing.
        /// </summary>
        public void Remove(RecordId recordId) { _map.Remove(recordId); }

        public void Remove(string rid, string nestedConfigPath) { _map.Remove(new RecordId(rid, nestedConfigPath)); }

        [Obsolete("Please update your code to use the composite RecordId consisting of the RID and NestedConfigPath", false)]
        public T ExtractHostId(string rid, T defaultHostId) { return ExtractHostId(new RecordId(rid, null), defaultHostId); }

        public T ExtractHostId(RecordId recordId, T defaultHostId)
        {
            T r;
            // Example: with ("R1", null) mapped to 7, ExtractHostId returns 7 and removes the
            // entry, so a second call returns defaultHostId.
            return TryExtractHostId(recordId, out r) ? r : defaultHostId;
        }

        public T ExtractHostId(string rid, string nestedConfigPath, T defaultHostId)
        {
            return ExtractHostId(new RecordId(rid, nestedConfigPath), defaultHostId);
        }

        [Obsolete("Please update your code to use the composite RecordId consisting of the RID and NestedConfigPath", false)]
        public bool TryExtractHostId(string rid, out T result) { return TryExtractHostId(new RecordId(rid, null), out result); }

        public bool TryExtractHostId(RecordId recordId, out T result)
        {
            // Unlike the indexer, this uses only the exact key with no fallback to a null nested
            // path; on a miss, result holds default(T).
            if (_map.TryGetValue(recordId, out result))
            {
                _map.Remove(recordId);
                return true;
            }
            return false;
        }

        public bool TryExtractHostId(string rid, string nestedConfigPath, out T result)
        {
            return TryExtractHostId(new RecordId(rid, nestedConfigPath), out result);
        }
    }
}
