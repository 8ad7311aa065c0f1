/*
 * Builds the UI definition for one configurator category and fills it with option entries, option
 * groups and property-grid columns. The constructor copies any pop-out state onto the category and
 * picks read-only access when the publish set needs publishing. Unless options are hidden or
 * absent, it then registers grid columns and loads options, and finally moves the category to the
 * page holding its active object. Loading turns each option into a CategoryOption through
 * getCategoryOption and populateCategoryOption, and appendPropValues attaches property values,
 * pushing calculated values for selected options into the engine's VisCalc. Order matters:
 * UserAccess decides which options loadOptions shows, and resolveCurrentPage searches the options
 * that loadOptions has already added.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Configurator;
using DebugIds = Renlerio.Common.Configuration.Settings.DebugIdInclusion;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Runtime.InteropServices;

namespace Renlerio.MPC.Common.UI
{
    /// <summary>
    /// One section per UserCategory; most properties forward to the wrapped category, while pin,
    /// pop-out and config-tab answers change with its join behaviour.
    /// </summary>
    public sealed class CategoryPageSection : UIDefnOptionPageSectionBase
    {
        #region Constructors (1) 

        public CategoryPageSection(UIDefn uiDefn, UserCategory cat, bool refreshSortedCategory,
            bool isForPopOutWindow = false, PopOutState? currentPopOutState = null, PinState? currentPinState = null)
            : base(uiDefn, cat.Id, cat.CategoryOptionInfo.Series)
        {
            var compatEngine = cat.CompatEngine;

            _cat = cat;
            IsForPopOutWindow = isForPopOutWindow;
            CurrentPopOutState = currentPopOutState;
            // A supplied pop-out state is written back onto the category; passing null leaves the
            // category's existing state untouched.
            if (currentPopOutState != null)
            {
                cat.PopOutState = currentPopOutState.Value;
            }

            CurrentPinState = currentPinState;

            FilePrefix = GetFilePrefix(cat.PublishSetGuid);

            SectionTemplate = cat.CategoryTemplate;
            ItemTemplate = cat.OptionTemplate;
            // When the publish set needs publishing, access is read-only whatever uiDefn grants,
            // and loadOptions then shows only selected options with no none option.
            UserAccess = compatEngine.PublishSetInfo.PublishRequired ? Renlerio.Common.Security.UserAccess.ReadOnly("Publish Required") : uiDefn.UserAccess;

            // Categories that hide options or have none get no grid columns or options, but paging
            // is still resolved below.
            if (!cat.HideOptions && cat.HasOptions)
            {
                addPropertyGridDefn(cat, compatEngine.Fps);
                loadOptions(cat, refreshSortedCategory);
            }
            // Runs last because it searches the options added by loadOptions.
            resolveCurrentPage();
        }

        #endregion Constructors 

        #region Fields (1) 

        private readonly UserCategory _cat;
        /// <summary>
        /// Set only by loadOptions when access is read-only and nothing is selected; Hidden
        /// combines it with the category's own HideOptions.
        /// </summary>
        private bool _explicitlyHidden;
        /// <summary>
        /// Receives column definitions for this category and, when it is not itself merge-joined,
        /// for its merge tail categories, each under that category's id.
        /// </summary>
        private readonly UIPropGridPropDefn _propGridPropDefn = new UIPropGridPropDefn();

        #endregion Fields 

        #region Properties (53) 

        public override ControlIdPrefix OptionIdPrefix { get { return ControlIdPrefix.Option; } }
        public override string ClientId { get { return _cat.ClientId; } }
        /// <summary>
        /// The debug id is emitted only when UIDefn.DebugIds includes the Category flag; for a
        /// category id "A1" it is "c:A1", otherwise null.
        /// </summary>
        public override string DebugId { get { return UIDefn.DebugIds.HasFlag(DebugIds.Category) ? "c:" + CategoryId : null; } }
        public string CategoryId { get { return _cat.Id; } }
        public UserCategory Category { get { return _cat; } }
        public IReadOnlyList<UserCategory> JoinedMergeCats { get { return _cat.JoinedMergeCats; } }
        /// <summary>
        /// Null whenever PublishSet is not a PriceListModelIdentifier, because of the "as" cast.
        /// </summary>
        public Renlerio.Common.PriceListModelIdentifier ModelId { get { return PublishSet as Renlerio.Common.PriceListModelIdentifier; } }
        public override string HeadingText { get { return _cat.Description; } }
        public bool HasSelections { get { return _cat.HasSelections; } }
        public override bool IsMultiSelect { get { return _cat.IsMultiSelect; } }
        public override bool IsRuntimeCategory { get { return _cat.IsRuntimeCategory; } }
        public override bool IsConfigurable { get { return _cat.IsConfigurable; } }
        public override bool HasWebUploadDefinition { get { return _cat.HasWebUploadDefinition; } }
        public override CategorySelectMode SelectMode { get { return _cat.SelectMode; } }
        public override OptionSelectability OptionSelectability { get { return _cat.Selections.Selectability; } }
        public bool IsRequired { get { return _cat.Required; } }
        /// <summary>
        /// Reports an error if this category or any merge-joined tail category has one.
        /// </summary>
        public bool Error { get { return _cat.Error || _cat.JoinedMergeCats.Any(x => x.Error); } }
        public bool Hidden { get { return _explicitlyHidden || _cat.HideOptions; } private set { _explicitlyHidden = value; } }
        /// <summary>
        /// Hidden takes precedence over whatever display state the category itself reports.
        /// </summary>
        public ClientDisplayState DisplayState { get { if (Hidden) return ClientDisplayState.Hidden; return _cat.DisplayState; } }
        public bool Disabled { get { return _cat.Excluded; } }
        public bool HideHeading { get { return _cat.HideHeading; } }
        public JoinBehavior JoinBehavior { get { return _cat.JoinBehavior; } }
        public bool HasPreviewableProperty { get { return _cat.HasPreviewableProperty; } }
        public bool AllowIncompatOption
        {
            get
            {
                return _cat.AllowIncompatOption;
            }
        }
        public bool HideIncompatOption
        {
            get
            {
                return _cat.HideIncompatOption;
            }
        }
        public UIPropGridPropDefn PropGridPropDefn
        {
            get
            {
                return _propGridPropDefn;
            }
        }
        /// <summary>
        /// Drops options that are both hide-incompatible and disabled, but keeps a selected one:
        /// HideIncompat and Disabled with Selected false is dropped, the same with Selected true is
        /// kept.
        /// </summary>
        public IEnumerable<CategoryOption> EnumVisibleOptions()
        {
            return EnumOptions().Cast<CategoryOption>().Where(x => !(x.HideIncompat && x.Disabled) || x.Selected);
        }
        /// <summary>
        /// True if this category allows the link, or, when it is not itself merge-joined, if any
        /// merge tail allows it.
        /// </summary>
        public bool AllowAddOptionLink
        {
            get
            {
                return allowsAddOptionLink(_cat) ||
                    (_cat.JoinBehavior != JoinBehavior.Merge && _cat.JoinedMergeCats.Any(allowsAddOptionLink));
            }
        }
        public CategoryDisplaySettings DisplaySettings { get { return _cat.DisplaySettings; } }
        public int CurrentPageIndex { get { return _cat.CurrentPageIndex; } }
        public object ActiveObject { get { return _cat.ActiveObject; } }
        /// <summary>
        /// Any joined category (join behaviour other than Disabled) disallows pinning, and its
        /// initial pin state below reads as Normal.
        /// </summary>
        public PinOption Pin { get { return _cat.JoinBehavior != JoinBehavior.Disabled ? PinOption.Disallow : _cat.Pin; } }
        public InitialPinState InitialPinState { get { return _cat.JoinBehavior != JoinBehavior.Disabled ? InitialPinState.Normal : _cat.InitialPinState; } }
        public PinState? CurrentPinState { get; }
        /// <summary>
        /// An independent category uses its own pop-out option, an appended one inherits from the
        /// category it is joined to, and any other join behaviour disallows pop-out.
        /// </summary>
        public PopOutOption PopOut { get { return _cat.JoinBehavior == JoinBehavior.Disabled ? _cat.PopOut : _cat.JoinBehavior == JoinBehavior.Append ? _cat.JoinedToCat.PopOut : PopOutOption.Disallow; } }
        public InitialPopOutState InitialPopOutState { get { return _cat.JoinBehavior != JoinBehavior.Disabled ? InitialPopOutState.Normal : _cat.InitialPopOutState; } }
        public bool IsForPopOutWindow { get; }
        public PopOutState? CurrentPopOutState { get; }

        /// <summary>
        /// A joined category uses the tab of the category it is joined to, falling back to its own
        /// when JoinedToCat is null.
        /// </summary>
        public UserConfigTab ConfigTab => _cat.JoinBehavior == JoinBehavior.Disabled ? _cat.ConfigTab : (_cat.JoinedToCat?.ConfigTab ?? _cat.ConfigTab);

        /* Warning: Summary Data compatibility requires that catsWithRules * be sent to the UI even if the category not visible.
         * In main window, button for PopOut Always category wont be enabled until PopOut activates once. 
         * In PopOut Window, PopOut Always categories visible unless PoppedIn or Rule Hide, but since they are popped in, PopOutWin won't open. 
         * New models from AD (and other PopOut categories in general) won't be affected by this.
         */

        public bool IsHiddenInMainWinByPopOut =>
            PopOut != PopOutOption.Disallow &&
            (PopOut == PopOutOption.Always || !(UIDefn.CategoriesOnly || InitialPopOutState != InitialPopOutState.Hidden) ||
            CurrentPopOutState.HasValue && CurrentPopOutState.Value == PopOutState.Hidden);

        /// <summary>
        /// True only while the supplied pop-out state is Popped; it stays false when no state was
        /// passed.
        /// </summary>
        public bool IsSuppressedInMainWinByPopOut => CurrentPopOutState.HasValue && CurrentPopOutState.Value == PopOutState.Popped;
        public bool IsSortedByUser => _cat.IsSortedOnPropertyByUser;
        #endregion Properties 

        #region Methods (11) 

        /// <summary>
        /// Ids starting with "$" match non-property sort fields by prefixing "$" to FieldName,
        /// other ids match property sorts by name; "$Price" matches a field sort named "Price".
        /// Auto-sort entries count only when includeAutoSortFields is set. Returns false with null
        /// when there is no defined sort or no match; propId must not be null.
        /// </summary>
        public bool TryGetSortInfo(string propId, bool includeAutoSortFields, out SortFieldInfo sortInfo)
        {
            var sortOrder = _cat.ActiveSortOrder;
            if (sortOrder.HasDefinedSort)
            {
                sortInfo = propId.StartsWith("$")
                    ? sortOrder.SortInfo.FirstOrDefault(sfo => !sfo.IsPropertySort && (includeAutoSortFields || !sfo.IsAutoSort) && StringExt.AreEqual("$" + sfo.FieldName, propId))
                    : sortOrder.SortInfo.FirstOrDefault(sfo => sfo.IsPropertySort && (includeAutoSortFields || !sfo.IsAutoSort) && StringExt.AreEqual(sfo.FieldName, propId));
            }
            else
            {
                sortInfo = null;
            }
            return sortInfo != null;
        }

        #region Helper Functions
        /// <summary>
        /// Moves the category's current page so the active object is on screen; does nothing for
        /// unpaged categories or the two webview-only paging mechanisms.
        /// </summary>
        private void resolveCurrentPage()
        {
            if (!_cat.DisplaySettings.UsesPaging)
                return;
            switch (_cat.DisplaySettings.Paging.Mechanism)
            {
                case CatPagingMechanism.FoliageViewOnly:
                case CatPagingMechanism.AdsViewOnly:
                    return;  // Webview display mechanisms are self-contained (and don't work well together with regular UI display)
            }

            if (_cat.ActiveObject != null)
            {
                var activeObjIndex = EnumVisibleOptions().FirstIndexOf(x => x.IsSourceObject(_cat.ActiveObject));
                if (activeObjIndex >= 0)
                {
                    // Converts a zero-based position into a zero-based page: with page size 5,
                    // position 7 gives ceil(8/5)-1 = 1 and position 4 gives ceil(5/5)-1 = 0.
                    var newPageIndex = (int)Math.Ceiling((activeObjIndex + 1.0) / _cat.DisplaySettings.Paging.EffectivePageSize) - 1;
                    _cat.SetCurrentPageIndexDirect(newPageIndex);
                }
                else {
                    // An active object that is not among the visible options sends the category
                    // back to the first page.
                    _cat.SetCurrentPageIndexDirect(0);
                }
            }
            else
            {
                // Without an active object the existing index is passed back through
                // SetCurrentPageIndex rather than the direct setter used above.
                _cat.SetCurrentPageIndex(_cat.CurrentPageIndex);
            }
        }
        /// <summary>
        /// Walks property rows FirstPropRow through LastPropRow inclusive, skips rows flagged
        /// Hidden, and picks the definition type from the property's control type.
        /// </summary>
        private void addPropertyGridDefn(UserCategory cat, IPropSheetCalc propSheet)
        {
            var propSheetInfo = cat.PropSheetInfo;
            for (var row = propSheetInfo.FirstPropRow; row <= propSheetInfo.LastPropRow; row++)
            {
                if (!propSheet.HasFlag(row, PropSheet.PropertyFlag.Hidden))
                { // Skipping hidden properties
                    UIPropDefn propDefn;
                    var userProp = cat.GetProperty(row);
                    switch (userProp.ControlType)
                    {
                        case "C":
                            // A shared list is named only when the row is neither a list query nor
                            // a conditional list; list, headers and metadata then use the compiled
                            // variable name plus "_Headers" and "_Metadata", otherwise the list
                            // definition stays empty.
                            var sharedListId = !propSheet.HasFlag(row, PropSheet.PropertyFlag.ListQuery) && !propSheet.HasFlag(row, PropSheet.PropertyFlag.HasConditionalList)
                                ? Compiler.ListCompilerInfo.GetListVariableName(cat.PublishSetId, propSheet.GetListInfo(row))
                                : null;
                            var hasListProps = sharedListId != null;
                            propDefn = new UIListPropDefn(UIDefn, userProp, hasListProps ? new ClientListDefn { List = sharedListId, Headers = sharedListId + "_Headers", Metadata = sharedListId + "_Metadata" } : new ClientListDefn());
                            if (propSheet.HasFlag(row, PropSheet.PropertyFlag.AllowBlanks))
                                ((UIListPropDefn)propDefn).AllowBlanks = true;
                            break;
                        // Control type "R" gets a range definition, "DT", "DO" and "TO" get a
                        // date-time definition, and any other code a plain definition.
                        case "R":
                            propDefn = new UIRangePropDefn(UIDefn, userProp);
                            break;
                        case "DT":
                        case "DO":
                        case "TO":
                            propDefn = new UIDateTimePropDefn(UIDefn, userProp);
                            break;
                        default:
                            propDefn = new UIPropDefn(UIDefn, userProp);
                            break;
                    }
                    _propGridPropDefn.AddProp(cat.Id, propDefn);
                }
            }

            // Tail categories are walked only when this category is not itself merge-joined, with
            // the same property sheet passed down.
            if (cat.JoinBehavior != JoinBehavior.Merge)
            {
                if (cat.JoinedMergeCats.Count > 0)
                {
                    foreach (var mergeCat in JoinedMergeCats)
                    {
                        addPropertyGridDefn(mergeCat, propSheet);
                    }
                }
            }
        }
        /// <summary>
        /// Decides whether a none option and regular options are shown from edit access and popup
        /// mode, adds them, and then builds the sub-category groups.
        /// </summary>
        private void loadOptions(UserCategory cat, bool refreshSortedCategory)
        {
            var populatePopUp = cat.IsPopupCategory;
            var hasSelection = cat.HasSelections;
            var hasOptions = cat.HasOptions;

            // Merged tails are folded in: the result counts as popup only if every category is,
            // and has selections or options if any category does.
            foreach (var tailCat in cat.JoinedMergeCats)
            {
                populatePopUp &= tailCat.IsPopupCategory;
                hasSelection |= tailCat.HasSelections;
                hasOptions |= tailCat.HasOptions;
            }

            /* There are 3 scenarios: 
             * 1. Non PopUp - Configuration just needs all options
             * 2. PopUp in Configuration mode - Configuration just needs selections only
             * 3. PopUp in Viewing mode - Needs all options so we can display them
             */

            bool showNoneOption;
            bool showOptions;
            bool forceSelect; /* Scenario 3 */
            if (UserAccess.CanEdit())
            {
                showNoneOption = cat.HasNoneOption;
                // Reads as (popup and has selection) or (not popup and has options); a popup
                // category with nothing selected shows no options while editing.
                showOptions = populatePopUp & hasSelection || !populatePopUp & hasOptions;
                forceSelect = false;
            }
            else
            {
                showNoneOption = false;
                showOptions = hasSelection;
                // forceSelect makes the option loop below append only selected options, whatever
                // the popup mode.
                forceSelect = true;
                if (!showOptions)
                {
                    // Hiding the category when there's nothing to see
                    Hidden = true;
                }
            }

            if (showNoneOption || showOptions)
            {
                if (showNoneOption)
                {
                    var noneOpt = CategoryOption.GetNoneOption(this, cat);
                    // The none option is still added, but disabled and carrying the category's
                    // incompatibility flags, when the category or any rule option is required.
                    if (cat.Required || cat.EnumRuleOptions().Any(o => o.Required)) //needs to check child cat options to show the none option
                    {
                        noneOpt.Disabled = true;
                        noneOpt.AllowIncompat = cat.AllowIncompatOption;
                        noneOpt.HideIncompat = cat.HideIncompatOption;
                    }
                    AddOption(noneOpt);
                }
                // Extension query results are stored before the sorted options are enumerated.
                storeExtensionQueryResults(cat);
                foreach (var uso in cat.EnumSortedOptions(refreshSortedCategory))
                {
                    // Evaluates as (not popup and not forced) or selected, so popup categories and
                    // read-only views carry selected options only.
                    if (!uso.Category.IsPopupCategory && !forceSelect || uso.IsSelected)
                    { // Associating things with a Category here
                        appendOption(cat, uso, uso.Option.AllowIncompatOption, uso.Option.HideIncompatOption);
                    }
                }

                // When called from the constructor cat and _cat are the same instance;
                // sub-categories are replaced only if some sub-category from the options is
                // missing from the current set.
                if (_cat.HasExtensionQuery)
                {
                    var extSubCats = _cat.EnumOptionSubCategories().ToList();
                    var subCats = _cat.EnumSubCategories();
                    if (extSubCats.Intersect(subCats).Count() != extSubCats.Count)
                    {
                        _cat.OverrideSubCategories(extSubCats);
                    }
                }
                // Groups are added only when the user has not sorted on a property; groups of this
                // category and its merge tails are merged by SeqNo and numbered 0, 1, 2 in that
                // order.
                if (!cat.IsSortedOnPropertyByUser)
                {
                    var order = 0;
                    IEnumerable<SubCategory> subCats = cat.EnumSortedSubCategories(false);
                    subCats = subCats.Concat(cat.JoinedMergeCats.SelectMany(mergeCat => mergeCat.EnumSortedSubCategories(false))).OrderBy(x => x.SeqNo);
                    foreach (var subCat in subCats)
                    {
                        AddGroup(new SectionGroup(cat.PublishSetId, subCat.Id, subCat.Description, order++));
                    }
                }
            }
        }
        
        /// <summary>
        /// Nothing is stored when CategoryOptionInfo is null or no extension query matches the
        /// client id; otherwise only non-excluded options are passed to the cache.
        /// </summary>
        private static void storeExtensionQueryResults(UserCategory cat)
        {
            var query = cat.CategoryOptionInfo?.GetCategoryExtensionQueryByClientId(cat.ClientId);
            if (query != null)
            {
                MasterCache.StoreExtensionQueryResults(cat.Model, query, cat.EnumOptions().Where(opt => !opt.Excluded));
            }
        }

        private void appendOption(UserCategory cat, UserSortOption uso, bool allowIncompat, bool hideIncompat)
        {
            var option = uso.Option;
            // An option counts as disabled when either it or its category is excluded.
            var disabled = option.Excluded | cat.Excluded;
            var selected = uso.IsSelected;

            CategoryOption catOpt;
            if (selected)
            {
                var sel = uso.Selection;
                // A selected option takes its lock state from the selection and is hidden when the
                // selection is hidden, or when it is disabled and incompatible options are hidden.
                catOpt = getCategoryOption(sel, disabled, sel.Locked, isPropLocked(sel), true, sel.DisplayState == ClientDisplayState.Hidden || (disabled & hideIncompat), allowIncompat, hideIncompat);
                appendPropValues(catOpt, option, sel, cat.CompatEngine);
            }
            else
            {
                catOpt = getCategoryOption(uso, disabled, option.Locked, false, false, disabled & hideIncompat, allowIncompat, hideIncompat);
                // Selection instance 0 is passed, so appendPropValues uses the option's first
                // selection if it has any and the unselected branch otherwise.
                appendPropValues(catOpt, option, 0, cat.CompatEngine);
            }

            AddOption(catOpt);
        }

        /// <summary>
        /// Both property-locked and fully-locked display states mark the option's properties as
        /// locked.
        /// </summary>
        private bool isPropLocked(ISelection sel) { return sel.DisplayState == ClientDisplayState.OptionPropertyLocked || sel.DisplayState == ClientDisplayState.OptionFullyLocked; }

        private CategoryOption getCategoryOption(ISelection sel, bool disabled, bool locked, bool lockedProps, bool selected, bool hidden, bool allowIncompat, bool hideIncompat)
        {
            // Runtime categories price the selection through the category's property sheet; others
            // use the option's stored price.
            var isRuntimeCategory = sel.Category.IsRuntimeCategory;
            var catFps = sel.Category.CompatEngine.Fps;
            var catOpt = new CategoryOption(this, sel)
            {
                HostOptionId = sel.Option.HostOptionId,
                Description = sel.Description,
                LongDescription = sel.LongDescription,
                Group = sel.SubCategory.Id,
                IsStandard = sel.Option.IsStandard,
                IsBaseStandard = sel.Option.IsBaseStandard,
                IsVariantStandard = sel.Option.IsVariantStandard,
                Price = isRuntimeCategory ? sel.GetPrice(catFps) : sel.Option.Price,
                ExplicitSortIndex = sel.ExplicitSortIndex,
                DraftExplicitSortIndex = sel.DraftExplicitSortIndex,
            };
            populateCategoryOption(catOpt, sel.Option, disabled, locked, lockedProps, selected, hidden, allowIncompat, hideIncompat);
            return catOpt;
        }

        /// <summary>
        /// Built for unselected options: long description and price come from the option and sort
        /// entry, and no sort indexes are set.
        /// </summary>
        private CategoryOption getCategoryOption(UserSortOption opt, bool disabled, bool locked, bool lockedProps, bool selected, bool hidden, bool allowIncompat, bool hideIncompat)
        {
            var catOpt = new CategoryOption(this, opt)
            {
                HostOptionId = opt.Option.HostOptionId,
                Description = opt.Description,
                LongDescription = opt.Option.LongDescription,
                Group = opt.SubCategory.Id,
                IsStandard = opt.Option.IsStandard,
                IsBaseStandard = opt.Option.IsBaseStandard,
                IsVariantStandard = opt.Option.IsVariantStandard,
                Price = opt.Price
            };
            populateCategoryOption(catOpt, opt.Option, disabled, locked, lockedProps, selected, hidden, allowIncompat, hideIncompat);
            return catOpt;
        }

        /// <summary>
        /// Only sets flags that are true and never clears any; Disabled is not set on a selected
        /// option, and ImageUrl gets FilePrefix in front. Any exception is logged with the option
        /// id, or "(NULL)", and rethrown.
        /// </summary>
        private void populateCategoryOption(CategoryOption catOpt, IUserOption opt, bool disabled, bool locked, bool lockedProps, bool selected, bool hidden, bool allowIncompat, bool hideIncompat)
        {
            try
            {
                if (selected) catOpt.Selected = true;
                if (opt.Error) catOpt.Error = true;
                if (disabled && !selected) catOpt.Disabled = true;
                if (locked) catOpt.Locked = true;
                if (lockedProps) catOpt.LockedProps = true;
                if (hidden) catOpt.Hidden = true;
                if (allowIncompat) catOpt.AllowIncompat = true;
                if (hideIncompat) catOpt.HideIncompat = true;
                if (opt.ImageUrl != null) catOpt.ImageUrl = FilePrefix + opt.ImageUrl;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, string.Format("Failed to append option to UI defn due to an error.\r\nOption: {0}\r\nError:  {1}", opt != null ? opt.Id : "(NULL)", ex.Message));
                throw;
            }
        }

        private void appendPropValues(CategoryOption target, IUserOption opt, int selectionInstance, CompatEngine engine)
        {
            // An option with no selections yields a null selection, which sends appendPropValues
            // down its unselected branch.
            var selection = opt.SelCount > 0 ? opt.GetSelectionByIndex(selectionInstance) : null;
            appendPropValues(target, opt, selection, engine);
        }

        /// <summary>
        /// For a selected option reads live values and calculated rows from the engine and
        /// registers them in VisCalc; for an unselected one uses option fields or default property
        /// values.
        /// </summary>
        private void appendPropValues(CategoryOption target, IUserOption opt, ISelection sel, CompatEngine engine)
        {
            var cat = opt.Category;
            var propSheetInfo = cat.PropSheetInfo;
            var propSheet = engine.Fps;

            if (sel != null) // Selected Option
            {
                var haveCodeProps = false;
                var tz = UIDefn.TimeZone;

                for (var row = propSheetInfo.FirstPropRow; row <= propSheetInfo.LastPropRow; row++)
                {
                    if (propSheet.HasFlag(row, PropSheet.PropertyFlag.Hidden))
                        continue; // Skipping hidden property

                    var userProp = cat.GetProperty(row);
                    var controlType = propSheet.GetPropSource(row);

                    // Setting prop value
                    object propValue;
                    var type = propSheet.RowDataType(row);
                    // Rows of type TDateTime, TDateOnly or the other type code tested here go
                    // through the date path; all others read the value from the engine.
                    if (RowDataType.TDateTime != type && RowDataType.TDateOnly != type && 32768L != type)
                    {
                        propValue = userProp.IsPriceListSpecific ? engine.GetPriceListPropValue(opt, userProp.Id, row, sel.Col) : engine.GetPropValue(sel, row);
                    }
                    else
                    {
                        // Price-list-specific dates are parsed from text, and text that does not
                        // parse becomes null.
                        var dateTime = userProp.IsPriceListSpecific
                            ? DateTime.TryParse(opt.GetPriceListPropValue(userProp.Id), out var priceListDate) ? (DateTime?)priceListDate : null
                            : sel.GetPropDateTime(propSheet, row);
                        if (dateTime == null)
                            propValue = null;
                        else
                        {
                            // UTC values are moved into UIDefn.TimeZone unless the row has the
                            // flag tested here, then written in the sortable "s" pattern
                            // yyyy-MM-ddTHH:mm:ss.
                            if (!propSheet.HasFlag(row, 281474976710656L)
                                && dateTime.Value.Kind == DateTimeKind.Utc)
                                dateTime = TimeZoneInfo.ConvertTimeFromUtc(dateTime.Value, tz);
                            propValue = dateTime.Value.ToString("s");
                        }
                    }

                    var hasListPct = propSheet.HasFlag(row, PropSheet.PropertyFlag.ListPct);
                    var pctOverride = propSheet.HasOverrideValue(row, sel.Col);
                    var optProp = new OptionProp(propSheet, row, propValue, controlType, userProp.IsPreviewable, hasListPct, pctOverride, new PropertyRenderContext(cat.Id, opt.Id, sel.InstanceId));

                    var listId = String.Empty;
                    // Rows matching any flag in this mask get a dynamic list; a non-query row
                    // names list, headers and metadata from the header id, while a query row takes
                    // the list from listId and keeps listId for VisCalc.
                    if (propSheet.HasAnyFlag(row, 68719476864L))
                    {
                        string useHeaderId;
                        if (!propSheet.HasFlag(row, PropSheet.PropertyFlag.ListQuery))
                        {
                            sel.GetScriptEncodedListId(propSheet, row, out useHeaderId);
                            var compiledListId = Compiler.ListCompilerInfo.GetListVariableName(cat.PublishSetId, useHeaderId);
                            optProp.DynamicListDefn = new ClientListDefn
                            {
                                List = compiledListId,
                                Headers = compiledListId + "_Headers",
                                Metadata = compiledListId + "_Metadata"
                            };
                        }
                        else
                        {
                            listId = sel.GetScriptEncodedListId(propSheet, row, out useHeaderId);
                            var resultsListId = Compiler.ListCompilerInfo.GetListVariableName(cat.PublishSetId, listId);
                            var columnNameListId = Compiler.ListCompilerInfo.GetListVariableName(cat.PublishSetId, useHeaderId);
                            optProp.DynamicListDefn = new ClientListDefn
                            {
                                List = resultsListId,
                                Headers = columnNameListId + "_Headers",
                                Metadata = columnNameListId + "_Metadata"
                            };
                        }
                    }

                    // Saved before the calc rows below advance row past the property row.
                    var finalRowPropRefId = row;

                    var hasErrorCalc = propSheet.HasFlag(row, PropSheet.PropertyFlag.SelectionError);
                    var hasDisabledCalc = propSheet.HasFlag(row, PropSheet.PropertyFlag.ViewDisabled);
                    var hasListCalc = propSheet.HasFlag(row, PropSheet.PropertyFlag.HasConditionalList);
                    var hasExtraCalcRow = propSheet.HasFlag(row, 8796093022208L);

                    var hasQuery = cat.HasVisCalc || propSheet.HasFlag(row, PropSheet.PropertyFlag.Visibility);
                    // Calc rows follow the property row in a fixed order: list percent, error,
                    // display state, conditional list, extra row. With ListPct and SelectionError
                    // at row 10, row becomes 11, the error is read at 12, and the loop's increment
                    // continues at 13.
                    if (hasListPct) row++;
                    var hasExtendedQueryError = hasErrorCalc && sel.GetPropBoolean(propSheet, ++row);
                    // Without a display-state calc row the state is 0.
                    var displayState = (ClientDisplayState)(hasDisabledCalc ? (int)sel.GetPropertyDisplayState(propSheet, ++row) : 0);
                    var extendedQueryValue = hasListCalc ? sel.GetPropText(propSheet, ++row) : null;
                    if (hasExtendedQueryError) optProp.Error = true;
                    if (displayState == ClientDisplayState.Hidden) optProp.Hidden = true;
                    if (displayState == ClientDisplayState.PropertyLocked) optProp.IsReadOnly = true;

                    if (hasExtraCalcRow) row++;

                    // A list control with a conditional list takes its list, headers and metadata
                    // from the cached result of the extended query text.
                    if (hasListCalc && "List" == controlType)
                    { // Normally happens when a condition fails, but list SQL is still wanted
                        var cachedArrayResult = propSheet.GetCachedDynamicQueryResult<RuntimeListCacheItem>(extendedQueryValue);
                        optProp.DynamicListDefn = new ClientListDefn
                        {
                            List = cachedArrayResult.JSList,
                            Headers = cachedArrayResult.JSHeaders,
                            Metadata = JavascriptWriter.GetArrayRaw(cachedArrayResult.GetColumnMetadata().ToArray())
                        };
                        if (hasQuery)
                        { // Only need to tack this on if order qty visCalcs might need the list
                            // Uses the saved property row because row may already point at a calc
                            // row.
                            listId = sel.GetScriptEncodedListId(propSheet, finalRowPropRefId);
                        }
                    }
                    target.AddProperty(optProp);

                    // The VisCalc value is the property text followed by flag digits; value "5"
                    // with an error and a PropertyLocked state gives "5" + "1" + "0" + "1" =
                    // "5101".
                    if (hasErrorCalc || hasDisabledCalc || hasQuery)
                    {
                        var cId = userProp.GetControlClientId(sel);
                        var cValue = (propValue ?? string.Empty).ToString();
                        if (hasErrorCalc) cValue += hasExtendedQueryError ? "1" : "0";
                        if (hasDisabledCalc)
                        {
                            cValue += displayState == ClientDisplayState.Hidden ? "1" : "0";
                            cValue += displayState == ClientDisplayState.PropertyLocked ? "1" : "0";
                        }
                        if (hasListCalc) cValue += extendedQueryValue;
                        if (hasListPct) cValue += pctOverride ? "1" : "0";
                        engine.VisCalc.Set(cId, cValue);
                        // A list id takes precedence; the dynamic query is registered only when no
                        // list id was set.
                        if (string.Empty != listId) engine.VisCalc.SetList(cId, listId);
                        else if (hasListCalc) engine.VisCalc.SetDynamicQuery(cId, extendedQueryValue);

                        haveCodeProps = true;
                    }
                }
                // Overwritten per selected option, and read at the top of the row loop as part of
                // hasQuery for options handled later.
                cat.HasVisCalc = haveCodeProps;

                // Called only after the selection's values have been pushed to the option and
                // VisCalc.
                sel.ClearNewSelection();
            }
            else // Unselected Option
            {
                // Built-in ids come straight from option fields; any other property uses its
                // price-list value or the category's default value, converted for the row.
                var catOptInfo = cat.CategoryOptionInfo;
                for (var row = propSheetInfo.FirstPropRow; row <= propSheetInfo.LastPropRow; row++)
                {
                    if (propSheet.HasFlag(row, PropSheet.PropertyFlag.Hidden))
                        continue; // Skipping hidden property

                    var previewable = propSheet.HasFlag(row, PropSheet.PropertyFlag.Previewable);
                    object propValue;
                    var prop = propSheet.GetPropId(row);
                    switch (prop)
                    {
                        case "SalesCode":
                            propValue = opt.Id;
                            break;
                        case "Description":
                            propValue = opt.Description;
                            break;
                        case "LongDescription":
                            propValue = opt.LongDescription;
                            break;
                        case "HostOptionID":
                            propValue = opt.HostOptionId;
                            break;
                        case "SubCategoryID":
                            propValue = opt.SubCategory.Id;
                            break;
                        case "CategoryID":
                            propValue = opt.Category.Id;
                            break;
                        case "Price":
                            propValue = opt.Price;
                            break;
                        default:
                            // Price List Specific Property has to be checked first, Since their is no default property for it.
                            var stringValue = propSheet.HasFlag(row, PropSheet.PropertyFlag.PriceListSpecific)
                                ? opt.GetPriceListPropValue(prop)
                                : catOptInfo.GetDefaultPropertyValue(cat.ClientId, target.Id, prop);
                            propValue = propSheet.ConvertPropertyValue(stringValue, row, true, true);
                            break;
                    }

                    // Unselected options carry no list percent or override flags, and their render
                    // context has no instance id.
                    target.AddProperty(new OptionProp(propSheet, row, propValue, propSheet.GetPropSource(row), previewable, false, false, new PropertyRenderContext(cat.Id, opt.Id)));
                }
            }
        }

        #endregion

        /// <summary>
        /// Only popup-mode categories allow the link; runtime categories allow it just for the USR,
        /// URM, SUG and SLK types, and non-runtime popup categories always do.
        /// </summary>
        internal static bool allowsAddOptionLink(UserCategory cat)
        {
            if (CategorySelectMode.Popup != cat.SelectMode)
                return false;
            if (cat.IsRuntimeCategory)
            {
                switch (cat.RuntimeType)
                {
                    case RuntimeCategoryType.USR:
                    case RuntimeCategoryType.URM:
                    case RuntimeCategoryType.SUG:
                    case RuntimeCategoryType.SLK:
                        return true;
                    case RuntimeCategoryType.None:
                    default:
                        return false;
                }
            }
            return true;
        }
        #endregion Methods 
    }
}
