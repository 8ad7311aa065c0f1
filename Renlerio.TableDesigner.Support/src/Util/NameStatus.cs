/*
 * Results of checking a name: Valid is zero, and the other values give the reason it failed.
 */
namespace Renlerio.TableDesigner.Support.Util
{
	public enum NameStatus
	{
		Valid = 0,
		Reserved = 1,
		Invalid = 2,
		Empty = 3,
		MaxLengthExceeded = 4
	}
}
