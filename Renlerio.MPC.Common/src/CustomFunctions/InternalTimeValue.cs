/*
 * Implements INTERNALTIMEVALUE: the text of the second argument is parsed by
 * DateTimeUtil.GetUtcTime with the user's time zone and the row's time-zone-independent flag. The
 * time is returned as an OLE Automation double.
 */
using System;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal class InternalTimeValue : CustomFunctionBase
  {
    TimeZoneInfo _userTimeZoneInfo;

    public InternalTimeValue(TimeZoneInfo userTimeZoneInfo)
    {
      _userTimeZoneInfo = userTimeZoneInfo;
    }

    public override int MinArgs
    {
      get { return 2; }
    }

    public override int MaxArgs
    {
      get { return 2; }
    }

    public override string Name
    {
      get { return "INTERNALTIMEVALUE"; }
    }

    public override object Evaluate(object[] args)
    {
      // A null text argument returns #VALUE! without reading the row.
      if (args[1] == null)
      {
        return FarPoint.CalcEngine.CalcError.Value;
      }

      try
      {
          var hoursMinutesSecondsAsString = args[1].ToString();
          var row = (double)args[0];
          var isParameterStrUtc = Fps.HasFlag((int)row, PropSheetFlag.RowTimeZoneIndependent);
          var dateObjectToXlate = DateTimeUtil.GetUtcTime(hoursMinutesSecondsAsString, isParameterStrUtc, _userTimeZoneInfo);
          return dateObjectToXlate.ToOADate();
      }
      catch (Exception ex)
      {
        // Every exception, whether from parsing or from the row cast, becomes #VALUE!, as in
        // INTERNALDATEVALUE.
        CustomFunctionHelper.TryLogError(this, ex);
        return FarPoint.CalcEngine.CalcError.Value;
      }
    }
  }
}
