using Renlerio.Core.Network.Security;
using System;
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Integration.D365Commerce
{
    /// <summary>
    /// Connect parameters that describe how Commerce Runtime Engine instance is to be accessed, the organization and operating unit under which the configuration is being managed, and the permissions needed to perform the operations
    /// </summary>
    public class D365CommerceConnectParameters : IWebIntegratorConnect, ID365CommerceIdentifier
    {
        #region Authentication
        /// <summary>
        /// Credentials used for authentication
        /// </summary>
        public IAuthCredential AuthCredentials { get; set; }
        #endregion

        #region Clone
        /// <summary>
        /// Produce a duplicate copy of this instance
        /// </summary>
        /// <returns>A unique instance, with identical field parameters</returns>
        public object Clone() => new D365CommerceConnectParameters { AuthScopes = AuthScopes, CommerceEngineUri = CommerceEngineUri, OperatingUnitNumber = OperatingUnitNumber, AuthCredentials = AuthCredentials };

        /// <summary>
        /// Produce a duplicate copy of this instance
        /// </summary>
        /// <param name="withCredential">Authenication credential to utilize on cloned instance</param>
        /// <returns>A unique instance of the service identifier</returns>
        public IAuthServiceIdentifier Clone(IAuthCredential withCredential) => new D365CommerceConnectParameters { AuthScopes = AuthScopes, CommerceEngineUri = CommerceEngineUri, OperatingUnitNumber = OperatingUnitNumber, AuthCredentials = withCredential };
        #endregion

        #region ID365CommerceIdentifier
        /// <summary>
        /// Specifies the permissions requested, once authenticated
        /// </summary>
        public ICollection<string> AuthScopes { get; set; }

        /// <summary>
        /// Base URI of Commerce Runtime server
        /// </summary>
        public Uri CommerceEngineUri { get; set; }

        /// <summary>
        /// Operating unit id
        /// </summary>
        public string OperatingUnitNumber { get; set; }

        /// <summary>
        /// Reference to application logging utility and other source of variables referenced throughout the subroutine templates embedded within the configuration package
        /// </summary>
        public ID365CommerceConfigurableContext ConfigurableContext { get; set; }
        #endregion        
    }
}
