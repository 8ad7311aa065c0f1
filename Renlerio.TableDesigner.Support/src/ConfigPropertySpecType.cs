/*
 * Three ways a property can be specified: none, relative or specific.
 */
namespace Renlerio.TableDesigner.Support
{
	public enum ConfigPropertySpecType
	{
		None = 0,
		Relative = 1,
		Specific = 2
	}
}
