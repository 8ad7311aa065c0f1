using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    [DataContract(Namespace = ContractNamespace.Value)]
    public enum ConfigurationResultCode
    {
        [EnumMember] Success,
        [EnumMember] Failure
    }

    /// <summary>Why an operation failed; NoError when it did not.</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public enum ConfigurationFailureCode
    {
        [EnumMember] NoError,
        /// <summary>The site went into maintenance (e.g. a publish) during the session.</summary>
        [EnumMember] MaintenanceMode,
        /// <summary>The site was under maintenance when the operation was asked for.</summary>
        [EnumMember] SiteIsUnderMaintenance
    }

    /// <summary>Which deferred rules to run.</summary>
    [System.Flags]
    [DataContract(Namespace = ContractNamespace.Value)]
    public enum ConfigDeferredRuleType
    {
        [EnumMember] None = 0,
        [EnumMember] CalculationRules = 1
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public enum FixConfigBehavior
    {
        /// <summary>Fix what can be fixed without choosing options for the user.</summary>
        [EnumMember] Default,
        /// <summary>Choose options where that is the only way to fix a category.</summary>
        [EnumMember] ForceOption
    }

    /// <summary>The configurations a record (header) holds, and whether the user may change them.</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class ConfigurationMetadata
    {
        [DataMember] public ConfigHeader Header { get; set; }
        /// <summary>The record holds at least one configuration.</summary>
        [DataMember] public bool IsConfigured { get; set; }
        [DataMember] public bool IsReadOnly { get; set; }
        /// <summary>The record's configuration document.</summary>
        [DataMember] public string ConfigurationXml { get; set; }
        [DataMember] public ConfigurationMetadataItem[] LineItems { get; set; }
    }

    /// <summary>The detail of a fault raised when the integration target does not give the user the access an operation needs.</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class IntegratorUserAccessFault
    {
        [DataMember] public string Message { get; set; }
        [DataMember] public string RequiredAccess { get; set; }
        [DataMember] public string UserAccess { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class ConfigurationMetadataItem
    {
        [DataMember] public int LineItemId { get; set; }
        [DataMember] public string SeriesId { get; set; }
        [DataMember] public string ModelId { get; set; }
        [DataMember] public bool IsDraft { get; set; }
        /// <summary>ISO 8601, as the configuration XML holds it.</summary>
        [DataMember] public string ModifiedOn { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class ConfigurationResultMessage
    {
        [DataMember] public string Message { get; set; }
    }

    /// <summary>
    /// One configured line item as the service returns it: its id and its configuration XML
    /// (the &lt;lineitem&gt; element).
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public partial class Configuration
    {
        public Configuration() { }

        public Configuration(string lineItemXml)
        {
            Xml = lineItemXml;
            Id = (int?)XElement.Parse(lineItemXml).Attribute("id") ?? -1;
        }

        [DataMember] public int Id { get; set; }

        [DataMember] public string Xml { get; set; }

        /// <summary>Drops the XML from the result (OmitConfigurationXmlFromResult); the id stays.</summary>
        public void ClearXml()
        {
            Xml = null;
        }
    }

    /// <summary>How a stateless operation behaves around the configuration it works on.</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class OperationBehaviors
    {
        /// <summary>Save the configuration at the end of the operation (otherwise it is cancelled).</summary>
        [DataMember] public bool AutoSaveConfiguration { get; set; } = true;

        /// <summary>When given, the result carries the state graph these parameters ask for.</summary>
        [DataMember] public ConfigStateGraphParameters StateGraphParameters { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public abstract class ParametersBase
    {
        [DataMember] public ConfigHeader Header { get; set; }

        [DataMember] public OperationBehaviors OperationBehaviors { get; set; }

        /// <summary>Return the diagnostic log of the operation in the result's DiagnosticData.</summary>
        [DataMember] public bool DiagnosticOutput { get; set; }

        [DataMember] public bool OmitConfigurationXmlFromResult { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public abstract class ConfigurationResult
    {
        [DataMember] public ConfigHeader Header { get; set; }
        [DataMember] public ConfigurationResultCode ResultCode { get; set; }
        [DataMember] public ConfigurationFailureCode FailureCode { get; set; }
        [DataMember] public ConfigurationResultMessage[] ResultMessages { get; set; }
        [DataMember] public int LineItemId { get; set; }
        [DataMember] public Configuration Configuration { get; set; }
        [DataMember] public string DiagnosticData { get; set; }
        [DataMember] public ConfigurationStateGraphBase StateGraph { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class NewModelConfigParameters : ParametersBase
    {
        [DataMember] public string SeriesId { get; set; }
        [DataMember] public string ModelId { get; set; }
        [DataMember] public string ContextProperties { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class NewXmlConfigParameters : ParametersBase
    {
        [DataMember] public string ConfigurationXml { get; set; }
        [DataMember] public string ContextProperties { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class NewCopyConfigParameters : ParametersBase
    {
        /// <summary>The line item copied.</summary>
        [DataMember] public int LineItemId { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class ReplaceXmlConfigParameters : ParametersBase
    {
        [DataMember] public int LineItemId { get; set; }
        [DataMember] public string ConfigurationXml { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class DeleteConfigParameters : ParametersBase
    {
        [DataMember] public int LineItemId { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class LoadConfigParameters : ParametersBase
    {
        public LoadConfigParameters() { }

        public LoadConfigParameters(ConfigHeader header, int lineItemId)
        {
            Header = header;
            LineItemId = lineItemId;
        }

        [DataMember] public int LineItemId { get; set; }
        [DataMember] public string ContextProperties { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class CancelConfigParameters : ParametersBase { }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class SaveConfigParameters : ParametersBase { }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class FixConfigParameters : ParametersBase
    {
        /// <summary>The categories to fix; all when empty.</summary>
        [DataMember] public List<string> CategoryIds { get; set; }
        [DataMember] public FixConfigBehavior Behavior { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class ExecuteDeferredRulesConfigParameters : ParametersBase
    {
        [DataMember] public ConfigDeferredRuleType RuleType { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class GetConfigParameters : ParametersBase { }

    /// <summary>A query run on the integration target through the session's connection (e.g. FetchXML for CRM).</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class ExecuteQueryParameters : ParametersBase
    {
        [DataMember] public string Query { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class ExecuteQueryResult
    {
        [DataMember] public string[] Columns { get; set; }
        /// <summary>The rows' values in column order, as invariant-culture text (null for no value).</summary>
        [DataMember] public string[][] Rows { get; set; }
        [DataMember] public bool MoreDataExists { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class GetMessagesParameters : ParametersBase
    {
        [DataMember] public bool OnlyErrorMessages { get; set; }
        /// <summary>Only messages about these categories; all when empty.</summary>
        [DataMember] public List<string> CategoryIds { get; set; }
    }

    /// <summary>A message of the configuration (a rule's conclusion, an error, a suggestion) and what it is about.</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class ConfigurationMessage
    {
        [DataMember] public string Type { get; set; }
        [DataMember] public string Text { get; set; }
        [DataMember] public string RuleId { get; set; }
        [DataMember] public bool IsError { get; set; }
        [DataMember] public ConfigurationMessageItem[] Items { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class ConfigurationMessageItem
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string ClientId { get; set; }
        [DataMember] public string Text { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class UpdateConfigParameters : ParametersBase
    {
        [DataMember] public string ContextProperties { get; set; }
    }

    /// <summary>Takes back the last change of the configuration in progress.</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class UndoParameters : ParametersBase { }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class ReplaceSeriesModelParameters : ParametersBase
    {
        [DataMember] public int LineItemId { get; set; }
        [DataMember] public string SeriesId { get; set; }
        [DataMember] public string ModelId { get; set; }
        /// <summary>Check that the series and model exist before writing them.</summary>
        [DataMember] public bool ValidateIdentifiers { get; set; } = true;
        /// <summary>Mark the changed configuration as a draft.</summary>
        [DataMember] public bool AutoDraftMode { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)] public class CreateConfigurationResult : ConfigurationResult { }
    [DataContract(Namespace = ContractNamespace.Value)] public class ReplaceConfigurationResult : ConfigurationResult { }
    [DataContract(Namespace = ContractNamespace.Value)] public class DeleteConfigurationResult : ConfigurationResult { }
    [DataContract(Namespace = ContractNamespace.Value)] public class LoadConfigurationResult : ConfigurationResult { }
    [DataContract(Namespace = ContractNamespace.Value)] public class CancelConfigurationResult : ConfigurationResult { }
    [DataContract(Namespace = ContractNamespace.Value)] public class SaveConfigurationResult : ConfigurationResult { }
    [DataContract(Namespace = ContractNamespace.Value)] public class FixConfigurationResult : ConfigurationResult { }
    [DataContract(Namespace = ContractNamespace.Value)] public class ExecuteDeferredRulesConfigurationResult : ConfigurationResult { }
    [DataContract(Namespace = ContractNamespace.Value)] public class GetConfigurationResult : ConfigurationResult { }
    [DataContract(Namespace = ContractNamespace.Value)] public class ReplaceSeriesModelResult : ConfigurationResult { }
    [DataContract(Namespace = ContractNamespace.Value)] public class UpdateConfigurationResult : ConfigurationResult { }
    [DataContract(Namespace = ContractNamespace.Value)] public class UndoResult : ConfigurationResult { }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class GetMessagesResult : ConfigurationResult
    {
        [DataMember] public ConfigurationMessage[] Messages { get; set; }
    }
}
