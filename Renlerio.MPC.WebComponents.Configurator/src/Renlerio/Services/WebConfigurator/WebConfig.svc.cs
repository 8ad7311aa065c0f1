/*
 * Exposes the Web Configurator as a per-session WCF service that needs ASP.NET compatibility, so
 * every instance can reach HttpContext and the ASP.NET session state. The constructor refuses to
 * create an instance when the site is off, the service is disabled or maintenance is on, so no
 * operation runs in those states. Most explicit IWebConfig members wrap their call in a DiagTiming
 * scope and forward it either to inherited base methods or to the private helpers here. Those
 * helpers check connect info, the ASP.NET session, the service session and user access, in that
 * order, before doing any work. The AX and NetSuite members build an integrator connection from
 * the ConnectInfo that client authentication left behind and call through the integrator's
 * "broker" entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web;
using System.Web.SessionState;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Broker;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MPC.Common.Integration.NetSuite.Broker;
using Renlerio.MPC.Common.Integration.NetSuite.Service.DataContracts;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.Services.WebConfigurator.Contracts;

namespace Renlerio.Services.WebConfigurator
{
    /// <summary>
    /// WebService for MPC Web Configurator: IWebConfig.svc
    /// </summary>
    [ServiceBehavior(Namespace = "http://services.renlerio.example",
        InstanceContextMode = InstanceContextMode.PerSession)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class WebConfig : WebConfigSvcBase, IWebConfig, IDisposable, IMSAxWebConfig, INetSuiteWebConfig
    {
        #region Constructor

        /// <summary>
        /// WCF's default instance creation needs a public parameterless constructor, and this one
        /// always asks for the service-enabled check.
        /// </summary>
        public WebConfig() : this(validateServiceEnabled: true)
        { /* no-op */ }

        /// <summary>
        /// The flag only skips the service-enabled check. The Off check and the maintenance check
        /// still run, in the order off, enabled, maintenance, and the first one that fails logs the
        /// message and throws.
        /// </summary>
        internal WebConfig(bool validateServiceEnabled)
        {
            var config = ExpSettings.User;

            // The operating mode comes from the user-level settings, while the enabled flag below
            // comes from the site-level settings. Throwing here faults the call before any
            // operation method is reached.
            if (config.Site.OperatingMode == SiteOperatingMode.Off)
            {
                string message = getString("ERROR_OFFLINE");
                Log.WriteError(message, "Web Configurator Service Unavailable");
                throw new FaultException(message);
            }
            if (validateServiceEnabled)
            {
                if (!ExpSettings.Site.Services.WebConfigurator.Enabled)
                {
                    string message = getString("ERROR_SVC_DISABLED");
                    Log.WriteError(message, "Web Configurator Service Unavailable");
                    throw new FaultException(message);
                }
            }
            if (ExpSettings.IsSiteUnderMaintenance)
            {
                string message = getString("ERROR_MAINTENANCE");
                Log.WriteError(message, "Web Configurator Service Unavailable");
                throw new FaultException(message);
            }
        }

        #endregion

        #region Private Utilities

        /// <summary>
        /// Looks up a localized message by id in the string table returned for null arguments. What
        /// happens for an unknown id depends on that table's indexer.
        /// </summary>
        private string getString(string stringId)
        {
            var strings = StringCache.GetStrings(null, null);
            return strings[stringId];
        }

        #endregion

        /// <summary>
        /// This forwards to the inherited AuthenticateClient. getMSAxBroker and getNSBroker fault
        /// with a message asking for this call when ConnectInfo is missing or of the wrong type.
        /// </summary>
        void IWebConfig.AuthenticateClient(ClientConnectInfo connectInfo, ConfigHeader header)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::AuthenticateClient()"))
            {
                AuthenticateClient(connectInfo, header);
            }
        }

        ConfigurationMetadata IWebConfig.GetMetadata(ConfigHeader header)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::GetMetadata()"))
            {
                return GetMetadata(header);
            }
        }

        /// <summary>
        /// Unlike the other private helpers, getStateGraph does its own session checks and does not
        /// run the Check* sequence or the maintenance check.
        /// </summary>
        ConfigurationStateGraphBase IWebConfig.GetStateGraph(ConfigStateGraphParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::GetStateGraph()"))
            {
                return this.getStateGraph(parameters);
            }
        }

        CreateConfigurationResult IWebConfig.CreateConfigurationFromModel(NewModelConfigParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::CreateConfigurationFromModel()"))
            {
                return CreateConfigurationFromModel(parameters);
            }
        }

        CreateConfigurationResult IWebConfig.CreateConfigurationFromXml(NewXmlConfigParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::CreateConfigurationFromXml()"))
            {
                return CreateConfigurationFromXml(parameters);
            }
        }

        CreateConfigurationResult IWebConfig.CreateConfigurationFromCopy(NewCopyConfigParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::CreateConfigurationFromCopy()"))
            {
                return CreateConfigurationFromCopy(parameters);
            }
        }

        ReplaceConfigurationResult IWebConfig.ReplaceConfigurationXml(ReplaceXmlConfigParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::ReplaceConfigurationXml()"))
            {
                return ReplaceConfigurationXml(parameters);
            }
        }

        DeleteConfigurationResult IWebConfig.DeleteConfiguration(DeleteConfigParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::DeleteConfiguration()"))
            {
                return DeleteConfiguration(parameters);
            }
        }

        LoadConfigurationResult IWebConfig.LoadConfiguration(LoadConfigParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::LoadConfiguration()"))
            {
                return LoadConfiguration(parameters);
            }
        }

        /// <summary>
        /// The parameterless form sends default-constructed parameters, while the "2" form passes
        /// the caller's object. Save, Fix and ExecuteDeferredRules follow the same pairing.
        /// </summary>
        CancelConfigurationResult IWebConfig.CancelConfiguration()
        {
            using (new DiagTiming(DiagLog, "IWebConfig::CancelConfiguration()"))
            {
                CancelConfigParameters parameters = new CancelConfigParameters();
                return CancelConfiguration(parameters);
            }
        }

        CancelConfigurationResult IWebConfig.CancelConfiguration2(CancelConfigParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::CancelConfiguration2()"))
            {
                return CancelConfiguration(parameters);
            }
        }

        SaveConfigurationResult IWebConfig.SaveConfiguration()
        {
            using (new DiagTiming(DiagLog, "IWebConfig::SaveConfiguration()"))
            {
                SaveConfigParameters parameters = new SaveConfigParameters();
                return SaveConfiguration(parameters);
            }
        }

        SaveConfigurationResult IWebConfig.SaveConfiguration2(SaveConfigParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::SaveConfiguration2()"))
            {
                return SaveConfiguration(parameters);
            }
        }

        FixConfigurationResult IWebConfig.FixConfiguration()
        {
            using (new DiagTiming(DiagLog, "IWebConfig::FixConfiguration()"))
            {
                FixConfigParameters parameters = new FixConfigParameters();
                return fixConfiguration(parameters);
            }
        }

        FixConfigurationResult IWebConfig.FixConfiguration2(FixConfigParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::FixConfiguration2()"))
            {
                return fixConfiguration(parameters);
            }
        }

        UpdateConfigurationResult IWebConfig.UpdateConfiguration(UpdateConfigParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::UpdateConfiguration()"))
            {
                return UpdateConfiguration(parameters);
            }
        }
        
        /// <summary>
        /// This wraps the bare rule-type flags into a parameters object, so every other parameter
        /// keeps its default. Timing for this pair is logged under the ExecuteConfiguration labels,
        /// not ExecuteDeferredRules.
        /// </summary>
        ExecuteDeferredRulesConfigurationResult IWebConfig.ExecuteDeferredRules(ConfigDeferredRuleType ruleType)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::ExecuteConfiguration()"))
            {
                ExecuteDeferredRulesConfigParameters parameters = new ExecuteDeferredRulesConfigParameters()
                {
                    RuleType = ruleType
                };
                return executeDeferredRules(parameters);
            }
        }

        ExecuteDeferredRulesConfigurationResult IWebConfig.ExecuteDeferredRules2(ExecuteDeferredRulesConfigParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::ExecuteConfiguration2()"))
            {
                return executeDeferredRules(parameters);
            }
        }

        /// <summary>
        /// Nothing is timed or checked here. The request itself is the whole effect.
        /// </summary>
        void IWebConfig.KeepAlive()
        {
            // No-op function used to keep session alive
        }

        GetMessagesResult IWebConfig.GetMessages(GetMessagesParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::GetMessages()"))
            {
                return getMessages(parameters);
            }
        }

        GetConfigurationResult IWebConfig.GetConfiguration(GetConfigParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::GetConfiguration()"))
            {
                return getConfiguration(parameters);
            }
        }

        UndoResult IWebConfig.Undo(UndoParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::Undo()"))
            {
                return Undo(parameters);
            }
        }

        ExecuteQueryResult IWebConfig.ExecuteQuery(ExecuteQueryParameters parameters)
        {
            using (new DiagTiming(DiagLog, "IWebConfig::ExecuteQuery()"))
            {
                return ExecuteQuery(parameters);
            }
        }

        /// <summary>
        /// There are two entry conditions. With UseExistingSession, an ASP.NET session must exist
        /// and the user state must be at the Configure step. Otherwise the service's own InSession
        /// flag must be set. Each failure throws a FaultException with its own message.
        /// </summary>
        private ConfigurationStateGraphBase getStateGraph(ConfigStateGraphParameters parameters)
        {
            if (parameters.UseExistingSession)
            {
                // HttpContext.Current is available because the class requires ASP.NET
                // compatibility mode. Session can still be null when no session state is attached
                // to the request.
                HttpSessionState session = HttpContext.Current.Session;
                if (session == null)
                {
                    throw new FaultException("A session must be established before calling GetStateGraph(); no existing session is in progress.");
                }
                
                var state = UserState.Get(true);
                // The flag is true only when the current step is Configure; any other
                // step makes the check below throw.
                bool isConfigurationInProgress = ConfigStep.Configure == state.GetCurrentStep(null);
                
                if (!isConfigurationInProgress)
                {
                    throw new FaultException("A session must be established before calling GetStateGraph(); no configuration is in progress.");
                }
            }
            else if (!InSession)
            {
                throw new FaultException("A session must be established before calling GetStateGraph().");
            }
            
            // The graph is built from the same parameters object, so any options it carries pass
            // through unchanged.
            return StateGraphUtil.GetStateGraph(parameters);
        }

        /// <summary>
        /// Needs Update access, because running deferred rules can change the configuration held by
        /// the session's compat engine.
        /// </summary>
        private ExecuteDeferredRulesConfigurationResult executeDeferredRules(ExecuteDeferredRulesConfigParameters parameters)
        {
            CheckConnectInfo(nameof(executeDeferredRules));
            CheckAspNetSession(nameof(executeDeferredRules));
            CheckServiceSession(nameof(executeDeferredRules));
            CheckUserAccess(AccessLevel.Update, null);
            
            // Maintenance is reported as a failure result with the MaintenanceMode code rather
            // than a fault, after the session and access checks have passed. The same pattern
            // appears in fixConfiguration, getMessages and getConfiguration.
            if (ExpSettings.IsSiteUnderMaintenance)
                return CreateFailureResult<ExecuteDeferredRulesConfigurationResult>(ConfigurationFailureCode.MaintenanceMode, null);

            // Worked case: RuleType = CalculationRules gives Default | OnSave. A RuleType without
            // that flag passes Default unchanged.
            Renlerio.MPC.Common.StateManagement.RuleBehavior ruleBehavior = RuleBehavior.Default;
            // Only the CalculationRules flag is mapped; other flags in RuleType leave ruleBehavior
            // at Default for their part.
            if(parameters.RuleType.HasFlag(ConfigDeferredRuleType.CalculationRules))
            {
                ruleBehavior |= RuleBehavior.OnSave;
            }
            
            var ceGraph = GetCompatEngineGraph();

            // The rules run against the compat engine taken from the same graph object as the
            // postback, so both act on the session's current configuration.
            ceGraph.Postback.ExecuteDeferredRules(ceGraph.CompatEngine, ruleBehavior, false);

            // The result object is built after the rules run, so it reflects any changes they
            // made.
            var resultConfig = GetConfigurationResultObject(parameters);
            
            // LineItemId repeats the configuration's Id. Header is left null here, whereas the
            // locked-failure path in fixConfiguration returns the session Header.
            var result = new ExecuteDeferredRulesConfigurationResult()
            {
                Header = null,
                LineItemId = resultConfig.Id,
                Configuration = resultConfig,
                DiagnosticData = GetDiagnosticData(parameters.DiagnosticOutput, null)
            };

            // Whether a state graph is attached depends on the parameters.
            StateGraphUtil.IncludeStateGraph(parameters, result);
            
            return result;
        }
        
        /// <summary>
        /// The access and maintenance checks sit outside the try block, so their exceptions reach
        /// the caller unchanged. Only failures during the fix itself are logged and turned into a
        /// FaultException.
        /// </summary>
        private FixConfigurationResult fixConfiguration(FixConfigParameters parameters)
        {
            CheckConnectInfo(nameof(fixConfiguration));
            CheckAspNetSession(nameof(fixConfiguration));
            CheckServiceSession(nameof(fixConfiguration));
            CheckUserAccess(AccessLevel.Update, null);
            
            if (ExpSettings.IsSiteUnderMaintenance)
                return CreateFailureResult<FixConfigurationResult>(ConfigurationFailureCode.MaintenanceMode, null);
            
            try
            {
                CompatEngine ce = GetCompatEngine();
                // A locked configuration returns a Failure result before any reset or fix runs, so
                // its rule state is left as it was. The session Header is echoed back, unlike the
                // null Header on success.
                if (ce.LockState == ConfigLockState.Locked)
                {
                    return new FixConfigurationResult()
                    {
                        Header = Header,
                        ResultCode = ConfigurationResultCode.Failure,
                        ResultMessages = new[]
                        {
                            new ConfigurationResultMessage()
                            {
                                Message = "Unable to fix configuration that is locked."
                            }
                        }
                    };
                }

                // The rules-execution collections are reset before the fix, so the fix starts from
                // fresh rule bookkeeping rather than leftovers from earlier updates.
                ce.ResetRulesExecutionMgrCollections();
                // CategoryIds is passed through to the fix call. The last argument is true only
                // when Behavior is ForceOption, and any other behavior value passes false.
                ce.FixCompatibilityErrors(true, null, parameters.CategoryIds, parameters.Behavior == FixConfigBehavior.ForceOption);
                
                var resultConfig = GetConfigurationResultObject(parameters);
                return new FixConfigurationResult()
                {
                    Header = null,
                    ResultCode = ConfigurationResultCode.Success,
                    LineItemId = resultConfig.Id,
                    Configuration = resultConfig,
                    DiagnosticData = GetDiagnosticData(parameters.DiagnosticOutput, null)
                };
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error in IWebConfig.FixConfiguration().");
                // The client receives only the exception message; the stack and inner exceptions
                // go to the log.
                throw new FaultException(ex.Message);
            }
        }

        /// <summary>
        /// Only ReadOnly access is needed, because this reads messages from the compat engine
        /// without changing it.
        /// </summary>
        private GetMessagesResult getMessages(GetMessagesParameters parameters)
        {
            CheckConnectInfo(nameof(getMessages));
            CheckAspNetSession(nameof(getMessages));
            CheckServiceSession(nameof(getMessages));
            CheckUserAccess(AccessLevel.ReadOnly, null);
            
            if (ExpSettings.IsSiteUnderMaintenance)
                return CreateFailureResult<GetMessagesResult>(ConfigurationFailureCode.MaintenanceMode, null);

            var graph = GetCompatEngineGraph();
            var ce = graph.CompatEngine;

            var result = new GetMessagesResult()
            {
                Header = null,
                Messages = Configuration.GetMessages(ce, parameters.OnlyErrorMessages, true, parameters.CategoryIds?.ToArray()),
                Configuration = null
            };
            return result;
        }

        /// <summary>
        /// This is the read-only counterpart of the update paths, returning the current
        /// configuration without running rules.
        /// </summary>
        private GetConfigurationResult getConfiguration(GetConfigParameters parameters)
        {
            CheckConnectInfo(nameof(getConfiguration));
            CheckAspNetSession(nameof(getConfiguration));
            CheckServiceSession(nameof(getConfiguration));
            CheckUserAccess(AccessLevel.ReadOnly, null);
            
            if (ExpSettings.IsSiteUnderMaintenance)
                return CreateFailureResult<GetConfigurationResult>(ConfigurationFailureCode.MaintenanceMode, null);

            var config = GetConfigurationResultObject(parameters);
            var result = new GetConfigurationResult()
            {
                Header = null,
                Configuration = config
            };
            return result;
        }

        /// <summary>
        /// The class keeps no resources of its own to release.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// The cache is initialized only if needed and is not cleared, so EntityId and EntityType
        /// stored earlier can reach setEntityInfo. ConnectInfo must be an MSAxClientConnectInfo;
        /// any other type, or null, faults.
        /// </summary>
        private IAxIntegratorBroker getMSAxBroker()
        {
            if (!PropertyCache.IsInitialized())
            {
                PropertyCache.Init();
            }

            var connectionInfo = ConnectInfo as MSAxClientConnectInfo;
            if (connectionInfo == null)
            {
                throw new FaultException("AuthenticateClient must be called before calling AX related methods.");
            }
            
            // The AX variant adds the company name to the credentials.
            var connectParams = ConnectionHelper.BuildMSAxConnectParams(connectionInfo.AuthUserName, connectionInfo.AuthPassword, connectionInfo.AxCompanyName) as AxConnectParameters;
            setEntityInfo(connectParams);
            
            // A fresh integrator is fetched and connected on every call; the connection is not
            // kept between calls.
            IWebIntegrator4 integrator = (IWebIntegrator4)WebIntegratorProxyFactory.GetIntegrator();
            integrator.Connect(connectParams);

            // The broker is looked up by the "broker" key and type-checked. A missing or
            // mismatched broker throws ApplicationException rather than FaultException.
            var broker = integrator["broker"] as IAxIntegratorBroker;
            if (broker == null)
            {
                throw new ApplicationException("Could not retrieve integrator broker, unable to process request.");
            }
            return broker;
        }
        
        /// <summary>
        /// EntityId is copied when its key is present. EntityType is copied only for SalesOrder,
        /// SalesOrderLine or QuoteLine. For example, a cached SalesOrderLine sets EntityType to
        /// SalesOrderLine, while any other cached value leaves whatever BuildMSAxConnectParams set.
        /// </summary>
        private void setEntityInfo(AxConnectParameters connectInfo)
        {
            if (PropertyCache.Current.ContainsKey("EntityId"))
                connectInfo.EntityId = PropertyCache.Current["EntityId"] as string;

            if (PropertyCache.Current.ContainsKey("EntityType"))
            {                
                var entityType = PropertyCache.GetCacheValue<MSAxConfigurableType>("EntityType");
                switch (entityType)
                {
                    case MSAxConfigurableType.SalesOrder:
                        connectInfo.EntityType = MSAxConfigurableType.SalesOrder;
                        break;
                    case MSAxConfigurableType.SalesOrderLine:
                        connectInfo.EntityType = MSAxConfigurableType.SalesOrderLine;
                        break;
                    case MSAxConfigurableType.QuoteLine:
                        connectInfo.EntityType = MSAxConfigurableType.QuoteLine;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike the IWebConfig helpers, this runs none of the Check* calls and is not timed.
        /// Maintenance throws a plain Exception carrying the localized text instead of returning a
        /// failure result.
        /// </summary>
        public IEnumerable<ExpAxProcessedRecordResult> SaveAxConfiguration(SaveProcessFlags processFlags)
        {
            if (ExpSettings.IsSiteUnderMaintenance)
            {
                var strings = StringCache.GetStrings(null, null);
                throw new Exception(strings["ERROR_MAINTENANCE"]);
            }
            
            var broker = getMSAxBroker();
            return broker.SaveAxConfiguration(processFlags);
        }
        
        /// <summary>
        /// If the cache is already initialized, its current entries are cleared, so NetSuite calls
        /// start without values such as EntityId left by earlier requests. getMSAxBroker keeps
        /// them.
        /// </summary>
        private INetSuiteIntegratorBroker getNSBroker()
        {
            if (!PropertyCache.IsInitialized())
            {
                PropertyCache.Init();
            }
            else
            {
                PropertyCache.ClearCurrent();
            }

            // Only null is rejected here, so any ConnectInfo type is accepted, unlike the AX
            // path's type check.
            if (ConnectInfo == null)
            {
                throw new FaultException("AuthenticateClient must be called before calling NetSuite related methods.");
            }
            
            // The NetSuite parameters use only the user name and password.
            var connectParams = ConnectionHelper.BuildNetSuiteConnectParams(ConnectInfo.AuthUserName, ConnectInfo.AuthPassword);
            
            IWebIntegrator4 integrator = (IWebIntegrator4)WebIntegratorProxyFactory.GetIntegrator();
            integrator.Connect(connectParams);
            
            var broker = integrator["broker"] as INetSuiteIntegratorBroker;
            if (broker == null)
            {
                throw new ApplicationException("Could not retrieve integrator broker, unable to process request.");
            }
            return broker;
        }
        
        /// <summary>
        /// The header's Id and Type pick the sales order. Select is lazy, so each ToServiceResult
        /// conversion runs only when the sequence is enumerated, for example during reply
        /// serialization.
        /// </summary>
        public IEnumerable<ExpNetSuiteResult> CreateWorkOrdersForSalesOrder(ConfigHeader header)
        {
            if (ExpSettings.IsSiteUnderMaintenance)
            {
                var strings = StringCache.GetStrings(null, null);
                throw new Exception(strings["ERROR_MAINTENANCE"]);
            }
            
            var broker = getNSBroker();
            var results = broker.CreateWorkOrdersForSalesOrder(header.Id, header.Type);

            return results.Select(result => result.ToServiceResult());
        }
        
        /// <summary>
        /// Same flow as CreateWorkOrdersForSalesOrder, but it calls the broker's job-based method
        /// with the same header fields.
        /// </summary>
        public IEnumerable<ExpNetSuiteResult> CreateWorkOrdersForSalesOrderJob(ConfigHeader header)
        {
            if (ExpSettings.IsSiteUnderMaintenance)
            {
                var strings = StringCache.GetStrings(null, null);
                throw new Exception(strings["ERROR_MAINTENANCE"]);
            }
            
            var broker = getNSBroker();
            var results = broker.CreateWorkOrdersForSalesOrderJob(header.Id, header.Type);

            return results.Select(result => result.ToServiceResult());
        }
        
        /// <summary>
        /// Queries by the job id directly and needs no ConfigHeader. It has the same maintenance
        /// check and broker setup as the creation calls.
        /// </summary>
        public IEnumerable<ExpNetSuiteResult> GetWorkOrdersJobStatus(string jobId)
        {
            if (ExpSettings.IsSiteUnderMaintenance)
            {
                var strings = StringCache.GetStrings(null, null);
                throw new Exception(strings["ERROR_MAINTENANCE"]);
            }

            var broker = getNSBroker();
            var results = broker.GetWorkOrdersJobStatus(jobId);
            
            return results.Select(result => result.ToServiceResult());
        }
        
    }
}
