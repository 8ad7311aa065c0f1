/*
 * Implements IsNull, which returns true when its single argument is null or a NullExpression, the
 * value the Null function produces.
 */
namespace Renlerio.MPC.Common.CustomFunctions
{
  internal sealed class IsNull : CustomFunctionBase
  {
    public override int MinArgs
    {
      get
      {
        return 1;
      }
    }

    public override int MaxArgs
    {
      get
      {
        return 1;
      }
    }

    public override string Name
    {
      get
      {
        return "IsNull";
      }
    }

    public override object Evaluate(object[] args)
    {
      var arg0 = args[0];
      return null == arg0 || arg0 is NullExpression;
    }
  }
}
