/*
 * Implements ISINLIST, which reports whether the first argument matches any later argument. A
 * trailing bool, if present, selects the comparison and is not itself a candidate. Any exception
 * is logged and yields false.
 */
using System;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal sealed class IsInList : CustomFunctionBase
  {
    public override string Name
    {
      get
      {
        return "ISINLIST";
      }
    }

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
        return 99;
      }
    }

    public override object Evaluate(object[] args)
    {
      bool result = false;
      try
      {
        // args[0] is the variable, the last arg can be an optional bool flag. The rest are values to be examined.
        var argLength = args.GetUpperBound(0) + 1;
        object variable = args[0];
        // Only a value that is already a bool counts as the flag. ISINLIST(x, "a", "b", TRUE)
        // drops argLength from 4 to 3, so only indices 1 and 2 are compared.
        bool? ignoringCaseFlag = args[argLength - 1] is bool ? CalcConvert.ToBool(args[argLength - 1]) : (bool?)null;
        if (ignoringCaseFlag.HasValue)
        {
          argLength--;
        }

        Func<object, object, bool> isSameEx = (Object obj1, Object obj2) =>
        {
          bool samex = obj1.ToString().AreEqual(obj2.ToString());
          return samex;
        };
        Func<object, object, bool> isSame = (obj1, obj2) => { return object.Equals(obj1, obj2); };
        // A true flag selects object.Equals on the raw values. A false or absent flag compares
        // ToString forms with AreEqual; there, a null on either side throws, and the catch returns
        // false.
        Func<object, object, bool> isEqual = ignoringCaseFlag.GetValueOrDefault() ? isSame : isSameEx;
        for (int index = 1; index < argLength; index++)
        {
          result = isEqual(variable, args[index]);
          if (result)
          {
            break;
          }
        }
      }
      catch (Exception exception)
      {
        Log.WriteException(exception);
        result = false;
      }
      return result;
    }
  }
}
