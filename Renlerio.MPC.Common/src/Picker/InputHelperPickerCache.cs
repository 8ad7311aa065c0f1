/*
 * Serves pages of rows for an input helper picker by wrapping the configured data source SQL in a
 * numbered CTE and reading it one bucket at a time. Each bucket spans PrefetchPageCount pages plus
 * one lookahead row. Init builds the parameters, state and unfiltered query once, and UpdateState
 * applies sort and filters, rebuilds the query and empties the cache. GetRowsForClient,
 * GetRowCount and MaxKnownPageIndex map a page index to a bucket key and segment, and getBucket
 * loads missing buckets under a lock on _cache. Loading a bucket that has no more data fixes
 * TotalRecordCount, and _maxBucketKey records the furthest bucket loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Settings = Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Picker
{
    public sealed class InputHelperPickerCache : PickerCacheBase
    {
        /// <summary>
        /// Set on the first Dispose call, so later calls skip the cleanup but still reach the base
        /// Dispose.
        /// </summary>
        bool _disposed;

        public InputHelperPickerCache(PickerCacheState state) : base(state)
        {
        }

        /// <summary>
        /// Clearing the cache and dropping Initialized means a later Init would rebuild the state
        /// and query from scratch.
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
                    // silently eat as this may occur in a case where a callback was made but never fired completely
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Once initialized this just returns true. Otherwise it parses source and args into
        /// parameters; invalid parameters return false and leave the cache uninitialized, and valid
        /// ones replace State and build the query.
        /// </summary>
        public override bool Init(string source, PickerConfigSettings settings, IDictionary<string, string> args)
        {
            if (!Initialized)
            {
                var pickerParams = new InputHelperPickerParameters(source, args);
                if (!pickerParams.IsValid)
                    return false;

                State = new PickerCacheState(pickerParams, settings);

                // Built without filters here; UpdateState rebuilds it with applyFilter set.
                _fullSql = getFullPopupQuerySql();

                Initialized = true;
            }
            return true;
        }

        /// <summary>
        /// Acts only when not yet initialized or when forceReInit is set, so new sort or filter
        /// values are ignored on an initialized cache unless forced.
        /// </summary>
        public override void UpdateState(string[] activeFilters, string quickFilter, PickerSort[] newSort, bool exactMatch, bool forceReInit)
        {
            Debug.Assert(State != null, "PickerCacheState is NULL.");

            if (!Initialized || forceReInit)
            {
                if (newSort != null)
                {
                    State.ResetSort(newSort);
                }

                // Column filters are only touched together with the quick filter: a null
                // quickFilter leaves both as they were.
                if (quickFilter != null)
                {
                    State.QuickFilterItem = quickFilter;

                    if (activeFilters == null || activeFilters.Length == 0)
                    {
                        foreach (var col in State.Columns.EnumColumns())
                            col.DisplaySettings.ColumnFilter = null;
                    }
                    else
                    {
                        // activeFilters is positional: entry i becomes the filter of column i, and
                        // columns past the array's end keep their current filters.
                        for (int colIndex = 0; colIndex < activeFilters.Length; colIndex++)
                            State.Columns[colIndex].DisplaySettings.ColumnFilter = activeFilters[colIndex];
                    }
                    // -1 marks the total as unknown, so getBucket can work it out again from the
                    // filtered results.
                    TotalRecordCount = -1;
                }
                State.ActiveFilterExactMatch = exactMatch;

                // The query is rebuilt with the filter, and buckets already in _cache are
                // cleared.
                _fullSql = getFullPopupQuerySql(applyFilter: true);
                // Uses the same lock getBucket holds while loading, so the clear waits for any
                // load under way and removes its bucket as well.
                lock (_cache)
                {
                    _cache.Clear();
                    // -1 means no bucket is loaded, which makes MaxKnownPageIndex report -1 until
                    // a page is read again.
                    _maxBucketKey = -1;
                }

                Initialized = true;
            }
        }

        #region Private Members

        /// <summary>
        /// Loaded buckets keyed by bucket key, which is the page index divided by
        /// PrefetchPageCount; every access locks on this dictionary.
        /// </summary>
        readonly Dictionary<int, InputHelperPickerBucketData> _cache = new Dictionary<int, InputHelperPickerBucketData>();
        /// <summary>
        /// The paged query run for every bucket; only its row range parameters change from load to
        /// load.
        /// </summary>
        string _fullSql = null;
        readonly TimeZoneInfo _userTimeZoneInfo = UserState.Get(true).TimeZone;
        /// <summary>
        /// Highest bucket key loaded since the last clear, or -1 when none is loaded.
        /// </summary>
        int _maxBucketKey = -1;
        InputHelperPickerParameters parameters { get { return (InputHelperPickerParameters)State.PickerParameters; } }

        public override int MaxKnownPageIndex
        {
            get
            {
                if (-1 == _maxBucketKey)
                    return -1;

                int result;
                // While the total is unknown the last page comes from the furthest loaded bucket.
                // With PrefetchPageCount 5 and PageSize 20, bucket 1 with more data gives 5 + 5 =
                // 10, the first page of the next bucket; bucket 1 holding 45 rows and no more data
                // gives 5 + 2 = 7.
                if (-1 == TotalRecordCount)
                {
                    var bucket = getBucket(_maxBucketKey);
                    int firstPageForBucket = getFirstPageForBucketKey(_maxBucketKey, State.PrefetchPageCount);
                    // SegmentCount counts only pages that hold rows, so a bucket holding an exact
                    // multiple of PageSize rows adds no empty page.
                    result = firstPageForBucket + (bucket.MoreDataExists ? State.PrefetchPageCount : bucket.SegmentCount(PageSize) - 1);
                }
                else
                {
                    result = TotalPageCount - 1;
                }

                return result;
            }
        }

        /// <summary>
        /// Returns null for page -1. Otherwise it loads the page's bucket if needed and narrows its
        /// view to the page's segment, so the row numbers used below run from 0 within that page
        /// only.
        /// </summary>
        public override PickerClientRow[] GetRowsForClient(int pageIndex)
        {
            if (-1 == pageIndex)
                return null;

            // Example: PrefetchPageCount 5 and page 12 give bucket 2, segment 2.
            int currentBucketKey = getBucketKey(pageIndex, State.PrefetchPageCount);
            InputHelperPickerBucketData bucket = getBucket(currentBucketKey);
            bucket.FilterToSegment(getBucketSegmentForPageIndex(pageIndex, State.PrefetchPageCount), PageSize);

            var pageData = new List<PickerClientRow>(PageSize);
            for (int rowId = 0; rowId < bucket.SegmentSize; rowId++)
            {
                var itemId = bucket.GetRowKey(rowId);

                // The row's key column value is used as both Id and UniqueId.
                var clientRow = new PickerClientRow() { Id = itemId, UniqueId = itemId, Data = new string[Columns.Count] };
                // Data has one slot per column, and each value is stored at its column's
                // FinalSortOrder, so the array comes out in display order.
                var orderedColumns = Columns.EnumColumns().OrderBy(new Func<PickerColumn, int>((c) => c.FinalSortOrder));
                foreach (var column in orderedColumns)
                {
                    PickerColumnDisplaySettings settings = column.DisplaySettings;
                    // Null cells are formatted as empty strings, and an empty formatted result
                    // leaves that slot null.
                    object value = bucket[rowId, settings.ColumnIndex] ?? string.Empty;
                    string formattedValue = PickerCacheUtil.FormatListColumn(column, value, State, null);
                    if (!string.IsNullOrEmpty(formattedValue))
                    {
                        clientRow.Data[column.FinalSortOrder] = formattedValue;
                    }
                }
                pageData.Add(clientRow);
            }

            // If more data exists, prefetch the next bucket
            if (bucket.MoreDataExists && _maxBucketKey <= currentBucketKey && pageIndex + 3 > State.PrefetchPageCount)
            {
                // Looks three pages ahead. With PrefetchPageCount 5, page 3 targets page 6 in
                // bucket 1, which is loaded now; page 5 targets page 8, still bucket 1, so
                // getBucket only finds it in the cache; page 0 fails the pageIndex + 3 test.
                int newBucketKey = getBucketKey(pageIndex + 3, State.PrefetchPageCount);
                // Called only for its side effect of loading and caching the bucket.
                var ignored = getBucket(newBucketKey);
            }

            return pageData.ToArray();
        }

        /// <summary>
        /// Narrows the cached bucket's shared view to this page, so whatever reads that bucket next
        /// sees this segment unless it filters again, as GetRowsForClient does.
        /// </summary>
        public override int GetRowCount(int pageIndex)
        {
            int bucketKey = getBucketKey(pageIndex, State.PrefetchPageCount);
            InputHelperPickerBucketData bucket = getBucket(bucketKey);
            bucket.FilterToSegment(getBucketSegmentForPageIndex(pageIndex, State.PrefetchPageCount), PageSize);
            return bucket.SegmentSize;
        }

        #endregion

        #region Others

        public override string InitialValue { get { return parameters.InitialValue; } }

        /// <summary>
        /// Uses the configured key column's position among the query columns, falling back to the
        /// base value when no name is configured or none matches.
        /// </summary>
        public override int KeyColumnIndex
        {
            get
            {
                int index = getColumnIndex(parameters.KeyColumnName);
                return -1 == index ? base.KeyColumnIndex : index;
            }
        }

        /// <summary>
        /// Same lookup as KeyColumnIndex, for the configured value column.
        /// </summary>
        public override int ValueColumnIndex
        {
            get
            {
                int index = getColumnIndex(parameters.ValueColumnName);
                return -1 == index ? base.ValueColumnIndex : index;
            }
        }

        /// <summary>
        /// Index of the first column whose name matches, or -1 for a null or empty name.
        /// </summary>
        private int getColumnIndex(string columnName) => !string.IsNullOrEmpty(columnName) ? parameters.ColumnInformation.FirstIndexOf(x => x.Name.AreEqual(columnName)) : -1;

        public override PickerClientCategory[] GetCategoriesForClient(IEnumerable<PickerClientRow> pageRows)
        {
            // this picker has no categories.
            var rootCategory = new PickerClientCategory() { Index = 0, Id = null, SelMode = "solo", OptionsPresent = true };
            // A single root category with no Id, whatever rows are passed in.
            return new PickerClientCategory[] { rootCategory };
        }
        #endregion

        #region Query Logic


        /// <summary>
        /// Builds WITH CTE ([RowIndex], columns) AS (SELECT ROW_NUMBER() OVER (ORDER BY sort) AS
        /// RowIndex, * FROM (data source SQL) AS innerResults [WHERE filter]) SELECT * FROM CTE
        /// WHERE RowIndex BETWEEN low AND high. The CTE column list must match RowIndex plus the
        /// data source's own columns in count and order.
        /// </summary>
        private string getFullPopupQuerySql(bool applyFilter=false)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("WITH CTE ( [RowIndex]");

            foreach (var column in parameters.ColumnInformation)
            {
                sb.Append(", ");
                sb.Append(SqlPickerUtil.EscapeName(column.Name));
            }

            sb.Append(" ) AS ( ");

            sb.Append("SELECT ROW_NUMBER() OVER ( ORDER BY ");
            sb.Append(getSortClause());
            sb.Append(" ) AS RowIndex, * FROM ( ");

            sb.Append(parameters.DataSourceSql);
            sb.Append(" ) AS innerResults");

            // apply filter
            if (applyFilter)
            {
                // The filter sits in the same SELECT as ROW_NUMBER, which SQL evaluates after
                // WHERE, so only filtered rows are numbered and RowIndex runs from 1 without gaps.
                var filterExpr = SqlPickerUtil.BuildActiveFilterSqlExpr(State);
                if (string.IsNullOrWhiteSpace(filterExpr) == false)
                {
                    sb.Append(" WHERE ");
                    sb.Append(filterExpr);
                }
            }

            sb.Append(" ) ");

            // OLE DB binds ? markers by position, so Load has to add the lower bound before the
            // upper one; other providers bind @rowLo and @rowHi by name.
            sb.Append(parameters.DataSourceConnection.ConnectionType == SavedConnectionType.OleDb ?
                "SELECT * FROM CTE WHERE RowIndex BETWEEN ? AND ?" : "SELECT * FROM CTE WHERE RowIndex BETWEEN @rowLo AND @rowHi");

            return sb.ToString();
        }

        /// <summary>
        /// Each sort uses its column name, or else the name at its column index, and entries that
        /// resolve to neither are skipped. Names are bracketed with ] doubled and DESC added for
        /// descending, so Name ascending and Date descending give [Name], [Date] DESC. With nothing
        /// usable it orders by the first column.
        /// </summary>
        private string getSortClause()
        {
            Func<int, string> getColName = (colIndex) => colIndex >= 0 && colIndex < State.PickerParameters.ColumnCount ? State.PickerParameters.ColumnInformation[colIndex].Name : null;

            var sb = new Core.Utility.DelimitedString(", ");
            foreach (var sort in State.Sort)
            {
                var colName = sort.ColumnName ?? getColName(sort.ColumnIndex);
                if (colName == null)
                    continue;

                var dir = PickerSort.SortOrder.Descending == sort.Order ? " DESC" : null;
                sb.Append("[" + colName.Replace("]", "]]") + "]" + dir);
            }

            if (sb.Length == 0)
            {
                sb.Append("[" + getColName(0) + "]");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Buckets hold bucketSize pages: with size 5, page 12 is bucket 2, whose first page is 10,
        /// at segment 2. The range check on bucketSize is only a debug assertion.
        /// </summary>
        private static int getBucketKey(int pageIndex, int bucketSize) { Debug.Assert(bucketSize >= 4 && bucketSize <= 10, "BucketSize is out of range (" + bucketSize + ")"); return pageIndex / bucketSize; }
        private static int getFirstPageForBucketKey(int bucketKey, int bucketSize) => bucketKey * bucketSize;
        private static int getBucketSegmentForPageIndex(int pageIndex, int bucketSize) => pageIndex % bucketSize;

        /// <summary>
        /// Loads a missing bucket while holding the lock, so concurrent callers never load the same
        /// bucket twice. A bucket with no rows is cached as the shared Empty instance.
        /// </summary>
        private InputHelperPickerBucketData getBucket(int bucketKey)
        {
            InputHelperPickerBucketData value;
            lock (_cache)
            {
                if (!_cache.TryGetValue(bucketKey, out value))
                {
                    value = loadBucket(bucketKey);

                    if (value.TotalRecordCount == 0)
                        value = InputHelperPickerBucketData.Empty;

                    // A bucket without more data is the last one, so the total is the rows of all
                    // earlier buckets plus its own: bucket 2 with PrefetchPageCount 5, PageSize 20
                    // and 37 rows gives 20 × 10 + 37 = 237.
                    if (-1 == TotalRecordCount && !value.MoreDataExists)
                        TotalRecordCount = (PageSize * getFirstPageForBucketKey(bucketKey, State.PrefetchPageCount)) + value.TotalRecordCount;

                    if (bucketKey > _maxBucketKey)
                        _maxBucketKey = bucketKey;

                    _cache.Add(bucketKey, value);
                }
            }
            return value;
        }

        private InputHelperPickerBucketData loadBucket(int bucketKey)
        {
            // Offset of the bucket's first row: bucket 1 with PrefetchPageCount 5 and PageSize 20
            // starts at row 100.
            int firstSegment = getFirstPageForBucketKey(bucketKey, State.PrefetchPageCount);
            int firstRowIndex = firstSegment * PageSize;

            var param = (InputHelperPickerParameters)State.PickerParameters;
            return InputHelperPickerBucketData.Load(_fullSql, firstRowIndex, PageSize, State.PrefetchPageCount, param.KeyColumnName, param.DataSourceConnection);
        }

        #endregion

        /// <summary>
        /// One bucket's rows behind a read-only DataView whose RowFilter selects the current page;
        /// row numbers given to the indexer and GetRowKey count within that filtered view.
        /// </summary>
        private sealed class InputHelperPickerBucketData
        {
            readonly DataTable _data;
            readonly DataView _view;
            readonly int _keyColumnIndex;
            readonly bool _moreDataExists;
            /// <summary>
            /// True only for the shared Empty instance.
            /// </summary>
            readonly bool _isEmpty;

            static readonly InputHelperPickerBucketData _empty = new InputHelperPickerBucketData();

            public static InputHelperPickerBucketData Empty { get { return _empty; } }

            private InputHelperPickerBucketData()
            {
                _data = null;
                _view = null;
                _moreDataExists = false;
                _keyColumnIndex = -1;
                _isEmpty = true;
            }

            private InputHelperPickerBucketData(DataTable rowData, bool moreDataExists, string keyColumnName)
            {
                _data = rowData;
                _moreDataExists = moreDataExists;
                if (hasData)
                {
                    _view = new DataView(_data);
                    _view.AllowDelete = _view.AllowNew = _view.AllowEdit = false;
                    // Without a usable key column name, column 1 is used, the first data column
                    // after RowIndex.
                    _keyColumnIndex = string.IsNullOrEmpty(keyColumnName) || _data.Columns.Contains(keyColumnName) == false ? 1 : _data.Columns[keyColumnName].Ordinal;
                }
                else
                {
                    _view = null;
                    _keyColumnIndex = -1;
                }
            }

            /// <summary>
            /// Asks for RowIndex values firstRowIndex + 1 through firstRowIndex + pageSize ×
            /// pageCount + 1, one row past the bucket: first row 100, page size 20 and 5 pages give
            /// 101 to 201, at most 101 rows.
            /// </summary>
            public static InputHelperPickerBucketData Load(string fullSql, int firstRowIndex, int pageSize, int pageCount, string keyColumnName, SavedConnection connection)
            {
                // Without SQL or a connection it returns a bucket with no data and no more data.
                if (fullSql == null || connection == null || connection == SavedConnection.Empty)
                    return new InputHelperPickerBucketData(null, false, null);

                int lastRowIndex = firstRowIndex + pageSize * pageCount;

                RevertImpersonator impersonator = null;
                IDbConnection dbConn = null;
                IDbCommand dbCommand = null;

                // When the connection requires it, a RevertImpersonator is created before
                // connecting and disposed in finally.
                if (connection.RevertIdentity)
                    impersonator = new RevertImpersonator();

                DataTable rows = new DataTable();
                try
                {
                    dbConn = ConnectionUtil.DbAcquireConnection(connection, Settings.ExpSettings.Site.EnvironmentName);

                    dbCommand = dbConn.CreateCommand();
                    dbCommand.CommandText = fullSql;
                    dbCommand.CommandType = CommandType.Text;
                    // Timeout in seconds.
                    dbCommand.CommandTimeout = 30;

                    var param0 = dbCommand.CreateParameter();
                    param0.ParameterName = "@rowLo";
                    param0.DbType = DbType.Int32;
                    param0.Value = firstRowIndex + 1;

                    dbCommand.Parameters.Add(param0);

                    var param1 = dbCommand.CreateParameter();
                    param1.ParameterName = "@rowHi";
                    param1.DbType = DbType.Int32;
                    param1.Value = lastRowIndex + 1;

                    dbCommand.Parameters.Add(param1);

                    // CloseConnection closes the connection when the reader closes; finally still
                    // disposes the command and connection.
                    rows.Load(dbCommand.ExecuteReaderWithRetry(CommandBehavior.CloseConnection));
                }
                catch (Exception ex)
                {
                    // Errors are logged with the SQL and not rethrown, so a failed query leaves an
                    // empty table and the caller gets a bucket with no data and no more data.
                    Log.WriteException(ex, "An error occurred performing the Input Helper query; unable to retrieve data.\r\n\r\n" + dbCommand?.CommandText);
                }
                finally
                {
                    impersonator?.Dispose();
                    dbCommand?.Dispose();
                    dbConn?.Dispose();
                }

                // lookahead page
                bool moreDataExists = false;
                if (pageCount > 0)
                {
                    // Receiving the extra row (101 for 20 × 5) proves a further bucket exists; it
                    // is removed so the bucket holds only its own rows. With pageCount 0 no
                    // lookahead check is made.
                    var moreRowIndex = (pageSize * pageCount) + 1;

                    if (rows.Rows.Count == moreRowIndex)
                    {
                        moreDataExists = true;
                        rows.Rows.RemoveAt(rows.Rows.Count - 1);
                    }
                }

                return new InputHelperPickerBucketData(rows, moreDataExists, keyColumnName);
            }

            /// <summary>
            /// Column 0 is RowIndex, the first column of the CTE.
            /// </summary>
            int getFirstRowIndex() => hasData ? Convert.ToInt32(_data.Rows[0][0]) : -1;
            bool hasData { get { return !_isEmpty && _data != null && _data.Rows.Count > 0; } }

            /// <summary>
            /// Restricts the view to one page by RowIndex, counting from the bucket's first
            /// RowIndex: first RowIndex 101, segment 2 and page size 20 give 141 to 160. The
            /// segment index is first passed through ToRange with 0 and this bucket's last segment.
            /// </summary>
            public void FilterToSegment(int segmentIndex, int pageSize)
            {
                // Buckets with no data, the shared Empty among them, are left untouched.
                if (!hasData) return;

                segmentIndex = segmentIndex.ToRange(0, calcMaxSegment(pageSize));
                var firstRowIndex = getFirstRowIndex();

                int firstIndex = firstRowIndex + segmentIndex * pageSize;
                int lastIndex = firstRowIndex + ((segmentIndex + 1) * pageSize) - 1;
                _view.RowFilter = string.Format("RowIndex >= {0} AND RowIndex <= {1}", firstIndex, lastIndex);
            }

            /// <summary>
            /// Index of this bucket's last page: 45 rows at 20 per page gives 2.
            /// </summary>
            private int calcMaxSegment(int pageSize) => (TotalRecordCount - 1) / pageSize;

            // Data Access:
            public object this[int row, int col] { get { return hasData ? _view[row][col] : null; } }

            public int SegmentCount(int pageSize) => hasData ? calcMaxSegment(pageSize) + 1 : 0;

            public bool MoreDataExists => _moreDataExists;

            /// <summary>
            /// Rows in this bucket only, counted after the lookahead row is removed.
            /// </summary>
            public int TotalRecordCount => hasData ? _data.Rows.Count : 0;

            /// <summary>
            /// Rows in the current page once FilterToSegment has run.
            /// </summary>
            public int SegmentSize => hasData ? _view.Count : 0;

            public string GetRowKey(int rowId)
            {
                string key = null;
                if (hasData)
                {
                    var value = _view[rowId][_keyColumnIndex];
                    if (value != null)
                        key = value.ToString();
                }
                return key;
            }
        }
    }
}
