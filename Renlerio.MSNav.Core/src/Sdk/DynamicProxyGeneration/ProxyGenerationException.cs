/*
 * Exception raised when generating or compiling proxy code reports errors, its message listing
 * each one.
 */
using System;
using System.Runtime.Serialization;

namespace Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration
{
    [Serializable]
    public class ProxyGenerationException : Exception
    {
        public ProxyGenerationException()
        {}

        public ProxyGenerationException(string message)
            : base(message)
        {}

        public ProxyGenerationException(string message, Exception inner)
            : base(message, inner)
        {}

        /// <summary>
        /// Lets the exception be rebuilt when it is deserialized.
        /// </summary>
        protected ProxyGenerationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {}
    }
}
