/*
 * Checks the credentials of a configurator request, in most cases by logging in through the
 * configured integrator. ValidateAuthCredentials picks a validator by the runtime type of the
 * connect info. Some validators first reject blank fields. Every connecting validator then
 * confirms an integrator is configured, requires it to implement IWebIntegrator4, builds
 * parameters with ConnectionHelper and throws when Connect returns false. Any failure reaches the
 * caller as a FaultException after being logged, while the WCF user name validator override
 * rejects every call outright.
 */
using Exp = Renlerio.MPC.Common.Integration;
using Contr = Renlerio.Services.WebConfigurator.Contracts;
using System;
using System.ServiceModel;
using System.Web.Configuration;

namespace Renlerio.Services.WebConfigurator
{
    public sealed class UserNameAuth : System.IdentityModel.Selectors.UserNamePasswordValidator
    {
        /// <summary>
        /// When overridden in a derived class, validates the specified username and password.
        /// </summary>
        /// <param name="userName">The username to validate.</param>
        /// <param name="password">The password of the username.</param>
        /// <exception cref="System.ServiceModel.FaultException">Exception thrown whenever we aren't using UserName authentication because this service
        /// only uses custom authentication.</exception>
        public override void Validate(string userName, string password)
        {
            // Throws for every input, so any binding that routes user name tokens to this
            // validator fails those requests with a fault. The credentials themselves are never
            // examined.
            throw new System.ServiceModel.FaultException("UserName authentication not implemented on this service.");
        }

        #region internal methods

        /// <summary>
        /// Returns normally only when the credentials are accepted; otherwise it throws a
        /// FaultException. The optional header is passed on only to the Salesforce and D365
        /// Commerce validators.
        /// </summary>
        internal static void ValidateAuthCredentials(Contr.ClientConnectInfo connectInfo, Contr.ConfigHeader header = null)
        {
            try
            {
                // The type tests follow the same order as ConnectionHelper.Build, so both methods
                // settle on the same platform for a given connect info type.
                if (connectInfo is Contr.UnauthenticatedConnectInfo)
                {
                    validateUnauthCredentials();
                    return;
                }

                Contr.MSCrmClientConnectInfo crmConnectInfo = connectInfo as Contr.MSCrmClientConnectInfo;
                if (crmConnectInfo != null)
                {
                    validateCrm50AuthCredentials(crmConnectInfo);
                    return;
                }

                Contr.MSNavClientConnectInfo navConnectInfo = connectInfo as Contr.MSNavClientConnectInfo;
                if (navConnectInfo != null)
                {
                    // The NAV OAuth header travels together with the user name and password rather
                    // than replacing them.
                    validateNavAuthCredentials(navConnectInfo.AuthUserName, navConnectInfo.AuthPassword, navConnectInfo.NavCompanyName, navConnectInfo.OAuthHeader);
                    return;
                }

                Contr.MSAxClientConnectInfo axConnectInfo = connectInfo as Contr.MSAxClientConnectInfo;
                if (axConnectInfo != null)
                {
                    // Same precedence as the AX builder that takes a header: a non-empty
                    // OAuthToken selects the bearer-token check, and the user name and password
                    // are then ignored.
                    if (!string.IsNullOrEmpty(axConnectInfo.OAuthToken))
                    {
                        validateAx7BearerTokenCredentials(axConnectInfo.OAuthToken, axConnectInfo.AxCompanyName);
                    }
                    else
                    {
                        validateAx2012AuthCredentials(axConnectInfo.AuthUserName, axConnectInfo.AuthPassword, axConnectInfo.AxCompanyName);
                    }

                    return;
                }

                Contr.NetSuiteClientConnectInfo nsConnectInfo = connectInfo as Contr.NetSuiteClientConnectInfo;
                if (nsConnectInfo != null)
                {
                    // Only user name and password are handed over. The OAuth token that
                    // ConnectionHelper's NetSuite header builder can use plays no part in this
                    // check.
                    validateNetSuiteAuthCredentials(nsConnectInfo.AuthUserName, nsConnectInfo.AuthPassword);
                    return;
                }

                Contr.SalesforceClientConnectInfo sfdcConnectInfo = connectInfo as Contr.SalesforceClientConnectInfo;
                if (sfdcConnectInfo != null)
                {
                    validateSalesforceAuthCredentials(sfdcConnectInfo.AuthUserName, sfdcConnectInfo.AuthPassword,
                        sfdcConnectInfo.SecurityToken, sfdcConnectInfo.IsSandbox, header);
                    return;
                }

                if (connectInfo is Contr.D365CommerceClientConnectInfo)
                {
                    // The header is passed because the platform factory builds parameters from
                    // both the connect info and the header.
                    validateD365CommerceAuthCredentials(connectInfo, header);
                    return;
                }

                // Fallback for any other type. A null connectInfo also reaches this line: reading
                // AuthUserName then throws NullReferenceException, which the general catch below
                // turns into the generic fault.
                validateGenericAuthCredentials(connectInfo.AuthUserName, connectInfo.AuthPassword);
            }
            catch (FaultException ex)
            {
                // Faults already meant for the client are logged and rethrown with throw;, which
                // keeps the original stack trace.
                Common.Utility.Log.WriteException(ex, "Unable to authenticate the request.");
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception, such as the ArgumentException and InvalidOperationException
                // thrown by the validators, is logged in full but replaced by a fault with a fixed
                // message. The client sees only that authentication failed, and the details stay
                // in the server log.
                Common.Utility.Log.WriteException(ex, "Unable to authenticate the request.");
                throw new FaultException("Unable to authenticate the request.  Please check the server logs for more information.");
            }
        }

