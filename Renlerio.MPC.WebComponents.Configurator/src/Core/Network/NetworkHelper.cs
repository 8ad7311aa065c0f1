using Renlerio.Core.Network.Security;

namespace Renlerio.Core.Network
{
    public static class NetworkHelper
    {
        /// <summary>
        /// The credential of a user name ("DOMAIN\user" or "user") and password that a client hands
        /// over; null when both are blank, so no credentials count as specified.
        /// </summary>
        public static IAuthCredential BuildAuthCredentials(string userName, string password)
        {
            if (string.IsNullOrWhiteSpace(userName) && string.IsNullOrWhiteSpace(password)) return null;
            return new UserNamePasswordCredential(Renlerio.Common.Network.NetworkHelper.BuildCredentials(userName, password));
        }
    }
}
