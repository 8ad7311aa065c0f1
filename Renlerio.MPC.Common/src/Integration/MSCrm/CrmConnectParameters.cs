using System;
using Renlerio.Core.Network.Security;

namespace Renlerio.MPC.Common.Integration.MSCrm
{
    /// <summary>
    ///		Container class for Microsoft CRM portal connection parameters.
    /// </summary>
    public sealed class CrmConnectParameters: IWebIntegratorConnect
    {
        #region Construction

        public CrmConnectParameters()
        {
            // Starts out with an unspecified organization rather than null, so readers need no
            // null check.
            Organization = CrmOrganizationIdentifier.Unspecified;

            // Default headers
            UserId = Guid.Empty;
            HeaderId = Guid.Empty;
            HeaderLogicalName = CrmName.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        ///		Gets/sets the Microsoft CRM authentication credentials.
        /// </summary>
	    public IAuthCredential AuthCredentials { get; set; }
	    /// <summary>
        ///		Gets/sets the Microsoft CRM portal organization identifier.
        /// </summary>
	    public CrmOrganizationIdentifier Organization { get; set; }

	    /// <summary>
        ///		Gets/sets the Microsoft CRM portal current user identifier.
        /// </summary>
        public Guid UserId { get; set; }

	    public string PortalUserId { get; set; }
	    public string PortalCompanyId { get; set; }
	    public string PortalWebsiteId { get; set; }
	    /// <summary>
	    /// Starts empty, together with HeaderId, meaning no header record is given.
	    /// </summary>
	    public CrmName HeaderLogicalName { get; set; }
	    public Guid HeaderId { get; set; }

	    /// <summary>
        ///		Gets whether <see cref="CrmConnectParameters.AuthCredentials"/> has been set with credentials explictly.
        /// </summary>
        public bool HasAuthCredentialsSpecified
        {
            // Null means no credentials were given explicitly and the caller's defaults apply.
            get { return AuthCredentials != null; }
        }
        #endregion
    }
}
