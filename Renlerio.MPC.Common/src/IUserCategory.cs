/*
 * Declares a user category in a configuration: its identity and display settings, the options and
 * selections it holds, its properties and ranges, sorting and paging, and links to joined and
 * sub-categories. Properties are reached by id or by sheet row. Selections enter through
 * AddToConfig or AddSelection and leave through DeleteSelection or DeleteFromConfig. Read-only
 * state flags sit beside a few settable members, and previous counts such as LastSelCount are kept
 * next to current ones.
 */
namespace Renlerio.MPC.Common
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Renlerio.Common;
	using Renlerio.Core.Utility;
	using Renlerio.MPC.Common.StateManagement;
	using Renlerio.MPC.Common.Controls;
	using Renlerio.MPC.Common.Picker;
	using Renlerio.MPC.Common.Configurator;

	public interface IUserCategory
	{
		int GetPropertyRowIndex(string propId);
		/// <summary>
		/// GetRange has four overloads: property id with an optional selection, property id with an
		/// option id, row with an optional selection, and UserProperty with an optional selection.
		/// All four return a range of doubles.
		/// </summary>
		NumericRange<double> GetRange(string propertyId, Selection sel = null);
		NumericRange<double> GetRange(string propertyId, string optionId);
		NumericRange<double> GetRange(int r, Selection sel = null);
		void AddSelection(Selection selection);
		MasterCategoryExtensionQuery ExtensionQuery { get; }
		IEnumerable<UserRuleOption> EnumRuleOptions();
		IMasterCategory Master { get; }
		IUserCategoryOptionInfo CategoryOptionInfo { get; }
		IRuntimeCategoryOptionSet RuntimeOptions { get; }
		object ActiveObject { get; set; }
		/// <summary>
		/// Two engines are exposed: CompatEngine as the concrete class and SessionCompatEngine
		/// through the ICompatEngine interface.
		/// </summary>
		CompatEngine CompatEngine { get; }
		ICompatEngine SessionCompatEngine { get; }
		void AssocOption(UserOption option);
		string Id { get; }
		string ClientId { get; }
		string TabId { get; }
		string Description { get; }
		int SeqNo { get; }
		CategoryPropSheetInfo PropSheetInfo { get; }
		bool IsInRule { get; }
		bool UsesDirectPricing { get; }
		bool IsMetaCategory { get; }
		bool IsPopupCategory { get; }
		bool IsGlobalPopupCategory { get; }
		bool IsConfigurable { get; }
		bool IsMultiSelect { get; }
		bool IsMultiOption { get; }
		bool IsRuntimeCategory { get; }
		RuntimeCategoryType RuntimeType { get; }
		string RuntimeListId { get; }
		IReadOnlyList<ListColumnMapping> RuntimeMappings { get; }
		bool HasCalcDefaults { get; }
		bool HasSortProperties { get; }
		bool HideOptions { get; }
		bool HideHeading { get; }
		JoinBehavior JoinBehavior { get; }
		bool IsPrintable { get; }
		CategorySelectMode SelectMode { get; }
		string CategoryTemplate { get; }
		string OptionTemplate { get; }
		CategoryBomInfo BomInfo { get; }
		string TextTemplate { get; }
		bool HasSubCategories { get; }
		SuperCategory SuperCategory { get; }
		bool HasWebUploadDefinition { get; }
		string CompiledFilterFormula { get; }
		string CompiledGlobalFilterFormula { get; }
		IncompatOptionBehavior IncompatOptionBehavior { get; }
		string XrefType { get; }
		bool AddRequiredEvenIfExcluded { get; }
		CategoryDisplaySettings DisplaySettings { get; }
		/// <summary>
		/// Gets a value indicating whether the category has an extension query.
		/// </summary>
		bool HasExtensionQuery { get; }

		PinOption Pin { get; }

		InitialPinState InitialPinState { get; }

		PopOutOption PopOut { get; }

		/// <summary>
		/// PopOutState is the only pin or pop-out member with a setter; Pin, InitialPinState,
		/// PopOut and InitialPopOutState are read-only.
		/// </summary>
		PopOutState PopOutState { get; set; }

		InitialPopOutState InitialPopOutState { get; }
		/// <summary>
		/// JoinedToCat holds a single category, while JoinedCats and JoinedMergeCats are read-only
		/// lists.
		/// </summary>
		UserCategory JoinedToCat { get; }

		IReadOnlyList<UserCategory> JoinedCats { get; }

		IReadOnlyList<UserCategory> JoinedMergeCats { get; }

		UserConfigTab ConfigTab { get; }

		string OverviewUrl { get; }

		bool IsSearchable { get; }

		/// <summary>
		/// Indicates that some properties or options on <see cref="CategoryOptionInfo"></see> match this category with a parent reference.
		/// </summary>
		bool HasParentRef { get; }

		/// <summary>
		/// Indicates that some properties or options on <see cref="CategoryOptionInfo"></see> match this category with a child reference.
		/// </summary>
		bool HasChildRef { get; }

		/// <summary>
		/// CurrentPageIndex is read-only; the page changes through SetCurrentPageIndex, which
		/// returns a bool.
		/// </summary>
		int CurrentPageIndex { get; }

		bool CurrentPageChanged { get; }

		int PublishSetId { get; }

		Guid PublishSetGuid { get; }

		PriceListModelIdentifier Model { get; }

		bool AllowIncompatOption { get; }

		bool ShowIncompatOption { get; }

		bool HideIncompatOption { get; }

		bool OverrideIncompatOptionBehavior { get; }

		PropertyFormatBase PriceFormat { get; }

		bool HasRuleFlag { get; }

		/// <summary>
		/// Indicates whether properties have been initialized for this category.
		/// </summary>
		bool PropsInitialized { get; set; }

		ISelectionMgr Selections { get; }

		bool HasDynamicList { get; }

		bool HasPreviewableProperty { get; }

		bool HasInputSync { get; }

		bool IsAlwaysRequired { get; }

		bool Required { get; }

		bool Excluded { get; }

		bool UIExcluded { get; }

		int ExcludedPriority { get; }

		bool SuggestedToAdd { get; }

		bool SuggestedToDel { get; }

		bool Error { get; }

		bool PropertyError { get; }

		ClientDisplayState DisplayState { get; }

		bool HasStaticProperties { get; }

		bool HasOptions { get; }

		bool HasNoneOption { get; }

		bool HasOptionDisplayState { get; }

		bool HasChildControlDisplayState { get; }

		bool HasDynamicMinMaxRange { get; }

		bool HasActiveDynamicMinMaxRange { get; }

		bool IsAnyDynamicRangeModified { get; }

		int KnownOptionCount { get; }

		/// <summary>
		/// LastSelCount and LastAvailableOptionCount keep earlier counts next to SelCount and
		/// AvailableOptionCount, so callers can compare the two.
		/// </summary>
		int SelCount { get; }

		bool HasSelections { get; }

		bool SelChange { get; }

		int LastSelCount { get; }

		int LastAvailableOptionCount { get; }

		bool UIChange { get; }

		bool DisplayStateChanged { get; }

		bool ErrorChanged { get; }

		/// <summary>
		/// This is one of five settable members, together with ActiveObject, PropsInitialized,
		/// ActiveSortOrder and PopOutState; every other member is read-only.
		/// </summary>
		bool HasVisCalc { get; set; }

		bool Added { get; }

		bool IsSorted { get; }

		bool IsSortedOnPropertyByUser { get; }

		CategorySortOrder DefinedSortOrder { get; }

		/// <summary>
		/// DefinedSortOrder is read-only, but ActiveSortOrder can be replaced, so the active order
		/// may differ from the defined one.
		/// </summary>
		CategorySortOrder ActiveSortOrder { get; set; }

		bool SetCurrentPageIndex(int pageIndex);

		IEnumerable<SubCategory> EnumSubCategories();

		/// <summary>
		/// createIfMissing defaults to false.
		/// </summary>
		SubCategory GetSubCategory(string subCatId, bool createIfMissing = false);

		void OverrideSubCategories(IEnumerable<SubCategory> subCategories);

		UserOption GetOptionByClientId(string clientId);

		void CheckForSwap();

		void DeleteSelection(ISelection selection);

		/// <summary>
		/// Takes a collection of selections and one target index, so several selections are placed
		/// by a single call.
		/// </summary>
		void SortSelectionsAtIndex(ICollection<ISelection> sortingSelections, int index);

		void FullSortReindex();

		void ClearDraftSortIndexes();

		void ResetDraftSortIndexes();

		void DeleteOption(string optionClientId);

		IEnumerable<string> CandidateRuntimeOptionIds();

		string GetRuntimeOptionClientId();

		IEnumerable<UserOption> EnumOptions();

		IEnumerable<UserOption> EnumDisplayOptions();

		IEnumerable<SubCategory> EnumOptionSubCategories();

		IEnumerable<Selection> EnumDisplaySelections();

		/// <summary>
		/// Gets the selections in sorted order.
		/// </summary>
		IEnumerable<UserSortOption> EnumSortedSelections(bool refreshValues);

		/// <summary>
		/// Gets the options in sorted order.
		/// </summary>
		IEnumerable<UserSortOption> EnumSortedOptions(bool refreshValues);

		/// <summary>
		/// Both sorted enumerations above take refreshValues and yield UserSortOption items for
		/// selections and options alike.
		/// </summary>
		IEnumerable<Selection> EnumSelectionsForSave();

		IEnumerable<Selection> EnumSelectionsForSort();

		IEnumerable<Selection> EnumSelections();

		UserProperty GetProperty(string propertyId);

		UserProperty GetProperty(int r);

		IEnumerable<UserProperty> EnumProperties();

		IEnumerable<UserList> EnumLists();

		IEnumerable<ObjectLink> EnumObjectLinks();

		UserList GetListByRow(int r);

		UserList GetListByCacheKeyRow(int r);

		/// <summary>
		/// GetPropValue and GetPropCalculatedValue share the same shape, and the selection is
		/// optional in both.
		/// </summary>
		object GetPropValue(UserProperty prop, Selection sel = null);

		object GetPropCalculatedValue(UserProperty prop, Selection sel = null);

		void UpdateDisplayState();

		Selection FirstSelection();

		void SyncLast();

		int AvailableOptionCount();

		/// <summary>
		/// All three arguments are optional, so AddToConfig() passes no overrides, no delay context
		/// and no triggering rule; the call returns an ISelection.
		/// </summary>
		ISelection AddToConfig(IEnumerable<KeyValuePair<string, object>> runtimePropOverrides = null, CompatEngine.DelayRecalcContext delayRecalcContext = null, Renlerio.MPC.Common.Rules.UserRule triggeringRule = null);

		/// <summary>
		/// Deletes a selection from the configuration.
		/// </summary>
		void DeleteFromConfig(string selectionId = null, Renlerio.MPC.Common.Rules.UserRule triggeringRule = null);

		/// <summary>
		/// errorsOnly defaults to false.
		/// </summary>
		void PopulateMessageSet(UIMessageSet messageSet, bool includeCategoryName, bool errorsOnly = false);

		bool IsSortRequired();

		NumericRange<double> GetRange(UserProperty property, Selection sel = null);

		/// <summary>
		/// Takes the new range and an optional selection, and returns a bool.
		/// </summary>
		bool UpdateRangeConstraints(NumericRange<double> range, Selection sel = null);

		RuntimeListCacheItemBase GetRuntimeOptionCacheItem();
	}
}
