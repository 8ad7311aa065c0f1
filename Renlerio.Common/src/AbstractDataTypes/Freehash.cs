/*
 * Combines a sequence of int hash codes into one 32-bit value held in a mutable struct: the
 * constructor seeds the state from a fixed offset and the first code, and each Rehash folds in one
 * more code.
 */
namespace Renlerio.Common.AbstractDataTypes
{
	// http://en.wikipedia.org/wiki/Fowler_Noll_Vo_hash
	public struct Freehash
	{
		private const uint _offsetBias = 2166136261;
		private const uint _prime = 16777619;

		private uint _hash;

		public Freehash(int firstHashCode = 1)
		{
			_hash = Crank(_offsetBias, (uint)firstHashCode);
		}

		/// <summary>
		/// Changes this instance and returns a copy of it; because Freehash is a struct, that copy
		/// does not follow later changes to the original.
		/// </summary>
		public Freehash Rehash(int hashCode)
		{
			_hash = Crank(_hash, (uint)hashCode);
			return this;
		}

		/// <summary>
		/// Multiplies the running hash by the prime and then adds the next code, with uint
		/// arithmetic wrapping on overflow in the default unchecked context.
		/// </summary>
		private static uint Crank(uint start, uint addendum)
		{
			start *= _prime;
			start += addendum;
			return start;
		}

		public override string ToString()
		{
			return _hash.ToString();
		}

		public override int GetHashCode()
		{
			return (int)_hash;
		}
	}

	public static class FreehashExtensions
	{
		public static Freehash Rehash(this int hashCode)
		{
			return new Freehash(hashCode);
		}

		/// <summary>
		/// For example, a.Rehash(b) seeds the state with a and then folds in b.
		/// </summary>
		public static Freehash Rehash(this int hashCode, int nextHashCode)
		{
			var hasher = hashCode.Rehash();
			return hasher.Rehash(nextHashCode);
		}
	}
}
