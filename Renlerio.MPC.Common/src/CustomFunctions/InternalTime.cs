/*
 * Implements INTERNALTIME: a row number plus hour, minute and second become a time through
 * DateTimeUtil.GetUtcTime, given the user's time zone and the row's time-zone-independent flag.
 * The result is returned as an OLE Automation double.
 */
using System;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
  /// <summary>
  /// Builds a time from hour, minute and second, after a row argument, and returns it as an OLE
  /// Automation date.
  /// </summary>
  internal class InternalTime : CustomFunctionBase
  {
    TimeZoneInfo _userTimeZoneInfo;

    public InternalTime(TimeZoneInfo userTimeZoneInfo)
    {
      _userTimeZoneInfo = userTimeZoneInfo;
    }

    public override int MinArgs
    {
      get { return 4; }
    }

    public override int MaxArgs
    {
      get { return 4; }
    }

    public override string Name
    {
      get { return "INTERNALTIME"; }
    }

    public override object Evaluate(object[] args)
    {
      // These are converted outside the try, so a non-numeric part throws to the engine. Rounding
      // is to even, so 59.5 becomes 60 and is passed on unchanged.
      var tHour = Convert.ToInt32(args[1]);
      var tMinute = Convert.ToInt32(args[2]);
      var tSecond = Convert.ToInt32(args[3]);
      object result;
      try
      {
        var row = (double)args[0];
        var isParameterStrUtc = Fps.HasFlag((int)row, PropSheetFlag.RowTimeZoneIndependent);
        var dateObjectToXlate = DateTimeUtil.GetUtcTime(tHour, tMinute, tSecond, isParameterStrUtc, _userTimeZoneInfo);
        result = dateObjectToXlate.ToOADate();
      }
      catch (Exception ex)
      {
        Log.WriteDiagExceptionIf(1, ex, () => $"Unable to construct the time object given the H:M:S: {tHour}:{tMinute}:{tSecond}.");
        // Failures inside the try, such as a row that is not a boxed double, become #N/A after
        // logging.
        result = FarPoint.CalcEngine.CalcError.NotAvailable;
      }
      return result;
    }
  }
}
