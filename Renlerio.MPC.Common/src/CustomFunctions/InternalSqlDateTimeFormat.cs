using System;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
    /// <summary>
    /// CustomFunction for the MPC CalcEngine that converts dates to SQL-compatible
    /// ISO8601 formatted strings.
    /// </summary>
    internal class InternalSqlDateTimeFormat: CustomFunctionBase
    {
        #region Implementation of CustomFunctionBase
        // The minimum number of arguments the user can supply
        public override int MinArgs => 1;

        // The maximum number of arguments the user can supply
        public override int MaxArgs => 1;

        // The name of the function, this is what the user will use in their sheet formula
        public override string Name => "InternalSqlDateTimeFormat";

        public override object Evaluate(object[] args)
        {
            var arg = args[0];
            if (arg == null) return CalcError.Value;
            try
            {
                // Non-DateTime values must be boxed doubles holding OLE automation dates. Any
                // other type fails the cast and returns #VALUE! through the catch.
                var dt = arg is DateTime time ? time : DateTime.FromOADate((double)arg);
                var result = sqlFormat(dt);

                return result;
            }
            catch (Exception e)
            {
                CustomFunctionHelper.TryLogError(this, e);
                return CalcError.Value;
            }
        }

        //we just want to meet sql expectations
        //https://docs.microsoft.com/en-us/sql/t-sql/data-types/date-and-time-types?view=sql-server-2017
        private static string sqlFormat(DateTime dateTime) => dateTime.ToString(@"yyyy\-MM\-dd\THH\:mm\:ss\.fff");

        #endregion
    }
}
