using System;
using System.Runtime.Serialization;

namespace Renlerio.MPC.Utilities.DynamicServiceProxy.Exceptions
{
    /// <summary>
    /// The metadata could not be read, turned into code, or compiled.
    /// </summary>
    [Serializable]
    public class ProxyGenerationException : Exception
    {
        public ProxyGenerationException(string message)
            : base(message)
        {}

        public ProxyGenerationException(string message, Exception inner)
            : base(message, inner)
        {}

        protected ProxyGenerationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {}
    }
}