        #endregion

        #region private methods

        private static void validateUnauthCredentials()
        {
            // Decided purely by configuration, with no integrator connection attempted. When
            // AcceptsUnauthenticatedConnections is false, the ArgumentException thrown here
            // becomes the generic fault.
            if (!Common.Configuration.Settings.ExpSettings.Site.Services.WebConfigurator.AcceptsUnauthenticatedConnections)
            {
                throw new ArgumentException("Web Configurator Service does not accept unauthenticated connection requests.");
            }
        }

        /// <summary>
        /// Validates the crm authentication credentials.
        /// </summary>
        /// <param name="connectInfo">The connect info.</param>
        /// <exception cref="System.InvalidOperationException">Unable to connect.</exception>
        private static void validateCrm50AuthCredentials(Contr.MSCrmClientConnectInfo connectInfo)
        {
            // With an OAuth token, the user name, password and organization name are not checked;
            // instead, CRM organization settings must exist in configuration. Without a token, all
            // three must be non-blank, so a password made only of spaces is rejected.
            if (!string.IsNullOrEmpty(connectInfo.OAuthToken))
            {
                if (Exp.MSCrm.Configuration.MSCrmSettings.OrganizationSettings == null)
                {
                    throw new Exception("CRM organization settings must be in web.config when authenticating with OAuth.");
                }
            }
            else
            {
                if (String.IsNullOrWhiteSpace(connectInfo.AuthUserName) || String.IsNullOrWhiteSpace(connectInfo.AuthPassword)
                    || String.IsNullOrWhiteSpace(connectInfo.CrmOrganizationName))
                {
                    throw new ArgumentException("Invalid authentication credentials provided.");
                }
            }

            // Checked before GetIntegrator is called. The same guard opens each validator below
            // that connects.
            if (!Exp.WebIntegratorProxyFactory.HasIntegrator)
            {
                throw new InvalidOperationException("No integration has been configured.  Please verify the settings in the configuration file.");
            }

            // The integrator is disposed when the block ends, whether Connect succeeds, returns
            // false or throws.
            using (Exp.IWebIntegratorBase integrator = Exp.WebIntegratorProxyFactory.GetIntegrator())
            {
                var i4 = integrator as Exp.IWebIntegrator4;
                if (i4 == null)
                {
                    throw new InvalidOperationException("Invalid integration; integrator must implement IWebIntegrator4 interface.");
                }

                Exp.IWebIntegratorConnect connectParameters = null;
                // Compared with ==, an exact case-sensitive match. If the configured target
                // differs, connectParameters stays null and Connect receives null.
                if (i4["integrationtarget"] as string == "Microsoft CRM")
                {
                    connectParameters = ConnectionHelper.BuildMSCrmConnectParams(connectInfo);
                }

                // The method reports failure only by throwing, so a false result is turned into an
                // exception.
                if (!i4.Connect(connectParameters))
                {
                    throw new InvalidOperationException("Unable to connect.");
                }
            }
        }

