/*
 * Turns the client connect info sent with a configurator call into the connect-parameter object
 * the integration layer uses to log in. Build checks the runtime type of the connect info and
 * hands it to the matching platform builder. It also passes the config header, so the type and id
 * of the configured record travel with the credentials. The overloads that take loose values
 * instead of a connect info are the ones the credential validators in UserNameAuth call. In the
 * CRM, AX and NetSuite builders a non-empty OAuth token wins over user name and password, and
 * blank header fields become each platform's empty value.
 */
using System;
using System.Linq;
using Ex = Renlerio.MPC.Common.Integration;
using Contr = Renlerio.Services.WebConfigurator.Contracts;

namespace Renlerio.Services.WebConfigurator
{
    /// <summary>
    /// This class is responsible for converting client authentication info in %Configurator service calls
    /// to webIntegrator connection parameter objects, which are used internally to log into various platforms.
    /// </summary>
    internal static class ConnectionHelper
    {
        #region public methods

        /// <summary>
        /// Builds a connect parameter object from the given connect info.
        /// </summary>
        /// <param name="configHeader"></param>
        /// <param name="connectInfo"></param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect Build(Contr.ConfigHeader configHeader, Contr.ClientConnectInfo connectInfo)
        {
            // The checks run in a fixed order and the first match returns. If a connect info
            // matched more than one of these types, it would take the earliest branch. A null
            // connectInfo fails every is/as test and falls through to the final return of null.
            if (connectInfo is Contr.UnauthenticatedConnectInfo)
            {
                return BuildUnauthenticatedConnectParameters();
            }

            Contr.MSCrmClientConnectInfo crmConnectInfo = connectInfo as Contr.MSCrmClientConnectInfo;
            if (crmConnectInfo != null)
            {
                return BuildMSCrmConnectParams(configHeader, crmConnectInfo);
            }

            Contr.MSNavClientConnectInfo navConnectInfo = connectInfo as Contr.MSNavClientConnectInfo;
            if (navConnectInfo != null)
            {
                return BuildMSNavConnectParams(configHeader, navConnectInfo);
            }

            Contr.MSAxClientConnectInfo axConnectInfo = connectInfo as Contr.MSAxClientConnectInfo;
            if (axConnectInfo != null)
            {
                return BuildMSAxConnectParams(configHeader, axConnectInfo);
            }

            Contr.NetSuiteClientConnectInfo nsConnectInfo = connectInfo as Contr.NetSuiteClientConnectInfo;
            if (nsConnectInfo != null)
            {
                return BuildNetSuiteConnectParams(configHeader, nsConnectInfo);
            }

            Contr.SalesforceClientConnectInfo sfdcConnectInfo = connectInfo as Contr.SalesforceClientConnectInfo;
            if (sfdcConnectInfo != null)
            {
                return BuildSalesforceConnectParams(configHeader, sfdcConnectInfo);
            }

            // D365 Commerce has no builder here. Its parameters come from the platform registered
            // under the id passed below, and BuildPlatformParameters throws if that platform does
            // not implement the factory interface.
            if (connectInfo is Contr.D365CommerceClientConnectInfo)
            {
                return BuildPlatformParameters("D365Com", connectInfo, configHeader);
            }

            // Any other non-null connect info type gets generic user name and password credentials
            // with no header data.
            if (connectInfo != null)
            {
                return BuildGenericConnectParams(connectInfo);
            }

            return null;
        }

        /// <summary>
        /// Builds the unauthenticated connect parameters.
        /// </summary>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildUnauthenticatedConnectParameters()
        {
            // Credentials are set to null explicitly, and no header data is attached for
            // unauthenticated calls.
            return new Ex.UnauthenticatedConnectParameters
            {
                AuthCredentials = null
            };
        }

        /// <summary>
        /// Builds the ms CRM connect params.
        /// </summary>
        /// <param name="connectInfo">The connect info.</param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildMSCrmConnectParams(Contr.MSCrmClientConnectInfo connectInfo)
        {
            // This header-less overload is the one validateCrm50AuthCredentials calls. It sets
            // only the organization and the credentials, leaving UserId and the header fields
            // unset.
            var organization = new Ex.MSCrm.CrmOrganizationIdentifier(connectInfo.CrmOrganizationName);
            var connectParameters = new Ex.MSCrm.CrmConnectParameters { Organization = organization };

            // A non-empty token wins. With OAuthToken "abc", the user name and password are
            // ignored even if supplied; an empty or null token falls back to them.
            if (!String.IsNullOrEmpty(connectInfo.OAuthToken))
            {
                connectParameters.AuthCredentials = new Core.Network.Security.AuthTokenCredential(connectInfo.OAuthToken);
            }
            else
            {
                connectParameters.AuthCredentials = Core.Network.NetworkHelper.BuildAuthCredentials(connectInfo.AuthUserName, connectInfo.AuthPassword);
            }

            return connectParameters;
        }

