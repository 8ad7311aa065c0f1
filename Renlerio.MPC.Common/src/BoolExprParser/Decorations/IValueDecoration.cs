namespace Renlerio.MPC.Common.BoolExprParser.Decorations
{
    /// <summary>
    /// Provides a decoration for values evaluated by the evaluator against configuration selections 
    /// (See <see cref="Evaluator"/>).
    /// </summary>
    public interface IValueDecoration
    {
        /// <summary>
        /// Null means the value could not be decided from the current selections.
        /// </summary>
        bool? Value { get; }
    }
}
