namespace Renlerio.MPC.Common.Compiler
{
	public sealed partial class SeriesCompiler
	{
		/// <summary>
		/// One index column of a lookup table (CT_CatPropLookup row): the table's column, the
		/// property code whose value it is matched against, and whether the column is a datetime.
		/// </summary>
		public sealed class IndexColumnMap
		{
			public IndexColumnMap(string sourceColumnName, string indexPropCode, bool isDateTime)
			{
				SourceColumnName = sourceColumnName;
				IndexPropCode = indexPropCode;
				IsDateTime = isDateTime;
			}

			public string SourceColumnName { get; }
			public string IndexPropCode { get; }
			public bool IsDateTime { get; }
		}
	}
}
