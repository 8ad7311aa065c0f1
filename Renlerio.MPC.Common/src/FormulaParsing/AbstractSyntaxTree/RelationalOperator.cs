namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    /// <summary>
    /// Provides values for relational operators.
    /// </summary>
    public enum RelationalOperator
    {
        /// <summary>
        /// Indicates equality comparison.
        /// </summary>
        EqualTo,
        /// <summary>
        /// Indicates inequality comparison.
        /// </summary>
        NotEqualTo,
        /// <summary>
        /// Indicates less than or euqal-to comparison.
        /// </summary>
        LessThanOrEqualTo,
        /// <summary>
        /// Indicates greater than or equal-to comparison.
        /// </summary>
        GreaterThanOrEqualTo,
        /// <summary>
        /// Indicates less than comparison.
        /// </summary>
        LessThan,
        /// <summary>
        /// Indicates greater than comparison.
        /// </summary>
        GreaterThan,
    }
}
