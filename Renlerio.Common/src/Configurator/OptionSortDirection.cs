namespace Renlerio.Common.Configurator
{
	/// <summary>
	/// Ascending or Descending sort, or not sorted.
	/// </summary>
	public enum OptionSortDirection
	{
		/// <summary>
		/// No sort direction specified.  Options are returned unsorted.
		/// </summary>
		Nonsorted = 0,
		/// <summary>
		/// Sort ascending (A-Z or 1-100)
		/// </summary>
		Ascending = 1,
		/// <summary>
		/// Sort descending (Z-A or 100-1)
		/// </summary>
		Descending = 2,
		Asc = Ascending,
		Desc = Descending,
		None = Nonsorted
	}
}
