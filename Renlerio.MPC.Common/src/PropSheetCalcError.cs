/*
 * Republishes seven of the FarPoint calc engine's error values as static properties of one class,
 * alongside a string-wrapping value type.
 */
namespace Renlerio.MPC.Common
{
    public class PropSheetCalcError
    {
        private readonly string _value;
        /// <summary>
        /// The constructor is private, so instances can only be made inside this class; ToString
        /// hands back the stored string.
        /// </summary>
        PropSheetCalcError(string value) { this._value = value; }
        public override string ToString()
        {
            return this._value;
        }
        /// <summary>
        /// Each property is typed object and holds the engine's own error value, read once when the
        /// class is initialized, not a PropSheetCalcError instance.
        /// </summary>
        public static object DivideByZero { get; } = FarPoint.CalcEngine.CalcError.DivideByZero;
        public static object NotAvailable { get; } = FarPoint.CalcEngine.CalcError.NotAvailable;
        public static object Name { get; } = FarPoint.CalcEngine.CalcError.Name;
        public static object Null { get; } = FarPoint.CalcEngine.CalcError.Null;
        public static object Number { get; } = FarPoint.CalcEngine.CalcError.Number;
        public static object Reference { get; } = FarPoint.CalcEngine.CalcError.Reference;
        public static object Value { get; } = FarPoint.CalcEngine.CalcError.Value;
    }
}
