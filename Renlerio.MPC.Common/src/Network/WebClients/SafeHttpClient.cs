/*
 * Sends HTTP requests through one HttpClient wrapped in a Polly policy, and hands back response
 * objects whose lifetime decides when that HttpClient is disposed. Every Send overload goes
 * through CreateResponse, which refuses new work once disposal has been requested and records each
 * response until it raises HasBeenRead. Dispose only marks the client as retired while responses
 * are outstanding; the last OnResponseHasBeenRead call then finishes the disposal. All three steps
 * lock on _httpClient, so they never interleave.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using Polly;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	///  Polly wrapper around httpclient.  Base interface
	/// </summary>
	public class SafeHttpClient : ISafeHttpClient, IDisposable
	{
		private readonly SafeHttpClientOptions _options;
		private readonly HttpClient _httpClient;
		private readonly IAsyncPolicy<HttpResponseMessage> _policy;

		/// <summary>
		/// Responses created but not yet read; while this set is non-empty, disposal of _httpClient
		/// is held off.
		/// </summary>
		private readonly HashSet<ISafeHttpResponseBase> _responses = new HashSet<ISafeHttpResponseBase>();
		public int ActiveRequests => this._responses.Count;

		public HttpRequestHeaders DefaultRequestHeaders => _httpClient.DefaultRequestHeaders;
		public long MaxResponseContentBufferSize => _httpClient.MaxResponseContentBufferSize;

		public SafeHttpClient(SafeHttpClientOptions options, HttpClientHandler customClientHandler = null)
		{
			this._options = options ?? throw new ArgumentNullException(nameof(options));
			this._policy = this._options.Policy ??
			               throw new ArgumentException("options must contain a resiliency policy.");

			// The configured Timeout goes to TimeoutHandler, which wraps the caller's handler or a
			// new HttpClientHandler; passing true makes disposing the HttpClient dispose that
			// handler chain too, including a handler the caller supplied.
			this._httpClient = new HttpClient(
				new TimeoutHandler(this._options.Timeout) { InnerHandler = customClientHandler ?? new HttpClientHandler() },
				true)
			{
				// HttpClient's built-in 100 second limit is disabled; the configured Timeout is
				// handed only to TimeoutHandler.
				Timeout = System.Threading.Timeout.InfiniteTimeSpan,
				BaseAddress = _options.BaseAddress
			};

			foreach (var (headerName, headerValue) in _options.DefaultRequestHeaders ?? Enumerable.Empty<(string, string)>())
				_httpClient.DefaultRequestHeaders.Add(headerName, headerValue);

			if (_options.MaxResponseContentBufferSize.HasValue)
				_httpClient.MaxResponseContentBufferSize = _options.MaxResponseContentBufferSize.Value;

			// Clamps the lease to what the int property can hold: 5 minutes gives 300000 ms, 30
			// days becomes int.MaxValue, and any negative span becomes -1. The setting sits on the
			// shared service point for BaseAddress, so other clients of that host see it too.
			ServicePointManager.FindServicePoint(_options.BaseAddress)
				.ConnectionLeaseTimeout = (int)Math.Max(-1, Math.Min(int.MaxValue, this._options.LeaseTimeout.TotalMilliseconds));
		}

		public ISafeHttpClient UseHttpClientHandler(HttpClientHandler handler)
		{
			// Builds a separate client from the same options; this instance is unaffected and
			// still needs disposing.
			return new SafeHttpClient(this._options, handler);
		}

		public void CancelPendingRequests() => this._httpClient.CancelPendingRequests();

		/// <summary>
		/// messageBuilder runs inside the policy delegate, so each retry builds a fresh
		/// HttpRequestMessage, as one message can't be sent twice. The send begins while
		/// CreateResponse holds its lock.
		/// </summary>
		public ISafeHttpResponse Send(Func<HttpRequestMessage> messageBuilder)
			=> CreateResponse(() => new SafeHttpResponse().AttachRequest(
				responseOp: this._policy.ExecuteAsync(() => this._httpClient.SendAsync(messageBuilder()))));

		/// <summary>
		/// contextData becomes the Polly context for the policy; the send itself ignores it.
		/// </summary>
		public ISafeHttpResponse Send(Func<HttpRequestMessage> messageBuilder, IDictionary<string, object> contextData)
			=> CreateResponse(() => new SafeHttpResponse().AttachRequest(
				responseOp: this._policy.ExecuteAsync(context => this._httpClient.SendAsync(messageBuilder()), contextData)));

		/// <summary>
		/// The token reaches both the policy and SendAsync, so it can stop retries as well as the
		/// request in flight.
		/// </summary>
		public ISafeHttpResponse Send(Func<HttpRequestMessage> messageBuilder, CancellationToken cToken)
			=> CreateResponse(() => new SafeHttpResponse().AttachRequest(
				responseOp: this._policy.ExecuteAsync(token => this._httpClient.SendAsync(messageBuilder(), token), cToken)));

		public ISafeHttpResponse Send(Func<HttpRequestMessage> messageBuilder, IDictionary<string, object> contextData, CancellationToken cToken)
			=> CreateResponse(() => new SafeHttpResponse().AttachRequest(
				responseOp: this._policy.ExecuteAsync((context, token) => this._httpClient.SendAsync(messageBuilder(), token), contextData, cToken)));

		public ISafeHttpResponse Send(Func<HttpRequestMessage> messageBuilder, HttpCompletionOption option)
			=> CreateResponse(() => new SafeHttpResponse().AttachRequest(
				responseOp: this._policy.ExecuteAsync(() => this._httpClient.SendAsync(messageBuilder(), option))));

		public ISafeHttpResponse Send(Func<HttpRequestMessage> messageBuilder, HttpCompletionOption option,
			CancellationToken cToken)
			=> CreateResponse(() => new SafeHttpResponse().AttachRequest(
				responseOp: this._policy.ExecuteAsync(token => this._httpClient.SendAsync(messageBuilder(), option, token), cToken)));

		public ISafeHttpResponse<TResult> Send<TResult>(Func<HttpRequestMessage> messageBuilder)
			=> CreateResponse(() => new SafeHttpResponse<TResult>().AttachRequest(
				responseOp: this._policy.ExecuteAsync(() => this._httpClient.SendAsync(messageBuilder()))));

		public ISafeHttpResponse<TResult> Send<TResult>(Func<HttpRequestMessage> messageBuilder, CancellationToken cToken)
			=> CreateResponse(() => new SafeHttpResponse<TResult>().AttachRequest(
				responseOp: this._policy.ExecuteAsync(token => this._httpClient.SendAsync(messageBuilder(), token), cToken)));

		public ISafeHttpResponse<TResult> Send<TResult>(Func<HttpRequestMessage> messageBuilder, HttpCompletionOption option)
			=> CreateResponse(() => new SafeHttpResponse<TResult>().AttachRequest(
				responseOp: this._policy.ExecuteAsync(() => this._httpClient.SendAsync(messageBuilder(), option))));

		public ISafeHttpResponse<TResult> Send<TResult>(Func<HttpRequestMessage> messageBuilder, HttpCompletionOption option,
			CancellationToken cToken)
			=> CreateResponse(() => new SafeHttpResponse<TResult>().AttachRequest(
				responseOp: this._policy.ExecuteAsync(token => this._httpClient.SendAsync(messageBuilder(), option, token), cToken)));
		#region Retirement Logic

		/// <summary>
		/// Thread-safe method of creating new Response objects.  Prevents race conditions when
		/// using the client from multiple threads while the client is attempting retirement.
		/// </summary>
		/// <param name="responseCreationDelegate"></param>
		/// <typeparam name="TResponse"></typeparam>
		/// <returns></returns>
		/// <exception cref="HttpClientRetiredException"></exception>
		private TResponse CreateResponse<TResponse>(Func<TResponse> responseCreationDelegate)
			where TResponse : ISafeHttpResponseBase
		{
			TResponse response;
			// Shares the _httpClient lock with OnResponseHasBeenRead and Dispose, so no response
			// is registered after disposal has been decided.
			lock (_httpClient)
			{
				if (!this._shouldDispose)
					response = responseCreationDelegate();
				else
					throw new HttpClientRetiredException();

				// Each response reports back when read; until then it stays in _responses and
				// holds off disposal.
				response.HasBeenRead += this.OnResponseHasBeenRead;
				this._responses.Add(response);
			}

			return response;
		}

		private void OnResponseHasBeenRead(object sender, EventArgs e)
		{
			if (!(sender is ISafeHttpResponseBase response))
				return;
			lock (_httpClient)
			{
				this._responses.Remove(response);
				response.HasBeenRead -= this.OnResponseHasBeenRead;

				// Retries the deferred disposal; Dispose re-enters this lock, which Monitor allows
				// on the same thread, and disposes only once _responses is empty.
				if (_shouldDispose)
					this.Dispose();
			}
		}

		private bool _shouldDispose;
		private bool _hasDisposed;
		protected virtual void Dispose(bool disposing)
		{
			lock (this._httpClient)
			{
				if (!this._shouldDispose)
					this._shouldDispose = true;
				// Example: Dispose with two unread responses only sets _shouldDispose; the first
				// read leaves one and returns here, the second empties the set and disposes
				// _httpClient. _hasDisposed stops a second disposal.
				if (this._hasDisposed || disposing == false || this._responses.Any())
					return;

				this._httpClient.Dispose();
				this._hasDisposed = true;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
		}
		#endregion
	}


}
