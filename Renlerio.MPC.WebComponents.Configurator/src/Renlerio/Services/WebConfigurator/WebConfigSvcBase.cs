/*
 * Implements the configuration operations behind the SOAP contracts. AuthenticateClient stores the
 * connection and header that later calls use. Each operation then runs guard checks for
 * connection, ASP.NET session, maintenance, configuration in progress and access level. After the
 * checks it starts an engine session through Globals.InitializeCompatibilityEngine, drives
 * ConfigurationMgr and wraps the engine's state in a result. The engine graph lives in the ASP.NET
 * session through UserState, so this object holds only ConnectInfo, Header and the InSession flag.
 * The internal static helpers take everything as arguments, so they need no instance state.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Web;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Security;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.Query;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator;
using Renlerio.Services.WebConfigurator.Contracts;
using ContractConfiguration = Renlerio.Services.WebConfigurator.Contracts.Configuration;

namespace Renlerio.Services.WebConfigurator
{
    /// <summary>
    /// Base of the configurator's SOAP services (one instance per service session): the client's
    /// connection and header, the checks each operation makes, and the configuration operations,
    /// which run the engine graph of the ASP.NET session the service shares (ASP.NET compatibility).
    /// </summary>
    public abstract class WebConfigSvcBase
    {
        protected readonly DiagLog DiagLog = new DiagLog();

        /// <summary>Set by AuthenticateClient; the connection every operation of the session uses.</summary>
        protected ClientConnectInfo ConnectInfo { get; private set; }

        /// <summary>
        /// Set together with ConnectInfo; operations fall back to it when their parameters carry no
        /// header.
        /// </summary>
        protected ConfigHeader Header { get; private set; }

        /// <summary>A configuration was created or loaded in this service session and is not cancelled.</summary>
        protected bool InSession { get; private set; }

        #region Checks

        /// <summary>
        /// Validation runs before either property is assigned, so if it throws, the earlier
        /// connection and header stay in place. The header itself is not checked here.
        /// </summary>
        protected void AuthenticateClient(ClientConnectInfo connectInfo, ConfigHeader header)
        {
            if (connectInfo == null)
                throw new FaultException("Connection information is required to authenticate.");

            UserNameAuth.ValidateAuthCredentials(connectInfo, header);
            ConnectInfo = connectInfo;
            Header = header;
        }

        /// <summary>
        /// The first guard of most operations; it turns a missing AuthenticateClient call into a
        /// fault that names the operation.
        /// </summary>
        protected void CheckConnectInfo(string operation)
        {
            if (ConnectInfo == null)
                throw new FaultException("AuthenticateClient must be called before calling " + operation + "().");
        }

        /// <summary>
        /// HttpContext.Current is null outside ASP.NET compatibility mode, and Session is null when
        /// sessions are off; the null-conditional covers both cases.
        /// </summary>
        protected void CheckAspNetSession(string operation)
        {
            if (HttpContext.Current?.Session == null)
                throw new FaultException(operation + "() needs ASP.NET session state; the service must run with ASP.NET compatibility and sessions enabled.");
        }

        /// <summary>
        /// InSession is set only by beginSession and cleared by DeleteConfiguration and
        /// CancelConfiguration.
        /// </summary>
        protected void CheckServiceSession(string operation)
        {
            if (!InSession)
                throw new FaultException("No configuration is in progress; create or load one before calling " + operation + "().");
        }

        /// <summary>Operations that save to the integration target need a connection with credentials.</summary>
        protected void CheckAuthenticatedSession(string operation)
        {
            // A connection of the UnauthenticatedConnectInfo type counts as having no credentials,
            // the same as no connection.
            if (ConnectInfo == null || ConnectInfo is UnauthenticatedConnectInfo)
                throw new FaultException(operation + "() saves to the integration target and needs an authenticated connection.");
        }

        /// <summary>
        /// Whitespace-only values count as missing.
        /// </summary>
        protected void CheckConfigHeader(ConfigHeader header)
        {
            if (header == null || string.IsNullOrWhiteSpace(header.Type) || string.IsNullOrWhiteSpace(header.Id))
                throw new FaultException("A configuration header with its type and id is required.");
        }

        /// <summary>
        /// The access the integration target gives the user must reach requiredLevel; without one given,
        /// the access of the configuration in progress is checked.
        /// </summary>
        protected void CheckUserAccess(AccessLevel requiredLevel, UserAccess access)
        {
            // With access null, the access comes from the engine of the configuration in progress,
            // so this faults when no engine session exists yet.
            CheckAccess(requiredLevel, access ?? GetCompatEngine().UserAccess);
        }

        /// <summary>Throws the access fault when the given access does not reach requiredLevel.</summary>
        internal static void CheckAccess(AccessLevel requiredLevel, UserAccess access)
        {
            // A reason starting with ":" is a key into the string cache; for example ":X" is
            // looked up as "X". A reason of "locked" gives "Access denied: locked", and a null or
            // empty one gives "Access denied.". The fault carries both levels as enum names.
            if (!access.CheckMinimumAccessLevel(requiredLevel))
            {
                string reason = access.Reason;
                if (reason != null && reason.StartsWith(":"))
                    reason = StringCache.GetStrings(null, null)[reason.Substring(1)];
                string message = "Access denied" + (string.IsNullOrEmpty(reason) ? "." : ": " + reason);
                throw new FaultException<IntegratorUserAccessFault>(
                    new IntegratorUserAccessFault { Message = message, RequiredAccess = requiredLevel.ToString(), UserAccess = access.Level.ToString() }, message);
            }
        }

        #endregion

        #region Results

        /// <summary>
        /// Both maintenance codes get the localized ERROR_MAINTENANCE text; any other code sends
        /// its enum name as the message. LineItemId -1 means the result names no line item.
        /// </summary>
        protected T CreateFailureResult<T>(ConfigurationFailureCode failureCode, ParametersBase configParameters) where T : ConfigurationResult, new()
        {
            string message = failureCode == ConfigurationFailureCode.MaintenanceMode || failureCode == ConfigurationFailureCode.SiteIsUnderMaintenance
                ? StringCache.GetStrings(null, null)["ERROR_MAINTENANCE"]
                : failureCode.ToString();
            return new T
            {
                Header = configParameters?.Header ?? Header,
                ResultCode = ConfigurationResultCode.Failure,
                FailureCode = failureCode,
                LineItemId = -1,
                ResultMessages = new[] { new ConfigurationResultMessage { Message = message } }
            };
        }

        /// <summary>
        /// Reads the configuration first, so LineItemId comes from it. The state graph is attached
        /// last, after the result is built, so IncludeStateGraph gets the finished result. Null
        /// parameters mean no diagnostic data.
        /// </summary>
        private T createSuccessResult<T>(ParametersBase parameters) where T : ConfigurationResult, new()
        {
            var configuration = GetConfigurationResultObject(parameters);
            var result = new T
            {
                Header = parameters?.Header ?? Header,
                ResultCode = ConfigurationResultCode.Success,
                FailureCode = ConfigurationFailureCode.NoError,
                LineItemId = configuration.Id,
                Configuration = configuration,
                DiagnosticData = GetDiagnosticData(parameters?.DiagnosticOutput ?? false, null)
            };
            StateGraphUtil.IncludeStateGraph(parameters, result);
            return result;
        }

        /// <summary>
        /// Reports a failure with FailureCode NoError. This is how an operation that ran, but whose
        /// engine step returned false, differs from the pre-check failures of CreateFailureResult.
        /// </summary>
        private T createMessageResult<T>(ParametersBase parameters, string message) where T : ConfigurationResult, new()
        {
            return new T
            {
                Header = parameters?.Header ?? Header,
                ResultCode = ConfigurationResultCode.Failure,
                FailureCode = ConfigurationFailureCode.NoError,
                LineItemId = -1,
                ResultMessages = new[] { new ConfigurationResultMessage { Message = message } }
            };
        }

        /// <summary>
        /// Reads the engine graph from the ASP.NET session; a missing graph becomes a fault instead
        /// of a null.
        /// </summary>
        protected CompatEngineGraph GetCompatEngineGraph()
        {
            return UserState.Get(true).CompatEngineGraph
                ?? throw new FaultException("No configuration session exists.");
        }

        /// <summary>
        /// Faults at either level: when no graph exists, and when the graph has no engine.
        /// </summary>
        protected CompatEngine GetCompatEngine()
        {
            return GetCompatEngineGraph().CompatEngine
                ?? throw new FaultException("The configuration engine has not been initialized.");
        }

        /// <summary>The configuration in progress as the service returns it (its line item XML).</summary>
        protected ContractConfiguration GetConfigurationResultObject(ParametersBase parameters)
        {
            // Serializes the line item without properties that exist only at run time.
            string lineItemXml = new Renlerio.MPC.Common.Documents.Configuration(GetCompatEngine())
                .GetLineItemXml(ConfigurationOptions.ExcludeRuntimeOnlyProps);
            var configuration = new ContractConfiguration(lineItemXml);
            // The == true comparison treats null parameters as false, so the XML is kept.
            if (parameters?.OmitConfigurationXmlFromResult == true)
                configuration.ClearXml();
            return configuration;
        }

        /// <summary>The diagnostic log of the session's engine, when the caller asked for it.</summary>
        protected string GetDiagnosticData(bool diagnosticOutput, CompatEngine engine)
        {
            // Returns null rather than faulting when no engine exists, unlike GetCompatEngine.
            // Each message becomes one line, such as "TypeAbbr: Text".
            if (!diagnosticOutput)
                return null;
            engine = engine ?? GetCompatEngineGraph().CompatEngine;
            return engine == null ? null : string.Join(Environment.NewLine, engine.MessageSet.Messages.Select(m => m.TypeAbbr + ": " + m.Text));
        }

        #endregion

        #region Operations

        /// <summary>Starts an engine session for the header's record through the session's connection.</summary>
        private void beginSession(ConfigHeader header, int lineItemId, string contextProperties)
        {
            // InSession is set only after the start succeeds; a failed start throws and leaves the
            // flag as it was.
            if (!StartSession(header ?? Header, ConnectInfo, lineItemId, contextProperties))
                throw new FaultException("The configurator could not start a session: the site is offline or under maintenance.");
            InSession = true;
        }

        /// <summary>
        /// Starts an engine session on the header's record (and line item) through the given connection;
        /// false while the site is offline or under maintenance.
        /// </summary>
        internal static bool StartSession(ConfigHeader header, ClientConnectInfo connectInfo, int lineItemId, string contextProperties)
        {
            // Takes the UI and formatting cultures from the current thread of the request.
            var settings = new WebConfiguratorInitSettings
            {
                InteractionMode = WebConfiguratorInteractionMode.WebService,
                ConnectParameters = ConnectionHelper.Build(header, connectInfo),
                Mode = ConfiguratorMode.Configure,
                ContextProperties = contextProperties,
                LineItemId = lineItemId,
                UILanguageCulture = CultureInfo.CurrentUICulture,
                FormattingCulture = CultureInfo.CurrentCulture
            };
            return Globals.InitializeCompatibilityEngine(settings);
        }

        /// <summary>
        /// The connection and ASP.NET checks throw, while maintenance is reported as a failure
        /// result through the out value. Returning true tells the caller to return that failure.
        /// Because the checks come first, a missing setup faults even during maintenance.
        /// </summary>
        private bool unavailable<T>(ParametersBase parameters, string operation, out T failure) where T : ConfigurationResult, new()
        {
            CheckConnectInfo(operation);
            CheckAspNetSession(operation);
            failure = ExpSettings.IsSiteUnderMaintenance ? CreateFailureResult<T>(ConfigurationFailureCode.SiteIsUnderMaintenance, parameters) : null;
            return failure != null;
        }

        /// <summary>The configurations the header's record holds, read through the session's connection.</summary>
        protected ConfigurationMetadata GetMetadata(ConfigHeader header)
        {
            // Throws on maintenance instead of returning a failure result, because
            // ConfigurationMetadata is not a ConfigurationResult. The beginSession call here also
            // sets InSession.
            CheckConnectInfo(nameof(GetMetadata));
            CheckAspNetSession(nameof(GetMetadata));
            if (ExpSettings.IsSiteUnderMaintenance)
                throw new FaultException(StringCache.GetStrings(null, null)["ERROR_MAINTENANCE"]);
            beginSession(header, -1, null);
            return DescribeConfigurations(header ?? Header, GetCompatEngineGraph().XmlConfiguration);
        }

        /// <summary>The configurations in the record's configuration xml, as GetMetadata answers them.</summary>
        internal static ConfigurationMetadata DescribeConfigurations(ConfigHeader header, string xml)
        {
            // Null or empty XML gives no line items and IsConfigured false. Per line item, a
            // missing id attribute becomes -1, only isdraft "1" counts as a draft, and modifiedon
            // is kept as the raw string. IsReadOnly comes from the access in UserState, not from
            // the XML.
            var lineItems = string.IsNullOrEmpty(xml) ? new int[0] : Renlerio.MPC.Common.Documents.Configuration.ExtractLineItemIds(xml);
            return new ConfigurationMetadata
            {
                Header = header,
                IsConfigured = lineItems.Length > 0,
                IsReadOnly = !UserState.Get(true).UserAccess.CanEdit(),
                ConfigurationXml = xml,
                LineItems = lineItems
                    .Select(id => Renlerio.MPC.Common.Documents.Configuration.GetLineItemElement(xml, id, false))
                    .Select(e => new ConfigurationMetadataItem
                    {
                        LineItemId = (int?)e.Attribute("id") ?? -1,
                        SeriesId = (string)e.Attribute("seriesid"),
                        ModelId = (string)e.Attribute("modelid"),
                        IsDraft = (string)e.Attribute("isdraft") == "1",
                        ModifiedOn = (string)e.Attribute("modifiedon")
                    })
                    .ToArray()
            };
        }

        /// <summary>
        /// Starts the session with no line item (-1) and the caller's context properties, then
        /// begins a new configuration for the series and model.
        /// </summary>
        protected CreateConfigurationResult CreateConfigurationFromModel(NewModelConfigParameters parameters)
        {
            if (unavailable(parameters, nameof(CreateConfigurationFromModel), out CreateConfigurationResult failure)) return failure;
            beginSession(parameters.Header, -1, parameters.ContextProperties);
            ConfigurationMgr.Begin(parameters.SeriesId, parameters.ModelId);
            return createSuccessResult<CreateConfigurationResult>(parameters);
        }

        /// <summary>
        /// Passes true to Begin, while ReplaceConfigurationXml passes false for the same XML
        /// overload; a false return gives a message result.
        /// </summary>
        protected CreateConfigurationResult CreateConfigurationFromXml(NewXmlConfigParameters parameters)
        {
            if (unavailable(parameters, nameof(CreateConfigurationFromXml), out CreateConfigurationResult failure)) return failure;
            beginSession(parameters.Header, -1, parameters.ContextProperties);
            return ConfigurationMgr.Begin(parameters.ConfigurationXml, true)
                ? createSuccessResult<CreateConfigurationResult>(parameters)
                : createMessageResult<CreateConfigurationResult>(parameters, "The configuration XML could not be loaded.");
        }

        protected CreateConfigurationResult CreateConfigurationFromCopy(NewCopyConfigParameters parameters)
        {
            if (unavailable(parameters, nameof(CreateConfigurationFromCopy), out CreateConfigurationResult failure)) return failure;
            beginSession(parameters.Header, -1, null);
            // The || short-circuits, so Begin is not tried when duplication fails; either failure
            // gives the same message. The copy gets no context properties.
            if (!ConfigurationMgr.DuplicateConfigurationLineItem(parameters.LineItemId, out int newLineItemId, out _, out _)
                || !ConfigurationMgr.Begin(newLineItemId, false))
                return createMessageResult<CreateConfigurationResult>(parameters, "Configuration " + parameters.LineItemId + " could not be copied.");
            return createSuccessResult<CreateConfigurationResult>(parameters);
        }

        protected ReplaceConfigurationResult ReplaceConfigurationXml(ReplaceXmlConfigParameters parameters)
        {
            if (unavailable(parameters, nameof(ReplaceConfigurationXml), out ReplaceConfigurationResult failure)) return failure;
            // The line item goes to the session start, so the XML is loaded against that existing
            // line item.
            beginSession(parameters.Header, parameters.LineItemId, null);
            return ConfigurationMgr.Begin(parameters.ConfigurationXml, false)
                ? createSuccessResult<ReplaceConfigurationResult>(parameters)
                : createMessageResult<ReplaceConfigurationResult>(parameters, "The configuration XML could not be loaded.");
        }

        protected LoadConfigurationResult LoadConfiguration(LoadConfigParameters parameters)
        {
            if (unavailable(parameters, nameof(LoadConfiguration), out LoadConfigurationResult failure)) return failure;
            // The line item goes both to the session start and to Begin.
            beginSession(parameters.Header, parameters.LineItemId, parameters.ContextProperties);
            return ConfigurationMgr.Begin(parameters.LineItemId, false)
                ? createSuccessResult<LoadConfigurationResult>(parameters)
                : createMessageResult<LoadConfigurationResult>(parameters, "Configuration " + parameters.LineItemId + " could not be loaded.");
        }

        /// <summary>Removes the line item from the record's configurations and saves that to the integration target.</summary>
        protected DeleteConfigurationResult DeleteConfiguration(DeleteConfigParameters parameters)
        {
            // Access is checked only after beginSession, because CheckUserAccess(…, null) reads
            // the engine that the session start creates. The series list is read before the line
            // item is removed.
            if (unavailable(parameters, nameof(DeleteConfiguration), out DeleteConfigurationResult failure)) return failure;
            beginSession(parameters.Header, -1, null);
            CheckUserAccess(AccessLevel.Update, null);
            var allSeries = ConfigurationMgr.GetAllSeries(null);
            if (!ConfigurationMgr.RemoveConfigurationLineItem(parameters.LineItemId, out string seriesId, out string xml))
                return createMessageResult<DeleteConfigurationResult>(parameters, "Configuration " + parameters.LineItemId + " does not exist.");

            // With no integrator, saved is true. Otherwise the integrator's save may rewrite xml
            // through ref, and that version goes back into the graph. InSession is cleared whether
            // or not the save succeeded.
            bool saved = !WebIntegratorProxyFactory.HasIntegrator
                || WebIntegratorProxyFactory.Save(SaveContext.Remove(parameters.LineItemId, seriesId, allSeries), true, ref xml).IsSuccessful;
            GetCompatEngineGraph().XmlConfiguration = xml;
            InSession = false;
            return new DeleteConfigurationResult
            {
                Header = parameters.Header ?? Header,
                ResultCode = saved ? ConfigurationResultCode.Success : ConfigurationResultCode.Failure,
                LineItemId = parameters.LineItemId
            };
        }

        protected CancelConfigurationResult CancelConfiguration(CancelConfigParameters parameters)
        {
            // Runs no checks, so it works even before AuthenticateClient; a missing graph is
            // skipped through the null-conditional.
            UserState.Get(true).CompatEngineGraph?.Clear();
            InSession = false;
            return new CancelConfigurationResult { Header = parameters?.Header ?? Header, ResultCode = ConfigurationResultCode.Success, LineItemId = -1 };
        }

        protected SaveConfigurationResult SaveConfiguration(SaveConfigParameters parameters)
        {
            if (unavailable(parameters, nameof(SaveConfiguration), out SaveConfigurationResult failure)) return failure;
            // Checked in order: maintenance, configuration in progress, update access, then the
            // save itself.
            CheckServiceSession(nameof(SaveConfiguration));
            CheckUserAccess(AccessLevel.Update, null);

            SaveResult saveResult = ConfigurationMgr.Save();
            if (!saveResult.IsSuccessful)
                return createMessageResult<SaveConfigurationResult>(parameters, "The configuration could not be saved.");

            // Built from the engine's saved XML rather than through GetConfigurationResultObject,
            // and LineItemId comes from the save result.
            var configuration = new ContractConfiguration(GetCompatEngine().SavedConfigurationXml);
            if (parameters?.OmitConfigurationXmlFromResult == true)
                configuration.ClearXml();
            var result = new SaveConfigurationResult
            {
                Header = parameters?.Header ?? Header,
                ResultCode = ConfigurationResultCode.Success,
                LineItemId = saveResult.LineItemId,
                Configuration = configuration,
                DiagnosticData = GetDiagnosticData(parameters?.DiagnosticOutput ?? false, null)
            };
            StateGraphUtil.IncludeStateGraph(parameters, result);
            return result;
        }

        /// <summary>
        /// Runs the calculation rules of the configuration in progress again, under the context
        /// properties it was loaded with, so changed inbound values reach it.
        /// </summary>
        protected UpdateConfigurationResult UpdateConfiguration(UpdateConfigParameters parameters)
        {
            if (unavailable(parameters, nameof(UpdateConfiguration), out UpdateConfigurationResult failure)) return failure;
            CheckServiceSession(nameof(UpdateConfiguration));
            CheckUserAccess(AccessLevel.Update, null);
            var graph = GetCompatEngineGraph();
            // Runs the deferred rules that have the OnSave behavior on the session's engine.
            graph.Postback.ExecuteDeferredRules(graph.CompatEngine, RuleBehavior.OnSave, false);
            return createSuccessResult<UpdateConfigurationResult>(parameters);
        }

        protected ExecuteQueryResult ExecuteQuery(ExecuteQueryParameters parameters)
        {
            // Checks only the connection, with no ASP.NET session or maintenance check. Each call
            // connects an integrator with the header and the session's connection.
            CheckConnectInfo(nameof(ExecuteQuery));
            var integrator = (IWebIntegrator4)WebIntegratorProxyFactory.GetIntegrator();
            integrator.Connect(ConnectionHelper.Build(parameters.Header ?? Header, ConnectInfo));
            if (!(integrator is IWebIntegratorQuery queryIntegrator))
                throw new FaultException("The integration target does not run queries.");

            // DBNull values become null, and other values are converted with the invariant
            // culture; for example the decimal 1.5 becomes "1.5" whatever the server's culture.
            SimpleQueryResponse response = queryIntegrator.ExecuteQuery(parameters.Query);
            DataTable data = response.Data;
            return new ExecuteQueryResult
            {
                Columns = data.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray(),
                Rows = data.Rows.Cast<DataRow>()
                    .Select(r => r.ItemArray.Select(v => v == DBNull.Value ? null : Convert.ToString(v, CultureInfo.InvariantCulture)).ToArray())
                    .ToArray(),
                MoreDataExists = response.MoreDataExists
            };
        }

        /// <summary>Takes back the last change of the configuration in progress.</summary>
        protected UndoResult Undo(UndoParameters parameters)
        {
            // Undoes through the graph's undo history and returns the configuration as it stands
            // after the undo.
            if (unavailable(parameters, nameof(Undo), out UndoResult failure)) return failure;
            CheckServiceSession(nameof(Undo));
            GetCompatEngineGraph().UndoHistory.Undo();
            return createSuccessResult<UndoResult>(parameters);
        }

        #endregion
    }
}
