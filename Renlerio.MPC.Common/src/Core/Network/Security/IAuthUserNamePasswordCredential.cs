using System.Net;

namespace Renlerio.Core.Network.Security
{
    /// <summary>
    /// A user name and password credential (Windows/basic authentication, or an OAuth password grant).
    /// </summary>
    public interface IAuthUserNamePasswordCredential : IAuthCredential
    {
        string UserName { get; }
        string Password { get; }
        string Domain { get; }

        /// <summary> True for the stand-in credential used when none was given (the process's own identity). </summary>
        bool IsDefault { get; }

        NetworkCredential ToNetworkCredential();
    }
}
