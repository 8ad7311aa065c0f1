/*
 * Declares the configuration-wide container that ties categories, options, selections, properties
 * and rules to one property sheet and compatibility engine. It exposes lookups by id, client id
 * and row; enumerations by kind, tab or predicate; counts; price calculation; language settings;
 * and the rule sets and histories used to run rules. Rule setup is split across
 * InitCompatibilityRuleLists, InitRuleLists and InitRules. Dispose is declared directly on the
 * interface, not inherited from IDisposable.
 */
namespace Renlerio.MPC.Common
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using Renlerio.Common;
	using Renlerio.Core.Mpc.DataAccess.Identifiers;
	using Renlerio.Core.Utility;
	using Renlerio.MPC.Common.CalcEngine;
	using Renlerio.MPC.Common.Rules;
	using Renlerio.MPC.Common.StateManagement;
	using Renlerio.MPC.Common.Configurator;
	public interface IUserCategoryOptionInfo
	{
		/// <summary>
		/// Range lookups follow the Try pattern. The M and S forms take category, property and
		/// option ids, while the C form takes no option id.
		/// </summary>
		bool TryGetRangeM(string catId, string propId, string optionId, out NumericRange<double> result);
		bool TryGetRangeS(string catId, string propId, string optionId, out NumericRange<double> result);
		bool TryGetRangeC(string catId, string propId, out NumericRange<double> result);
		/// <summary>
		/// Enumerates dynamic ranges present in the current session.
		/// </summary>
		IEnumerable<NumericRangeKeyPair<double>> EnumDynamicRanges();
		SeriesIdentifier Series { get; }
		PriceListModelIdentifier Model { get; }
		PublishSetInfo PublishSetInfo { get; }
		SeriesInfo SeriesInfo { get; }
		ModelInfo ModelInfo { get; }
		RuleSetMgr RuleMgr { get; }
		/// <summary>
		/// DefnRules holds UserDefRule items, and NonDefnRules and SetRules hold UserRule items.
		/// All three are exposed as mutable List instances.
		/// </summary>
		List<UserDefRule> DefnRules { get; }
		List<UserRule> NonDefnRules { get; }
		List<UserRule> SetRules { get; }
		/// <summary>
		/// Gets the IPropSheetCalc instance bound to this option info.
		/// </summary>
		IPropSheetCalc PropSheet { get; }
		CompatEngine CompatEngine { get; }
		/// <summary>
		/// Indicates that some properties or options on this instance of <see cref="IUserCategoryOptionInfo"></see> match their category with a parent reference.
		/// </summary>
		bool HasParentRef { get; }
		/// <summary>
		/// Indicates that some properties or options on this instance of <see cref="IUserCategoryOptionInfo"></see> match their category with a child reference.
		/// </summary>
		bool HasChildRef { get; }
		CultureInfo Language { get; }
		bool IsLanguageInvariant { get; }
		/// <summary>
		/// The currency in use for the current price configuration
		/// </summary>
		String RuntimeCurrency { get; }
		/// <summary>
		/// The PropertyFormat object in use to render prices for the current price configuration
		/// </summary>
		PropertyFormatBase RuntimePriceFormat { get; }
		ComboPriceEngine ComboPriceEngine { get; }
		DateTime EarliestValidDate { get; }
		DateTime LatestValidDate { get; }
		/// <summary>
		/// Separate counts are kept for series, model, popup and global popup categories, plus
		/// totals for options and selections.
		/// </summary>
		int SeriesCategoryCount { get; }
		int ModelCategoryCount { get; }
		int PopupCategoryCount { get; }
		int GlobalPopupCategoryCount { get; }
		int TotalOptionCount { get; }
		int TotalSelectionCount { get; }
		UserConfigTab ConfigTabUnassigned { get; }
		bool WillRenderSuperCategories { get; }
		bool WillRenderTabs { get; }
		bool IsBaseModel { get; }
		/// <summary>
		/// rules defaults to null and includeInvalid to false.
		/// </summary>
		IEnumerable<IUserRule> EnumRules(RuleSetRef rules = null, bool includeInvalid = false);
		/// <summary>
		/// Both history readers take an int historyIndex.
		/// </summary>
		IEnumerable<UserRule> EnumLastRunRules(int historyIndex);
		IEnumerable<UserRule> EnumLastOptionChangeRules(int historyIndex);
		/// <summary>
		/// Category lookups by client id and by id come in Get and Try forms; the Try forms return
		/// a bool and pass the category through cat.
		/// </summary>
		UserCategory GetCategoryByClientId(string clientId);
		bool TryGetCategoryByClientId(string clientId, out UserCategory cat);
		IEnumerable<UserCategory> EnumCategoriesByClientId(IEnumerable<string> clientIds);
		UserCategory GetCategoryById(string categoryId);
		bool TryGetCategoryById(string categoryId, out UserCategory cat);
		UserCategory GetCategoryByPropertyClientId(string clientId);
		UserCategory GetCategoryByRow(int row);
		UserProperty GetPropertyByRow(int row);
		UserProperty GetPropertyByClientId(string clientId);
		UserOption GetOptionByClientId(string clientId);
		UserOption GetOptionById(string optionId);
		Selection GetSelectionByClientId(string selectionId);
		/// <summary>
		/// With one id, GetProperty returns a MasterProperty, while the two-id overload returns a
		/// UserProperty for a given category.
		/// </summary>
		MasterProperty GetProperty(string propertyId);
		bool TryGetProperty(string propertyId, out MasterProperty result);
		IEnumerable<MasterProperty> EnumAllProperties();
		IEnumerable<int> EnumAlwaysTrackRows();
		UserProperty GetProperty(string categoryId, string propertyId);

		void Dispose();

		int AvailableOptionCount(string categoryId);

		MasterList GetMasterList(string listId);

		/// <summary>
		/// Takes a CompatEngine.DelayRecalcContext.
		/// </summary>
		void BuildBaseModel(CompatEngine.DelayRecalcContext delayRecalcContext);

		UserOption LoadOptionById(string optionId);

		/// <summary>
		/// startClientId is optional and defaults to null.
		/// </summary>
		UserOption LoadNextOptionForCategory(UserCategory category, string startClientId = null);

		UserOption LoadOptionByClientId(string clientId);
		UserOption LoadOptionByClientId(UserCategory category, string clientId);
		/// <summary>
		/// The category enumerations cover all categories, the default set, a predicate filter,
		/// runtime categories typed as IUserCategory, configurable ones, display with an optional
		/// tab, rule categories, and per-tab categories.
		/// </summary>
		IEnumerable<UserCategory> EnumAllCategories();
		IEnumerable<UserCategory> EnumCategories();
		IEnumerable<UserCategory> EnumCategories(Func<UserCategory, bool> predicate);
		IEnumerable<IUserCategory> EnumRuntimeCategories();
		IEnumerable<UserCategory> EnumConfigurableCategories();
		IEnumerable<UserCategory> EnumCategoriesForDisplay(string tabId = null);
		IEnumerable<UserRuleCategory> EnumRuleCategories();
		IEnumerable<UserCategory> EnumCategoriesForTab(string tabId);
		IEnumerable<UserOption> EnumOptions();
		IEnumerable<UserRuleOption> EnumRuleOptions();
		IEnumerable<Selection> EnumSelections();
		IEnumerable<ConfigurableSelection> EnumConfigurableSelections();
		IEnumerable<UserConfigTab> EnumConfigTabs();
		IEnumerable<Selection> EnumReInitOnLoadSelections();
		void SyncLastState();
		void RefreshSort();
		string GetDefaultPropertyValue(string catId, string optId, string propId);

		MasterCategoryExtensionQuery GetCategoryExtensionQueryByClientId(string catClientId);

		bool HasSortedCategory();

		bool HasRuntimeCategory();

		bool HasConfigurableCategory();

		bool CalcIsBaseModel();

		/// <summary>
		/// priceFactors defaults to null, so CalcPrice can be called with the price alone.
		/// </summary>
		decimal CalcPrice(decimal price, PriceFactors priceFactors = null);
		RulesExecutionMgr RulesExecutionMgr { get; }

		RecursiveRuleTracker RuleTracker { get; }

		/// <summary>
		/// These five RuleSetRef members are read-only references to distinct rule sets.
		/// </summary>
		RuleSetRef Rules { get; }

		RuleSetRef FwChainRules { get; }

		RuleSetRef FwChainChecks { get; }

		RuleSetRef DefRulesToRun { get; }

		RuleSetRef RulesToRun { get; }

		RuleHistory LastRunRulesAnyChange { get; }

		RuleHistory LastRunRulesOptionChange { get; }

		void InitCompatibilityRuleLists();

		void InitRuleLists();

		/// <summary>
		/// Takes the CompatEngine to use and an isReadOnly flag.
		/// </summary>
		void InitRules(CompatEngine engine, bool isReadOnly);
	}
}
