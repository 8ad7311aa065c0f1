using Renlerio.Common.Diagnostics;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.Core.Utility.Diagnostics;

namespace Renlerio.MSNav.Core
{

    /// <summary>
    /// Container for specifying connection and authentication information when connecting to MS Dynamics NAV.
    /// </summary>
    public sealed class NavRuntimeContext : NavContext
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="navIdentifier">Dictionary type parameter with connection information, such as IsOnline/IsFailoverServer, NAVServerInstance, NAVServiceURL, URI, ConfigurationServiceURI, Company and NetworkCredential properties</param>
        /// <param name="diagLog">Diagnostic Log</param>
        /// <param name="navEntityType">Type of the entity.</param>
        /// <param name="navEntityId">NAV Entity Identifier</param>
        public NavRuntimeContext(NavIdentifier navIdentifier, DiagLog diagLog, MSNavEntityType navEntityType, string navEntityId, WebIntegratorMessageChannels messageChannels, WebIntegratorMessageChannels messageChannelsForExtension)
            : base(navIdentifier, diagLog)
        {
            // These values are set once here; the properties are get-only, so a context for
            // another entity needs a new instance.
            NavEntityType = navEntityType;
            NavEntityId = navEntityId;
            MessageChannels = messageChannels;
            MessageChannelsForExtension = messageChannelsForExtension;
        }

        public MSNavEntityType NavEntityType { get; }

        public string NavEntityId { get; }

        public WebIntegratorMessageChannels MessageChannels { get; }

        public WebIntegratorMessageChannels MessageChannelsForExtension { get; }

        /// <summary>
        /// Lists the entity type and id first and the identifier before the token, which is not the
        /// order the base class uses. Message channels are left out.
        /// </summary>
        public override string ToDebugString(string linePrefix = "")
        {
            string result = $@"
{linePrefix}NavEntityType   : {Diag.EnumInfo(NavEntityType)}
{linePrefix}NavEntityId     : {Diag.StringInfo(NavEntityId)}
{linePrefix}NavIdentifier   : {Diag.ObjectInfo(NavIdentifier, o=>o.ToDebugString(linePrefix + "                "))}
{linePrefix}OAuthHeaderToken: {Diag.SensitiveStringInfo(OAuthHeaderToken)}";

            return result;
        }
    }
}
