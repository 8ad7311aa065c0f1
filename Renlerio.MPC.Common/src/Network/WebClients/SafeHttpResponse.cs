/*
 * Wraps a pending HTTP send so that its result can be consumed exactly once through a caller's
 * handler while the wait is timed. A caller first calls AttachRequest, which records the start
 * time and starts the stopwatch, then makes a single ReadAsync call. Every ReadAsync overload goes
 * through ReadInternalAsync, so the two derived classes only adapt the handler's shape.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	/// A response of <see cref="SafeHttpClient"/>: the pending send, timed from its start, read once
	/// through a handler. Reading (or failing to read) disposes the response message and raises
	/// <see cref="HasBeenRead"/>, which lets a retiring client dispose itself.
	/// </summary>
	public abstract class SafeHttpResponseBase : ISafeHttpResponseBase
	{
		private readonly Stopwatch _watch = new Stopwatch();
		private Task<HttpResponseMessage> _responseOp;
		/// <summary>
		/// Read flag: 0 until the first read, then 1 for good. It is an int because
		/// Interlocked.Exchange needs one.
		/// </summary>
		private int _hasBeenRead;

		public DateTimeOffset StartTime { get; private set; }
		public TimeSpan Elapsed => _watch.Elapsed;

		/// <summary> The response's status code; 0 until the response has arrived. </summary>
		public HttpStatusCode StatusCode { get; private set; }

		public event EventHandler HasBeenRead;

		/// <summary>
		/// Must run before any read, since ReadInternalAsync awaits _responseOp without checking
		/// it.
		/// </summary>
		protected void Attach(Task<HttpResponseMessage> responseOp)
		{
			StartTime = DateTimeOffset.Now;
			_watch.Start();
			_responseOp = responseOp ?? throw new ArgumentNullException(nameof(responseOp));
		}

		protected async Task<TResult> ReadInternalAsync<TResult>(Func<HttpResponseMessage, Task<TResult>> responseHandlerAsync)
		{
			if (responseHandlerAsync == null)
				throw new ArgumentNullException(nameof(responseHandlerAsync));
			// Exchange sets the flag and returns the old value in one atomic step, so of two
			// concurrent readers only one sees 0. The flag stays set even when the read fails, so
			// a response is never read twice.
			if (Interlocked.Exchange(ref _hasBeenRead, 1) != 0)
				throw new InvalidOperationException("The response has already been read.");

			HttpResponseMessage response = null;
			try
			{
				response = await _responseOp.ConfigureAwait(false);
				// Stopping here makes Elapsed cover only the wait for the response, not the
				// handler's run time. The stop in finally covers a send that throws, and stopping
				// an already stopped watch changes nothing.
				_watch.Stop();
				StatusCode = response.StatusCode;
				return await responseHandlerAsync(response).ConfigureAwait(false);
			}
			finally
			{
				_watch.Stop();
				// The response is null when the send itself failed. The handler must not keep the
				// message beyond its own return, because it is disposed here.
				response?.Dispose();
				// Raised after disposal on success and failure alike.
				HasBeenRead?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public class SafeHttpResponse : SafeHttpResponseBase, ISafeHttpResponse
	{
		public SafeHttpResponse AttachRequest(Task<HttpResponseMessage> responseOp)
		{
			Attach(responseOp);
			return this;
		}

		public Task ReadAsync(Func<HttpResponseMessage, Task> responseHandlerAsync)
			=> ReadInternalAsync<bool>(async response => { await responseHandlerAsync(response).ConfigureAwait(false); return true; });

		public Task ReadAsync(Action<HttpResponseMessage> responseHandler)
			=> ReadInternalAsync(response => { responseHandler(response); return Task.FromResult(true); });
	}

	public class SafeHttpResponse<TResult> : SafeHttpResponseBase, ISafeHttpResponse<TResult>
	{
		public SafeHttpResponse<TResult> AttachRequest(Task<HttpResponseMessage> responseOp)
		{
			Attach(responseOp);
			return this;
		}

		public Task<TResult> ReadAsync(Func<HttpResponseMessage, Task<TResult>> responseHandlerAsync)
			=> ReadInternalAsync(responseHandlerAsync);

		public Task<TResult> ReadAsync(Func<HttpResponseMessage, TResult> responseHandler)
			=> ReadInternalAsync(response => Task.FromResult(responseHandler(response)));
	}
}