        /// <summary>
        /// Builds the ms CRM connect params.
        /// </summary>
        /// <param name="configHeader">The config header.</param>
        /// <param name="connectInfo">The connect info.</param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildMSCrmConnectParams(Contr.ConfigHeader configHeader, Contr.MSCrmClientConnectInfo connectInfo)
        {
            // Header type and id are optional: a blank or whitespace Type maps to CrmName.Empty
            // and a blank Id to Guid.Empty. A non-blank Id must be a GUID string, because the Guid
            // constructor throws FormatException otherwise, for example on "123".
            var connectParameters = new Ex.MSCrm.CrmConnectParameters
            {
                Organization = new Ex.MSCrm.CrmOrganizationIdentifier(connectInfo.CrmOrganizationName),
                UserId = connectInfo.CrmUserId,
                HeaderLogicalName = String.IsNullOrWhiteSpace(configHeader.Type) ? Ex.MSCrm.CrmName.Empty : new Ex.MSCrm.CrmName(configHeader.Type),
                HeaderId = String.IsNullOrWhiteSpace(configHeader.Id) ? Guid.Empty : new Guid(configHeader.Id)
            };

            if (!String.IsNullOrEmpty(connectInfo.OAuthToken))
            {
                connectParameters.AuthCredentials = new Core.Network.Security.AuthTokenCredential(connectInfo.OAuthToken);
            }
            else
            {
                connectParameters.AuthCredentials = Core.Network.NetworkHelper.BuildAuthCredentials(connectInfo.AuthUserName, connectInfo.AuthPassword);
            }

            return connectParameters;
        }

        /// <summary>
        /// Builds the NAV connect params.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="navCompanyName">Name of the nav company.</param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildMSNavConnectParams(string userName, string password, string navCompanyName, string oauthHeader = null)
        {
            // Credentials are built when there is a user name or any non-null OAuth header, even
            // an empty one. With userName "" and oauthHeader null, the call takes the company-only
            // fallback below. With userName "" and oauthHeader "", it still builds credentials
            // from the empty name.
            if (!String.IsNullOrEmpty(userName) || oauthHeader != null)
            {
                var connectParameters = new Ex.MSNav.NavConnectParameters
                {
                    AuthCredentials = Core.Network.NetworkHelper.BuildAuthCredentials(userName, password),
                    Company = new Ex.MSNav.NavCompanyIdentifier(navCompanyName),
                    OAuthHeader = oauthHeader
                };
                return connectParameters;
            }

            return BuildMSNavConnectParams(navCompanyName);
        }

        /// <summary>
        /// Builds the NAV connect params.
        /// </summary>
        /// <param name="navCompanyName">Name of the nav company.</param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildMSNavConnectParams(string navCompanyName)
        {
            // Company-only parameters, with no credentials and no OAuth header.
            var parameters = new Ex.MSNav.NavConnectParameters
            {
                AuthCredentials = null,
                Company = new Ex.MSNav.NavCompanyIdentifier(navCompanyName),
                OAuthHeader = null
            };

            return parameters;
        }

        /// <summary>
        /// Builds the ms nav connect params.
        /// </summary>
        /// <param name="configHeader">The config header.</param>
        /// <param name="connectInfo">The connect info.</param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildMSNavConnectParams(Contr.ConfigHeader configHeader, Contr.MSNavClientConnectInfo connectInfo)
        {
            // Unlike the CRM and AX builders, this one always sets credentials from user name and
            // password, and the OAuth header is passed alongside them rather than replacing them.
            // A blank header Type gives MSNavEntityType.None and a blank Id gives null.
            var parameters = new Ex.MSNav.NavConnectParameters
            {
                AuthCredentials = Core.Network.NetworkHelper.BuildAuthCredentials(connectInfo.AuthUserName, connectInfo.AuthPassword),
                Company = new Ex.MSNav.NavCompanyIdentifier(connectInfo.NavCompanyName),
                HeaderType = String.IsNullOrWhiteSpace(configHeader.Type) ? Ex.MSNav.MSNavEntityType.None : Core.Utility.StringExt.ToEnumValue(configHeader.Type, Ex.MSNav.MSNavEntityType.None, true),
                HeaderId = String.IsNullOrWhiteSpace(configHeader.Id) ? null : configHeader.Id,
                OAuthHeader = connectInfo.OAuthHeader,
            };

            return parameters;
        }

