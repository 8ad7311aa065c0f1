/*
 * Keeps each configuration object reachable by two keys, its Id and its ClientId, in two
 * case-insensitive dictionaries that addImpl fills together. Lookups go to one dictionary or the
 * other. AddWithCheck runs the existence check and the insert under one lock, and it fails loudly
 * if only one of an object's two keys is already present. Add skips both the check and the lock.
 */
using System;
using System.Data.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Collections;
using Microsoft.Data.SqlClient;

namespace Renlerio.MPC.Common.StateManagement
{
    internal sealed class ConfigObjectMapping<T> where T : IConfigObject
    {
        /// <summary>
        /// Keyed by obj.Id.
        /// </summary>
        private readonly CaseInsensitiveDictionary<T> _idMapping;
        /// <summary>
        /// Keyed by obj.ClientId and holds the same objects as _idMapping, as long as every insert
        /// goes through addImpl.
        /// </summary>
        private readonly CaseInsensitiveDictionary<T> _clientIdMapping;

        /// <summary>
        /// Delegates with a starting capacity of 0.
        /// </summary>
        public ConfigObjectMapping() : this(0)
        {
        }

        private readonly object _syncObj = new object();

        public ConfigObjectMapping(int capacity)
        {
            _idMapping = new CaseInsensitiveDictionary<T>(capacity);
            _clientIdMapping = new CaseInsensitiveDictionary<T>(capacity);
        }

        /// <summary>
        /// Counts only the Id dictionary; this equals the ClientId count while both are filled
        /// through addImpl.
        /// </summary>
        public int Count => _idMapping.Count;

        public T GetById(string id)
        {
            return _idMapping[id];
        }

        public T GetByClientId(string clientId)
        {
            return _clientIdMapping[clientId];
        }

        public bool TryGetById(string id, out T result)
        {
            return _idMapping.TryGetValue(id, out result);
        }

        public bool TryGetByClientId(string clientId, out T result)
        {
            return _clientIdMapping.TryGetValue(clientId, out result);
        }

        /// <summary>
        /// Inserts without the existence check or the lock used by AddWithCheck.
        /// </summary>
        internal void Add(T obj)
        {
            addImpl(obj);
        }

        /// <summary>
        /// Returns true with result set to obj when obj was inserted. Returns false with result set
        /// to the stored object when both keys already exist. If exists throws, nothing is
        /// inserted.
        /// </summary>
        public bool AddWithCheck(T obj, out T result)
        {
            var added = false;
            // The check and the add run under one lock, so a half-finished add by another thread
            // is never seen and two threads never add the same object. Other reads are not locked.
            lock (_syncObj)
            {
                if (!exists(obj, out result))
                {
                    addImpl(obj);
                    result = obj;
                    added = true;
                }
            }

            return added;
        }

        /// <summary>
        /// There are three outcomes: both keys found returns true, with result set to the object
        /// stored under the Id; neither found returns false; one found without the other throws
        /// ArgumentException with both keys in the message.
        /// </summary>
        private bool exists(T obj, out T result)
        {
            var idFound = _idMapping.TryGetValue(obj.Id, out result);
            var clientIdFound = _clientIdMapping.TryGetValue(obj.ClientId, out var other);

            if (clientIdFound && idFound)
            {
                return true;
            }

            if (!(idFound || clientIdFound))
            {
                return false;
            }

            throw new ArgumentException("Mismatch found between configuration objects; one or more items contain conflicting keys:  " + obj.Id + "/" + obj.ClientId);
        }

        private void addImpl(T obj)
        {
            _idMapping.Add(obj.Id, obj);
            _clientIdMapping.Add(obj.ClientId, obj);
        }
    }
}
