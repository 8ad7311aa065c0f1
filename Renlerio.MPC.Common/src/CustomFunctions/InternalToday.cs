using System;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
  /// <summary>
  /// Returns today's date in the user's time zone (midnight of the user's day, as UTC, unless the
  /// time-zone-independent flag is set).
  /// </summary>
  internal class InternalToday : CustomFunctionBase
  {
    TimeZoneInfo _userTimeZoneInfo;

    public InternalToday(TimeZoneInfo userTimeZoneInfo)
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
      get { return "INTERNALTODAY"; }
    }

    public override object Evaluate(object[] args)
    {
      var row = (double)args[0];
      var isParameterStrUtc = Fps.HasFlag((int)row, PropSheetFlag.RowTimeZoneIndependent);
      return DateTimeUtil.GetUtcDateDefault(_userTimeZoneInfo, isParameterStrUtc);
    }
  }
}
