using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.CalcEngine.SpecialValues
{
    /// <summary>
    /// An error result of a calculation, written as in spreadsheets ("#DIV/0!"). Calculated values
    /// are stored as this text, so a stored string equal to it is the same error.
    /// </summary>
    public sealed class SpecialValue
    {
        public static readonly SpecialValue DivZero = new SpecialValue("#DIV/0!");
        public static readonly SpecialValue NotApplicable = new SpecialValue("#N/A");
        public static readonly SpecialValue NameError = new SpecialValue("#NAME?");
        public static readonly SpecialValue Null = new SpecialValue("#NULL!");
        public static readonly SpecialValue NotNumeric = new SpecialValue("#NUM!");
        /// <summary>
        /// A reference that cannot be satisfied: unknown property or circular reference.
        /// </summary>
        public static readonly SpecialValue NotSatisfied = new SpecialValue("#REF!");
        public static readonly SpecialValue Invalid = new SpecialValue("#VALUE!");

        // The spreadsheet names of the same values.
        public static readonly SpecialValue DivideByZeroError = DivZero;
        public static readonly SpecialValue NotAvailableError = NotApplicable;
        public static readonly SpecialValue NumberError = NotNumeric;
        public static readonly SpecialValue ReferenceError = NotSatisfied;
        public static readonly SpecialValue ValueError = Invalid;

        private static readonly IDictionary<string, SpecialValue> _byText = new[] { DivZero, NotApplicable, NameError, Null, NotNumeric, NotSatisfied, Invalid }
            .ToDictionary(v => v.Text, StringComparer.OrdinalIgnoreCase);

        private SpecialValue(string text)
        {
            Text = text;
        }

        public string Text { get; }

        /// <summary>
        /// The value written as text, or null when the text is no special value.
        /// </summary>
        public static SpecialValue FromText(string text) => text != null && _byText.TryGetValue(text.Trim(), out var value) ? value : null;

        public override string ToString() => Text;
    }

    public static class SpecialValueUtility
    {
        /// <summary>
        /// True for a SpecialValue and for its stored text form.
        /// </summary>
        public static bool IsSpecial(object value) => value is SpecialValue || (value is string s && SpecialValue.FromText(s) != null);

        /// <summary>
        /// The SpecialValue of a value or of its text form; null for any other value.
        /// </summary>
        public static SpecialValue AsSpecial(object value) => value as SpecialValue ?? (value is string s ? SpecialValue.FromText(s) : null);
    }
}
