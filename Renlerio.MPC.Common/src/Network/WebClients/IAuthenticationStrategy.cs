/*
 * Declares what an authentication strategy supplies to a web client: an HTTP client handler, a
 * lazily awaited initialization result, a callback that takes an execution plan, and a callback
 * for unauthorized responses.
 */
using Renlerio.Common.Threading;
using Renlerio.MPC.Common.Network.WebClients;
using System.Net.Http;
using System.Threading.Tasks;

namespace Renlerio.MPC.Common.Network.WebClients
{
	public interface IAuthenticationStrategy
	{
		HttpClientHandler GetHttpClientHandler();

		AsyncLazy<bool> AuthInitialization
		{
			get;
		}

		Task OnExecuteAsync(ExecutionPlanBase plan);

		Task OnUnauthorizedAsync();
	}
}
