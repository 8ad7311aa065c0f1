/*
 * Provides the zero-argument Null function, which returns one shared NullExpression constant.
 * IsNull and the QueryValue functions test for that type.
 */
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal sealed class Null : CustomFunctionBase
  {
    public override int MinArgs
    {
      get
      {
        return 0;
      }
    }

    public override int MaxArgs
    {
      get
      {
        return 0;
      }
    }

    public override string Name
    {
      get
      {
        return "Null";
      }
    }

    public override object Evaluate(object[] args)
    {
      return NullExpression.Instance;
    }
  }

  public class NullExpression : ConstantExpression
  {
    private static readonly NullExpression _instance = new NullExpression();

    public static NullExpression Instance
    {
      get { return _instance; }
    }

    /// <summary>
    /// The constant renders as an empty string wherever it is shown as text.
    /// </summary>
    public override string ToString()
    {
      return string.Empty;
    }
  }
}
