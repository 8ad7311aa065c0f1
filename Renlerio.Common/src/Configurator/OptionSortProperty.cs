namespace Renlerio.Common.Configurator
{
	/// <summary>
	/// One entry of an option sort order: the property sorted by and its direction. For
	/// <see cref="OptionSortOrderProperty.SortProperty"/> entries, SortPropertyIndex is the one-based
	/// number of the sort property (SortProperty1, SortProperty2...); other entries carry -1.
	/// </summary>
	public sealed class OptionSortProperty
	{
		public OptionSortProperty(OptionSortOrderProperty property, OptionSortDirection direction, int sortPropertyIndex)
		{
			Property = property;
			Direction = direction;
			SortPropertyIndex = sortPropertyIndex;
		}

		public OptionSortOrderProperty Property { get; }

		public OptionSortDirection Direction { get; }

		public int SortPropertyIndex { get; internal set; }
	}
}
