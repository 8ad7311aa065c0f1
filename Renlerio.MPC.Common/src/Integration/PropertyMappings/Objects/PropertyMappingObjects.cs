/*
 * Defines the enums and interfaces shared by the property mapping model. They cover aggregate
 * functions, data and source kinds, and missing-value behavior, plus contracts for sets of inbound
 * properties, references and relationships that expose RemoveNotifyBindingList collections.
 * Several enums keep alias members that share a value, so one stored number can print under more
 * than one name.
 */
namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    using Renlerio.MPC.Common.Rules;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;

    using Renlerio.Common;

    /// <summary>
    /// Description attributes hold the display text, such as "(None)" for NONE; ToString still
    /// returns the member name, so that text has to be read through reflection.
    /// </summary>
    public enum AggregateFunction
    {
        [Description("(None)")]
        NONE,

        [Description("Count")]
        COUNT,

        [Description("Sum")]
        SUM,

        [Description("Avg")]
        AVG,

        [Description("Min")]
        MIN,

        [Description("Max")]
        MAX,

        [Description("First")]
        FIRST,

        [Description("Last")]
        LAST,

        [Description("Concatenate")]
        CONCATENATE,

        /// <summary>
        /// Alias of NONE (value 0), so parsing either "NONE" or "None" gives the same value.
        /// </summary>
        None = NONE,
    }

    public enum MappedDataType
    {
        None,
        String,
        Boolean,
        DateTime,
        Decimal,
        Double,
        Integer,
        Lookup,
        Memo,
        Money,
        Picklist
    }

    public enum MappingKind
    {
        Header,
        Collection,
        Reference,
        Global,
        GlobalHeader,
        HeaderReference
    }

    public enum MappingSourceKind
    {
        Configuration,
        ConfigLineItem,
        Category,
        Option,
        Assembly,
        Material,
        Operation
    }

    /// <summary>
    /// None and Ignore equal Skip (0), and UseDefault equals DefaultValue (1), so the enum has only
    /// three distinct values: 0, 1 and 2.
    /// </summary>
    public enum MissingBehavior
    {
        Skip,
        DefaultValue,
        Error,
        [System.Xml.Serialization.XmlIgnore] None = Skip,
        [System.Xml.Serialization.XmlIgnore] Ignore = Skip,
        [System.Xml.Serialization.XmlIgnore] UseDefault = DefaultValue
    }

    /// <summary>
    /// None is -1, so Text is 0 and default(PropertyDataType) is Text, not None.
    /// </summary>
    public enum PropertyDataType
    {
        None = -1,
        Text,
        Number,
        Boolean,
        /// <summary>
        /// Shown as "Number (Date)" wherever descriptions are read.
        /// </summary>
        [Description("Number (Date)")]
        DateTime
    }

    public interface IInboundMappings
    {
        InboundPropertyCollection InboundProperties { get; }

        RelationshipCollection InboundRelationships { get; }

        bool HasInboundRelationships { get; }
    }

    public interface IInboundPropSet
    {
        RemoveNotifyBindingList<MappedInboundPropModel> Properties { get; }

        bool HasProperties { get; }
    }

    public interface IMappingsObject
    {
        string DisplayName { get; }

        bool IsDeleted { get; set; }

        bool IsDirty { get; set; }
    }

    public interface INotifyKeysChanged
    {
        event EventHandler<EventArgs> KeysChanged;
    }

    public interface IReferenceEntitySet
    {
        RemoveNotifyBindingList<MappedReferenceEntityModel> ReferenceEntities { get; }

        bool HasReferenceEntities { get; }

        /// <summary>
        /// useType defaults to null, so callers may omit it.
        /// </summary>
        MappedReferenceEntityModel AddNewReference(string type, MappingKind mappingKind, IList<MappedRelationshipKeyModel> keys, string useType = null);
    }

    public interface IRelationshipSet
    {
        RemoveNotifyBindingList<MappedRelationshipModel> Relationships { get; }

        bool HasRelationships { get; }

        /// <summary>
        /// typeCondition defaults to null and may be omitted.
        /// </summary>
        MappedRelationshipModel AddNewRelationship(string entityType, string entityUseType, MappingKind mappingKind, IList<MappedRelationshipKeyModel> keys, string typeCondition = null);
    }

    /// <summary>
    /// Adds a BeforeRemove event carrying ListChangedEventArgs, alongside the ListChanged event
    /// from IBindingList.
    /// </summary>
    public interface IRemoveNotifyBindingList : IBindingList
    {
        event EventHandler<ListChangedEventArgs> BeforeRemove;
    }
}
