/*
 * Adapts QueryValue and ListValue results. The text and number query functions can return the Null
 * constant, and the numeric forms convert their results through
 * CustomFunctionUtil.ConvertToNumber.
 */
using System;
using FarPoint.CalcEngine;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.CustomFunctions
{
  public class QueryValueText : QueryValue
  {
    public override string Name
    {
      get
      {
        return "QUERYVALUETEXT";
      }
    }

    public override object Evaluate(object[] args)
    {
      var result = EvaluateImpl(args);
      // args[3] is read only when the result is null: a value of 1 gives NullExpression, anything
      // else an empty string.
      return result != null || (1 != Convert.ToInt16(args[3])) ? result ?? string.Empty : NullExpression.Instance;
    }
  }

  public class QueryValueNum : QueryValue
  {
    public override string Name
    {
      get
      {
        return "QUERYVALUENUM";
      }
    }

    public override object Evaluate(object[] args)
    {
      var result = EvaluateImpl(args);
      // This follows the same rule as the text form, but a null result with args[3] other than 1
      // is still passed to ConvertToNumber.
      return result != null || 1 != Convert.ToInt16(args[3]) 
        ? (object)CustomFunctionUtil.ConvertToNumber(result, () => AdditionalDiagErrorMessage(args))
        : NullExpression.Instance;
    }
  }

  public class ListValueNum : ListValue
  {
    public override string Name
    {
      get
      {
        return "LISTVALUENUM";
      }
    }

    public override object Evaluate(object[] args)
    {
      // The cast needs base.Evaluate to return a string or null.
      string result = (string)base.Evaluate(args);
      return CustomFunctionUtil.ConvertToNumber(result, () => AdditionalDiagErrorMessage(args));
    }
  }
}
