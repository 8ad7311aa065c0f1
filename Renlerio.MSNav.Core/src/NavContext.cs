using Renlerio.Common.Diagnostics;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.Core.Utility.Diagnostics;

namespace Renlerio.MSNav.Core
{
    /// <summary>
    /// Container for specifying connection and authentication information when connecting to MS Dynamics NAV.
    /// </summary>
    public class NavContext
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="navIdentifier">Dictionary type parameter with connection information, such as IsOnline/IsFailoverServer, NAVServerInstance, NAVServiceURL, URI, ConfigurationServiceURI, Company and NetworkCredential properties</param>
        /// <param name="diagLog">Diagnostic Log</param>
        public NavContext(NavIdentifier navIdentifier, DiagLog diagLog = null)
        {
            NavIdentifier = navIdentifier;
            DiagLog = diagLog;
        }

        /// <summary>
        /// This HTTP Bearer Token is a 'bearer' token, and is sent in an HTTP header parameter called 'Authorization' with value {tokenType} {accessToken}, where tokenType is 'Bearer' and accessToken is the access token string.
        /// </summary>
        public string OAuthHeaderToken { get; set; }

        /// <summary>
        /// Identifier for the NAV Context.
        /// </summary>
        public NavIdentifier NavIdentifier { get; }

        /// <summary>
        /// Diagostic Log
        /// </summary>
        public DiagLog DiagLog { get; }

        /// <summary>
        /// Writes a warning to the diagnostic log if the NAV context is not set up properly for online authentication.
        /// </summary>
        public void CheckOnlineAuth()
        {
            // The first warning covers an online context with no auth type chosen; the second
            // fires whenever OAuth is chosen without a token, online or not. Both only write to
            // the log and never throw, and nothing is written when DiagLog is null.
            if (NavIdentifier.IsOnline() && NavIdentifier.OnlineAuthType == NavOnlineAuthType.Unknown)
            {
                DiagLog?.WriteIf(1, $"Warning:  NAV context specifies IsOnline is '{NavIdentifier.IsOnline()}', but online auth type is '{NavIdentifier.OnlineAuthType}'.");
            }
            if (NavIdentifier.OnlineAuthType == NavOnlineAuthType.OAuth && string.IsNullOrEmpty(OAuthHeaderToken))
            {
                DiagLog?.WriteIf(1, $"Warning:  NAV context specifies online auth type of '{NavIdentifier.OnlineAuthType}', but OAuthHeaderToken is blank.");
            }
        }

        /// <summary>
        /// Returns a new context with a cloned identifier; the diagnostic log is shared with the
        /// original, and the token string is carried over.
        /// </summary>
        public NavContext Clone()
        {
            return new NavContext(NavIdentifier.Clone(), DiagLog) { OAuthHeaderToken = OAuthHeaderToken };
        }

        /// <summary>
        /// Same as Clone, except the identifier comes from CloneWithoutCompany, so the copy has no
        /// company.
        /// </summary>
        public NavContext CloneWithoutCompany()
        {
            return new NavContext(NavIdentifier.CloneWithoutCompany(), DiagLog) { OAuthHeaderToken = OAuthHeaderToken };
        }

        /// <summary>
        /// Builds a multi-line text that starts with a line break, with linePrefix on each line.
        /// The nested identifier text gets extra indentation that lines up with the column after
        /// the labels.
        /// </summary>
        public virtual string ToDebugString(string linePrefix = "")
        {
            string result = $@"
{linePrefix}OAuthHeaderToken: {Diag.SensitiveStringInfo(OAuthHeaderToken)}
{linePrefix}NavIdentifier   : {Diag.ObjectInfo(NavIdentifier, o => o.ToDebugString(linePrefix + "                "))}";

            return result;
        }

    }

}
