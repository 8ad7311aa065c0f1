/*
 * Declares an exception type that adds no data of its own beyond the message and inner exception
 * inherited from Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.Network.WebClients
{
    [Serializable]
    public class HttpClientRetiredException : Exception
    {
        public HttpClientRetiredException() { }
        public HttpClientRetiredException(string message) : base(message) { }
        public HttpClientRetiredException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Called by runtime serialization to rebuild the exception from stored data.
        /// </summary>
        protected HttpClientRetiredException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
