using System;

namespace Renlerio.Imaging.Script.Interpretation
{
    /// <summary>
    /// Unwinds the interpreter from a return statement to the function call (or the top of the
    /// script) that receives its value.
    /// </summary>
    public sealed class Return : Exception
    {
        public Return(object value) : base("return")
        {
            Value = value;
        }

        public object Value { get; }
    }
}
