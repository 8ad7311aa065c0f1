/*
 * A mostly read-only SDK view of a configuration. A configuration holds categories; each category
 * holds options, static properties and selections; each selection holds selection properties and
 * can point to a child configuration, whose ParentSelection leads back to it. Configurations are
 * grouped in an IConfigurationSet, which each configuration names as its Owner. Lookups mostly
 * come in three forms: a Try method, a Get method and an indexer. Categories, options and
 * properties are keyed by string id, and selections by integer index. Writes are limited to the
 * Spec setters, RemoveConfiguration on the set and SetValue on runtime option data.
 */
using System;
using System.Collections.Generic;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
    /// <summary>
    /// Exposed through ICategory.BomInfo; Usage is a CategoryUsage, whose zero value carries three
    /// names (Empty, None, Undefined).
    /// </summary>
    public interface IBomInfo
    {
        CategoryUsage Usage { get; }
        string AssemblyCategoryId { get; }
        int Seq { get; }
        bool LinkToParent { get; }
    }

    /// <summary>
    /// A category within one configuration, reachable back through Config; options and static
    /// properties are looked up by string id, selections by integer index.
    /// </summary>
    public interface ICategory
    {
        IConfiguration Config { get; }
        string Id { get; }
        string Description { get; }
        int OverallSeq { get; }
        bool IsConfigurable { get; }
        bool IsRuntimeCategory { get; }
        IBomInfo BomInfo { get; }
        bool Hide { get; }
        bool Required { get; }
        IRuntimeOptionData RuntimeOptionData { get; }

        IEnumerable<IOption> Options { get; }
        int OptionCount { get; }
        bool TryGetOption(string optionId, out IOption result);
        IOption GetOption(string optionId);
        /// <summary>
        /// This indexer takes a string and returns an option, while the int indexer below returns a
        /// selection, so the argument type picks the collection.
        /// </summary>
        IOption this[string optionId] { get; }

        /// <summary>
        /// The category's own selection list, separate from each option's Selections;
        /// ISelection.Option tells which option a selection belongs to.
        /// </summary>
        IEnumerable<ISelection> Selections { get; }
        int SelectionCount { get; }
        bool TryGetSelection(int index, out ISelection result);
        ISelection GetSelection(int index);
        ISelection this[int index] { get; }

        IEnumerable<IStaticProperty> Properties { get; }
        int PropertyCount { get; }
        bool TryGetProperty(string propertyId, out IStaticProperty result);
        IStaticProperty GetProperty(string propertyId);
    }

    /// <summary>
    /// One configuration in a set; ParentSelection, IsRoot and IsChild place it in the parent-child
    /// tree, and Categories, Labels and HostHeaders hold its content.
    /// </summary>
    public interface IConfiguration
    {
        ConfigurationSpec Spec { get; set; }
        IConfigurationSet Owner { get; }
        int Id { get; }
        string SeriesId { get; }
        string SeriesDescription { get; }
        string ModelId { get; }
        string ModelDescription { get; }
        string ModelVariantId { get; }
        int PriceListId { get; }
        bool HasErrors { get; }
        bool IsDraft { get; }
        ConfigLockState LockState { get; }
        string ForwardState { get; }
        int Revision { get; }
        DateTime CreatedOn { get; }
        DateTime ModifiedOn { get; }
        DateTime CalcConfigurationDate { get; }
        /// <summary>
        /// Nullable, unlike CalcConfigurationDate, so a configuration may have no user-set date
        /// while the calculated date always has a value.
        /// </summary>
        DateTime? UserConfigurationDate { get; }
        decimal TotalPrice { get; }
        ISelection ParentSelection { get; }
        bool IsRoot { get; }
        bool IsChild { get; }
        bool IsNew { get; }

        int HostHeaderCount { get; }
        bool HasHostHeader(string name);
        bool TryGetHostHeader(string name, out IConfigurationHostHeader result);
        IEnumerable<IConfigurationHostHeader> HostHeaders { get; }

        int LabelCount { get; }
        bool HasLabel(string labelId);
        bool TryGetLabel(string labelId, out ILabel result);
        /// <summary>
        /// Returns a string for a label id, whereas TryGetLabel hands back the ILabel object
        /// itself.
        /// </summary>
        string ResolveLabel(string labelId);
        IEnumerable<ILabel> Labels { get; }

        IEnumerable<ICategory> Categories { get; }
        int CategoryCount { get; }
        bool HasCategory(string categoryId);
        ICategory GetCategory(string categoryId);
        ICategory this[string categoryId] { get; }
        bool TryGetCategory(string categoryId, out ICategory result);
    }

    /// <summary>
    /// Adds IsAggregated to the name and value pair inherited from IHostHeader.
    /// </summary>
    public interface IConfigurationHostHeader : IHostHeader
    {
        bool IsAggregated { get; }
    }

    /// <summary>
    /// Ordered set enumerated as ConfigurationSetItem values; IndexOf finds a position by id string
    /// or by configuration object, and RemoveConfiguration takes that position and reports the
    /// outcome as a bool.
    /// </summary>
    public interface IConfigurationSet : IEnumerable<ConfigurationSetItem>
    {
        ConfigurationSpec Spec { get; set; }
        int Count { get; }
        int Revision { get; }
        ConfigurationSetItem this[int index] { get; }
        int IndexOf(string id);
        int IndexOf(IConfiguration configuration);
        IEnumerable<ConfigurationSetItem> Configurations { get; }
        bool RemoveConfiguration(int index);
    }

    public interface IHostHeader
    {
        string Name { get; }
        string Value { get; }
    }

    public interface ILabel
    {
        string Id { get; }
        string Description { get; }
    }

    /// <summary>
    /// An option of a category; its selections are reached only by integer index or enumeration,
    /// not by id.
    /// </summary>
    public interface IOption
    {
        ICategory Category { get; }
        string Id { get; }
        string RuntimeId { get; }
        IEnumerable<ISelection> Selections { get; }
        int SelectionCount { get; }
        ISelection this[int index] { get; }
    }

    public interface IProperty
    {
        string Id { get; }
        string Value { get; }
        bool Hide { get; }
        bool IsOverridden { get; }
        bool IsTimeZoneIndependent { get; }
        bool IsRuntimeOnly { get; }
    }

    /// <summary>
    /// Table of runtime option data: named columns, one row per option id, and cells read or
    /// written by option id plus either a column name or a column index. Deleted options are listed
    /// apart from the live Options.
    /// </summary>
    public interface IRuntimeOptionData
    {
        IEnumerable<string> Columns { get; }
        int ColumnCount { get; }
        string this[int index] { get; }
        string GetColumn(int index);

        IEnumerable<string> Options { get; }
        int OptionCount { get; }
        bool HasOption(string optionId);
        /// <summary>
        /// Yields each cell of one option row as a column name and value pair; RawOptionValues
        /// below yields the values alone.
        /// </summary>
        IEnumerable<(string columnName, string value)> OptionValues(string optionId);
        IEnumerable<string> RawOptionValues(string optionId);

        /// <summary>
        /// TryGetValue signals a missing cell through its bool result, while GetValue returns the
        /// string directly.
        /// </summary>
        bool TryGetValue(string optionId, string columnName, out string value);
        bool TryGetValue(string optionId, int columnIndex, out string value);
        string GetValue(string optionId, string columnName);
        string GetValue(string optionId, int columnIndex);
        void SetValue(string optionId, string columnName, string value);
        void SetValue(string optionId, int columnIndex, string value);

        IEnumerable<string> DeletedOptions { get; }
        int DeletedOptionCount { get; }
        string GetDeletedOption(int index);
    }

    /// <summary>
    /// One selection; Option leads to its option and from there to its category, and three sequence
    /// numbers (overall, local, record) are kept side by side.
    /// </summary>
    public interface ISelection
    {
        IOption Option { get; }
        string Id { get; }
        string Description { get; }
        string RuntimeId { get; }
        string Rid { get; }
        int OverallSeq { get; }
        int LocalSeq { get; }
        int RecordSeq { get; }
        IConfiguration ChildConfig { get; }
        int PropertyCount { get; }
        IEnumerable<ISelectionProperty> Properties { get; }
        bool TryGetProperty(string propertyId, out ISelectionProperty result);
        ISelectionProperty GetProperty(string propertyId);
        /// <summary>
        /// Integer-argument overload alongside the string-keyed GetProperty.
        /// </summary>
        ISelectionProperty GetProperty(int propertyId);
        ISelectionProperty this[string propertyId] { get; }
        ISelectionProperty this[int index] { get; }
    }

    /// <summary>
    /// A property attached to a selection; IStaticProperty below is the category-level counterpart,
    /// and both share the IProperty members.
    /// </summary>
    public interface ISelectionProperty : IProperty
    {
        ISelection Selection { get; }
    }

    public interface IStaticProperty : IProperty
    {
        ICategory Category { get; }
    }
}