        /// <summary>
        /// Builds the AX connect params.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="axCompanyName">Name of the ax company.</param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildMSAxConnectParams(string userName, string password, string axCompanyName)
        {
            // Basic-credential variant, called by validateAx2012AuthCredentials. The company is
            // passed as a plain string, not wrapped in an identifier type as it is for CRM and
            // NAV.
            var parameters = new Ex.MSAx.AxConnectParameters
            {
                AuthCredentials = Core.Network.NetworkHelper.BuildAuthCredentials(userName, password),
                Company = axCompanyName
            };

            return parameters;
        }

        /// <summary>
        /// Builds the AX connect params.
        /// </summary>
        /// <param name="oauthBearerToken">The OAuth bearer token.</param>
        /// <param name="axCompanyName">Name of the ax company.</param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildMSAxConnectParams(string oauthBearerToken, string axCompanyName)
        {
            // Token variant: the bearer token becomes the only credential, and no user name or
            // password is involved.
            var parameters = new Ex.MSAx.AxConnectParameters
            {
                AuthCredentials = new Core.Network.Security.AuthTokenCredential(oauthBearerToken),
                Company = axCompanyName
            };

            return parameters;
        }

        /// <summary>
        /// Builds the ms ax connect params.
        /// </summary>
        /// <param name="configHeader">The config header.</param>
        /// <param name="connectInfo">The connect info.</param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildMSAxConnectParams(Contr.ConfigHeader configHeader, Contr.MSAxClientConnectInfo connectInfo)
        {
            // Type parsing ignores case, so a Type that differs only in case from a member name
            // still parses. A non-blank name that matches no member makes Enum.Parse throw
            // ArgumentException. Enum.Parse also accepts numeric strings.
            var parameters = new Ex.MSAx.AxConnectParameters
            {
                Company = connectInfo.AxCompanyName,
                EntityType = string.IsNullOrWhiteSpace(configHeader.Type) ? Ex.MSAx.MSAxConfigurableType.None : (Ex.MSAx.MSAxConfigurableType)Enum.Parse(typeof(Ex.MSAx.MSAxConfigurableType), configHeader.Type, true),
                EntityId = String.IsNullOrWhiteSpace(configHeader.Id) ? null : configHeader.Id
            };

            if (!string.IsNullOrEmpty(connectInfo.OAuthToken))
            {
                parameters.AuthCredentials = new Core.Network.Security.AuthTokenCredential(connectInfo.OAuthToken);
            }
            else
            {
                parameters.AuthCredentials = Core.Network.NetworkHelper.BuildAuthCredentials(connectInfo.AuthUserName, connectInfo.AuthPassword);
            }

            return parameters;
        }

        /// <summary>
        /// Builds the net suite connect params.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildNetSuiteConnectParams(string userName, string password)
        {
            // Header-less overload that uses only user name and password, with no token and no
            // entity.
            var parameters = new Ex.NetSuite.NetSuiteConnectParameters
            {
                AuthCredentials = Core.Network.NetworkHelper.BuildAuthCredentials(userName, password)
            };

            return parameters;
        }

        /// <summary>
        /// Builds the net suite connect params.
        /// </summary>
        /// <param name="configHeader">The config header.</param>
        /// <param name="connectInfo">The connect info.</param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildNetSuiteConnectParams(Contr.ConfigHeader configHeader, Contr.NetSuiteClientConnectInfo connectInfo)
        {
            // The token takes precedence as in the CRM and AX builders. A blank header Type maps
            // to NsConfigurableType.Unknown rather than None. Any other Type string is parsed
            // ignoring case and throws ArgumentException when no member matches.
            var parameters = new Ex.NetSuite.NetSuiteConnectParameters
            {
                AuthCredentials = String.IsNullOrEmpty(connectInfo.OAuthToken)
                    ? Core.Network.NetworkHelper.BuildAuthCredentials(connectInfo.AuthUserName, connectInfo.AuthPassword)
                    : new Core.Network.Security.AuthTokenCredential(connectInfo.OAuthToken),
                EntityType = string.IsNullOrWhiteSpace(configHeader.Type) ? Ex.NetSuite.NsConfigurableType.Unknown : (Ex.NetSuite.NsConfigurableType)Enum.Parse(typeof(Ex.NetSuite.NsConfigurableType), configHeader.Type, true),
                EntityId = String.IsNullOrWhiteSpace(configHeader.Id) ? null : configHeader.Id
            };

            return parameters;
        }

