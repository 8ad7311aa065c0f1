/*
 * Lists lookup comparison operators, and EnumDisplay labels each one with its operator symbol.
 */
using Renlerio.Common;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support
{
	public enum ConfigLookupComparison
	{
		[EnumDisplay("=", 0)]
		Eq = 0,

		[EnumDisplay(">=", 1)]
		GTEq = 1,

		[EnumDisplay("<=", 2)]
		LTEq = 2,

		[EnumDisplay("<=&", 3)]
		LTEqAnd = 3
	}
}
