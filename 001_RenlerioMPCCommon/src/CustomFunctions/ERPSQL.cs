using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal class ERPSQLIF : ERPSQL
  {
    public ERPSQLIF(ICustomFunctionCache cache):
      base(cache)
    { }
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
        return 4;
      }
    }

    public override string Name
    {
      get
      {
        return "ERPSQLIF";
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
      int argsMaxIndex = args.GetUpperBound(0);

      // First (mandatory) argument is the condition
      // Second (mandatory) argument is the SQL to execute
      // Third (optional) argument is the default value
      // Fourth (optional) argument is the error/timeout value

      bool iif = Renlerio.Common.MiscUtil.SafeConvertToBool(args[0]);
      object defVal = argsMaxIndex > 1 ? args[2] : null;
      
      // When ERP SQL is disabled, the call behaves as if the condition were false: it logs the
      // arguments and returns the default, or null when no default was given.
      if (!iif || !ERPSQLSettings.Enabled)
      {
        CustomFunctionHelper.TryLogArguments(this);
        return defVal;
      }

      object errVal = argsMaxIndex > 2 ? args[3] : null;

      string sqlstring = args[1].ToString();

      return EvaluateImpl(sqlstring, defVal, errVal); 
    }

    #endregion
  }

  internal class ERPSQLVolatile : ERPSQL
  {
    /// <summary>
    /// Passing no cache makes every evaluation run the query again.
    /// </summary>
    public ERPSQLVolatile()
      : base(null)
    {
    }
    public override string Name
    {
      get
      {
        return "ERPSQLVolatile";
      }
    }
  }

  internal class ERPSQLVolatileIF : ERPSQLIF
  {
    public ERPSQLVolatileIF() :
      base(null)
    {
    }

    public override string Name
    {
      get
      {
        return "ERPSQLVolatileIF";
      }
    }
  }
}
