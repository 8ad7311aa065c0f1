/*
 * Defines the two integrator modes, Server and Client.
 */
using System.Configuration;

namespace Renlerio.MPC.Common.Integration.MSCrm.Configuration
{
    public enum IntegratorMode
    {
        Server,

        Client
    }
}
