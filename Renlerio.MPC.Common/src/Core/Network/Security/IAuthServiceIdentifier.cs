namespace Renlerio.Core.Network.Security
{
    /// <summary>
    /// Identifies a service together with the credential used to authenticate with it.
    /// </summary>
    public interface IAuthServiceIdentifier
    {
        IAuthCredential AuthCredentials { get; }

        /// <summary> A copy of the identifier that authenticates with <paramref name="withCredential"/>. </summary>
        IAuthServiceIdentifier Clone(IAuthCredential withCredential);
    }
}
