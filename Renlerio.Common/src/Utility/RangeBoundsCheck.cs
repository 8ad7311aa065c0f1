using System;

namespace Renlerio.Common.Utility
{
	/// <summary> Bounds endpoint check mode to use for a range bound comparison. </summary>
	[Flags]
	public enum RangeBoundsCheck
	{
		/// <summary> Do not exclude either endpoint. </summary>
		Inclusive = 0x0,
		/// <summary> Exclude the minimum endpoint. </summary>
		ExcludeMin = 0x1,
		/// <summary> Exclude the maximum endpoint. </summary>
		ExcludeMax = 0x2,
		/// <summary> Exclude both endpoints. </summary>
		Exclusive = ExcludeMin | ExcludeMax
	}

}
