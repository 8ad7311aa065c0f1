/*
 * Gives instance access, through IPropertyCacheAccessor, to the static PropertyCache: callers can
 * check whether it is initialized and read typed values by key.
 */
using System;
using Renlerio.MPC.Common.Integration;
using Renlerio.Salesforce.Core.Contracts;

namespace Renlerio.Salesforce.Core
{
	/// <summary>The session's <see cref="PropertyCache"/>.</summary>
	public class PropertyCacheAccessor : IPropertyCacheAccessor
	{
		public Boolean IsInitialized()
		{
			return PropertyCache.IsInitialized();
		}

		public Boolean TryGetValue<T>(String key, out T value)
		{
			return PropertyCache.TryGetCacheValue(key, out value);
		}
	}
}
