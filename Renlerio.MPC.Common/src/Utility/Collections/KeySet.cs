using System;
using System.Collections.Generic;

namespace Renlerio.Core.Utility.Collections
{
	/// <summary>
	/// Set of keys; string keys compare without regard to case, as in KeyedList.
	/// </summary>
	public sealed class KeySet<T> : HashSet<T>
	{
		public KeySet() : base(typeof(T) == typeof(string) ? (IEqualityComparer<T>)StringComparer.OrdinalIgnoreCase : EqualityComparer<T>.Default)
		{
		}
	}
}
