namespace Renlerio.MPC.Common.Compiler
{
    /// <summary>
    /// Gives translators token types and a grammar shared across one translation.
    /// </summary>
    internal interface ITranslateContext
    {
        /// <summary>
        /// Gets the table of TokenType values known so far. If the array is null or has no entries, it will return the database TokenTypes. 
        /// </summary>
        TokenType[] GetTokenTypes();

        /// <summary>
        /// Gets a Bool Formula grammar. If one is not forged, then it will forge one and cache it for later use. 
        /// </summary>
        IGrammar GetBoolFormulaGrammar();
    }
}
