/*
 * Keeps values in insertion order and also allows lookup by string key through a
 * CaseInsensitiveDictionary. Three stores stay in step: _keys and _values are parallel lists
 * sharing an index, and _dict maps each key to its value. Add and Remove change all three, so one
 * value can appear under several keys but each key appears only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.Core.Utility.Collections {

    /// <summary>
    /// List that stores its items in the top level index, but items may be indexed by key. 
    /// Holds duplicate items, but not duplicate keys.
    /// </summary>
    [DebuggerStepThrough]
    public sealed class KeyedList<T> : IEnumerable<T>, IEnumerable<KeyValuePair<string, T>> {

        private readonly List<string> _keys = new List<string>();
        private readonly List<T> _values = new List<T>();
        private readonly Dictionary<string, T> _dict = new CaseInsensitiveDictionary<T>();

        public void Add(string key, T value) {
            // The dictionary add comes first, so a duplicate key throws before either list changes
            // and the three stores stay in step.
            _dict.Add(key, value);
            _keys.Add(key);
            _values.Add(value);
        }

        public bool TryAdd(string key, T value) {
            // Checks first, so a duplicate key returns false instead of letting Add throw.
            if (_dict.ContainsKey(key)) {
                return false;
            }
            this.Add(key, value);
            return true;
        }

        /// <summary>
        /// Removes the item with the given key; false when no item has it.
        /// </summary>
        public bool Remove(string key) {
            if (!_dict.Remove(key)) {
                return false;
            }
            // The list position is found ignoring case, so the argument need not match the stored
            // key's casing. Removing from both lists at the same index keeps them aligned, and
            // later items shift down by one index.
            int index = _keys.FindIndex(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
            _keys.RemoveAt(index);
            _values.RemoveAt(index);
            return true;
        }

        #region Getters

        public int Count {
            get { return _values.Count; }
        }

        /// <summary>
        /// Returns the value at the given index
        /// </summary>
        public T this[int index] {
            // The index follows insertion order among the current items, and an index out of range
            // throws from the list.
            get { return _values[index]; }
        }

        /// <summary>
        /// Returns the value at the given key
        /// </summary>
        public T this[string key] {
            // Throws KeyNotFoundException for a missing key, unlike TryGetValue.
            get { return _dict[key]; }
        }

        public bool TryGetValue(string key, out T result) {
            return _dict.TryGetValue(key, out result);
        }

        public bool ContainsKey(string key) {
            return _dict.ContainsKey(key);
        }

        public bool ContainsValue(T value) {
            // Linear search of the values using the default equality comparer.
            return _values.Contains(value);
        }

        public IEnumerable<string> Keys {
            get { return _keys; }
        }

        public IEnumerable<T> Values {
            get { return _values; }
        }

        public IEnumerable<KeyValuePair<string, T>> KeyValuePairs {
            // Enumerates the dictionary, whose order need not follow insertion order once items
            // have been removed. Keys and Values follow list order.
            get { return _dict; }
        }

        #endregion

        #region IEnumerator

        IEnumerator<KeyValuePair<string, T>> IEnumerable<KeyValuePair<string, T>>.GetEnumerator() {
            return _dict.GetEnumerator();
        }

        /// <summary>
        /// Plain enumeration yields values in list order. The key-value pairs are reached only
        /// through the IEnumerable&lt;KeyValuePair&lt;string, T&gt;&gt; interface.
        /// </summary>
        public IEnumerator<T> GetEnumerator() {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        #endregion

    }

}
