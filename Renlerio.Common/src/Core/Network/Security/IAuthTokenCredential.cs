namespace Renlerio.Core.Network.Security
{
    /// <summary>
    /// A credential that authenticates with a bearer access token (sent as "Bearer " + token).
    /// </summary>
    public interface IAuthTokenCredential : IAuthCredential
    {
        /// <summary> The access token. </summary>
        string AccessToken { get; }
    }
}
