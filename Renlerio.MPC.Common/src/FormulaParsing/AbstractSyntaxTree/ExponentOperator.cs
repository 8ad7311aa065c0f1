namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    /// <summary>
    /// Provides values for exponent operators.
    /// </summary>
    public enum ExponentOperator
    {
        /// <summary>
        /// Raising to a power.
        /// </summary>
        PowerOf,
    }
}