        /// <summary>
        /// Validates the nav authentication credentials.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="navCompanyName">Name of the nav company.</param>
        /// <exception cref="System.InvalidOperationException">Unable to connect.</exception>
        private static void validateNavAuthCredentials(string userName, string password, string navCompanyName, string oauthHeader = null)
        {
            // There are no blank-field checks for NAV. An empty user name with no OAuth header
            // makes ConnectionHelper build company-only parameters without credentials.
            if (!Exp.WebIntegratorProxyFactory.HasIntegrator)
            {
                throw new InvalidOperationException("No integration has been configured.  Please verify the settings in the configuration file.");
            }

            using (Exp.IWebIntegratorBase integrator = Exp.WebIntegratorProxyFactory.GetIntegrator())
            {
                var i4 = integrator as Exp.IWebIntegrator4;
                if (i4 == null)
                {
                    throw new InvalidOperationException("Invalid integration; integrator must implement IWebIntegrator4 interface.");
                }

                Exp.IWebIntegratorConnect connectParameters = null;
                // Unlike the CRM check, the target is compared through StringExt.AreEqual rather
                // than ==.
                if (Core.Utility.StringExt.AreEqual(i4["integrationtarget"] as string, "Microsoft NAV"))
                {
                    connectParameters = ConnectionHelper.BuildMSNavConnectParams(userName, password, navCompanyName, oauthHeader);
                }

                if (!i4.Connect(connectParameters))
                {
                    throw new InvalidOperationException("Unable to connect.");
                }
            }
        }

        /// <summary>
        /// Validates the AX authentication credentials.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="axCompanyName">Name of the ax company.</param>
        private static void validateAx2012AuthCredentials(string userName, string password, string axCompanyName)
        {
            // All three values must be non-blank before any integrator work; input made only of
            // whitespace counts as blank.
            if (String.IsNullOrWhiteSpace(userName) || String.IsNullOrWhiteSpace(password) || String.IsNullOrWhiteSpace(axCompanyName))
            {
                throw new ArgumentException("Invalid authentication credentials provided.");
            }

            if (!Exp.WebIntegratorProxyFactory.HasIntegrator)
            {
                throw new InvalidOperationException("No integration has been configured.  Please verify the settings in the configuration file.");
            }

            using (Exp.IWebIntegratorBase integrator = Exp.WebIntegratorProxyFactory.GetIntegrator())
            {
                var i4 = integrator as Exp.IWebIntegrator4;
                if (i4 == null)
                {
                    throw new InvalidOperationException("Invalid integration; integrator must implement IWebIntegrator4 interface.");
                }

                Exp.IWebIntegratorConnect connectParameters = null;
                if (Core.Utility.StringExt.AreEqual(i4["integrationtarget"] as string, "MSAx"))
                {
                    connectParameters = ConnectionHelper.BuildMSAxConnectParams(userName, password, axCompanyName);
                }

                if (!i4.Connect(connectParameters))
                {
                    throw new InvalidOperationException("Unable to connect.");
                }
            }
        }

        /// <summary>
        /// Validates the AX bearer token credentials.
        /// </summary>
        /// <param name="oauthBearerToken">The OAuth bearer token.</param>
        /// <param name="axCompanyName">Name of the ax company.</param>
        private static void validateAx7BearerTokenCredentials(string oauthBearerToken, string axCompanyName)
        {
            // Both the token and the company must be non-blank; no user name or password is
            // involved on this path.
            if (String.IsNullOrWhiteSpace(oauthBearerToken) || String.IsNullOrWhiteSpace(axCompanyName))
            {
                throw new ArgumentException("Invalid authentication credentials provided.");
            }

            if (!Exp.WebIntegratorProxyFactory.HasIntegrator)
            {
                throw new InvalidOperationException("No integration has been configured.  Please verify the settings in the configuration file.");
            }

            using (Exp.IWebIntegratorBase integrator = Exp.WebIntegratorProxyFactory.GetIntegrator())
            {
                var i4 = integrator as Exp.IWebIntegrator4;
                if (i4 == null)
                {
                    throw new InvalidOperationException("Invalid integration; integrator must implement IWebIntegrator4 interface.");
                }

                Exp.IWebIntegratorConnect connectParameters = null;
                // Both AX paths expect the target "MSAx" and differ only in which ConnectionHelper
                // overload builds the credentials.
                if (Core.Utility.StringExt.AreEqual(i4["integrationtarget"] as string, "MSAx"))
                {
                    connectParameters = ConnectionHelper.BuildMSAxConnectParams(oauthBearerToken, axCompanyName);
                }

                if (!i4.Connect(connectParameters))
                {
                    throw new InvalidOperationException("Unable to connect.");
                }
            }
        }

