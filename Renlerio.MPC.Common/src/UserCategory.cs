using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Web.UI;
using Renlerio.Common;
using Renlerio.Common.Messaging;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.Configurator;

namespace Renlerio.MPC.Common
{
	/// <summary>
	/// The user's view of a category with selection.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("UserCategory: {ClientId} ({Id}) - {Description}")]
	public class UserCategory: IConfigObject, IUIElement, IUserCategory
	{
		private const int OptionIndexBase = 0;

		/// <summary>
		/// Number of selections at the conclusion of the last validation cycle.
		/// </summary>
		private int _lastSelCount;
		/// <summary>
		/// Number of options available (not excluded) at the the conclusion of the last validation cycle.
		/// </summary>
		private int _lastAvailableOptionCount;

		private int _lastPageIndex;

		private int _nextExplicitSortIndex;

		private int _lastUpdatePropRefsSelCount;

		private readonly IMasterCategory _master;
		private readonly CategoryFlags _flags = CategoryFlags.None;
		private UserPropSheetObjectCollection<UserList> _lists = UserPropSheetObjectCollection<UserList>.Null;
		private UserPropSheetObjectCollectionById<UserProperty> _properties = UserPropSheetObjectCollectionById<UserProperty>.Null;

		private readonly List<UserCategory> _joinedCats;
		private IReadOnlyList<UserCategory> _joinedMergeCats;
		private readonly IUserCategoryOptionInfo _categoryOptionInfo;
		private readonly CaseInsensitiveDictionary<UserOption> _options;
		private readonly List<UserRuleOption> _ruleOptions;
		private CategorySortOrder _sortOrder;
		private readonly SelectionMgr _selectionMgr;
		private readonly UserConfigTab _configTab;
		private List<PropRefRange> _propRefRanges;
		private List<UserProperty> _errorProperties;
		private readonly Dictionary<RangeKey, NumericRangeKeyPair<double>> _dynamicRanges;
		private CategorySortOrder _userSortOrder;
		private List<UserSortOption> _sortedOptions;
		private ClientDisplayState _lastDisplayState;
		private bool _lastError;
		private SubCategory[] _subCategoryOverrides;
		private object _activeObject;		

		private string SSeriesId { get { return CompatEngine?.SeriesId; } }

		/// <summary>
		/// Creates a new instance of UserCategory.
		/// </summary>
		/// <param name="master">Category master object.</param>
		internal UserCategory(IMasterCategory master,IUserCategoryOptionInfo categoryOptionInfo)
		{
			_master = master;
			_categoryOptionInfo = categoryOptionInfo;
			_options = new CaseInsensitiveDictionary<UserOption>();
			_ruleOptions = new List<UserRuleOption>(50);
			// Picks the selection manager from two master flags. Meta categories can never be
			// selected. Single-select categories use SoloOptionMgr. Multi-select categories use
			// SingleInstanceMgr when each option may be picked once and MultiInstanceMgr when it
			// may repeat.
			_selectionMgr = !master.IsMetaCategory
				? (master.IsMultiSelect
						? (!master.IsMultiOption
							? (SelectionMgr)new SingleInstanceMgr()
							: new MultiInstanceMgr())
						: new SoloOptionMgr())
				: new NonSelectableOptionMgr();
			// Any selection add or remove marks the aggregate prop-sheet references dirty, so
			// UpdateAggregateRefs must run again before those references are trusted.
			_selectionMgr.SelectionChanged += _selectionMgr_SelectionChanged;
			RuntimeOptions = master.IsRuntimeCategory
				? RuntimeCategoryOptionSet.Create(this)
				: null;
			DisplayState = ClientDisplayState.Enabled;
			_lastDisplayState = ClientDisplayState.Enabled;
			// An InitialPopOutState value not listed here leaves PopOutState at its default.
			switch (_master.InitialPopOutState)
			{
				case InitialPopOutState.Hidden:
					PopOutState = PopOutState.Hidden;
					break;
				case InitialPopOutState.Normal:
					PopOutState = PopOutState.Docked;
					break;
				case InitialPopOutState.AutoShow:
					PopOutState = PopOutState.Popped;
					break;
			}

			// Properties, lists and reference ranges are only built when the option info carries a
			// concrete PropSheet. Otherwise _properties and _lists stay as their Null sentinels,
			// and _propRefRanges stays null.
			if (categoryOptionInfo.PropSheet is PropSheet fps)
			{
				initProperties(categoryOptionInfo.PropSheet);
				initLists(categoryOptionInfo.PropSheet);
				initPropRefRanges(categoryOptionInfo.PropSheet);
			}

			if (master.ConfigTab != null)
			{
				// If the master's tab id matches no tab in this session, the category falls back
				// to the unassigned tab rather than having no tab.
				_configTab = categoryOptionInfo.EnumConfigTabs().FirstOrDefault(x => string.Equals(x.Id, master.ConfigTab.Id))
							 ?? categoryOptionInfo.ConfigTabUnassigned;
			}

			// An ungrouped category never resolves JoinedToCat, even when the master names a
			// target.
			if (_master.JoinBehavior != JoinBehavior.Ungrouped && _master.JoinedToCat != null)
			{
				JoinedToCat = _categoryOptionInfo.GetCategoryById(_master.JoinedToCat.Id);
			}

			_joinedCats = new List<UserCategory>();
			_dynamicRanges = new Dictionary<RangeKey, NumericRangeKeyPair<double>>();
			// The flag only records that some dynamic range is defined for this category. The
			// per-selection copies are added later in addRangesForSelection.
			if (_categoryOptionInfo.EnumDynamicRanges().Any(x => string.Equals(x.Key.CatId, Id)))
				_flags |= CategoryFlags.HasDynamicMinMaxRange;

			if (categoryOptionInfo.PropSheet.HasFlag(PropSheetInfo.TopRow, PropSheetFlag.HasParentRef))
				_flags |= CategoryFlags.HasParentRef;
			if (categoryOptionInfo.PropSheet.HasFlag(PropSheetInfo.TopRow, PropSheetFlag.HasChildRef))
				_flags |= CategoryFlags.HasChildRef;
		}

		/// <summary>
		/// Runs after construction because joined categories register themselves through
		/// AddJoinedCat. Merge membership and the sort order can only be resolved once all
		/// categories exist.
		/// </summary>
		internal void Initialize()
		{
			_joinedMergeCats = getJoinedMergeCats();
			_sortOrder = CategorySortOrder.Init(this, _categoryOptionInfo.PropSheet);
		}

		/// <summary>
		/// Write-once: the first non-null assignment wins, and later sets are ignored until
		/// ResetActiveObject clears it.
		/// </summary>
		public object ActiveObject
		{
			get { return _activeObject;}
			set { if (_activeObject == null) _activeObject = value;}
		}

		internal void ResetActiveObject()
		{
			_activeObject = null;
		}

		#region Metadata Access

		/// <summary>Category master object.</summary>
		public IMasterCategory Master => _master;

		public MasterCategoryExtensionQuery ExtensionQuery => _master?.ExtensionQuery;

		public IUserCategoryOptionInfo CategoryOptionInfo => _categoryOptionInfo;

		#endregion

		public void AssocOption(UserOption option)
		{
			_options.Add(option.ClientId, option);
			if (option.IsInRule)
				_ruleOptions.Add((UserRuleOption)option);
		}

		#region IUIElement Members

		public string Id => _master.Id;

		public string ClientId => _master.ClientId;

		/// <summary>
		/// Throws if the master has no config tab. ConfigTab is the null-aware, join-aware
		/// alternative.
		/// </summary>
		public string TabId => _master.ConfigTab.Id;

		public string Description => _master.Description;

		public int SeqNo => _master.SeqNo;

		public CategoryPropSheetInfo PropSheetInfo => _master.PropSheetInfo;

		public bool IsInRule => _master.IsInRule;

		public bool UsesDirectPricing => _master.UsesDirectPricing;

		public bool IsMetaCategory => _master.IsMetaCategory;

		public bool IsPopupCategory => _master.IsPopupCategory;

		public bool IsGlobalPopupCategory => _master.IsGlobalPopupCategory;

		public bool IsConfigurable => _master.IsConfigurable;

		public bool IsMultiSelect => _master.IsMultiSelect;

		public bool IsMultiOption => _master.IsMultiOption;

		public bool IsRuntimeCategory => _master.IsRuntimeCategory;

		public RuntimeCategoryType RuntimeType => _master.RuntimeType;

		public string RuntimeListId => _master.RuntimeListId;

		public IReadOnlyList<ListColumnMapping> RuntimeMappings => _master.RuntimeMappings;
		
		public bool HasCalcDefaults => _master.HasCalcDefaults;

		public bool HasSortProperties => _master.HasSortProperties;

		public bool HideOptions => _master.HideOptions;

		public bool HideHeading => _master.HideHeading;
		
		public JoinBehavior JoinBehavior => _master.JoinBehavior;

