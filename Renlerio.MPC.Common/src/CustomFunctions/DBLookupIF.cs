using System.Linq;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal sealed class DBLookupIF : DBLookup
  {
    internal DBLookupIF(ICustomFunctionCache cache) :
      base(cache)
    { }

    public override int MinArgs
    {
      get
      {
        return 4;
      }
    }

    public override int MaxArgs
    {
      get
      {
        return 13;
      }
    }

    public override string Name
    {
      get
      {
        return "DBLookupIF";
      }
    }

    #region ICustomFunction Implementation

    public override string CacheKey
    {
      get
      {
        return base.Name;
      }
    }

    public override object Evaluate(object[] args)
    {
      // Grab the 'if' condition off the front of the array
      bool eval = Renlerio.Common.MiscUtil.SafeConvertToBool(args[0]);
      // If the condition is false, we'll return the success value
      if (!eval)
        return args[args.Length - 1];

      // Otherwise, we'll actually execute the function, but we will
      //  have to strip off the 'if' and the success value
      int count = args.Length - 3;
      string[] columns = args
        .Skip(2)
        .Take(count)
        .Select(a => a == null ? null : a.ToString()) // Null strings cause failures
        .ToArray();
      return EvaluateImpl((string)args[1], columns);
    }
    #endregion
  }
}
