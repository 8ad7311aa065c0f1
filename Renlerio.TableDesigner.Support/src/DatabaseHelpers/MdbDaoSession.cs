/*
 * Wraps one DAO connection to an Access database file and applies the table designer's schema and
 * metadata changes to it, either as DAO object edits or as SQL built by MdbSqlGenerator. A session
 * comes only from Open or OpenReadOnly; a writable session starts a transaction at once, so every
 * later call runs inside it. Dispose commits that transaction unless Rollback was called first,
 * then closes the database. Schema edits (tables, fields, views, indexes) and row updates to the
 * metadata tables share that one transaction. Read-only sessions never begin or commit a
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.Providers;
using Microsoft.Office.Interop.Access.Dao;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.TableDesigner.Support.DatabaseHelpers
{
	using Database = Microsoft.Office.Interop.Access.Dao.Database;

	/// <summary>
	/// Holds one open database and the engine that opened it; the caller must Dispose it to commit
	/// and release the file.
	/// </summary>
	internal sealed class MdbDaoSession : IDisposable
	{
		#region Instance Fields
		private readonly string _mdbFilePath;
		private readonly DBEngine _dbEngine;
		/// <summary>
		/// Set once at construction; decides whether a transaction is started, rolled back and
		/// committed.
		/// </summary>
		private readonly bool _isReadOnly;
		private Database _db;
		/// <summary>
		/// Becomes true after Rollback so that Dispose skips CommitTrans and a second Rollback does
		/// nothing.
		/// </summary>
		private bool _isRolledBack = false;
		#endregion Instance Fields

		#region Properties
		/// <summary>
		/// Exposes the raw DAO database so callers can run work this class does not wrap; it is set
		/// by openConnection, which both factories call before returning.
		/// </summary>
		public Database Database => _db;
		#endregion Properties

		#region Constructors
		/// <summary>
		/// Private so that a session can only be obtained already opened through Open or
		/// OpenReadOnly.
		/// </summary>
		private MdbDaoSession(string mdbFilePath, bool isReadOnly)
		{
			_mdbFilePath = mdbFilePath;

			// The engine type is resolved from this fixed class id at runtime and created through
			// COM activation, not referenced by a typed constructor.
			var clsid = new Guid("CD7791B9-43FD-42C5-AE42-8DD2811F0419");
			var type = System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(clsid);

			_dbEngine = (DBEngine)Activator.CreateInstance(type);
			_isReadOnly = isReadOnly;
		}
		#endregion Constructors

		#region Public Methods
		/// <summary>
		/// Opens the file for writing and begins a transaction that lasts until Dispose or
		/// Rollback.
		/// </summary>
		public static MdbDaoSession Open(string mdbFilePath)
		{
			var result = new MdbDaoSession(mdbFilePath, false);
			result.openConnection();
			return result;
		}
		/// <summary>
		/// Opens the file read-only; no transaction is begun, so Rollback only sets the flag and
		/// Dispose only closes.
		/// </summary>
		public static MdbDaoSession OpenReadOnly(string mdbFilePath)
		{
			var result = new MdbDaoSession(mdbFilePath, true);
			result.openConnection();
			return result;
		}
		public void Rollback()
		{
			// Does nothing when already rolled back or when no database is open, so repeated calls
			// are harmless.
			if (!_isRolledBack && _db != null)
			{
				if (!_isReadOnly)
					_db.Rollback();
				_isRolledBack = true;
			}
		}
		/// <summary>
		/// Order matters: commit (when writable and not rolled back) before Close, then free engine
		/// locks, then force a garbage collection so released COM wrappers of DAO objects can be
		/// finalized.
		/// </summary>
		public void Dispose()
		{
			if (_db != null)
			{
				if (!_isRolledBack && !_isReadOnly)
					_db.CommitTrans();
				_db.Close();
			}
			if (_dbEngine != null)
				_dbEngine.Idle(IdleEnum.dbFreeLocks);
			GC.Collect();
		}
		/// <summary>
		/// Only ConfigTableBase and ConfigListLang carry a view name; any other table type returns
		/// without creating a view.
		/// </summary>
		public void CreateView(DesignableTableBase table, List<string> allColumnNames)
		{
			ConfigTableBase tableAsConfigTable = table as ConfigTableBase;
			ConfigListLang tableAsListLang = table as ConfigListLang;

			if (tableAsConfigTable == null && tableAsListLang == null)
				return;

			var viewName = tableAsConfigTable != null ? tableAsConfigTable.InternalViewName : tableAsListLang.InternalViewName;
			CreateView(viewName, table.InternalTableName, allColumnNames);
		}

		public void ClearListDependencyDetails(ConfigTableBase list)
		{
			string sql = MdbSqlGenerator.GetSQL_DeleteListDependencyDetails(list.PublishSetIdent.PublishSetId, list.SqlSanitizedId);
			this.ExecuteNonQuery(sql);
		}
		/// <summary>
		/// Runs a count query through Execute; an empty recordset yields default(int), 0, so the
		/// result is false.
		/// </summary>
		public bool ExistsList(ConfigTableType tableType, PublishSetIdentifier publishSetIdentifier, string id)
		{
			string sql = MdbSqlGenerator.GetSQL_Exists(tableType, publishSetIdentifier.PublishSetId, id);
			int count = this.Execute<int>(sql);
			bool result = count != 0;
			return result;
		}
		public void RenameDependencyEntries(ConfigTableBase table, string newId)
		{
			string sql = MdbSqlGenerator.GetSQL_RenameListDependencyDetails(newId, table.SqlSanitizedId, table.PublishSetIdent.PublishSetId);
			this.ExecuteNonQuery(sql);
		}
		public void RenameTableEntry(ConfigTableBase table, string newId)
		{
			string sql = MdbSqlGenerator.GetSQL_RenameTableEntry(table.MasterTableName, table.MasterTableIdColumnName, newId, table.SqlSanitizedId, table.PublishSetIdent.PublishSetId);
			this.ExecuteNonQuery(sql);
		}
		/// <summary>
		/// Renames by setting the DAO TableDef name directly, which takes effect in the database
		/// without running SQL.
		/// </summary>
		public void RenameTable(string internalTableName, string newInternalTableName)
		{
			var tableDefs = this.Database.TableDefs;
			var tableDef = tableDefs.GetByNameEx(internalTableName);
			tableDef.Name = newInternalTableName;
		}
		public void DeleteTableEntry(ConfigTableBase table)
		{
			string sql = MdbSqlGenerator.GetSQL_DeleteTableEntry(table.MasterTableName, table.MasterTableIdColumnName, table.SqlSanitizedId, table.PublishSetIdent.PublishSetId);
			this.ExecuteNonQuery(sql);
		}
		public void DeleteTable(DesignableTableBase table)
		{
			var tableDefs = this.Database.TableDefs;
			tableDefs.GetByNameEx(table.InternalTableName);
			tableDefs.Delete(table.InternalTableName);
		}
		public void Update_ListMaster_ValueColumnName(ConfigList list, string newValueColumnName)
		{
			string sql = MdbSqlGenerator.GetSQL_UpdateListMaster_ValueColumnName(list.PublishSetIdent.PublishSetId, list.SqlSanitizedId, SqlGenerator.SanitizeString(newValueColumnName));
			this.ExecuteNonQuery(sql);
		}
		/// <summary>
		/// Issues one delete statement per usage, each limited to the given index column; an empty
		/// list runs nothing.
		/// </summary>
		public void RemoveLookupUsage(List<LookupUsage> lookupUsages, string indexColumnName)
		{
			foreach (var usage in lookupUsages)
			{
				string sql = MdbSqlGenerator.GetSQL_DeleteCatPropLookupRow(usage.PublishSetId, SqlGenerator.SanitizeString(usage.CatId), SqlGenerator.SanitizeString(usage.PropId), SqlGenerator.SanitizeString(indexColumnName));
				this.ExecuteNonQuery(sql);
			}
		}
		/// <summary>
		/// Unlike RemoveLookupUsage, deletes every lookup row of each usage's category and
		/// property, whatever the index column.
		/// </summary>
		public void RemoveLookupUsages(List<LookupUsage> lookupUsages)
		{
			foreach (var usage in lookupUsages)
			{
				string sql = MdbSqlGenerator.GetSQL_DeleteCatPropLookupRows(usage.PublishSetId, SqlGenerator.SanitizeString(usage.CatId), SqlGenerator.SanitizeString(usage.PropId));
				this.ExecuteNonQuery(sql);
			}
		}
		public void AddLookupUsage(List<LookupUsage> lookupUsages, string indexColumnName, int seqNo)
		{
			foreach (var usage in lookupUsages)
			{
				string sql = MdbSqlGenerator.GetSQL_InsertCatPropLookup(usage.PublishSetId, SqlGenerator.SanitizeString(usage.CatId), SqlGenerator.SanitizeString(usage.PropId), SqlGenerator.SanitizeString(indexColumnName), seqNo);
				this.ExecuteNonQuery(sql);
			}
		}
		/// <summary>
		/// Matches each row by the column's OriginalName and writes its current Name and seqNo, so
		/// a renamed index column is carried over.
		/// </summary>
		public void UpdateLookupUsage(List<LookupUsage> lookupUsages, ConfigTableColumnDef indexColumn, int seqNo)
		{
			foreach (var usage in lookupUsages)
			{
				string sql = MdbSqlGenerator.GetSQL_UpdateCatPropLookupRow(usage.PublishSetId, SqlGenerator.SanitizeString(usage.CatId), SqlGenerator.SanitizeString(usage.PropId), SqlGenerator.SanitizeString(indexColumn.Name), SqlGenerator.SanitizeString(indexColumn.OriginalName), seqNo);
				this.ExecuteNonQuery(sql);
			}
		}
		/// <summary>
		/// Three reference updates run for every table type; RuntimeList tables get two more for
		/// category and series-category rows.
		/// </summary>
		public void UpdateRenamedTableUsage(ConfigTableBase tableInfo, string newId)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateCatPropForRenamedTable(tableInfo.PublishSetIdent.PublishSetId, newId, tableInfo.Id, tableInfo.TableType.ToString());
			this.ExecuteNonQuery(sql);
			sql = MdbSqlGenerator.GetSQL_UpdateCatPropOverrideListForRenamedList(tableInfo.PublishSetIdent.PublishSetId, newId, tableInfo.Id);
			this.ExecuteNonQuery(sql);
			sql = MdbSqlGenerator.GetSQL_UpdatePropOverrideListForRenamedList(tableInfo.PublishSetIdent.PublishSetId, newId, tableInfo.Id);
			this.ExecuteNonQuery(sql);
			var tableAsRuntimeList = tableInfo as RuntimeList;
			if (tableAsRuntimeList != null)
			{
				sql = MdbSqlGenerator.GetSQL_UpdateCatForRenamedRuntimeList(tableInfo.PublishSetIdent.PublishSetId, newId, tableInfo.Id);
				this.ExecuteNonQuery(sql);
				sql = MdbSqlGenerator.GetSQL_UpdateSeriesCatForRenamedRuntimeList(tableInfo.PublishSetIdent.PublishSetId, newId, tableInfo.Id);
				this.ExecuteNonQuery(sql);
			}
		}
		/// <summary>
		/// RuntimeList is tested first and returns, so ConfigQuery handling runs only for tables
		/// that are not RuntimeList; other types change nothing.
		/// </summary>
		public void UpdateFormulaBackedTableSource(ConfigTableBase tableInfo, string newId)
		{
			var tableAsRuntimeList = tableInfo as RuntimeList;
			if (tableAsRuntimeList != null)
			{
				string sql = MdbSqlGenerator.GetSQL_UpdateRuntimeTableSourceForRename(tableInfo.PublishSetIdent.PublishSetId, newId);
				this.ExecuteNonQuery(sql);
				sql = MdbSqlGenerator.GetSQL_RenameRuntimeListFormula(tableInfo.PublishSetIdent.PublishSetId, newId, tableInfo.Id);
				this.ExecuteNonQuery(sql);
				return;
			}
			var tableAsQuery = tableInfo as ConfigQuery;
			if (tableAsQuery != null)
			{
				string sql = MdbSqlGenerator.GetSQL_UpdateQuerySourceForRename(tableInfo.PublishSetIdent.PublishSetId, newId);
				this.ExecuteNonQuery(sql);
				sql = MdbSqlGenerator.GetSQL_RenameQueryFormula(tableInfo.PublishSetIdent.PublishSetId, newId, tableInfo.Id);
				this.ExecuteNonQuery(sql);
			}
		}
		public void ClearPropertyReferencesToTable(ConfigTableBase table)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateCatPropTableRefToNull(table.PublishSetIdent.PublishSetId, table.TableType.ToString(), table.SqlSanitizedId);
			this.ExecuteNonQuery(sql);
		}
		public void DeleteBackingFormula(ConfigTableBase table)
		{
			// The backing formula is named by the table's source text; a null or empty name means
			// no formula row is deleted.
			string formulaName = table.Source.Text;
			if (!string.IsNullOrEmpty(formulaName))
			{
				string sql = MdbSqlGenerator.GetSQL_DeleteBackingFormula(table.PublishSetIdent.PublishSetId, formulaName);
				this.ExecuteNonQuery(sql);
			}
		}
		public void ClearCategoryReferencesToExtQuery(ConfigTableBase table)
		{
			string extQueryId = table.SqlSanitizedId;
			// A null, empty or whitespace id skips both updates instead of matching rows by a
			// blank id.
			if (!string.IsNullOrWhiteSpace(extQueryId))
			{
				var sql = MdbSqlGenerator.GetSQL_UpdateCatTableQueryRefToNull(table.PublishSetIdent.PublishSetId, extQueryId);
				this.ExecuteNonQuery(sql);
				sql = MdbSqlGenerator.GetSQL_UpdateSeriesCatTableQueryRefToNull(table.PublishSetIdent.PublishSetId, extQueryId);
				this.ExecuteNonQuery(sql);
			}
		}

		public string[] GetAllTableNames()
		{
			return Database.TableDefs.Cast<TableDef>()
				.Select(t => t.Name)
				.ToArray();
		}

		public string[] GetAllViewNames()
		{
			return Database.QueryDefs.Cast<QueryDef>()
				.Select(q => q.Name)
				.ToArray();
		}

		/// <summary>
		/// Each view field is converted with the table's type; when indexColumnNames is null no
		/// field is marked as index, otherwise a field is marked when its exact name is in the set.
		/// </summary>
		public List<ConfigTableColumnDef> GetViewFieldDefs(ConfigTableBase table, HashSet<string> indexColumnNames = null)
		{
			QueryDef viewDef = Database.QueryDefs.GetByNameEx(table.InternalViewName);
			Func<string, bool> isIndexField = indexColumnNames != null ? f => indexColumnNames.Contains(f) : f => false;
			return viewDef.Fields.Cast<Field>()
				.Select(field => field.ToConfigTableColumnDef(table.TableType, isIndexField(field.Name)))
				.ToList();
		}

		/// <summary>
		/// Same conversion as GetViewFieldDefs but reads the stored table's fields, e.g. with set
		/// {"Id"} a field "Id" is flagged and "Name" is not.
		/// </summary>
		public List<ConfigTableColumnDef> GetTableFieldDefs(DesignableTableBase table, HashSet<string> indexColumnNames = null)
		{
			TableDef tableDef = Database.TableDefs.GetByNameEx(table.InternalTableName);
			Func<string, bool> isIndexField = indexColumnNames != null ? f => indexColumnNames.Contains(f) : f => false;
			return tableDef.Fields.Cast<Field>()
				.Select(field => field.ToConfigTableColumnDef(table.TableType, isIndexField(field.Name)))
				.ToList();
		}

		/// <summary>
		/// Looks for the one index whose name equals the table's SQL index name and returns its
		/// fields in index order; if none matches the list is empty.
		/// </summary>
		public List<string> GetIndexFieldNames(DesignableTableBase table)
		{
			var indexFieldNames = new List<string>();
			var sqlIndexName = table.GetSqlIndexName();
			var tableDef = this.Database.TableDefs.GetByNameEx(table.InternalTableName);
			foreach (Index idx in tableDef.Indexes)
			{
				if (idx.Name == sqlIndexName)
				{
					foreach (Field field in idx.Fields)
					{
						indexFieldNames.Add(field.Name);
					}
					// Stops after the first matching index since index names are compared for one
					// target name.
					break;
				}
			}
			return indexFieldNames;
		}

		/// <summary>
		/// The LINQ query is deferred, so the field collection is read only when the caller
		/// enumerates the result.
		/// </summary>
		public IEnumerable<string> GetTableFieldNames(string tableName)
		{
			TableDef td = Database.TableDefs.GetByNameEx(tableName);
			return td.Fields.Cast<Field>().Select(field => field.Name);
		}

		/// <summary>
		/// Returns an empty list for table types that have no view name instead of throwing.
		/// </summary>
		public List<string> GetViewFieldNames(DesignableTableBase table)
		{
			ConfigTableBase tableAsConfigTable = table as ConfigTableBase;
			ConfigListLang tableAsListLang = table as ConfigListLang;

			if (tableAsConfigTable == null && tableAsListLang == null)
				return new List<string>();

			var viewName = tableAsConfigTable != null ? tableAsConfigTable.InternalViewName : tableAsListLang.InternalViewName;

			var viewDef = this.Database.QueryDefs.GetByNameEx(viewName);
			return viewDef.Fields.Cast<Field>()
				.Select(field => field.Name)
				.ToList();
		}
		/// <summary>
		/// Renames from the column's InitialName to its current Name.
		/// </summary>
		public void RenameTableField(DesignableTableBase table, ConfigTableColumnDef renamedColDef)
		{
			this.RenameTableField(table, renamedColDef.InitialName, renamedColDef.Name);
		}
		public void RenameTableField(DesignableTableBase table, string oldColumnName, string newColumnName)
		{
			var tableDef = Database.TableDefs.GetByNameEx(table.InternalTableName);
			var field = tableDef.Fields.GetByNameEx(oldColumnName);
			field.Name = newColumnName;
		}
		public void DeleteTableField(DesignableTableBase table, ConfigTableColumnDef deletedColumnDef)
		{
			var tableDef = Database.TableDefs.GetByNameEx(table.InternalTableName);
			var field = tableDef.Fields.GetByNameEx(deletedColumnDef.InitialName);
			tableDef.Fields.Delete(deletedColumnDef.InitialName);
		}

		/// <summary>
		/// Saves a query definition whose SQL selects the listed columns from the table, so the
		/// view appears in QueryDefs.
		/// </summary>
		public void CreateView(string internalViewName, string internalTableName, List<string> allColumnNames)
		{
			string sql = MdbSqlGenerator.GetSQL_SelectForView(internalTableName, allColumnNames);
			this.Database.CreateQueryDef(internalViewName, sql);
		}
		public void CreateDerivedView(string internalViewName, string internalTableName, List<string> allColumnNames)
		{
			string sql = MdbSqlGenerator.GetSQL_SelectForDerivedView(internalTableName, allColumnNames);
			this.Database.CreateQueryDef(internalViewName, sql);
		}
		public void DeleteView(DesignableTableBase table)
		{
			ConfigTableBase tableAsConfigTable = table as ConfigTableBase;
			ConfigListLang tableAsListLang = table as ConfigListLang;

			if (tableAsConfigTable == null && tableAsListLang == null)
				return;

			var viewName = tableAsConfigTable != null ? tableAsConfigTable.InternalViewName : tableAsListLang.InternalViewName;
			this.deleteViewByName(viewName);
		}

		public bool ExistsTable(string internalTableName)
		{
			return this.Database.TableDefs.Contains(internalTableName);
		}
		public bool ExistsView(string internalViewName)
		{
			return this.Database.QueryDefs.Contains(internalViewName);
		}
		public bool ExistsTableColumn(string tableName, string columnName)
		{
			if (!this.ExistsTable(tableName))
				return false;

			return this.Database.TableDefs[tableName].Fields.Contains(columnName);
		}

		/// <summary>
		/// Builds one cross-tab view per detail column of the base list; ToList materializes the
		/// columns before any query definition is created.
		/// </summary>
		public void CreateListLangCrossTabViews(ConfigListLang listLang)
		{
			foreach (var column in listLang.BaseList.GetDetailColumns().ToList())
			{
				this.CreateListLangCrossTabView(listLang, column.Name);
			}
		}
		public void CreateListLangCrossTabView(ConfigListLangDetail listLangDetail)
		{
			this.CreateListLangCrossTabView(listLangDetail, listLangDetail.InternalColumnName);
		}
		public void CreateListLangCrossTabView(ConfigListLang listLang, string listColumnName)
		{
			// Name pattern t_{list id}_Lang_{column}, e.g. list "Colors" and column "Label" give
			// t_Colors_Lang_Label; an existing view of that name is deleted first so the call
			// recreates it.
			var viewName = $"t_{listLang.BaseList.Id}_Lang_{listColumnName}";
			if (this.Database.QueryDefs.Contains(viewName))
				this.Database.DeleteQueryDef(viewName);
			string sql = MdbSqlGenerator.GetSQL_CreateListLangCrossTabQuery(listLang, listColumnName);
			this.Database.CreateQueryDef(viewName, sql);
		}
		public void DeleteListLangCrossTabViews(ConfigListLang listLang)
		{
			// A null list is accepted and deletes nothing.
			if (listLang == null)
				return;
			var queryNamePrefix = $"t_{listLang.BaseList.Id}_Lang_";
			// Names are copied into a list before deleting, because deleting from QueryDefs while
			// enumerating it would change the collection being walked.
			foreach (var viewName in this.Database.QueryDefs.Cast<QueryDef>()
				.Where(q => q.Name.StartsWith(queryNamePrefix)).Select(q => q.Name).ToList())
			{
				this.Database.DeleteQueryDef(viewName);
			}
		}

		/// <summary>
		/// Uses the collection indexers directly, so the table and the old field must exist.
		/// </summary>
		public void RenameColumn(string tableName, string oldPropId, string newPropId)
		{
			this.Database.TableDefs[tableName].Fields[oldPropId].Name = newPropId;
		}

		/// <summary>
		/// Swallows a COMException only for this single error code; every other COM error is
		/// rethrown to the caller.
		/// </summary>
		private void deleteViewByName(string viewName)
		{
			try
			{
				this.Database.DeleteQueryDef(viewName);
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				if (ex.ErrorCode != -2146825023)
					throw;
			}
		}

		/// <summary>
		/// Alters the column named by newColumnDef.Name, so the column must already carry that name
		/// when this runs.
		/// </summary>
		public void UpdateTableFieldDef(DesignableTableBase table, ConfigTableColumnDef newColumnDef)
		{
			string sql = MdbSqlGenerator.GetDDL_AlterColumn(table.InternalTableName, newColumnDef.Name, newColumnDef.GetAccessDataType());
			this.ExecuteNonQuery(sql);
		}

		/// <summary>
		/// Runs generated DDL that creates the table's index over the given columns.
		/// </summary>
		public void CreateIndex(ConfigTableBase tableInfo, List<string> indexCols)
		{
			string sql = MdbSqlGenerator.GetDDL_CreateIndex(tableInfo, indexCols);
			this.ExecuteNonQuery(sql);
		}

		public void DropIndex(ConfigTableBase tableInfo)
		{
			string sql = MdbSqlGenerator.GetDDL_DropIndex(tableInfo);
			this.ExecuteNonQuery(sql);
		}

		public void AddColumn(DesignableTableBase tableInfo, ConfigTableColumnDef newColumnDef)
		{
			this.AddColumn(tableInfo.InternalTableName, newColumnDef);
		}

		public void AddColumn(string tableName, ConfigTableColumnDef newColumnDef)
		{
			string sql = MdbSqlGenerator.GetDDL_AddColumn(tableName, newColumnDef);
			this.ExecuteNonQuery(sql);
		}

		public void DeleteColumn(DesignableTableBase tableInfo, string columnName)
		{
			this.DeleteColumn(tableInfo.InternalTableName, columnName);
		}

		public void DeleteColumn(string tableName, string columnName)
		{
			string sql = MdbSqlGenerator.GetDDL_DropColumn(tableName, columnName);
			this.ExecuteNonQuery(sql);
		}

		// Helper functions
		private void openConnection()
		{
			// Opens the file non-exclusively, read-only when the session is read-only; a writable
			// session then begins its transaction immediately.
			this._db = this._dbEngine.OpenDatabase(this._mdbFilePath, false, this._isReadOnly, ";pwd=");
			if (!this._isReadOnly)
				this._db.BeginTrans();
		}
		/// <summary>
		/// dbFailOnError makes a failing statement raise an exception instead of silently skipping
		/// rows, so errors surface to the caller.
		/// </summary>
		public void ExecuteNonQuery(string sql)
		{
			this.Database.Execute(sql, RecordsetOptionEnum.dbFailOnError | RecordsetOptionEnum.dbConsistent);
		}
		/// <summary>
		/// Reads a single scalar: the first field of the first row, or default(T) when the
		/// recordset is empty.
		/// </summary>
		public T Execute<T>(string sql)
		{
			Recordset rs = null;
			T result;
			try
			{
				// A forward-only, read-only snapshot is enough because only one value is read.
				rs = this.Database.OpenRecordset(sql,
					RecordsetTypeEnum.dbOpenSnapshot,
					RecordsetOptionEnum.dbForwardOnly | RecordsetOptionEnum.dbReadOnly,
					Type.Missing);
				// BOF is true right after opening an empty recordset, which is the no-rows case.
				if (rs.BOF)
					result = default(T);
				else
					result = (T)rs.Fields[0].Value;
			}
			finally
			{
				// The recordset is closed in finally, so it is released even if the read or the
				// cast throws.
				if (rs != null)
					rs.Close();
			}
			return result;
		}
		#endregion Public Methods

		#region Internal Methods
		/// <summary>
		/// Only Query and Lookup tables have runtime dependencies to rename; other types do
		/// nothing.
		/// </summary>
		internal void RenameQueryRuntimeDependencies(ConfigTableBase table, string newId, string oldId)
		{
			if (table.TableType == ConfigTableType.Query || table.TableType == ConfigTableType.Lookup)
			{
				string sql = MdbSqlGenerator.GetSQL_RenameQueryRuntimeDependencies(table, newId, oldId);
				this.ExecuteNonQuery(sql);
			}
		}

		/// <summary>
		/// Only ExtensionQuery tables are handled; the old sanitized id in category and
		/// series-category rows is replaced by the new id.
		/// </summary>
		internal void UpdateExtensionQueryUsage(ConfigTableBase table, string newExtQueryId)
		{
			if (table.TableType == ConfigTableType.ExtensionQuery)
			{
				string sql = MdbSqlGenerator.GetSQL_UpdateCategoryExtensionQueryUsage(table.PublishSetIdent.PublishSetId, table.SqlSanitizedId, newExtQueryId);
				this.ExecuteNonQuery(sql);
				sql = MdbSqlGenerator.GetSQL_UpdateSeriesCatExtensionQueryUsage(table.PublishSetIdent.PublishSetId, table.SqlSanitizedId, newExtQueryId);
				this.ExecuteNonQuery(sql);
			}
		}
		#endregion Internal Methods
	}

}
