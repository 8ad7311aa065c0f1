/*
 * Supplies connection credentials for the web integrator: either none until the property is set,
 * or a user-name/password credential built from the two strings given to the constructor.
 */
using Renlerio.Core.Network;
using Renlerio.Core.Network.Security;
using static Renlerio.Common.Network.NetworkHelper;

namespace Renlerio.MPC.Common.Integration;

public sealed class GenericConnectParameters : IWebIntegratorConnect
{
    public GenericConnectParameters()
    {
    }

    public GenericConnectParameters(string userName, string password)
    {
        AuthCredentials = new UserNamePasswordCredential(userName.BuildCredentials(password));
    }

    #region IWebIntegratorConnect implementation

    public IAuthCredential AuthCredentials { get; set; }

    #endregion // IWebIntegratorConnect implementation
}
