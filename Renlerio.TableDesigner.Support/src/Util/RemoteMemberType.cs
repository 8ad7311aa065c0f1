/*
 * Whether a remote member is a field, a property or a method.
 */
namespace Renlerio.TableDesigner.Support.Util
{
	public enum RemoteMemberType
	{
		Field = 0,
		Property = 1,
		Method = 2
	}
}
