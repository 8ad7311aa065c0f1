/*
 * Contracts for configuration state management. They cover fetching and storing per-user
 * configuration state, master data for categories, options and rules, number and price formatting,
 * a spreadsheet sheet pool and a commit or rollback unit. IConfigStateMgr addresses state by host
 * or configuration id, while IConfigStateStorage addresses it by UserConfigStateKey. The master
 * interfaces expose mostly read-only data with a few setters. IFloatingPointNumberFormat builds on
 * IMidpointRounding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Controls;
using FarPoint.Web.Spread;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Configurator;

namespace Renlerio.MPC.Common.StateManagement
{
    public interface IConditionalFormat
    {
        bool IsValidOnReports { get; set; }
    }

    /// <summary>
    /// Internal; gives configuration objects both an Id and a separate ClientId.
    /// </summary>
    internal interface IConfigObject
    {
        string Id { get; }
        string ClientId { get; }
    }

    /// <summary>
    /// Gets, sets and removes user configuration state either for the host configuration or for a
    /// given configuration id; the getters take an optional timeout that defaults to null, and the
    /// setters return the resulting UserConfigState.
    /// </summary>
    public interface IConfigStateMgr
    {
        UserConfigState GetHostConfigState(WebConfiguratorContext context, TimeSpan? stateTimeout = null);
        UserConfigState GetConfigState(WebConfiguratorContext context, int configId, TimeSpan? stateTimeout = null);
        UserConfigState SetHostConfigState(WebConfiguratorContext context, ConfigState state);
        UserConfigState SetConfigState(WebConfiguratorContext context, ConfigState state, int configId);
        void RemoveAllConfigStates(WebConfiguratorContext context);
        void RemoveHostConfigState(WebConfiguratorContext context);
        void RemoveConfigState(WebConfiguratorContext context, int configId);
    }

    /// <summary>
    /// Select, Set and Remove work per UserConfigStateKey, while Clear takes a maximum age instead
    /// of a key.
    /// </summary>
    public interface IConfigStateStorage
    {
        UserConfigState Select(WebConfiguratorContext context, UserConfigStateKey key);
        void Set(WebConfiguratorContext context, UserConfigState userConfigState);
        void Remove(WebConfiguratorContext context, UserConfigStateKey key);
        void Clear(TimeSpan maxAge);
    }

    /// <summary>
    /// Decimal-place bounds and precision, plus the rounding members inherited from
    /// IMidpointRounding.
    /// </summary>
    public interface IFloatingPointNumberFormat : IMidpointRounding
    {
        int MinDecimalPlaces { get; set; }
        int MaxDecimalPlaces { get; set; }
        int Precision { get; set; }
    }

    public interface IGeneralNumberFormat
    {
        bool ThousandsSeparator { get; set; }
    }

    /// <summary>
    /// Master data of one category: options, properties, sort settings, display, pin and pop-out
    /// settings, join links and runtime list mappings; JoinedToCat is its only setter.
    /// </summary>
    public interface IMasterCategory
    {
        List<MasterSortFieldInfo> SortProperties { get; }
        IList<Renlerio.Common.Configurator.OptionSortProperty> CandidateSortOrder { get; }
        void AddOption(MasterOption option);
        IEnumerable<string> GetPriceListPropIds();
        IEnumerable<MasterOption> EnumOptions();
        IEnumerable<MasterCategoryProperty> EnumProperties();
        Renlerio.Common.PriceListModelIdentifier Model { get; }
        SeriesInfo SeriesInfo { get; }
        string Description { get; }
        int SeqNo { get; }
        SuperCategory SuperCategory { get; }
        bool IsMultiSelect { get; }
        bool IsMultiOption { get; }
        bool IsAlwaysRequired { get; }
        bool HideOptions { get; }
        bool HideHeading { get; }
        JoinBehavior JoinBehavior { get; }
        bool IsPrintable { get; }
        bool IsInRule { get; }
        bool UsesDirectPricing { get; }
        CategorySelectMode SelectMode { get; }
        bool IsPopupCategory { get; }
        bool IsGlobalPopupCategory { get; }
        bool IsConfigurable { get; }
        bool IsRuntimeCategory { get; }
        RuntimeCategoryType RuntimeType { get; }
        string RuntimeListId { get; }
        IReadOnlyList<ListColumnMapping> RuntimeMappings { get; }
        bool HasRuleFlag { get; }
        bool HasCalcDefaults { get; }
        bool HasMDefaults { get; }
        bool HasSortProperties { get; }
        bool HasErrorsProperty { get; }
        string XrefType { get; }
        bool AddRequiredEvenIfExcluded { get; }
        MasterCategoryExtensionQuery ExtensionQuery { get; }
        CategoryDisplaySettings DisplaySettings { get; }
        PinOption Pin { get; }
        InitialPinState InitialPinState { get; }
        PopOutOption PopOut { get; }
        InitialPopOutState InitialPopOutState { get; }
        /// <summary>
        /// A settable link in one direction, while JoinedCats is a read-only list.
        /// </summary>
        MasterCategory JoinedToCat { get; set; }
        IReadOnlyList<MasterCategory> JoinedCats { get; }
        MasterConfigTab ConfigTab { get; }
        CategoryPropSheetInfo PropSheetInfo { get; }
        bool IsMetaCategory { get; }
        int TotalOptionCount { get; }
        int LoadedOptionCount { get; }
        int FirstOptionIndex { get; }
        int LastOptionIndex { get; }
        CategoryBomInfo BomInfo { get; }
        string CategoryTemplate { get; }
        string OptionTemplate { get; }
        string TextTemplate { get; }
        bool HasSubCategories { get; }
        string OverviewUrl { get; }
        bool IsSearchable { get; }
        bool HasWebUploadDefinition { get; }
        string CompiledFilterFormula { get; }
        string CompiledGlobalFilterFormula { get; }
        IncompatOptionBehavior IncompatOptionBehavior { get; }
        string ClientId { get; }
        string Id { get; }
        IEnumerable<MasterOption> EnumPreloadOptions();
        MasterList GetList(string listId);
        MasterCategoryProperty GetProperty(string propId);
        /// <summary>
        /// The subCategoryOverrides argument is optional and defaults to null.
        /// </summary>
        IEnumerable<SubCategory> EnumSubCategories(IEnumerable<SubCategory> subCategoryOverrides = null);
        IEnumerable<ObjectLink> EnumObjectLinks();
    }

    /// <summary>
    /// Master data of one option; Category leads back to its IMasterCategory.
    /// </summary>
    public interface IMasterOption
    {
        bool IsPreloadOption { get; }
        bool IsSearchable { get; }
        IMasterCategory Category { get; }
        SubCategory SubCategory { get; }
        string HostOptionId { get; }
        string Description { get; }
        string LongDescription { get; }
        decimal ListPrice { get; }
        PriceFactors PriceFactors { get; }
        bool IsBaseStandard { get; }
        IList<string> VariantStandardIds { get; }
        bool IsInRule { get; }
        bool HasXref { get; }
        int SeqNo { get; }
        string ImageUrl { get; }
        string ClientId { get; }
        string Id { get; }
        string GetPriceListPropValue(string propId);
    }

    /// <summary>
    /// Master definition of a rule; Type, Premise and SourceId are settable and the rest is
    /// read-only.
    /// </summary>
    public interface IMasterRule
    {
        RuleType Type { get; set; }
        string Premise { get; set; }
        string Conclusion { get; }
        string RawType { get; }
        RuleBehavior RuleBehavior { get; }
        AutoFixBehavior AutoFixBehavior { get; }
        bool ShouldAutoFixOnEdit { get; }
        short Priority { get; }
        RuleIncompatOptionBehavior IncompatOptionBehavior { get; }
        ShowMessageBehavior ShowMessageBehavior { get; }
        bool IsRuleFlag { get; }
        bool IsMirror { get; }
        bool IsActivePremise { get; }
        string SourceId { get; set; }
        Renlerio.MPC.Common.Rules.SetRuleTarget[] SetRuleTargets { get; }
        string Id { get; }
    }

    /// <summary>
    /// Contravariant (in T) with T bound to IPublishSetIdentifier, so an object that accepts a base
    /// identifier type can be used where a more derived one is required.
    /// </summary>
    internal interface IMasterSyncObj<in T> where T : IPublishSetIdentifier
    {
        void AssignIdentifier(T identifier);
    }

    /// <summary>
    /// Uses System.MidpointRounding; GetRoundingDecimalPlaces takes an optional culture that
    /// defaults to null.
    /// </summary>
    public interface IMidpointRounding
    {
        MidpointRounding Rounding { get; set; }
        int GetRoundingDecimalPlaces(CultureInfo culture = null);
    }

    public interface IMoneyNumberFormat
    {
        string Symbol { get; set; }
        bool PaddingSpace { get; set; }
        bool NegativeInParentheses { get; set; }
    }

    /// <summary>
    /// Calc takes a price and optional factors that default to null; default, price list and
    /// runtime currencies are kept as separate values.
    /// </summary>
    public interface IPriceCalculator
    {
        PriceFactors PriceListFactors { get; }
        string DefaultCurrency { get; }
        string PriceListCurrency { get; }
        string RuntimeCurrency { get; }
        decimal Calc(decimal price, PriceFactors factors = null);
        PropertyFormatBase RuntimePriceFormat { get; }
    }

    public interface IPriceListInfo
    {
        IPublishSetIdentifier PublishSetIdentifier { get; }
        int Id { get; }
        string Name { get; }
        bool IsEnabled { get; }
        bool IsUnresolved { get; }
        bool IsExclusive { get; }
        PropertyFormatBase Format { get; }
        string BaseCurrency { get; }
        MasterPriceListPriceFactors PriceFactors { get; }
    }

    /// <summary>
    /// Internal pool of FarPoint Spread SheetView objects tied to one series and file name;
    /// Provision and Release take a count, and Retrieve returns a sheet.
    /// </summary>
    internal interface IPropSheetPool
    {
        SeriesIdentifier Series { get; }
        string FileName { get; }
        void Provision(int count);
        void Release(int count);
        SheetView Retrieve();
    }

    /// <summary>
    /// Two generic ApplyFormat overloads: one takes an optional format and render context, the
    /// other adds an out flag, isHtmlFormat.
    /// </summary>
    public interface IPropertyFormat
    {
        PropertyDataType DataType { get; }
        bool HasFormat { get; }
        CultureInfo FormattingCulture { get; }
        string Id { get; }
        bool HasPriceFormat { get; }
        bool HasRawTextFormat { get; }
        string ApplyFormat<T>(T value, PropertyFormatBase format = null, PropertyRenderContext renderContext = null);
        string ApplyFormat<T>(T value, out bool isHtmlFormat);
    }

    public interface IPropertyReferenceFormat
    {
        string PropRef { get; }
    }

    /// <summary>
    /// A unit exposing only Commit and Rollback.
    /// </summary>
    public interface ITransactionUnit
    {
        void Commit();
        void Rollback();
    }
}
