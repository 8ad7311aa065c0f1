/*
 * Returns true only when the referenced cell's property is overridable and the sheet holds an
 * override value at that row and column. AcceptsReference marks only the first argument as a
 * reference, which TryGetICalcReference then extracts. An argument that is not a reference gives
 * false. A row with no property also gives false and is logged.
 */
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.PropSheetAbstractions;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal sealed class IsOverridden : CustomFunctionBase
    {
        public override int MinArgs => 1;
        public override int MaxArgs => 1;
        public override string Name => "ISOVERRIDDEN";

        public override bool AcceptsReference(int i) => i == 0;

        public override object Evaluate(object[] args)
        {
            var result = false;
            ICalcReference propRef;
            if (CustomFunctionUtil.TryGetICalcReference(args, 0, out propRef))
            {
                var prop = Engine.CategoryOptionInfo.GetPropertyByRow(propRef.Row);
                if (prop == null)
                {
                    CustomFunctionHelper.TryLogMessage(this, () => $"Unable to resolve property reference [{propRef.Row}].");
                }
                else
                {
                    result = prop.IsOverridable && Fps.HasOverrideValue(propRef.Row, propRef.Column);
                }
            }

            return result;
        }
    }
}