		public bool IsPrintable => _master.IsPrintable;

		public CategorySelectMode SelectMode => _master.SelectMode;

		public string CategoryTemplate => _master.CategoryTemplate;

		public string OptionTemplate => _master.OptionTemplate;

		public CategoryBomInfo BomInfo => _master.BomInfo;

		public string TextTemplate => _master.TextTemplate;

		public bool HasSubCategories
		{
			get
			{
				// Overrides win when non-empty. An empty override array falls back to the master's
				// own answer.
				if (_subCategoryOverrides != null && _subCategoryOverrides.Any()) return true;
				return _master.HasSubCategories;
			}
		}

		public SuperCategory SuperCategory => _master.SuperCategory;

		public bool HasWebUploadDefinition => _master.HasWebUploadDefinition;

		public string CompiledFilterFormula => _master.CompiledFilterFormula;

		public string CompiledGlobalFilterFormula => _master.CompiledGlobalFilterFormula;

		public IncompatOptionBehavior IncompatOptionBehavior => _master.IncompatOptionBehavior;

		public string XrefType => _master.XrefType;

		public bool AddRequiredEvenIfExcluded => _master.AddRequiredEvenIfExcluded;

		public CategoryDisplaySettings DisplaySettings => _master.DisplaySettings;

		public bool HasExtensionQuery => _master?.ExtensionQuery != null;

		public PinOption Pin => _master.Pin;

		public InitialPinState InitialPinState => _master.InitialPinState;
		
		public PopOutOption PopOut => _master.PopOut;

		public PopOutState PopOutState { get; set; }

		public InitialPopOutState InitialPopOutState => _master.InitialPopOutState;

		public UserCategory JoinedToCat { get; }

		public IReadOnlyList<UserCategory> JoinedCats => _joinedCats;

		public IReadOnlyList<UserCategory> JoinedMergeCats => _joinedMergeCats;

		/// <summary>
		/// A joined category always reports the tab of the category it is joined to, following the
		/// chain upward.
		/// </summary>
		public UserConfigTab ConfigTab => JoinedToCat != null
			? JoinedToCat.ConfigTab
			: _configTab;
		
		public string OverviewUrl => _master.OverviewUrl;

		public bool IsSearchable => _master.IsSearchable;

		public bool HasParentRef => (_flags & CategoryFlags.HasParentRef) != 0;

		public bool HasChildRef => (_flags & CategoryFlags.HasChildRef) != 0;

		public int CurrentPageIndex { get; private set; }

		/// <summary>
		/// Compares against the page index captured by the last SyncLast.
		/// </summary>
		public bool CurrentPageChanged => !(CurrentPageIndex == _lastPageIndex);

