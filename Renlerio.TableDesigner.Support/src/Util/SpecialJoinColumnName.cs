/*
 * Fixed column names for special joins, each the ID column of an option, category, model or
 * series.
 */
namespace Renlerio.TableDesigner.Support.Util
{
	public static class SpecialJoinColumnName
	{
		public const string OptionIdColumnName = "Option ID";

		public const string CategoryIdColumnName = "Category ID";

		public const string ModelIdColumnName = "Model ID";

		public const string SeriesIdColumnName = "Series ID";
	}
}
