/*
 * Exception subclass with no members of its own; each constructor passes its arguments to the
 * matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.FormulaParsing
{
    [Serializable]
    public class FormulaParserException : Exception
    {
        public FormulaParserException() { }

        public FormulaParserException(string message) : base(message) { }

        public FormulaParserException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Restores the exception from serialized data when the object is deserialized.
        /// </summary>
        protected FormulaParserException( SerializationInfo info, StreamingContext context ) : base(info, context) { }
    }
}
