/*
 * Serves option picker pages to the client from rows fetched in buckets, each bucket covering
 * PrefetchPageCount pages of PageSize rows. Init parses the picker parameters, sends this
 * session's excluded option ids to CP_PopulateExcludedOptions, and builds the popup query.
 * UpdateState rebuilds that query with sort and filters and drops every cached bucket. A page
 * request maps the page index to a bucket key and segment, loads a missing bucket under a lock on
 * the cache, and narrows that bucket's shared DataView to the page's rows. Each bucket fetches one
 * row past its range to tell whether more data follows, and the first bucket found to end the data
 * fixes TotalRecordCount.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.RegexLib.WebConfig;
using Microsoft.Data.SqlClient;

namespace Renlerio.MPC.Common.Picker
{
    /// <summary>
    /// Keeps one loaded bucket per bucket key; a bucket stays cached until UpdateState or Dispose
    /// clears the cache.
    /// </summary>
    public sealed class OptionPickerCache : PickerCacheBase
    {
        #region -- State --
        private bool _disposed;
        /// <summary>
        /// Query used by every bucket load; getFullPopupQuerySql leaves it null when the runtime
        /// filter yields no query parts, and buckets then load empty.
        /// </summary>
        private string _fullSql;
        #endregion
        #region -- Data Members --
        /// <summary>
        /// Buckets by key (pageIndex / PrefetchPageCount); getBucket and UpdateState access it
        /// under a lock on the dictionary itself.
        /// </summary>
        private readonly Dictionary<int, OptionPickerBucketData> _cache = new Dictionary<int, OptionPickerBucketData>();
        /// <summary>
        /// Highest bucket key loaded so far, or -1 when none has been loaded; MaxKnownPageIndex
        /// reads it and UpdateState resets it.
        /// </summary>
        private int _maxBucketKey = -1;
        #endregion

        public OptionPickerCache(PickerCacheState state) : base(state) { }
        protected override void Dispose(bool disposing)
        {
            if (_disposed == false)
            {
                try
                {
                    // The flag is set before clearing, so if the cleanup throws, the exception is
                    // swallowed and a later Dispose call does not retry it.
                    _disposed = true;
                    _cache.Clear();
                    Initialized = false;
                }
                catch (Exception)
                {
                    // nop -- We're just cleaning up state . . .
                }
            }
            // The base class is disposed on every call, including repeat calls made after
            // _disposed is set.
            base.Dispose(disposing);
        }
        #region -- Initialization / Lifecycle Management --
        /// <summary>
        /// Does its work only while Initialized is false. It returns false only when the parameters
        /// built from source and args are invalid, and returns true when already initialized.
        /// </summary>
        public override bool Init(string source, PickerConfigSettings settings, System.Collections.Generic.IDictionary<string, string> args)
        {
            if (!Initialized)
            {
                var optionParams = new OptionPickerParameters(source, args);

                if (optionParams.IsValid == false)
                    return false;

                State = new PickerCacheState(optionParams, settings);
                // Excluded options are sent before the query is built and are keyed by the current
                // HTTP session id, the same id that Load passes to the filter command.
                initSession(State, System.Web.HttpContext.Current.Session.SessionID);
                _fullSql = getFullPopupQuerySql();
                Initialized = true;
            }
            return true;
        }
        /// <summary>
        /// Does nothing when already initialized unless forceReInit is true. Column filters are
        /// replaced only when quickFilter is non-null; exactMatch is applied on every run.
        /// </summary>
        public override void UpdateState(string[] activeFilters, string quickFilter, PickerSort[] newSort, bool exactMatch, bool forceReInit)
        {
            System.Diagnostics.Debug.Assert(this.State != null, "PickerCacheState is NULL.");
            if (!Initialized | forceReInit)
            {
                if (newSort != null)
                    State.ResetSort(newSort);

                if (quickFilter != null)
                {
                    State.QuickFilterItem = quickFilter;

                    if (activeFilters == null || activeFilters.Length == 0)
                    {
                        foreach (var c in State.Columns.EnumColumns())
                            c.DisplaySettings.ColumnFilter = null;
                    }
                    else
                    {
                        // Filters are matched to columns by position, so activeFilters must not be
                        // longer than State.Columns.
                        for (var i = 0; i < activeFilters.Length; i++)
                            State.Columns[i].DisplaySettings.ColumnFilter = activeFilters[i];
                    }
                    // A new quick filter changes the result set, so the known total is reset to
                    // unknown.
                    TotalRecordCount = -1;
                }
                State.ActiveFilterExactMatch = exactMatch;
                // The query is rebuilt, so the buckets loaded with the old one are dropped.
                lock (_cache)
                {
                    _cache.Clear();
                    _maxBucketKey = -1;
                }
                // Unlike Init, this builds the query with the runtime filter injected into each
                // query part.
                _fullSql = getFullPopupQuerySqlFiltered();
                Initialized = true;
            }
        }
        #endregion
        #region -- Public Properties --
        private OptionPickerParameters parameters { get { return (OptionPickerParameters)State.PickerParameters; } }
        #endregion
        #region -- Querying/Querying --
        /// <summary>
        /// Returns -1 until a bucket is loaded. While the total is unknown, it comes from the
        /// highest bucket: with PrefetchPageCount 5 and bucket key 2, the first page is 10. If more
        /// data exists the result is 15, one page past the bucket, which leads the client to ask
        /// for it. If the bucket holds 23 rows at PageSize 10, it has 3 segments and the result is
        /// 12.
        /// </summary>
        public override int MaxKnownPageIndex
        {
            get
            {
                if (-1 == _maxBucketKey)
                    return -1;

                int maxPageIndex;
                if (-1 == TotalRecordCount)
                {
                    OptionPickerBucketData bucket = getBucket(_maxBucketKey);
                    var firstPageForBucket = getFirstPageForBucketKey(_maxBucketKey, State.PrefetchPageCount);
                    maxPageIndex = (firstPageForBucket + (bucket.MoreDataExists ? State.PrefetchPageCount : bucket.SegmentCount(this.PageSize) - 1));
                }
                else
                    maxPageIndex = TotalPageCount - 1;

                return maxPageIndex;
            }
        }
        /// <summary>
        /// Returns null for page -1. Otherwise it loads the page's bucket, builds one client row
        /// per option with formatted column values, moves excluded options down for the bottom
        /// positions, and may load the next bucket before returning.
        /// </summary>
        public override PickerClientRow[] GetRowsForClient(int pageIndex)
        {
            if (pageIndex == -1) return null;

            int pageSize = this.PageSize;
            int bucketKey = getBucketKey(pageIndex, State.PrefetchPageCount);
            OptionPickerBucketData bucketData = getBucket(bucketKey);
            int batchCount;
            // For BottomOfAll the whole bucket is read unfiltered, so excluded options can be
            // sorted down across the bucket before the page window is cut out.
            if (State.ExcludedOptionsPosition == IncompatibleOptionPickerPosition.BottomOfAll)
            {
                // For bottom of all, we want the entire data set
                pageSize = bucketData.TotalRecordCount;
                batchCount = pageSize;
            }
            else
            {
                // This sets the shared view's row filter, and the indexer reads rows relative to
                // it, so a later FilterToSegment on the same bucket changes what these row indexes
                // mean.
                bucketData.FilterToSegment(getBucketSegmentForPageIndex(pageIndex, State.PrefetchPageCount), pageSize);
                batchCount = bucketData.SegmentSize;

            }

            var engine = UserState.Util.GetEngineDirect(null);
            var catOptInfo = engine.CategoryOptionInfo;

            var rows = new List<PickerClientRow>(pageSize);
            for (var i = 0; i < batchCount; i++)
            {
                // With BottomOfAll the id is read from the unfiltered ResultSet, matching
                // batchCount set to the bucket's full row count.
                var optCid = bucketData.GetClientId(i, State.ExcludedOptionsPosition == IncompatibleOptionPickerPosition.BottomOfAll);
                var option = catOptInfo.GetOptionByClientId(optCid);
                var row = new PickerClientRow
                {
                    RowCount = i,
                    Id = optCid,
                    UniqueId = optCid,
                    CatIdx = bucketData.GetCatClientIndex(i, State.ExcludedOptionsPosition == IncompatibleOptionPickerPosition.BottomOfAll),
                    Data = new string[this.Columns.Count]
                };
                // Get extra option info
                if (option != null)
                {
                    // An option that is not available to select is flagged as excluded and
                    // disabled; it is still allowed only when it has AllowIncompatOption.
                    var excluded = !IsAvailableToSelect(option);
                    row.IsRequired = option.Required;
                    row.IsExcluded = excluded;
                    row.SelectedCount = option.SelCount;
                    row.IsExcludedDisabled = excluded;
                    row.IsExcludedAllowed = excluded && option.AllowIncompatOption;
                }
                // Values are placed at each column's FinalSortOrder, so Data is indexed by display
                // order rather than by result column index.
                var columns = Columns.EnumColumns().OrderBy(c => c.FinalSortOrder);
                foreach (var column in columns)
                {
                    var dispSettings = column.DisplaySettings;
                    // Note: _All_Runtimes_ option values are not returned by CP_GetCategoryOptionData for some reason.
                    //       For this reason, we need to use the '?? string.Empty'
                    var propValue = State.ExcludedOptionsPosition != IncompatibleOptionPickerPosition.BottomOfAll ? bucketData[i, dispSettings.ColumnIndex] ?? string.Empty : bucketData.ResultSet.Rows[i][dispSettings.ColumnIndex];
                    var formatted = PickerCacheUtil.FormatOptionProperty(column, propValue, State);
                    if (string.IsNullOrEmpty(formatted) == false)
                    {
                        row.Data[column.FinalSortOrder] = formatted;
                        // The first non-empty Description value becomes the row's tooltip.
                        if (row.Tooltip == null && column.InternalName == "Description")
                            row.Tooltip = formatted;
                    }
                }
                rows.Add(row);
            }
            // Deal with options "excluded" by the current configuration that aren't at the bottom of the query result.
            // Note that we sort by both excluded status and then row number. This ensures stability in the sorting (otherwise
            // any "excluded" items would be randomly ordered), which is important since we're dealing with batches.
            if (State.ExcludedOptionsPosition == IncompatibleOptionPickerPosition.BottomOfAll || State.ExcludedOptionsPosition == IncompatibleOptionPickerPosition.BottomOfPage)
                rows = rows.OrderBy(o => o.IsExcluded).ThenBy(o => o.RowCount).ToList();

            // Account for the "weirdness" of bottom-of-all and exclusions. For some reason these two settings
            // behave differently and don't follow the pattern set by the other two settings with regard to
            // exclusion. We need to account for this delta here to keep the front-end happy about what we return to it.
            if (State.ExcludedOptionsPosition == IncompatibleOptionPickerPosition.BottomOfAll)
            {
                var newRows = new List<PickerClientRow>(this.PageSize);
                var currentCount = 0; // Necessary since we're doing the paging logic here
                foreach (var r in rows)
                {
                    currentCount++;
                    // The window is 1-based. Segment 2 at PageSize 10 starts with the 21st row. The
                    // window is taken out of the bucket's rows, and the rows are counted from the
                    // start of that bucket.
                    var valueIndex = (getBucketSegmentForPageIndex(pageIndex, State.PrefetchPageCount) * this.PageSize) + 1;

                    if ((valueIndex <= currentCount))
                    {
                        newRows.Add(r);
                    }

                    // Stop if we've reached the end of the current window
                    if (newRows.Count == this.PageSize)
                        break;
                }
                // The bucket-wide list is replaced by the page window, so the result holds at most
                // PageSize rows, and fewer when the bucket ends inside the window.
                rows = newRows;
            }

            // Note: if there's currently more data to retrieve, we actually _adjust_ the bucket we're currently examining.
            // We pretend that the record count for the underlying record set is one more than it currently is. Since the
            // buckets are Count % PageSize == 0 based, the last bucket would be considered "full" because one more of the
            // result records exists in the next result set. We want to get a new bucket, which the UI calls won't change
            // or anything because they constantly ask for "MaxKnownPageIndex", which is now one more than they originally
            // thought. This will appear to the UI as if the pages were added later, even though they weren't, our original 
            // information was just wrong. (This chicanery also works around the (possibly intentional) fact that the PickerCacheBase
            // classes depend on RowCount==0 to determine that the last page has been requested, which means we can't request
            // again for a new bucket unless we pretend like the last bucket wasn't the last bucket.
            if (bucketData.MoreDataExists && _maxBucketKey <= bucketKey && (pageIndex + 3) > State.PrefetchPageCount)
            {
                // Kick off the next round of data loading
                getBucket(getBucketKey(pageIndex + 3, State.PrefetchPageCount)); //-- Download the next bucket of data.
            }
            // The next bucket may already have been loaded here. With PrefetchPageCount 5, a
            // request for page 3 of bucket 0 with more data loads the bucket that holds page 6
            // (key 1). For later pages the lookup of pageIndex + 3 may hit the cache and change
            // nothing.
            return rows.ToArray();
        }
        /// <summary>
        /// Loads the page's bucket if needed and returns the row count of its segment; for example,
        /// 23 rows at PageSize 10 give 3 for segment 2. Like GetRowsForClient, it leaves the
        /// bucket's view filtered to that segment.
        /// </summary>
        public override int GetRowCount(int pageIndex)
        {
            int bucketKey = getBucketKey(pageIndex, State.PrefetchPageCount);
            OptionPickerBucketData bucket = getBucket(bucketKey);
            bucket.FilterToSegment(getBucketSegmentForPageIndex(pageIndex, State.PrefetchPageCount), this.PageSize);
            return bucket.SegmentSize;
        }
        public override string InitialValue { get { return string.Empty; } }
        /// <summary>
        /// The key is the display position of the SalesCode column, or 0 when no column has that
        /// internal name.
        /// </summary>
        public override int KeyColumnIndex
        {
            get
            {
                var q = from x in State.Columns.EnumColumns() where x.InternalName == "SalesCode" select x;
                var salesCodeCol = q.FirstOrDefault();
                return salesCodeCol != null ? salesCodeCol.FinalSortOrder : 0;
            }
        }
        /// <summary>
        /// Category indexes follow the order of parameters.EnumCategories(). OptionsPresent is true
        /// only when some page row carries that index as CatIdx, and a null row list gives false
        /// for every category.
        /// </summary>
        public override PickerClientCategory[] GetCategoriesForClient(IEnumerable<PickerClientRow> pageRows)
        {
            var clientCategories = parameters.EnumCategories().Select((cat, index) => new PickerClientCategory
                {
                    Index = index,
                    Id = cat.ClientId,
                    SelMode = PickerCacheUtil.GetSelectMode(cat),
                    SelOptDispCol = parameters.GetCategoryDisplayFieldIndex(cat),
                    OptionsPresent = pageRows != null && pageRows.Any(r => r.CatIdx == index),
                    DisplayProperties = PickerCacheUtil.GetDisplayProperties(cat, State)
                })
                .ToArray();
            return clientCategories;
        }
        #endregion
        #region -- Data Initialization --
        /// <summary>
        /// Collects the client ids to hand to CP_PopulateExcludedOptions, choosing them by
        /// IncompatibleOptionBehavior. Include sends selected options of non-runtime categories
        /// that are not both multi-option and multi-select. Exclude sends all runtime options and
        /// selected or UI-excluded options elsewhere (only UI-excluded ones in multi-option
        /// multi-select categories). ShowAll sends hidden options, plus selected ones in
        /// single-choice categories.
        /// </summary>
        private static void initSession(PickerCacheState state, string sessionId)
        {
            var excludedOptions = new List<string>();
            var optionParams = (OptionPickerParameters)state.PickerParameters;
            // Categories are walked in ClientId order, which fixes the order in which ids are
            // sent.
            var sortedCategories = optionParams.EnumCategories().OrderBy(c => c.ClientId);

            foreach (var cat in sortedCategories)
            {
                IEnumerable<UserOption> optionList;
                // option contains actually selected value
                // options in another categories have possibility to exclude other
                // dependent categories in incompatible option settings
                if (state.IncompatibleOptionBehavior == IncompatibleOptionPickerBehavior.Include)
                {
                    if (cat.IsRuntimeCategory) continue; // Nothing to do with runtimes

                    if (!cat.IsMultiOption || !cat.IsMultiSelect)
                    {
                        optionList = cat.EnumOptions().Where(option => option.SelCount > 0);
                        excludedOptions.AddRange(optionList.Select(o => o.ClientId));
                    }
                    else
                    {
                        continue; // skip multivalue options
                    }
                }
                else if (state.IncompatibleOptionBehavior == IncompatibleOptionPickerBehavior.Exclude)
                {
                    if (cat.IsRuntimeCategory)
                    {
                        optionList = cat.EnumOptions();
                    }
                    else if (!cat.IsMultiOption || !cat.IsMultiSelect)
                    {
                        optionList = cat.EnumOptions().Where(option => option.SelCount > 0 || option.UIExcluded);
                    }
                    else
                    {
                        optionList = cat.EnumOptions().Where(option => option.UIExcluded);
                    }
                    excludedOptions.AddRange(optionList.Select(o => o.ClientId));
                }
                else // IncompatibleOptionPickerBehavior.ShowAll
                {
                    if (cat.IsRuntimeCategory)
                    {
                        // A runtime category that shows incompatible options contributes nothing;
                        // otherwise all its options are sent.
                        if (cat.ShowIncompatOption)
                            continue;
                        optionList = cat.EnumOptions();
                    }
                    else if (!cat.IsMultiOption || !cat.IsMultiSelect)
                    {
                        // An option counts as hidden when it is UI-excluded and has neither
                        // ShowIncompatOption nor AllowIncompatOption; hidden or selected options
                        // are sent.
                        optionList = from option in cat.EnumOptions()
                                     let ruleOpt = option as UserRuleOption
                                     let rShow = !option.UIExcluded || (option.ShowIncompatOption || option.AllowIncompatOption)
                                     where !rShow || option.SelCount > 0
                                     select option;
                    }
                    else
                    {
                        optionList = from option in cat.EnumOptions()
                                     let ruleOpt = option as UserRuleOption
                                     let rShow = !option.UIExcluded || (option.ShowIncompatOption || option.AllowIncompatOption)
                                     where !rShow
                                     select option;
                    }

                    excludedOptions.AddRange(optionList.Select(o => o.ClientId));
                }
            }
            var excludedOptionList = new DelimitedString(string.Empty);
            var dcmd = new DataCommand("CP_PopulateExcludedOptions", CommandType.StoredProcedure);
            dcmd.AddParameter("@sessionID", DataType.Text, 24).Value = sessionId;
            dcmd.AddParameter("@idList", DataType.Text, 8000);
            dcmd.AddParameter("@continuation", DataType.Int);
            try
            {
                // Populate excluded options
                if (excludedOptions.Count > 0)
                {
                    var init = true;
                    var itemCount = 0;
                    var maxItems = excludedOptions.Count;
                    // Ids are sent in batches of 2000 plus a final partial batch. The first call
                    // passes continuation 0 and later calls pass 1, so 4500 ids produce calls
                    // after 2000, 4000 and 4500 ids with continuation 0, 1, 1.
                    foreach (var option in excludedOptions)
                    {
                        excludedOptionList.Append(option);
                        itemCount++;
                        if (itemCount == maxItems || itemCount % 2000 == 0)
                        {
                            dcmd.Parameters["@idList"].Value = excludedOptionList.ToString();
                            dcmd.Parameters["@continuation"].Value = init ? 0 : 1;
                            Data.Execute(dcmd);
                            excludedOptionList.Clear();
                            init = false;
                        }
                    }
                }
                else
                {
                    // With no ids the procedure is still called once, with a null list and
                    // continuation 0.
                    dcmd.Parameters["@idList"].Value = null;
                    dcmd.Parameters["@continuation"].Value = 0;
                    Data.Execute(dcmd);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the category ids and not rethrown, so Init still builds
                // the query and reports success.
                var cat_list = string.Join(",", optionParams.EnumCategories().Select(cat => cat.Id).ToArray());
                Log.WriteException(ex, "An error occurred while processing the list of excluded options for the Option Picker window (Categories:" + cat_list + ")");
            }
            finally
            {
                dcmd.Dispose();
            }
        }
        /// <summary>
        /// Returns null when the runtime filter produces no query parts. Column indexes outside the
        /// parameters' column range map to a null name for the sort.
        /// </summary>
        private string getFullPopupQuerySql()
        {
            var sqlArray = FilterFormula.GetRuntimeFilterSql(parameters, State.IncompatibleOptionBehavior);
            return sqlArray.Length != 0 ? FilterFormula.PopupQueryBuilder.WrapPopupQueries(sqlArray, State.Sort, colIndex => colIndex < 0 || colIndex >= State.PickerParameters.ColumnCount ? null : State.PickerParameters.ColumnInformation[colIndex].Name) : null;
        }
        /// <summary>
        /// Each query part gets the runtime filter for its position i before the parts are wrapped
        /// with the current sort.
        /// </summary>
        private string getFullPopupQuerySqlFiltered()
        {
            var sqlArray = FilterFormula.GetRuntimeFilterSql(parameters, State.IncompatibleOptionBehavior);
            for (var i = 0; i < sqlArray.Length; i++)
                sqlArray[i] = SqlPickerUtil.InjectRuntimeFilter(sqlArray[i], State, i);
            return FilterFormula.PopupQueryBuilder.WrapPopupQueries(sqlArray, State.Sort, colIndex => State.PickerParameters.ColumnInformation[colIndex].Name);
        }
        #endregion
        #region -- Caching/Buckets --
        /// <summary>
        /// Pages are grouped into buckets of bucketSize pages, so page 13 with size 5 gives key 2.
        /// The debug assertion expects 4 to 10 pages per bucket.
        /// </summary>
        private static int getBucketKey(int pageIndex, int bucketSize)
        {
            System.Diagnostics.Debug.Assert((bucketSize >= 4) && (bucketSize <= 10), "BucketSize is out of range (" + bucketSize + ")");
            var factor = (pageIndex / bucketSize);
            return factor;
        }
        /// <summary>
        /// Key 2 with size 5 starts at page 10.
        /// </summary>
        private static int getFirstPageForBucketKey(int bucketKey, int bucketSize)
        {
            return (bucketKey * bucketSize);
        }
        /// <summary>
        /// Position of the page within its bucket; page 13 with size 5 is segment 3.
        /// </summary>
        private static int getBucketSegmentForPageIndex(int pageIndex, int bucketSize)
        {
            return (pageIndex % bucketSize);
        }
        /// <summary>
        /// Returns the cached bucket, or loads it while holding the cache lock so two callers never
        /// load the same key twice. When a new bucket has no more data, the total follows from the
        /// pages before it: PageSize 10 with bucket 2 of 5 pages and 23 rows gives 10 * 10 + 23 =
        /// 123.
        /// </summary>
        private OptionPickerBucketData getBucket(int bucketKey)
        {
            OptionPickerBucketData result;
            // Lock down while we're potentially
            // attempting to download the data.
            lock (_cache)
            {
                if (!_cache.TryGetValue(bucketKey, out result))
                {
                    result = loadBucket(bucketKey);
                    if ((-1 == TotalRecordCount) && (false == result.MoreDataExists))
                        TotalRecordCount = (PageSize * getFirstPageForBucketKey(bucketKey, State.PrefetchPageCount) + result.TotalRecordCount);
                    if (bucketKey > _maxBucketKey)
                        _maxBucketKey = bucketKey;
                    _cache.Add(bucketKey, result);
                }
            }
            return result;
        }
        /// <summary>
        /// Starts at the bucket's first row (its first page times PageSize). It passes the SQL
        /// parameters of every category extension query that is valid for the picker, has picker
        /// columns and has parameters.
        /// </summary>
        private OptionPickerBucketData loadBucket(int bucketKey)
        {
            var firstPageForBucket = getFirstPageForBucketKey(bucketKey, State.PrefetchPageCount);
            var firstRowIndex = firstPageForBucket * PageSize;
            var c = new List<SqlParameter>();
            foreach (var cat in State.PickerParameters.EnumCategories())
            {
                if (cat.ExtensionQuery != null &&
                    cat.ExtensionQuery.IsValidForPicker &&
                    cat.ExtensionQuery.HasPickerColumns &&
                    cat.ExtensionQuery.HasSqlParameters)
                {
                    c.AddRange(cat.ExtensionQuery.GetSqlParameters());
                }
            }
            var dbData = OptionPickerBucketData.Load(_fullSql, firstRowIndex, PageSize, State.PrefetchPageCount, c.ToArray(), State.Columns);
            return dbData;
        }
        /// <summary>
        /// In a category that is not both multi-option and multi-select, an option is available
        /// only when it is unselected and not a UI-excluded rule option. In multi-option
        /// multi-select categories selection does not matter, and only a UI-excluded rule option is
        /// unavailable.
        /// </summary>
        private static bool IsAvailableToSelect(Renlerio.MPC.Common.UserOption option)
        {
            bool result;
            if (!option.Category.IsMultiOption || !option.Category.IsMultiSelect)
            {
                result = option.SelCount == 0 && !(option is UserRuleOption rule && rule.UIExcluded);
            }
            else
            {
                if (!(option is UserRuleOption rule))
                {
                    result = true;
                }
                else
                {
                    result = !rule.UIExcluded;
                }
            }
            return result;
        }
        #endregion
        #region -- Nested Type(s) --
        /// <summary>
        /// Holds one bucket's rows plus a read-only DataView whose row filter selects the current
        /// page segment.
        /// </summary>
        private sealed class OptionPickerBucketData
        {
            #region -- Data Members --
            public readonly DataTable ResultSet;
            public readonly DataView View;
            private readonly int _optCidColumnIndex;
            private readonly int _catIdxColumnIndex;
            #endregion
            #region -- Construction --
            /// <summary>
            /// Without rows the view is null and both column ordinals are -1, and each accessor
            /// checks hasData first. With rows, the result must contain $ClientID and
            /// $CatClientIndex columns.
            /// </summary>
            private OptionPickerBucketData(DataTable rowData, bool moreDataExists)
            {
                this.ResultSet = rowData;
                this.MoreDataExists = moreDataExists;
                if (hasData)
                {
                    View = new DataView(this.ResultSet)
                    {
                        AllowDelete = false,
                        AllowNew = false,
                        AllowEdit = false
                    };
                    _optCidColumnIndex = this.ResultSet.Columns["$ClientID"].Ordinal;
                    _catIdxColumnIndex = this.ResultSet.Columns["$CatClientIndex"].Ordinal;
                }
                else
                {
                    View = null;
                    _optCidColumnIndex = -1;
                    _catIdxColumnIndex = -1;
                }
            }
            /// <summary>
            /// Requests one row past the bucket to tell whether more data follows. With
            /// firstRowIndex 100, pageSize 10 and pageCount 5, rows 101 to 151 (1-based) are
            /// requested; if 51 come back, the extra row is removed and MoreDataExists is set.
            /// </summary>
            public static OptionPickerBucketData Load(
                string fullSql,
                int firstRowIndex,
                int pageSize,
                int pageCount, SqlParameter[] sqlParameters,
                PickerColumnSet columns)
            {
                if (fullSql == null)
                {
                    // With no query the bucket is empty and reports no more data, so getBucket
                    // fixes the total at once.
                    return new OptionPickerBucketData(null, false);
                }
                var lastRowIndex = firstRowIndex + (pageSize * pageCount);
                using (var dcmd = FilterFormula.GetCategoryFilterCommand(fullSql, firstRowIndex + 1, lastRowIndex + 1, HttpContext.Current.Session.SessionID, sqlParameters))
                {
                    DataTable dt;
                    try
                    {
                        dt = Data.GetDataTable(dcmd);
                        // Property values are resolved inside the try, so a failure there also
                        // discards the fetched rows.
                        resolvePropertyValues(columns, dt);
                    }
                    catch (Exception ex)
                    {
                        Log.WriteException(ex, "An error occurred performing the Option Picker query; unable to retrieve data." + Environment.NewLine + Environment.NewLine + dcmd.CommandText);
                        // After a failure the bucket is empty and reports no more data.
                        dt = new DataTable(); // Empty data is better than nulls.
                    }
                    var r = false;
                    if (pageCount > 0)
                    {
                        var nextBucketFirst = (pageSize * pageCount) + 1;
                        if (dt.Rows.Count == nextBucketFirst)
                        {
                            r = true;
                            dt.Rows.RemoveAt(dt.Rows.Count - 1);
                        }
                    }
                    return new OptionPickerBucketData(dt, r);
                }
            }
            /// <summary>
            /// Each picker column must exist in the result under its InternalName. A cell matching
            /// the RegProperty pattern with a category id other than ALL_CATEGORIES is replaced by
            /// the property value from the user's engine; when the lookup is empty or NotAvailable,
            /// the cell keeps its text.
            /// </summary>
            private static void resolvePropertyValues(PickerColumnSet columns, DataTable dt)
            {
                var engine = Renlerio.MPC.Common.StateManagement.UserState.Util.GetEngineDirect(UserState.Get(true));

                foreach (var column in columns.EnumColumns())
                {
                    var dtColumn = dt.Columns[column.InternalName];
                    // Cleared so the cells of this column can be rewritten below.
                    dtColumn.ReadOnly = false;
                    for (var r = 0; r < dt.Rows.Count; r++)
                    {
                        var value = dt.Rows[r][dtColumn.Ordinal];
                        if (value == DBNull.Value || string.IsNullOrEmpty(value != null ? value.ToString() : null))
                            continue;

                        var p = new RegProperty();
                        var match = p.Match(value.ToString());
                        if (!match.Success)
                        {
                            continue;
                        }
                        string catId = match.Groups["CATID"].Value;
                        string propId = match.Groups["PROPID"].Value;
                        if (string.IsNullOrEmpty(catId) || catId.IsEqualTo("ALL_CATEGORIES"))
                        {
                            continue;
                        }
                        var propVal = PropertyValuesHelper.GetPropertyValue(catId, propId, engine);
                        if (string.IsNullOrEmpty(propVal) || propVal.IsEqualTo(PropSheetCalcError.NotAvailable.ToString()))
                        {
                            continue;
                        }
                        dt.Rows[r][dtColumn.Ordinal] = propVal;
                    }
                }
            }
            #endregion
            #region -- Querying/Querying --
            /// <summary>
            /// Reads the first column of the first row as the bucket's starting row number, which
            /// FilterToSegment offsets against the RowIndex column.
            /// </summary>
            private int getFirstRowIndex()
            {
                return this.hasData ?
                       Convert.ToInt32(this.ResultSet.Rows[0][0]) :
                       -1;
            }
            #endregion
            #region -- Public Properties --
            private bool hasData
            {
                get { return this.ResultSet != null && this.ResultSet.Rows.Count > 0; }
            }
            #endregion
            #region -- Public Methods --
            /// <summary>
            /// The segment is first clamped to the bucket's last segment, so with 23 rows at
            /// pageSize 10 a request for segment 4 shows segment 2. With first row number 101,
            /// segment 2 and pageSize 10, the filter selects RowIndex 121 through 130.
            /// </summary>
            public void FilterToSegment(int segmentIndex, int pageSize)
            {
                if (!hasData) return;

                // Just in case . . .
                segmentIndex = MiscUtil.ToRange(segmentIndex, 0, calcMaxSegment(pageSize));

                var firstRow = getFirstRowIndex();
                var rowIndexBegin = firstRow + (segmentIndex * pageSize);
                var rowIndexEnd = firstRow + ((segmentIndex + 1) * pageSize) - 1;

                View.RowFilter = string.Format("RowIndex >= {0} AND RowIndex <= {1}",
                    rowIndexBegin,
                    rowIndexEnd);
            }
            private int calcMaxSegment(int pageSize)
            {
                // Index of the last segment that holds rows. For example, 50 rows at pageSize 10
                // gives 4 and 55 rows gives 5, so a trailing partial segment still gets an index.
                return ((this.TotalRecordCount - 1) / pageSize);
            }
            /// <summary>
            /// Row indexes are relative to the current segment filter, not to the whole bucket.
            /// </summary>
            public object this[int row, int col]
            {
                get { return hasData ? View[row][col] : null; }
            }
            /// <summary>
            /// Returns calcMaxSegment + 1. A bucket of 50 rows at page size 10 reports 5 segments.
            /// </summary>
            public int SegmentCount(int pageSize) { return hasData ? (this.calcMaxSegment(pageSize) + 1) : 0; }
            /// <summary>
            /// True when the query returned the look-ahead row, which Load then removed.
            /// </summary>
            public bool MoreDataExists { get; private set; }
            /// <summary>
            /// Row count of the whole bucket after the look-ahead row is removed; the segment
            /// filter does not affect it.
            /// </summary>
            public int TotalRecordCount { get { return hasData ? this.ResultSet.Rows.Count : 0; } }
            /// <summary>
            /// Count of rows that pass the current segment filter.
            /// </summary>
            public int SegmentSize { get { return hasData ? View.Count : 0; } }
            /// <summary>
            /// With entireSet, the id is read from the unfiltered ResultSet row instead of the
            /// filtered view row.
            /// </summary>
            public string GetClientId(int rowId, bool entireSet = false)
            {
                if (!hasData) return null;
                return entireSet ? (string)this.ResultSet.Rows[rowId][_optCidColumnIndex] : (string)View[rowId][_optCidColumnIndex];
            }
            /// <summary>
            /// Same row choice as GetClientId, returning -1 for an empty bucket.
            /// </summary>
            public int GetCatClientIndex(int rowId, bool entireSet = false)
            {
                if (!hasData) return -1;
                return entireSet ? (int)this.ResultSet.Rows[rowId][_catIdxColumnIndex] : (int)View[rowId][_catIdxColumnIndex];
            }
            #endregion
        }
        #endregion
    }
}
