/*
 * Builds the parameters for a CRM recalculate call from URL parameters, localized strings, an
 * integrator proxy and CRM settings. Build first checks that either an OAuth token with
 * organization settings or stored credentials are available. It then reads the organization name,
 * entity name and entity id from the URL. It looks the CRM user id up through a proxy connection
 * only when the caller passes an empty one. The result carries connect info with either the token
 * or the configured user name and password, plus a header naming the entity, and each missing
 * input throws with a localized message.
 */
using System;
using Renlerio.Core.Network;
using Renlerio.Core.Network.Security;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.Integration.MSCrm.Configuration;
using Renlerio.MPC.Common.Web;
using Renlerio.Services.WebConfigurator.Contracts;
using static System.Guid;

namespace Renlerio.MPC.WebComponents.Configurator.UI.RecalculateLogic
{
    public class RecalculateCrmParameterBuilder : object
    {
        private readonly IRecalculateUrlParameterReader _urlParameterReader;
        private readonly IStringCacheEntry _localizedStrings;
        private readonly IWebIntegratorProxy _integratorProxy;
        private readonly IMSCrmSettings _msCrmSettings;
        private readonly bool _isMobileClient;
        public RecalculateCrmParameterBuilder(IRecalculateUrlParameterReader urlParameterReader,
            IStringCacheEntry localizedStrings,
            IWebIntegratorProxy integratorProxy,
            IMSCrmSettings msCrmSettings, bool isMobileClient)
        {
            this._urlParameterReader = urlParameterReader;
            this._integratorProxy = integratorProxy;
            this._localizedStrings = localizedStrings;
            this._msCrmSettings = msCrmSettings;
            this._isMobileClient = isMobileClient;
        }

        public RecalculateParameters Build(string oauthToken, Guid crmUserId)
        {
            // Validation runs before the URL is read, so a credentials problem is reported ahead
            // of missing parameters.
            validateAuthenticationInformation(oauthToken);
            (string orgName, string entityName, Guid entityId) = getUrlParameterValues();

            Guid userId = crmUserId;
            // An empty Guid means no user id was supplied; only then does Build connect through
            // the proxy to read one.
            if (userId.IsEmpty())
            {
                userId = getCrmUserId(oauthToken, orgName);
            }

            return new RecalculateParameters
            {
                ConnectInfo = getMsCrmClientConnectInfo(orgName, userId, oauthToken),
                Header = new ConfigHeader(entityName, entityId.ToString()),
            };
        }

        private void validateAuthenticationInformation(string oauthToken)
        {
            // With a token, organization settings are required; without one, stored credentials
            // are required. Example: an empty token with HasCredentials false throws the
            // RC_ERR_CRM_CREDS message.
            if (!string.IsNullOrEmpty(oauthToken))
            {
                if (_msCrmSettings.OrganizationSettings == null)
                {
                    throw new CrmSettingsRuntimeIncompatibilityException("CRM organization settings must be present in web.config to authenticate using OAuth.");
                }
            }
            else if (!_msCrmSettings.HasCredentials)
            {
                throw new CrmSettingsRuntimeIncompatibilityException(_localizedStrings["RC_ERR_CRM_CREDS"]);
            }
        }

        private (string orgName, string entityName, Guid entityId) getUrlParameterValues()
        {
            // Checks run in a fixed order, so when several values are missing the organization
            // name is reported first, then entity name, then entity id.
            string orgName = _urlParameterReader.GetCrmOrganizationName();
            if (orgName == null)
            {
                throw new UrlParameterMissingException(_localizedStrings["RC_ERR_CRM_ORG_NAME"]);
            }

            string entityName = _urlParameterReader.GetCrmEntityLogicalName();
            if (entityName == null)
            {
                throw new UrlParameterMissingException(_localizedStrings["RC_ERR_CRM_ENTITY_NAME"]);
            }

            Guid entityId = _urlParameterReader.GetCrmEntityId();
            // An empty Guid counts as a missing entity id, just like null for the names.
            if (entityId.IsEmpty())
            {
                throw new UrlParameterMissingException(_localizedStrings["RC_ERR_CRM_ENTITY_ID"]);
            }

            return (orgName, entityName, entityId);
        }

        private Guid getCrmUserId(string oauthToken, string orgName)
        {
            var parameters = getCrmConnectParameters(oauthToken, orgName);

            // A failed connect throws before any setting is read.
            if (!_integratorProxy.Connect(parameters))
            {
                throw new Exception(_localizedStrings["RC_ERR_CANNOT_CONNECT"]);
            }

            // The "userid" setting must exist and be non-null; the cast below then requires a
            // boxed Guid and throws InvalidCastException for anything else.
            if (!_integratorProxy.TryGetSetting("userid", out object o) || o == null)
            {
                throw new Exception(_localizedStrings["RC_ERR_CRM_USER_ID"]);
            }

            Guid userId = (Guid)o;
            return userId;
        }

        private CrmConnectParameters getCrmConnectParameters(string oauthToken, string orgName)
        {
            var parameters = new CrmConnectParameters
            {
                Organization = new CrmOrganizationIdentifier(orgName)
            };

            // Token authentication is used only when a token exists and organization settings are
            // present; otherwise the configured credentials are used.
            if (!string.IsNullOrEmpty(oauthToken) && _msCrmSettings.OrganizationSettings != null)
            {
                parameters.AuthCredentials = new AuthTokenCredential(oauthToken);
            }
            else
            {
                parameters.AuthCredentials = _msCrmSettings.GetAuthCredentials();
            }

            return parameters;
        }

        private MSCrmClientConnectInfo getMsCrmClientConnectInfo(string orgName, Guid userId, string oauthToken)
        {
            var client = new MSCrmClientConnectInfo
            {
                CrmOrganizationName = orgName,
                CrmUserId = userId
            };

            // A token takes precedence; stored credentials are copied only when no token is given.
            if (!string.IsNullOrEmpty(oauthToken))
            {
                client.OAuthToken = oauthToken;
            }
            else
            {
                // The user name is set only when the configured credentials are user
                // name/password, otherwise the as-cast yields null; the password comes straight
                // from settings either way.
                client.AuthUserName = (_msCrmSettings.GetAuthCredentials() as IAuthUserNamePasswordCredential)?.ToNetworkCredential().GetDomainAndUserName();
                client.AuthPassword = _msCrmSettings.Auth_Password;
            }

            return client;
        }
    }
}
