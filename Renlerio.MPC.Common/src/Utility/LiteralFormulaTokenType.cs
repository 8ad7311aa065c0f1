namespace Renlerio.MPC.Common.Utility
{
    /// <summary>
    /// Used to specify literals in <see cref="FormulaToken"/>.
    /// </summary>
    public enum LiteralFormulaTokenType
    {
        /// <summary>
        /// None (0) is the default, meaning the literal's kind is not set.
        /// </summary>
        None,
        Text,
        Number,
        Boolean
    }
}
