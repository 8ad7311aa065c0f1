namespace Renlerio.CalcEngine
{
    /// <summary>
    /// An argument that may have been left out of a call, as in "F(a, , c)".
    /// </summary>
    public interface IOptional
    {
        bool HasValue { get; }

        object ValueAsObject { get; }
    }

    public sealed class OptionalArgument : IOptional
    {
        /// <summary>
        /// Passed to external functions for an omitted argument.
        /// </summary>
        public static readonly OptionalArgument Missing = new OptionalArgument(false, null);

        public OptionalArgument(object value) : this(true, value)
        {
        }

        private OptionalArgument(bool hasValue, object value)
        {
            HasValue = hasValue;
            ValueAsObject = value;
        }

        public bool HasValue { get; }

        public object ValueAsObject { get; }

        public override string ToString() => HasValue ? ValueAsObject?.ToString() : "(missing)";
    }

    public static class OptionalExtensions
    {
        public static bool IsOptional(this object value) => value is IOptional;
    }
}
