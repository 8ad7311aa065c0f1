namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    /// <summary>
    /// Provides values for multiplicative operators.
    /// </summary>
    public enum MultiplicativeOperator
    {
        /// <summary>
        /// Multiplication.
        /// </summary>
        Times,

        /// <summary>
        /// Division.
        /// </summary>
        DivideBy,
    }
}
