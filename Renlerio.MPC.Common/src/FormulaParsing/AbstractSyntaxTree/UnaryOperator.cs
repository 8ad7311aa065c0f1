namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    /// <summary>
    /// Provides values for unary operators.
    /// </summary>
    public enum UnaryOperator
    {
        /// <summary>
        /// Indicates a positive sign.
        /// </summary>
        PositiveSign,
        /// <summary>
        /// Indicates a negative sign.
        /// </summary>
        NegativeSign
    }
}
