/*
 * Case-insensitive string map kept in sorted order. Helpers build "Table.Field" keys, so a table
 * and column pair can be stored and found by one string.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    internal class SimpleLookup
    {
        private readonly IDictionary<string, string> _map;

        public SimpleLookup()
        {
            // Keys compare by the current culture ignoring case, so "Tbl.Col" and "TBL.COL" are
            // one key, and enumeration follows that sort order.
            _map = new SortedDictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        }

        public int Count
        {
            get { return _map.Count; }
        }

        public bool ContainsKey(string key)
        {
            return _map.ContainsKey(key);
        }

        public bool ContainsTableField(string keyTable, string keyField)
        {
            return _map.ContainsKey(string.Format("{0}.{1}", keyTable, keyField));
        }

        public void Add(string key, string value)
        {
            // Throws ArgumentException when the key already exists under any casing.
            _map.Add(key, value);
        }

        public void Add(string keyTable, string keyField, string valueField)
        {
            _map.Add(string.Format("{0}.{1}", keyTable, keyField), valueField);
        }

        public string Lookup(string key)
        {
            // Throws KeyNotFoundException for a missing key, whereas LookupField returns null
            // instead.
            return _map[key];
        }

        public string LookupField(string tableName, string fieldName)
        {
            // E.g. table Orders and field Id give the key "Orders.Id".
            string colLookupKey = string.Format("{0}.{1}", tableName, fieldName);

            string name = null;

            if (_map.ContainsKey(colLookupKey))
            {
                name = _map[colLookupKey];
            }

            return name;
        }

        /// <summary>
        /// Yields lazily from the live map, so adding entries during enumeration throws.
        /// </summary>
        public IEnumerable<string> GetKeys()
        {
            foreach (var pair in _map)
                yield return pair.Key;
        }

        public IEnumerable<string> GetValues()
        {
            foreach (var pair in _map)
                yield return pair.Value;
        }

        public IEnumerable<KeyValuePair<string, string>> GetKeyValuePairs()
        {
            foreach (var pair in _map)
                yield return pair;
        }
    }
}
