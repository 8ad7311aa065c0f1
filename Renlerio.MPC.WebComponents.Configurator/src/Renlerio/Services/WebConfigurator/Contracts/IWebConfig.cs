/*
 * Declares the configurator's WCF service contracts. The session contract keeps one configuration
 * across its calls. The stateless contract takes the connection info in every operation. Two
 * further contracts cover work specific to Dynamics AX and NetSuite. All four use
 * ContractNamespace.Value, so their messages serialize under one XML namespace. In the session
 * contract, AuthenticateClient must run first. A create or load operation then starts the
 * configuration that the update, undo, save and cancel operations work on.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MPC.Common.Integration.NetSuite.Service.DataContracts;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    /// <summary>
    /// The configurator's SOAP service (webconfig.svc), one configuration session per service session:
    /// authenticate, create or load a configuration, change and check it, save or cancel.
    /// </summary>
    [ServiceContract(Namespace = ContractNamespace.Value, SessionMode = SessionMode.Allowed)]
    public interface IWebConfig : IDisposable
    {
        /// <summary>
        /// Stores the connection and header for the rest of the session; the other session
        /// operations fault until this call has succeeded.
        /// </summary>
        [OperationContract] void AuthenticateClient(ClientConnectInfo connectInfo, ConfigHeader header);
        [OperationContract] ConfigurationMetadata GetMetadata(ConfigHeader header);
        /// <summary>
        /// Can describe the root configuration or a nested one, chosen by the Id in the parameters.
        /// </summary>
        [OperationContract] ConfigurationStateGraphBase GetStateGraph(ConfigStateGraphParameters parameters);
        [OperationContract] CreateConfigurationResult CreateConfigurationFromModel(NewModelConfigParameters parameters);
        [OperationContract] CreateConfigurationResult CreateConfigurationFromXml(NewXmlConfigParameters parameters);
        [OperationContract] CreateConfigurationResult CreateConfigurationFromCopy(NewCopyConfigParameters parameters);
        /// <summary>
        /// Replaces the XML of an existing line item, unlike CreateConfigurationFromXml, which
        /// starts a new configuration from XML.
        /// </summary>
        [OperationContract] ReplaceConfigurationResult ReplaceConfigurationXml(ReplaceXmlConfigParameters parameters);
        [OperationContract] DeleteConfigurationResult DeleteConfiguration(DeleteConfigParameters parameters);
        [OperationContract] LoadConfigurationResult LoadConfiguration(LoadConfigParameters parameters);
        [OperationContract] CancelConfigurationResult CancelConfiguration();
        /// <summary>
        /// WCF needs distinct operation names within one contract, so the variant that takes
        /// parameters carries the 2 suffix instead of an overload.
        /// </summary>
        [OperationContract] CancelConfigurationResult CancelConfiguration2(CancelConfigParameters parameters);
        [OperationContract] SaveConfigurationResult SaveConfiguration();
        [OperationContract] SaveConfigurationResult SaveConfiguration2(SaveConfigParameters parameters);
        [OperationContract] FixConfigurationResult FixConfiguration();
        [OperationContract] FixConfigurationResult FixConfiguration2(FixConfigParameters parameters);
        [OperationContract] UpdateConfigurationResult UpdateConfiguration(UpdateConfigParameters parameters);
        /// <summary>
        /// The parameterless-style form takes only the rule type; ExecuteDeferredRules2 takes a
        /// full parameters object.
        /// </summary>
        [OperationContract] ExecuteDeferredRulesConfigurationResult ExecuteDeferredRules(ConfigDeferredRuleType ruleType);
        [OperationContract] ExecuteDeferredRulesConfigurationResult ExecuteDeferredRules2(ExecuteDeferredRulesConfigParameters parameters);
        [OperationContract] void KeepAlive();
        [OperationContract] GetMessagesResult GetMessages(GetMessagesParameters parameters);
        [OperationContract] GetConfigurationResult GetConfiguration(GetConfigParameters parameters);
        [OperationContract] UndoResult Undo(UndoParameters parameters);
        /// <summary>
        /// Runs a query through the integration target and returns the rows as strings.
        /// </summary>
        [OperationContract] ExecuteQueryResult ExecuteQuery(ExecuteQueryParameters parameters);
    }

    /// <summary>The same operations without a service session: each call authenticates, works and saves or cancels.</summary>
    [ServiceContract(Namespace = ContractNamespace.Value)]
    public interface IWebConfigStatelessOperations
    {
        /// <summary>
        /// With no session to remember an AuthenticateClient call, every operation here takes the
        /// ClientConnectInfo itself.
        /// </summary>
        [OperationContract] ConfigurationMetadata GetMetadata(ClientConnectInfo connectInfo, ConfigHeader header);
        [OperationContract] CreateConfigurationResult CreateConfigurationFromXml(ClientConnectInfo connectInfo, NewXmlConfigParameters parameters);
        [OperationContract] CreateConfigurationResult CreateConfigurationFromModel(ClientConnectInfo connectInfo, NewModelConfigParameters parameters);
        [OperationContract] CreateConfigurationResult CreateConfigurationFromCopy(ClientConnectInfo connectInfo, NewCopyConfigParameters parameters);
        [OperationContract] ReplaceConfigurationResult ReplaceConfigurationXml(ClientConnectInfo connectInfo, ReplaceXmlConfigParameters parameters);
        [OperationContract] DeleteConfigurationResult DeleteConfiguration(ClientConnectInfo connectInfo, DeleteConfigParameters parameters);
        /// <summary>
        /// The line item is a separate argument because no configuration in progress exists for the
        /// call to refer to.
        /// </summary>
        [OperationContract] UpdateConfigurationResult UpdateConfiguration(ClientConnectInfo connectInfo, UpdateConfigParameters parameters, int lineItemId);
        /// <summary>
        /// Exists only in the stateless contract; the session contract has no counterpart.
        /// </summary>
        [OperationContract] ReplaceSeriesModelResult ReplaceSeriesModel(ClientConnectInfo connectInfo, ReplaceSeriesModelParameters parameters);
    }

    /// <summary>Dynamics AX operations of the service.</summary>
    [ServiceContract(Namespace = ContractNamespace.Value)]
    public interface IMSAxWebConfig
    {
        /// <summary>
        /// The processing flags choose what the save does; the result has one record per processed
        /// AX record.
        /// </summary>
        [OperationContract] IEnumerable<ExpAxProcessedRecordResult> SaveAxConfiguration(SaveProcessFlags processFlags);
    }

    /// <summary>NetSuite operations of the service.</summary>
    [ServiceContract(Namespace = ContractNamespace.Value)]
    public interface INetSuiteWebConfig
    {
        /// <summary>
        /// WCF sends the IEnumerable results of these operations as arrays, so the whole sequence
        /// is built before the reply goes out.
        /// </summary>
        [OperationContract] IEnumerable<ExpNetSuiteResult> CreateWorkOrdersForSalesOrder(ConfigHeader header);
        [OperationContract] IEnumerable<ExpNetSuiteResult> CreateWorkOrdersForSalesOrderJob(ConfigHeader header);
        /// <summary>
        /// Takes a job id rather than a configuration header.
        /// </summary>
        [OperationContract] IEnumerable<ExpNetSuiteResult> GetWorkOrdersJobStatus(string jobId);
    }
}
