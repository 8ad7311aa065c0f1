/*
 * The two kinds of token in a parsed format string: literal text or an identifier.
 */
namespace Renlerio.MPC.Common
{
    public enum FormatStringTokenType
    {
        Text,
        Identifier
    }
}
