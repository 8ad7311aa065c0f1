using System;

namespace Renlerio.MPC.Common.Utility
{
    /// <summary>
    /// Base class for all formula tokens
    /// </summary>
    public abstract class FormulaTokenBase
    {
        public abstract string GetFormulaText();

        public abstract string GetDisplayText();

        public abstract string GetPropSheetText();

        public abstract string GetSqlText();

        /// <summary>
        /// Set only by the constructor, so it never changes afterwards.
        /// </summary>
        public FormulaTokenType Type { get; private set; }

        protected FormulaTokenBase(FormulaTokenType type)
        {
            Type = type;
        }

        /// <summary>
        /// Instantiates a token subclass based on the token string.  The token string is
        /// the persisted version of a formula token.
        /// </summary>
        /// <param name="tokenString">string to parse</param>
        /// <returns>a token object, or null if the tokenString is null</returns>
        public static FormulaTokenBase Parse(string tokenString)
        {
            if (tokenString == null)
                return null;

            FormulaTokenBase token = null;
            // Literal is checked before special, so a string matching both becomes a literal;
            // reordering these tests changes results.
            if (LiteralFormulaToken.IsLiteralToken(tokenString))
            {
                token = LiteralFormulaToken.Parse(tokenString);
            }
            else if (SpecialFormulaToken.IsSpecialToken(tokenString))
            {
                token = SpecialFormulaToken.Parse(tokenString);
            }
            else // property special casing
            {
                // Any string that is neither literal nor special, including an empty string,
                // becomes a property token here.
                token = PropertyFormulaToken.Parse(tokenString);
            }

            return token;
        }
    }
}
