/*
 * Pages rows of a configurable entity from the web integrator into the picker. Rows are fetched in
 * buckets of PrefetchPageCount pages, and each bucket is one query that resumes from the previous
 * bucket's paging token. Loaded buckets are kept in _cache by bucket number. A page request maps
 * the page index to a bucket and a segment inside it, narrows that bucket's DataView to the
 * segment and formats each row for the client. Buckets must load in ascending order, and the total
 * record count stays -1 until a bucket reports that no more data exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Renlerio.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.Query;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Picker
{
    public sealed class ConfigPickerCache : PickerCacheBase
    {
        /// <summary>
        /// Takes Source and the integrator from the earlier state when its parameters are
        /// ConfigPickerParameters. Otherwise, or when that integrator is null, the integrator comes
        /// from WebIntegratorProxyFactory, cast to WebIntegratorBase.
        /// </summary>
        public ConfigPickerCache(PickerCacheState preservedState, PickerCacheState originalState)
            : base(preservedState)
        {
            var configPickerParams = originalState?.PickerParameters as ConfigPickerParameters;
            if (configPickerParams != null)
            {
                Source = configPickerParams.Source;
                _webIntegrator = configPickerParams.WebIntegrator;
            }
            if (_webIntegrator == null)
                _webIntegrator = (WebIntegratorBase)WebIntegratorProxyFactory.GetIntegrator();
        }

        private readonly WebIntegratorBase _webIntegrator;
        private bool _disposed;

        /// <summary>
        /// Read once at construction; used both to format row values and to parse filters for
        /// queries.
        /// </summary>
        private readonly TimeZoneInfo _userTimeZoneInfo = UserState.Get(true).TimeZone;
        /// <summary>
        /// Bucket number to loaded bucket; getBucket, ReInit and UpdateState use it under a lock on
        /// the dictionary itself.
        /// </summary>
        private readonly Dictionary<int, ConfigPickerBucketData> _cache = new Dictionary<int, ConfigPickerBucketData>();
        /// <summary>
        /// Highest bucket number loaded so far, or -1 while nothing is cached; MaxKnownPageIndex
        /// returns -1 in that case.
        /// </summary>
        private int _maxBucketKey = -1;

        /// <summary>
        /// Only the first call after construction or a reset does any work; later calls return true
        /// unchanged. A null or empty source keeps the current Source, and the new parameters may
        /// still replace an empty Source with the first available entity. Returns false, leaving
        /// Initialized unset, when the parameters are not valid.
        /// </summary>
        public override bool Init(string source, PickerConfigSettings settings, IDictionary<string, string> args)
        {
            if (!Initialized)
            {
                if (!string.IsNullOrEmpty(source))
                    Source = source;
                var configPickerParams = new ConfigPickerParameters(_webIntegrator, Source, args);
                if (!configPickerParams.IsValid)
                    return false;

                Source = configPickerParams.Source;
                State = new PickerCacheState(configPickerParams, settings);
                Initialized = true;
            }

            return true;
        }

        /// <summary>
        /// Clears the known total and the highest bucket key so that paging starts over. The _cache
        /// dictionary is cleared as well.
        /// </summary>
        public bool ReInit(string source, PickerConfigSettings settings)
        {
            Initialized = false;
            TotalRecordCount = -1;
            lock (_cache)
            {
                _cache.Clear();
                _maxBucketKey = -1;
            }

            // Reuses the args of the existing State, so ReInit needs an earlier Init that set
            // State. Init rebuilds State here because Initialized was cleared above.
            return Init(source, settings, State.PickerParameters.Args);
        }

        public override void UpdateState(string[] activeFilters, string quickFilter, PickerSort[] newSort, bool exactMatch, bool forceRequery)
        {
            System.Diagnostics.Debug.Assert(State != null, "PickerCacheState is NULL.");

            // Does nothing unless the cache is uninitialized or forceRequery is set. In that case
            // the cached buckets are dropped, so the next page request queries again with the new
            // sort and filters.
            if (!Initialized || forceRequery)
            {
                lock (_cache)
                {
                    _cache.Clear();
                    _maxBucketKey = -1;
                }

                if (newSort != null)
                {
                    State.ResetSort(newSort);
                }

                if (quickFilter != null)
                {
                    State.QuickFilterItem = quickFilter;
                    if (activeFilters == null || activeFilters.Length == 0)
                    {
                        //clear all active filters
                        foreach (var c in State.Columns.EnumColumns())
                            c.DisplaySettings.ColumnFilter = null;
                    }
                    else
                    {
                        // Filters are matched to columns by position. activeFilters[i] goes to
                        // State.Columns[i], and columns beyond the array's length keep their
                        // earlier filter.
                        for (var i = 0; i < activeFilters.Length; i++)
                            State.Columns[i].DisplaySettings.ColumnFilter = activeFilters[i];
                    }
                    // The total is reset only when a quick filter is supplied; a requery that
                    // changes only the sort keeps the earlier count.
                    TotalRecordCount = -1;
                }

                State.ActiveFilterExactMatch = exactMatch;
                Initialized = true;
            }
        }

        public string Source { get; private set; }

        //without a known total record count (and thus, total page count), if the client performs a query
        //against an index beyond our max -- we assume that we need to find out how many records exist,
        //so we'll set the max index to 1 page past the contiguous pages we already know about,
        //which stimulates a call to GetRowsForClient() for the next page, which increases the max index...
        //this process continues until we are on the last page of data.
        public override int MaxKnownPageIndex
        {
            // With no known total, the result is the first page of the last cached bucket plus
            // either a full bucket of pages, which reaches one page into the next bucket, or that
            // bucket's last segment. Example with PrefetchPageCount 8 and PageSize 50: bucket 2
            // starts at page 16. With more data pending the result is 24. A final bucket of 120
            // rows has segments 0 to 2, giving 18. An empty final bucket has no segments and gives
            // its first page minus one.
            get
            {
                if (-1 == _maxBucketKey)
                    return -1;
                int pageIndex;
                if (-1 == TotalRecordCount)
                {
                    var lastBucket = getBucket(_maxBucketKey);
                    var firstPageInBucket = getFirstPageForBucketKey(_maxBucketKey, State.PrefetchPageCount);
                    pageIndex = firstPageInBucket + (lastBucket.MoreDataExists ? State.PrefetchPageCount : lastBucket.SegmentCount(PageSize) - 1);
                }
                else
                {
                    pageIndex = (TotalPageCount - 1);
                }
                return pageIndex;
            }
        }

        /// <summary>
        /// Returns null for page -1. Otherwise it loads or reuses the page's bucket, narrows it to
        /// the page, and builds one client row per visible row, using the key column's text as both
        /// ids.
        /// </summary>
        public override PickerClientRow[] GetRowsForClient(int pageIndex)
        {
            if (pageIndex == -1)
                return null;

            // Example with PrefetchPageCount 8: page 19 lies in bucket 2 (19 / 8) as segment 3 (19
            // % 8).
            var bucketKey = getBucketKey(pageIndex, State.PrefetchPageCount);
            var bucket = getBucket(bucketKey);
            // This changes the filter of the cached bucket's shared view, so the row loop below
            // reads whatever segment was filtered last.
            bucket.FilterToSegment(getBucketSegmentForPageIndex(pageIndex, State.PrefetchPageCount), PageSize);

            var results = new List<PickerClientRow>(PageSize);
            for (var row = 0; row < bucket.SegmentSize; row++)
            {
                var rowId = bucket.GetRowKey(row);
                var clientRow = new PickerClientRow
                {
                    Id = rowId,
                    UniqueId = rowId,
                    Data = new string[Columns.Count]
                };

                // Values are placed by FinalSortOrder rather than by loop position, so the
                // ordering only fixes the order in which slots are filled.
                var orderedCols = Columns.EnumColumns().OrderBy(c => c.FinalSortOrder);
                foreach (var col in orderedCols)
                {
                    var colDisplaySettings = col.DisplaySettings;
                    var value = bucket[row, colDisplaySettings.ColumnIndex] ?? string.Empty;
                    var colStringVal = PickerCacheUtil.FormatListColumn(col, value, State, _userTimeZoneInfo);
                    // Slots whose formatted text is null or empty stay null in Data.
                    if (!string.IsNullOrEmpty(colStringVal))
                        clientRow.Data[col.FinalSortOrder] = colStringVal;
                }
                results.Add(clientRow);
            }

            // Loads the bucket of page pageIndex + 3 when this bucket has more data and no later
            // bucket is cached. Example with PrefetchPageCount 8: page 6 looks at page 9 in bucket
            // 1 and loads it. Page 10 looks at page 13, still bucket 1, so getBucket only returns
            // the cached bucket. Page 5 fails the last test because 8 > 8 is false.
            if (bucket.MoreDataExists && _maxBucketKey <= bucketKey && pageIndex + 3 > State.PrefetchPageCount)
            {
                //prefetch the next bucket of data...
                getBucket(getBucketKey(pageIndex + 3, State.PrefetchPageCount));
            }

            return results.ToArray();
        }

        /// <summary>
        /// Narrows the page's bucket the same way as GetRowsForClient and returns the row count of
        /// that page. This may load the bucket, and it leaves the view filtered to this page.
        /// </summary>
        public override int GetRowCount(int pageIndex)
        {
            var bucketKey = getBucketKey(pageIndex, State.PrefetchPageCount);
            var bucket = getBucket(bucketKey);
            bucket.FilterToSegment(getBucketSegmentForPageIndex(pageIndex, State.PrefetchPageCount), PageSize);

            return bucket.SegmentSize;
        }

        public override string InitialValue => "";

        /// <summary>
        /// Ignores pageRows and always returns one category in solo selection mode.
        /// </summary>
        public override PickerClientCategory[] GetCategoriesForClient(IEnumerable<PickerClientRow> pageRows)
        {
            var category = new PickerClientCategory
            {
                Index = 0,
                Id = null,
                SelMode = "solo",
                OptionsPresent = true
            };

            return new[] { category };
        }

        #region bucketing classes

        /// <summary>
        /// Holds the rows of one query response, with a 1-based RowIndex column at ordinal 0. One
        /// page-sized segment at a time is exposed through a read-only DataView whose RowFilter
        /// selects a RowIndex range.
        /// </summary>
        private class ConfigPickerBucketData
        {
            /// <summary>
            /// Shared instance with no data, no paging token and MoreDataExists false; getBucket
            /// caches it when a load returns null or no rows.
            /// </summary>
            public static ConfigPickerBucketData Empty { get; } = new ConfigPickerBucketData();

            private ConfigPickerBucketData()
            {
                _data = null;
                _view = null;
                _moreDataExists = false;
                _keyColumnIndex = -1;
                _isEmpty = true;
            }

            public ConfigPickerBucketData(SimpleQueryResponse response, string keyColumnName)
            {
                if (response == null) throw new ArgumentException(@"The response argument cannot be null.", nameof(response));

                _data = response.Data;
                _moreDataExists = response.MoreDataExists;
                PagingToken = response.PagingToken;

                if (hasData)
                {
                    _view = new DataView(_data)
                    {
                        AllowDelete = false,
                        AllowNew = false,
                        AllowEdit = false
                    };
                    // The ordinal is read after RowIndex was inserted at 0, so the fallback
                    // ordinal 1 is the first column the query returned.
                    _keyColumnIndex = !string.IsNullOrEmpty(keyColumnName) && _data.Columns.Contains(keyColumnName)
                        ? _data.Columns[keyColumnName].Ordinal
                        : 1;
                }
                else
                {
                    _view = null;
                    _keyColumnIndex = -1;
                }
            }

            private readonly DataTable _data;
            private readonly DataView _view;

            public object PagingToken { get; }

            private readonly int _keyColumnIndex;
            private readonly bool _moreDataExists;
            private readonly bool _isEmpty;

            /// <summary>
            /// Reads the RowIndex of the table's first row from _data, so the view's current filter
            /// does not change it.
            /// </summary>
            private int getFirstRowIndex()
            {
                return hasData ? Convert.ToInt32(_data.Rows[0][0]) : -1;
            }

            private bool hasData
            {
                get { return !_isEmpty && _data != null && _data.Rows.Count > 0; }
            }

            /// <summary>
            /// Example with PageSize 50 for bucket 2 of 8-page buckets: RowIndex starts at 801, so
            /// segment 3 keeps rows 951 through 1000. The segment index goes through
            /// MiscUtil.ToRange with bounds 0 and the last segment. With no data the call does
            /// nothing.
            /// </summary>
            public void FilterToSegment(int segmentIndex, int pageSize)
            {
                if (!hasData)
                    return;
                segmentIndex = MiscUtil.ToRange(segmentIndex, 0, calcMaxSegment(pageSize));

                var firstRow = getFirstRowIndex();
                var begin = firstRow + (segmentIndex * pageSize);
                var end = firstRow + ((segmentIndex + 1) * pageSize) - 1;
                _view.RowFilter = $@"RowIndex >= {begin} AND RowIndex <= {end}";
            }

            /// <summary>
            /// Last segment index from the bucket's full row count: 400 rows at page size 50 give
            /// 7, and 120 rows give 2.
            /// </summary>
            private int calcMaxSegment(int pageSize)
            {
                return (TotalRecordCount - 1) / pageSize;
            }

            /// <summary>
            /// row counts within the current segment filter; col is a table ordinal, where RowIndex
            /// is 0.
            /// </summary>
            public object this[int row, int col]
            {
                get { return hasData ? _view[row][col] : null; }
            }

            public int SegmentCount(int pageSize)
            {
                return hasData ? calcMaxSegment(pageSize) + 1 : 0;
            }

            public bool MoreDataExists => _moreDataExists;

            /// <summary>
            /// Counts every row the query returned, not only those of the current segment.
            /// </summary>
            public int TotalRecordCount => hasData ? _data.Rows.Count : 0;

            public int SegmentSize => hasData ? _view.Count : 0;

            /// <summary>
            /// rowId is a position in the filtered view. Returns null when the bucket has no data.
            /// </summary>
            public string GetRowKey(int rowId)
            {
                string key = null;
                if (hasData)
                {
                    var temp = _view[rowId][_keyColumnIndex];
                    if (temp != null) key = temp.ToString();
                }
                return key;
            }
        }

        #endregion

        /// <summary>
        /// Sets _disposed before clearing, so a repeated call skips the clearing, and any exception
        /// from it is swallowed. base.Dispose runs on every call. The integrator is not disposed
        /// here; DisposeIntegrator does that.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                try
                {
                    _disposed = true;
                    _cache.Clear();
                    Initialized = false;
                }
                catch (Exception)
                {
                }
            }
            base.Dispose(disposing);
        }

        #region IPickerDataSource Members
        public void DisposeIntegrator()
        {
            _webIntegrator?.Dispose();
        }
        #endregion

        #region enumeration



        /// <summary>
        /// Loads a bucket on its first use and caches the result, an Empty bucket included, so an
        /// empty load is not repeated until the cache is cleared. The first bucket without more
        /// data fixes the total. With PageSize 50 and PrefetchPageCount 8, bucket 2 holding 120
        /// rows gives 50 * 16 + 120 = 920.
        /// </summary>
        private ConfigPickerBucketData getBucket(int bucketKey)
        {
            ConfigPickerBucketData bucket;
            lock (_cache)
            {
                if (!_cache.TryGetValue(bucketKey, out bucket))
                {
                    // The query runs inside the lock, so concurrent callers wait for it, and the
                    // read of the previous bucket in getPagingToken also happens under this lock.
                    bucket = loadBucket(bucketKey);
                    if (bucket == null || bucket.TotalRecordCount == 0)
                        bucket = ConfigPickerBucketData.Empty;

                    if (-1 == TotalRecordCount && !bucket.MoreDataExists)
                        TotalRecordCount = (PageSize * getFirstPageForBucketKey(bucketKey, State.PrefetchPageCount)) + bucket.TotalRecordCount;
                    if (bucketKey > _maxBucketKey)
                        _maxBucketKey = bucketKey;
                    _cache.Add(bucketKey, bucket);
                }
            }
            return bucket;
        }

        private static int getFirstPageForBucketKey(int bucketKey, int bucketSize)
        {
            return (bucketKey * bucketSize);
        }

        /// <summary>
        /// Requests a whole bucket in one query of PageSize * PrefetchPageCount rows, for example
        /// 50 * 8 = 400. The query uses page number bucketKey + 1, the current sort, the filter
        /// parsed from State and the previous bucket's paging token. A null response yields null,
        /// which getBucket replaces with Empty.
        /// </summary>
        private ConfigPickerBucketData loadBucket(int bucketKey)
        {
            var pageSize = PageSize * State.PrefetchPageCount;
            var page = bucketKey + 1;
            object pagingToken = getPagingToken(bucketKey);
            var source = State.PickerParameters.Source;

            var ordering = getOrdering();

            var config = (ConfigPickerParameters)State.PickerParameters;
            var columns = config.ColumnInformation.Select(c => new Column(c.Name, PickerUtil.GetColumnBaseValueType(c), c.IsTimeZoneIndependent)).ToList();

            var parseData = new PickerFilterParseData();
            parseData.Init(State);
            var filterParser = new PickerFilterParser(parseData, _userTimeZoneInfo);
            var filter = filterParser.Parse();

            var query = new SimpleQuery(source, columns, filter, ordering, page, pageSize, pagingToken);
            var queryResponse = config.ConfigPickerProxy.RetrieveConfigurableEntityRows(query);

            if (queryResponse == null)
                return null;

            insertRowIndexColumn(bucketKey, queryResponse);

            return new ConfigPickerBucketData(queryResponse, config.KeyColumnName);
        }

        /// <summary>
        /// Skips sort entries whose column index falls outside the parameters' column list, so an
        /// empty State.Sort, or one with only such indexes, sends no ordering.
        /// </summary>
        private IEnumerable<Order> getOrdering()
        {
            var sortDescending = Order.OrderDirection.Descending;
            var sortAscending = Order.OrderDirection.Ascending;
            var sortDescendingPicker = PickerSort.SortOrder.Descending;
            var sortOrder = new List<Order>();

            foreach (var colSort in State.Sort)
            {
                var dir = colSort.Order == sortDescendingPicker ? sortDescending : sortAscending;
                string columnName = null;
                var index = colSort.ColumnIndex;
                if (index >= 0 && index < State.PickerParameters.ColumnCount)
                    columnName = State.PickerParameters.ColumnInformation[index].Name;

                if (columnName == null)
                    continue;

                sortOrder.Add(new Order(columnName, dir));
            }
            return sortOrder;
        }

        /// <summary>
        /// Mutates the response table by numbering its rows across all buckets. Bucket 2 with
        /// PageSize 50 and PrefetchPageCount 8 starts at 16 * 50 + 1 = 801. FilterToSegment selects
        /// pages by these numbers.
        /// </summary>
        private void insertRowIndexColumn(int bucketKey, SimpleQueryResponse response)
        {
            var rowIndexCol = response.Data.Columns.Add("RowIndex", typeof(int));
            rowIndexCol.SetOrdinal(0);
            var firstPage = getFirstPageForBucketKey(bucketKey, State.PrefetchPageCount);
            var firstRowIndex = (firstPage * PageSize) + 1;
            for (var i = 0; i < response.Data.Rows.Count; i++)
            {
                response.Data.Rows[i][0] = firstRowIndex;
                firstRowIndex++;
            }
        }

        /// <summary>
        /// Bucket 0 starts without a token. Any other bucket needs its predecessor in _cache and
        /// throws ArgumentException otherwise, which is why buckets load in order. A predecessor
        /// cached as Empty supplies a null token.
        /// </summary>
        private object getPagingToken(int bucketKey)
        {
            object pagingToken = null;
            if (bucketKey > 0)
            {
                ConfigPickerBucketData prevBlock;
                //shouldn't happen ever in this situation (?)
                if (!_cache.TryGetValue(bucketKey - 1, out prevBlock))
                {
                    throw new ArgumentException($@"ConfigPicker cache object not found. Could not find cache item with key {(bucketKey - 1)}.");
                }

                pagingToken = prevBlock.PagingToken;
            }

            return pagingToken;
        }

        /// <summary>
        /// The asserted range of 4 to 10 matches the prefetch bounds passed in when the config is
        /// read.
        /// </summary>
        private static int getBucketKey(int pageIndex, int bucketSize)
        {
            System.Diagnostics.Debug.Assert(bucketSize >= 4 && bucketSize <= 10, @"BucketSize is out of range (" + bucketSize + @")");
            return pageIndex / bucketSize;
        }

        private static int getBucketSegmentForPageIndex(int pageIndex, int bucketSize)
        {
            return pageIndex % bucketSize;
        }

        #endregion
    }
}
