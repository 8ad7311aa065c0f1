/*
 * Exception type for an unsupported browser, with a fixed default message, an optional user-agent
 * suffix, and serialization support.
 */
using System;
using System.Runtime.Serialization;

namespace Renlerio.MPC.WebComponents.Configurator
{
    [Serializable]
    class UnsupportedBrowserException : ApplicationException
    {
        public UnsupportedBrowserException()
            : base("Unsupported browser version") { }

        /// <summary>
        /// The user agent is concatenated after a colon, so a null agent yields the message ending
        /// in ": ".
        /// </summary>
        public UnsupportedBrowserException(string userAgent)
            : base("Unsupported browser version: " + userAgent) { }
        public UnsupportedBrowserException(string message, Exception innerException)
            : base(message, innerException) { }
        /// <summary>
        /// Deserialization constructor that rebuilds the exception from SerializationInfo, as
        /// expected of a [Serializable] exception type.
        /// </summary>
        protected UnsupportedBrowserException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
