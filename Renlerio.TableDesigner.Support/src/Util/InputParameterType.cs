/*
 * Parameter passing kinds; SubstitutedValue and SqlParameter are aliases of Substitution and
 * SqlOrdinal.
 */
namespace Renlerio.TableDesigner.Support.Util
{
	public enum InputParameterType
	{
		Substitution = 0,
		SqlOrdinal = 1,
		MethodParam = 2,
		Token = 3,
		SubstitutedValue = Substitution,
		SqlParameter = SqlOrdinal
	}
}
