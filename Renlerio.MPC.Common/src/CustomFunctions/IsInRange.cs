/*
 * Implements ISINRANGE on top of DupCheck. It takes exactly two arguments, accepts each as a
 * reference, and leaves evaluation to the shared EvaluateImpl.
 */
namespace Renlerio.MPC.Common.CustomFunctions
{
  using FarPoint.CalcEngine;

  internal sealed class IsInRange : DupCheck
  {
    public override int MinArgs
    {
      get
      {
        return 2;
      }
    }

    public override int MaxArgs
    {
      get
      {
        return 2;
      }
    }

    public override string Name
    {
      get
      {
        return "ISINRANGE";
      }
    }

    public override bool AcceptsReference(int i)
    {
      return true;
    }

    public override object Evaluate(object[] args)
    {
      return EvaluateImpl(true, args);
    }
  }
}
