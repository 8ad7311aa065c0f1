/*
 * Plain holder for a recalculate call's target, client connection info and configuration header.
 */
using Renlerio.Services.WebConfigurator.Contracts;

namespace Renlerio.MPC.WebComponents.Configurator.UI.RecalculateLogic
{
    public class RecalculateParameters
    {
        public string IntegrationTarget;
        public ClientConnectInfo ConnectInfo;
        public ConfigHeader Header;
    }
}
