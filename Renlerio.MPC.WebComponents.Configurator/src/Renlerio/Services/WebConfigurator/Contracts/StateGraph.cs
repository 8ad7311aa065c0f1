/*
 * Defines the data contracts of a configuration's state graph, the tree that GetStateGraph
 * returns. A graph holds system properties, context properties, the hierarchy of child
 * configurations, rules and categories. Each category holds its properties, property definitions,
 * selections and options. Most element types have an abstract base with a full subclass and a Min
 * subclass. The KnownType attributes on each base let the serializer send either subclass through
 * a member typed as the base. ConfigStateGraphParameters chooses the graph kind and, through
 * StateGraphSpec flags, which parts to fill. A selection can hold a whole child graph, so the tree
 * recurses through ChildConfig.
 */
using System;
using System.Runtime.Serialization;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    /// <summary>Full graphs carry every state flag and description; Server graphs (MinStateGraph*) only ids and values.</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public enum StateGraphType
    {
        [EnumMember] Full,
        [EnumMember] Server
    }

    /// <summary>The parts of a configuration that a state graph includes.</summary>
    [Flags]
    [DataContract(Namespace = ContractNamespace.Value)]
    public enum StateGraphSpec
    {
        /// <summary>
        /// The values are powers of two, so parts combine by bitwise OR; for example System | Rules
        /// = 1 + 4 = 5.
        /// </summary>
        [EnumMember] None = 0,
        [EnumMember] System = 1,
        [EnumMember] ContextProperties = 2,
        [EnumMember] Rules = 4,
        [EnumMember] Categories = 8,
        [EnumMember] PropDefns = 16,
        [EnumMember] Selections = 32,
        [EnumMember] Options = 64,
        /// <summary>
        /// All is 1+2+4+8+16+32+64 = 127: every part, without the two formatting flags ComplexId
        /// (128) and Indented (256).
        /// </summary>
        [EnumMember] All = System | ContextProperties | Rules | Categories | PropDefns | Selections | Options,
        /// <summary>Ids in their complex (client) form.</summary>
        [EnumMember] ComplexId = 128,
        /// <summary>Output indented for reading.</summary>
        [EnumMember] Indented = 256,
        /// <summary>Everything but the options, for reading (the diagnostics page).</summary>
        [EnumMember] ComplexIdAndIndented = System | ContextProperties | Rules | Categories | PropDefns | Selections | ComplexId | Indented
    }

    /// <summary>
    /// Used by StateGraphConfigChange.ChangeType to say whether a rule added, removed or updated an
    /// element.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public enum TrackedChangeType
    {
        [EnumMember] Add,
        [EnumMember] Remove,
        [EnumMember] Update
    }

    /// <summary>
    /// Used by StateGraphConfigChange.ChangeTarget to say which kind of element a change touched.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public enum TrackedChangeTarget
    {
        [EnumMember] Option,
        [EnumMember] Category,
        [EnumMember] Property
    }

    /// <summary>
    /// Input of GetStateGraph: which configuration, which graph kind, which parts and how options
    /// are paged.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class ConfigStateGraphParameters
    {
        /// <summary>
        /// 1+4+8+32 = 45: system, rules, categories and selections, leaving out context properties,
        /// property definitions, options and both formatting flags.
        /// </summary>
        public const StateGraphSpec DefaultSpec = StateGraphSpec.System | StateGraphSpec.Rules | StateGraphSpec.Categories | StateGraphSpec.Selections;

        /// <summary>The engine (configuration) id; empty for the root configuration.</summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Defaults to Full, the enum's zero value, when the caller sets nothing.
        /// </summary>
        [DataMember]
        public StateGraphType GraphType { get; set; }

        /// <summary>
        /// Nullable so an omitted spec can be told from an explicit None; UsedSpec falls back to
        /// DefaultSpec only on null, so None stays None (0).
        /// </summary>
        [DataMember]
        public StateGraphSpec? Spec { get; set; }

        /// <summary>The requested parts, or DefaultSpec when none were named.</summary>
        public StateGraphSpec UsedSpec => Spec ?? DefaultSpec;

        /// <summary>Read the graph of the configuration already in progress in the ASP.NET session.</summary>
        [DataMember]
        public bool UseExistingSession { get; set; }

        [DataMember]
        public StateGraphPagingInfo DefaultPagingInfo { get; set; }

        /// <summary>
        /// Whether list data for list-picker properties is added to the graph.
        /// </summary>
        [DataMember]
        public bool IncludeListPickerData { get; set; }

        [DataMember]
        public bool IncludeOptionPickerData { get; set; }

        /// <summary>
        /// Whether options that cannot be selected are left out of the graph.
        /// </summary>
        [DataMember]
        public bool HideUnselectableOptions { get; set; }
    }

    /// <summary>Options are returned a page at a time; PageIndex &lt; 0 means pages are counted from one.</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphPagingInfo
    {
        /// <summary>
        /// Keeps the initializer defaults: 50 options per page, PageIndex -1.
        /// </summary>
        public StateGraphPagingInfo() { }

        /// <summary>
        /// Takes both values as given, without a range check.
        /// </summary>
        public StateGraphPagingInfo(int pageIndex, int pageSize)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
        }

        /// <summary>
        /// DataContractSerializer does not run constructors or initializers when it deserializes,
        /// so a message without PageSize arrives as 0, not 50.
        /// </summary>
        [DataMember]
        public int PageSize { get; set; } = 50;

        /// <summary>
        /// The same holds here: a PageIndex missing from the message deserializes as 0, not -1.
        /// </summary>
        [DataMember]
        public int PageIndex { get; set; } = -1;
    }

    /// <summary>
    /// Serves as the return type of GetStateGraph and of StateGraphSelectionBase.ChildConfig. The
    /// KnownType attributes let either subclass travel through those members; without them the
    /// serializer would reject the derived type.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    [KnownType(typeof(ConfigurationStateGraph))]
    [KnownType(typeof(MinConfigurationStateGraph))]
    public abstract class ConfigurationStateGraphBase
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string ParentId { get; set; }
        /// <summary>
        /// A string here, unlike the StateGraphType enum in the parameters.
        /// </summary>
        [DataMember] public string GraphType { get; set; }
        [DataMember] public StateGraphSys Sys { get; set; }
        [DataMember] public StateGraphContextProperty[] ContextProperties { get; set; }
        /// <summary>
        /// The tree of the root and its child configurations, separate from the nested graphs on
        /// selections.
        /// </summary>
        [DataMember] public StateGraphHierarchy ConfigHierarchy { get; set; }
        [DataMember] public StateGraphRuleBase[] Rules { get; set; }
        [DataMember] public StateGraphCategoryBase[] Categories { get; set; }
    }

    /// <summary>
    /// Adds no members; the serialized type name alone marks the graph as the full kind.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class ConfigurationStateGraph : ConfigurationStateGraphBase { }

    /// <summary>
    /// Also adds no members; its type name marks the Server kind.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class MinConfigurationStateGraph : ConfigurationStateGraphBase { }

    /// <summary>
    /// RootId names the top configuration, and Config is its node, whose ChildConfigs nest to any
    /// depth.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphHierarchy
    {
        [DataMember] public string RootId { get; set; }
        [DataMember] public StateGraphHierarchyNode Config { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphHierarchyNode
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public bool Exists { get; set; }
        [DataMember] public string SeriesId { get; set; }
        [DataMember] public string ModelId { get; set; }
        [DataMember] public string ParentId { get; set; }
        /// <summary>
        /// Ties a child configuration to the selection in its parent that holds it.
        /// </summary>
        [DataMember] public string ParentSelectionId { get; set; }
        [DataMember] public StateGraphHierarchyNode[] ChildConfigs { get; set; }
    }

    /// <summary>The configuration's system properties.</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphSys
    {
        /// <summary>
        /// Price is a decimal, so it keeps its exact value in transit, unlike the double Min and
        /// Max of properties.
        /// </summary>
        [DataMember] public decimal TotalPrice { get; set; }
        [DataMember] public string UserId { get; set; }
        [DataMember] public string UserCulture { get; set; }
        [DataMember] public string UserLanguage { get; set; }
        [DataMember] public string SeriesId { get; set; }
        [DataMember] public string SeriesDesc { get; set; }
        [DataMember] public string ModelId { get; set; }
        [DataMember] public string ModelDesc { get; set; }
        [DataMember] public string Nomenclature { get; set; }
        [DataMember] public string HeaderType { get; set; }
        [DataMember] public string AutoConfigHeaderType { get; set; }
        [DataMember] public string HeaderId { get; set; }
        /// <summary>
        /// ConfigNo and NewConfigNo are integers, while NestedConfigNo is a string.
        /// </summary>
        [DataMember] public int ConfigNo { get; set; }
        [DataMember] public int NewConfigNo { get; set; }
        [DataMember] public string NestedConfigNo { get; set; }
        [DataMember] public string PortalUserId { get; set; }
        [DataMember] public string PortalCompanyId { get; set; }
        [DataMember] public string HostSystem { get; set; }
        [DataMember] public string OrgName { get; set; }
        [DataMember] public int PublishSetId { get; set; }
        [DataMember] public Guid PublishSetGuid { get; set; }
        [DataMember] public string PublishSetName { get; set; }
        [DataMember] public DateTime ConfigCreatedOn { get; set; }
        [DataMember] public DateTime ConfigModifiedOn { get; set; }
        [DataMember] public DateTime ConfigUpdatedOn { get; set; }
        [DataMember] public DateTime ConfigEffectiveOn { get; set; }
        [DataMember] public int ConfigRevision { get; set; }
        [DataMember] public int DocumentRevision { get; set; }
        [DataMember] public bool HasErrors { get; set; }
        [DataMember] public string RenlerioUrl { get; set; }
        [DataMember] public string HostSystemUrl { get; set; }
        [DataMember] public int ConfigPriceListId { get; set; }
        [DataMember] public bool IsDraft { get; set; }
        [DataMember] public bool IsChildConfig { get; set; }
        [DataMember] public bool IsUserInteractive { get; set; }
        [DataMember] public string EnvironmentName { get; set; }
        [DataMember] public string ParentCategoryId { get; set; }
        [DataMember] public string ParentOptionId { get; set; }
        [DataMember] public string ModelVariantId { get; set; }
        [DataMember] public string ModelVariantDesc { get; set; }
        [DataMember] public bool IsBaseModel { get; set; }
        [DataMember] public int ConfigDepth { get; set; }
        [DataMember] public string Currency { get; set; }
        [DataMember] public int LockState { get; set; }
    }

    /// <summary>
    /// One context property as an id and a string value; typed values are not kept here.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphContextProperty
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string Value { get; set; }
    }

    /// <summary>
    /// The Min form carries only an on or off State; the full form adds behavior, message and the
    /// rule-flag marker.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    [KnownType(typeof(StateGraphRule))]
    [KnownType(typeof(MinStateGraphRule))]
    public abstract class StateGraphRuleBase
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string Type { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class MinStateGraphRule : StateGraphRuleBase
    {
        [DataMember] public bool State { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphRule : StateGraphRuleBase
    {
        [DataMember] public string Behavior { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public bool IsRuleFlag { get; set; }
    }

    /// <summary>One change a rule made to the configuration.</summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphConfigChange
    {
        /// <summary>
        /// Categories and options are each named twice, by Id and by ClientId.
        /// </summary>
        [DataMember] public string CatId { get; set; }
        [DataMember] public string CatClientId { get; set; }
        [DataMember] public string OptId { get; set; }
        [DataMember] public string OptClientId { get; set; }
        [DataMember] public TrackedChangeType ChangeType { get; set; }
        [DataMember] public TrackedChangeTarget ChangeTarget { get; set; }
        [DataMember] public string PropId { get; set; }
        [DataMember] public string Value { get; set; }
    }

    /// <summary>
    /// The child arrays sit on the base, so a Min category carries the same properties,
    /// definitions, selections and options as a full one; only the category's own state flags are
    /// left out.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    [KnownType(typeof(StateGraphCategory))]
    [KnownType(typeof(MinStateGraphCategory))]
    public abstract class StateGraphCategoryBase
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string ClientId { get; set; }
        [DataMember] public string Desc { get; set; }
        [DataMember] public int SeqNo { get; set; }
        [DataMember] public string RuntimeType { get; set; }
        [DataMember] public StateGraphPropBase[] Props { get; set; }
        [DataMember] public StateGraphPropDefnBase[] PropDefns { get; set; }
        [DataMember] public StateGraphSelectionBase[] Selections { get; set; }
        /// <summary>
        /// Typed as the base, but StateGraphOption is its only known subtype; options have no Min
        /// form.
        /// </summary>
        [DataMember] public StateGraphOptionBase[] Options { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class MinStateGraphCategory : StateGraphCategoryBase { }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphCategory : StateGraphCategoryBase
    {
        /// <summary>
        /// SelMode and SelCount describe how selections are made in this category.
        /// </summary>
        [DataMember] public string SuperCatId { get; set; }
        [DataMember] public string SelMode { get; set; }
        [DataMember] public int SelCount { get; set; }
        [DataMember] public string DisplayState { get; set; }
        [DataMember] public bool IsExcluded { get; set; }
        [DataMember] public bool IsRequired { get; set; }
        [DataMember] public bool IsError { get; set; }
        [DataMember] public bool IsMetaCategory { get; set; }
    }

    /// <summary>
    /// Definitions of the properties, as opposed to StateGraphPropBase, which carries property
    /// values.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    [KnownType(typeof(StateGraphPropDefn))]
    [KnownType(typeof(MinStateGraphPropDefn))]
    public abstract class StateGraphPropDefnBase
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string ClientId { get; set; }
        [DataMember] public string DataType { get; set; }
        [DataMember] public string Label { get; set; }
        [DataMember] public int SeqNo { get; set; }
        [DataMember] public string Source { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class MinStateGraphPropDefn : StateGraphPropDefnBase { }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphPropDefn : StateGraphPropDefnBase
    {
        [DataMember] public bool IsRequired { get; set; }
        [DataMember] public bool IsHidden { get; set; }
        [DataMember] public bool IsEditable { get; set; }
        [DataMember] public bool IsNullable { get; set; }
        [DataMember] public bool IsStatic { get; set; }
    }

    /// <summary>
    /// A selection can itself be configurable and hold a child configuration, found both by
    /// ChildConfigEngineId and as the nested ChildConfig graph.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    [KnownType(typeof(StateGraphSelection))]
    [KnownType(typeof(MinStateGraphSelection))]
    public abstract class StateGraphSelectionBase
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string ClientId { get; set; }
        [DataMember] public string RecordId { get; set; }
        [DataMember] public string Desc { get; set; }
        [DataMember] public int SeqNo { get; set; }
        [DataMember] public StateGraphPropBase[] Props { get; set; }
        [DataMember] public bool IsConfigurable { get; set; }
        [DataMember] public string ChildConfigEngineId { get; set; }
        /// <summary>
        /// Typed as the base, so a nested graph can be of either kind; this member makes the state
        /// graph recursive.
        /// </summary>
        [DataMember] public ConfigurationStateGraphBase ChildConfig { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class MinStateGraphSelection : StateGraphSelectionBase { }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphSelection : StateGraphSelectionBase
    {
        [DataMember] public string LongDesc { get; set; }
        [DataMember] public string SubCatId { get; set; }
        [DataMember] public int InstanceId { get; set; }
        [DataMember] public string DisplayState { get; set; }
        [DataMember] public bool IsStandard { get; set; }
        [DataMember] public bool IsExcluded { get; set; }
        [DataMember] public bool IsRequired { get; set; }
        [DataMember] public bool IsError { get; set; }
    }

    /// <summary>
    /// Value is an object, so DataContractSerializer writes its runtime type with it, and the value
    /// must be of a type the serializer knows, such as a primitive.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    [KnownType(typeof(StateGraphProp))]
    [KnownType(typeof(MinStateGraphProp))]
    public abstract class StateGraphPropBase
    {
        [DataMember] public string Id { get; set; }
        /// <summary>The control id of the property on its selection; null for static properties.</summary>
        [DataMember] public string ClientId { get; set; }
        /// <summary>
        /// PropClientId is kept alongside ClientId, so a property has two client-side ids.
        /// </summary>
        [DataMember] public string PropClientId { get; set; }
        [DataMember] public object Value { get; set; }
        [DataMember] public string FormattedValue { get; set; }
        /// <summary>
        /// Min and Max are nullable doubles, so either bound can be absent.
        /// </summary>
        [DataMember] public double? Min { get; set; }
        [DataMember] public double? Max { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class MinStateGraphProp : StateGraphPropBase { }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphProp : StateGraphPropBase
    {
        /// <summary>
        /// The list of allowed values, present only in the full form.
        /// </summary>
        [DataMember] public StateGraphList List { get; set; }
        [DataMember] public bool IsHidden { get; set; }
        [DataMember] public bool IsReadOnly { get; set; }
        [DataMember] public bool IsOverridable { get; set; }
        [DataMember] public bool IsErrorValue { get; set; }
    }

    /// <summary>
    /// Values holds the list entries as strings, together with the list's id, type and RowCount.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphList
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string Type { get; set; }
        [DataMember] public int RowCount { get; set; }
        [DataMember] public string[] Values { get; set; }
    }

    /// <summary>
    /// Only StateGraphOption is registered as a known type, so every option in a graph is of the
    /// full kind.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    [KnownType(typeof(StateGraphOption))]
    public abstract class StateGraphOptionBase
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string Desc { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphOption : StateGraphOptionBase
    {
        [DataMember] public int RowKey { get; set; }
        /// <summary>Stands for a page of options not loaded yet.</summary>
        [DataMember] public bool IsPlaceholder { get; set; }
        [DataMember] public string OptRecordId { get; set; }
        [DataMember] public string DisplayState { get; set; }
        [DataMember] public bool IsStandard { get; set; }
        [DataMember] public bool IsExcluded { get; set; }
        [DataMember] public bool IsRequired { get; set; }
        [DataMember] public bool IsError { get; set; }
        /// <summary>
        /// Image data travels as a string inside the option.
        /// </summary>
        [DataMember] public string ImageData { get; set; }
        /// <summary>
        /// The option's row, one entry per column of its option list.
        /// </summary>
        [DataMember] public StateGraphOptionColumn[] Columns { get; set; }
    }

    /// <summary>
    /// Each column keeps its display and original forms of name and value, and flags it as hidden,
    /// key, image or dimension column.
    /// </summary>
    [DataContract(Namespace = ContractNamespace.Value)]
    public class StateGraphOptionColumn
    {
        [DataMember] public string InternalName { get; set; }
        [DataMember] public string OriginalDisplayName { get; set; }
        [DataMember] public string DisplayValue { get; set; }
        [DataMember] public string OriginalValue { get; set; }
        [DataMember] public bool Hidden { get; set; }
        [DataMember] public bool IsKeyColumn { get; set; }
        [DataMember] public bool IsImageColumn { get; set; }
        [DataMember] public bool IsDimensionColumn { get; set; }
    }
}
