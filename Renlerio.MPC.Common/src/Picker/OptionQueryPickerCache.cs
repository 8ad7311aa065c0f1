/*
 * Caches the results of an option query in buckets keyed by integer, each holding one or more
 * client pages of rows, and answers page, row-count and category requests from them. Init must run
 * first: it creates the picker state that every other member reads, and for SQL queries it
 * rewrites a single SELECT into a ROW_NUMBER-paged query. When that rewrite applies, each bucket
 * covers PrefetchPageCount pages and is loaded from the database on demand. Otherwise a single
 * bucket 0 holds every row and is filtered and sorted in memory. The bucket dictionary, the
 * highest loaded key and TotalRecordCount are shared state, and loading happens under a lock on
 * the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Settings = Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.Query;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using MoreLinq;

namespace Renlerio.MPC.Common.Picker
{
	/// <summary>
	/// This class caches data from the option query for an Option Query Picker.
	/// </summary>
	public sealed class OptionQueryPickerCache : PickerCacheBase
	{

		/// <summary>
		/// Taken from the original state's parameters when they are option query parameters,
		/// otherwise from the proxy factory; Init passes it into the new parameters.
		/// </summary>
		private readonly Integration.WebIntegratorBase _webIntegrator;

		private bool _disposed;
		private string _fullSql;
		/// <summary>
		/// Buckets by bucket key; getBucket reads and fills this under a lock on the dictionary
		/// itself.
		/// </summary>
		private readonly Dictionary<int,OptionQueryPickerBucketData> _cache = new Dictionary<int, OptionQueryPickerBucketData>();
		/// <summary>
		/// Highest bucket key loaded so far, or -1 when none is loaded; MaxKnownPageIndex and the
		/// prefetch check depend on it.
		/// </summary>
		private int _maxBucketKey = -1;

		public OptionQueryPickerCache(PickerCacheState preservedState, PickerCacheState originalState) : base(preservedState)
		{
			if (originalState?.PickerParameters is OptionQueryPickerParameters oqpParams)
			{
				_webIntegrator = oqpParams.WebIntegrator;
			}
			_webIntegrator ??= (WebIntegratorBase)WebIntegratorProxyFactory.GetIntegrator();
		}

		/// <summary>
		/// Clears buckets and marks the cache uninitialized but leaves the web integrator alone;
		/// DisposeIntegrator handles that.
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
					// We're disposing the cache, carry on.
				}
			}
			base.Dispose(disposing);
		}

		// OQP queries are not transmitted back to the client, and so
		// need to have their WebIntegrators disposed elsewhere. When the
		// 10-page cache is reset after a searchPopup call, the
		// WebIntegrator will be disposed via this method.
		public void DisposeIntegrator()
		{
			_webIntegrator?.Dispose();
		}

		/// <summary>
		/// Only the first call builds state; invalid parameters return false without touching
		/// State. For SQL queries the paged SQL is built without filters here, and that build
		/// decides whether paging is possible.
		/// </summary>
		public override bool Init(string source, PickerConfigSettings settings, IDictionary<string, string> args)
		{
			if (!Initialized)
			{
				var parameters = new OptionQueryPickerParameters(source, _webIntegrator, args);
				if (!parameters.IsValid) return false;
				// State must be assigned before _parameters is read, since _parameters casts
				// State.PickerParameters.
				State = new PickerCacheState(parameters, settings);
				if (_parameters.QueryType == DynamicQueryType.SqlStatement)
				{
					_fullSql = getFullPopupQuerySql(false, out bool dataPagingEnabled);
					DataPagingEnabled = dataPagingEnabled;
				}
				Initialized = true;
			}
			return true;
		}

		/// <summary>
		/// Does nothing once initialized unless forceReInit is set. Column filters and the total
		/// count change only when quickFilter is non-null.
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
				if (quickFilter != null)
				{
					State.QuickFilterItem = quickFilter;
					// Filters are matched by position, so activeFilters[i] goes to column i and
					// later columns keep their previous filter.
					if (activeFilters == null || activeFilters.Length == 0)
					{
						foreach (var c in State.Columns.EnumColumns())
							c.DisplaySettings.ColumnFilter = null;
					}
					else
					{
						for (int i = 0; i < activeFilters.Length; i++)
							State.Columns[i].DisplaySettings.ColumnFilter = activeFilters[i];
					}
					// -1 marks the total as unknown until a bucket shows the end of the data.
					TotalRecordCount = -1;
				}
				State.ActiveFilterExactMatch = exactMatch;
				// Currently applying sqlStatementKind-only.
				if (_parameters.QueryType == DynamicQueryType.SqlStatement)
				{
					// The sql script has probably been updated with a new ORDER BY or WHERE clause.
					if (DataPagingEnabled)
					{
						// The full SQL, pagination type, and row limit have been updated, and the
						// buckets loaded with the old SQL are dropped.
						_fullSql = getFullPopupQuerySql(true, out bool dataPagingEnabled);
						DataPagingEnabled = dataPagingEnabled;
						// Same lock as getBucket, so no caller sees a bucket built from the old
						// SQL once the new SQL is in place.
						lock (_cache)
						{
							_cache.Clear();
							_maxBucketKey = -1;
						}
					}
					else
					{
						// Apply filter and sort to the in-memory data of the initial bucket.
						OptionQueryPickerBucketData cache = getBucket(0);
						// Without paging all rows live in bucket 0, so the total is the filtered
						// row count.
						cache.ApplyFilterAndSort(State.Columns, getSortClause(_parameters,State.Sort),State.ActiveFilterExactMatch, State.LogicalOperatorStyle);
						TotalRecordCount = cache.TotalRecordCount;
					}
				}
				Initialized = true;
			}
		}

		public bool DataPagingEnabled
		{
			get => _parameters.DataPagingEnabled;
			private set => _parameters.DataPagingEnabled = value;
		}

		/// <summary>
		/// Throws if State is null or holds other parameter types; valid after a successful Init.
		/// </summary>
		private OptionQueryPickerParameters _parameters => (OptionQueryPickerParameters) State.PickerParameters;

		/// <summary>
		/// Pages per bucket; 0 means one bucket holds everything and a segment index equals the
		/// page index.
		/// </summary>
		private int getBucketSize()
		{
			return DataPagingEnabled ? State.PrefetchPageCount : 0;
		}

		/// <summary>
		/// With 5 pages per bucket, _maxBucketKey 2 and the total unknown: more data gives 10 + 5 =
		/// 15, one past the last loaded page 14. A final bucket of 3 segments gives 10 + 2 = 12.
		/// </summary>
		public override int MaxKnownPageIndex
		{
			get
			{
				if (-1 == _maxBucketKey) return -1;
				else
				{
					int maxKnownPageIndex;
					if (-1 == TotalRecordCount)
					{
						OptionQueryPickerBucketData bucket = getBucket(_maxBucketKey);
						int firstPage = getFirstPageForBucketKey(_maxBucketKey);
						maxKnownPageIndex = firstPage + (bucket.MoreDataExists ? getBucketSize() : bucket.SegmentCount(PageSize)-1);
					}
					else
					{
						maxKnownPageIndex = TotalPageCount - 1;
					}
					return maxKnownPageIndex;
				}
			}
		}
		
		public override PickerClientRow[] GetRowsForClient(int pageIndex)
		{
			// -1 is not a page and yields null rather than an empty array.
			if (-1 == pageIndex) return null;

			int bucketKey = getBucketKey(pageIndex);
			
			OptionQueryPickerBucketData bucket=getBucket(bucketKey);
			
			// Narrows the bucket's view to this page; the indexer and GetRowKey below read
			// positions within that filtered view.
			bucket.FilterToSegment(getBucketSegmentForPageIndex(pageIndex), PageSize);

			List<PickerClientRow> rows = new List<PickerClientRow>(PageSize);
			// RowId continues across pages: with PageSize 20, page 2 starts at 40.
			int lowId = PageSize*pageIndex;
			for (int rowId=0; rowId<bucket.SegmentSize; rowId++)
			{
				PickerClientRow cr=new PickerClientRow
				{
					RowId = lowId+rowId,
					UniqueId = bucket.GetRowKey(rowId),
					Id = _parameters.TargetOption.ClientId,
					Data = new string[Columns.Count]
				};
				// Data is indexed by FinalSortOrder, so cells land in display order whatever the
				// column index is.
				var displayColumns = Columns.EnumColumns().OrderBy(c => c.FinalSortOrder);
				foreach (PickerColumn column in displayColumns)
				{
					PickerColumnDisplaySettings settings = column.DisplaySettings;

					object val = bucket[rowId, settings.ColumnIndex] ?? string.Empty;
					string valueText = PickerCacheUtil.FormatOptionProperty(column, val, State);

					// only add data for columns to be displayed:
					if (!string.IsNullOrEmpty(valueText))
						cr.Data[column.FinalSortOrder] = valueText;
				}

				rows.Add(cr);
			}

			// Prefetch the upcoming query results if we're near the end of the last loaded bucket.
			if (bucket.MoreDataExists && bucketKey >= _maxBucketKey && pageIndex + 3 > getBucketSize())
			{
				getBucket(getBucketKey(pageIndex+3));
			}

			return rows.ToArray();
		}

		/// <summary>
		/// Loads the bucket if needed and, as a side effect, leaves its view filtered to this page.
		/// </summary>
		public override int GetRowCount(int pageIndex)
		{
			int bucketKey=getBucketKey(pageIndex);
			OptionQueryPickerBucketData bucket=getBucket(bucketKey);
			bucket.FilterToSegment(getBucketSegmentForPageIndex(pageIndex), PageSize);
			return bucket.SegmentSize;
		}

		public override string InitialValue => null;

		/// <summary>
		/// Falls back to the base index when the key column name is empty or not found in
		/// ColumnInformation.
		/// </summary>
		public override int KeyColumnIndex
		{
			get
			{
				int index = getColumnIndex(_parameters.KeyColumnName);
				return -1==index? base.KeyColumnIndex : index;
			}
		}

		public override int ValueColumnIndex => 0;

		private int getColumnIndex(string columnName)
		{
			return !string.IsNullOrEmpty(columnName) 
							? _parameters.ColumnInformation.FirstIndexOf(
									x => x.Name.AreEqual(columnName)) 
							: -1;
		}

		/// <summary>
		/// Returns a single category; display properties already shown as query columns are dropped
		/// from it.
		/// </summary>
		public override PickerClientCategory[] GetCategoriesForClient(IEnumerable<PickerClientRow> pageRows)
		{
			if (!(State.PickerParameters is OptionQueryPickerParameters parameters))
			{
				return new PickerClientCategory[] {};
			}

			var colProps = new List<string>();
			colProps.AddRange(parameters.ColumnInformation.Select(x => x.Name));

			var category = new PickerClientCategory
			{
				Index = 0,
				Id=parameters.TargetOption.Category.ClientId,
				SelMode =State.PickerParameters.AllowMultipleSelection ? "singopt" : "solo",
				SelOptDispCol = _parameters.GetCategoryDisplayFieldIndex(parameters.TargetOption.Category),
				OptionsPresent = true,
				DisplayProperties = PickerCacheUtil.GetDisplayProperties(parameters.TargetOption.Category, State)?
					.Where(x=>!colProps.Contains(x.PropId)).ToArray()
			};

			return new[] {category};
		}

		/// <summary>
		/// Parses the query with the T-SQL 120 parser. A lone SELECT is wrapped in a ROW_NUMBER
		/// query limited by a row range and reports paging as enabled; any other script is returned
		/// unchanged with paging disabled.
		/// </summary>
		private string getFullPopupQuerySql(bool applyFilter, out bool dataPagingEnabled)
		{
			StatementList stmts;
			IList<ParseError> errors;
			using (var stringReader = new System.IO.StringReader(_parameters.DataSource))
			{
				var parser = new TSql120Parser(false);
				stmts = parser.ParseStatementList(stringReader, out errors);
			}

			// Only a null statement list throws; the AggregateException carries one exception per
			// parse error with its offset and message.
			if (null == stmts)
			{
				throw new AggregateException(
						string.Format("Parsing query failed.  Error count: {0}", errors.Count),
						errors.Select(e => new InvalidOperationException(string.Format("@{0}: {1}", e.Offset, e.Message))));
			}

			bool singleSelectStmt = stmts.Statements.Count == 1 && stmts.Statements[0] is SelectStatement;

			var sb = new System.Text.StringBuilder();
			if (singleSelectStmt)
			{
				SelectStatement stmt = (SelectStatement)stmts.Statements[0];
				// A WITH clause must lead the statement, so its original text is copied ahead of
				// the outer SELECT.
				if (stmt.WithCtesAndXmlNamespaces?.FragmentLength>0) sb.Append(_parameters.DataSource.Substring(stmt.WithCtesAndXmlNamespaces.StartOffset, stmt.WithCtesAndXmlNamespaces.FragmentLength));
				// Inject our expressions
				sb.Append("SELECT RowIndex");
				foreach (PickerColumnInfo c in _parameters.ColumnInformation)
				{
					sb.Append(", ");
					sb.Append(SqlPickerUtil.EscapeName(c.Name));
				}
				sb.Append(" FROM ( ");
				sb.Append("SELECT ROW_NUMBER() OVER ( ORDER BY ");
				sb.Append(getSortClause(_parameters,State.Sort));
				sb.Append(" ) AS RowIndex, * FROM ( ");
				sb.Append(_parameters.DataSource.Substring(stmt.QueryExpression.StartOffset,stmt.QueryExpression.FragmentLength));
				sb.Append(" ) AS optionQueryResults");
				if (applyFilter)
				{
					// Filters apply only when rebuilding from UpdateState; Init passes false.
					string whereClause = SqlPickerUtil.BuildActiveFilterSqlExpr(State, null);
					if (!string.IsNullOrWhiteSpace(whereClause))
					{
						sb.Append(" WHERE ");
						sb.Append(whereClause);
					}
				}
				sb.Append(") AS indexedResults");
				// OleDb takes positional placeholders, others the named @rowLo and @rowHi;
				// LoadFromSql adds the range parameters in lo, hi order.
				sb.Append(_parameters.DataSourceConnection.ConnectionType == SavedConnectionType.OleDb ? " WHERE RowIndex BETWEEN ? AND ?" : " WHERE RowIndex BETWEEN @rowLo AND @rowHi");

				dataPagingEnabled = true;
			}
			else
			{
				sb.Append(_parameters.DataSource);
				dataPagingEnabled = false;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds a comma-separated ordering list. Each sort entry resolves its column by name
		/// first, else by index, and unresolved entries are skipped; with none left the first
		/// column is used. For example, Name descending plus index 2 gives "Name DESC, X" with X
		/// the third column's name. With paging the names are prepared for SQL, otherwise raw names
		/// serve DataView.Sort.
		/// </summary>
		private static string getSortClause(OptionQueryPickerParameters parameters,IEnumerable<PickerSort> sort)
		{
			Func<int,string> prepColumnName;
			if (parameters.DataPagingEnabled)
			{
				prepColumnName = colIndex =>
					{
						PickerColumnInfo info = resolveColumn(parameters,colIndex);
						return null != info ? SqlPickerUtil.PrepColumnName(info.Name,info,false) : null;
					};
			}
			else
			{
				prepColumnName = colIndex => resolveColumn(parameters,colIndex)?.Name;
			}

			var sortClause = new DelimitedString(", ");

			if (null!=sort)
				foreach (var s in sort)
				{
					var colIndex = null != s.ColumnName
						? parameters.ColumnInformation.FirstIndexOf(x => x.Name.AreEqual(s.ColumnName))
						: s.ColumnIndex;
					var colName = prepColumnName(colIndex);
					if (null == colName) continue;

					// No suffix leaves the default ascending order.
					var direction = PickerSort.SortOrder.Descending == s.Order ? " DESC" : null;

					sortClause.Append(colName+direction);
				}

			if (sortClause.Length == 0)
			{
				sortClause.Append(prepColumnName(0));
			}

			return sortClause.ToString();
		}

		private static PickerColumnInfo resolveColumn(OptionQueryPickerParameters parameters, int colIndex) => colIndex >= 0 && colIndex < parameters.ColumnCount ? parameters.ColumnInformation[colIndex] : null;

		/// <summary>
		/// With 5 pages per bucket, page 12 maps to bucket 2, segment 12 % 5 = 2, and bucket 2
		/// starts at page 10.
		/// </summary>
		private int getBucketKey(int pageIndex)
		{
			int bucketSize = getBucketSize();
			// Bucket sizes other than 0 are expected to lie within 4 to 10.
			Debug.Assert(bucketSize == 0 || (bucketSize>=4 && bucketSize<=10),"BucketSize is out of range ("+bucketSize+")");
			return bucketSize==0?0:pageIndex/bucketSize;
		}

		private int getFirstPageForBucketKey(int bucketKey)
		{
			int bucketSize = getBucketSize();
			return bucketSize==0?bucketKey:bucketKey*bucketSize;
		}

		private int getBucketSegmentForPageIndex(int pageIndex)
		{
			int bucketSize = getBucketSize();
			return bucketSize==0?pageIndex:pageIndex%bucketSize;
		}

		/// <summary>
		/// Holding the lock across the load means concurrent callers for one key load it once. Null
		/// or zero-row results are replaced by the shared Empty bucket.
		/// </summary>
		private OptionQueryPickerBucketData getBucket(int bucketKey)
		{
			OptionQueryPickerBucketData bucket;

			lock (_cache)
			{
				if (!_cache.TryGetValue(bucketKey, out bucket))
				{
					bucket = loadBucket(bucketKey);
					if (null == bucket || bucket.TotalRecordCount == 0) bucket = OptionQueryPickerBucketData.Empty;

					if (!DataPagingEnabled)
					{
						// Some elements only get updated when the first bucket is loaded.
						TotalRecordCount = bucket.TotalRecordCount;
						bucket.ApplySort(getSortClause(_parameters,State.Sort));
					}
					else if (-1 == TotalRecordCount && !bucket.MoreDataExists)
					{
						// The first bucket with no more data fixes the total: PageSize 20, 5 pages
						// per bucket and bucket 2 with 37 rows gives 20*10 + 37 = 237.
						TotalRecordCount = PageSize*getFirstPageForBucketKey(bucketKey) + bucket.TotalRecordCount;
					}

					if (bucketKey > _maxBucketKey) _maxBucketKey = bucketKey;
					
					_cache.Add(bucketKey,bucket);
				}
			}
			
			return bucket;
		}

		/// <summary>
		/// firstRowIndex is 0-based: bucket 2 with 5 pages of 20 starts at row 200. The fetch path
		/// chains from the previous bucket's paging token.
		/// </summary>
		private OptionQueryPickerBucketData loadBucket(int bucketKey)
		{
			int firstPage = getFirstPageForBucketKey(bucketKey);
			int firstRowIndex = firstPage*PageSize;
			return _parameters.QueryType ==DynamicQueryType.SqlStatement
				? OptionQueryPickerBucketData.LoadFromSql(_fullSql, firstRowIndex, PageSize, getBucketSize(), _parameters )
				: OptionQueryPickerBucketData.LoadFromFetch(bucketKey,firstRowIndex, PageSize, getPagingToken(bucketKey), State, _parameters);
		}

		/// <summary>
		/// Runs under getBucket's lock. Bucket 0 gets no token, and any later key needs the
		/// previous bucket cached, so fetched buckets must load in order or this throws.
		/// </summary>
		private object getPagingToken(int bucketKey)
		{
			object pagingToken=null;
			int prevBucketKey = bucketKey-1;
			if (bucketKey > 0)
			{
				OptionQueryPickerBucketData prevBucket;
				if (!_cache.TryGetValue(prevBucketKey, out prevBucket))
				{
					throw new ArgumentException($"OptionQueryPicker cache object not found. Could not find the cache item with key {prevBucketKey}.");
				}
				pagingToken = prevBucket?.PagingToken;
			}
			return pagingToken;
		}
		
		/// <summary>
		/// Holds one bucket's rows with a RowIndex column at ordinal 0, an optional filtered copy,
		/// and a read-only view over whichever table is current; page segments are chosen by
		/// filtering the view on RowIndex.
		/// </summary>
		private sealed class OptionQueryPickerBucketData
		{
			private readonly DataTable _data;
			private readonly int _keyColumnIndex;
			private readonly bool _isEmpty, _dataPagingEnabled;

			private DataView _view;
			private DataTable _filteredData;
			private bool _hasData;

			/// <summary>
			/// The Empty bucket: it has no view, so indexers, counts and keys return null, 0 or -1.
			/// </summary>
			private OptionQueryPickerBucketData()
			{
				_data = null;
				_filteredData = null;
				setView();
				MoreDataExists = false;
				_keyColumnIndex = -1;
				_isEmpty = true;
			}

			/// <summary>
			/// Without a usable key column name the key defaults to ordinal 1, the first column
			/// after RowIndex.
			/// </summary>
			private OptionQueryPickerBucketData(DataTable rowData, bool moreDataExists, string keyColumnName, bool dataPagingEnabled, object pagingToken = null)
			{
				_data = rowData;
				_filteredData = null;
				setView();

				MoreDataExists = moreDataExists;
				_dataPagingEnabled = dataPagingEnabled;
				PagingToken = pagingToken;
				if (_hasData)
				{
					// the initial row index column is always inserted as column zero:
					_keyColumnIndex = string.IsNullOrEmpty(keyColumnName)
															|| !_data.Columns.Contains(keyColumnName)
						? 1
						: _data.Columns[keyColumnName].Ordinal;
				}
				else
				{
					_keyColumnIndex = -1;
				}
			}

			/// <summary>
			/// A new view drops any earlier RowFilter and Sort; a table with no rows leaves no view
			/// and _hasData false.
			/// </summary>
			private void setView()
			{
				DataTable table = getTable();
				_hasData = !_isEmpty && table != null && table.Rows.Count > 0;
				_view = !_hasData
					? null
					: new DataView(table) { AllowDelete = false, AllowNew = false, AllowEdit = false };
			}

			/// <summary>
			/// Missing SQL or connection gives a data-less bucket. For 0-based firstRowIndex 0,
			/// pageSize 20 and pageCount 5, the parameters are 1 and 101, so 101 rows may return;
			/// the extra row signals more data and is removed. With pageCount 0 the SQL has no row
			/// range and more data is never reported.
			/// </summary>
			static public OptionQueryPickerBucketData LoadFromSql(string fullSql, int firstRowIndex, int pageSize, int pageCount, OptionQueryPickerParameters parameters)
			{
				if (null == fullSql || null == parameters.DataSourceConnection || parameters.DataSourceConnection == SavedConnection.Empty) return new OptionQueryPickerBucketData(null, false, null, parameters.DataPagingEnabled, null);

				int lastRowIndex = firstRowIndex + (pageSize * pageCount);

				RevertImpersonator iden = null;
				IDbConnection cn = null;
				IDbCommand cmd = null;
				// Impersonation is reverted for the query when the connection asks for it and
				// restored in finally.
				if (parameters.DataSourceConnection.RevertIdentity)
				{
					iden = new RevertImpersonator();
				}

				DataTable data = new DataTable();
				try
				{
					cn=ConnectionUtil.DbAcquireConnection(parameters.DataSourceConnection, Settings.ExpSettings.Site.EnvironmentName);
					cmd = cn.CreateCommand();

					cmd.CommandText = fullSql;
					cmd.CommandType = CommandType.Text;

					cmd.CommandTimeout = 30;

					// Input mappings are resolved as formula tokens against the current engine and
					// category and bound as parameters ahead of the row range.
					if (parameters.Mappings.HasInputs)
					{
						var engine= UserState.Util.GetEngineDirect(null);
						var tokenOptions = new FormulaTokenResolverSettings
						{
							PublishSet=engine.Model,
							Engine =engine,
							CategoryId = parameters.RelCategoryId
						};

						foreach (QueryMappingInfo.QueryInputMapping mapping in parameters.Mappings.SqlParamInputs)
						{
							IDbDataParameter p = cmd.CreateParameter();
							p.ParameterName = mapping.Id;
							p.Value = FormulaTokenUtil.Resolve(mapping.Source, tokenOptions);
							cmd.Parameters.Add(p);
						}
					}

					IDbDataParameter firstRowParam = cmd.CreateParameter();
					firstRowParam.ParameterName = "@rowLo";
					firstRowParam.DbType = DbType.Int32;
					firstRowParam.Value = firstRowIndex + 1; // commands are 1-indexed
					cmd.Parameters.Add(firstRowParam);

					IDbDataParameter lastRowParam = cmd.CreateParameter();
					lastRowParam.ParameterName = "@rowHi";
					lastRowParam.DbType = DbType.Int32;
					lastRowParam.Value = lastRowIndex + 1; // commands are 1-indexed, this will return one more row than requested to determine if there is more data available
					cmd.Parameters.Add(lastRowParam);

					// CloseConnection makes closing the reader close the connection.
					data.Load(cmd.ExecuteReaderWithRetry(CommandBehavior.CloseConnection));

					// Unwrapped statements lack RowIndex, so rows are numbered from 0 here;
					// wrapped ones carry 1-based ROW_NUMBER values.
					if (data.Columns[0].ColumnName != "RowIndex")
					{
						insertRowIndexColumn(0, data);
					}
				}
				catch (Exception ex)
				{
					// Errors are logged with the command text, and whatever rows were loaded,
					// possibly none, still form the bucket.
					Log.WriteException(ex, "An error occurred performing the Option Query query; unable to retrieve data.\r\n\r\n" + cmd?.CommandText);
				}
				finally
				{
					iden?.Dispose();
					cmd?.Dispose();
					cn?.Dispose();
				}

				bool moreDataExists = false;
				if (pageCount > 0)
				{
					int expectedRowCount = (pageSize*pageCount)+1;
					if (data.Rows.Count == expectedRowCount)
					{
						moreDataExists = true;
						data.Rows.RemoveAt(data.Rows.Count-1);
					}
				}

				return new OptionQueryPickerBucketData(data, moreDataExists, parameters.KeyColumnName, parameters.DataPagingEnabled);
			}

			/// <summary>
			/// Column names gain "@" plus the source attribute's display string unless the
			/// attribute is None. The 1-based page bucketKey + 1 is requested at
			/// pageSize*PrefetchPageCount rows, and RowIndex is numbered from startRow. Null means
			/// no columns or no response, which getBucket turns into Empty.
			/// </summary>
			static public OptionQueryPickerBucketData LoadFromFetch(int bucketKey, int startRow, int pageSize, object pagingToken, PickerCacheState state, OptionQueryPickerParameters parameters)
			{
				List<Column> columns = parameters.ColumnInformation.Select(c => new Column(c.Name + (c.SourceAttribute == SourceAttribute.None ? string.Empty : "@" + BindableEnumHelper.GetEnumDisplayString(c.SourceAttribute)),PickerUtil.GetColumnBaseValueType(c), c.IsTimeZoneIndependent)).ToList();
				if (!columns.Any()) return null;

				PickerFilterParseData filterParseData=new PickerFilterParseData();
				filterParseData.Init(state);
				PickerFilterParser pickerFilterParser = new PickerFilterParser(filterParseData, TimeZoneInfo.Local);
				Filter filter = pickerFilterParser.Parse();

				var sort = getOrdering(state);

				int requestPage = bucketKey + 1;
				int pageSizeRequest = pageSize * state.PrefetchPageCount;
				SimpleQuery query = new SimpleQuery(parameters.DataSource, columns, filter, sort, requestPage, pageSizeRequest, pagingToken);
				SimpleQueryResponse rsp = parameters.IntegratorQueryProxy.ExecuteQuery(query);
				if(null==rsp) return null;
				insertRowIndexColumn(startRow, rsp.Data);
				return new OptionQueryPickerBucketData(rsp.Data, rsp.MoreDataExists, parameters.KeyColumnName, parameters.DataPagingEnabled, rsp.PagingToken);
			}

			static public OptionQueryPickerBucketData Empty { get; } = new OptionQueryPickerBucketData();

			private DataTable getTable() => _filteredData ?? _data;

			/// <summary>
			/// With paging this is the first table row's RowIndex. Otherwise the view filter is
			/// cleared and the first view row read, which is 0 after ApplySort renumbered rows.
			/// </summary>
			private int getFirstRowIndex()
			{
				if (!_hasData) return -1;
				
				int firstRowIndex;
				if (_dataPagingEnabled)
				{
					firstRowIndex = Convert.ToInt32(getTable().Rows[0][0]);
				}
				else
				{
					_view.RowFilter = "";
					firstRowIndex = Convert.ToInt32(_view[0][0]);
				}
					
				return firstRowIndex;
			}

			/// <summary>
			/// The segment is bounded by MiscUtil.ToRange between 0 and the last segment. With
			/// first RowIndex 41, pageSize 20 and segment 2, rows 81 to 100 remain visible.
			/// </summary>
			public void FilterToSegment(int segmentIndex, int pageSize)
			{
				if (!_hasData) return;
				segmentIndex = MiscUtil.ToRange(segmentIndex, 0, calcMaxSegment(pageSize));
				int index = getFirstRowIndex();
				int loRow = index+segmentIndex*pageSize;
				int hiRow = index+(segmentIndex+1)*pageSize-1;

				_view.RowFilter = string.Format("RowIndex >= {0} AND RowIndex <= {1}", loRow, hiRow);
			}

			/// <summary>
			/// When the column filters match something, matching rows are copied into a new table
			/// with RowIndex renumbered from 1; otherwise the filtered copy is dropped. A new view
			/// is then built and sorted.
			/// </summary>
			public void ApplyFilterAndSort(PickerColumnSet columnSet, string sortClause, bool exactMatch, LogicalOp defaultFilterStyle)
			{
				if (!_hasData) return;

				// construct a new DataTable if a filter exists.
				OptionQueryFilter oqFilter=new OptionQueryFilter(defaultFilterStyle, columnSet, exactMatch);
				if (oqFilter.Any())
				{
					DataTable workTable=new DataTable();

					foreach (DataColumn c in _data.Columns)
					{
						workTable.Columns.Add(c.ColumnName,c.DataType);
					}

					int index=0;
					int colCount = _data.Columns.Count;
					foreach (DataRow srcRow in _data.Rows)
					{
						if(!oqFilter.Apply(srcRow))continue;

						object[] rowArray=new object[colCount];
						rowArray[0]=++index;
						Array.Copy(srcRow.ItemArray,1,rowArray,1,colCount-1);
						
						workTable.Rows.Add(rowArray);
					}
					_filteredData = workTable;
				}
				else _filteredData = null;

				setView();
			
				if (!string.IsNullOrWhiteSpace(sortClause))
				{
					ApplySort(sortClause);
				}
			}

			/// <summary>
			/// Sorting does not reorder RowIndex values, so they are rewritten to view positions 0,
			/// 1, ... in the underlying table, letting segment filters follow the sorted order.
			/// </summary>
			public void ApplySort(string sortClause)
			{
				if (null!=_view)
				{
					_view.Sort = sortClause;
					// the view movement interferes with the 'row index' column when sorted,
					// so the indexes are updated to compensate
					updateRowIndexes(_view);
				}
			}
			/// <summary>
			/// 45 rows with pageSize 20 gives (45-1)/20 = 2, the third segment.
			/// </summary>
			private int calcMaxSegment(int pageSize)
			{
				return (TotalRecordCount-1)/pageSize;
			}

			/// <summary>
			/// Positions are relative to the view's current segment filter and sort.
			/// </summary>
			public object this[int row, int col] => _hasData ? _view[row][col] : null;

			public int SegmentCount(int pageSize) => _hasData ? calcMaxSegment(pageSize)+1 : 0;

			public bool MoreDataExists { get; }

			public int TotalRecordCount => _hasData ? getTable().Rows.Count : 0;

			public int SegmentSize => _hasData ? _view.Count : 0;

			public object PagingToken { get; }

			public string GetRowKey(int rowId)
			{
				string key = null;
				if (_hasData)
				{
					var data = _view[rowId][_keyColumnIndex];
					if (data != null)
						key = data.ToString();
				}
				return key;
			}

			/// <summary>
			/// Resolves columns by index only, unlike getSortClause, which also resolves names.
			/// </summary>
			static private IEnumerable<Order> getOrdering(PickerCacheState state)
			{
				var orderBy=new List<Order>();
				foreach (PickerSort sort in state.Sort)
				{
					Order.OrderDirection direction=PickerSort.SortOrder.Descending == sort.Order ? Order.OrderDirection.DESC : Order.OrderDirection.ASC;
					string colName = null;
					int colIndex = sort.ColumnIndex;
					if (colIndex >= 0 && colIndex < state.PickerParameters.ColumnCount)
					{
						colName = state.PickerParameters.ColumnInformation[colIndex].Name;
					}
					if (null == colName) continue;
					orderBy.Add(new Order(colName,direction));
				}
				return orderBy;
			}

			/// <summary>
			/// Adds an int RowIndex at ordinal 0 and numbers the rows consecutively from rowIndex.
			/// </summary>
			static private void insertRowIndexColumn(int rowIndex, DataTable dt)
			{
				dt.Columns.Add("RowIndex",typeof(int)).SetOrdinal(0);
				for (int i=0;i<dt.Rows.Count;i++)
				{
					dt.Rows[i][0]=rowIndex++;
				}
			}

			private void updateRowIndexes(DataView view)
			{
				for (int i = 0; i < view.Count; ++i)
				{
					view[i].Row[0] = i;
				}
			}
		}
	}
}
