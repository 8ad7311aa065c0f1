using System;
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.BoolExprParser
{
    /// <summary>
    /// Raised by the boolean expression parsers when the token string does not match the grammar.
    /// </summary>
    [Serializable]
    public class ParserException : Exception
    {
        public ParserException(string message) : base(message) { }

        protected ParserException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
