namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree
{
    /// <summary>
    /// Provides values for additive operators.
    /// </summary>
    public enum AdditiveOperator
    {
        /// <summary>
        /// Addition.
        /// </summary>
        Plus,

        /// <summary>
        /// Subtraction.
        /// </summary>
        Minus,
    }
}
