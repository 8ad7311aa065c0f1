/*
 * Implements the INTERNALDATE formula function. A row number plus year, month and day go to
 * DateTimeUtil.GetUtcDate, together with the row's time-zone-independent flag and the user's time
 * zone. The date it builds is returned as an OLE Automation double.
 */
using System;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
  /// <summary>
  /// Builds a date from year, month and day after a row argument and returns an OLE Automation
  /// date.
  /// </summary>
  internal class InternalDate : CustomFunctionBase
  {
    TimeZoneInfo _userTimeZoneInfo;

    public InternalDate(TimeZoneInfo userTimeZoneInfo)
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
      get { return "INTERNALDATE"; }
    }

    public override object Evaluate(object[] args)
    {
      // These conversions run before the try, so a non-numeric part throws to the engine.
      // Fractions round to even, so a day of 2.5 becomes 2 and 3.5 becomes 4.
      var year = Convert.ToInt32(args[1]);
      var month = Convert.ToInt32(args[2]);
      var day = Convert.ToInt32(args[3]);
      object result;
      try
      {
        var row = (double)args[0];
        var isParameterStrUtc = Fps.HasFlag((int)row, PropSheetFlag.RowTimeZoneIndependent);
        var dateObjectToXlate = DateTimeUtil.GetUtcDate(year, month, day, isParameterStrUtc, _userTimeZoneInfo);
        result = dateObjectToXlate.ToOADate();
      }
      catch (Exception ex)
      {
        Log.WriteDiagExceptionIf(1, ex, () => $"Unable to construct the date object given the M/D/Y: {month}/{day}/{year}.");
        // Any failure inside the try is logged and reported as #N/A, including a row argument that
        // is not a boxed double.
        result = FarPoint.CalcEngine.CalcError.NotAvailable;
      }
      return result;
    }
  }
}
