/*
 * Runtime kinds coded as characters, L for List and Q for Query, with None as zero.
 */
namespace Renlerio.TableDesigner.Support
{
	public enum RuntimeType
	{
		None = 0,
		List = 'L',
		Query = 'Q'
	}
}
