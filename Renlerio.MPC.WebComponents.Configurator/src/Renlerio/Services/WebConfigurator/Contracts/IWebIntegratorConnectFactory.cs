using Renlerio.MPC.Common.Integration;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    /// <summary>A platform of record that builds its own integrator connection from a client's connect info.</summary>
    public interface IWebIntegratorConnectFactory
    {
        IWebIntegratorConnect ConnectParametersFrom(ClientConnectInfo connectInfo, ConfigHeader configHeader);
    }
}
