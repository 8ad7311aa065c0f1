/*
 * Builds and holds the per-user, per-model view of a series' categories, options, config tabs,
 * rules, ranges and pricing, layered over a shared MasterCategoryOptionInfo. The constructor
 * creates a UserCategory for each master category and preloads only some options; other options
 * are created on first request by the LoadOption methods and cached in the option mapping, while
 * the GetOption lookups only read that cache. Rule sets are not built by the constructor:
 * InitRuleLists must run first, then InitRules fills the main set, and InitCompatibilityRuleLists
 * splits it into typed lists. Range lookups prefer property-driven dynamic ranges over the
 * master's static ranges, and prices go through a calculator chosen once at construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Configurator;

namespace Renlerio.MPC.Common {
	public class UserCategoryOptionInfo : IDisposable, IUserCategoryOptionInfo {
		private readonly MasterCategoryOptionInfo _master;
		/// <summary>
		/// Every user category in master order, meta categories included; the id mappings and
		/// EnumCategories leave meta categories out.
		/// </summary>
		private readonly List<UserCategory> _categories;
		private readonly List<UserCategory> _configurableCategories;
		private readonly List<UserCategory> _runtimeCategories;
		/// <summary>
		/// Only tabs that own at least one category with options; emptied again when the Unassigned
		/// tab would be the only one, which turns WillRenderTabs off.
		/// </summary>
		private readonly CaseInsensitiveDictionary<UserConfigTab> _configTabs;
		private readonly ConfigObjectMapping<UserCategory> _categoryMapping;
		/// <summary>
		/// Cache of user options created so far, filled by the constructor's preload pass and by
		/// the LoadOption methods.
		/// </summary>
		private readonly ConfigObjectMapping<UserOption> _optionMapping;
		/// <summary>
		/// Only ranges whose values come from a property lookup; they are consulted before the
		/// master's ranges in the TryGetRange methods.
		/// </summary>
		private readonly Dictionary<RangeKey, NumericRangeKeyPair<double>> _dynamicRanges;
		private readonly IPriceCalculator _priceCalculator;
		/// <summary>
		/// Rows of text-template properties that are not always hidden, collected once at
		/// construction.
		/// </summary>
		private readonly List<int> _alwaysTrackRows;

		/// <summary>
		/// Null-safe series id, used only to tag diagnostic output.
		/// </summary>
		private string SSeriesId => Series?.SeriesId;

		internal UserCategoryOptionInfo(MasterCategoryOptionInfo master, CompatEngine compatEngine) {
			_master = master;
			CompatEngine = compatEngine;
			// The prop sheet and price calculator are created before any category exists, so at
			// this point _categories is still null; a custom price calculator receiving this must
			// not use category or option lookups in its constructor.
			PropSheet = Renlerio.MPC.Common.PropSheet.FromCache(master, compatEngine, false, false);
			_priceCalculator = getPriceCalculator(compatEngine.UserState);
			_categories = new List<UserCategory>(master.CategoryCount);
			_runtimeCategories = new List<UserCategory>();
			_configurableCategories = new List<UserCategory>();
			RuleMgr = new RuleSetMgr(compatEngine);
			RulesExecutionMgr = new RulesExecutionMgr();
			RuleTracker = new RecursiveRuleTracker();

			_configTabs = new CaseInsensitiveDictionary<UserConfigTab>();
			foreach (MasterConfigTab masterConfigTab in _master.SeriesInfo.EnumConfigTabs()) {
				// A master tab gets a user tab only if some category on it has at least one
				// option, so empty tabs never show.
				bool hasOptions = _master.EnumCategories().Any(c => c.ConfigTab == masterConfigTab && c.TotalOptionCount > 0);
				if (!hasOptions) continue;

				UserConfigTab tab = new UserConfigTab(masterConfigTab);
				_configTabs.Add(masterConfigTab.Id, tab);
				if (string.Equals(masterConfigTab.Id, MasterConfigTab.Unassigned.Id)) {
					ConfigTabUnassigned = tab;
				}
			}
			// Guarantees ConfigTabUnassigned is never null, even when the series defines no
			// Unassigned tab or it had no options.
			if (ConfigTabUnassigned == null) {
				ConfigTabUnassigned = new UserConfigTab(MasterConfigTab.Unassigned);
				_configTabs.Add(ConfigTabUnassigned.Id, ConfigTabUnassigned);
			}
			// With Unassigned as the only tab there is nothing to switch between, so the
			// dictionary is cleared; ConfigTabUnassigned still keeps its value.
			bool onlyUnassigned = _configTabs.Count == 1 && StringExt.AreEqual(_configTabs.Values.First().Id, MasterConfigTab.Unassigned.Id);
			if (onlyUnassigned) {
				_configTabs.Clear();
			}

			_categoryMapping = new ConfigObjectMapping<UserCategory>(master.CategoryCount);
			_optionMapping = new ConfigObjectMapping<UserOption>();
			_dynamicRanges = new Dictionary<RangeKey, NumericRangeKeyPair<double>>();
			// Only ranges with a property lookup are copied; static ranges stay with the master
			// and are reached through its TryGetRange.
			foreach (NumericRangeKeyPair<double> range in master.EnumRanges().Where(x => x.Range.HasPropertyLookup)) {
				_dynamicRanges.Add(range.Key, range);
			}

			foreach (MasterCategory masterCategory in master.EnumCategories()) {
				UserCategory category = masterCategory.CreateUserCategory(this, RuleMgr);
				_categories.Add(category);
				// A category joined to another registers itself on that category, which must
				// already have been created earlier in the loop to receive it.
				category.JoinedToCat?.AddJoinedCat(category);
				if (masterCategory.IsRuntimeCategory) _runtimeCategories.Add(category);
				if (masterCategory.IsConfigurable) _configurableCategories.Add(category);
				if (category.HasParentRef) HasParentRef = true;
				if (category.HasChildRef) HasChildRef = true;
				// Meta categories stay in _categories but are never registered, so id and
				// client-id lookups return null for them.
				if (!category.IsMetaCategory) _categoryMapping.Add(category);
			}

			// Initialization runs in a second pass, once every category has been created and
			// registered; meta categories are initialized but get no preloaded options.
			foreach (UserCategory category in _categories) {
				category.Initialize();
				if (category.IsMetaCategory) continue;
				foreach (MasterOption masterOption in category.Master.EnumPreloadOptions()) {
					UserOption option = masterOption.CreateUserOption(category, _priceCalculator, RuleMgr);
					_optionMapping.Add(option);
				}
			}

			_alwaysTrackRows = new List<int>();
			// Text-template properties are tracked regardless of which categories are shown, so
			// their rows are gathered from every category, meta ones included.
			IEnumerable<int> trackRows = from cat in _categories
										 from prop in cat.EnumProperties()
										 where prop.IsTextTemplate && !prop.IsAlwaysHidden
										 select prop.Row;
			_alwaysTrackRows.AddRange(trackRows);
		}

		public SeriesIdentifier Series => _master.Model;

		public PriceListModelIdentifier Model => CompatEngine.Model;

		public PublishSetInfo PublishSetInfo => _master.PublishSetInfo;

		public SeriesInfo SeriesInfo => _master.SeriesInfo;

		public ModelInfo ModelInfo => _master.ModelInfo;

		#region Rules

		public RuleSetMgr RuleMgr { get; }

		/// <summary>
		/// Count of rules in the main set; Rules is null until InitRuleLists has run.
		/// </summary>
		internal int RuleCount => RuleMgr[Rules].Count;

		public RulesExecutionMgr RulesExecutionMgr { get; }

		public RecursiveRuleTracker RuleTracker { get; }

		public RuleSetRef Rules { get; private set; }
		public RuleSetRef FwChainRules { get; private set; }
		public RuleSetRef FwChainChecks { get; private set; }
		public RuleSetRef DefRulesToRun { get; private set; }
		public RuleSetRef RulesToRun { get; private set; }

		public List<UserDefRule> DefnRules { get; private set; }
		public List<UserRule> NonDefnRules { get; private set; }
		public List<UserRule> SetRules { get; private set; }

		/// <summary>Cache of iteration rule tracker</summary>
		public RuleHistory LastRunRulesAnyChange { get; private set; }

		/// <summary>Cache of iteration rule tracker</summary>
		public RuleHistory LastRunRulesOptionChange { get; private set; }

		/// <summary>
		/// Requires InitRules to have filled the main set; only valid rules are taken, definition
		/// rules go to DefnRules and the rest to NonDefnRules, with Set-type rules added to
		/// SetRules as well, so they appear in two lists.
		/// </summary>
		public void InitCompatibilityRuleLists() {
			DefnRules = new List<UserDefRule>();
			NonDefnRules = new List<UserRule>();
			SetRules = new List<UserRule>();
			foreach (UserRule rule in EnumRules(null, false)) {
				UserDefRule defRule = rule as UserDefRule;
				if (defRule != null) {
					DefnRules.Add(defRule);
				} else {
					NonDefnRules.Add(rule);
					if (rule.Type == RuleType.Set) SetRules.Add(rule);
				}
			}
		}

		/// <summary>
		/// Must run before InitRules, EnumRules or RuleCount, since those read the RuleSetRef
		/// properties created here; it also resets both rule histories.
		/// </summary>
		public void InitRuleLists() {
			Rules = RuleMgr.CreateRuleSetRef<UserCategoryOptionInfo>(null, "Rules");
			FwChainRules = RuleMgr.CreateRuleSetRef<UserCategoryOptionInfo>(null, "FwChainRules");
			FwChainChecks = RuleMgr.CreateRuleSetRef<UserCategoryOptionInfo>(null, "FwChainChecks");
			DefRulesToRun = RuleMgr.CreateRuleSetRef<UserCategoryOptionInfo>(null, "DefRulesToRun");
			RulesToRun = RuleMgr.CreateRuleSetRef<UserCategoryOptionInfo>(null, "RulesToRun");
			LastRunRulesAnyChange = new RuleHistory();
			LastRunRulesOptionChange = new RuleHistory();
		}

		public void InitRules(CompatEngine engine, bool isReadOnly) {
			// For read-only loads the site setting can skip rule loading altogether, so no rules
			// are added to the main set.
			if (isReadOnly && ExpSettings.Site.CPQ.ReadOnlyLoadBehavior == ReadOnlyLoadBehavior.DoNotLoadRules) return;

			var ruleSet = RuleMgr.PrepForAdd(Rules);
			foreach (MasterRule masterRule in _master.Rules.Values) {
				ruleSet.Add(masterRule.CreateUserRule(engine));
			}
		}

		/// <summary>
		/// A null rule set means the main Rules set; invalid rules are left out unless
		/// includeInvalid is true.
		/// </summary>
		public IEnumerable<IUserRule> EnumRules(RuleSetRef rules = null, bool includeInvalid = false) => RuleMgr[rules ?? Rules].EnumRules(includeInvalid);

		/// <summary>
		/// Returns null rather than an empty sequence when the history has no entry for the index.
		/// </summary>
		public IEnumerable<UserRule> EnumLastRunRules(int historyIndex) => LastRunRulesAnyChange.Get(historyIndex)?.Rules;

		public IEnumerable<UserRule> EnumLastOptionChangeRules(int historyIndex) => LastRunRulesOptionChange.Get(historyIndex)?.Rules;

		#endregion

		public IPropSheetCalc PropSheet { get; }

		public CompatEngine CompatEngine { get; }

		public bool HasParentRef { get; }

		public bool HasChildRef { get; }

		public CultureInfo Language => _master.Language;

		public bool IsLanguageInvariant => _master.IsLanguageInvariant;

		public string RuntimeCurrency => _priceCalculator.RuntimeCurrency;

		public PropertyFormatBase RuntimePriceFormat => _priceCalculator.RuntimePriceFormat;

		public ComboPriceEngine ComboPriceEngine => _master.ComboPriceEngine;

		public DateTime EarliestValidDate => _master.EarliestValidDate;

		public DateTime LatestValidDate => _master.LatestValidDate;

		#region Lookup

		public UserCategory GetCategoryByClientId(string clientId) {
			// Null ids short-circuit to null; the TryGet variants below pass the id straight to
			// the mapping without that guard.
			return clientId != null && _categoryMapping.TryGetByClientId(clientId, out UserCategory cat) ? cat : null;
		}

		public bool TryGetCategoryByClientId(string clientId, out UserCategory cat) {
			return _categoryMapping.TryGetByClientId(clientId, out cat);
		}

		public IEnumerable<UserCategory> EnumCategoriesByClientId(IEnumerable<string> clientIds) {
			// Unknown ids yield null entries, so the result keeps the same count and order as the
			// input.
			return clientIds.Select(GetCategoryByClientId);
		}

		public UserCategory GetCategoryById(string categoryId) {
			return categoryId != null && _categoryMapping.TryGetById(categoryId, out UserCategory cat) ? cat : null;
		}

		public bool TryGetCategoryById(string categoryId, out UserCategory cat) {
			return _categoryMapping.TryGetById(categoryId, out cat);
		}

		public UserCategory GetCategoryByPropertyClientId(string clientId) {
			// A property client id is its row number in base 36, so "1Z" decodes to 1 * 36 + 35 =
			// 71 and looks up row 71.
			int row = MathUtil.FromBase36(clientId);
			return GetCategoryByRow(row);
		}

		public UserCategory GetCategoryByRow(int row) {
			// Rows outside the master's top-to-bottom span return null without scanning the
			// categories.
			if (row < _master.TopRow || row > _master.BottomRow) return null;
			return _categories.FirstOrDefault(cat => cat.PropSheetInfo.ContainsRow(row));
		}

		public UserProperty GetPropertyByRow(int row) {
			UserCategory category = GetCategoryByRow(row);
			if (category == null) return null;
			// When the row has no property of its own, the nearest property above it in the
			// category is returned; Last throws if no property lies above the row.
			UserProperty property = category.GetProperty(row) ?? category.EnumProperties().Last(x => x.Row < row);
			return property;
		}

		public UserProperty GetPropertyByClientId(string clientId) {
			int row = MathUtil.FromBase36(clientId);
			return GetPropertyByRow(row);
		}

		/// <summary>
		/// Reads only the cache of loaded options, so an option not yet loaded returns null; use
		/// LoadOptionByClientId to create it on demand.
		/// </summary>
		public UserOption GetOptionByClientId(string clientId) {
			return clientId != null && _optionMapping.TryGetByClientId(clientId, out UserOption option) ? option : null;
		}

		public UserOption GetOptionById(string optionId) {
			return optionId != null && _optionMapping.TryGetById(optionId, out UserOption option) ? option : null;
		}

		public Selection GetSelectionByClientId(string selectionId) {
			// Any selection id whose length is not 7 is rejected before the option id is extracted
			// from it.
			if (string.IsNullOrEmpty(selectionId) || selectionId.Length != 7) return null;
			string optionId = Selection.ExtractOptionId(selectionId);
			UserOption option = GetOptionByClientId(optionId);
			return option?.GetSelectionById(selectionId);
		}

		public MasterProperty GetProperty(string propertyId) {
			return _master.GetProperty(propertyId);
		}

		public bool TryGetProperty(string propertyId, out MasterProperty result) {
			return _master.TryGetProperty(propertyId, out result);
		}

		public IEnumerable<MasterProperty> EnumAllProperties() {
			return _master.EnumProperties(false, false);
		}

		public IEnumerable<int> EnumAlwaysTrackRows() {
			return _alwaysTrackRows;
		}

		public UserProperty GetProperty(string categoryId, string propertyId) {
			return GetCategoryById(categoryId)?.GetProperty(propertyId);
		}

		#endregion

		public void Dispose() {
		}

		#region Counts

		public int SeriesCategoryCount => _master.CategoryCount;

		public int ModelCategoryCount => _categories.Count;

		public int PopupCategoryCount => _master.PopupCategoryCount;

		public int GlobalPopupCategoryCount => _master.GlobalPopupCategoryCount;

		public int TotalOptionCount => _master.TotalOptionCount;

		/// <summary>
		/// Recomputed on each call by summing SelCount over the non-meta categories.
		/// </summary>
		public int TotalSelectionCount {
			get {
				return EnumCategories().Sum(cat => cat.SelCount);
			}
		}

		public int AvailableOptionCount(string categoryId) {
			return _master.AvailableOptionCount(categoryId);
		}

		#endregion

		public MasterList GetMasterList(string listId) => _master.GetList(listId);

		/// <summary>
		/// Marks the engine as creating initial selections, adds every standard option outside
		/// runtime categories, then fills each required single-select Either-mode category that is
		/// still empty with its first option, and only after clearing the flag processes
		/// cross-references for all selected options.
		/// </summary>
		public void BuildBaseModel(CompatEngine.DelayRecalcContext delayRecalcContext) {
			Spew.WriteLine(() => $"cc === [{SSeriesId}] BuildBaseModel() called - delayRecalcContext: {delayRecalcContext}");

			CompatEngine.CreatingInitialSelections = true;

			// The query is lazy and is evaluated again by the loop, and by the diagnostic line
			// only when spew output is enabled.
			IEnumerable<UserOption> standardOptions = from UserOption opt in EnumOptions()
													  where opt.IsStandard && !opt.Category.IsRuntimeCategory
													  select opt;

			Spew.WriteLine(() => {
				List<string> ids = standardOptions.Select(o => o.Id).ToList();
				return $"cc === [{SSeriesId}] BuildBaseModel() - standard options ({ids.Count}):  {string.Join(", ", ids)}";
			});

			foreach (UserOption opt in standardOptions)
				opt.AddToConfig(null, delayRecalcContext, null);

			foreach (UserCategory cat in EnumCategories().Where(x => !x.IsRuntimeCategory && x.Required && !x.IsMultiSelect && x.SelectMode == CategorySelectMode.Either && x.SelCount == 0)) {
				UserOption firstOption = cat.EnumOptions().FirstOrDefault();
				Spew.WriteLine(() => "cc === [" + SSeriesId + "] BuildBaseModel() - cat " + cat.Id + " - firstOption: " + Diag.ObjectInfo(firstOption, o => o.Id));
				// A standard first option is skipped because the first pass already tried to add
				// it.
				if (firstOption != null && !firstOption.IsStandard)
					firstOption.AddToConfig(null, delayRecalcContext, null);
			}

			CompatEngine.CreatingInitialSelections = false;

			CompatEngine.ProcessXrefsAllSelectedOptions();

			Spew.WriteLine(() => "cc === [" + SSeriesId + "] BuildBaseModel() returning");
		}

		#region Load Options

		/// <summary>
		/// Creates and caches the user option on first request; any failure, including an unknown
		/// id or a missing category mapping, is rethrown as OptionNotFoundException with the
		/// original exception inside it.
		/// </summary>
		public UserOption LoadOptionById(string optionId) {
			try {
				if (!_optionMapping.TryGetById(optionId, out UserOption option)) {
					MasterOption masterOption = _master.GetOptionById(optionId);
					option = masterOption.CreateUserOption(_categoryMapping.GetByClientId(masterOption.Category.ClientId), _priceCalculator, RuleMgr);
					_optionMapping.Add(option);
				}
				return option;
			} catch (Exception ex) {
				throw new OptionNotFoundException(optionId, false, null, ex);
			}
		}

		public UserOption LoadNextOptionForCategory(UserCategory category, string startClientId = null) {
			// Asks the master for the next option after startClientId (or the first when it is
			// null); a null client id ends the walk and returns null.
			string clientId = _master.GetNextOptionClientIdForCategory(category.Master, startClientId);
			return clientId != null ? LoadOptionByClientId(category, clientId) : null;
		}

		public UserOption LoadOptionByClientId(string clientId) {
			try {
				if (!_optionMapping.TryGetByClientId(clientId, out UserOption option)) {
					MasterOption masterOption = _master.GetOptionByClientId(clientId);
					UserCategory category = _categoryMapping.GetByClientId(masterOption.Category.ClientId);
					option = masterOption.CreateUserOption(category, _priceCalculator, RuleMgr);
					_optionMapping.Add(option);
				}
				return option;
			} catch (Exception ex) {
				throw new OptionNotFoundException(clientId, true, null, ex);
			}
		}

		/// <summary>
		/// Resolves the master option within the given category and wraps failures with that
		/// category attached to the exception.
		/// </summary>
		public UserOption LoadOptionByClientId(UserCategory category, string clientId) {
			try {
				if (!_optionMapping.TryGetByClientId(clientId, out UserOption option)) {
					MasterOption masterOption = _master.GetOptionByClientId(category.Master, clientId);
					option = masterOption.CreateUserOption(category, _priceCalculator, RuleMgr);
					_optionMapping.Add(option);
				}
				return option;
			} catch (Exception ex) {
				throw new OptionNotFoundException(clientId, true, category, ex);
			}
		}

		#endregion

		#region Enumeration

		public IEnumerable<UserCategory> EnumAllCategories() {
			return _categories;
		}

		public IEnumerable<UserCategory> EnumCategories() {
			return EnumAllCategories().Where(c => !c.IsMetaCategory);
		}

		public IEnumerable<UserCategory> EnumCategories(Func<UserCategory, bool> predicate) {
			return EnumAllCategories().Where(c => !c.IsMetaCategory).Where(predicate);
		}

		/// <summary>
		/// Short-circuits on the master's runtime count; iteration is deferred until the caller
		/// enumerates.
		/// </summary>
		public IEnumerable<IUserCategory> EnumRuntimeCategories() {
			if (!HasRuntimeCategory()) yield break;
			foreach (UserCategory cat in _runtimeCategories) {
				yield return cat;
			}
		}

		public IEnumerable<UserCategory> EnumConfigurableCategories() {
			if (!HasConfigurableCategory()) yield break;
			foreach (UserCategory cat in _configurableCategories) {
				yield return cat;
			}
		}

		/// <summary>
		/// OrderBy is stable, so categories within one super category keep their master order; the
		/// tab filter applies only when tabs render and a tab id is given.
		/// </summary>
		public IEnumerable<UserCategory> EnumCategoriesForDisplay(string tabId = null) {
			IEnumerable<UserCategory> categories = EnumCategories();
			if (WillRenderSuperCategories) {
				categories = categories.OrderBy(c => c.SuperCategory.SeqNo);
			}
			if (WillRenderTabs && tabId != null) {
				categories = categories.Where(c => StringExt.AreEqual(c.ConfigTab.Id, tabId));
			}
			return categories;
		}

		public IEnumerable<UserRuleCategory> EnumRuleCategories() {
			return from cat in EnumCategories() where cat.IsInRule select (UserRuleCategory)cat;
		}

		public IEnumerable<UserCategory> EnumCategoriesForTab(string tabId) {
			// Without rendered tabs the tab id is ignored and every non-meta category is returned.
			if (!WillRenderTabs) return EnumCategories();
			return EnumCategories().Where(c => StringExt.AreEqual(c.ConfigTab.Id, tabId));
		}

		public IEnumerable<UserOption> EnumOptions() {
			return from category in EnumCategories()
				   from option in category.EnumOptions()
				   select option;
		}

		public IEnumerable<UserRuleOption> EnumRuleOptions() {
			// The cast throws if any option flagged IsInRule is not a UserRuleOption.
			return (from category in EnumCategories()
					from option in category.EnumOptions()
					where option.IsInRule
					select option).Cast<UserRuleOption>();
		}

		public IEnumerable<Selection> EnumSelections() {
			return from category in EnumCategories()
				   from selection in category.EnumSelections()
				   where selection != null
				   select selection;
		}

		public IEnumerable<ConfigurableSelection> EnumConfigurableSelections() {
			// Each selection of a configurable category is cast to ConfigurableSelection, which
			// throws for any other selection type.
			return from category in EnumConfigurableCategories()
				   from selection in category.EnumSelections()
				   where selection != null
				   select (ConfigurableSelection)selection;
		}

		public UserConfigTab ConfigTabUnassigned { get; }

		public IEnumerable<UserConfigTab> EnumConfigTabs() {
			return _configTabs.Values;
		}

		public IEnumerable<NumericRangeKeyPair<double>> EnumDynamicRanges() {
			return _dynamicRanges.Values;
		}

		public IEnumerable<Selection> EnumReInitOnLoadSelections() {
			// Client ids from the master with no user category are skipped.
			foreach (string clientId in _master.ReInitOnLoadCategoryClientIds()) {
				UserCategory cat = GetCategoryByClientId(clientId);
				if (cat == null) continue;
				foreach (Selection sel in cat.EnumSelections()) {
					yield return sel;
				}
			}
		}

		#endregion

		/// <summary>
		/// Calls SyncLast on every non-meta category and on its options and selections, then clears
		/// the category's added and deleted selection tracking.
		/// </summary>
		public void SyncLastState() {
			foreach (UserCategory cat in EnumCategories()) {
				cat.SyncLast();
				foreach (UserOption option in cat.EnumOptions()) {
					option.SyncLast();
				}
				foreach (Selection sel in cat.EnumSelections()) {
					sel.SyncLast();
				}
				cat.Selections.ClearAddedDeletedItems();
			}
		}

		public void RefreshSort() {
			foreach (UserCategory cat in _categories) {
				// Loops over _categories, so meta categories are checked too; with the site
				// auto-sort setting on every category is checked, otherwise only those whose
				// SelCount exceeds LastSelCount.
				if (ExpSettings.Site.UserInterface.AutoSortPopupOptions || cat.SelCount > cat.LastSelCount) {
					cat.IsSortRequired();
				}
			}
		}

		public string GetDefaultPropertyValue(string catId, string optId, string propId) {
			return _master.GetDefaultPropertyValue(catId, optId, propId);
		}

		public MasterCategoryExtensionQuery GetCategoryExtensionQueryByClientId(string catClientId) => _master.GetCategoryExtensionQueryByClientId(catClientId);

		public bool HasSortedCategory() {
			return EnumCategories().Any(c => c.IsPopupCategory && c.IsSorted);
		}

		public bool HasRuntimeCategory() {
			return _master.RuntimeCategoryCount > 0;
		}

		public bool HasConfigurableCategory() {
			return _master.ConfigurableCategoryCount > 0;
		}

		/// <summary>
		/// Super categories render only when the category bar style is not Flat and the series
		/// defines at least one super category.
		/// </summary>
		public bool WillRenderSuperCategories => ExpSettings.Site.UserInterface.CategoryBar.Style != CategoryBarStyle.Flat && _master.SeriesInfo.SuperCategoryCount > 0;

		/// <summary>
		/// False when the constructor cleared the tab dictionary because Unassigned was the only
		/// tab.
		/// </summary>
		public bool WillRenderTabs => _master.SeriesInfo.TabCount > 0 && _configTabs.Count > 0;

		public bool IsBaseModel { get; private set; }

		/// <summary>
		/// The model counts as base only when every selected option is standard and selected once,
		/// and every base standard option from the master has SelCount exactly 1; the result is
		/// also stored in IsBaseModel.
		/// </summary>
		public bool CalcIsBaseModel() {
			// A selected standard option with SelCount 2 makes this true, so the model is not
			// base.
			bool isBase = !EnumSelections().Select(s => s.Option).Any(o => !o.IsStandard || o.IsStandard && o.SelCount > 1);
			if (isBase) {
				isBase = _master.EnumBaseStandardOptions().All(o => GetOptionByClientId(o.ClientId).SelCount == 1);
			}
			IsBaseModel = isBase;
			return isBase;
		}

		#region Ranges

		internal bool TryGetDynamicRange(string catId, string optionId, string propId, bool resolveAssignLevelM, out NumericRange<double> result) {
			// Model-level lookups put the model id into the key; the other levels pass null, and
			// the item index is always left null.
			RangeKey key = new RangeKey(resolveAssignLevelM ? ModelInfo.ModelIdentifier.ModelId : null, catId, optionId, default(int?), propId);
			bool found = _dynamicRanges.TryGetValue(key, out NumericRangeKeyPair<double> pair);
			result = found ? pair.Range : null;
			return found;
		}

		/// <summary>
		/// Parameter order here is category, property, option, while TryGetDynamicRange and the
		/// master take category, option, property.
		/// </summary>
		public bool TryGetRangeM(string catId, string propId, string optionId, out NumericRange<double> result) {
			if (TryGetDynamicRange(catId, optionId, propId, true, out result)) return true;
			return _master.TryGetRange(catId, optionId, propId, true, out result);
		}

		public bool TryGetRangeS(string catId, string propId, string optionId, out NumericRange<double> result) {
			if (TryGetDynamicRange(catId, optionId, propId, false, out result)) return true;
			return _master.TryGetRange(catId, optionId, propId, false, out result);
		}

		public bool TryGetRangeC(string catId, string propId, out NumericRange<double> result) {
			// Category-level ranges use a null option id in both the dynamic and the master
			// lookup.
			if (TryGetDynamicRange(catId, null, propId, false, out result)) return true;
			return _master.TryGetRange(catId, null, propId, false, out result);
		}

		#endregion

		#region Pricing

		public decimal CalcPrice(decimal price, PriceFactors priceFactors = null) {
			return _priceCalculator.Calc(price, priceFactors);
		}

		/// <summary>
		/// Called from the constructor; the publish set may name a custom calculator type, built
		/// through reflection with this and the user state as constructor arguments.
		/// </summary>
		private PriceCalculatorBase getPriceCalculator(UserState userState) {
			PriceCalculatorBase calculator = null;
			Type type = PublishSetInfo.PriceCalculatorType;
			if (type != null) {
				try {
					calculator = (PriceCalculatorBase)Activator.CreateInstance(type, BindingFlags.CreateInstance, null, new object[] { this, userState }, null);
					Log.WriteDiagIf(1, () => "Instantiated custom Price Calculator: " + type.FullName);
				} catch (Exception ex) {
					// Any failure, such as a missing matching constructor or a type that does not
					// derive from PriceCalculatorBase, is logged and the default calculator is
					// used instead.
					Log.WriteException(ex, "Unable to create type custom Price Calculator (" + (type.FullName ?? "NULL") + "; falling back to default Price Calculator.");
				}
			}
			return calculator ?? new PriceCalculator(this, userState);
		}

		#endregion
	}
}
