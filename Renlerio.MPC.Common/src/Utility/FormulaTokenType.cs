namespace Renlerio.MPC.Common.Utility
{
    /// <summary>
    /// Determines the type of data in a <see cref="FormulaToken.Text"/>
    /// </summary>
    public enum FormulaTokenType
    {
        /// <remarks>
        /// Element is a Property in the current context.
        /// <para>
        /// This is the default value when the value is not set.
        /// </para>
        /// </remarks>
        Property,

        /// <summary>
        /// <para>
        /// Token is user-entered text in the formula language. 
        /// </para>
        /// <para>
        /// Must be a literal value type.
        /// </para>
        /// </summary>
        Literal,

        /// <summary>
        /// <para>
        /// Text contains some special meaning and must be handled carefully.
        /// </para>
        /// <para>
        /// The remainder depends on the value of <see
        /// cref="SpecialFormulaTokenType"/>
        /// </para>
        /// </summary>
        Special
    }
}
