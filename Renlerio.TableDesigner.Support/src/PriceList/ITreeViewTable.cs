/*
 * A table that supplies the name shown for it in a tree view.
 */
namespace Renlerio.TableDesigner.Support.PriceList
{
	public interface ITreeViewTable
	{
		string TableDisplayName { get; }
	}
}
