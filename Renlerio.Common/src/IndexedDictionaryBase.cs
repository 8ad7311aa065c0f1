/*
 * A string-keyed dictionary that also records keys in insertion order in _idx, so values can be
 * reached by position. AddItem, Clear and both DeleteItem overloads keep the dictionary and _idx
 * in step. The string indexer's setter writes only to the dictionary.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.Common
{
	public abstract class IndexedDictionaryBase<V> : Dictionary<string, V>
	{
		private readonly List<string> _idx = new List<string>();

		/// <summary>
		/// Keys are compared with the invariant culture; case is ignored unless caseSensitiveKeys
		/// is true.
		/// </summary>
		protected IndexedDictionaryBase(bool caseSensitiveKeys) : this(caseSensitiveKeys ? StringComparer.InvariantCulture : StringComparer.InvariantCultureIgnoreCase) { }

		protected IndexedDictionaryBase(int capacity, bool caseSensitiveKeys) : this(capacity, caseSensitiveKeys ? StringComparer.InvariantCulture : StringComparer.InvariantCultureIgnoreCase) { }

		private IndexedDictionaryBase(IEqualityComparer<string> comparer) : base(comparer) { }

		private IndexedDictionaryBase(int capacity, IEqualityComparer<string> comparer) : base(capacity, comparer) { }

		public virtual void Clear()
		{
			base.Clear();
			_idx.Clear();
		}

		protected virtual void AddItem(string key, V value)
		{
			base.Add(key, value);
			_idx.Add(key);
		}

		protected virtual bool AddItemIfUnique(string key, V value)
		{
			if (!ContainsKey(key))
			{
				AddItem(key, value);
				return true;
			}

			return false;
		}

		public virtual void DeleteItem(int index)
		{
			// An out-of-range index throws here, before anything is removed.
			string key = _idx[index];
			_idx.RemoveAt(index);
			Remove(key);
		}

		public virtual void DeleteItem(string key)
		{
			if (ContainsKey(key))
			{
				// Uses the dictionary's comparer, so in case-insensitive mode a stored key
				// differing only in case is also dropped from _idx.
				_idx.RemoveAll(k => Comparer.Equals(k, key));
				Remove(key);
			}
		}

		public V this[string key]
		{
			// A missing key yields default(V) instead of throwing KeyNotFoundException.
			get => TryGetValue(key, out V retval1) ? retval1 : default(V);
			// A new key set this way enters the dictionary but not _idx, so it cannot be reached
			// by index.
			set => base[key] = value;
		}

		public V this[int index]
		{
			get => this[_idx[index]];
			set => this[_idx[index]] = value;
		}

		public KeyCollection GetKeys() => Keys;

		public ValueCollection GetValues() => Values;
	}
}
