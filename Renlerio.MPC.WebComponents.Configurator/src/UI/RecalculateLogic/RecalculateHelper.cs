using System;
using System.Linq;
using System.Web;
using Renlerio.Common.Security;
using Renlerio.Common.Web;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.Integration.MSCrm.Configuration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.Services.WebConfigurator;
using Renlerio.Services.WebConfigurator.Contracts;

namespace Renlerio.MPC.WebComponents.Configurator.UI.RecalculateLogic
{
    /// <summary>
    /// Recalculates the saved configurations of a business-system record for the Recalculate page
    /// and Recalculate.ashx. The record and the user's connection are read from the request's
    /// query string, so every request that uses the helper carries them; each operation starts
    /// its own configurator session on the record, as the WebConfig service's operations do.
    /// </summary>
    public class RecalculateHelper
    {
        private readonly StringCacheEntry _strings;
        private readonly RecalculateParameters _parameters;

        public RecalculateHelper()
        {
            _strings = StringCache.GetStrings(UserState.Get(true), null);
            if (!WebIntegratorProxyFactory.HasIntegrator)
            {
                throw new Exception(_strings["RC_ERR_INTEGRATIONTARGET"]);
            }

            var urlParameterReader = new RecalculateUrlParameterReader(HttpContext.Current.Request.QueryString);
            using (var proxy = WebIntegratorProxyFactory.GetProxyDirect())
            {
                _parameters = buildParameters(proxy.IntegrationSystem, urlParameterReader, proxy);
            }
        }

        /// <summary>
        /// The integrator's name for the business system ("Microsoft CRM", "NetSuite").
        /// </summary>
        public string IntegrationTarget => _parameters.IntegrationTarget;

        /// <summary>
        /// The configurations the record holds. A user the business system gives no access to the
        /// record gets a FaultException&lt;IntegratorUserAccessFault&gt;.
        /// </summary>
        public ConfigurationMetadata GetMetadata()
        {
            var userState = beginSession(-1);
            WebConfigSvcBase.CheckAccess(AccessLevel.ReadOnly, userState.UserAccess);
            return WebConfigSvcBase.DescribeConfigurations(_parameters.Header, userState.CompatEngineGraph.XmlConfiguration);
        }

        /// <summary>
        /// Loads the line item, which runs its rules and calculations again, and saves it to the
        /// record. Compatibility errors are fixed first when fixCompatErrs is set, and a line that
        /// has errors left is not saved. Options the model no longer has are dropped only when
        /// ignoreMissingOpts is set; otherwise the answer is a Prompt listing them.
        /// </summary>
        public RecalculateResponse RecalculateConfig(int lineItemId, bool fixCompatErrs, bool ignoreMissingOpts)
        {
            var userState = beginSession(lineItemId);
            WebConfigSvcBase.CheckAccess(AccessLevel.Update, userState.UserAccess);

            // The session starts on the record's root configuration when the record has no such
            // line item, and that must not be saved in its place.
            if (!ConfigurationMgr.IsValidLineItemId(lineItemId, userState))
            {
                return createResponse(lineItemId, RecalculateStatus.Exception, string.Format(_strings["RC_ERR_LINE_ID"], lineItemId));
            }

            var engine = userState.CompatEngineGraph.CompatEngine;
            var missingOptions = engine.MessageSet.Messages
                .Where(m => m.Type == UIMessageType.MissingItem)
                .SelectMany(m => m.Items)
                .Select(i => i.Text.ToString())
                .ToArray();
            if (missingOptions.Length > 0 && !ignoreMissingOpts)
            {
                var prompt = createResponse(lineItemId, RecalculateStatus.Prompt, null);
                prompt.MissingOptions = missingOptions;
                return prompt;
            }

            if (fixCompatErrs && engine.HasErrors)
            {
                engine.FixCompatibilityErrors(true);
                if (engine.HasErrors)
                {
                    return createResponse(lineItemId, RecalculateStatus.Failure, _strings["RC_ERR_NOT_FIXED"]);
                }
            }

            var saveResult = ConfigurationMgr.Save(userState: userState);
            if (!saveResult.IsSuccessful)
            {
                return createResponse(lineItemId, RecalculateStatus.Failure, _strings["RC_ERR_SAVE"]);
            }

            return createResponse(lineItemId, RecalculateStatus.Success, null);
        }

        private RecalculateParameters buildParameters(string integrationTarget, IRecalculateUrlParameterReader urlParameterReader, IWebIntegratorProxy integratorProxy)
        {
            RecalculateParameters parameters;
            switch (integrationTarget)
            {
                case "Microsoft CRM":
                    var builder = new RecalculateCrmParameterBuilder(urlParameterReader, _strings, integratorProxy, MSCrmSettings.Wrapper,
                        ClientBrowser.IsCrmMobileClient(ClientBrowser.GetCurrentRequestBrowser()));
                    // The token is the one the OAuth sign-in keeps in the session.
                    parameters = builder.Build(HttpContext.Current.Session?["oauthtoken"] as string, CrmAuthHelper.GetUserIdFromRequest());
                    break;
                case "NetSuite":
                    parameters = new RecalculateParameters
                    {
                        ConnectInfo = new NetSuiteClientConnectInfo { OAuthToken = urlParameterReader.GetNetSuiteOAuthToken() },
                        Header = new ConfigHeader(urlParameterReader.GetNetSuiteRecordType(), urlParameterReader.GetNetSuiteRecordId())
                    };
                    break;
                default:
                    throw new Exception(_strings["RC_ERR_INTEGRATIONTARGET"]);
            }

            parameters.IntegrationTarget = integrationTarget;
            return parameters;
        }

        /// <summary>
        /// Starts a configurator session on the record (and on the line item, when it has one of
        /// that id) through the connection the parameters describe.
        /// </summary>
        private UserState beginSession(int lineItemId)
        {
            // False only while the site is off or under maintenance.
            if (!WebConfigSvcBase.StartSession(_parameters.Header, _parameters.ConnectInfo, lineItemId, null))
            {
                throw new Exception(_strings["ERROR_NOT_AVAILABLE"]);
            }

            return UserState.Get(true);
        }

        private static RecalculateResponse createResponse(int lineItemId, RecalculateStatus status, string message)
        {
            return new RecalculateResponse
            {
                LineId = lineItemId,
                Status = status.ToString(),
                ExceptionMsg = message
            };
        }
    }
}
