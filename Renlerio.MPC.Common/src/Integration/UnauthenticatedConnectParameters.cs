/*
 * Supplies web integrator connection parameters with no credentials; AuthCredentials stays null
 * unless a caller sets it.
 */
using Renlerio.Core.Network.Security;

namespace Renlerio.MPC.Common.Integration;

public sealed class UnauthenticatedConnectParameters : IWebIntegratorConnect
{
    public UnauthenticatedConnectParameters()
    {
    }

    #region IWebIntegratorConnect implementation

    public IAuthCredential AuthCredentials { get; set; }

    #endregion // IWebIntegratorConnect implementation
}
