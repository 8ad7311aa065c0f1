using System;
using Renlerio.Common.Utility;

namespace Renlerio.Core.Utility
{
	/// <summary>
	/// A 64-bit set of flags read from a cell or column value (any value convertible to a whole
	/// number; null or DBNull is no flags).
	/// </summary>
	public sealed class BitField
	{
		/// <summary> A mask of bits; callers cast their own flag constants to it. </summary>
		[Flags]
		public enum Bit : long
		{
			None = 0
		}

		public BitField(long value)
		{
			Value = value;
		}

		public BitField(object value)
			: this(value == null || value is DBNull ? 0L : Convert.ToInt64(value))
		{
		}

		public long Value { get; private set; }

		/// <summary> True when every bit of the mask is set. </summary>
		public bool IsSet(long bits) => (Value & bits) == bits;

		public bool IsSet(Bit bits) => IsSet((long)bits);

		/// <summary> True when at least one bit of the mask is set. </summary>
		public bool IsAnySet(long bits) => (Value & bits) != 0;

		public bool IsAnySet(Bit bits) => IsAnySet((long)bits);

		public long SetOn(long bits) => Value |= bits;
	}
}
