/*
 * Options for handling empty strings; Null is an alias of AsNull.
 */
namespace Renlerio.Common
{
	public enum DataReaderEmptyString
	{
		Default,
		AsNull,
		Null = AsNull
	}
}
