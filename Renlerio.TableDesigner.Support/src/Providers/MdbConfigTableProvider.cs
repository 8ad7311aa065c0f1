/*
 * Stores and reads the designer's configuration for one publish set in an Access database: lists,
 * lookups, queries, option, inbound-property and extension queries, properties, formulas and
 * languages. Reads and row-level writes go through an OLE DB session opened from the connection
 * string. Schema work such as views, indexes, renames and drops goes through a DAO session opened
 * on the file path taken from that same string. Almost every method opens its own session, does
 * its work inside a try block, and on failure calls Rollback on that session before rethrowing.
 * PreloadAllTableDefs fills in-memory caches of table, view, index and column names, and the
 * schema lookups check those caches before they open the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support.DatabaseHelpers;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.Util;
using Renlerio.TableDesigner.Support.ModelInboundProperties.Model;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Providers
{
	/// <summary>
	/// Provider for the Access (MDB) back end. Each public-facing operation is self-contained: it
	/// opens a session, runs a fixed sequence of calls on it, and disposes it. Callers never hold a
	/// session across calls.
	/// </summary>
	public sealed class MdbConfigTableProvider : ConfigTableProviderBase
	{
		#region Fields

		/// <summary>
		/// File path taken from the connection string. Every DAO session is opened on this path,
		/// while OLE DB sessions use ConnectionString itself, so both must point at the same
		/// database.
		/// </summary>
		private readonly string _mdbFilePath;
		/// <summary>
		/// Lock object that guards only the lazy load of _tableNames.
		/// </summary>
		private readonly object _getTableNamesSync = new object();

		/// <summary>
		/// Lazily loaded by getTableNames and kept for the life of the instance.
		/// </summary>
		private HashSet<string> _tableNames;
		/// <summary>
		/// Set only by PreloadAllTableDefs. While it is false, getTableAndViewNames ignores the
		/// preloaded name sets and reads the file.
		/// </summary>
		private bool _usePreloadedDefs;
		/// <summary>
		/// Table and view name sets captured by preloadAllTableAndViewNames. They are used only
		/// while _usePreloadedDefs is true.
		/// </summary>
		private HashSet<string> _preloadedTableNames;
		private HashSet<string> _preloadedViewNames;
		/// <summary>
		/// Preloaded caches keyed by "look:&lt;name&gt;" or "list:&lt;name&gt;". They stay null
		/// until fillAllIndexFieldNames runs. Once they are non-null, getIndexNames, getColumnDefs
		/// and GetColumnDefs consult them whether or not _usePreloadedDefs is set.
		/// </summary>
		private Dictionary<string, HashSet<string>> _allIndexFieldNames;
		private Dictionary<string, List<ConfigTableColumnDef>> _allColumnDefs;

		#endregion

		#region Constructors

		/// <summary>
		/// Target of both public constructors. The publish-set identifier is already resolved here,
		/// so this constructor does not query the database itself.
		/// </summary>
		internal MdbConfigTableProvider(PublishSetIdentifier pubSetId, string connectionString)
			: base(pubSetId, connectionString)
		{
			// Both kinds of session depend on this value. DAO calls use the extracted path, OLE DB
			// calls use the full connection string.
			_mdbFilePath = MdbCommon.ExtractMdbPath(connectionString);
		}

		/// <summary>
		/// Looks up the publish set by GUID before the base constructor runs. An unknown GUID
		/// throws ArgumentException, so no provider is created.
		/// </summary>
		public MdbConfigTableProvider(Guid publishSetGuid, string connectionString)
			: this(ResolvePubSetId(publishSetGuid, connectionString), connectionString)
		{
			// empty
		}

		/// <summary>
		/// Same as the GUID overload, but resolves by the integer publish-set id.
		/// </summary>
		public MdbConfigTableProvider(int publishSetId, string connectionString)
			: this(ResolvePubSetId(publishSetId, connectionString), connectionString)
		{
			// empty
		}

		#endregion

		#region Methods

		#region Read

		/// <summary>
		/// Double-checked lazy load. The outer null test skips the lock once the set is loaded. The
		/// inner test stops a second thread that was waiting on the lock from opening another
		/// session and reloading the set.
		/// </summary>
		private HashSet<string> getTableNames()
		{
			if (null == _tableNames)
			{
				lock (_getTableNamesSync)
				{
					if (null == _tableNames)
					{
						using (var cn = MdbOleDbSession.Open(ConnectionString))
						{
							_tableNames = cn.GetTableNames();
						}
					}
				}
			}
			return _tableNames;
		}

		internal override List<ConfigList> GetLists()
		{
			return readLists();
		}

		/// <summary>
		/// Reads with the id filter applied and returns the first match. An empty result gives null
		/// instead of throwing.
		/// </summary>
		internal override ConfigList GetList(string listId)
		{
			var lists = readLists(listId);
			return (null == lists || 0 == lists.Count) ? null : lists[0];
		}

		internal override List<ConfigLookup> GetLookups()
		{
			return readLookups();
		}

		internal override ConfigLookup GetLookup(string lookupId)
		{
			var lookups = readLookups(lookupId);
			return (null == lookups || 0 == lookups.Count) ? null : lookups[0];
		}

		internal override List<ConfigQuery> GetQueries()
		{
			return readQueries();
		}

		internal override ConfigQuery GetQuery(string queryId)
		{
			var queries = readQueries(queryId);
			return (null == queries || 0 == queries.Count) ? null : queries[0];
		}

		internal override List<ConfigOptionQuery> GetOptionQueries()
		{
			return readOptionQueries();
		}

		/// <summary>
		/// FirstOrDefault makes an empty result null. The extra null test covers a null list from
		/// the reader.
		/// </summary>
		internal override ConfigOptionQuery GetOptionQuery(string optQueryId)
		{
			var optQueries = readOptionQueries(optQueryId);
			return (null == optQueries)
				? null
				: optQueries.FirstOrDefault();
		}

		internal override List<ConfigInboundPropQuery> GetInboundPropQueries()
		{
			return readInboundPropQueries();
		}

		internal override ConfigInboundPropQuery GetInboundPropQuery(string inboundPropQueryId)
		{
			var inboundPropQueries = readInboundPropQueries(inboundPropQueryId);
			return (null == inboundPropQueries)
				? null
				: inboundPropQueries.FirstOrDefault();
		}

		/// <summary>
		/// Computes the next sequence number as the stored maximum plus one. For example, a maximum
		/// of 7 gives 8. When the aggregate comes back as DBNull because nothing is stored yet, the
		/// initial 1 is returned.
		/// </summary>
		internal override int GetNextInboundPropQuerySeqNo()
		{
			/* Start with an initial value of 1 */
			int seqNo = 1;
			var sql = MdbSqlGenerator.GetSql_NextInboundPropQuerySeqNo();
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					using (var cmd = cn.CreateCommand(sql))
					{
						cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
						// ExecuteScalar returns the first column of the first row. The value is
						// cast straight to int, so the generated SQL must yield an integer or
						// DBNull.
						var result = cmd.ExecuteScalar();
						if (result != DBNull.Value)
						{
							/* When a max value was returned, increment it and return it
							 * otherwise, the initial value of 1 will be returned */
							seqNo = (int)result + 1;
						}
					}
				}
				catch (Exception ex)
				{
					// The exception is logged first and then rethrown unchanged. Unlike most
					// methods here, it does not call Rollback, because this command only reads.
					Log.WriteException(ex);
					throw;
				}
			}
			return seqNo;
		}

		internal override List<ConfigExtQuery> GetExtQueries()
		{
			return readExtensionQueries();
		}

		internal override ConfigExtQuery GetExtQuery(string extQueryId)
		{
			var queries = readExtensionQueries(extQueryId);
			return (null == queries) ? null : queries.FirstOrDefault();
		}

		/// <summary>
		/// Marks each table whose physical table or view name is absent from the database. Tables
		/// with no source, and those backed by a runtime formula, are skipped and keep their
		/// current flag. The name sets come from the preload when it is active, or from one
		/// read-only DAO pass otherwise.
		/// </summary>
		internal override void FlagMissingInDatabase(IEnumerable<ConfigTableBase> tables)
		{
			HashSet<string> tableNames;
			HashSet<string> viewNames;
			getTableAndViewNames(out tableNames, out viewNames);

			foreach (var t in tables)
			{
				if (null != t.Source && ConfigTableSourceType.RuntimeFormula != t.Source.Type)
				{
					// The flag is set when either of the two names is missing from its set.
					t.IsMissingInDatabase = !tableNames.Contains(t.InternalTableName) ||
											!viewNames.Contains(t.InternalViewName);
				}
			}
		}

		#region Copy

		/// <summary>
		/// Returns the preloaded sets when _usePreloadedDefs is on. Otherwise it opens a read-only
		/// DAO session and fills only the sets that are still null. After a preload, no database
		/// access happens at all.
		/// </summary>
		private void getTableAndViewNames(out HashSet<string> tableNames, out HashSet<string> viewNames)
		{
			tableNames = _usePreloadedDefs ? _preloadedTableNames : null;
			viewNames = _usePreloadedDefs ? _preloadedViewNames : null;
			if (null == tableNames || null == viewNames)
			{
				using (var daoCn = MdbDaoSession.OpenReadOnly(_mdbFilePath))
				{
					try
					{
						if (null == tableNames)
							tableNames = new HashSet<string>(daoCn.GetAllTableNames());
						if (null == viewNames)
							viewNames = new HashSet<string>(daoCn.GetAllViewNames());
					}
					catch
					{
						daoCn.Rollback();
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Copies a table definition under newName and optionally its rows. Only lists and lookups
		/// get column definitions. For the four query kinds newColumnDefs stays null, so the
		/// data-copy block below never runs for them. A table type that matches no case leaves
		/// newTable null, and null is returned.
		/// </summary>
		internal override ConfigTableBase CopyTable(ConfigTableBase table, string newName, bool copyData)
		{
			List<ConfigTableColumnDef> newColumnDefs =
				(table.TableType != ConfigTableType.Query &&
				 table.TableType != ConfigTableType.ExtensionQuery &&
				 table.TableType != ConfigTableType.OptionQuery &&
				 table.TableType != ConfigTableType.InboundPropQuery)
					? table.GetColumnDefs()
					: null;

			bool hasLocs = false;
			ConfigTableBase newTable = null;
			switch (table.TableType)
			{
				case ConfigTableType.List:
					var list = (ConfigList)table;
					var langTable = list.GetLangTable();
					// Checked on the source list before anything is created. When it is true, the
					// copy gets its own localization schema here, and its localization rows are
					// copied later with the data.
					hasLocs = langTable.HasSchema() && langTable.HasLocalizations();

					var newList = new ConfigList(list) { Id = newName };
					CreateList(newList, newColumnDefs);
					if (hasLocs)
						CreateListLangSchema(newList.GetLangTable());
					newTable = newList;
					break;

				case ConfigTableType.Lookup:
					var lookup = new ConfigLookup((ConfigLookup)table) { Id = newName };
					CreateLookup(lookup, newColumnDefs);
					newTable = lookup;
					break;

				case ConfigTableType.Query:
					var query = new ConfigQuery((ConfigQuery)table) { Id = newName };
					// The copy points at a formula id derived from the new name. References inside
					// the formula text are rewritten in the same way. For example, copying "Sizes"
					// to "Sizes2" turns "QueryFormula_Sizes" into "QueryFormula_Sizes2".
					// CreateQuery then stores both the master record and the source.
					query.Source.Text = ConfigQuery.ToFormulaId(newName);
					var querySrc = (ConfigQueryFormulaSource)query.Source;
					querySrc.FormulaText = querySrc.FormulaText.Replace("QueryFormula_" + table.Id, "QueryFormula_" + newName);
					CreateQuery(query);

					newTable = query;
					break;

				case ConfigTableType.ExtensionQuery:
					var extQuery = new ConfigExtQuery((ConfigExtQuery)table) { Id = newName };
					extQuery.Source.Text = table.Source.Text;
					CreateExtQuery(extQuery);

					newTable = extQuery;
					break;

				case ConfigTableType.OptionQuery:
					var optQuery = new ConfigOptionQuery((ConfigOptionQuery)table) { Id = newName };
					optQuery.Source.Text = table.Source.Text;
					CreateOptionQuery(optQuery);

					newTable = optQuery;
					break;

				case ConfigTableType.InboundPropQuery:
					var inboundPropQuery = new ConfigInboundPropQuery((ConfigInboundPropQuery)table) { Id = newName };
					inboundPropQuery.Source.Text = table.Source.Text;
					CreateInboundPropQuery(inboundPropQuery);

					newTable = inboundPropQuery;
					break;
			}

			if (copyData && null != newTable && null != newColumnDefs)
			{
				// Puts the internal id column first when it is not already in the list, so id
				// values are copied along with the other columns.
				var copyColDefs = getColDefsWithId(table.TableType, newColumnDefs);
				using (var cn = MdbOleDbSession.Open(ConnectionString))
				{
					try
					{
						cn.CopyTableData(table, newTable, copyColDefs.Select(c => c.Name));
						var cTable = table as ConfigList;
						if (null != cTable && hasLocs)
							cn.CopyListLocalizations(cTable, cTable.GetDetailColumns(), (ConfigList)newTable);
					}
					catch
					{
						cn.Rollback();
						throw;
					}
				}
			}

			return newTable;
		}

		/// <summary>
		/// The nested initializer sets Text on the Source object that the copy constructor
		/// produced, giving it the new formula id. Old formula names in the formula text are then
		/// replaced, but only when the source is a runtime source with non-empty text.
		/// CreateListRuntime writes the master record and then the source.
		/// </summary>
		internal override RuntimeList CopyRuntimeList(RuntimeList table, string newName)
		{
			var newTable = new RuntimeList(table) { Id = newName, Source = { Text = ConfigTableRuntimeSource.ToFormulaId(newName) } };
			var rSrc = newTable.Source as ConfigTableRuntimeSource;
			if (!string.IsNullOrEmpty(rSrc?.FormulaText))
				rSrc.FormulaText = rSrc.FormulaText.Replace("RuntimeListFormula_" + table.Id, "RuntimeListFormula_" + newName);

			CreateListRuntime(newTable);
			return newTable;
		}

		/// <summary>
		/// A derived copy takes its columns from the new list's initial column definitions, not
		/// from the source's view. No rows are copied.
		/// </summary>
		internal override DerivedList CopyDerivedList(DerivedList sourceTable, string newName)
		{
			var newTable = new DerivedList(sourceTable) { Id = newName };
			var newColDefs = newTable.GetInitialColumnDefs();

			CreateListDerived(newTable, newColDefs);
			return newTable;
		}

		#endregion

		#region ConfigProp

		internal override List<ConfigPropertySpecSpecific> GetConfigProperties_Specific(ConfigPropertyFilter filter)
		{
			return readConfigProps_Specific(filter);
		}

		internal override List<ConfigPropertySpecRelative> GetConfigProperties_Relative(ConfigPropertyFilter filter)
		{
			return readConfigProps_Relative(filter);
		}

		internal override List<ConfigPropertySpecSpecific> GetConfigProperties_Context(ConfigPropertyFilter filter)
		{
			return readConfigProps_Context(filter);
		}

		/// <summary>
		/// Passes an empty filter so that only the spec narrows the query, then returns the first
		/// match or null.
		/// </summary>
		internal override ConfigPropertySpecSpecific GetConfigProperty_Specific(ConfigPropertySpecBase propertySpec)
		{
			var configProps = readConfigProps_Specific(new ConfigPropertyFilter(), propertySpec);
			if (null != configProps && configProps.Count > 0)
				return configProps[0];
			return null;
		}

		internal override ConfigPropertySpecRelative GetConfigProperty_Relative(ConfigPropertySpecBase propertySpec)
		{
			var configProps = readConfigProps_Relative(new ConfigPropertyFilter(), propertySpec);
			if (null != configProps && configProps.Count > 0)
				return configProps[0];
			return null;
		}

		#endregion

		#region Validation

		/// <summary>
		/// Lists every formula of the publish set. Columns 0 to 4 map to id, two nullable text
		/// fields and two type codes. Each type code is the first character of its column cast to
		/// the enum, so only that character matters. A null runtime type becomes the enum default.
		/// </summary>
		internal override List<ConfigFormulaInfo> GetConfigFormulas()
		{
			var formulaInfos = new List<ConfigFormulaInfo>();
			var sql = MdbSqlGenerator.GetSQL_FormulaList();
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
					using (var rdr = cmd.ExecuteReader())
					{
						while (rdr.Read())
						{
							formulaInfos.Add(new ConfigFormulaInfo(
								rdr.GetString(0),
								(rdr.IsDBNull(1) ? null : rdr.GetString(1)),
								(rdr.IsDBNull(4) ? null : rdr.GetString(4)),
								(FormulaType)rdr.GetString(2)[0],
								(rdr.IsDBNull(3) ? default(RuntimeType) : (RuntimeType)rdr.GetString(3)[0])));
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			return formulaInfos;
		}

		internal override ConfigFormulaInfo GetConfigFormula(string formulaId)
		{
			// A null or empty id returns null without opening a session. readLists and readQueries
			// rely on this when a row has no formula id.
			if (string.IsNullOrEmpty(formulaId))
				return null;

			ConfigFormulaInfo formulaInfo = null;
			var sql = MdbSqlGenerator.GetSQL_SelectFormula();
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
					cmd.Parameters.AddWithValue("@formulaId", formulaId);
					using (var rdr = cmd.ExecuteReader())
					{
						if (rdr.Read())
						{
							// Built from the requested id rather than column 0. Only the first row
							// is used, and no row leaves the result null.
							formulaInfo = new ConfigFormulaInfo(
								formulaId,
								(rdr.IsDBNull(1) ? null : rdr.GetString(1)),
								(rdr.IsDBNull(4) ? null : rdr.GetString(4)),
								(FormulaType)rdr.GetString(2)[0],
								(rdr.IsDBNull(3) ? default(RuntimeType) : (RuntimeType)rdr.GetString(3)[0]));
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			return formulaInfo;
		}

		#endregion

		#region Create/Update

		/// <summary>
		/// Creates the physical table, then the view over it, then the master record. The view
		/// needs the table to exist first. Any failure rolls back the session and rethrows.
		/// </summary>
		internal override void CreateList(ConfigList newList, List<ConfigTableColumnDef> initialColumns)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.CreateTable(newList, initialColumns);
					cn.CreateView(newList, initialColumns);
					cn.Insert_ListMaster(newList);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Runtime lists have no physical table or view, so only the master record is inserted. The
		/// source is written afterwards in a separate session, and only when it has text. That call
		/// casts the source to ConfigTableRuntimeSource, so any other source type throws
		/// InvalidCastException after the master record has already been written.
		/// </summary>
		internal override void CreateListRuntime(ConfigList newList)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.Insert_ListMaster(newList);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			if (null != newList.Source && !string.IsNullOrEmpty(newList.Source.Text))
				UpdateRuntimeListSource((ConfigTableRuntimeSource)newList.Source);
		}

		/// <summary>
		/// A derived list gets a derived view and a master record, but no table of its own.
		/// </summary>
		internal override void CreateListDerived(ConfigList newList, List<ConfigTableColumnDef> initialColumns)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.CreateDerivedView(newList, initialColumns);
					cn.Insert_ListMaster(newList);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Same table, view, master sequence as CreateList, but the record goes into the lookup
		/// master.
		/// </summary>
		internal override void CreateLookup(ConfigLookup newLookup, IList<ConfigTableColumnDef> initialColumns)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.CreateTable(newLookup, initialColumns);
					cn.CreateView(newLookup, initialColumns);
					cn.Insert_LookupMaster(newLookup);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Inserts the query master record. The formula source is then stored in its own session,
		/// only when it has text.
		/// </summary>
		internal override void CreateQuery(ConfigQuery newQuery)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.Insert_QueryMaster(newQuery);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			if (null != newQuery.Source && !string.IsNullOrEmpty(newQuery.Source.Text))
				UpdateQuerySource((ConfigQueryFormulaSource)newQuery.Source);
		}

		internal override void CreateOptionQuery(ConfigOptionQuery newQuery)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.Insert_OptionQuery(newQuery);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override void CreateInboundPropQuery(ConfigInboundPropQuery newQuery)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.Insert_InboundPropQuery(newQuery);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override void CreateExtQuery(ConfigExtQuery newQuery)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.Insert_ExtensionQuery(newQuery);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		#region Performance

		/// <summary>
		/// Loads the table and view names first, then switches on their use, then fills the index
		/// and column caches. Those caches take effect as soon as they are assigned, whatever the
		/// flag says.
		/// </summary>
		internal override void PreloadAllTableDefs()
		{
			preloadAllTableAndViewNames();
			_usePreloadedDefs = true;
			fillAllIndexFieldNames();
		}

		/// <summary>
		/// Maps a physical table or view name to a cache key and type. A name with the lookup
		/// prefix becomes "look:" plus the name with its first ten characters removed, and a
		/// list-prefix name becomes "list:" plus the same remainder. Any other name gives null and
		/// is ignored. Cache hits later depend on this key equalling getTableKey's "look:"/"list:"
		/// plus table.Id.
		/// </summary>
		private Tuple<string, ConfigTableType> getTableInfo(string tableDefName)
		{
			if (tableDefName.StartsWith(PrefixLookupTable))
				return Tuple.Create("look:" + tableDefName.Substring(10), ConfigTableType.Lookup);
			if (tableDefName.StartsWith(PrefixList))
				return Tuple.Create("list:" + tableDefName.Substring(10), ConfigTableType.List);
			return null;
		}

		/// <summary>
		/// Builds the key used to read the preload caches. Types other than list and lookup fall
		/// back to the bare Id, which getTableInfo never produces, so those types always miss the
		/// cache.
		/// </summary>
		private string getTableKey(ConfigTableBase table)
		{
			if (ConfigTableType.List == table.TableType)
				return "list:" + table.Id;
			if (ConfigTableType.Lookup == table.TableType)
				return "look:" + table.Id;
			return table.Id;
		}

		private string getIndexName(string dbName)
		{
			return PrefixIndex + dbName;
		}

		private void preloadAllTableAndViewNames()
		{
			HashSet<string> tableNames;
			HashSet<string> viewNames;
			getTableAndViewNames(out tableNames, out viewNames);
			_preloadedTableNames = tableNames;
			_preloadedViewNames = viewNames;
		}

		/// <summary>
		/// Makes two passes over one read-only DAO session. The first walks the table definitions
		/// and, for lookups only, records the fields of the index named PrefixIndex plus the table
		/// name. The second walks the query definitions and builds column definitions, marking a
		/// field as index when it is in that lookup's recorded set. The passes must run in this
		/// order so that the index sets exist before any columns are built. Dictionary.Add throws
		/// if two objects produce the same key.
		/// </summary>
		private void fillAllIndexFieldNames()
		{
			_allIndexFieldNames = new Dictionary<string, HashSet<string>>();
			_allColumnDefs = new Dictionary<string, List<ConfigTableColumnDef>>();

			using (var daoCn = MdbDaoSession.OpenReadOnly(_mdbFilePath))
			{
				/* Table Columns + Indexes fill */
				foreach (Microsoft.Office.Interop.Access.Dao.TableDef dbTable in daoCn.Database.TableDefs)
				{
					var tableInfo = getTableInfo(dbTable.Name);
					if (tableInfo != null)
					{
						var configTableKey = tableInfo.Item1;
						var configTableType = tableInfo.Item2;

						if (ConfigTableType.Lookup == configTableType)
						{
							/* Fill Index Field Names */
							var dbIndexName = getIndexName(dbTable.Name);
							foreach (Microsoft.Office.Interop.Access.Dao.Index daoIndex in dbTable.Indexes)
							{
								if (daoIndex.Name == dbIndexName)
								{
									var indexFieldNames = new HashSet<string>();
									foreach (Microsoft.Office.Interop.Access.Dao.Field field in daoIndex.Fields)
										indexFieldNames.Add(field.Name);
									_allIndexFieldNames.Add(configTableKey, indexFieldNames);
								}
							}
						}
					}
				}

				/* Query Columns + Indexes fill */
				foreach (Microsoft.Office.Interop.Access.Dao.QueryDef dbQuery in daoCn.Database.QueryDefs)
				{
					var tableInfo = getTableInfo(dbQuery.Name);
					if (tableInfo != null)
					{
						var configTableKey = tableInfo.Item1;
						var configTableType = tableInfo.Item2;

						var columnDefs = new List<ConfigTableColumnDef>();
						// Lists never have an entry in the index map, so all their columns are
						// built with isIndex false.
						var indexNames = _allIndexFieldNames.ContainsKey(configTableKey) ? _allIndexFieldNames[configTableKey] : null;
						foreach (Microsoft.Office.Interop.Access.Dao.Field daoField in dbQuery.Fields)
						{
							var isIndex = null != indexNames && indexNames.Contains(daoField.Name);
							var columnDef = daoField.ToConfigTableColumnDef(configTableType, isIndex);
							columnDefs.Add(columnDef);
						}

						_allColumnDefs.Add(configTableKey, columnDefs);
					}
				}
			}
		}

		/// <summary>
		/// Only lookups have index fields. Any other type gives null. Once the preload cache
		/// exists, it is the only source, and a key missing from it gives null without falling back
		/// to the database. Before a preload, the fields are read through daoCn.
		/// </summary>
		private HashSet<string> getIndexNames(MdbDaoSession daoCn, ConfigTableBase table)
		{
			HashSet<string> indexNames = null;
			if (ConfigTableType.Lookup == table.TableType)
			{
				if (null != _allIndexFieldNames)
				{
					/* use preloaded key values, if available... */
					_allIndexFieldNames.TryGetValue(getTableKey(table), out indexNames);
				}
				else if (null != daoCn)
				{
					indexNames = new HashSet<string>(daoCn.GetIndexFieldNames(table));
				}
			}
			return indexNames;
		}

		/// <summary>
		/// Falls back to reading the view's field definitions through daoCn when there is no cache
		/// or the key is missing. In that case daoCn must not be null.
		/// </summary>
		private List<ConfigTableColumnDef> getColumnDefs(MdbDaoSession daoCn, ConfigTableBase table, HashSet<string> indexNames)
		{
			List<ConfigTableColumnDef> columnDefs = null;
			/* use preloaded key values, if available... */
			if (null == _allColumnDefs ||
				!_allColumnDefs.TryGetValue(getTableKey(table), out columnDefs))
				columnDefs = daoCn.GetViewFieldDefs(table, indexNames);
			return columnDefs;
		}

		/// <summary>
		/// Returns the view's column definitions without the internal id column. On a cache hit, no
		/// session is opened. On a miss, it reads the index names and then the view fields from a
		/// read-only DAO session, and if no definitions come back, null is returned.
		/// </summary>
		internal override List<ConfigTableColumnDef> GetColumnDefs(ConfigTableBase table)
		{
			List<ConfigTableColumnDef> columnDefs = null;
			if (null != _allColumnDefs && _allColumnDefs.TryGetValue(getTableKey(table), out columnDefs))
			{
				columnDefs = columnDefs.Where(f => f.Name != InternalIdColumnName).ToList();
			}
			else
			{
				using (var daoCn = MdbDaoSession.OpenReadOnly(_mdbFilePath))
				{
					try
					{
						var indexNames = getIndexNames(daoCn, table);
						var fieldDefs = getColumnDefs(daoCn, table, indexNames);
						if (null != fieldDefs)
						{
							columnDefs = fieldDefs.Where(f => f.Name != InternalIdColumnName).ToList();
						}
					}
					catch
					{
						daoCn.Rollback();
						throw;
					}
				}
			}
			return columnDefs;
		}

		#endregion

		internal override void UpdateColumn(ConfigTableBase table, ConfigTableColumnDef updatedColumnDef)
		{
			// Returns early when the definition reports no change, so no writable session is
			// opened.
			if (!updatedColumnDef.HasAnyChange)
				return;

			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					// The updater is given no column list and no lookup usages because only this
					// one definition is changed.
					using (var updater = new MdbTableSchemaUpdater(daoCn, table, null, null))
						updater.UpdateColumnDef(updatedColumnDef);
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Rebuilds a table's columns to match newColumnDefs and then puts them in that order. The
		/// internal id column is prepended when missing; for example, [A, B] becomes [Id, A, B],
		/// while [A, Id, B] is kept as given. Lookup usages are read first, in a separate OLE DB
		/// session, so they are available to the updater before the DAO session opens.
		/// </summary>
		internal override void UpdateSchema(ConfigTableBase table, List<ConfigTableColumnDef> newColumnDefs)
		{
			var lookupUsages = getLookupUsages(table);
			var colDefsWithId = getColDefsWithId(table.TableType, newColumnDefs);

			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					using (var updater = new MdbTableSchemaUpdater(daoCn, table, colDefsWithId, lookupUsages))
					{
						updater.UpdateColumnDefs();
						updater.ReorderColumns(colDefsWithId);
					}
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Non-lookups get an empty list. For lookups, each row yields an int and two strings from
		/// columns 0 to 2. This read has no rollback handling of its own.
		/// </summary>
		private List<LookupUsage> getLookupUsages(ConfigTableBase table)
		{
			var lookupUsages = new List<LookupUsage>();
			if (table is ConfigLookup)
			{
				using (var cn = MdbOleDbSession.Open(ConnectionString))
				using (var cmd = cn.CreateCommand(MdbSqlGenerator.GetSQL_SelectLookupUsage()))
				{
					cmd.Parameters.AddWithValue("@lookupId", table.Id);
					using (var rdr = cmd.ExecuteReader())
					{
						while (rdr.Read())
						{
							lookupUsages.Add(new LookupUsage(rdr.GetInt32(0), rdr.GetString(1), rdr.GetString(2)));
						}
					}
				}
			}
			return lookupUsages;
		}

		/// <summary>
		/// Selects the columns before reading. A list gets SeqNo and its value column. A lookup
		/// gets its index field names. A localization detail first has its cross-tab view built and
		/// gets no column list. Config tables are read through their view. Every other table must
		/// be a ConfigLang, or the cast throws, and it is read from its language table with the
		/// filters.
		/// </summary>
		internal override DataTable GetData(DesignableTableBase table, IEnumerable<TableViewFilter> filters = null)
		{
			var configTable = table as ConfigTableBase;

			List<string> colNames = null;
			switch (table.TableType)
			{
				case ConfigTableType.List:
					colNames = new List<string> { "SeqNo", ((ConfigList)table).ValueColumnName };
					break;
				case ConfigTableType.Lookup:
					using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
					{
						try
						{
							colNames = daoCn.GetIndexFieldNames(configTable);
						}
						catch
						{
							daoCn.Rollback();
							throw;
						}
					}
					break;
				case ConfigTableType.Localization:
					var cLang = table as ConfigListLangDetail;
					if (null != cLang)
					{
						using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
						{
							try
							{
								daoCn.CreateListLangCrossTabView(cLang);
							}
							catch
							{
								daoCn.Rollback();
								throw;
							}
						}
					}
					break;
			}

			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					if (null != configTable)
						return cn.ReadDataTableFromView(configTable, colNames);

					var dt = cn.ReadDataTableFromLangTable((ConfigLang)table, filters);
					if (table is ConfigLangStrings)
						dt.TableName = ((ConfigLangStrings)table).BaseTableName;
					return dt;
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Config tables are written through their view. Language tables are written to the
		/// language table, then their null rows are deleted, and a strings table is also written to
		/// its strings table first and culled last. A table that is neither kind writes nothing.
		/// </summary>
		internal override void SaveData(DesignableTableBase table, DataTable data )
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					var configTable = table as ConfigTableBase;
					var cLang = table as ConfigLang;
					if (null != configTable)
					{
						cn.WriteDataTableToView(configTable, data );
					}
					else if( null != cLang )
					{
						var cStrings = cLang as ConfigLangStrings;
						DataRow[] modRows = null;
						if (null != cStrings)
						{
							// The Modified and Added rows are captured before
							// WriteDataTableToStringsTable runs, so the set reflects the caller's
							// edits rather than whatever state that call leaves behind. For
							// non-strings tables modRows stays null.
							modRows = data.AsEnumerable()
								.Where(r => DataRowState.Modified == r.RowState ||
											DataRowState.Added == r.RowState)
								.ToArray();

							cn.WriteDataTableToStringsTable(cStrings, data);
						}
						cn.WriteDataTableToLangTable(cLang, data, modRows);
						cn.DeleteLangTableNulls(cLang);
						if (null != cStrings)
							cn.CullStringLang(cStrings);
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Config tables are cleared through their view and all others straight from their table.
		/// </summary>
		internal override void ClearData(DesignableTableBase table)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					var configTable = table as ConfigTableBase;
					if (null != configTable)
					{
						cn.ClearDataFromView(configTable);
					}
					else
					{
						cn.ClearDataFromTable(table);
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// The four query kinds are handled by their own rename methods and return early. Lists and
		/// lookups go on to a full schema rename in one writable DAO session. An existing name
		/// throws UserNotifyException before anything changes.
		/// </summary>
		internal override void Rename(ConfigTableBase table, string newId)
		{
			switch (table.TableType)
			{
				case ConfigTableType.Query:
					RenameQuery(table, newId);
					return;

				case ConfigTableType.ExtensionQuery:
					RenameExtQuery(table, newId);
					return;

				case ConfigTableType.OptionQuery:
					RenameOptionQuery(table, newId);
					return;

				case ConfigTableType.InboundPropQuery:
					RenameInboundPropQuery(table, newId);
					return;
			}

			var oldName = table.Id;
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					// Error if this list/lookup name already exists
					if (daoCn.ExistsList(table.TableType, table.PublishSetIdent, newId))
						throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");

					/* Update the master table record */
					daoCn.RenameTableEntry(table, newId);
					// Dependency entries are renamed in the same session, right after the master
					// record, so both refer to newId.
					daoCn.RenameDependencyEntries(table, newId); // (TFS:38955) should just be lists

					/* extract the existing column definitions from the view */
					HashSet<string> indexNames = null;
					if (ConfigTableType.Lookup == table.TableType)
						indexNames = new HashSet<string>(daoCn.GetIndexFieldNames(table));
					// Column definitions are captured from the view before it is dropped. The new
					// view is built from this list.
					var colDefs = daoCn.GetViewFieldDefs(table, indexNames);

					/* drop the old view */
					daoCn.DeleteView(table);

					/* rename the table and udpate the table name under source */
					var newViewName = GetInternalTableName(table, newId, true);
					var newTableName = GetInternalTableName(table, newId, false);
					// A lookup's index is dropped before the table is renamed and recreated after
					// table.Id changes. The index name is derived from the table, so recreating it
					// after the Id change gives the index the new name.
					if (indexNames != null && indexNames.Count > 0)
						daoCn.DropIndex(table);
					daoCn.RenameTable(table.InternalTableName, newTableName);
					daoCn.UpdateRenamedTableUsage(table, newId);
					// oldName was saved before table.Id is overwritten below. It is the only
					// record of the previous id once that assignment runs.
					daoCn.RenameQueryRuntimeDependencies(table, newId, oldName);

					/* update the table in memory too (so that indexes can be updated with the new name) */
					table.Id = newId;

					/* 
					 * since we pulled the list of column defs from the view, simply recreate it
					 * we cannot use the table def because we do not know the table's index names easily.
					 */
					if (indexNames != null && indexNames.Count > 0)
						daoCn.CreateIndex(table, indexNames.ToList());
					// The new view sits over the renamed table and keeps the captured column
					// order.
					daoCn.CreateView(newViewName, newTableName, colDefs.Select(c => c.Name).ToList());
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Formula-backed tables have no physical table or view. Renaming updates the master
		/// record, the usages of the table and the backing formula source, all in one session.
		/// </summary>
		internal override void RenameFormulaBackedTable(ConfigTableBase table, string newId)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					// Error if this runtime list name already exists
					if (daoCn.ExistsList(table.TableType, table.PublishSetIdent, newId))
						throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");

					/* Update the master table records */
					daoCn.RenameTableEntry(table, newId);
					daoCn.UpdateRenamedTableUsage(table, newId);
					daoCn.UpdateFormulaBackedTableSource(table, newId);

				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// The inner table keeps its name and only the view is rebuilt under the new id. The column
		/// list passed to CreateDerivedView leaves out SeqNo and the internal id column, the same
		/// filter that UpdateListViewSource uses.
		/// </summary>
		internal override void RenameDerivedList(ConfigTableBase table, string newId)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					// Error if this derived list name already exists
					if (daoCn.ExistsList(table.TableType, table.PublishSetIdent, newId))
						throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");

					/* Update the master table record */
					daoCn.RenameTableEntry(table, newId);

					/* extract the existing column definitions from the view */
					var colDefs = daoCn.GetViewFieldDefs(table, null);

					/* drop the old view */
					daoCn.DeleteView(table);

					/* create the new view */
					var viewName = table.InternalTableName; // name stays the same (but view name is based on name)
					var newViewName = GetInternalTableName(table, newId, true);
					daoCn.CreateDerivedView(newViewName, viewName,
						colDefs.Where(c => !c.Name.Equals("SeqNo") && !c.Name.Equals(InternalIdColumnName))
							.Select(c => c.Name).ToList());
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Renames the query's master record and then moves its formula-backed source to the new id
		/// in the same session. A name that already exists throws UserNotifyException first.
		/// </summary>
		internal void RenameQuery(ConfigTableBase table, string newQueryId)
		{
			var newBackingFormulaName = ConfigQuery.ToFormulaId(newQueryId);

			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					// Error if this query name already exists
					if (daoCn.ExistsList(table.TableType, table.PublishSetIdent, newQueryId))
						throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");

					/* Update the master table record */
					daoCn.RenameTableEntry(table, newQueryId);

					/* rename the formula and update the table source */
					daoCn.UpdateFormulaBackedTableSource(table, newQueryId);
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// table.Id still holds the old id here, and it is passed as the value that template
		/// references should change from. ChangeTemplate is given the connection string rather than
		/// daoCn, so it works outside this session.
		/// </summary>
		internal void RenameOptionQuery(ConfigTableBase table, string newOptQueryId)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					/* Error if this option query name already exists */
					if (daoCn.ExistsList(table.TableType, table.PublishSetIdent, newOptQueryId))
						throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");

					/* Update the master table record */
					daoCn.RenameTableEntry(table, newOptQueryId);

					/* Update template references */
					TemplateHelper.ChangeTemplate(ConnectionString, "OptionQuery", table.Id, newOptQueryId, false);
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Only the master record carries the name, so nothing else is updated.
		/// </summary>
		internal void RenameInboundPropQuery(ConfigTableBase table, string newInboundPropQueryId)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					/* Error if this dynamic property query name already exists */
					if (daoCn.ExistsList(table.TableType, table.PublishSetIdent, newInboundPropQueryId))
						throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");

					/* Update the master table record */
					daoCn.RenameTableEntry(table, newInboundPropQueryId);
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Renames the master record and then updates the places that use this extension query to
		/// the new id.
		/// </summary>
		internal void RenameExtQuery(ConfigTableBase table, string newExtQueryId)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					/* Error if this extension query name already exists */
					if (daoCn.ExistsList(table.TableType, table.PublishSetIdent, newExtQueryId))
						throw new UserNotifyException("A " + table.TableType.ToString().ToLowerInvariant() + " with that name already exists.");

					/* Update the master table record */
					daoCn.RenameTableEntry(table, newExtQueryId);

					/* Update tabs and page references */
					daoCn.UpdateExtensionQueryUsage(table, newExtQueryId);
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Drops the list's view and creates a derived view over the same table with the given
		/// columns. SeqNo and the internal id column are filtered out of that column list.
		/// </summary>
		internal override void UpdateListViewSource(ConfigList table, List<ConfigTableColumnDef> columns)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					daoCn.DeleteView(table);
					daoCn.CreateDerivedView(table.InternalViewName, table.InternalTableName,
						columns.Where(c => !c.Name.Equals("SeqNo") && !c.Name.Equals(InternalIdColumnName))
							.Select(c => c.Name).ToList());
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// True only when every bit of toFind is present in flags. For example, with flags
		/// View|Table, Table gives true. A combined value such as All needs each of its bits to be
		/// set.
		/// </summary>
		private bool isSet(DeleteTableAction toFind, DeleteTableAction flags)
		{
			return (toFind == (flags & toFind));
		}
 
		/// <summary>
		/// Runs the selected steps in a fixed order: clear references, delete the master record,
		/// drop the view, drop the table, and finally the extension-query master entry when All is
		/// set. A table that is not a config table can only reach the table-drop step. The four
		/// query kinds never reach the view or table drops.
		/// </summary>
		internal override void Delete(DesignableTableBase table, DeleteTableAction action)
		{
			var configTable = table as ConfigTableBase;
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					if (null != configTable && isSet(DeleteTableAction.References, action))
					{
						// if this table has been referenced by a lookup property
						if (configTable.TableType == ConfigTableType.Lookup)
						{
							// Lookup usages are read through a separate OLE DB session, then
							// removed through the DAO session.
							var lookupUsages = getLookupUsages(configTable);
							daoCn.RemoveLookupUsages(lookupUsages);
						}
						if (configTable.TableType != ConfigTableType.Query)
						{
							daoCn.ClearPropertyReferencesToTable(configTable);
						}
						if (configTable.TableType == ConfigTableType.ExtensionQuery)
						{
							daoCn.ClearCategoryReferencesToExtQuery(configTable);
						}
						if (ConfigTableType.List == configTable.TableType)
						{
							daoCn.ClearListDependencyDetails(configTable);
						}
						if (ConfigTableType.OptionQuery == configTable.TableType)
						{
							TemplateHelper.ChangeTemplate(ConnectionString, "OptionQuery", table.Id, string.Empty, true);
						}
					}

					if (null != configTable && isSet(DeleteTableAction.MasterRecord, action))
					{
						/* Delete the table found in the master listing table */
						daoCn.DeleteTableEntry(configTable);
						// A query is also backed by a formula, which is removed along with its
						// master record.
						if (configTable is ConfigQuery)
							daoCn.DeleteBackingFormula(configTable);    // formula backed query
					}

					if (null != configTable && isSet(DeleteTableAction.View, action) &&
						ConfigTableType.Query != table.TableType &&
						ConfigTableType.ExtensionQuery != table.TableType &&
						ConfigTableType.OptionQuery != table.TableType &&
						ConfigTableType.InboundPropQuery != table.TableType)
					{
						/* Only Lists & Lookups have a view */
						daoCn.DeleteView(configTable);
					}

					if (isSet(DeleteTableAction.Table, action) &&
						ConfigTableType.Query != table.TableType &&
						ConfigTableType.ExtensionQuery != table.TableType &&
						ConfigTableType.OptionQuery != table.TableType &&
						ConfigTableType.InboundPropQuery != table.TableType)
					{
						daoCn.DeleteTable(table);
					}
					if (null != configTable && isSet(DeleteTableAction.All, action) && ConfigTableType.ExtensionQuery == table.TableType)
					{
						/* Delete the ExtensionQuery found in the master listing table */
						daoCn.DeleteTableEntry(configTable);
					}
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Deletes the backing formula first, then clears references, then deletes the master
		/// record last. The first and last steps are both gated by the Table flag, while references
		/// have their own flag.
		/// </summary>
		internal override void DeleteFormulaBackedTable(ConfigTableBase table, DeleteTableAction action)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					if (isSet(DeleteTableAction.Table, action))
					{
						daoCn.DeleteBackingFormula(table);
					}
					if (isSet(DeleteTableAction.References, action))
					{
						daoCn.ClearPropertyReferencesToTable(table);
						if (ConfigTableType.List == table.TableType)
						{
							daoCn.ClearListDependencyDetails(table);
						}
					}
					if (isSet(DeleteTableAction.Table, action))
					{
						/* Delete the table found in the master listing table */
						daoCn.DeleteTableEntry(table);
					}
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Drops the inner table only when the source refresh type is not DerivedList. table.Source
		/// must be set whenever the Table flag is passed, because it is read for that test.
		/// </summary>
		internal override void DeleteDerivedList(ConfigTableBase table, DeleteTableAction action)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					if (isSet(DeleteTableAction.References, action))
					{
						daoCn.ClearPropertyReferencesToTable(table);
						if (ConfigTableType.List == table.TableType)
						{
							daoCn.ClearListDependencyDetails(table);
						}
					}
					if (isSet(DeleteTableAction.MasterRecord, action))
					{
						/* Delete the table found in the master listing table */
						daoCn.DeleteTableEntry(table);
					}
					if( isSet( DeleteTableAction.View, action ) )
					{
						daoCn.DeleteView(table);
					}
					if (isSet(DeleteTableAction.Table, action) && 
						(ConfigTableSourceRefreshType.DerivedList != table.Source.RefreshType))
					{
						/* Drop the inner table */
						daoCn.DeleteTable(table);
					}
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		#endregion

		#region Update List Properties

		/// <summary>
		/// Changes only the value type stored in the list master record. The list's physical
		/// columns are left as they are.
		/// </summary>
		internal override void SetListValueType(ConfigList list, ConfigDataType newValueType)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.Update_ListMaster_ValueType(list, newValueType);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Updates the master record first and then looks for list.ValueColumnName in the view's
		/// columns. When the column is found, the view is dropped, the table field is renamed, the
		/// captured definition takes the new name, and the view is recreated over the table. When
		/// it is not found, only the master record changes.
		/// </summary>
		internal override void RenameListValueColumn(ConfigList list, string newValueColumnName)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					daoCn.Update_ListMaster_ValueColumnName(list, newValueColumnName);

					/* extract the existing column definitions from the view */
					var colDefs = daoCn.GetViewFieldDefs(list, null);

					var valueCol = colDefs.SingleOrDefault(c => c.Name == list.ValueColumnName);
					if (null != valueCol)
					{
						/* drop the old view */
						daoCn.DeleteView(list);

						/* rename the table's value column */
						daoCn.RenameTableField(list, list.ValueColumnName, newValueColumnName);
						valueCol.Name = newValueColumnName;

						/* since we pulled the list of column defs from the view, simply recreate it */
						daoCn.CreateView(list.InternalViewName, list.InternalTableName,
							colDefs.Select(c => c.Name).ToList());
					}
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Replaces the dependency as a whole. The master record is updated, all existing detail
		/// rows are deleted, and new rows are inserted only when depDetails is not null. Passing
		/// null therefore leaves the list with no details.
		/// </summary>
		internal override void SetListDependency(ConfigList list, ConfigPropertySpecBase newDependsOn, ListDependencyDetails depDetails, ListDependencyBehavior behavior)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.Update_ListMaster_Dependency(list, newDependsOn, behavior);

					cn.Delete_ListDependencyDetails(list);

					if (null != depDetails)
						cn.Insert_ListDependencyDetails(list, depDetails);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Each row pairs a dependent value with either a property or nothing. For example, rows
		/// (A, null), (B, Red) and (B, Blue) leave A excluding everything and B including Red and
		/// Blue.
		/// </summary>
		internal override ListDependencyDetails GetListDependencyDetails(ConfigList list)
		{
			var sql = MdbSqlGenerator.GetSQL_SelectListDependencyDetail();
			var depDetails = new ListDependencyDetails(list);

			using (var cn = MdbOleDbSession.Open(ConnectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
					cmd.Parameters.AddWithValue("@listId", list.Id);
					using (var rdr = cmd.ExecuteReader())
					{
						while (rdr.Read())
						{
							var depProp = rdr.IsDBNull(1) ? null : rdr.GetString(1);
							var depValue = rdr.IsDBNull(2) ? null : rdr.GetString(2);

							// - Use the indexer for creation even though we want 
							//   to ensure all dependent values exist. As a side-effect
							//   of this call however, all hold-out labels will be created 
							//   upon first access.
							var depValueHoldOuts = depDetails[depValue];

							if (string.IsNullOrEmpty(depProp))
								depValueHoldOuts.ExcludeAll();
							else
								depValueHoldOuts.Include(depProp);
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}

			return depDetails;
		}

		/// <summary>
		/// Only support updating the dependent value (the part of the dependency that keys the details).
		/// This MDB provider does not support any other cascade update.
		/// </summary>
		internal override void UpdateListDependencyValues(ConfigList list, IEnumerable<Pair<string>> listValueChanges)
		{
			// The command is prepared once and run once per change. An empty sequence executes
			// nothing.
			var sql = MdbSqlGenerator.GetSQL_UpdateListDependencyDetail_ValueId();

			using (var cn = MdbOleDbSession.Open(ConnectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					// OLE DB binds parameters by position, so this add order must match the
					// placeholder order in the generated SQL. The names are used only to find the
					// two reusable parameters again inside the loop.
					cmd.Parameters.Add("@newListValueId", OleDbType.VarWChar, 255);
					cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
					cmd.Parameters.AddWithValue("@listId", list.Id);
					cmd.Parameters.Add("@oldListValueId", OleDbType.VarWChar, 255);
					foreach (var change in listValueChanges)
					{
						cmd.Parameters["@oldListValueId"].Value = change.First;
						cmd.Parameters["@newListValueId"].Value = change.Second;
						cmd.ExecuteNonQuery();
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		#endregion

		#region Update Sources

		/// <summary>
		/// Only an OleDbException leads to Rollback here. Any other exception leaves the session to
		/// be disposed by the using block.
		/// </summary>
		internal override void UpdateRuntimeListSource(ConfigTableRuntimeSource source)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.UpdateRuntimeListSource(PublishSetIdent.PublishSetId, source);
				}
				catch( OleDbException )
				{
					cn.Rollback();
					throw;
				}
			}
		}
		
		/// <summary>
		/// Stores the query's formula source for this publish set. As with runtime lists, only an
		/// OleDbException triggers Rollback.
		/// </summary>
		internal override void UpdateQuerySource(ConfigQueryFormulaSource source)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.UpdateQuerySource(PublishSetIdent.PublishSetId, source);
				}
				catch( OleDbException )
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override void UpdateOptionQuerySource(ConfigOptionQuerySource source)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.UpdateOptionQuerySource(PublishSetIdent.PublishSetId, source);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override void UpdateInboundPropQuerySource(ConfigInboundPropQuerySource source)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.UpdateInboundPropQuerySource(PublishSetIdent.PublishSetId, source);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Stores the extension query's source. Rollback is limited to OleDbException, as in the
		/// other source updates above.
		/// </summary>
		internal override void UpdateExtQuerySource(ConfigExtQuerySource source)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.UpdateExtQuerySource(PublishSetIdent.PublishSetId, source);
				}
				catch (OleDbException)
				{
					cn.Rollback();
					throw;
				}
			}
		}

		#endregion

		/// <summary>
		/// Picks the update by table type. Each of the three specialised branches casts both the
		/// table and the new source, so a source of the wrong kind throws InvalidCastException
		/// before anything is written. All other types update the general table master.
		/// </summary>
		internal override void SetTableSource(ConfigTableBase table, ConfigTableSource newSource)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					switch (table.TableType)
					{
						case ConfigTableType.Query:
							cn.Update_QueryMaster_Source(table, newSource);
							break;

						case ConfigTableType.ExtensionQuery:
							cn.Update_ExtQuery_Source((ConfigExtQuery)table, (ConfigExtQuerySource)newSource);
							break;

						case ConfigTableType.OptionQuery:
							cn.Update_OptionQuery_Source((ConfigOptionQuery)table, (ConfigOptionQuerySource)newSource);
							break;

						case ConfigTableType.InboundPropQuery:
							cn.Update_InboundPropQuery_Source((ConfigInboundPropQuery)table, (ConfigInboundPropQuerySource)newSource);
							break;

						default:
							cn.Update_TableMaster_Source(table, newSource);
							break;
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Each of the setters from here on writes one master-record field in its own OLE DB
		/// session, with rollback on failure.
		/// </summary>
		internal override void SetTableNotes(ConfigTableBase table, string newNotes)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.Update_TableMaster_Notes(table, newNotes);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override void SetListBehavior(ConfigList list, ListDependencyBehavior behavior)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.Update_ListMaster_Behavior(list, behavior);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override void SetColumnMappings(ConfigTableBase table, string columnMappings)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.Update_TableMaster_ColumnMappings(table, columnMappings);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override void SetLookupComparisonOperator(ConfigLookup lookup, ConfigLookupComparison newComparisonOperator)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.Update_LookupMaster_Comparison(lookup, newComparisonOperator);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override void SetTableMetadata(ConfigTableBase table, string metadataXml)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.Update_TableMaster_Metadata(table, metadataXml);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		#region Languages

		/// <summary>
		/// Columns 0 to 3 give the language id, name, default icon index and whether an associated
		/// table exists. None of them is null-checked, so a null in any of them throws.
		/// </summary>
		internal override List<LanguageInfo> LoadLanguages()
		{
			var sql = MdbSqlGenerator.GetSQL_SelectLang();
			var languages = new List<LanguageInfo>();
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
					using (var rdr = cmd.ExecuteReader())
					{
						while (rdr.Read())
						{
							var langId = rdr.GetString(0);
							var name = rdr.GetString(1);
							var defaultIconIndex = rdr.GetInt32(2);
							var hasAssocTable = rdr.GetBoolean(3);
							var newLang = new LanguageInfo(langId, name, defaultIconIndex, hasAssocTable);
							languages.Add(newLang);
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			return languages;
		}

		/// <summary>
		/// Writes new language master records for this publish set.
		/// </summary>
		internal override void InsertLanguages(IEnumerable<LanguageInfo> languages)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.InsertLanguageMaster(PublishSetIdent.PublishSetId, languages);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override void UpdateLanguages(IEnumerable<LanguageInfo> languages)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.UpdateLanguageMaster(PublishSetIdent.PublishSetId, languages);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// The standard language tables plus the strings table are cleaned. languages is turned
		/// into a list once, so both delete calls see the same items even if the sequence is
		/// single-use. Master rows are deleted before the rows in the other language tables.
		/// </summary>
		internal override void DeleteLanguages(IEnumerable<LanguageInfo> languages)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					var langTables = GetStandardLangTables().ToList();
					langTables.Add(GetStringsLangTable());
					var langArr = languages.ToList();
					cn.DeleteLanguageMaster(PublishSetIdent.PublishSetId, langArr);
					cn.DeleteLanguageOtherLang(PublishSetIdent.PublishSetId, langTables, langArr);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		#endregion

		#region Localization Tables

		/// <summary>
		/// Any existing localization view, including its cross-tab views, is dropped first in its
		/// own DAO session. The table and view are then created from the base list's detail
		/// columns.
		/// </summary>
		internal override void CreateListLangSchema(ConfigListLang listLang)
		{
			var listColumns = listLang.BaseList.GetDetailColumns().ToList();

			if (ListLangViewExists(listLang))
				DeleteListLangView(listLang);

			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.CreateListLangTable(listLang, listColumns);
					cn.CreateListLangView(listLang, listColumns);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Rebuilds only the view from the base list's current detail columns. The language table
		/// is left untouched.
		/// </summary>
		internal override void CreateListLangView(ConfigListLang listLang)
		{
			var listColumns = listLang.BaseList.GetDetailColumns().ToList();
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					cn.CreateListLangView(listLang, listColumns);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// The cross-tab views are dropped before the view they sit with.
		/// </summary>
		internal override void DeleteListLangView(ConfigListLang listLang)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					daoCn.DeleteListLangCrossTabViews(listLang);
					daoCn.DeleteView(listLang);
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Drops the dependent objects first: the cross-tab views, then the view, then the table.
		/// </summary>
		internal override void DeleteListLangSchema(ConfigListLang listLang)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					daoCn.DeleteListLangCrossTabViews(listLang);
					daoCn.DeleteView(listLang);
					daoCn.DeleteTable(listLang);
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		internal override bool ListLangTableExists(ConfigListLang listLang)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					return daoCn.ExistsTable(listLang.InternalTableName);
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		internal bool ListLangViewExists(ConfigListLang listLang)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					return daoCn.ExistsView(listLang.InternalViewName);
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Checks for rows through OLE DB rather than DAO.
		/// </summary>
		internal override bool ListLangDataExists(ConfigListLang listLang)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					return cn.ContainsRows(listLang.InternalTableName);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override void RenameListLangTable(ConfigListLang listLang, string newTableName)
		{
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					daoCn.RenameTable(listLang.InternalTableName, newTableName);
				}
				catch
				{
					daoCn.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// A failure inside the try is rolled back and not rethrown, so clean-up does not raise
		/// that error to the caller. cTable is passed as is, even when table is not a
		/// ConfigListLang.
		/// </summary>
		public override void CleanUp(DesignableTableBase table)
		{
			var cTable = table as ConfigListLang;
			using (var daoCn = MdbDaoSession.Open(_mdbFilePath))
			{
				try
				{
					daoCn.DeleteListLangCrossTabViews(cTable);
				}
				catch
				{
					daoCn.Rollback();
				}
			}
		}
		#endregion

		/// <summary>
		/// The result is returned from inside the using block, so the list is fully built before
		/// the session is disposed. The key readers below follow the same pattern.
		/// </summary>
		internal override List<SeriesKeyInfo> GetSeriesKeys()
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					return cn.SelectSeriesKeys(PublishSetIdent.PublishSetId);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override List<ModelKeyInfo> GetModelKeys()
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					return cn.SelectModelKeys(PublishSetIdent.PublishSetId);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override List<CategoryKeyInfo> GetCategoryKeys()
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					return cn.SelectCategoryKeys(PublishSetIdent.PublishSetId);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override List<OptionKeyInfo> GetOptionKeys()
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					return cn.SelectOptionKeys(PublishSetIdent.PublishSetId);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override List<PropertyKeyInfo> GetPropertyKeys()
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					return cn.SelectPropertyKeys(PublishSetIdent.PublishSetId);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}

		internal override bool IsDataEmpty(ConfigList configList)
		{
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					return cn.IsDataEmpty(configList);
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
		}


		/// <summary>
		/// Uses a plain OleDbConnection with no session wrapper and no rollback. It reads column 2
		/// of the first row and returns null when there is no row or the value is null. Parameters
		/// are positional, so their add order must follow the SQL.
		/// </summary>
		internal override string GetCatPropAssignLevel(string catId, string propId)
		{
			string result = null;
			using (var cn = new OleDbConnection(ConnectionString))
			{
				cn.Open();
				var cmd = cn.CreateCommand();
				cmd.CommandText = MdbSqlGenerator.GetCatPropAssignment();
				cmd.CommandType = CommandType.Text;
				cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@catID", catId);
				cmd.Parameters.AddWithValue("@propID", propId);

				using (var rdr = cmd.ExecuteReader())
				{
					if (rdr.Read())
					{
						result = rdr.IsDBNull(2) ? null : rdr.GetString(2);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Collects one entry per row, with any null column read as null. Like the single-level
		/// version, it uses a plain connection with positional parameters.
		/// </summary>
		internal override List<CategoryPropertyInfo> GetCatPropAssignLevels(string filterAssignLevel)
		{
			var result = new List<CategoryPropertyInfo>();
			using (var cn = new OleDbConnection(ConnectionString))
			{
				cn.Open();
				var cmd = cn.CreateCommand();
				cmd.CommandText = MdbSqlGenerator.GetCatPropAssignments();
				cmd.CommandType = CommandType.Text;
				cmd.Parameters.AddWithValue("@publishSetID", PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@propertyAssignLevel", filterAssignLevel);


				using (var rdr = cmd.ExecuteReader())
				{
					while (rdr.Read())
					{
						var catId = rdr.IsDBNull(0) ? null : rdr.GetString(0);
						var propId = rdr.IsDBNull(1) ? null : rdr.GetString(1);
						var assignLevel = rdr.IsDBNull(2) ? null : rdr.GetString(2);
						result.Add(new CategoryPropertyInfo(catId, propId, assignLevel));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Static so the constructor chain can call it before the instance exists. It opens a
		/// session on the given connection string, reads the integer id and the name from the first
		/// row, and throws ArgumentException when no row matches.
		/// </summary>
		public static PublishSetIdentifier ResolvePubSetId(Guid publishSetGuid, string connectionString)
		{
			var sql = MdbSqlGenerator.GetSQL_SelectPublishSetByGUID();

			PublishSetIdentifier pubSetId = null;
			using (var cn = MdbOleDbSession.Open(connectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					cmd.Parameters.AddWithValue("@publishSetGuid", publishSetGuid);
					using (var rdr = cmd.ExecuteReader())
					{
						if (rdr.Read())
						{
							var pubSetIntId = rdr.GetInt32(0);
							pubSetId = new PublishSetIdentifier(pubSetIntId, publishSetGuid, rdr.GetString(1));
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}

			if (null == pubSetId)
				throw new ArgumentException("PublishSet '" + publishSetGuid + "' not found in target database.");

			return pubSetId;
		}

		/// <summary>
		/// Mirror of the GUID overload. Column 0 is read as the GUID, and a missing row throws
		/// ArgumentException.
		/// </summary>
		public static PublishSetIdentifier ResolvePubSetId(int publishSetId, string connectionString)
		{
			var sql = MdbSqlGenerator.GetSQL_SelectPublishSetByID();

			PublishSetIdentifier pubSetId = null;
			using (var cn = MdbOleDbSession.Open(connectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					cmd.Parameters.AddWithValue("@publishSetId", publishSetId);
					using (var rdr = cmd.ExecuteReader())
					{
						if (rdr.Read())
						{
							var pubSetGuid = rdr.GetGuid(0);
							pubSetId = new PublishSetIdentifier(publishSetId, pubSetGuid, rdr.GetString(1));
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}

			if (null == pubSetId)
				throw new ArgumentException("PublishSet '" + publishSetId + "' not found in target database.");

			return pubSetId;
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Returns the same list instance when it already has the internal id column, leaving its
		/// position as given. Otherwise it returns a new list with that column first.
		/// </summary>
		private static List<ConfigTableColumnDef> getColDefsWithId(ConfigTableType tableType, List<ConfigTableColumnDef> columnDefs)
		{
			var colName = InternalIdColumnName;
			bool hasId = (null != columnDefs.FirstOrDefault(c => c.Name == colName));
			if (hasId)
				return columnDefs;

			return (new[] {
				getInternalIdColumnDef(tableType),
			}.Concat(columnDefs)).ToList();
		}

		/// <summary>
		/// Builds the lists from the master table, optionally filtered to one id. Columns 0 to 11
		/// map to id, display name, value type, refresh type, dependency behavior, spec type, spec
		/// name, source type, source, notes, value column and metadata XML. A null value type
		/// becomes (ConfigDataType)'T', and a null spec name gives the None spec.
		/// </summary>
		private List<ConfigList> readLists(string listId = null)
		{
			var sql = MdbSqlGenerator.GetSQL_SelectListMaster(listId != null);
			var configLists = new List<ConfigList>();
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
					if (null != listId)
						cmd.Parameters.AddWithValue("@id", listId);
					using (var rdr = cmd.ExecuteReader())
					{
						while (rdr.Read())
						{
							var displayName = rdr.IsDBNull(1) ? null : rdr.GetString(1);
							var valueType = rdr.IsDBNull(2)
								? (ConfigDataType)'T'
								: (ConfigDataType)rdr.GetString(2)[0];
							var dependencyBehavior = (ListDependencyBehavior)rdr.GetInt32(4);
							var specType = (ConfigPropertySpecType)rdr.GetInt32(5);
							var specName = rdr.IsDBNull(6)
								? ConfigPropertySpecNone.Instance
								: ConfigPropertySpecFactory.GetProperty(specType, rdr.GetString(6));
							var sourceType = (ConfigTableSourceType)rdr.GetInt32(7);
							var source = rdr.IsDBNull(8) ? null : rdr.GetString(8);
							var notes = rdr.IsDBNull(9) ? null : rdr.GetString(9);
							var valueCol = rdr.IsDBNull(10) ? null : rdr.GetString(10);
							var metadataXml = rdr.IsDBNull(11) ? null : rdr.GetString(11);

							var isMissingDef = false;
							ConfigTableSource srcType;
							// For a runtime-formula source the list starts as missing with an
							// empty source. A formula that is found replaces both the source and
							// the flag. A formula id that is not found keeps the list missing with
							// empty formula text. A null source keeps the None source.
							// GetConfigFormula opens another session while this reader is still
							// open.
							if (ConfigTableSourceType.RuntimeFormula == sourceType)
							{
								/* for backing formulas, use the defn of the formula */
								srcType = ConfigTableRuntimeSource.None;
								isMissingDef = true;
								if (source != null)  /* if we have a null source then we're using some legacy format that we don't know at the moment */
								{
									var info = GetConfigFormula(source);
									if (null != info)
									{
										srcType = new ConfigTableRuntimeSource(source, info.FormulaText, info.QueryText, info.FormulaType);
										isMissingDef = false;
									}
									else
									{
										srcType = new ConfigTableRuntimeSource(source, string.Empty, null, FormulaType.Text);
									}
								}
							}
							else
							{
								// The refresh type in column 3 is read only for sources that are
								// not runtime formulas.
								var refreshType = (ConfigTableSourceRefreshType)rdr.GetInt32(3);
								srcType = (source == null) ? ConfigTableSource.None : new ConfigTableSource(sourceType, refreshType, source);
							}

							var configList = CreateExistingList(
								rdr.GetString(0),
								displayName,
								valueType,
								specName,
								srcType,
								dependencyBehavior,
								notes,
								valueCol,
								metadataXml);
							configList.IsMissingInDatabase = isMissingDef;

							configLists.Add(configList);
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			return configLists;
		}

		/// <summary>
		/// Columns 0 to 6 map to id, comparison operator text, refresh type, source type, source,
		/// metadata XML and a trailing nullable string. A null source gives ConfigTableSource.None,
		/// and null metadata gives null.
		/// </summary>
		private List<ConfigLookup> readLookups(string lookupId = null)
		{
			var configLookups = new List<ConfigLookup>();
			var sql = MdbSqlGenerator.GetSQL_SelectLookupMaster(lookupId != null);
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
					if (null != lookupId)
						cmd.Parameters.AddWithValue("@id", lookupId);
					using (var rdr = cmd.ExecuteReader())
					{
						while (rdr.Read())
						{
							var sourceType = (ConfigTableSourceType)rdr.GetInt32(3);
							var refreshType = (ConfigTableSourceRefreshType)rdr.GetInt32(2);

							var src = (rdr.IsDBNull(4))
								? ConfigTableSource.None
								: new ConfigTableSource(sourceType, refreshType, rdr.GetString(4));
							var metadata = rdr.IsDBNull(5) ? null : ConfigTableMetadata.FromXml(rdr.GetString(5));
							var configLookup = CreateExistingLookup(
								rdr.GetString(0),
								rdr.GetString(1).ToComparisonOperator(),
								src,
								metadata,
								rdr.IsDBNull(6) ? null : rdr.GetString(6));

							configLookups.Add(configLookup);
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			return configLookups;
		}

		/// <summary>
		/// Each query starts as missing with the None source. When a formula id is present, its
		/// formula is looked up in a separate session. A hit gives the full source and clears the
		/// missing flag. A miss keeps the query missing with empty formula text.
		/// </summary>
		private List<ConfigQuery> readQueries(string queryId = null)
		{
			var sql = MdbSqlGenerator.GetSQL_SelectQueryMaster(queryId != null);
			var configQueries = new List<ConfigQuery>();
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
					if (null != queryId)
						cmd.Parameters.AddWithValue("@id", queryId);
					using (var rdr = cmd.ExecuteReader()) // rdr.Read() iterates over Queries
					{
						while (rdr.Read())
						{
							string formulaId = rdr.IsDBNull(2) ? null : rdr.GetString(2);
							string notes = rdr.IsDBNull(3) ? null : rdr.GetString(3);
							string metadataXml = rdr.IsDBNull(4) ? null : rdr.GetString(4);

							bool isMissingDef = true;
							var querySource = ConfigQueryFormulaSource.None;
							if (null != formulaId)
							{
								var info = GetConfigFormula(formulaId);
								if (null != info)
								{
									querySource = new ConfigQueryFormulaSource(formulaId, info.FormulaText, info.QueryText, info.FormulaType);
									isMissingDef = false;
								}
								else
								{
									querySource = new ConfigQueryFormulaSource(formulaId, string.Empty, null, FormulaType.Text);
								}
							}

							var configQuery = CreateExistingQuery(rdr.GetString(0), querySource, notes, metadataXml);
							configQuery.IsMissingInDatabase = isMissingDef;

							configQueries.Add(configQuery);
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			return configQueries;
		}

		/// <summary>
		/// Column 0 serves as both the display name and the id. The source type falls back to 0
		/// when column 1 is null.
		/// </summary>
		private List<ConfigOptionQuery> readOptionQueries(string optQueryId = null)
		{
			var configOptQueries = new List<ConfigOptionQuery>();
			var sql = MdbSqlGenerator.GetSQL_SelectOptionQuery(optQueryId != null);
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
					if (null != optQueryId)
						cmd.Parameters.AddWithValue("@id", optQueryId);
					using (var rdr = cmd.ExecuteReader()) // rdr.Read() iterates over Queries
					{
						while (rdr.Read())
						{
							var dispName  = rdr.GetString(0);
							var notes     = rdr.GetValueOrDefault<string>(2, null);
							var column    = rdr.GetValueOrDefault<string>(3, null);
							var relType   = rdr.GetValueOrDefault<string>(4, null);
							var relativeTo= rdr.GetValueOrDefault<string>(5, null);
							var idCol     = rdr.GetValueOrDefault<string>(6, null);
							var type      = (DynamicQuerySourceType)rdr.GetValueOrDefault<int>(1, 0);

							var optQuerySource = new ConfigOptionQuerySource(
								dispName, relType, type, notes, column, relativeTo, idCol);
							var configOptQuery = CreateExistingOptionQuery(
								dispName, column, optQuerySource, relativeTo, idCol);
							configOptQueries.Add(configOptQuery);
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			return configOptQueries;
		}

		/// <summary>
		/// Reads the eleven columns with defaults for nulls: strings become null, the flag in
		/// column 3 becomes false, and the sequence number and type become 0. The same values feed
		/// both the source and the query object.
		/// </summary>
		private List<ConfigInboundPropQuery> readInboundPropQueries(string inboundPropQueryId = null)
		{
			var configDynamicPropQueries = new List<ConfigInboundPropQuery>();
			var sql = MdbSqlGenerator.GetSQL_SelectInboundPropQuery(inboundPropQueryId != null);
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
					if (null != inboundPropQueryId)
						cmd.Parameters.AddWithValue("@id", inboundPropQueryId);
					using (var rdr = cmd.ExecuteReader()) // rdr.Read() iterates over Queries
					{
						while (rdr.Read())
						{
							var dispName = rdr.GetString(0);
							var notes = rdr.GetValueOrDefault<string>(2, null);
							var dataType = rdr.GetValueOrDefault<bool>(3, false);
							var description = rdr.GetValueOrDefault<string>(4, null);
							var relationType = rdr.GetValueOrDefault<string>(5, null);
							var seqNo = rdr.GetValueOrDefault<int>(6, 0);
							var column = rdr.GetValueOrDefault<string>(7, null);
							var type = (DynamicQuerySourceType)rdr.GetValueOrDefault<int>(1, 0);
							var categoryRef = rdr.GetValueOrDefault<string>(8, null);
							var relType = rdr.GetValueOrDefault<string>(9, null);
							var relativeTo = rdr.GetValueOrDefault<string>(10, null);
 
							var inboundPropQuerySource = new ConfigInboundPropQuerySource(
								dispName, description, seqNo, type, categoryRef, notes, dataType, column, relType, relationType, relativeTo);
							var configInboundPropQuery = CreateExistingInboundPropQuery(
								dispName, seqNo, inboundPropQuerySource, relationType, relativeTo);
							configDynamicPropQueries.Add(configInboundPropQuery);
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			return configDynamicPropQueries;
		}

		/// <summary>
		/// The source is built from the stored columns, with its remaining arguments fixed to null
		/// or false. The picker and rule-flag values are set on the query after creation. Null
		/// flags read as false.
		/// </summary>
		private List<ConfigExtQuery> readExtensionQueries(string queryId = null)
		{
			var sql = MdbSqlGenerator.GetSQL_SelectExtensionQuery(queryId != null);
			var configExtQueries = new List<ConfigExtQuery>();
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
					if (null != queryId)
						cmd.Parameters.AddWithValue("@id", queryId);
					using (var rdr = cmd.ExecuteReader()) // rdr.Read() iterates over Queries
					{
						while (rdr.Read())
						{
							var key = rdr.GetString(0);
							var notes = rdr.GetValueOrDefault<string>(2, null);
							var qtype = rdr.GetValueOrDefault<string>(3, null);
							var configSource = rdr.GetValueOrDefault<string>(4, null);
							var configTable = rdr.GetValueOrDefault<string>(5, null);
							var keyField = rdr.GetValueOrDefault<string>(6, null);
							var parentField = rdr.GetValueOrDefault<string>(7, null);
							var categoryRef = rdr.GetValueOrDefault<string>(10, null);
							var catFieldName = rdr.GetValueOrDefault<string>(11, null);

							var isValidForPicker = rdr.GetValueOrDefault<bool>(8, false);
							var isValidForRuleFlag = rdr.GetValueOrDefault<bool>(9, false);
							var type = (DynamicQuerySourceType)rdr.GetValueOrDefault<int>(1, 0);
							
							var extQuerySource = new ConfigExtQuerySource(key, qtype, type, notes, configSource, 
								configTable, keyField, parentField, null, false, false, null);
							var extQuery = CreateExistingExtQuery(key, extQuerySource, categoryRef, catFieldName);
							extQuery.IsValidForPicker = isValidForPicker;
							extQuery.IsValidForRuleFlag = isValidForRuleFlag;
							configExtQueries.Add(extQuery);
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			return configExtQueries;
		}

		/// <summary>
		/// Turns the optional spec into ids first. The category id is used only for a Specific
		/// spec. Which parameters are added depends on which ids exist, and that must match the SQL
		/// chosen from the same two tests.
		/// </summary>
		private List<ConfigPropertySpecSpecific> readConfigProps_Specific(ConfigPropertyFilter filter, ConfigPropertySpecBase propertySpec = null)
		{
			string propId = null;
			string catId = null;

			var newPropSpec = ConfigPropertySpecFactory.CreateWithIds(propertySpec);
			if (null != newPropSpec)
			{
				propId = newPropSpec.PropertyName;
				if (newPropSpec.SpecifierType == ConfigPropertySpecType.Specific)
					catId = ((ConfigPropertySpecSpecific)newPropSpec).CategoryName;
			}

			var list = new List<ConfigPropertySpecSpecific>();
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					bool pubCatPropsAllItem = false;
					var sql = MdbSqlGenerator.GetSQL_SelectCatProp((null != propId), (null != catId), filter);
					using (var cmd = cn.CreateCommand(sql))
					{
						if (null != propId)
							cmd.Parameters.AddWithValue("@propId", propId);
						if (null != catId)
							cmd.Parameters.AddWithValue("@catId", catId);
						using (var rdr = cmd.ExecuteReader())
						{
							while (rdr.Read())
							{
								var listType = (rdr.IsDBNull(5)) ? null : rdr.GetString(5);
								bool isList = string.Equals(listType, "List", StringComparison.Ordinal);
								pubCatPropsAllItem |= isList;

								// Columns 5 to 8 form the property source, with nulls passed
								// through as null.
								var source = ConfigPropertySource.Create(listType,
									(rdr.IsDBNull(6)) ? null : rdr.GetString(6),
									(rdr.IsDBNull(7)) ? null : rdr.GetString(7),
									(rdr.IsDBNull(8)) ? null : rdr.GetString(8));
								var props = new ConfigPropertySpecSpecific(
									getConfigDataTypeFromDcTypeData(rdr.GetString(1)),
									rdr.GetString(0),
									rdr.IsDBNull(3) ? null : rdr.GetString(3),
									rdr.GetInt32(2),
									null,
									rdr.GetString(4),
									rdr.IsDBNull(10) ? null : rdr.GetString(10),
									rdr.GetInt32(9),
									source);
								list.Add(props);
							}
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			return list;
		}

		/// <summary>
		/// Only the property id narrows this query. The result holds data type, name, an optional
		/// text and an integer from columns 0 to 3.
		/// </summary>
		private List<ConfigPropertySpecRelative> readConfigProps_Relative(ConfigPropertyFilter filter, ConfigPropertySpecBase propertySpec = null)
		{
			string propId = null;

			var newPropSpec = ConfigPropertySpecFactory.CreateWithIds(propertySpec);
			if (null != newPropSpec)
			{
				propId = newPropSpec.PropertyName;
			}

			var list = new List<ConfigPropertySpecRelative>();
			var sql = MdbSqlGenerator.GetSQL_SelectProperty(filter, (null != propId));
			using (var cn = MdbOleDbSession.Open(ConnectionString))
			using (var cmd = cn.CreateCommand(sql))
			{
				try
				{
					if (null != propId)
						cmd.Parameters.AddWithValue("@propId", propId);
					using (var rdr = cmd.ExecuteReader())
					{
						while (rdr.Read())
						{
							var props = new ConfigPropertySpecRelative(
								getConfigDataTypeFromDcTypeData(rdr.GetString(1)),
								rdr.GetString(0),
								rdr.IsDBNull(3) ? null : rdr.GetString(3),
								rdr.GetInt32(2));
							list.Add(props);
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			return list;
		}

		/// <summary>
		/// Runs two queries on one session and numbers the results from 1 upward across both, so
		/// the indexes stay continuous from the first query into the second.
		/// </summary>
		private List<ConfigPropertySpecSpecific> readConfigProps_Context(ConfigPropertyFilter filter)
		{
			var props = new List<ConfigPropertySpecSpecific>();
			int index = 0;
			Action<string, string, string, int> addProp = (dcType, name, dispName, idx) =>
			{
				var newProp = ConfigPropertySpecSpecific.GetContextProperty(getConfigDataTypeFromDcTypeData(dcType), name, dispName, idx);
				props.Add(newProp);
			};

			using (var cn = MdbOleDbSession.Open(ConnectionString))
			{
				try
				{
					// QUERY 1
					string sql = MdbSqlGenerator.GetSQL_SelectContextProp(filter, true);
					using (var cmd = cn.CreateCommand(sql))
					{
						cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
						using (var rdr = cmd.ExecuteReader())
						{
							while (rdr.Read())
							{
								// The name is columns 0 and 1 joined by an underscore, and the
								// type comes from column 2. The display name is left null.
								var name = rdr.GetString(0) + "_" + rdr.GetString(1);
								addProp(rdr.GetString(2), name, null, ++index);
							}
						}
					}

					// QUERY 2
					sql = MdbSqlGenerator.GetSQL_SelectContextProp(filter, false);
					using (var cmd = cn.CreateCommand(sql))
					{
						cmd.Parameters.AddWithValue("@publishSetId", PublishSetIdent.PublishSetId);
						using (var rdr = cmd.ExecuteReader())
						{
							string groupName = null;
							string groupType = null;
							var items = new DelimitedString(", ");
							// Groups consecutive rows that share column 1 into one property. The
							// group's display name lists the column 0 values, and its type comes
							// from the group's first row. For example, rows (x, G), (y, G), (z, H)
							// give "G (x, y)" and then "H (z)". Rows must arrive ordered by column
							// 1, or a name would be split into several properties.
							while (rdr.Read())
							{
								var name = rdr.GetString(1);
								if (name != groupName)
								{
									if (groupName != null)
									{
										var dispName = groupName + " (" + items + ")";
										addProp(groupType, groupName, dispName, ++index);
										items.Clear();
									}
									groupName = name;
									items.Append(rdr.GetString(0));
									groupType = rdr.GetString(2);
								}
								else
								{
									items.Append(rdr.GetString(0));
								}
							}
							// Flushes the last group, which the loop itself never emits. With no
							// rows at all, nothing is added.
							if (groupName != null)
							{
								string dispName = groupName + " (" + items + ")";
								addProp(groupType, groupName, dispName, ++index);
							}
						}
					}
				}
				catch
				{
					cn.Rollback();
					throw;
				}
			}
			return props;
		}

		private ConfigDataType getConfigDataTypeFromDcTypeData(string dcTypeData)
		{
			return dcTypeData.ToConfigDataType();
		}

		/// <summary>
		/// The internal id column is described as a reserved type with every boolean option off and
		/// no numeric size.
		/// </summary>
		private static ConfigTableColumnDef getInternalIdColumnDef(ConfigTableType tableType)
		{
			return ConfigTableColumnDef.GetForExisting(tableType, InternalIdColumnName, ConfigDataType.Reserved, false, false, false, default(float?));
		}
		#endregion

		#endregion
	}
}
