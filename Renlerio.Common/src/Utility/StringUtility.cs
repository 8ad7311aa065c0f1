using System;

namespace Renlerio.Common.Utility
{
    /// <summary>
    /// Describes a general callback function to transform a matching token with custom string replacement.
    /// </summary>
    public delegate string TokenStringCallback(string token, string data);

    /// <summary>
    /// Describes a general callback function to transform a matching token with custom string replacement using a custom data state.
    /// </summary>
    public delegate string TokenStringCallback<T>(string token, string data, T state);

	/// <summary>
	/// Defines range string behavior if both endpoints aren't fully bounded with values.
	/// </summary>
	/// <remarks>
	/// Under an unconstrained reach, one that has a bound defined, but not a given property or column, the default
	/// is to not include the property or column declaration (i.e., DEPEND ON <see cref="Default"/>). That property or column is then simply treated as a value in higher-level function.
	/// An example is QL function ADDNUM(column,property1,property2). If there is an active global model range from
	/// 2003-10-01 to 2006-12-31 and a column reach query declaration of ADDNUM(OrdMtlCost,BeginDate,EndDate), the
	/// effect is the same as processing ADDNUM(OrdMtlCost). The default may be overriden to have a default wildcard
	/// provided, where Behavior == <see cref="Null"/>, and the range processing will have an open-ended, complete range to work with.
	/// The mode of <see cref="Empty"/> can be passed to result in an explicit empty range string. Note that this
	/// mode neither explicitly nor implicitly inclues start/end dates; so the result is that range arguments
	/// behave like any other function argument instead of something special.
	/// </remarks>
	public enum UnconstrainedRangeStringBehavior
	{
		/// <summary>
		/// No SQL range string for missing endpoints.
		/// </summary>
	    Default,
		/// <summary>
		/// Defines a <see cref="DBNull"/> for missing endpoints
		/// </summary>
	    Null,
		/// <summary>
		/// Defines an empty string for missing endpoints.
		/// </summary>
		Empty
	}
}
