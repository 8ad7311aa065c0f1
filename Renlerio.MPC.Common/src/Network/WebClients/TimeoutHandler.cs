using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	/// Cancels a request that has not completed within the timeout and reports it as a
	/// <see cref="TimeoutException"/>; a cancellation by the caller's token stays an
	/// <see cref="OperationCanceledException"/>.
	/// </summary>
	public class TimeoutHandler : DelegatingHandler
	{
		public TimeSpan Timeout { get; }

		public TimeoutHandler(TimeSpan timeout) => Timeout = timeout;

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
			{
				if (Timeout != System.Threading.Timeout.InfiniteTimeSpan)
					cts.CancelAfter(Timeout);
				try
				{
					return await base.SendAsync(request, cts.Token).ConfigureAwait(false);
				}
				catch (OperationCanceledException ex) when (!cancellationToken.IsCancellationRequested)
				{
					throw new TimeoutException($"The request to {request.RequestUri} timed out after {Timeout}.", ex);
				}
			}
		}
	}
}