        /// <summary>
        /// Validates the net suite authentication credentials.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        private static void validateNetSuiteAuthCredentials(string userName, string password)
        {
            // Both values are required; no company or account name takes part in the NetSuite
            // check.
            if (String.IsNullOrWhiteSpace(userName) || String.IsNullOrWhiteSpace(password))
            {
                throw new ArgumentException("Invalid authentication credentials provided.");
            }

            if (!Exp.WebIntegratorProxyFactory.HasIntegrator)
            {
                throw new InvalidOperationException("No integration has been configured.  Please verify the settings in the configuration file.");
            }

            using (Exp.IWebIntegratorBase integrator = Exp.WebIntegratorProxyFactory.GetIntegrator())
            {
                var i4 = integrator as Exp.IWebIntegrator4;
                if (i4 == null)
                {
                    throw new InvalidOperationException("Invalid integration; integrator must implement IWebIntegrator4 interface.");
                }

                Exp.IWebIntegratorConnect connectParameters = null;
                if (Core.Utility.StringExt.AreEqual(i4["integrationtarget"] as string, "NetSuite"))
                {
                    connectParameters = ConnectionHelper.BuildNetSuiteConnectParams(userName, password);
                }

                if (!i4.Connect(connectParameters))
                {
                    throw new InvalidOperationException("Unable to connect.");
                }
            }
        }

        /// <summary>
        /// Validates the salesforce authentication credentials.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="securityToken">The security token.</param>
        /// <param name="isSandbox">if set to <c>true</c> [is sandbox].</param>
        private static void validateSalesforceAuthCredentials(string userName, string password, string securityToken, bool isSandbox = false, Contr.ConfigHeader header = null)
        {
            // The security token is required as well, because ConnectionHelper appends it to the
            // password to form the login secret.
            if (String.IsNullOrWhiteSpace(userName) || String.IsNullOrWhiteSpace(password) || String.IsNullOrWhiteSpace(securityToken))
            {
                throw new ArgumentException("Invalid authentication credentials provided.");
            }

            if (!Exp.WebIntegratorProxyFactory.HasIntegrator)
            {
                throw new InvalidOperationException("No integration has been configured.  Please verify the settings in the configuration file.");
            }

            using (Exp.IWebIntegratorBase integrator = Exp.WebIntegratorProxyFactory.GetIntegrator())
            {
                var i4 = integrator as Exp.IWebIntegrator4;
                if (i4 == null)
                {
                    throw new InvalidOperationException("Invalid integration; integrator must implement IWebIntegrator4 interface.");
                }

                Exp.IWebIntegratorConnect connectParameters = null;
                // An exact == comparison, as in the CRM check. The optional header flows into the
                // parameters, so its type and id are sent with the login.
                if (i4["integrationtarget"] as string == "Salesforce")
                {
                    connectParameters = ConnectionHelper.BuildSalesforceConnectParams(userName, password, securityToken, isSandbox, header);
                }

                if (!i4.Connect(connectParameters))
                {
                    throw new InvalidOperationException("Unable to connect.");
                }
            }
        }

        private static void validateD365CommerceAuthCredentials(Contr.ClientConnectInfo connectInfo, Contr.ConfigHeader header)
        {
            // There are no blank-field checks here; only the platform factory reads the connect
            // info.
            if (!Exp.WebIntegratorProxyFactory.HasIntegrator)
            {
                throw new InvalidOperationException("No integration has been configured.  Please verify the settings in the configuration file.");
            }

            using (Exp.IWebIntegratorBase integrator = Exp.WebIntegratorProxyFactory.GetIntegrator())
            {
                var i4 = integrator as Exp.IWebIntegrator4;
                if (i4 == null)
                {
                    throw new InvalidOperationException("Invalid integration; integrator must implement IWebIntegrator4 interface.");
                }

                // Unlike the other platforms, the parameters are built without comparing the
                // integration target. BuildPlatformParameters throws if the platform is not a
                // factory, and a null result is treated the same as a failed connect.
                Exp.IWebIntegratorConnect connectParameters = ConnectionHelper.BuildPlatformParameters("D365Com", connectInfo, header);
                if (connectParameters == null || !i4.Connect(connectParameters))
                {
                    throw new InvalidOperationException("Unable to connect.");
                }
            }
        }

        private static void validateGenericAuthCredentials(string userName, string password)
        {
            // Fallback path with no blank checks and no target comparison:
            // GenericConnectParameters is built directly from the user name and password.
            if (!Exp.WebIntegratorProxyFactory.HasIntegrator)
            {
                throw new InvalidOperationException("No integration has been configured.  Please verify the settings in the configuration file.");
            }

            using (Exp.IWebIntegratorBase integrator = Exp.WebIntegratorProxyFactory.GetIntegrator())
            {
                var i4 = integrator as Exp.IWebIntegrator4;
                if (i4 == null)
                {
                    throw new InvalidOperationException("Invalid integration; integrator must implement IWebIntegrator4 interface.");
                }

                Exp.IWebIntegratorConnect connectParameters = new Exp.GenericConnectParameters(userName, password);
                // A false result fails the request in the same way as for the named platforms.
                if (!i4.Connect(connectParameters))
                {
                    throw new InvalidOperationException("Unable to connect.");
                }
            }
        }

        #endregion
    }
}
