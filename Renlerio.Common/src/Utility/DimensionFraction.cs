namespace Renlerio.Common.Utility
{
	/// <summary>
	/// Fraction formatting mode designation.
	/// </summary>
	public enum FractionFormatMode
	{
		/// <summary>
		/// Only the precision is provided and used to determine the greatest common denominator.
		/// </summary>
		GivenPrecision = 0,
		/// <summary>
		/// A given denominator is provided and used.
		/// </summary>
		GivenDenominator = 1,
		Auto = GivenPrecision,
		Halves = GivenDenominator
	}

	/// <summary>
	/// Describes improper fraction notational form.
	/// </summary>
	public enum ImproperFractionNotation
	{
		/// <summary>
		/// Improper writes 7/4 as is, while Mixed writes the same value as 1 3/4. Improper is 0,
		/// the default.
		/// </summary>
		Improper,

		Mixed,
		Decimal
	}

}
