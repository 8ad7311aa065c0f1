/*
 * An editable table, identified by a string Id and flagged when it is a price list.
 */
namespace Renlerio.TableDesigner.Support.Model
{
	public interface IEditableTable
	{
		string Id { get; }

		bool IsPriceList { get; }
	}
}
