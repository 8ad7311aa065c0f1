using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Data;
using System.Data.SqlClient;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
  /// <summary>
  /// ERPSQL(sql, [default], [error value]): the first column of the first row that the SQL returns
  /// from the ERP database of the user's publish set (CT_ExtDatabase row 'ERP'). No row gives the
  /// default; a failing query gives the error value (#N/A when none is given).
  /// </summary>
  internal class ERPSQL : CustomFunctionBase
  {
    public ERPSQL(ICustomFunctionCache cache) :
      base(cache)
    { }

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
        return 3;
      }
    }

    public override string Name
    {
      get
      {
        return "ERPSQL";
      }
    }

    public override object Evaluate(object[] args)
    {
      int argsMaxIndex = args.GetUpperBound(0);
      object defVal = argsMaxIndex > 0 ? args[1] : null;

      if (!ERPSQLSettings.Enabled)
      {
        CustomFunctionHelper.TryLogArguments(this);
        return defVal;
      }

      object errVal = argsMaxIndex > 1 ? args[2] : null;

      return EvaluateImpl(args[0]?.ToString(), defVal, errVal);
    }

    protected object EvaluateImpl(string sql, object defVal, object errVal)
    {
      if (string.IsNullOrWhiteSpace(sql)) return defVal;

      object ret;
      if (TryGetFromCache(this, sql, out ret)) return ret;

      var t = CustomFunctionHelper.GetTimer(this);
      try
      {
        string connectionString = GlobalState.GetErpSqlConnectionString(Engine.PublishSetId);
        // A publish set without an ERP database answers every query with the default.
        if (string.IsNullOrEmpty(connectionString)) return defVal;

        using (var cn = new SqlConnection(connectionString))
        using (var cm = new SqlCommand(sql, cn))
        {
          cn.Open();
          ret = cm.ExecuteScalar();
        }
        if (ret == null || ret is DBNull) ret = defVal;

        SaveToCache(this, sql, ret);
        return ret;
      }
      catch (Exception ex)
      {
        CustomFunctionHelper.TryLogError(this, ex);
        return errVal ?? CalcError.NotAvailable;
      }
      finally
      {
        t.Dispose();
      }
    }

    /// <summary>
    /// The connection string of the ERP database that publishing staged for the publish set, or
    /// null when the publish set has none. A user name of IMPERSONATE means integrated security.
    /// </summary>
    internal static string BuildERPDatabaseConnectionString(int publishSetId)
    {
      DataTable dt;
      using (var c = new DataCommand("SELECT DbServer, DbName, UserName, Password FROM CT_ExtDatabase WHERE PublishSetID = @PublishSetID AND ExtDatabaseID = 'ERP'"))
      {
        c.AddParameter("@PublishSetID", publishSetId);
        dt = Data.GetDataTable(c);
      }
      if (dt.Rows.Count == 0) return null;

      DataRow row = dt.Rows[0];
      var user = row["UserName"] as string;
      var builder = new SqlConnectionStringBuilder
      {
        DataSource = (string)row["DbServer"],
        InitialCatalog = (string)row["DbName"],
        ConnectTimeout = ERPSQLSettings.ConnectionTimeout,
        IntegratedSecurity = string.IsNullOrEmpty(user) || user == "IMPERSONATE"
      };
      if (!builder.IntegratedSecurity)
      {
        builder.UserID = user;
        builder.Password = row["Password"] as string ?? string.Empty;
      }
      return builder.ConnectionString;
    }
  }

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