		/// <summary>
		/// Clamps the requested page into the valid range and returns true only if the stored page
		/// actually changed. Mechanisms other than NextPrevious and BasicNumbers leave the page as
		/// it is.
		/// </summary>
		public bool SetCurrentPageIndex(int pageIndex)
		{
			bool result = false;
			if (DisplaySettings.UsesPaging)
			{
				CatPagingMechanism mechanism = DisplaySettings.Paging.Mechanism;
				switch (mechanism)
				{
					case CatPagingMechanism.NextPrevious:
					case CatPagingMechanism.BasicNumbers:
					{
						// Popup categories page over their selections, while other categories page
						// over every display option, including merged categories.
						int itemCount = IsPopupCategory
							? EnumDisplaySelections().Count()
							: EnumDisplayOptions().Count();

						if (_selectionMgr.Selectability == OptionSelectability.OneOption && !Required)
						{
							itemCount++; // extra for "(none)" option that is always shown
						}

						// Last page index is ceil(items / pageSize) - 1. For example, 11 items
						// with a page size of 5 gives ceil(2.2) - 1 = 2. Zero items gives -1,
						// which Math.Max lifts to 0.
						int maxPageIdx = (int)Math.Ceiling((double)itemCount / DisplaySettings.Paging.EffectivePageSize) - 1;
						result = SetCurrentPageIndexDirect(MiscUtil.ToRange(pageIndex, 0, Math.Max(0, maxPageIdx)));
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Skips clamping. The value is stored as given, but only when paging is in use.
		/// </summary>
		internal bool SetCurrentPageIndexDirect(int pageIndex)
		{
			int oldPageIdx = CurrentPageIndex;
			if (DisplaySettings.UsesPaging)
			{
				CurrentPageIndex = pageIndex;
			}

			return CurrentPageIndex != oldPageIdx;
		}

		#endregion

		#region Model Access

		/// <summary>
		/// Internal model identifier.
		/// </summary>
		public int PublishSetId => ((PublishSetIdentifier)_master.Model).PublishSetId;

		public Guid PublishSetGuid => ((PublishSetIdentifier) _master.Model).PublishSetGuid;

		public Renlerio.Common.PriceListModelIdentifier Model => _categoryOptionInfo.Model;

		#endregion

		#region Session Methods

		public virtual bool AllowIncompatOption => (IncompatOptionBehavior & IncompatOptionBehavior.Allow) == IncompatOptionBehavior.Allow;

		public virtual bool ShowIncompatOption => (IncompatOptionBehavior & IncompatOptionBehavior.Show) != 0;

		public virtual bool HideIncompatOption => IncompatOptionBehavior == IncompatOptionBehavior.Hide;

		public virtual bool OverrideIncompatOptionBehavior => false;
		
		public CompatEngine CompatEngine => _categoryOptionInfo.CompatEngine;

		public ICompatEngine SessionCompatEngine => _categoryOptionInfo.CompatEngine;

		public PropertyFormatBase PriceFormat => CompatEngine.PriceFormat;

		private IPropSheetCalc PropSheetInstance => _categoryOptionInfo.PropSheet;

		public IEnumerable<SubCategory> EnumSubCategories() => _master.EnumSubCategories(_subCategoryOverrides);

		public IEnumerable<SubCategory> EnumSortedSubCategories(bool refreshValues)
		{
			List<SubCategory> subCats = _master.EnumSubCategories(_subCategoryOverrides).ToList();
			// Reorders only when the override list covers every sub category. Sub categories are
			// ranked by where their first option appears in the sorted options. A sub category
			// with no sorted option gets IndexOf -1 and moves to the front.
			if (_subCategoryOverrides != null && _subCategoryOverrides.Length == subCats.Count)
			{
				List<UserSortOption> sortedOptionSelections = EnumSortedOptions(refreshValues).ToList();
				List<string> sortedOptionSubCategories = sortedOptionSelections.Where(o => o.SubCategory != SubCategory.Unassigned)
					.Select(x => x.SubCategory.Id).Distinct().ToList();
				return subCats.OrderBy(x => sortedOptionSubCategories.IndexOf(x.Id));
			}

			return subCats;
		}

		/// <summary>
		/// Resolves a sub category by Id from those defined for the series. 
		/// </summary>
		/// <param name="subCatId">The 8 column identified (Id) for the sub category.</param>
		/// <param name="createIfMissing">
		/// Indicates behavior in the case that the the sub category is not defined for the series.
		/// When true, the method will not return null, instead a new succategory object is constructed using the
		/// provided identified for Id and Description.
		/// </param>
		/// <returns>Returns the assocated object or null.</returns>
		public SubCategory GetSubCategory(string subCatId,bool createIfMissing = false)
		{
			SubCategory result = _master.SeriesInfo.GetSubCategory(subCatId);
			if (result == null
			    && createIfMissing)
			{
				result = new SubCategory(0,subCatId,subCatId);
			}
			return result;
		}

		/// <summary>
		/// Sets the list of sub categories resolved for the current user.
		/// This override persists from the time it's called until Reset is called.
		/// </summary>
		/// <param name="subCategories">The overriding list of sub categories.</param>
		public void OverrideSubCategories(IEnumerable<SubCategory> subCategories)
		{
			_subCategoryOverrides = subCategories != null
				? subCategories.ToArray()
				: null;
		}

		/// <summary>
		/// True if any rule refers to any client category that is used in the rule's RuleAssign or RuleFilter area.
		/// </summary>
		public bool HasRuleFlag => _master.HasRuleFlag;

		/// <summary>
		/// Indicates whether UserPropertyValue objects for this category have been
		/// initialized to reflect the current state of its properties.
		/// </summary>
		public bool PropsInitialized
		{
			get;
			set;
		}

		/// <summary>
		/// Resolves an option by its assigned ClientId.
		/// </summary>
		/// <param name="clientId">The option identifier.</param>
		/// <returns>Returns the UserInstance or null if none matching clientId exists.</returns>
		public UserOption GetOptionByClientId(string clientId)
		{
			// Lookup is case-insensitive because _options is a CaseInsensitiveDictionary.
			return _options.TryGetValue(clientId, out UserOption result)
				? result
				: null;
		}

		/// <summary>
		/// Returns -1 and logs an error when the property id is unknown, so callers must check for
		/// a negative row.
		/// </summary>
		public int GetPropertyRowIndex(string propId)
		{
			UserProperty prop = GetProperty(propId);
			if (prop != null)
				return prop.Row;
			else
			{
				Log.WriteError("Unable to resolve the requested property for category '" + Id + "': " + propId);
				return -1;
			}
		}

		/// <summary>
		/// Re-registers the aggregate cell references for every property row in the reference
		/// ranges. This is skipped when the selection count has not changed since the last run. It
		/// is also skipped when both the old and new counts are at most one, because the range is
		/// then a single column.
		/// </summary>
		internal void UpdatePropRefs()
		{
			if (_lastUpdatePropRefsSelCount <= 1 && SelCount <= 1 || _lastUpdatePropRefsSelCount == SelCount)
				return;

			IPropSheetCalc fps = PropSheetInstance;
			(string colStart,string colEnd) = CalcCellRange();
			foreach (PropRefRange range in _propRefRanges)
			{
				for (int r = range.TopRow; r <= range.BottomRow; r++)
				{
					// Each property code is bound to a cell range that spans all current selection
					// columns.
					string id = PropSheet.PropCode(Id,fps.GetPropId(r));
					string cellRef = PropSheetUtil.MakeCellRef(r,colStart,colEnd);
					fps.AddPropRef(id,cellRef);
				}
			}
		    
            _lastUpdatePropRefsSelCount = SelCount;
		}

		/// <summary>
		/// Selection columns start at column 3. With three selections the range runs from column 3
		/// to column 5. With zero or one selection the end is null, meaning a single cell.
		/// </summary>
		internal (string colStart,string colEnd) CalcCellRange()
		{
			string colStart = PropSheetUtil.MakeColRef(3),
				colEnd = SelCount > 1
					? PropSheetUtil.MakeColRef(3 + SelCount - 1)
					: null;
			return (colStart,colEnd);
		}

		/// <summary>
		/// Writes a zero-based running index into each selection's "OptionIndex" property. Options
		/// are ordered by ClientId, and an option's selections are numbered in their own order.
		/// Categories without that property are left unchanged.
		/// </summary>
		internal void UpdateOptionIndexes()
		{
			var optionProp = GetProperty("OptionIndex");
			if (optionProp == null)
				return;
            
			var optIds = EnumOptions().Where(uo => uo.SelCount > 0).OrderBy(uo => uo.ClientId)
				.SelectMany(opt => opt.EnumSelections(),(opt, sel) => sel);

			int i = 0;
			var fps = _categoryOptionInfo.PropSheet;
			foreach (Selection optId in optIds)
			{
				optId.SetProp(fps,optionProp.Row,(i++).ToString());
			}
		}

		/// <summary>
		/// Option indexes are written before the references are rebuilt, and the dirty flag is
		/// cleared only after both steps finish.
		/// </summary>
		internal void UpdateAggregateRefs()
		{
			UpdateOptionIndexes();
			UpdatePropRefs();
			AreAggregateRefsDirty = false;
		}

		private void _selectionMgr_SelectionChanged(object sender,EventArgs e)
		{
			AreAggregateRefsDirty = true;
		}

		/// <summary>
		/// In single-select categories, an existing selection is marked for swapping so that a new
		/// pick replaces it.
		/// </summary>
		public void CheckForSwap()
		{
			if (!IsMultiSelect
				&& SelCount > 0)
			{
				foreach (UserOption uo in EnumOptions())
					uo.DeleteForSwap();
			}
		}

		public ISelectionMgr Selections => _selectionMgr;

		/// <summary>
		/// The new selection takes the next explicit sort slot, which is then committed straight
		/// away. SelCount is raised before the ranges are copied and before the full reindex, so
		/// the reindex sees the new count.
		/// </summary>
		public void AddSelection(Selection selection)
		{
			if (selection == null) throw new ArgumentNullException("selection","Selection cannot be NULL.");
			selection.SetDraftExplicitSortIndex(_nextExplicitSortIndex++);
			selection.AcceptDraftExplicitSortIndex();
			_selectionMgr.Add(selection);
			SelCount++;
			addRangesForSelection(selection);
			FullSortReindex();
		}

		public void DeleteSelection(ISelection selection)
		{
			if (selection == null)
				throw new ArgumentNullException("selection","Selection cannot be NULL.");

			// Notification values and the selection manager entry are removed before the
			// prop-sheet columns shift, so both use the old column numbers.
			CompatEngine.NotifyEvalObj.RemoveValuesByClientId(selection.ClientId);
			_selectionMgr.Remove(selection.ClientId);
			CompatEngine.RecordIdHistory.SelectionRemoved(selection);
			// During a single-option swap the prop-sheet column is kept for the incoming
			// selection. It is neither cleared nor shifted.
			if (_selectionMgr.Selectability != OptionSelectability.OneOption || !selection.Option.IsBeingSwapped)
			{
				deleteSelectionFromPropSheet(selection);
				shiftSelectionsAfterDeletion(selection.Col);
			}

			removeRangesForSelection(selection);

			if (selection is ConfigurableSelection configurableSelection)
				CompatEngine.Graph.RemoveCompatEngine(configurableSelection);

			// The counters drop only after the prop-sheet delete. deleteSelectionFromPropSheet
			// passes the pre-delete SelCount.
			SelCount--;
			_nextExplicitSortIndex--;
			FullSortReindex();
		}

		public void SortSelectionsAtIndex(ICollection<ISelection> sortingSelections,int index)
		{
			if (sortingSelections == null) throw new ArgumentNullException(nameof(sortingSelections));
			// Clamps the target slot into [0, _nextExplicitSortIndex]. Under paging the slot is
			// relative to the current page, so page 2 with a page size of 10 and index 3 becomes
			// absolute slot 23.
			index = index < 0
				? 0
				: index > _nextExplicitSortIndex
					? _nextExplicitSortIndex
					: index;
			if (DisplaySettings.UsesPaging)
				index += CurrentPageIndex * DisplaySettings.Paging.EffectivePageSize;

			// The moved selections are placed as one contiguous block starting at index. Every
			// other selection keeps its relative order and fills the remaining slots. Draft and
			// accepted indexes are set together.
			using (IEnumerator<Selection> nonSortingSelection = EnumSelectionsForSort()
				       .ToList().Where(selection => !sortingSelections.Contains(selection)).GetEnumerator())
			using (IEnumerator<ISelection> sortingSelection = sortingSelections.GetEnumerator())
			{
				for (int i = 0; i < _nextExplicitSortIndex; i++)
				{
					if (i == index && sortingSelection.MoveNext())
					{
						do
						{
							sortingSelection.Current?.SetDraftExplicitSortIndex(i);
							sortingSelection.Current?.AcceptDraftExplicitSortIndex();
						} while (sortingSelection.MoveNext() && ++i < _nextExplicitSortIndex);

					}
					else if (nonSortingSelection.MoveNext())
					{
						nonSortingSelection.Current?.SetDraftExplicitSortIndex(i);
						nonSortingSelection.Current?.AcceptDraftExplicitSortIndex();
					}
				}
			}
		}

		/// <summary>
		/// Renumbers explicit sort indexes 0..n-1 in the current sort order, closing any gaps left
		/// by adds or deletes.
		/// </summary>
		public void FullSortReindex()
		{
			EnumSelectionsForSort().ToList().ForEachWithIndex((selection, index) =>
				{
					selection.SetDraftExplicitSortIndex(index);
					selection.AcceptDraftExplicitSortIndex();
				}
			);
		}

		public void ClearDraftSortIndexes()
		{
			// Resets only the draft index. Accepted indexes stay, so ResetDraftSortIndexes can
			// restore them.
			_selectionMgr.EnumSelections().ForEach(selection => selection.SetDraftExplicitSortIndex(0));
		}

		public void ResetDraftSortIndexes()
		{
			_selectionMgr.EnumSelections()
				.ForEach(selection => selection.SetDraftExplicitSortIndex(selection.ExplicitSortIndex));
		}

		/// <summary>
		/// Removes a selection from the category.
		/// </summary>
		/// <param name="optionClientId">The id of the option to be deleted.</param>
		public void DeleteOption(string optionClientId)
		{
			// The selections are copied into an array first, because DeleteSelection changes the
			// collection being enumerated.
			Selection[] toDelete = _selectionMgr.EnumSelectionsForOption(optionClientId).ToArray();

			foreach (Selection s in toDelete)
			{
				DeleteSelection(s);
			}
		}

		private void deleteSelectionFromPropSheet(ISelection selection)
		{
			CompatEngine.Fps.DeleteSelection(Id,PropSheetInfo,selection.Col,SelCount);
		}

		/// <summary>
		/// Shifts every column to the right of the deleted one left by one, keeping selection
		/// columns contiguous from 3.
		/// </summary>
		private void shiftSelectionsAfterDeletion(int deletedColumn)
		{
			IEnumerable<Selection> selsToShift =
				from Selection sel in EnumSelections()
				where (sel.Col > deletedColumn)
				select sel;
			
			foreach (Selection sel in selsToShift)
				sel.ShiftCol(-1);
		}

		public IRuntimeCategoryOptionSet RuntimeOptions { get; }

		public RuntimeListCacheItemBase GetRuntimeOptionCacheItem()
		{
			RuntimeListCacheItemBase result =
				CompatEngine.Fps.GetCachedDynamicQueryResult<RuntimeListCacheItem>(RuntimeOptions.CacheKey,this);
			return result;
		}

		/// <summary>
		/// Returns ids of options that are available for addition to the category if it is runtimed.
		/// </summary>
		public IEnumerable<string> CandidateRuntimeOptionIds()
		{
			// Yields nothing for categories that are not runtime categories.
			if (!IsRuntimeCategory)
				yield break;

			RuntimeListCacheItemBase cacheItem = GetRuntimeOptionCacheItem();
			foreach (string value in cacheItem.EnumValues())
			{
				yield return value;
			}
		}

		/// <summary>
		/// Returns a id for the single option for a runtime category.
		/// </summary>
		public string GetRuntimeOptionClientId()
		{
			if (!IsRuntimeCategory)
				return null;

			// The single runtime option's client id is the master's first option index written as
			// four base-36 digits.
			return MathUtil.ToBase36(_master.FirstOptionIndex,4);
		}

		/// <summary>
		/// True when the category has more options than were loaded (options loaded in part), so
		/// its options are sent a page at a time.
		/// </summary>
		public bool SelectionCountIsOverLimit => _master.LoadedOptionCount < _master.TotalOptionCount;

		/// <summary>
		/// The category's row total: the values of its runtime list for a runtime category,
		/// otherwise all of its options, loaded or not.
		/// </summary>
		public int GetRowCount() => IsRuntimeCategory ? (GetRuntimeOptionCacheItem()?.Count ?? 0) : _master.TotalOptionCount;

		/// <summary>
		/// Picker rows for the values of the runtime list the category takes its options from, in
		/// list order, with the list's columns (column 0 is the sales code); none for a category
		/// that is not a runtime category. The auto-mapped long description is the row's tooltip.
		/// </summary>
		public IEnumerable<PickerClientRow> EnumListPickerCaches(RuntimeCategoryAutoMapProps autoMaps)
		{
			RuntimeListCacheItemBase cacheItem = IsRuntimeCategory ? GetRuntimeOptionCacheItem() : null;
			if (cacheItem == null)
				yield break;

			RuntimeListColumnDefn[] columns = cacheItem.CopyColumns() ?? new RuntimeListColumnDefn[0];
			UserOption option = GetOptionByClientId(GetRuntimeOptionClientId());
			foreach (string value in cacheItem.EnumValues())
			{
				string[] values = cacheItem.CopyValues(value);
				PickerClientRow row = newPickerRow(option, value, columns.Select((c, i) => new PickerRowColumn
				{
					InternalName = c.ActualName,
					OriginalDisplayName = c.DisplayName,
					DisplayValue = i < values.Length ? values[i] : null,
					OriginalValue = i < values.Length ? values[i] : null,
					Hidden = c.IsHidden,
					IsKeyColumn = i == 0,
					IsImageColumn = c.IsVisual
				}));
				row.Tooltip = autoMaps?.GetLongDescription(value);
				yield return row;
			}
		}

		/// <summary>
		/// Picker rows for the category's options: description, sales code (the key) and image.
		/// A runtime category's option takes its description from the auto-mapped list column when
		/// there is one.
		/// </summary>
		public IEnumerable<PickerClientRow> EnumOptionPickerCaches(RuntimeCategoryAutoMapProps autoMaps)
		{
			foreach (UserOption option in EnumOptions())
			{
				string desc = autoMaps?.GetDescription(option.Id) ?? option.Description;
				yield return newPickerRow(option, option.Id, new[]
				{
					new PickerRowColumn { InternalName = KnownProperty.Description, OriginalDisplayName = KnownProperty.Description, DisplayValue = desc, OriginalValue = desc },
					new PickerRowColumn { InternalName = KnownProperty.SalesCode, OriginalDisplayName = KnownProperty.SalesCode, DisplayValue = option.Id, OriginalValue = option.Id, IsKeyColumn = true },
					new PickerRowColumn { InternalName = nameof(UserOption.ImageUrl), OriginalDisplayName = nameof(UserOption.ImageUrl), DisplayValue = option.ImageUrl, OriginalValue = option.ImageUrl, IsImageColumn = true }
				});
			}
		}

		private PickerClientRow newPickerRow(UserOption option, string optionId, IEnumerable<PickerRowColumn> columns)
		{
			var row = new PickerClientRow { Id = option?.ClientId, UniqueId = option?.ClientId, OptionId = optionId, Columns = columns.ToList() };
			row.Data = row.Columns.Select(c => c.DisplayValue).ToArray();
			// A row whose option is not loaded keeps the defaults, as in the option picker.
			if (option != null)
			{
				// A runtime option's selections carry the list value they were made from as their id.
				ISelection[] sels = option.EnumSelections(s => s.Id == optionId).ToArray();
				row.IsRequired = option.Required;
				row.IsExcluded = option.UIExcluded;
				row.IsExcludedAllowed = option.UIExcluded && option.AllowIncompatOption;
				row.SelectedCount = sels.Length;
				row.IsStandard = option.IsStandard;
				row.Error = option.Error;
				// As the page section shows an option: hidden when its selection is hidden or when
				// it is incompatible and incompatible options are hidden, then disabled, then locked.
				bool disabled = option.Excluded || Excluded;
				row.DisplayState = sels.Any(s => s.DisplayState == ClientDisplayState.Hidden) || (disabled && HideIncompatOption)
					? ClientDisplayState.Hidden
					: disabled ? ClientDisplayState.Disabled
					: option.Locked ? ClientDisplayState.Locked
					: ClientDisplayState.Enabled;
			}
			return row;
		}
		
		/// <summary>
		/// Enumerates the category's available options.
		/// </summary>
		/// <returns>Returns an enumerable of UserOption objects.</returns>
		public IEnumerable<UserOption> EnumOptions() => _options.Values;

		public IEnumerable<UserOption> EnumDisplayOptions()
		{
			IEnumerable<UserOption> result = EnumOptions();
			result = result.Concat(JoinedMergeCats.SelectMany(x => x.EnumOptions()));
			return result;
		}

		public IEnumerable<SubCategory> EnumOptionSubCategories() => 
			EnumOptions().Where(o=>o.SubCategory != SubCategory.Unassigned).Select(o=>o.SubCategory).GroupBy(s=>s.Id).Select(g=>g.First()).OrderBy(s=>s.SeqNo).ThenBy(s=>s.Id);

		private IEnumerable<UserSortOption> enumCandidateSortOptions()
		{
			// A category merged into another contributes nothing by itself. Its options are listed
			// through the category that owns the merge.
			if (JoinBehavior == JoinBehavior.Merge)
				yield break;

			if (IsPopupCategory)
			{
				foreach (Selection sel in EnumDisplaySelections())
					yield return new UserSortOption(sel);
			}
			else
			{
				// we need to sort by opts not selections and included all opts in the join merge set
				foreach (UserOption option in EnumDisplayOptions())
				{
					if (option.SelCount > 0)
					{
						foreach (Selection sel in option.EnumSelections())
							yield return new UserSortOption(sel);
					}
					else
					{
						yield return new UserSortOption(option);
					}
				}
			}
		}

		/// <summary>
		/// Enumerates the category's applied selections.
		/// </summary>
		/// <returns>Returns an enumerable of Selection objects.</returns>
		public IEnumerable<Selection> EnumDisplaySelections()
		{
			IEnumerable<Selection> result = _selectionMgr.EnumSelections();
			result = result.Concat(JoinedMergeCats.SelectMany(x => x.EnumSelections()));
			return result;
		}

		public IEnumerable<UserSortOption> EnumSortedSelections(bool refreshValues)
		{
			IEnumerable<UserSortOption> selections = EnumSortedOptions(refreshValues).Where(x => x.IsSelected);
			foreach (UserSortOption sel in selections)
			{
				yield return sel;
			}
		}

		/// <summary>
		/// Without a defined sort, candidates come back in enumeration order. With one, the cached
		/// order is rebuilt when values are refreshed, sort values changed, no cache exists, or
		/// selections changed. Reading the change flag also clears it.
		/// </summary>
		public IEnumerable<UserSortOption> EnumSortedOptions(bool refreshValues)
		{
			List<UserSortOption> currentOptionSelections = enumCandidateSortOptions().ToList();
			if (ActiveSortOrder.HasDefinedSort)
			{
				// When refreshValues is false, this short-circuits to true without refreshing the
				// sort data, so the list is always re-sorted from the existing values.
				bool anyChangedValues = !refreshValues || isSortRequiredImpl(currentOptionSelections);
				bool hasSelectionChange = _selectionMgr.HasSelectionChange;
				if (hasSelectionChange)
					_selectionMgr.ClearHasSelectionChange();
				if (refreshValues || anyChangedValues || _sortedOptions == null || hasSelectionChange)
				{
					_sortedOptions = currentOptionSelections.OrderBy(x => x, 
						new OptionComparer(this, true))
						.ToList();
				}

				currentOptionSelections = _sortedOptions;
			}
			
			foreach (UserSortOption opt in currentOptionSelections)
				yield return opt;
		}

		public IEnumerable<Selection> EnumSelectionsForSave()
		{
			// Uses the save-specific sort order, which may differ from the active user sort.
			CategorySortOrder saveSort = CategorySortOrder.ForSave(this);

			IEnumerable<Selection> selections = EnumSelections();
			if (saveSort.HasDefinedSort || saveSort.SupportsExplicitOptionSort)
			{
				List<Selection> sortedSelections = selections.OrderBy(x => x,new SelectionComparer(this,saveSort,false)).ToList();
				selections = sortedSelections;
			}

			foreach (Selection sel in selections)
			{
				yield return sel;
			}
		}

		public IEnumerable<Selection> EnumSelectionsForSort()
		{
			IEnumerable<Selection> selections = EnumDisplaySelections();
			if (ActiveSortOrder.HasDefinedSort || ActiveSortOrder.SupportsExplicitOptionSort)
			{
				List<Selection> sortedSelections = selections.OrderBy(x => x,
						new SelectionComparer(this,ActiveSortOrder,true))
					.ToList();
				selections = sortedSelections;
			}

			foreach (Selection sel in selections)
			{
				yield return sel;
			}
		}

		public IEnumerable<UserRuleOption> EnumRuleOptions()
		{
			return _ruleOptions;
		}

		/// <summary>
		/// Enumerates the category's applied selections.
		/// </summary>
		/// <returns>Returns an enumerable of Selection objects.</returns>
		public IEnumerable<Selection> EnumSelections() => _selectionMgr.EnumSelections();
		
		/// <summary>
		/// Enumerates the category's available properties.
		/// </summary>
		/// <returns>Returns an enumerable of UserProperty objects.</returns>
		public IEnumerable<UserProperty> EnumProperties()
		{
			// The Null sentinel, meaning no prop sheet was loaded, yields no properties instead of
			// failing.
			if (UserPropSheetObjectCollection<UserProperty>.Null == _properties)
				yield break;

			foreach (UserProperty property in _properties)
				yield return property;
		}

		/// <summary>
		/// Resolves a property by Id.
		/// </summary>
		/// <param name="propertyId">The designated Id in PropSheet.</param>
		/// <returns>Returns the instance of the property or null.</returns>
		public UserProperty GetProperty(string propertyId)
		{
			return UserPropSheetObjectCollection<UserProperty>.Null == _properties
				? null
				: _properties.GetById(propertyId);
		}

		/// <summary>
		/// Resolves a property by its top row
		/// </summary>
		/// <param name="r">The row to search for.</param>
		/// <returns>Returns the property or null</returns>
		public UserProperty GetProperty(int r)
		{
			return UserPropSheetObjectCollection<UserProperty>.Null == _properties
				? null
				: _properties.GetByRow(r);
		}

		/// <summary>
		/// Enumerates the category's available lists.
		/// </summary>
		/// <returns>Returns an enumerable of UserList objects.</returns>
		public IEnumerable<UserList> EnumLists()
		{
			if (UserPropSheetObjectCollection<UserList>.Null == _lists)
				yield break;

			foreach (UserList list in _lists)
				yield return list;
		}
		internal IEnumerable<NumericRangeKeyPair<double>> EnumDynamicRanges()
		{
			return _dynamicRanges.Values;
		}

		public IEnumerable<ObjectLink> EnumObjectLinks()
		{
			return _master.EnumObjectLinks();
		}

		public UserList GetListByRow(int r)
		{
			// Unlike the other accessors, this compares against null rather than the Null
			// sentinel. An empty sentinel count also leads to logging and a null return.
			if (_lists == null || _lists.Count == 0)
			{
				Log.WriteDiagIf(1,() => "There are no lists defined in category [" + _master.Id + "].  Attempting to retrieve list by ID: " + r.ToString(CultureInfo.InvariantCulture) + ".\r\nIf this is not correct, please verify that other errors did not occur previously.");
				return null;
			}
			return _lists.GetByRow(r);
		}

		public UserList GetListByCacheKeyRow(int r)
		{
			if (_lists == null || _lists.Count == 0)
			{
				Log.WriteDiagIf(1,() => "There are no lists defined in category [" + _master.Id + "].  Attempting to retrieve list by ID: " + r.ToString(CultureInfo.InvariantCulture) + ".\r\nIf this is not correct, please verify that other errors did not occur previously.");
				return null;
			}
			var fps = _categoryOptionInfo.PropSheet;
			// Finds the list whose dynamic query cache key row equals r, rather than the list
			// whose own row is r.
			return EnumLists()
				.FirstOrDefault(l => (int)fps.GetPropDataRow(PropData.DynamicQueryCacheKey,l.Row) == r);
		}

		public object GetPropValue(UserProperty prop,Selection sel = null)
		{
			// Without a selection, the value is read from the first selection column, 3.
			var result = CompatEngine.Fps.GetPropData(PropData.Value,prop.Row,sel != null ? sel.Col : PropSheet.ColVal);
			return result;
		}

		public object GetPropCalculatedValue(UserProperty prop, Selection sel = null)
		{
			var result = CompatEngine.Fps.GetPropData(PropData.CalculatedValue, prop.Row, sel != null ? sel.Col : PropSheet.ColVal);
			return result;
		}

		/// <summary>
		/// Indicates whether the category has any items assigned to a list that is populated by a query.
		/// </summary>
		public bool HasDynamicList { get; private set; }

		public bool HasPreviewableProperty { get; private set; }

		public bool HasInputSync { get; private set; }

		public bool IsAlwaysRequired => _master.IsAlwaysRequired;

		internal bool AreAggregateRefsDirty { get;set; }

		#region Cached Config Flags

		/// <summary>
		/// Indicates whether the category requires at least one selection before the configuration state is considered valid.
		/// </summary>
		public virtual bool Required => _master.IsAlwaysRequired;

		public virtual bool Excluded => false;

		public virtual bool UIExcluded => false;

		/// <summary>
		/// Produces a value greater value by how many categories have each option excluded.
		/// </summary>
		/// <remarks>This value is computed after each config change cycle.</remarks>
		public virtual int ExcludedPriority => int.MaxValue;

		/// <summary>
		/// Indicates whether the category is "Required" but is currently empty.            
		/// </summary>
		public virtual bool SuggestedToAdd => false;
        
		/// <summary>
		/// Indicates whether
		/// the category is currently empty.            
		/// </summary>
		public virtual bool SuggestedToDel => false;
        
		/// <summary>
		/// Indicates whether the category has selections that are invalid.
		/// </summary>
		public virtual bool Error => Required && SelCount == 0 || hasOptionErrors();

		public virtual bool PropertyError => hasPropertyErrors();

		/// <summary>
		/// Indicates whether the category is being displayed as Disabled, Hidden or Active.
		/// </summary>
		public ClientDisplayState DisplayState
		{
			get;
			private set;
		}

		public void UpdateDisplayState()
		{
			ClientDisplayState displayState;
			if (HideOptions)
			{
				displayState = ClientDisplayState.Hidden;
			}
			else
			{
				// A formula row of 0 or less means there is no state formula, so the category is
				// enabled. Only an Enabled result can be changed by UI exclusion or by a lock.
				displayState = PropSheetInfo.CatStateFormulaRow > 0
					? (ClientDisplayState)PropSheetInstance.GetCategoryDisplayStateDirect(PropSheetInfo.CatStateFormulaRow)
					: ClientDisplayState.Enabled;
				if (displayState == ClientDisplayState.Enabled && UIExcluded)
				{
					if (Master.IncompatOptionBehavior == IncompatOptionBehavior.Hide)
					{
						displayState = ClientDisplayState.Hidden;
					}
					else if (Master.IncompatOptionBehavior == IncompatOptionBehavior.Show)
					{
						displayState = ClientDisplayState.CategoryOptionLocked;
					}
				}
			}

			// A configuration locked by another user forces Locked. The lock holder keeps the
			// computed state.
			if (displayState == ClientDisplayState.Enabled
			    && CompatEngine.ConfigState.IsLocked
			    && !CompatEngine.ConfigState.IsCurrentUser)
			{
				displayState = ClientDisplayState.Locked;
			}
			DisplayState = displayState;
        }

		/// <summary>
		/// Indicates whether the category has properties.
		/// </summary>
		public bool HasStaticProperties => _master.PropSheetInfo.FirstStaticRow != 0;

		public bool HasOptions => _master.TotalOptionCount > 0;

		/// <summary>
		/// Indicates whether the category has a "none" option available.
		/// </summary>
		public bool HasNoneOption => !IsMultiSelect
									 && !IsPopupCategory
									 && (!Required || _master.IsAlwaysRequired == false && Required)
									 && JoinedMergeCats.Count == 0;

		/// <summary>
		/// Indicates whether the category has a state assignment for its range of options.
		/// </summary>
		public bool HasOptionDisplayState => _master.PropSheetInfo.OptionStateRow > 0;

		public bool HasChildControlDisplayState => _master.PropSheetInfo.ChildControlStateRow > 0;

		/// <summary>
		/// Indicates whether the category has a formula delegated to its DEFF.DYN cell.
		/// </summary>
		public bool HasDynamicMinMaxRange => (_flags & CategoryFlags.HasDynamicMinMaxRange) != 0;

		public bool HasActiveDynamicMinMaxRange => _dynamicRanges.Count > 0;

		public bool IsAnyDynamicRangeModified =>
			_dynamicRanges.Values.Any(x => x.Range.IsModified);
		#endregion

		#region Response State

		/// <summary>
		/// The number of options available to the category for the current model ignoring exclusions.
		/// </summary>
		public int KnownOptionCount => _options.Count;
		
		/// <summary>
		/// Indicates the number of currently applied selections.
		/// </summary>
		public int SelCount { get; private set; }

		///<summary>
		/// Indicates  whether the category has at least one selection
		///</summary>
		public bool HasSelections => SelCount > 0;

		/// <summary>
		/// Indicates whether the selection count has actually changed since the last response or
		/// whether SelCount is different because IsRequired() influenced the size.
		/// </summary>
		public bool SelChange => ((SelCount == 0 && _lastSelCount != 0) || (SelCount != 0 && _lastSelCount == 0) || Selections.HasAddedSelections || Selections.HasDeletedSelections);

        /// <summary>
        /// Indicates the number of selections assigned from the last validation cycle.
        /// </summary>
        public int LastSelCount => _lastSelCount;

		/// <summary>
		/// Indicates the last recorded number of options available to the category ignoring exclusions.
		/// </summary>
		public int LastAvailableOptionCount => _lastAvailableOptionCount;
		

		/// <summary>
		/// Resolves the first selection in the enumeration of selections.
		/// </summary>
		/// <returns>Returns the first selection or null.</returns>
		public Selection FirstSelection()
		{
			return SelCount == 0 ? null : _selectionMgr.EnumSelections().FirstOrDefault();
		}
		#endregion

		#region Discrete Change Detection

		/// <summary>
		/// Indicates whether the client response should be changed based on qualities available since the
		/// last validation cycle.
		/// </summary>
		public virtual bool UIChange => !(Master.HideOptions || _lastDisplayState == DisplayState) || ErrorChanged;

		/// <summary>
		/// Indicates whether the display state has changed since the last validation cycle.
		/// </summary>
		public bool DisplayStateChanged => !(_lastDisplayState == DisplayState);

		/// <summary>
		/// Indicates if Error has changed since the last validation cycle.
		/// </summary>
		public bool ErrorChanged => !(_lastError == Error);

		/// <summary>
		/// Indicates whether the category has any configured vis. calcs. This flag is used to traverse visible calcs
		/// from onChange events.
		/// </summary>
		public bool HasVisCalc
		{
			get;
			set;
		}
		#endregion

		/// <summary>
		/// Indicates whether the category has any new selections.
		/// </summary>
		public bool Added => SelCount > _lastSelCount;

		/// <summary>
		/// To be called an the conclusion of the validation cycle, it syncs the "Last" members with the "current" member.
		/// </summary>
		public virtual void SyncLast()
		{
			_lastSelCount = SelCount;
			_lastAvailableOptionCount = AvailableOptionCount();
			_lastDisplayState = DisplayState;
			_lastError = Error;
			_lastPageIndex = CurrentPageIndex;
		}

		public int AvailableOptionCount()
		{
			// Counts options excluded neither by themselves nor through the category.
			return this.EnumOptions().Count(o => !o.Excluded && !o.ExcludedByCategory);
		}
		#endregion

		#region Action Methods

		/// <summary>
		/// Runtime categories import the first cached list value. This happens when a rule that is
		/// allowed to add triggers it, or when no property overrides are given. Otherwise they fall
		/// through to normal option selection.
		/// </summary>
		public ISelection AddToConfig(IEnumerable<KeyValuePair<string, object>> runtimePropOverrides = null,CompatEngine.DelayRecalcContext delayRecalcContext = null,UserRule triggeringRule = null)
		{
			Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{triggeringRule?.Id ?? "none"}> - UserCategory.AddToConfig() - IsRuntimeCategory? {IsRuntimeCategory}");
			if (IsRuntimeCategory)
			{
				ISelection result = null;
				if (triggeringRule != null
				    && RuntimeOptions.AllowAddByRule ||
				    runtimePropOverrides == null)
				{
					RuntimeListCacheItemBase cacheItem = GetRuntimeOptionCacheItem();
					string firstId = cacheItem?.FirstListValue;
					if (!string.IsNullOrWhiteSpace(firstId))
					{
						result = RuntimeOptions.ImportOptions(CompatEngine,cacheItem,firstId.ToEnumerable()).FirstOrDefault();
					}
					else
					{
						Log.WriteErrorIf(1,$"Failed attempt to add an option to runtime category ({Id}); " +
						                                         "no options are available.  Please ensure that an option is " +
						                                         "assigned to the model and that it is not excluded.");
					}
					return result;
				}
			}
			Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{triggeringRule?.Id ?? "none"}> - UserCategory.AddToConfig() - EnumOptions():\r\n{Diag.ObjectListInfo(EnumOptions().ToList(),"   ",o => o.Id + (o.Excluded ? "(excluded)" : ""))}");
			// Candidates are ordered by ClientId, so the same state always picks the same option.
			// A required option wins, then the first standard option, then the first option that
			// is not excluded.
			var opts = EnumOptions().Where(opt => !opt.Excluded).OrderBy(opt => opt.ClientId).ToList();
			Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{triggeringRule?.Id ?? "none"}> - UserCategory.AddToConfig() - opts[{opts.Count}]: {string.Join(",",opts.Select(o => o.Id))}");

			storeExtensionQueryResults(opts);

			UserOption optionToAdd = null;
			UserOption firstStandard = null;
			foreach (UserOption option in opts)
			{
				Spew.WriteLine(() =>
					$"cc === [{SSeriesId}] Rule <{triggeringRule?.Id ?? "none"}> - UserCategory.AddToConfig() - option: {option.Id}");
				if (option.Required)
				{
					optionToAdd = option;
					break;
				}

				if (firstStandard == null
				    && option.IsStandard)
				{
					firstStandard = option;
				}
			}
			Spew.WriteLine(() =>
				$"cc === [{SSeriesId}] Rule <{triggeringRule?.Id ?? "none"}> - UserCategory.AddToConfig() - fallback to the first standard option? {optionToAdd == null && firstStandard != null}");
			if (optionToAdd == null
			    && firstStandard != null)
				optionToAdd = firstStandard;

			Spew.WriteLine(() =>
				$"cc === [{SSeriesId}] Rule <{triggeringRule?.Id ?? "none"}> - UserCategory.AddToConfig() - optionToAdd: {optionToAdd?.Id ?? "(null)"}");
			if (optionToAdd == null)
			{
				if (!IsPopupCategory)
				{
					optionToAdd = opts.FirstOrDefault();
				}
				else
				{
					// Popup categories load options on demand. The scan runs by base-36 id from
					// one below FirstOptionIndex up to LastOptionIndex and stops at the first
					// option that is not excluded. It returns null if none is found.
					int itemIdx = _master.FirstOptionIndex - 1;
					var calcEngine = CompatEngine;
					while (optionToAdd == null && itemIdx <= _master.LastOptionIndex)
					{
						string optionId = MathUtil.ToBase36(itemIdx,4);
						UserOption option = calcEngine.CategoryOptionInfo.LoadNextOptionForCategory(this,optionId);
						if (option != null && !option.Excluded)
						{
							optionToAdd = option;
						}
						else
						{
							itemIdx++;
						}

					}
				}
			}
			// Returns null when no option could be chosen, and nothing is added.
			ISelection addedSelection = optionToAdd?.AddToConfig(runtimePropOverrides,delayRecalcContext);
			Spew.WriteLine(() => $"cc === [{SSeriesId}] Rule <{triggeringRule?.Id ?? "none"}> - UserCategory.AddToConfig() - result: {addedSelection?.Id ?? "(null)"}");
			return addedSelection;
		}

		private void storeExtensionQueryResults(List<UserOption> opts)
		{
			var query = CategoryOptionInfo?.GetCategoryExtensionQueryByClientId(ClientId);
			// Stores results only when an extension query exists and there are candidates.
			if (query != null && opts.Any())
			{
				MasterCache.StoreExtensionQueryResults(Model,query,opts);
			}
		}

		/// <summary>
		/// Removes the category instance from the configuration.
		/// </summary>
		public void DeleteFromConfig(string selectionId = null,UserRule triggeringRule = null)
		{
			MessageHelper.GetDiagOutputChannel().Send(() => $"Category: Remove. {Id} ({ClientId})", MessageType.Info);
			foreach (UserOption uo in EnumOptions().Where(o => o.SelCount > 0))
			{
				// When a rule or the fixing pass drives removal, options not excluded by the
				// category are kept. Only an unprompted delete, or a category-level exclusion,
				// removes them.
				bool canUnassign = (triggeringRule != null || CompatEngine.IsFixing) && !uo.ExcludedByCategory;
				if (!canUnassign) uo.DeleteFromConfig();
			}
		}
		#endregion

		private void initProperties(IPropSheetCalc fps)
		{
			if (UserPropSheetObjectCollection<UserProperty>.Null != _properties)
				return;

			UserPropSheetObjectCollectionById<UserProperty> props = new UserPropSheetObjectCollectionById<UserProperty>();
			GlobalFormats gfrmts = MasterCache.Global<GlobalFormats>(GlobalCacheKey.Formats);
			MasterPropertySet propSet = MasterCache.GetPropertySet(_categoryOptionInfo.ModelInfo.ModelIdentifier, CompatEngine.Graph.CurrentSeriesLanguageCulture);
			PropertyFormatBase runtimePriceFormat = _categoryOptionInfo.RuntimePriceFormat ?? CompatEngine.PriceFormat;
			// Rows with an empty id are headers. Ids missing from the master property set are
			// logged and skipped.
			for (int r = _master.PropSheetInfo.FirstPropRow,
					maxR = _master.PropSheetInfo.BottomRow;
				r <= maxR;
				r++)
			{
				string cmrPropId = fps.GetPropId(r);
				if (string.IsNullOrEmpty(cmrPropId))
					continue; // header line
				MasterProperty mstrProp = propSet.GetProperty(cmrPropId);
				if (mstrProp == null)
				{
					Log.WriteError("MasterProperty not found: " + cmrPropId);
					continue;
				}
				var mstrCatProp = Master.GetProperty(mstrProp.Id);

				UserProperty uprop = mstrProp.HasPriceFormat
					? mstrProp.CreatePriceProperty(mstrCatProp, r, fps, runtimePriceFormat,gfrmts.GetFormatIndex)
					: mstrProp.CreateUserProperty(mstrCatProp, r, fps);

				props.Add(uprop);
				
				if (uprop.IsPreviewable && !fps.HasFlag(r, PropSheetFlag.Hide))
					HasPreviewableProperty = true;
				if (uprop.InputSync)
					HasInputSync = true;
			}
			// An empty result becomes the Empty collection rather than staying Null, which marks
			// initialisation as done.
			_properties = props.Count > 0 ? props : UserPropSheetObjectCollectionById<UserProperty>.Empty;
		}
		
		private void initLists(IPropSheetCalc fps)
		{
			if (UserPropSheetObjectCollection<UserList>.Null != _lists)
				return;

			UserPropSheetObjectCollection<UserList> lists = new UserPropSheetObjectCollection<UserList>();
			for (int r = _master.PropSheetInfo.FirstPropRow,
					maxR = _master.PropSheetInfo.BottomRow;
				r <= maxR;
				r++)
			{
				bool usesList = fps.HasAnyFlag(r, PropSheetFlag.SrcList);
				bool hasDynamicListField =
					fps.HasAnyFlag(r, PropSheetFlag.OverrideAsList);

				if (!usesList && !hasDynamicListField)
					continue;

				string listId;
				int keyOfs = 0;
				// A flagged dynamic-list row reads its list id from column 3. Otherwise an id of
				// the form "name:n" yields the list name and the key offset n, and also counts as
				// a dynamic list.
				if (fps.HasFlag(r, PropSheetFlag.DynamicQuery)
				    && usesList)
				{
					listId = (string)fps.GetPropData(PropData.DynamicListId, r, 3);
					HasDynamicList = true;
				}
				else
				{
					listId = fps.GetListInfo(r);

					int i = listId.LastIndexOf(':');
					if (i >= 0)
					{
						// int.Parse throws if the text after the last ':' is not an integer.
						keyOfs = int.Parse(listId.Substring(i + 1));
						listId = listId.Substring(0, i);
						HasDynamicList = true;
					}
				}

				if (string.IsNullOrEmpty(listId))
					continue;

				MasterList mstrCatList = _master.GetList(listId);
				if (mstrCatList == null)
				{
					Log.WriteError("MasterList not found: " + listId);
					continue;
				}

				UserList list = mstrCatList.CreateUserList(r, keyOfs);
				lists.Add(list);
			}
			_lists = lists.Count > 0 ? lists : UserPropSheetObjectCollection<UserList>.Empty;
		}

		/// <summary>
		/// Groups consecutive flagged rows into ranges. For example, flags on rows 5, 6 and 9 give
		/// ranges 5-6 and 9-9. A range still open at the end closes at BottomRow. With no flags,
		/// the whole category span becomes one range.
		/// </summary>
		private void initPropRefRanges(IPropSheetCalc fps)
		{
			List<PropRefRange> rangeCollection = new List<PropRefRange>();
			PropRefRange currRange = null;
			for (int r = _master.PropSheetInfo.FirstPropRow,
					maxR = _master.PropSheetInfo.BottomRow;
				r <= maxR;
				r++)
			{
				if (fps.HasFlag(r, PropSheetFlag.HasRef))
				{
					if (currRange == null)
					{
						currRange = new PropRefRange
						{
							TopRow = r
						};
					}
				}
				else
				{
					if (currRange != null)
					{
						currRange.BottomRow = r - 1;
						rangeCollection.Add(currRange);
						currRange = null;
					}
				}
			}
			if (currRange != null)
			{
				currRange.BottomRow = _master.PropSheetInfo.BottomRow;
				rangeCollection.Add(currRange);
			}
			if (rangeCollection.Count == 0)
			{
				CategoryPropSheetInfo info = PropSheetInfo;
				rangeCollection.Add(new PropRefRange
				{
					TopRow = info.TopRow,
					BottomRow = info.BottomRow
				});
			}
			_propRefRanges = rangeCollection;
		}

		private bool hasOptionErrors()
		{
			// The Cast assumes every selection in a configurable category is a
			// ConfigurableSelection, otherwise it throws.
			return this.IsConfigurable &&
			       EnumSelections()
				       .Cast<ConfigurableSelection>()
				       .Any(s => s.HasChildConfigError)
			       || EnumRuleOptions().Any(opt => opt.Error);
		}

		private bool hasPropertyErrors()
		{
			if (!Master.HasErrorsProperty)
				return false;

			// The error-property list is computed once and cached for the life of the category.
			if (_errorProperties == null)
				_errorProperties = EnumProperties().Where(x => PropSheetInstance.HasFlag(x.Row,PropSheetFlag.ErrorFormula)).ToList();
			foreach (UserProperty uprop in _errorProperties)
			{
				foreach (Selection sel in EnumSelections())
				{
					// Returns at the first property and selection column flagged as an error.
					if ((bool)PropSheetInstance.GetPropData(PropData.IsError, uprop.Row, sel.Col))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Populates a MessageSet object with the messages that apply to this object in its current state.
		/// </summary>
		/// <param name="messageSet">Message set object.</param>
		/// <param name="includeCategoryName">
		/// Indicates whether references to this object should use its description within the messages.
		/// Otherwise, a reference is used.
		/// </param>
		public virtual void PopulateMessageSet(UIMessageSet messageSet,bool includeCategoryName,bool errorsOnly = false)
		{
			if (_master.IsAlwaysRequired && SelCount == 0)
			{
				string msg;
				if (includeCategoryName)
				{
					string desc;
					// Merged categories are named as "Parent [Child]" so the user can find them.
					if (JoinBehavior == JoinBehavior.Merge && JoinedToCat != null)
					{
						desc = JoinedToCat.Description + " [" + Description + "]";
					}
					else
					{
						desc = Description;
					}
					msg = string.Format(StringCache.GetString("RUL_MSG_REQ01"),desc);
				}
				else
				{
					msg = StringCache.GetString("RUL_MSG_REQ02");
				}
				messageSet.Add(UIMessageType.Require,msg,(UIMessageItem)null,false,null,null);
			}

			if (IsConfigurable)
			{
				// the category has one or more selections that have compatibility related issues
				foreach (ConfigurableSelection cs in EnumSelections().Cast<ConfigurableSelection>())
				{
					if (cs.HasChildConfigError)
					{
						cs.GetChildConfigErrorMessage(messageSet);
						cs.GetConstraintErrorMessage(messageSet);
					}
				}
			}

			foreach (UserRuleOption opt in EnumRuleOptions())
			{
				messageSet.Add(UIMessageType.Error,opt.GetErrorByRules(),opt);
				// Exclusion and requirement messages are always added for offending selections.
				// With errorsOnly they are limited to excluded-but-selected or required-but-empty
				// options.
				if (opt.Excluded && (opt.SelCount > 0 || !errorsOnly))
					messageSet.Add(UIMessageType.Exclude,opt.GetExcludedByRules(),opt);
				if (opt.Required && (opt.SelCount == 0 || !errorsOnly))
					messageSet.Add(UIMessageType.Require,opt.GetRequiredByRules(),opt);
			}
		}

		#region Sorting
		public bool IsSorted => (_sortOrder != null && CategorySortOrder.Null != _sortOrder && _sortOrder.HasDefinedSort) || IsSortedOnPropertyByUser;

		/// <summary>
		/// Indicates whether the response (client) sort was initiated by the user
		/// as opposed to the series (design time) sort.
		/// </summary>
		public bool IsSortedOnPropertyByUser => _userSortOrder != null && CategorySortOrder.Null != _userSortOrder;

		/// <summary>
		/// Resolves (read-only) the sort configuration for the category based on calc code.
		/// </summary>
		public CategorySortOrder DefinedSortOrder => _sortOrder;

		/// <summary>
		/// Resolves the sort for the response. When samples are requested it is permitted to call with with pending selections
		/// and prior to that change taking effect in the the prop sheet instance of the series.
		/// </summary>
		public CategorySortOrder ActiveSortOrder
		{
			get
			{
				return IsSortedOnPropertyByUser ? _userSortOrder : _sortOrder;
			}
			// Setting a user sort, or clearing one that was active, refreshes sort data for every
			// candidate option and selection so comparers see current values.
			set
			{
				bool lastWasUserSort = IsSortedOnPropertyByUser;
				_userSortOrder = value;
				if (IsSortedOnPropertyByUser || lastWasUserSort)
				{
					foreach (var optSel in enumCandidateSortOptions())
					{
						if (optSel.IsSelected)
							optSel.Selection.UpdateSortData(true);
						optSel.Option.UpdateSortData(true);
					}
				}
			}
		}

		public bool IsSortRequired()
		{
			CategorySortOrder sortOrder = ActiveSortOrder;
			bool hasSelectionChange = _selectionMgr.HasSelectionChange;
			if (hasSelectionChange)
				_selectionMgr.ClearHasSelectionChange();
			// This needs both selection and option sort data, and then either a changed sort value
			// or a selection change. The selection-change flag is read and cleared even when the
			// sort data is Null.
			return SelectionSortData.Null != sortOrder.GetSelectionSortData()
				   && OptionSortData.Null != sortOrder.GetOptionSortData()
				   && (isSortRequiredImpl(enumCandidateSortOptions())
				       || hasSelectionChange);
		}

        private bool isSortRequiredImpl(IEnumerable<UserSortOption> optSels)
        {
            IPropSheetCalc fps = CompatEngine.Fps;
            bool result = false;
            foreach (UserSortOption optSel in optSels)
            {
                if (optSel.IsSelected)
                {
                    ISelection sel = optSel.Selection;
                    // Every candidate is refreshed; the loop does not stop at the first change, so
                    // all sort data ends up current.
                    result |= sel.SortData.RefreshValues(sel,fps);
                }
                result |= optSel.Option.SortData.RefreshValues(optSel.Option);
            }
            return result;
        }
		#endregion

		internal void AddJoinedCat(UserCategory joinedCat)
		{
			_joinedCats.Add(joinedCat);
		}

		private IReadOnlyList<UserCategory> getJoinedMergeCats()
	    {
		    if (_joinedCats.Count > 0)
		    {
			    // A join owner merges only the leading run of its joined categories whose
			    // behaviour is Merge. The first non-merge category ends the run.
			    return _joinedCats.TakeWhile(x => x.JoinBehavior == JoinBehavior.Merge).ToList();
		    }

		    if (JoinedToCat != null)
		    {
			    // A joined category takes the owner's list starting from itself, skips any entries
			    // before the next Merge entry, and keeps everything after that.
			    return JoinedToCat._joinedCats.SkipWhile(x=>x != this).SkipWhile(x => x.JoinBehavior != JoinBehavior.Merge).ToList();
		    }
		    return _joinedCats;
	    }
		
		private void addRangesForSelection(Selection sel)
		{
			if (!HasDynamicMinMaxRange)
				return;

			foreach (NumericRangeKeyPair<double> pair in _categoryOptionInfo
				.EnumDynamicRanges()
				.Where(x => x.Range.HasPropertyLookup
				            && string.Equals(x.Key.CatId, sel.Category.Id)
				            && (string.Equals(x.Key.OptionId, sel.Option.Id)
				                || string.IsNullOrEmpty(x.Key.OptionId))))
			{
				// Each selection gets its own copy of the range template, keyed by model,
				// category, option, instance and property, so edits stay per selection. A template
				// with an empty OptionId applies to every option.
				RangeKey key = new RangeKey(pair.Key.ModelId, Id, sel.Option.Id, sel.InstanceId, pair.Key.PropId);
				if (!_dynamicRanges.ContainsKey(key))
				{
					NumericRange<double> range = pair.Range.Copy();
					_dynamicRanges.Add(key, new NumericRangeKeyPair<double>(key, range));
				}
			}
		}
		
		private void removeRangesForSelection(ISelection sel)
		{
			if (!HasActiveDynamicMinMaxRange)
				return;

			foreach (NumericRangeKeyPair<double> pair in _categoryOptionInfo.EnumDynamicRanges()
				.Where(x => x.Range.HasPropertyLookup
				            && string.Equals(x.Key.CatId, sel.Category.Id)
				            && (string.Equals(x.Key.OptionId, sel.Option.Id)
				                || string.IsNullOrEmpty(x.Key.OptionId))))
			{
				RangeKey key = new RangeKey(pair.Key.ModelId, Id, sel.Option.Id, sel.InstanceId, pair.Key.PropId);
				// Removes the same keys addRangesForSelection created for this selection.
				_dynamicRanges.Remove(key);
			}
		}

		internal NumericRange<double> GetRange(int r,string optionId)
		{
			return getRangeImpl(GetProperty(r),optionId,null);
		}

		public NumericRange<double> GetRange(string propertyId,string optionId)
		{
			return getRangeImpl(GetProperty(propertyId),optionId,null);
		}

		public NumericRange<double> GetRange(int r,Selection sel = null)
		{
			return getRangeImpl(GetProperty(r),sel?.Option.Id,sel?.InstanceId);
		}

		public NumericRange<double> GetRange(string propertyId,Selection sel = null)
		{
			return getRangeImpl(GetProperty(propertyId),sel?.Option.Id,sel?.InstanceId);
		}

		/// <summary>
		/// Gets the range for the specified property in context of the given selection.
		/// </summary>
		/// <param name="property">The property for which the range is requested.</param>
		/// <param name="sel">The Selection that is in context.</param>
		/// <returns>The range for the property. The minimum and maximum values of the range will be null if no constraints exist for the property.</returns>
		public NumericRange<double> GetRange(UserProperty property,Selection sel = null)
		{
			return getRangeImpl(property,sel?.Option.Id,sel?.InstanceId);
		}

		public bool UpdateRangeConstraints(NumericRange<double> range,Selection sel = null)
		{
			return CompatEngine.UpdateRangeConstraints(this, range, sel);
		}

		private bool tryGetDynamicRange(string catId, string optionId, int? selectionInstanceId,
			string propId, bool resolveAssignLevelM, out NumericRange<double> result)
		{
			RangeKey key = new RangeKey(resolveAssignLevelM ? Model.ModelId : null, catId, optionId, selectionInstanceId, propId);
			bool found = _dynamicRanges.TryGetValue(key,out NumericRangeKeyPair<double> val);
			result = found ? val.Range : null;
			return found;
		}

		/// <summary>
		/// Lookup order runs from the per-selection dynamic range at model level, to the same range
		/// without a model, then the M, S and C ranges. Unconstrained is returned only when none
		/// exist. A null property returns null.
		/// </summary>
		private NumericRange<double> getRangeImpl(UserProperty prop, string optionId, int? selectionInstanceId)
		{
			if (prop == null)
				return null;
			if (tryGetDynamicRange(Id,optionId,selectionInstanceId,prop.Id,true,out NumericRange<double> result))
				return result;
			if (tryGetDynamicRange(Id,optionId,selectionInstanceId,prop.Id,false,out result))
				return result;
			if (_categoryOptionInfo.TryGetRangeM(Id,prop.Id,optionId, out result))
				return result;
			if (_categoryOptionInfo.TryGetRangeS(Id,prop.Id,optionId, out result))
				return result;
			if (_categoryOptionInfo.TryGetRangeC(Id,prop.Id, out result))
				return result;
			return NumericRange<double>.Unconstrained;
		}

		private class PropRefRange
		{
			public int TopRow { get; set; }
			public int BottomRow { get; set; }
		}
	}
}
