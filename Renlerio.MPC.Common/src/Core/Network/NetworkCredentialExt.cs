using System.Net;

namespace Renlerio.Core.Network
{
    public static class NetworkCredentialExt
    {
        /// <summary>
        /// The user name in the form DOMAIN\user, or the bare user name when the credential has no domain.
        /// </summary>
        public static string GetDomainAndUserName(this NetworkCredential credential) =>
            string.IsNullOrEmpty(credential.Domain) ? credential.UserName : credential.Domain + "\\" + credential.UserName;
    }
}
