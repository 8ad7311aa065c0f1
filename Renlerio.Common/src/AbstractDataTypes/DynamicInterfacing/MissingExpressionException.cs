/*
 * Signals that a channel holds no delegate for the requested result type.
 * ChannelExport.SelectDelegate throws it, and TrySelectDelegate turns it into a failed result. Its
 * constructors only forward to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Renlerio.Common.AbstractDataTypes.DynamicInterfacing
{
    public class MissingExpressionException : Exception
    {
        public MissingExpressionException()
        {
        }

        public MissingExpressionException(string message)
            : base(message)
        {
        }

        public MissingExpressionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected MissingExpressionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
