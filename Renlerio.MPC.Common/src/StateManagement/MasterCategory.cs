/*
 * Holds the fixed definition of one configurator category, plus the options, properties and joined
 * categories that are added after it is built. The constructor packs most Boolean inputs into one
 * CategoryFlags bit set, which the Boolean properties read back. It forces runtime categories into
 * popup mode. It then asks the shared MasterCategoryOptionInfo for sort properties and gathers
 * object links from the model's cache. Builder code fills the collections through AddOption,
 * AddProperty and AddJoinedCat. CreateUserCategory turns the definition into per-user state, and
 * lookups for lists, sub-categories and price-list properties go through the shared info object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.Configurator;
using Renlerio.Core.Network;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.Configurator;

namespace Renlerio.MPC.Common.StateManagement {
    [DebuggerDisplay("MasterCategory: {ClientId} ({Id}) - {Description}")]
    public sealed class MasterCategory : MasterConfigObjectBase, IMasterCategory {
        #region Constants Members
        public const Int32 ClientIdLength = 3;
        public const String DefaultTemplateName = "Default";
        public const String DefaultOptionTemplateName = "Default";
        #endregion Constants Members

        #region Private Fields

        /// <summary>
        /// Bit set behind most Boolean properties; it starts at None, so any flag whose constructor
        /// argument is false reads back as false.
        /// </summary>
        private readonly CategoryFlags _flags = CategoryFlags.None;
        private readonly List<MasterCategory> _joinedCats;
        private readonly List<MasterOption> _options;
        private readonly Dictionary<string, MasterCategoryProperty> _properties;
        private readonly MasterCategoryOptionInfo _masterCatOptInfo;
        private readonly String[] _subCategories;
        /// <summary>
        /// Not readonly, because initObjectLinks replaces the list with a sorted copy at the end of
        /// construction.
        /// </summary>
        private List<ObjectLink> _objectLinks = new List<ObjectLink>();
        #endregion Private Fields

        #region Internal Constructors
        internal MasterCategory(
            MasterCategoryOptionInfo masterCatOptInfo,
            Int32 totalOptionCount,
            Int32 firstOptionIndex,
            Int32 lastOptionIndex,
            String id,
            String clientId,
            String description,
            Int32 seqNo,
            SuperCategory superCategory,
            Boolean isMultiSelect,
            Boolean isMultiOption,
            Boolean isAlwaysRequired,
            Boolean isGlobalPopupCategory,
            Boolean isConfigurable,
            Boolean hideOptions,
            Boolean hideHeading,
            JoinBehavior joinBehavior,
            Boolean print,
            CategorySelectMode selectMode,
            String textTemplate,
            Boolean hasCalcDefaults,
            Boolean hasMDefaults,
            Boolean isInRule,
            Boolean usesDirectPricing,
            String categoryTemplate,
            String optionTemplate,
            RuntimeCategoryType runtimeType,
            string runtimeListId,
            IReadOnlyList<ListColumnMapping> runtimeMappings,
            String[] subCategories,
            CategoryBomInfo bomInfo,
            CategoryPropSheetInfo propSheetInfo,
            bool hasWebUploadDefinition,
            string compiledFilterFormula,
            string compiledGlobalFilterFormula,
            IncompatOptionBehavior incompatOptionBehavior,
            string xrefType,
            bool addRequiredEvenIfExcluded,
            MasterCategoryExtensionQuery extensionQuery,
            PopOutOption popOut,
            InitialPopOutState initialPopOutState,
            PinOption pin,
            InitialPinState initialPinState,
            MasterConfigTab configTab,
            CategoryDisplaySettings displaySettings,
            IList<OptionSortProperty> candidateSortOrder,
            string overviewUrl,
            bool searchable)
            : base(id, clientId) {
            this._masterCatOptInfo = masterCatOptInfo;

            this.TotalOptionCount = totalOptionCount;
            this.FirstOptionIndex = firstOptionIndex;
            this.LastOptionIndex = lastOptionIndex;
            this.Description = description;
            this.SeqNo = seqNo;
            this.SuperCategory = superCategory;
            this.TextTemplate = textTemplate;

            if (isAlwaysRequired) this._flags |= CategoryFlags.IsAlwaysRequired;
            if (isGlobalPopupCategory) this._flags |= CategoryFlags.IsGlobalPopup;
            if (isConfigurable) this._flags |= CategoryFlags.IsConfigurable;
            if (hideOptions) this._flags |= CategoryFlags.HideOptions;
            if (hideHeading) this._flags |= CategoryFlags.HideHeading;
            if (joinBehavior != JoinBehavior.None) this._flags |= CategoryFlags.JoinPrevious;
            if (print) this._flags |= CategoryFlags.IsPrintable;
            if (isInRule) this._flags |= CategoryFlags.IsInRule;
            if (usesDirectPricing) this._flags |= CategoryFlags.UsesDirectPricing;
            if (hasCalcDefaults) this._flags |= CategoryFlags.HasCalcDefaults;
            if (hasMDefaults) this._flags |= CategoryFlags.HasMDefaults;
            if (hasWebUploadDefinition) this._flags |= CategoryFlags.HasUploadDefinition;
            if (addRequiredEvenIfExcluded) this._flags |= CategoryFlags.AddReqdEvenIfExcl;

            this.JoinBehavior = joinBehavior;
            this.CategoryTemplate = categoryTemplate;
            this.OptionTemplate = optionTemplate;

            this.RuntimeType = runtimeType;
            this.RuntimeListId = runtimeListId;
            this.RuntimeMappings = runtimeMappings;
            this._subCategories = subCategories;
            this.BomInfo = bomInfo;
            this.PropSheetInfo = propSheetInfo;

            this.CompiledFilterFormula = compiledFilterFormula;
            this.CompiledGlobalFilterFormula = compiledGlobalFilterFormula;
            this.IncompatOptionBehavior = incompatOptionBehavior;
            this.XrefType = xrefType;
            this.ExtensionQuery = extensionQuery;
            this.DisplaySettings = displaySettings;
            this.Pin = pin;
            this.InitialPinState = initialPinState;
            this.PopOut = popOut;
            this.InitialPopOutState = initialPopOutState;
            this.ConfigTab = configTab;
            this.OverviewUrl = overviewUrl;
            this.IsSearchable = searchable;

            // Runtime categories ignore both selectMode and isMultiOption.
            if (this.IsRuntimeCategory) {
                // Runtime Categories appear as Popups
                this.SelectMode = CategorySelectMode.Popup;
                // For a runtime category, isMultiSelect true sets both the IsMultiSelect and
                // IsMultiOption bits; isMultiSelect false leaves both clear, even when
                // isMultiOption is true.
                if (isMultiSelect) {
                    this._flags |= CategoryFlags.IsMultiSelect | CategoryFlags.IsMultiOption;
                }
            } else {
                this.SelectMode = selectMode;

                // Here the two bits are set independently, but IsMultiOption still reports true
                // only when SelectMode is Popup.
                if (isMultiSelect) this._flags |= CategoryFlags.IsMultiSelect;
                if (isMultiOption) this._flags |= CategoryFlags.IsMultiOption;
            }

            this._joinedCats = new List<MasterCategory>();
            this._options = new List<MasterOption>();
            // Property entries are keyed by MasterCategoryProperty.Id through AddProperty and read
            // back by GetProperty.
            this._properties = new CaseInsensitiveDictionary<MasterCategoryProperty>();

            this.CandidateSortOrder = candidateSortOrder;
            // Runs while the option, property and joined-category lists are still empty, so the
            // info object sees only the values assigned above, such as CandidateSortOrder.
            SortProperties = this._masterCatOptInfo.GetMasterSortProperties(this);

            // Runs last because it needs Id from the base constructor and Model from
            // _masterCatOptInfo.
            this.initObjectLinks();
        }
        #endregion Internal Constructors

        #region Public Properties
        public IList<OptionSortProperty> CandidateSortOrder { get; }

        /// <summary>
        /// isSearchable
        /// </summary>
        public bool IsSearchable { get; }

        /// <summary>
        /// Appends without any duplicate check, so LoadedOptionCount grows by one per call and need
        /// not match TotalOptionCount.
        /// </summary>
        public void AddOption(MasterOption option) {
            this._options.Add(option);
        }

        /// <summary>
        /// Returns the live list rather than a copy; calling AddOption while a caller is still
        /// enumerating makes the List enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerable<MasterOption> EnumOptions() {
            return this._options;
        }

        internal void AddProperty(MasterCategoryProperty property) {
            this._properties.Add(property.Id, property);
        }

        /// <summary>
        /// Records only this side of the join; JoinedToCat on the joined category is a separate
        /// settable property.
        /// </summary>
        internal void AddJoinedCat(MasterCategory joinedCat) {
            this._joinedCats.Add(joinedCat);
        }

        public IEnumerable<MasterCategoryProperty> EnumProperties() {
            return this._properties.Values;
        }

        public PriceListModelIdentifier Model {
            get => this._masterCatOptInfo.Model;
        }
        public SeriesInfo SeriesInfo {
            get => this._masterCatOptInfo.SeriesInfo;
        }

        public IEnumerable<MasterOption> EnumPreloadOptions() {
            // The filter is lazy, so options added later show up when the result is enumerated
            // again.
            return this._options.Where((MasterOption option) => { return option.IsPreloadOption; });
        }

        public List<MasterSortFieldInfo> SortProperties { get; }

        public MasterList GetList(string listId) {
            return this._masterCatOptInfo.GetList(listId);
        }

        /// <summary>
        /// Throws instead of returning null. For example, category Id "A" with propId "X" gives the
        /// message text "[A.X]".
        /// </summary>
        public MasterCategoryProperty GetProperty(String propId) {
            MasterCategoryProperty catProp;
            if (!this._properties.TryGetValue(propId, out catProp)) {
                throw new Exception("Unable to resolve category property:  [" + this.Id + "." + propId + "]");
            }
            return catProp;
        }
        //~ Specific to category
        public String Description { get; }
        /// <summary>
        /// Zero based sequence number
        /// </summary>
        public Int32 SeqNo { get; }
        public SuperCategory SuperCategory { get; }
        /// <summary>
        /// Popup categories can have multiple selections.<br/>
        /// Zero quantity inline categories can have multiple selections.
        /// </summary>
        public Boolean IsMultiSelect {
            // Like the other flag properties, this tests one bit of _flags that was set once in
            // the constructor.
            get => ((this._flags & CategoryFlags.IsMultiSelect) != 0);
        }

        /// <summary>
        /// True if category is flagged as multi-option <br/>
        /// and the select mode is a popup
        /// </summary>
        public Boolean IsMultiOption {
            // Both conditions must hold: the IsMultiOption bit is set and SelectMode is Popup, so
            // a non-popup category always reports false here.
            get => ((this._flags & CategoryFlags.IsMultiOption) != 0 && CategorySelectMode.Popup == this.SelectMode);
        }

        public Boolean IsAlwaysRequired {
            get => ((this._flags & CategoryFlags.IsAlwaysRequired) != 0);
        }

        public Boolean HideOptions {
            get => ((this._flags & CategoryFlags.HideOptions) != 0);
        }
        public Boolean HideHeading {
            get => ((this._flags & CategoryFlags.HideHeading) != 0);
        }

        /// <summary>
        /// The only flag-like value with an internal setter; changing it later does not update the
        /// JoinPrevious bit already in _flags.
        /// </summary>
        public JoinBehavior JoinBehavior { get; internal set; }
        public Boolean IsPrintable {
            get => ((this._flags & CategoryFlags.IsPrintable) != 0);
        }
        public Boolean IsInRule {
            get => ((this._flags & CategoryFlags.IsInRule) != 0);
        }
        public Boolean UsesDirectPricing {
            get => ((this._flags & CategoryFlags.UsesDirectPricing) != 0);
        }

        //~ Popup category stuff
        public CategorySelectMode SelectMode { get; }
        public Boolean IsPopupCategory {
            get => (this.SelectMode == CategorySelectMode.Popup);
        }
        public Boolean IsGlobalPopupCategory {
            get => ((this._flags & CategoryFlags.IsGlobalPopup) != 0);
        }
        public Boolean IsConfigurable {
            get => ((this._flags & CategoryFlags.IsConfigurable) != 0);
        }

        //~ Runtime Category
        public Boolean IsRuntimeCategory {
            // Any RuntimeType other than None makes the category a runtime category, and that
            // choice also fixed SelectMode at construction.
            get => (this.RuntimeType != RuntimeCategoryType.None);
        }
        public RuntimeCategoryType RuntimeType { get; }
        public String RuntimeListId { get; }
        public IReadOnlyList<ListColumnMapping> RuntimeMappings { get; }

        public Boolean HasRuleFlag {
            // A RuleFlagOffset of zero or below means the property sheet has no rule-flag row.
            get => (PropSheetInfo.RuleFlagOffset > 0);
        }
        public Boolean HasCalcDefaults {
            get => ((this._flags & CategoryFlags.HasCalcDefaults) != 0);
        }
        public Boolean HasMDefaults {
            get => ((this._flags & CategoryFlags.HasMDefaults) != 0);
        }
        public Boolean HasSortProperties {
            // Treats both a null list and an empty list from GetMasterSortProperties as having no
            // sort properties.
            get => (this.SortProperties != null && this.SortProperties.Count > 0);
        }
        public Boolean HasErrorsProperty {
            // HasErrorsRow is compared with zero, so any positive value counts as having an errors
            // row.
            get => (this.PropSheetInfo.HasErrorsRow > 0);
        }
        public String XrefType { get; }
        public Boolean AddRequiredEvenIfExcluded {
            get => ((this._flags & CategoryFlags.AddReqdEvenIfExcl) != 0);
        }
        public MasterCategoryExtensionQuery ExtensionQuery { get; }
        public CategoryDisplaySettings DisplaySettings { get; }
        public PinOption Pin { get; }
        public InitialPinState InitialPinState { get; }
        public PopOutOption PopOut { get; }
        public InitialPopOutState InitialPopOutState { get; }
        /// <summary>
        /// Publicly settable back-link for a joined category; nothing in this class assigns it.
        /// </summary>
        public MasterCategory JoinedToCat { get; set; }
        public IReadOnlyList<MasterCategory> JoinedCats { get => this._joinedCats; }
        public MasterConfigTab ConfigTab { get; }

        public CategoryPropSheetInfo PropSheetInfo { get; }

        public Boolean IsMetaCategory {
            // Depends only on the declared TotalOptionCount: a category with zero declared options
            // is a meta category, however many options were added.
            get => (this.TotalOptionCount == 0);
        }
        public Int32 TotalOptionCount { get; }

        public Int32 LoadedOptionCount {
            get => this._options.Count;
        }
        /// <summary>
        /// FirstOptionIndex and LastOptionIndex are stored as given; no check here ties them to
        /// TotalOptionCount or to the loaded options.
        /// </summary>
        public Int32 FirstOptionIndex { get; }
        public Int32 LastOptionIndex { get; }
        public CategoryBomInfo BomInfo { get; }
        public String CategoryTemplate { get; }
        public String OptionTemplate { get; }
        public String TextTemplate { get; }

        public Boolean HasSubCategories {
            // Guards against both a null array and an empty array of sub-category ids.
            get => (this._subCategories != null && this._subCategories.Length > 0);
        }

        public string OverviewUrl { get; }

        /// <summary>
        /// A non-null override sequence replaces the stored ids completely, so an empty override
        /// yields no sub-categories. With no override, each stored id is resolved through
        /// SeriesInfo each time the result is enumerated.
        /// </summary>
        public IEnumerable<SubCategory> EnumSubCategories(IEnumerable<SubCategory> subCategoryOverrides = null) {
            if(subCategoryOverrides != null) {
                foreach(SubCategory subCat in subCategoryOverrides) {
                    yield return subCat;
                }
            }
            else {
                foreach(String subCat in this._subCategories) {
                    yield return this._masterCatOptInfo.SeriesInfo.GetSubCategory(subCat);
                }
            }
        }

        /// <summary>
        /// Returns the list sorted in initObjectLinks, ordered by SeqNo.
        /// </summary>
        public IEnumerable<ObjectLink> EnumObjectLinks() {
            return this._objectLinks;
        }

        public Boolean HasWebUploadDefinition {
            // Set from hasWebUploadDefinition at construction.
            get => ((this._flags & CategoryFlags.HasUploadDefinition) != 0);
        }

        public string CompiledFilterFormula { get; }
        public string CompiledGlobalFilterFormula { get; }
        public IncompatOptionBehavior IncompatOptionBehavior { get; }
        #endregion Public Properties

        #region Internal Methods
        /// <summary>
        /// Categories flagged IsInRule get a UserRuleCategory that is tied to the rule set manager;
        /// all others get a plain UserCategory without it.
        /// </summary>
        internal UserCategory CreateUserCategory(
            UserCategoryOptionInfo categoryOptionInfo,
            RuleSetMgr ruleMgr) {
            return this.IsInRule ?
                new UserRuleCategory(this, categoryOptionInfo, ruleMgr) /* with calc engine */
                : new UserCategory(this, categoryOptionInfo);           /* w/o calc engine */
        }
        #endregion Internal Methods

        #region Public Methods
        /// <summary>
        /// Each item from the info object pairs a property id (First) with a category id (Second).
        /// The anonymous projections keep the pair, the filter keeps items whose Second matches
        /// this Id, and First is returned. For example, pairs (P1,C1), (P2,C2) and (P3,C1) with Id
        /// C1 yield P1 then P3. The query is lazy and runs again on each enumeration.
        /// </summary>
        public IEnumerable<String> GetPriceListPropIds() {
            //~ Return propIDs that are connected to this category
            return
                this._masterCatOptInfo
                    .GetPriceListPropAndCatIds()
                    .Select(pair => new { pair, pair.First })
                    .Select(a => new { a.pair, a.First, Second = a.pair.Second })
                    .Where(a => StringExt.AreEqual(a.Second, this.Id))
                    .Select(a => a.pair.First);
        }
        #endregion Public Methods
        #region Private Methods
        /// <summary>
        /// Takes option links whose ParentId is this category and option-default links whose
        /// ObjectId is this category from the model's cache, adds them to one list, then sorts the
        /// list.
        /// </summary>
        private void initObjectLinks() {
            ObjectLinkCache objectLinkCache = MasterCacheUtil.GetObjectLinks(this.Model);
            //~ Retrieve object links relative for this category.
            IEnumerable<ObjectLink> options = objectLinkCache.ObjectLinks(ObjectLink.ObjectLinkMapType.Option).Where(x => StringExt.AreEqual(x.ParentId, Id));
            IEnumerable<ObjectLink> catRelated = objectLinkCache.ObjectLinks(ObjectLink.ObjectLinkMapType.CategoryOptionDefault).Where(x => StringExt.AreEqual(x.ObjectId, Id));

            foreach (ObjectLink objectLink in options) {
                this._objectLinks.Add(objectLink);
            }

            foreach (ObjectLink objectLink in catRelated) {
                this._objectLinks.Add(objectLink);
            }

            // OrderBy is a stable sort, so when SeqNo values tie, option links stay ahead of
            // option-default links, each group keeping its cache order.
            this._objectLinks = this._objectLinks.OrderBy(o => o.SeqNo).ToList();
        }
        #endregion Private Methods
    }
}
