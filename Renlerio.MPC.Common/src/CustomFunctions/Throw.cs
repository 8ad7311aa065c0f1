/*
 * Spreadsheet function that returns the calc error value selected by its single argument, 0
 * through 6, from Null to NotAvailable.
 */
using System;
using System.Collections.Generic;
using Renlerio.Common.Utility;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
    public class Throw : CustomFunctionBase
    {
        private readonly Dictionary<int, object> _throwValue = new Dictionary<int, object>
        {
            {0, PropSheetCalcError.Null},
            {1, PropSheetCalcError.DivideByZero},
            {2, PropSheetCalcError.Value},
            {3, PropSheetCalcError.Reference},
            {4, PropSheetCalcError.Name},
            {5, PropSheetCalcError.Number},
            {6, PropSheetCalcError.NotAvailable},
        };

        public override int MinArgs => 1;

        public override int MaxArgs => 1;

        public override string Name => "Throw";

        public override object Evaluate(object[] args)
        {
            // Convert.ToInt32 rounds non-integers, so 2.4 selects 2, a Value error. Any number
            // outside 0 to 6 logs a warning and returns NotAvailable.
            var v = Convert.ToInt32(args[0]);

            if (_throwValue.ContainsKey(v)) return _throwValue[v];

            unresolvedReference();
            return _throwValue[6];
        }

        public void unresolvedReference()
        {
            Log.WriteWarningIf(1, () => "Unresolved reference in THROW(), use a value of 0-6");
        }
    }
}
