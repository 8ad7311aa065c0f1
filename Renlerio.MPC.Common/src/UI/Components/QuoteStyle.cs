namespace Renlerio.MPC.Common.UI.Components
{
    /// <summary>
    /// Type of quote character used when formatting the value 
    /// of an attribute.
    /// </summary>
    public enum QuoteStyle
    {
        /// <summary>
        /// Use double quote characters.
        /// </summary>
        DoubleQuote = '\u0022',

        /// <summary>
        /// Use single quote characters.
        /// </summary>
        SingleQuote = '\u0027',
    }
}
