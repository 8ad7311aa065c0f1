namespace Renlerio.Core.Utility
{
	/// <summary>
	/// Represents null (or empty string) treatment logic for ValueDelimiterList.Add
	/// </summary>
	public enum NullEmptyTreatment
	{
		/// <summary>
		/// Use this value for Skip cases to let the next value take effect, including a delimiter.
		/// </summary>
		IncludeDelimiter = 0,

		/// <summary>
		/// A null value counts as an empty one and keeps its place, delimiter included.
		/// </summary>
		IsEmpty = IncludeDelimiter,

		/// <summary>
		/// Use this value for Skip cases to let the next value take effect excluding a delimiter.
		/// </summary>
		ExcludeDelimiter = 1,
		KeepNullEmpty = 2,
		TreatAsZeroWidthRecord = IncludeDelimiter,

		/// <summary>The names other callers use: Include for IncludeDelimiter, KeepAsIs for KeepNullEmpty.</summary>
		Include = IncludeDelimiter,
		KeepAsIs = KeepNullEmpty
	}
}
