/*
 * A table that exposes its type and a column mappings string, which is set through
 * SetColumnMappings.
 */
namespace Renlerio.TableDesigner.Support.Model
{
	public interface IDataMappable
	{
		ConfigTableType TableType { get; }

		string ColumnMappings { get; }

		void SetColumnMappings(string columnMappings);
	}
}
