/*
 * Declares a serializable exception that carries an HttpStatusCode alongside the usual message and
 * optional inner exception.
 */
using System;
using System.Net;
using Renlerio.Common;
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.Network.WebClients
{
    [Serializable]
    public class HttpStatusException : Exception
    {
        /// <summary>
        /// Set by each public constructor; being readonly, it cannot change after construction.
        /// </summary>
        public readonly HttpStatusCode StatusCode;
        public HttpStatusException(HttpStatusCode statusCode) => StatusCode = statusCode;
        public HttpStatusException(HttpStatusCode statusCode, string message) : base(message) => StatusCode = statusCode;
        public HttpStatusException(HttpStatusCode statusCode, string message, Exception inner) : base(message, inner) => StatusCode = statusCode;
        /// <summary>
        /// Hands the stored data to the base Exception constructor for restoring.
        /// </summary>
        protected HttpStatusException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
