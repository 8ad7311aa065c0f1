using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Picker
{
    /// <summary>
    /// Pages model variant rows for the picker pop-up, holding one bucket of PrefetchPageCount
    /// pages per key, each loaded by a single query and plus one extra row to detect more data.
    /// </summary>
    public sealed class ModelVariantPickerCache : PickerCacheBase
    {
        #region Fields
        
        /// <summary>
        /// Keyed by bucket key (page index divided by PrefetchPageCount); access is guarded by
        /// locking this dictionary.
        /// </summary>
        private readonly Dictionary<int, ModelVariantPickerBucketData> _cache = new Dictionary<int, ModelVariantPickerBucketData>();
            
        private readonly System.TimeZoneInfo _userTimeZoneInfo = UserState.Get(true).TimeZone;

        private bool _disposed;
        /// <summary>
        /// Highest bucket key loaded so far, or -1 before any load; MaxKnownPageIndex depends on
        /// it.
        /// </summary>
        private int _maxBucketKey = -1;

        /// <summary>
        /// Built without the active filter at Init and rebuilt with it by UpdateState; every later
        /// bucket load runs this text.
        /// </summary>
        private string _fullSql;
        
        #endregion // Fields

        #region Constructors
        
        public ModelVariantPickerCache(PickerCacheState state)
            : base(state)
        {
        }
        
        #endregion

        #region Overrides
        
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                try
                {
                    // Set before clearing, so a repeated Dispose call skips the body even if the
                    // clear throws.
                    _disposed = true;
                    _cache.Clear();
                    Initialized = false;
                }
                catch (Exception)
                {
                    // Ignore all exceptions. Suspect the state manager has already removed and disposed the object.
                }
            }

            base.Dispose(disposing);
        }

        public override bool Init(string source, PickerConfigSettings settings, IDictionary<string, string> args)
        {
            if (!Initialized)
            {
                var p = new ModelVariantPickerParameters(source, args);
                if (!p.IsValid) return false;

                State = new PickerCacheState(p, settings);

                // The first query ignores column filters; they only apply once UpdateState
                // rebuilds the SQL.
                _fullSql = getFullPopupQuerySql(false);

                Initialized = true;
            }

            return true;
        }

        /// <summary>
        /// Update the filter and/or search conditions, the sort order, and the exact match state.  If forceReInitialize is TRUE, reset the cache (i.e, clear the cache and requery SQL) even if already loaded.
        /// </summary>
        public override void UpdateState(string[] activeFilters, string quickFilter, PickerSort[] newSort, bool exactMatch, bool forceReInit)
        {
            Debug.Assert(State != null, "PickerCacheState is NULL");

            if (!Initialized || forceReInit)
            {
                if (newSort != null)
                {
                    State.ResetSort(newSort);
                }

                if (quickFilter != null)
                {
                    State.QuickFilterItem = quickFilter;

                    // With no active filters every column filter is cleared; otherwise filters are
                    // matched to columns by position.
                    if (activeFilters == null || activeFilters.Length == 0)
                    {
                        foreach (var c in State.Columns.EnumColumns())
                        {
                            c.DisplaySettings.ColumnFilter = null;
                        }
                    }
                    else
                    {
                        for (var i = 0; i < activeFilters.Length; ++i)
                        {
                            State.Columns[i].DisplaySettings.ColumnFilter = activeFilters[i];
                        }
                    }

                    // A changed filter makes the known total stale; -1 means unknown until a
                    // bucket ends without more data.
                    TotalRecordCount = -1;
                }

                State.ActiveFilterExactMatch = exactMatch;

                // The cached buckets are cleared here, so every page is reloaded with the new
                // query.
                lock (_cache)
                {
                    _cache.Clear();
                    _maxBucketKey = -1;
                    TotalRecordCount = -1;
                    _fullSql = getFullPopupQuerySql(true);
                }

                Initialized = true;
            }
        }

        private ModelVariantPickerParameters parameters => (ModelVariantPickerParameters)State.PickerParameters;
        public override int MaxKnownPageIndex => getMaxKnownPageIndex();

        /// <summary>
        /// With the total unknown, the last page is estimated from the highest loaded bucket.
        /// Example: prefetch 5, key 2 gives first page 10, and the result is 15 if more data
        /// exists.
        /// </summary>
        private int getMaxKnownPageIndex()
        {
            if (-1 == _maxBucketKey) return -1;

            int maxPage;
            if (-1 == TotalRecordCount)
            {
                var b = getBucket(_maxBucketKey);
                var firstPageInBucket = getFirstPageForBucketKey(_maxBucketKey, State.PrefetchPageCount);
                // When more data exists, the estimate reaches one page past this bucket so the
                // client can ask for it.
                maxPage = firstPageInBucket + (b.MoreDataExists ? State.PrefetchPageCount : b.SegmentCount(PageSize) - 1);
            }
            else
            {
                maxPage = TotalPageCount - 1;
            }

            return maxPage;
        }

        public override PickerClientRow[] GetRowsForClient(int pageIndex)
        {
            // -1 means no page, so the result is null rather than an empty array.
            if (pageIndex == -1) return null;

            // Get the cache bucket containing the requested row segment
            var bucketKey = getBucketKey(pageIndex, State.PrefetchPageCount);
            var b = getBucket(bucketKey);

            // Filter the cache to return only the requested row segment
            b.FilterToSegment(getBucketSegmentForPageIndex(pageIndex, State.PrefetchPageCount), PageSize);

            // Allocate a row list for the results and iterate over the returned rows for the requested segment
            var rows = new List<PickerClientRow>(PageSize);

            for (var rowIndex = 0; rowIndex < b.SegmentSize; ++rowIndex)
            {
                var key = b.GetRowKey(rowIndex);
                var newRow = new PickerClientRow()
                {
                    Id = key,
                    UniqueId = key,
                    Data = new string[Columns.Count]
                };

                foreach (var col in Columns.EnumColumns())
                {
                    var ds = col.DisplaySettings;
                    // Null cells become an empty string before formatting.
                    var data = b[rowIndex, ds.ColumnIndex] ?? string.Empty;

                    // Format the data based on the datatype of the column.
                    var r = PickerCacheUtil.FormatListColumn(col, data, State, null);

                    // Ignore the RowID column (index 0).
                    if (!string.IsNullOrEmpty(r)) newRow.Data[ds.ColumnIndex - 1] = r;
                }

                rows.Add(newRow);
            }

            // Prefetch when a bucket at or past the highest known one has more data and the page
            // is close to its end. Example: prefetch 5, page 3 has 3+3 > 5, so the bucket for page
            // 6, key 1, loads.
            if (true == b.MoreDataExists && _maxBucketKey <= bucketKey && pageIndex + 3 > State.PrefetchPageCount)
            {
                // Load the next bucket.
                // Important: load the bucket BEFORE returning the row data from the cache we already have. This will allow the cache to
                // continue to return values if requested for this object.
                getBucket(getBucketKey(pageIndex + 3, State.PrefetchPageCount));
            }

            return rows.ToArray();
        }

        /// <summary>
        /// Get the number of rows in for the specified page
        /// </summary>
        public override int GetRowCount(int pageIndex)
        {
            var b = getBucket(getBucketKey(pageIndex, State.PrefetchPageCount));
            // The bucket view is a shared object, so this filter replaces whatever segment was
            // selected last.
            b.FilterToSegment(getBucketSegmentForPageIndex(pageIndex, State.PrefetchPageCount), PageSize);
            return b.SegmentSize;
        }

        /// <summary>
        /// Create a request 'category' for the specified set of rows. Implement if the picker type supports request categories.
        /// </summary>
        public override PickerClientCategory[] GetCategoriesForClient(IEnumerable<PickerClientRow> pageRows)
        {
            var cat = new PickerClientCategory()
            {
                Index = 0,
                Id = null, // the heading text for the request category; implement if needed
                SelMode = "solo",
                OptionsPresent = true
            };

            return new[] { cat };
        }

        /// <summary>
        /// Support initial popup display of previously selected row for mode == 2
        /// </summary>
        public override string InitialValue => string.Empty;
        
        #endregion

        #region Private Methods

        /// <summary>
        /// Get the bucket key for the given page index. Bucket page size must be the same for all calls.
        /// </summary>
        private static int getBucketKey(int pageIndex, int bucketSize)
        {
            // The bucket size must not change between calls, or keys computed earlier point at
            // other pages.
            Debug.Assert(bucketSize >= 4 && bucketSize <= 10, string.Format("BucketSize is out of range ({0})", bucketSize));
            return pageIndex / bucketSize;
        }

        /// <summary>
        /// Return the specified bucket, loading it if unloaded.
        /// </summary>
        private ModelVariantPickerBucketData getBucket(int bucketKey)
        {
            ModelVariantPickerBucketData b;
            lock (_cache)
            {
                if (!_cache.TryGetValue(bucketKey, out b))
                {
                    b = loadBucket(bucketKey);
                    // A load with no rows is replaced by the shared Empty object, so empty buckets
                    // are still cached.
                    if (b.TotalRecordCount == 0) b = ModelVariantPickerBucketData.Empty;
                    // The first bucket without a trailing extra row fixes the total. Example: page
                    // size 10, bucket 2 with prefetch 5 starts at page 10; 37 rows give 10*10+37 =
                    // 137.
                    if (-1 == TotalRecordCount && !b.MoreDataExists) TotalRecordCount = PageSize * getFirstPageForBucketKey(bucketKey, State.PrefetchPageCount) + b.TotalRecordCount;
                    if (bucketKey > _maxBucketKey) _maxBucketKey = bucketKey;

                    _cache.Add(bucketKey, b);
                }
            }

            return b;
        }

        /// <summary>
        /// Query the database to load the requested bucket
        /// </summary>
        private ModelVariantPickerBucketData loadBucket(int bucketKey)
        {
            var firstPageIndexToLoad = getFirstPageForBucketKey(bucketKey, State.PrefetchPageCount);
            // A zero-based row offset; Load converts it to the one-based ROW_NUMBER range.
            var firstRowIndex = firstPageIndexToLoad * PageSize;

            return ModelVariantPickerBucketData.Load(_fullSql, firstRowIndex, PageSize, State.PrefetchPageCount, "ModelVariantID");
        }

        /// <summary>
        /// Get the first page that would be returned if the specified bucket key were the only bucket
        /// </summary>
        private static int getFirstPageForBucketKey(int bucketKey, int bucketSize) => bucketKey * bucketSize;

        /// <summary> 
        /// Return the segment within the bucket corresponding to the requested page
        /// </summary>
        private static int getBucketSegmentForPageIndex(int pageIndex, int bucketSize) => pageIndex % bucketSize;
        
        private string getFullPopupQuerySql(bool applyFilter = false)
        {
            var sb = new StringBuilder();

            // CTE def
            sb.Append("WITH CTE ( [RowIndex");
            // Add column names
            foreach (var col in parameters.ColumnInformation)
            {
                sb.Append("], [");
                sb.Append(col.Name);
            }
            // The CTE column list is RowIndex followed by the column names in order, and must
            // match the inner SELECT in count.
            sb.Append("] ) AS ( ");

            // CTE content; includes filter
            sb.Append("SELECT ROW_NUMBER() OVER (ORDER BY ");
            sb.Append(getSortClause());
            // RowIndex comes first, so bucket column 0 is always the row number that
            // FilterToSegment relies on.
            sb.Append(" ) AS RowIndex, * FROM ( ");
            sb.Append(parameters.SqlSelect);
            sb.Append(" ) AS innerResults");

            if (applyFilter)
            {
                var where = SqlPickerUtil.BuildActiveFilterSqlExpr(State);
                if (!string.IsNullOrEmpty(where))
                {
                    sb.Append(" WHERE ");
                    sb.Append(where);
                }
            }

            sb.Append(" ) ");

            // Outer SELECT * from CTE to establish paged results
            sb.Append("SELECT * FROM CTE WHERE RowIndex BETWEEN @rowLo AND @rowHi");

            return sb.ToString();
        }

        private string getSortClause()
        {
            var ds = new DelimitedString(", ");

            foreach (var s in State.Sort)
            {
                // An explicit column name takes precedence over the index; indices outside the
                // column range are skipped.
                var colName = s.ColumnName ?? getColName(s.ColumnIndex);
                if (null == colName) continue;

                var descending = 
                    PickerSort.SortOrder.Descending == s.Order ? " DESC" :
                    null;

                // A closing bracket inside the name is doubled so the name stays within its
                // brackets.
                ds.Append("[" + colName.Replace("]", "]]") + "]" + descending);
            }

            // Default sort order - first column, ascending
            if (0 == ds.Length)
            {
                ds.Append("[" + getColName(0) + "]");
            }

            return ds.ToString();
        }

        private string getColName(int colIndex) =>
            colIndex >= 0 && colIndex < State.PickerParameters.ColumnCount
                ? State.PickerParameters.ColumnInformation[colIndex].Name
                : null;

        #endregion

        #region ModelVariantPickerBucketData Class

        private sealed class ModelVariantPickerBucketData
        {
            #region Static factory methods

            public static ModelVariantPickerBucketData Empty => _empty;

            public static ModelVariantPickerBucketData Load(string fullSql, int firstRowIndex, int pageSize, int pageCount, string keyColumnName)
            {
                
                // Without SQL the result is a non-Empty object with no data and no more data.
                if (null == fullSql) return new ModelVariantPickerBucketData(null, false, null);

                // This is the exclusive upper row; since rowHi is shifted by one more, one extra
                // row beyond the bucket comes back.
                var maxRow = firstRowIndex + pageSize * pageCount;

                using (var cmd = new DataCommand(fullSql, CommandType.Text))
                {
                    // Important: 'rowLo' and 'rowHi' must start with row 1 (unlike the order engine)
                    cmd.AddParameter("@rowLo", DataType.Int).Value = firstRowIndex + 1;
                    // Example: first row 0, page size 10, 5 pages gives rows 1 to 51; row 51 only
                    // signals that more data exists.
                    cmd.AddParameter("@rowHi", DataType.Int).Value = maxRow + 1;

                    DataTable data;
                    try
                    {
                        data = Data.GetDataTable(cmd);
                    }
                    catch (Exception ex)
                    {
                        Log.WriteException(ex, "An error occurred performing the Model Variant Picker query; unable to retrieve data.\r\n\r\n" + cmd.CommandText);
                        // A failed query logs and continues as an empty result, which the caller
                        // caches as Empty.
                        data = new DataTable();
                    }

                    var moreData = false;
                    if (pageCount > 0)
                    {
                        // retrieved one extra row to determine if caller should prefetch more data
                        var rowsPerBucket = pageSize * pageCount + 1;
                        // Only an exact count of size plus one means more data; the extra row is
                        // removed so the bucket holds whole pages.
                        if (data.Rows.Count == rowsPerBucket)
                        {
                            moreData = true;
                            data.Rows.RemoveAt(data.Rows.Count - 1);
                        }
                    }

                    return new ModelVariantPickerBucketData(data, moreData, keyColumnName);
                }
            }

            #endregion

            #region Fields

            private static readonly ModelVariantPickerBucketData _empty = new ModelVariantPickerBucketData();

            private readonly DataTable _data;
            private readonly DataView _view;
            private readonly int _keyColumnIndex;
            private readonly bool _moreDataExists;
            private readonly bool _isEmpty;

            #endregion

            #region Constructors

            private ModelVariantPickerBucketData() // "Empty" object
            {
                _data = null;
                _view = null;
                _moreDataExists = false;
                _keyColumnIndex = -1;
                _isEmpty = true;
            }

            private ModelVariantPickerBucketData(DataTable rowData, bool moreDataExists, string keyColumnName)
            {
                _data = rowData;
                _moreDataExists = moreDataExists;
                if (hasData)
                {
                    _view = new DataView(_data)           // Make a ReadOnly view to prevent data changes.
                    {
                        AllowDelete = false,
                        AllowNew = false,
                        AllowEdit = false
                    };

                    // Without a usable key column name, column 1 is used, the first column after
                    // RowIndex.
                    _keyColumnIndex = !string.IsNullOrEmpty(keyColumnName) && _data.Columns.Contains(keyColumnName)
                        ? _data.Columns[keyColumnName].Ordinal
                        : 1; // first column, primary key 'ID'

                }
                else
                {
                    _view = null;
                    _keyColumnIndex = -1;
                }
            }

            #endregion

            #region Properties and Methods

            public void FilterToSegment(int segmentIndex, int pageSize)
            {
                if (!hasData) return;

                // Clamps the segment so a page past the loaded rows shows the last partial segment
                // instead.
                segmentIndex = segmentIndex.ToRange(0, calcMaxSegment(pageSize));

                // Important: 'rowLo' and 'rowHi' must start with row 1 (unlike the order engine)
                var firstRow = getFirstRowIndex();
                // Row filters are in RowIndex terms, one-based and offset by this bucket's first
                // row. Example: first row 51, page size 10, segment 2 gives 71 to 80.
                var minRowId = firstRow + segmentIndex * pageSize;
                var maxRowId = firstRow + (segmentIndex + 1) * pageSize - 1;
                _view.RowFilter = $"RowIndex >= {minRowId} AND RowIndex <= {maxRowId}";
            }

            private bool hasData => !_isEmpty && _data != null && _data.Rows.Count > 0;

            /// <summary>
            /// Uses the rows in this bucket, not the overall total; 50 rows at page size 10 gives
            /// 4, the full last segment.
            /// </summary>
            private int calcMaxSegment(int pageSize) => (TotalRecordCount - 1) / pageSize;

            private int getFirstRowIndex() => hasData ? Convert.ToInt32(_data.Rows[0][0]) : -1;

            /// <summary>
            /// Indexes the filtered view, so row is relative to the current segment.
            /// </summary>
            public object this[int row, int col] => hasData ? _view[row][col] : null;

            public int SegmentCount(int pageSize) => hasData ? calcMaxSegment(pageSize) + 1 : 0;

            public bool MoreDataExists => _moreDataExists;

            public int TotalRecordCount => hasData ? _data.Rows.Count : 0;

            public int SegmentSize => hasData ? _view.Count : 0;

            public string GetRowKey(int rowId)
            {
                string key = null;
                if (hasData)
                {
                    var data = _view[rowId][_keyColumnIndex];
                    if (data != null) key = data.ToString();
                }

                return key;
            }

            #endregion
        }
        #endregion
    }
}
