/*
 * Declares an HTTP client wrapper whose Send overloads take a factory that builds the
 * HttpRequestMessage rather than the message itself. Each returns a response object that is read
 * by passing a handler to ReadAsync, and the generic forms let that handler produce a typed
 * result. Every response exposes its start time, elapsed time and status code, plus a HasBeenRead
 * event.
 */
namespace Renlerio.MPC.Common.Network.WebClients
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;

    public interface ISafeHttpClient : IDisposable
    {
        int ActiveRequests { get; }

        HttpRequestHeaders DefaultRequestHeaders { get; }
        long MaxResponseContentBufferSize { get; }

        void CancelPendingRequests();

        /// <summary>
        /// Returns ISafeHttpClient, so the handler can be set and a Send issued in one chained
        /// expression.
        /// </summary>
        ISafeHttpClient UseHttpClientHandler(HttpClientHandler handler);

        /// <summary>
        /// A factory can create a new message whenever one is needed, which matters because
        /// HttpClient refuses to send the same HttpRequestMessage instance twice.
        /// </summary>
        ISafeHttpResponse Send(Func<HttpRequestMessage> messageBuilder);

        ISafeHttpResponse Send(Func<HttpRequestMessage> messageBuilder, System.Collections.Generic.IDictionary<string, object> contextData);

        ISafeHttpResponse Send(Func<HttpRequestMessage> messageBuilder, CancellationToken cToken);

        ISafeHttpResponse Send(Func<HttpRequestMessage> messageBuilder, System.Collections.Generic.IDictionary<string, object> contextData, CancellationToken cToken);

        /// <summary>
        /// With HttpCompletionOption.ResponseHeadersRead, HttpClient returns once headers arrive
        /// instead of buffering the body up to MaxResponseContentBufferSize.
        /// </summary>
        ISafeHttpResponse Send(Func<HttpRequestMessage> messageBuilder, HttpCompletionOption option);

        ISafeHttpResponse Send(Func<HttpRequestMessage> messageBuilder, HttpCompletionOption option, CancellationToken cToken);

        ISafeHttpResponse<TResult> Send<TResult>(Func<HttpRequestMessage> messageBuilder);

        ISafeHttpResponse<TResult> Send<TResult>(Func<HttpRequestMessage> messageBuilder, CancellationToken cToken);

        ISafeHttpResponse<TResult> Send<TResult>(Func<HttpRequestMessage> messageBuilder, HttpCompletionOption option);

        ISafeHttpResponse<TResult> Send<TResult>(Func<HttpRequestMessage> messageBuilder, HttpCompletionOption option, CancellationToken cToken);
    }

    public interface ISafeHttpResponse : ISafeHttpResponseBase
    {
        Task ReadAsync(Func<HttpResponseMessage, Task> responseHandlerAsync);

        Task ReadAsync(Action<HttpResponseMessage> responseHandler);
    }

    public interface ISafeHttpResponseBase
    {
        TimeSpan Elapsed { get; }
        DateTimeOffset StartTime { get; }
        System.Net.HttpStatusCode StatusCode { get; }

        event EventHandler HasBeenRead;
    }

    public interface ISafeHttpResponse<TResult> : ISafeHttpResponseBase
    {
        Task<TResult> ReadAsync(Func<HttpResponseMessage, Task<TResult>> responseHandlerAsync);

        Task<TResult> ReadAsync(Func<HttpResponseMessage, TResult> responseHandler);
    }
}
