using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	/// Executes <see cref="ExecutionPlanBase"/>s against a REST api root through a
	/// <see cref="SafeHttpClient"/>: builds each plan's request, sends it under the client's policy
	/// (with the plan and the authentication strategy in the policy context), and hands the response
	/// to the plan, whose Completion then resolves. A transmission error aborts the plan. An
	/// unauthorized response is reported to the authentication strategy and the plan is sent once more.
	/// </summary>
	public class WebApiClient : IDisposable
	{
		private static long _lastCorrelationId;

		/// <summary> A new id for each plan, unique in the process. </summary>
		public static long NextCorrelationId => Interlocked.Increment(ref _lastCorrelationId);

		private readonly ISafeHttpClient _client;

		public Uri ApiUri { get; }
		public IAuthenticationStrategy AuthenticationStrategy { get; }

		public WebApiClient(Uri apiUri, SafeHttpClientOptions options, IAuthenticationStrategy authenticationStrategy = null)
		{
			ApiUri = apiUri ?? throw new ArgumentNullException(nameof(apiUri));
			AuthenticationStrategy = authenticationStrategy;
			_client = new SafeHttpClient(options, authenticationStrategy?.GetHttpClientHandler());
		}

		/// <summary>
		/// Executes the plan; the returned task ends when the plan's response has been handled.
		/// Await the plan's Completion for its result.
		/// </summary>
		public async Task ExecuteAsync(ExecutionPlanBase plan, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (plan == null)
				throw new ArgumentNullException(nameof(plan));
			if (plan.HasExecuted)
				throw new InvalidOperationException($"{nameof(ExecutionPlan)}({plan.CorrelationId}) has already been executed.");
			plan.HasExecuted = true;

			try
			{
				if (AuthenticationStrategy != null)
					await AuthenticationStrategy.AuthInitialization;

				for (var attempt = 0; ; attempt++)
				{
					if (AuthenticationStrategy != null)
						await AuthenticationStrategy.OnExecuteAsync(plan);

					var context = new Dictionary<string, object>
					{
						[Constants.ExecutionPlanContext] = plan,
						[Constants.AuthStrategyContext] = AuthenticationStrategy
					};
					Log.WriteDiagIf(ExecutionPlanBase.PlanStallLogLevel, $"{nameof(WebApiClient)} sending {plan.Method} for {plan.CorrelationId}");
					var retry = false;
					await _client.Send(() => plan.BuildInternal(ApiUri), context, cancellationToken)
						.ReadAsync(async response =>
						{
							if (response.StatusCode == HttpStatusCode.Unauthorized && AuthenticationStrategy != null && attempt == 0)
							{
								await AuthenticationStrategy.OnUnauthorizedAsync();
								retry = true;
								return;
							}
							await plan.HandleResponseInternalAsync(response);
						});
					if (!retry)
						return;
				}
			}
			catch (Exception ex)
			{
				plan.Abort(ex);
				throw;
			}
		}

		public void Dispose() => _client.Dispose();
	}
}
