/*
 * Implements INTERNALNOW, which returns whatever DateTimeUtil.GetUtcTimeDefault yields for the
 * user's time zone and the flag read from the row argument. The result is not converted to an OLE
 * Automation value.
 */
using System;
using FarPoint.CalcEngine;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal class InternalNow : CustomFunctionBase
  {
    TimeZoneInfo _userTimeZoneInfo;

    public InternalNow(TimeZoneInfo userTimeZoneInfo)
    {
      _userTimeZoneInfo = userTimeZoneInfo;
    }

    public override int MinArgs
    {
      get { return 1; }
    }

    public override int MaxArgs
    {
      get { return 1; }
    }

    public override string Name
    {
      get { return "INTERNALNOW"; }
    }

    public override object Evaluate(object[] args)
    {
      // This sits outside any try, so a non-double row argument throws to the engine.
      var row = (double)args[0];
      var isParameterStrUtc = Fps.HasFlag((int)row, PropSheetFlag.RowTimeZoneIndependent);
      // The time zone comes first and the flag second here, the reverse of the order the other
      // internal date helpers use.
      return DateTimeUtil.GetUtcTimeDefault(_userTimeZoneInfo, isParameterStrUtc);
    }
  }
}
