using System.Collections.Generic;

namespace Renlerio.Common.Utility {
	/// <summary>
	/// Maintains a dictionary that enable key lookups of two keys. Keys are stored as a 64-bit key combined from the
	/// 32-bit hash codes of both keys; the entire key names aren't stored.
	/// </summary>
	public class TwoKeyDictionary<V> {
		/// <summary>
		/// Only the combined hash is stored. Two different key pairs whose hashes match share one
		/// slot: Add throws for the second, and lookups return the first.
		/// </summary>
		private readonly Dictionary<ulong, V> _dic;

		public TwoKeyDictionary() {
			_dic = new Dictionary<ulong, V>();
		}

		public void Add(string key1, string key2, V value) {
			_dic.Add(composeKey(key1, key2), value);
		}

		public V this[string key1, string key2] { get { return _dic[composeKey(key1, key2)]; } }
		public bool ContainsKey(string key1, string key2) { return _dic.ContainsKey(composeKey(key1, key2)); }

		public bool TryGetValue(string key1, string key2, out V value) { return _dic.TryGetValue(composeKey(key1, key2), out value); }
		public void Clear() { _dic.Clear(); }

		private ulong composeKey(string key1, string key2) {
			// Example: key1 hash 0x00000001 and key2 hash 0xFFFFFFFF give 0x00000001FFFFFFFF. The
			// uint cast keeps a negative hash from sign-extending into the upper half.
			return (((ulong) ((uint) key1.GetHashCode())) << 32) | ((uint) key2.GetHashCode());
		}
	}
}
