namespace Renlerio.Core.Network.Security
{
    /// <summary>
    /// A credential that a service identifier or connect parameters carry to authenticate with a
    /// service (user name and password, OAuth client, or access token).
    /// </summary>
    public interface IAuthCredential
    {
        /// <summary> True when the credential holds what it needs to authenticate. </summary>
        bool IsValid { get; }
    }
}
