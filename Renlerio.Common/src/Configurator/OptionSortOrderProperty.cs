namespace Renlerio.Common.Configurator
{
	/// <summary>
	/// Property by which the results are sorted.  If sort direction is unspecified then SortOrderProperty is ignored.
	/// </summary>
	public enum OptionSortOrderProperty
	{
		/// <summary> Option ID </summary>
		OptionId		= 0,
		/// <summary> Option Description </summary>
		OptionDesc		= 1,
		/// <summary> Option Price (if specified at option instance level) </summary>
		OptionPrice		= 2,
		/// <summary> Option Selection State </summary>
		OptionSelected	= 3,
		/// <summary> Option State </summary>
		OptionState		= 4,
		/// <summary> Option SeqNo assigned to resulting collection element object (NOT DB usage SeqNo) </summary>
		SeqNo			= 5,
		/// <summary> Option SubCategoryId </summary>
		SubCategory		= 6,
		/// <summary> Option SortProperty </summary>
		SortProperty	= 7,
		/// <summary> The value of a property named by the sort field </summary>
		PropertyValue	= 8,
		UserDefined = 9
	}
}
