/*
 * Declares an authentication strategy that supplies the HttpClientHandler, runs an async hook for
 * each execution plan, and has another hook named for unauthorized responses.
 */
namespace Renlerio.MPC.Common.Network.WebClients.Authentication
{
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    public interface IAuthenticationStrategy
    {
        HttpClientHandler GetHttpClientHandler();
        Task OnExecuteAsync(ExecutionPlanBase plan);
        Task OnUnauthorizedAsync();
    }
}
