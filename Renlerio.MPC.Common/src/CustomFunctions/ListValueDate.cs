using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
    /// <summary>
    /// Evaluate a Property Sheet property name as a date value.
    /// </summary>
    public class ListValueDate : ListValue
    {
        public override string Name => "LISTVALUEDATE";

        public override object Evaluate(object[] args)
        {
            var value = (string)base.Evaluate(args);
            int targetRow = Convert.ToInt32(args[4]);
            // The target row argument is read from the fifth slot even when more list arguments follow
            // it.
            var dateTimeFlags = Fps.GetFlags(targetRow);
            // An empty value yields a null expression only when this flag bit is set; otherwise it
            // converts and becomes 0.
            return string.IsNullOrEmpty(value) && Fps.HasFlag(targetRow, PropSheetFlag.AllowNulls) ?
                NullExpression.Instance :
                (object)CustomFunctionUtil.ConvertToOADateTime(value, dateTimeFlags, () => AdditionalDiagErrorMessage(args));
        }
    }
}
