using System;
using Renlerio.Imaging.Script.Parsing;

namespace Renlerio.Imaging.Script.Interpretation
{
    /// <summary>
    /// An error while running a script, with the token it happened at.
    /// </summary>
    public sealed class RuntimeError : Exception
    {
        public RuntimeError(Token token, string message)
            : base(token != null && token.Line > 0 ? $"[line {token.Line}] {message}" : message)
        {
            Token = token;
        }

        public Token Token { get; }
    }
}