        /// <summary>
        /// Builds the salesforce connect params.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="securityToken">The security token.</param>
        /// <param name="isSandbox">if set to <c>true</c> [is sandbox].</param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildSalesforceConnectParams(string userName, string password, string securityToken, bool isSandbox, Contr.ConfigHeader header = null)
        {
            // Salesforce receives the security token appended to the password as one credential:
            // password "pass" and token "tok" give "passtok". A null part adds nothing, because C#
            // string concatenation treats null as empty. The client id and secret come from
            // SalesforceSettings, not from the caller.
            var parameters = new Ex.Salesforce.SalesforceConnectParameters
            {
                AuthCredentials = Core.Network.NetworkHelper.BuildAuthCredentials(userName, (password + securityToken)),
                IsSandbox = isSandbox,
                ClientId = Ex.Salesforce.Configuration.SalesforceSettings.AppId,
                ClientSecret = Ex.Salesforce.Configuration.SalesforceSettings.AppSecret
            };

            // Without a header, the header fields stay unset. With one, Type and Id are copied as
            // they are, so blank strings are kept, unlike the overload below, which turns them
            // into null.
            if (header != null)
            {
                parameters.HeaderApiName = header.Type;
                parameters.HeaderId = header.Id;
            }

            return parameters;
        }

        /// <summary>
        /// Builds the salesforce connect params.
        /// </summary>
        /// <param name="configHeader">The config header.</param>
        /// <param name="connectInfo">The connect info.</param>
        /// <returns></returns>
        public static Ex.IWebIntegratorConnect BuildSalesforceConnectParams(Contr.ConfigHeader configHeader, Contr.SalesforceClientConnectInfo connectInfo)
        {
            // Uses the same password-plus-token concatenation as the overload above, with
            // IsSandbox taken from the connect info.
            var parameters = new Ex.Salesforce.SalesforceConnectParameters
            {
                AuthCredentials = Core.Network.NetworkHelper.BuildAuthCredentials(connectInfo.AuthUserName, (connectInfo.AuthPassword + connectInfo.SecurityToken)),
                IsSandbox = connectInfo.IsSandbox,
                HeaderApiName = String.IsNullOrWhiteSpace(configHeader.Type) ? null : configHeader.Type,
                HeaderId = String.IsNullOrWhiteSpace(configHeader.Id) ? null : configHeader.Id,
                ClientId = Ex.Salesforce.Configuration.SalesforceSettings.AppId,
                ClientSecret = Ex.Salesforce.Configuration.SalesforceSettings.AppSecret
            };

            return parameters;
        }

        /// <summary>
        /// The platform is looked up by id. A lookup result that does not implement
        /// IWebIntegratorConnectFactory, including null, fails the pattern test and reaches the
        /// throw. Otherwise the factory builds the parameters from both the connect info and the
        /// header.
        /// </summary>
        public static Ex.IWebIntegratorConnect BuildPlatformParameters(string platformId, Contr.ClientConnectInfo connectInfo, Contr.ConfigHeader configHeader)
        {
            var platform = Ex.PlatformOfRecord.GetPlatform(platformId);
            if (platform is Contr.IWebIntegratorConnectFactory factory)
            {
                return factory.ConnectParametersFrom(connectInfo, configHeader);
            }

            throw new Exception("The given platform, " + platformId + ", does not implement IWebIntegratorConnectFactory.");
        }

        /// <summary>
        /// Fallback for connect info types without a dedicated builder. Only user name and password
        /// are used, and the config header is not consulted.
        /// </summary>
        public static Ex.IWebIntegratorConnect BuildGenericConnectParams(Contr.ClientConnectInfo connectInfo)
        {
            var parameters = new Ex.GenericConnectParameters
            {
                AuthCredentials = Core.Network.NetworkHelper.BuildAuthCredentials(connectInfo.AuthUserName, connectInfo.AuthPassword)
            };

            return parameters;
        }

        #endregion
    }
}
