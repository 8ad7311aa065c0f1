namespace Renlerio.MPC.Common.BoolExprParser.Decorations
{
    /// <summary>
    /// Provides a decoration for visitors to indicate if the tree is invalid
    /// </summary>
    public interface IIsInvalidDecoration
    {
        /// <summary>
        /// True when this node or something beneath it failed to parse, so a visitor can stop
        /// before evaluating.
        /// </summary>
        bool IsInvalid { get; }
    }
}
