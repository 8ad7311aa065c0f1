/*
 * Stores cached objects for custom functions in one dictionary whose keys ignore case, so 'Key'
 * and 'KEY' name the same entry. Setting a key overwrites any earlier value.
 */
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.StateManagement;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.CustomFunctions
{
    public sealed class CustomFunctionCache : CustomFunctionCacheBase
	{
		private readonly CaseInsensitiveDictionary<object> _dict = new CaseInsensitiveDictionary<object>();

		public override bool TryGetValue(string cacheKey, out object value)
		{
			return _dict.TryGetValue(cacheKey, out value);
		}

		public override void SetValue(string cacheKey, object value)
		{
			_dict[cacheKey] = value;
		}

		public override bool Contains(string cacheKey) => _dict.ContainsKey(cacheKey);

		internal override void Clear()
		{
			_dict.Clear();
		}

		internal override bool Remove(string cacheKey) => _dict.Remove(cacheKey);

		/// <summary>
		/// Returns the first stored RuntimeListCacheItem that matches the predicate, skipping
		/// values of other types, or null when none match.
		/// </summary>
		internal RuntimeListCacheItem FindValue(System.Func<StateManagement.RuntimeListCacheItem, bool> func) => _dict.Values.OfType<StateManagement.RuntimeListCacheItem>().FirstOrDefault(func);
	}
}
