namespace Renlerio.Common.DataAccess
{
	/// <summary>
	/// Describes values that represent connection pool options.
	/// </summary>
	public enum ConnectionPoolOption
	{
		/// <summary>Connection will be pooled.</summary>
		Default,
		/// <summary>Connection will not be pooled.</summary>
		NotPooled
	}
}
