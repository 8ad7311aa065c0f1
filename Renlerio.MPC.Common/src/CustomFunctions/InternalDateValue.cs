/*
 * Implements INTERNALDATEVALUE, which parses the text of the second argument with
 * DateTimeUtil.GetUtcDate. The parser gets the row's time-zone-independent flag and the user's
 * time zone, and the date comes back as an OLE Automation double.
 */
using System;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal class InternalDateValue : CustomFunctionBase
  {
    TimeZoneInfo _userTimeZoneInfo;

    public InternalDateValue(TimeZoneInfo userTimeZoneInfo)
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
      get { return "INTERNALDATEVALUE"; }
    }

    public override object Evaluate(object[] args)
    {
      // A null text argument returns #VALUE! before the row is read.
      if (args[1] == null) 
      {
        return FarPoint.CalcEngine.CalcError.Value;
      }

      try
      {
        var row = (double)args[0];
        var isParameterStrUtc = Fps.HasFlag((int)row, PropSheetFlag.RowTimeZoneIndependent);
        var dateTimeAsString = args[1].ToString();
        var dateObjectToXlate = DateTimeUtil.GetUtcDate(dateTimeAsString, isParameterStrUtc, _userTimeZoneInfo);

        return dateObjectToXlate.ToOADate();
      }
      catch (Exception ex)
      {
        // Every failure here, whether from parsing or from the row cast, maps to #VALUE!, not the
        // #N/A that INTERNALDATE uses.
        CustomFunctionHelper.TryLogError(this, ex);
        return FarPoint.CalcEngine.CalcError.Value;
      }
    }
  }
}
