using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
	/// <summary>
	/// Evaluate a cached query result value as a boolean value.
	/// </summary>
	public class QueryValueBool : QueryValue
	{
		public override string Name => "QUERYVALUEBOOL";

		public override object Evaluate(object[] args)
		{
			var value = EvaluateImpl(args);
			// A missing value yields a null expression only when the fourth argument is 1;
			// otherwise it becomes false.
			return value == null && Convert.ToInt16(args[3]) == 1 ?
				NullExpression.Instance :
				(object)CustomFunctionUtil.ConvertToBool(value, () => AdditionalDiagErrorMessage(args));
		}
	}
}
