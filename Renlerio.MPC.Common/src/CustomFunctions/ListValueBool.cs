/*
 * Converts the LISTVALUE result to a Boolean and logs list details when the conversion fails.
 */
namespace Renlerio.MPC.Common.CustomFunctions
{
	public class ListValueBool : ListValue
	{
		public override string Name => "LISTVALUEBOOL";

		public override object Evaluate(object[] args) => CustomFunctionUtil.ConvertToBool(base.Evaluate(args), () => AdditionalDiagErrorMessage(args));
	}
}
