// Stands for FarPoint.CalcEngine.CalcError: the seven Excel error values a formula or custom function
// can produce (#DIV/0!, #N/A, #NAME?, #NULL!, #NUM!, #REF!, #VALUE!), compared by reference.
namespace FarPoint.CalcEngine
{
    public sealed class CalcError
    {
        public static readonly CalcError DivideByZero = new CalcError("#DIV/0!", 0x07);
        public static readonly CalcError NotAvailable = new CalcError("#N/A", 0x2A);
        public static readonly CalcError Name = new CalcError("#NAME?", 0x1D);
        public static readonly CalcError Null = new CalcError("#NULL!", 0x00);
        public static readonly CalcError Number = new CalcError("#NUM!", 0x24);
        public static readonly CalcError Reference = new CalcError("#REF!", 0x17);
        public static readonly CalcError Value = new CalcError("#VALUE!", 0x0F);

        private readonly string _text;

        private CalcError(string text, int excelCode)
        {
            _text = text;
            ExcelCode = excelCode;
        }

        /// <summary>The error code Excel files store for this error.</summary>
        internal int ExcelCode { get; }

        /// <summary>The error for an Excel error code; unknown codes give #VALUE!.</summary>
        internal static CalcError FromExcelCode(int code)
        {
            foreach (var e in new[] { DivideByZero, NotAvailable, Name, Null, Number, Reference, Value })
                if (e.ExcelCode == code) return e;
            return Value;
        }

        /// <summary>The error for its text, e.g. "#N/A"; null when the text is no error.</summary>
        internal static CalcError Parse(string text)
        {
            foreach (var e in new[] { DivideByZero, NotAvailable, Name, Null, Number, Reference, Value })
                if (string.Equals(e._text, text, System.StringComparison.OrdinalIgnoreCase)) return e;
            return null;
        }

        public override string ToString() => _text;
    }
}
