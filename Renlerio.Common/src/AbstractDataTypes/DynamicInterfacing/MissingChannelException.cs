/*
 * Signals a request for a channel that was never allocated. ChannelEngine.Export throws it, and
 * both TryExport extensions turn it into ChannelExport.Error. Its constructors only forward to
 * Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Renlerio.Common.AbstractDataTypes.DynamicInterfacing
{
    public class MissingChannelException : Exception
    {
        public MissingChannelException()
        {
        }

        public MissingChannelException(string message)
            : base(message)
        {
        }

        public MissingChannelException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected MissingChannelException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
