using System;
using System.DirectoryServices.ActiveDirectory;
using System.Net;

namespace Renlerio.Common.Network
{
    public static class NetworkHelper
    {
        #region Credentials 

        public static NetworkCredential BuildCredentials(this string userName, string password)
        {
            NetworkCredential netCredential;
            // An empty credential is returned only when both user name and password are blank. A
            // null or empty user name with a password goes on to SplitDomainUserName, which throws
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(userName) && string.IsNullOrWhiteSpace(password))
            {
                netCredential = new NetworkCredential();
            }
            else
            {
                string domain, newUserName;
                SplitDomainUserName(userName, out domain, out newUserName);
                // The domain is upper-cased: corp\svc gives user svc and domain CORP, and a name
                // with no backslash gives an empty domain.
                netCredential = new NetworkCredential(newUserName, password, domain.ToUpperInvariant());
            }
            return netCredential;
        }
        #endregion

        #region Domain

        public static void SplitDomainUserName(string userName, out string domain, out string newUserName)
        {
            if (String.IsNullOrEmpty(userName))
            {
                throw new ArgumentException("Invalid user name.");
            }

            // Only the first backslash splits the name: a\b\c gives domain a and user b\c.
            int whackIndex = userName.IndexOf('\\');
            if (whackIndex >= 0)
            {
                domain = userName.Substring(0, whackIndex);
                newUserName = userName.Substring(whackIndex + 1);
            }
            else
            {
                domain = String.Empty;
                newUserName = userName;
            }
        }

        public static string GetFullyQualifiedDomainName(string friendlyDomainName)
        {
            // Asks Active Directory for the domain named by friendlyDomainName and returns that
            // domain's Name.
            DirectoryContext directoryContext = new DirectoryContext(DirectoryContextType.Domain, friendlyDomainName);
            Domain domain = Domain.GetDomain(directoryContext);
            return domain.Name;
        }
        #endregion

        #region Proxy

        public static IWebProxy GetProxyServer(ICredentials credentials = null)
        {
            // Starts from the system-configured proxy. Credentials are set only when given;
            // otherwise the proxy keeps its own.
            IWebProxy inetProxy = WebRequest.GetSystemWebProxy();

            if (credentials != null)
            {
                inetProxy.Credentials = credentials;
            }

            return inetProxy;
        }
        #endregion
    }
}
