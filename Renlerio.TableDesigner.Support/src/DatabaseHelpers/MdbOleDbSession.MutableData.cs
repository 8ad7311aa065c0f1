/*
 * Wraps one OLE DB connection and one transaction so that a group of inserts, updates, deletes,
 * reads and table or view creation against an Access-style database all succeed or fail together.
 * Open creates the session, opens the connection and starts the transaction; every command then
 * comes from CreateCommand, which binds it to that same connection and transaction. Dispose
 * commits unless Rollback ran first, then closes the connection, so callers wrap a session in
 * using and call Rollback on failure. Most methods get their SQL text from MdbSqlGenerator, bind
 * values from the model objects and run it once. The DataTable methods instead pair a select with
 * a data adapter, so changes made to the filled table can later be written back.
 */
using Renlerio.DesignCenter.Common.Data;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.ModelInboundProperties.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace Renlerio.TableDesigner.Support.DatabaseHelpers
{
	using Renlerio.TableDesigner.Support.PriceList.Providers;
	using Renlerio.TableDesigner.Support.Providers;

	/// <summary>
	/// Sealed and internal; the only way to get an instance is Open, which guarantees the
	/// transaction exists before any command is built.
	/// </summary>
	internal sealed class MdbOleDbSession : IDisposable
	{
		private readonly OleDbConnection _cn;
		/// <summary>
		/// Set once in openConnection and handed to every command; Dispose decides between commit
		/// and nothing based on it and the rollback flag.
		/// </summary>
		private OleDbTransaction _tran;
		/// <summary>
		/// Records that Rollback already ran, so a second Rollback does nothing and Dispose skips
		/// the commit.
		/// </summary>
		private bool _isRolledBack;

		/// <summary>
		/// Private so that no session can exist with a closed connection and no transaction.
		/// </summary>
		private MdbOleDbSession(string connectionString)
		{
			_cn = new OleDbConnection(connectionString);
		}

		/// <summary>
		/// Construction and opening are split so the connection object exists before Open and
		/// BeginTransaction run; if opening throws, no session is returned to the caller.
		/// </summary>
		public static MdbOleDbSession Open(string connectionString)
		{
			var session = new MdbOleDbSession(connectionString);
			session.openConnection();
			return session;
		}

		public void Rollback()
		{
			// Makes Rollback safe to call more than once, for example once in a catch block and
			// once more in an outer handler.
			if (_isRolledBack == true)
				return;

			// The Connection check skips a transaction that is already finished, where Connection
			// is null, so Rollback on it would throw.
			if (_tran != null && _tran.Connection != null)
			{
				// Undoes every statement run through this session since Open; later commands still
				// carry the finished transaction.
				_tran.Rollback();
				_isRolledBack = true;
			}
		}

		public void Dispose()
		{
			// A session that was never rolled back is committed here, so leaving a using block
			// normally is what saves the work.
			if (_isRolledBack == false)
			{
				if (_tran != null && _tran.Connection != null)
					_tran.Commit();
			}

			// Closing happens after the commit or rollback decision, because closing with an open
			// transaction would discard its changes.
			if (_cn != null)
				_cn.Close();
		}

		/// <summary>
		/// Every command built here enlists in the session transaction; a command created on _cn
		/// without _tran would be refused by the provider while that transaction is open.
		/// </summary>
		public OleDbCommand CreateCommand(string sql)
		{
			return new OleDbCommand(sql, _cn, _tran);
		}

		/// <summary>
		/// OLE DB binds parameters by position, not by name, so the order of the AddWithValue calls
		/// below must match the order of the placeholders in the generated insert.
		/// </summary>
		public void Insert_ListMaster(ConfigList tableInfo)
		{
			var sql = MdbSqlGenerator.GetSQL_InsertListMaster();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);
				cmd.Parameters.AddWithValue("@valueColumnName", tableInfo.ValueColumnName);
				// The value type enum is cast to its char value and sent as a one-character
				// string.
				cmd.Parameters.AddWithValue("@dataType", ((char)tableInfo.SoftValueType).ToString());
				cmd.Parameters.AddWithValue("@refreshType", (int)tableInfo.Source.RefreshType);
				cmd.Parameters.AddWithValue("@behavior", (int)tableInfo.Behavior);
				cmd.Parameters.AddWithValue("@dependencyType", (int)tableInfo.DependsOn.SpecifierType);
				// Optional text fields are sent as DBNull when the model holds null, because
				// AddWithValue cannot infer a provider type from a null value.
				cmd.Parameters.AddWithValue("@dependsOn", (object)tableInfo.DependsOn.SpecifierText ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@sourceType", tableInfo.Source.Type);
				cmd.Parameters.AddWithValue("@source", (object)tableInfo.Source.Text ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@columnMappings", (object)tableInfo.ColumnMappings ?? DBNull.Value);
				// Metadata is serialized to XML only when present; a null object becomes a
				// database null, not an empty document.
				cmd.Parameters.AddWithValue("@metadata", tableInfo.Metadata != null ? (object)tableInfo.Metadata.ToXml() : DBNull.Value);
				cmd.Parameters.AddWithValue("@notes", (object)tableInfo.Notes ?? DBNull.Value);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Same shape as Insert_ListMaster with fewer columns; the comparison operator is stored in
		/// the symbolic form returned by ToSymbolic.
		/// </summary>
		public void Insert_LookupMaster(ConfigLookup tableInfo)
		{
			var sql = MdbSqlGenerator.GetSQL_InsertLookupMaster();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);
				cmd.Parameters.AddWithValue("@comparisonOp", tableInfo.ComparisonOperator.ToSymbolic());
				// Unlike the list insert, refresh type is passed as the enum value itself, without
				// an int cast.
				cmd.Parameters.AddWithValue("@refreshType", tableInfo.Source.RefreshType);
				cmd.Parameters.AddWithValue("@sourceType", tableInfo.Source.Type);
				cmd.Parameters.AddWithValue("@source", (object)tableInfo.Source.Text ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@metadata", tableInfo.Metadata != null ? (object)tableInfo.Metadata.ToXml() : DBNull.Value);
				cmd.Parameters.AddWithValue("@notes", (object)tableInfo.Notes ?? DBNull.Value);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Inserts the master row for a query table; parameter order must again follow the
		/// generated insert.
		/// </summary>
		public void Insert_QueryMaster(ConfigQuery tableInfo)
		{
			var sql = MdbSqlGenerator.GetSQL_InsertQueryMaster();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);
				cmd.Parameters.AddWithValue("@sourceType", tableInfo.Source.Type);
				cmd.Parameters.AddWithValue("@source", (object)tableInfo.Source.Text ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@columnMappings", (object)tableInfo.ColumnMappings ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@metadata", tableInfo.Metadata != null ? (object)tableInfo.Metadata.ToXml() : DBNull.Value);
				cmd.Parameters.AddWithValue("@notes", (object)tableInfo.Notes ?? DBNull.Value);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Values come from the nested OptionQuerySource, while the publish set and the query id
		/// come from the table object itself.
		/// </summary>
		public void Insert_OptionQuery(ConfigOptionQuery tableInfo)
		{
			var sql = MdbSqlGenerator.GetSQL_InsertOptionQuery();
			var optionQuerySource = tableInfo.OptionQuerySource;

			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@queryId", tableInfo.Id);
				cmd.Parameters.AddWithValue("@queryType", (int)optionQuerySource.QueryType);
				cmd.Parameters.AddWithValue("@connectionId", DbUtil.CheckEmptyConnectionId(optionQuerySource.ConnectionId));
				cmd.Parameters.AddWithValue("@optionId", optionQuerySource.TargetOptionId);
				cmd.Parameters.AddWithValue("@query", DbUtil.CheckEmptyString(optionQuerySource.QueryText));
				cmd.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(optionQuerySource.ColumnInfo));
				cmd.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(optionQuerySource.Notes));

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Twelve positional values in a fixed order; adding a column means changing the generated
		/// SQL and this list together, keeping their order aligned.
		/// </summary>
		public void Insert_InboundPropQuery(ConfigInboundPropQuery tableInfo)
		{
			var sql = MdbSqlGenerator.GetSQL_InsertInboundPropQuery();
			var propQuerySource = tableInfo.InboundPropQuerySource;

			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@queryId", tableInfo.Id);
				cmd.Parameters.AddWithValue("@queryType", (int)propQuerySource.QueryType);
				cmd.Parameters.AddWithValue("@seqNo", propQuerySource.SeqNo);
				cmd.Parameters.AddWithValue("@isEnabled", propQuerySource.IsEnabled);
				cmd.Parameters.AddWithValue("@integrationType", DbUtil.CheckEmptyString(propQuerySource.IntegrationType));
				cmd.Parameters.AddWithValue("@environments", DbUtil.CheckEmptyString(propQuerySource.Environments));
				cmd.Parameters.AddWithValue("@modelId", DbUtil.CheckEmptyString(propQuerySource.SeriesModel));
				cmd.Parameters.AddWithValue("@connectionId", DbUtil.CheckEmptyConnectionId(propQuerySource.ConnectionId));
				cmd.Parameters.AddWithValue("@query", DbUtil.CheckEmptyString(propQuerySource.QueryText));
				cmd.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(propQuerySource.ColumnInfo));
				cmd.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(propQuerySource.Notes));

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Query type is read again through tableInfo.CatExtQuerySource; it is the same object as
		/// catExtQuerySource, so the value is identical.
		/// </summary>
		public void Insert_ExtensionQuery(ConfigExtQuery tableInfo)
		{
			var sql = MdbSqlGenerator.GetSQL_InsertExtensionQuery();
			var catExtQuerySource = tableInfo.CatExtQuerySource;

			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);
				cmd.Parameters.AddWithValue("@connectionId", DbUtil.CheckEmptyConnectionId(catExtQuerySource.ConnectionID));
				cmd.Parameters.AddWithValue("@queryType", (int)tableInfo.CatExtQuerySource.QueryType);
				cmd.Parameters.AddWithValue("@query", DbUtil.CheckEmptyString(catExtQuerySource.QueryText));
				cmd.Parameters.AddWithValue("@columnSeriesId", DbUtil.CheckDbNull(catExtQuerySource.ColumnSeriesID));
				cmd.Parameters.AddWithValue("@columnModelId", DbUtil.CheckDbNull(catExtQuerySource.ColumnModelID));
				cmd.Parameters.AddWithValue("@columnCategoryId", DbUtil.CheckDbNull(catExtQuerySource.ColumnCategoryID));
				cmd.Parameters.AddWithValue("@columnOptionId", DbUtil.CheckDbNull(catExtQuerySource.ColumnOptionID));
				// The two flags, column info and notes come from the table object, not from the
				// query source.
				cmd.Parameters.AddWithValue("@isValidForPicker", tableInfo.IsValidForPicker);
				cmd.Parameters.AddWithValue("@isValidForRuleFlag", tableInfo.IsValidForRuleFlag);
				cmd.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(tableInfo.ColumnMappings));
				cmd.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(tableInfo.Notes));

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Update methods add the SET values first and the publish set and id last, because the
		/// WHERE clause follows the SET list and binding is positional.
		/// </summary>
		public void Update_ListMaster_ValueType(ConfigList tableInfo, ConfigDataType newValueType)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateListMaster_Type();
			using (var cmd = this.CreateCommand(sql))
			{
				var dataTypeSymbol = ((char)newValueType).ToString();

				cmd.Parameters.AddWithValue("@dataType", dataTypeSymbol);
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Replaces both the dependency and the behavior in one statement, so the two fields cannot
		/// end up out of step in the stored row.
		/// </summary>
		public void Update_ListMaster_Dependency(ConfigList tableInfo, ConfigPropertySpecBase newDependsOn, ListDependencyBehavior behavior)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateListMaster_Dependency();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@dependencyType", (int)newDependsOn.SpecifierType);
				cmd.Parameters.AddWithValue("@dependsOn", (object)newDependsOn.SpecifierText ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@behavior", (int)behavior);
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);

				cmd.ExecuteNonQuery();
			}
		}

		public void Update_LookupMaster_Comparison(ConfigLookup tableInfo, ConfigLookupComparison newComparisonOperator)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateLookupMaster_Op();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@comparisonOp", newComparisonOperator.ToSymbolic());
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The master table and its id column are passed into the SQL generator, so this one method
		/// serves any table type that reports those names.
		/// </summary>
		public void Update_TableMaster_Metadata(ConfigTableBase tableInfo, string metadataXml)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateTableMaster_Metadata(
				tableInfo.MasterTableName,
				tableInfo.MasterTableIdColumnName);
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@metadata", (object)metadataXml ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Writes source type, refresh type and source text together; null source text becomes a
		/// database null.
		/// </summary>
		public void Update_TableMaster_Source(ConfigTableBase tableInfo, ConfigTableSource newSource)
		{
			var columnName = tableInfo.MasterTableIdColumnName;
			var name = tableInfo.MasterTableName;
			var sql = MdbSqlGenerator.GetSQL_UpdateTableMaster_Source(name, columnName);
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@sourceType", (int)newSource.Type);
				cmd.Parameters.AddWithValue("@refreshType", (int)newSource.RefreshType);
				cmd.Parameters.AddWithValue("@source", (object)newSource.Text ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Query masters store no refresh type, so only the type and the text are written.
		/// </summary>
		public void Update_QueryMaster_Source(ConfigTableBase tableInfo, ConfigTableSource newSource)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateQueryMaster_Source();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@sourceType", (int)newSource.Type);
				cmd.Parameters.AddWithValue("@source", (object)newSource.Text ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Parameter order mirrors the SET list in the generated update: query type, connection,
		/// option, query, column info, notes, then the key pair.
		/// </summary>
		internal void Update_OptionQuery_Source(ConfigOptionQuery tableInfo, ConfigOptionQuerySource newSource)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateOptionQuery_Source();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@queryType", (int)newSource.QueryType);
				cmd.Parameters.AddWithValue("@connectionId", DbUtil.CheckEmptyConnectionId(newSource.ConnectionId));
				cmd.Parameters.AddWithValue("@optionId", newSource.TargetOptionId);
				cmd.Parameters.AddWithValue("@query", DbUtil.CheckEmptyString(newSource.QueryText));
				cmd.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(newSource.ColumnInfo));
				cmd.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(newSource.Notes));

				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Ten SET values precede the two key values; SeqNo and IsEnabled are bound as is, while
		/// the text fields go through the DbUtil helpers.
		/// </summary>
		internal void Update_InboundPropQuery_Source(ConfigInboundPropQuery tableInfo, ConfigInboundPropQuerySource newSource)
		{
			var sql = MdbSqlGenerator.GetSql_UpdateInboundPropQuery_Source();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@queryType", (int)newSource.QueryType);
				cmd.Parameters.AddWithValue("@connectionId", DbUtil.CheckEmptyConnectionId(newSource.ConnectionId));
				cmd.Parameters.AddWithValue("@isEnabled", newSource.IsEnabled);
				cmd.Parameters.AddWithValue("@query", DbUtil.CheckEmptyString(newSource.QueryText));
				cmd.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(newSource.ColumnInfo));
				cmd.Parameters.AddWithValue("@seqNo", newSource.SeqNo);
				cmd.Parameters.AddWithValue("@environments", DbUtil.CheckEmptyString(newSource.Environments));
				cmd.Parameters.AddWithValue("@modelId", DbUtil.CheckEmptyString(newSource.SeriesModel));
				cmd.Parameters.AddWithValue("@integrationType", DbUtil.CheckEmptyString(newSource.IntegrationType));
				cmd.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(newSource.Notes));

				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The only update here that checks its arguments, throwing ArgumentNullException before
		/// any SQL is built.
		/// </summary>
		internal void Update_ExtQuery_Source(ConfigExtQuery tableInfo, ConfigExtQuerySource newSource)
		{
			if (tableInfo == null)
				throw new ArgumentNullException("tableInfo");

			if (newSource == null)
				throw new ArgumentNullException("newSource");

			var sql = MdbSqlGenerator.GetSQL_UpdateExtensionQuery_Source();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@queryType", (int)newSource.QueryType);
				cmd.Parameters.AddWithValue("@connectionId", DbUtil.CheckEmptyConnectionId(newSource.ConnectionID));
				cmd.Parameters.AddWithValue("@query", DbUtil.CheckEmptyString(newSource.QueryText));
				cmd.Parameters.AddWithValue("@columnSeriesId", DbUtil.CheckDbNull(newSource.ColumnSeriesID));
				cmd.Parameters.AddWithValue("@columnModelId", DbUtil.CheckDbNull(newSource.ColumnModelID));
				cmd.Parameters.AddWithValue("@columnCategoryId", DbUtil.CheckDbNull(newSource.ColumnCategoryID));
				cmd.Parameters.AddWithValue("@columnOptionId", DbUtil.CheckDbNull(newSource.ColumnOptionID));
				// As in the insert, the flags, column info and notes are taken from tableInfo
				// rather than from newSource.
				cmd.Parameters.AddWithValue("@isValidForPicker", tableInfo.IsValidForPicker);
				cmd.Parameters.AddWithValue("@isValidForRuleFlag", tableInfo.IsValidForRuleFlag);
				cmd.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(tableInfo.ColumnMappings));
				cmd.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(tableInfo.Notes));

				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);

				cmd.ExecuteNonQuery();
			}
		}

		public void Update_TableMaster_Notes(ConfigTableBase tableInfo, string newNotes)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateTableMaster_Notes(
				tableInfo.MasterTableName,
				tableInfo.MasterTableIdColumnName);
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@notes", (object)newNotes ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id",tableInfo.MasterTableRecordId);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Accepts any ConfigTableBase, but the SQL always targets the list master table.
		/// </summary>
		public void Update_ListMaster_Behavior(ConfigTableBase tableInfo, ListDependencyBehavior behavior)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateListMaster_Behavior();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@behavior", (int)behavior);
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The column-mappings column name varies by table type and comes from the table object,
		/// along with the table and id column names.
		/// </summary>
		public void Update_TableMaster_ColumnMappings(ConfigTableBase tableInfo, string columnMappings)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateTableMaster_ColumnMappings(
				tableInfo.MasterTableName,
				tableInfo.MasterTableIdColumnName,
				tableInfo.ColumnMappingsColumnName);
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@columnMappings", (object)columnMappings ?? DBNull.Value);
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@id", tableInfo.Id);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// One command is prepared and run once per dependency link; only the two value parameters
		/// change between runs, so the publish set and list id stay bound.
		/// </summary>
		public void Insert_ListDependencyDetails(ConfigList tableInfo, ListDependencyDetails depDetails)
		{
			var sql = MdbSqlGenerator.GetSQL_InsertListDependencyDetail();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@listId", tableInfo.Id);
				// Declared with an explicit type and no value because their values are assigned
				// inside the loop.
				cmd.Parameters.Add("@listValueId", OleDbType.VarWChar);
				cmd.Parameters.Add("@dependsOnValue", OleDbType.VarWChar);

				// An empty link map runs no insert, so the list keeps no dependency detail rows
				// for this call.
				foreach (var depValueLink in depDetails.ValueListMap.GetDepValueLinks())
				{
					// An empty link writes an empty string as the list value id instead of its
					// parent id.
					cmd.Parameters["@listValueId"].Value = depValueLink.IsEmptyLink ? string.Empty : depValueLink.ParentListValueId;
					cmd.Parameters["@dependsOnValue"].Value = depValueLink.DependsOnValue;

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Removes every dependency detail row for this list in the publish set; callers rewriting
		/// the details would run this before Insert_ListDependencyDetails.
		/// </summary>
		public void Delete_ListDependencyDetails(ConfigList tableInfo)
		{
			var sql = MdbSqlGenerator.GetSQL_DeleteListDependencyDetails();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@listId", tableInfo.Id);

				cmd.ExecuteNonQuery();
			}
		}

		#region Data Table support methods

		/// <summary>
		/// Fills a DataTable from the table's internal view, ordered by the given column names, and
		/// returns it for editing and later WriteDataTableToView.
		/// </summary>
		public DataTable ReadDataTableFromView(ConfigTableBase tableInfo, IEnumerable<string> orderByColumnNames)
		{
			// List tables get the list-specific DataTable subclass; every other table type gets
			// the base one. Both are keyed by the table id.
			var dataTable = (tableInfo.TableType == ConfigTableType.List) ?
				new ConfigListDataTable(tableInfo.Id) :
				new ConfigTableBaseDataTable(tableInfo.Id);

			var derivedListInfo = tableInfo as DerivedList;
			var tableName = tableInfo.InternalViewName;
			// Derived lists use their own select that needs the value type and value column; the
			// order-by names are copied to a list for that call only.
			var sql = derivedListInfo != null ?
				MdbSqlGenerator.GetSQL_SelectViewAllDerived(tableName, derivedListInfo.SoftValueType, derivedListInfo.ValueColumnName, orderByColumnNames.ToList()) :
				MdbSqlGenerator.GetSQL_SelectViewAll(tableName, orderByColumnNames);
			using (var cmd = this.CreateCommand(sql))
			using (var dataAdapter = new OleDbDataAdapter(cmd))
			{
				// AddWithKey loads primary key and autoincrement information from the database,
				// which the adapter and command builder rely on to match and write rows back.
				dataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
				dataAdapter.Fill(dataTable);

				// Modify the columns to make the autoincrement column follow the rows as they're updated
				foreach (DataColumn column in dataTable.Columns)
				{
					// Autoincrement columns are changed to count down: rows added locally get -1,
					// -2, -3 and so on, a range apart from keys loaded from the file when those
					// are positive.
					if (column.AutoIncrement == true)
					{
						column.AutoIncrementSeed = -1;
						column.AutoIncrementStep = -1;
					}
				}
			}

			return dataTable;
		}

		/// <summary>
		/// Filters are only used for ordinary language tables; the list-language select takes the
		/// table alone.
		/// </summary>
		public DataTable ReadDataTableFromLangTable(ConfigLang langTable, IEnumerable<TableViewFilter> filters = null)
		{
			var dataTable = new ConfigLangDataTable(langTable.Id);
			var sql = (langTable is ConfigListLangDetail) ?
				MdbSqlGenerator.GetSQL_SelectListLangTable((ConfigListLangDetail)langTable) :
				MdbSqlGenerator.GetSQL_SelectLangTable(langTable, filters);
			using (var cmd = this.CreateCommand(sql))
			using (var dataAdapter = new OleDbDataAdapter(cmd))
			{
				dataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
				dataAdapter.Fill(dataTable);
			}

			return dataTable;
		}

		/// <summary>
		/// Writes the pending changes of a DataTable, usually one filled by ReadDataTableFromView,
		/// back through the view; the adapter issues inserts, updates and deletes based on each
		/// row's state.
		/// </summary>
		public void WriteDataTableToView(ConfigTableBase tableInfo, DataTable data)
		{
			var tableName = tableInfo.InternalViewName;
			// The select lists all view columns with no ordering; the command builder derives its
			// insert, update and delete statements from it.
			var sql = MdbSqlGenerator.GetSQL_SelectViewAll(tableName, unquotedOrderByColumns: null);
			using (var cmd = this.CreateCommand(sql))
			using (var dataAdapter = new OleDbDataAdapter(cmd))
			{
				dataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
				// Creating the builder is enough to attach it to the adapter; square-bracket
				// quoting lets column names with spaces or reserved words appear in the generated
				// SQL.
				var commandBuilder = new OleDbCommandBuilder(dataAdapter);
				commandBuilder.QuotePrefix = "[";
				commandBuilder.QuoteSuffix = "]";

				// Lookup tables replace only the update command; inserts and deletes still come
				// from the command builder.
				if (tableInfo is ConfigLookup)
				{
					// Use a custom update command for the Lookup tables in order to accommodate the requirement of 50+ columns
					dataAdapter.UpdateCommand = this.createLookupUpdateCommand(tableInfo, data);
					// The custom command is built on the connection alone, so the session
					// transaction is attached here; without it the update would be refused while
					// the transaction is open.
					dataAdapter.UpdateCommand.Transaction = this._tran;
				}

				// The handlers convert boolean parameter values before each update and record
				// errors after each row.
				dataAdapter.RowUpdating += da_OnRowUpdating;
				dataAdapter.RowUpdated += da_OnRowUpdated;
				dataAdapter.Update(data);
			}
		}

		/// <summary>
		/// Maps a parameter value to 1 or 0: true gives 1; false, null, DBNull and any non-bool
		/// value give 0.
		/// </summary>
		private int SafeAccessBool(object theBool)
		{
			if (theBool == null || theBool == DBNull.Value)
			{
				return 0;
			}

			if (theBool is bool)
				return ((bool)theBool == true) ? 1 : 0;

			return 0;
		}

		/// <summary>
		/// Only update statements are touched; in each, a bool parameter value is replaced by 1 or
		/// 0 from SafeAccessBool, so a true value is sent as 1.
		/// </summary>
		private void da_OnRowUpdating(object sender, OleDbRowUpdatingEventArgs args)
		{
			if (args.StatementType == StatementType.Update)
			{
				if (args.Command != null)
				{
					foreach (OleDbParameter parameter in args.Command.Parameters)
					{
						if (parameter.Value is bool)
							parameter.Value = SafeAccessBool(parameter.Value);
					}
				}
			}
		}

		/// <summary>
		/// On a failed row the error text is stored on the row itself, where a bound grid can show
		/// it, and the command text is logged. The status is left as is, so the adapter's usual
		/// error handling still applies.
		/// </summary>
		private void da_OnRowUpdated(object sender, OleDbRowUpdatedEventArgs args)
		{
			if (args.Status == UpdateStatus.ErrorsOccurred)
			{
				args.Row.RowError = args.Errors.Message;
				// log the failed command
				Renlerio.Common.Utility.Log.Write("ERROR: " + (args.Command != null ? args.Command.CommandText : "(no command)"));
			}
		}

		/// <summary>
		/// Builds an update that sets every column of the DataTable by position, written against
		/// the internal table rather than the view.
		/// </summary>
		private OleDbCommand createLookupUpdateCommand(ConfigTableBase tableInfo, DataTable data)
		{
			// Strings longer than this use the long text type; all other non-double, non-id
			// columns are bound as text of this size.
			const int LengthThreshold = 255;

			// Produces one "[name] = ?" for every column in table order; for columns _ID_, Key and
			// Price this gives "[_ID_] = ?, [Key] = ?, [Price] = ?".
			var setStatements = Renlerio.Core.Utility.DelimitedString.Build(data.Columns.Cast<DataColumn>().Select(c => string.Format("[{0}] = ?", c.ColumnName)), ", ", Renlerio.Core.Utility.NullEmptyTreatment.Include);
			// The row is located by _ID_, so the full statement has one placeholder per column
			// plus one more at the end for the WHERE clause.
			var updateCommand = new OleDbCommand(string.Format("UPDATE [{0}] SET {1} WHERE [{2}] = ?", tableInfo.InternalTableName, setStatements, "_ID_"), this._cn);
			// Each parameter names its source column, so the adapter copies that column's value
			// from the row being updated; the loop order must match the SET order built above.
			foreach (DataColumn column in data.Columns.Cast<DataColumn>())
			{
				if (column.ColumnName == "_ID_")
				{
					updateCommand.Parameters.Add(column.ColumnName, OleDbType.Guid, 0, column.ColumnName);
				}
				else if (column.DataType == typeof(double))
				{
					updateCommand.Parameters.Add(column.ColumnName, OleDbType.Double, 0, column.ColumnName);
				}
				else if (column.DataType == typeof(string) && column.MaxLength > LengthThreshold)
				{
					updateCommand.Parameters.Add(column.ColumnName, OleDbType.LongVarWChar, 0, column.ColumnName);
				}
				else
				{
					updateCommand.Parameters.Add(column.ColumnName, OleDbType.VarWChar, LengthThreshold, column.ColumnName);
				}
			}
			// The final parameter feeds the WHERE placeholder; it reads the same _ID_ column as
			// the SET parameter for _ID_.
			updateCommand.Parameters.Add("_ID_", OleDbType.Guid, 0, "_ID_");
			return updateCommand;
		}

		/// <summary>
		/// The strings table has no custom handling: the command builder creates every write
		/// statement from the select, and no row events are attached.
		/// </summary>
		public void WriteDataTableToStringsTable(ConfigLangStrings stringsTable, DataTable data)
		{
			var sql = MdbSqlGenerator.GetSQL_SelectStringsTableAll(stringsTable);
			using (var cmd = this.CreateCommand(sql))
			using (var dataAdapter = new OleDbDataAdapter(cmd))
			{
				dataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
				var commandBuilder = new OleDbCommandBuilder(dataAdapter);
				commandBuilder.QuotePrefix = "[";
				commandBuilder.QuoteSuffix = "]";
				dataAdapter.Update(data);
			}
		}

		/// <summary>
		/// Builds the select, insert and update commands here, on the session transaction, and lets
		/// the shared provider code decide which rows to write and with which command.
		/// </summary>
		public void WriteDataTableToLangTable(ConfigLang langTable, DataTable data, DataRow[] modifiedRowsOverride)
		{
			// Use Select By Key for lang table updates to allow updates of language names to persist
			var sql = MdbSqlGenerator.GetSQL_SelectLangTableByKey(langTable);
			var sqlInsert = MdbSqlGenerator.GetSQL_InsertLangTable(langTable);
			var sqlUpdate = MdbSqlGenerator.GetSQL_UpdateLangTable(langTable);
			var selectCommand = CreateCommand(sql);
			var insertCommand = CreateCommand(sqlInsert);
			var updateCommand = CreateCommand(sqlUpdate);

			ConfigTableProviderBase.WriteLanguageDataTable(langTable, data, modifiedRowsOverride, selectCommand, insertCommand, updateCommand);
		}

		/// <summary>
		/// List-language tables take no publish set parameter; every other language table is
		/// filtered by publish set.
		/// </summary>
		public void DeleteLangTableNulls(ConfigLang langTable)
		{
			var sql = MdbSqlGenerator.GetSQL_DeleteLangTableNulls(langTable);
			var delCommand = CreateCommand(sql);

			if ((langTable is ConfigListLang) == false)
				delCommand.Parameters.AddWithValue("@publishSetId", langTable.PublishSetIdent.PublishSetId);

			delCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// Runs the generated cull statement for the strings language table, scoped to this publish
		/// set.
		/// </summary>
		public void CullStringLang(ConfigLangStrings stringsTable)
		{
			var sql = MdbSqlGenerator.GetSQL_CullStringLangTable();
			var delCommand = CreateCommand(sql);

			delCommand.Parameters.AddWithValue("@publishSetId", stringsTable.PublishSetIdent.PublishSetId);
			delCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// The command is created on the session transaction and the shared provider code binds and
		/// runs it for each language.
		/// </summary>
		public void InsertLanguageMaster(int publishSetId, IEnumerable<LanguageInfo> languages)
		{
			var sql = MdbSqlGenerator.GetSQL_InsertMasterLangTable();
			var insertCommand = CreateCommand(sql);

			ConfigTableProviderBase.InsertLanguageMasterTable(publishSetId, languages, insertCommand);
		}

		public void UpdateLanguageMaster(int publishSetId, IEnumerable<LanguageInfo> languages)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateMasterLangTable();
			var updateCommand = CreateCommand(sql);

			ConfigTableProviderBase.UpdateLanguageMasterTable(publishSetId, languages, updateCommand);
		}

		/// <summary>
		/// Removal of the languages from the master language table; rows in other language tables
		/// are handled by DeleteLanguageOtherLang.
		/// </summary>
		public void DeleteLanguageMaster(int publishSetId, IEnumerable<LanguageInfo> languages)
		{
			var sql = MdbSqlGenerator.GetSQL_DeleteMasterLangTable();
			var deleteCommand = CreateCommand(sql);

			ConfigTableProviderBase.DeleteLanguageMasterTable(publishSetId, languages, deleteCommand);
		}

		/// <summary>
		/// Builds a separate delete for each language table, since the generated SQL names the
		/// table, and hands each one to the shared provider code with the same language list.
		/// </summary>
		public void DeleteLanguageOtherLang(int publishSetId, IEnumerable<ConfigLang> langTables, List<LanguageInfo> languages)
		{
			foreach (var langTable in langTables)
			{
				var sql = MdbSqlGenerator.GetSQL_DeleteLangTableForLang(langTable);
				var deleteCommand = CreateCommand(sql);

				ConfigTableProviderBase.DeleteLanguageTableForLangs(publishSetId, langTable, languages, deleteCommand);
			}
		}

		/// <summary>
		/// Deletes every row visible through the table's view; ClearDataFromTable does the same
		/// against the internal table name.
		/// </summary>
		public void ClearDataFromView(ConfigTableBase tableInfo)
		{
			var tableName = tableInfo.InternalViewName;
			var sql = MdbSqlGenerator.GetSQL_DeleteData(tableName);
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.ExecuteNonQuery();
			}
		}

		public void ClearDataFromTable(DesignableTableBase tableInfo)
		{
			var tableName = tableInfo.InternalTableName;
			var sql = MdbSqlGenerator.GetSQL_DeleteData(tableName);
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// A single INSERT ... SELECT copies the listed columns from the source view into the
		/// destination view, all inside the session transaction.
		/// </summary>
		public void CopyTableData(ConfigTableBase sourceTableInfo, ConfigTableBase destTableInfo, IEnumerable<string> columnList)
		{
			var sql = MdbSqlGenerator.GetSQL_InsertSelectAll(sourceTableInfo.InternalViewName, destTableInfo.InternalViewName, columnList);
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.ExecuteNonQuery();
			}
		}

		public void CopyListLocalizations(ConfigList sourceList, IEnumerable<ConfigTableColumnDef> sourceListDetailColumns, ConfigList newList)
		{
			var srcLangTable = sourceList.GetLangTable();
			var destLangTable = newList.GetLangTable();
			var sourceListDetailColumnNames = sourceListDetailColumns.Select(c => c.Name).ToList();
			// With no detail columns there is nothing to copy, so the method returns before any
			// SQL is generated.
			if (sourceListDetailColumnNames.Count == 0)
				return;

			var sql = MdbSqlGenerator.GetSQL_CopyListLangTableData(srcLangTable, destLangTable, sourceListDetailColumnNames);
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The table type is written as the enum member name, matching the generated rename
		/// statement's type filter.
		/// </summary>
		public void UpdateForRenamedTable(ConfigTableBase tableInfo, string newId)
		{
			var sql = MdbSqlGenerator.GetSQL_UpdateForRenamedTable();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@newId", newId);
				cmd.Parameters.AddWithValue("@publishSetId", tableInfo.PublishSetIdent.PublishSetId);
				cmd.Parameters.AddWithValue("@oldId", tableInfo.Id);
				cmd.Parameters.AddWithValue("@tableType", tableInfo.TableType.ToString());

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Replaces the formula row for this runtime source: the delete clears any row with the
		/// same publish set and formula id, then the insert writes the new one. Both run in the
		/// session transaction, so a failed insert can be rolled back with the delete.
		/// </summary>
		public void UpdateRuntimeListSource(int publishSetId, ConfigTableRuntimeSource source)
		{
			using (var cmd = this.CreateCommand("DELETE FROM CT_Formula WHERE PublishSetID = @publishSetId AND FormulaID = @formulaId"))
			{
				cmd.Parameters.AddWithValue("@publishSetId", publishSetId);
				cmd.Parameters.AddWithValue("@formulaId", source.Text);
				cmd.ExecuteNonQuery();
			}

			using (var cmd = this.CreateCommand("INSERT INTO CT_Formula ( PublishSetID, FormulaID, Formula, RuntimeQueryText, Notes, FormulaType, RuntimeType, Unused ) VALUES ( @publishSetId, @formulaId, @formula, @queryText, @notes, @formulaType, @runtimeType, @unused )"))
			{
				cmd.Parameters.AddWithValue("@publishSetId", publishSetId);
				cmd.Parameters.AddWithValue("@formulaId", source.Text);
				// A null formula is stored as an empty string, while an empty or null query text
				// is stored as a database null.
				cmd.Parameters.AddWithValue("@formula", source.FormulaText ?? string.Empty);
				cmd.Parameters.AddWithValue("@queryText", !string.IsNullOrEmpty(source.QueryText) ? source.QueryText : (object)DBNull.Value);
				cmd.Parameters.AddWithValue("@notes", "Auto-generated formula for runtime list.");
				cmd.Parameters.AddWithValue("@formulaType", (char)source.FormulaType);
				// Rows written here are marked as runtime type L; UpdateQuerySource writes Q for
				// the same table.
				cmd.Parameters.AddWithValue("@runtimeType", "L");
				cmd.Parameters.AddWithValue("@unused", 0);
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Same delete-then-insert replacement as UpdateRuntimeListSource, but for query sources;
		/// query text goes through DbUtil.CheckEmptyString instead of the inline null test.
		/// </summary>
		public void UpdateQuerySource(int publishSetId, ConfigQueryFormulaSource source)
		{
			using (var cmd = this.CreateCommand("DELETE FROM CT_Formula WHERE PublishSetID = @publishSetId AND FormulaID = @formulaId"))
			{
				cmd.Parameters.AddWithValue("@publishSetId", publishSetId);
				cmd.Parameters.AddWithValue("@formulaId", source.Text);
				cmd.ExecuteNonQuery();
			}

			using (var cmd = this.CreateCommand("INSERT INTO CT_Formula ( PublishSetID, FormulaID, Formula, RuntimeQueryText, Notes, FormulaType, RuntimeType, Unused ) VALUES ( @publishSetId, @formulaId, @formula, @queryText, @notes, @formulaType, @runtimeType, @unused )"))
			{
				cmd.Parameters.AddWithValue("@publishSetId", publishSetId);
				cmd.Parameters.AddWithValue("@formulaId", source.Text);
				cmd.Parameters.AddWithValue("@formula", source.FormulaText ?? string.Empty);
				cmd.Parameters.AddWithValue("@queryText", DbUtil.CheckEmptyString(source.QueryText));
				cmd.Parameters.AddWithValue("@notes", "Auto-generated formula for query.");
				cmd.Parameters.AddWithValue("@formulaType", (char)source.FormulaType);
				cmd.Parameters.AddWithValue("@runtimeType", "Q");
				cmd.Parameters.AddWithValue("@unused", 0);
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Updates an option query by the source's own QueryId, where Update_OptionQuery_Source
		/// takes the id from the table object; the SET order here fixes the positional parameter
		/// order below.
		/// </summary>
		public void UpdateOptionQuerySource(int publishSetId, ConfigOptionQuerySource source)
		{
			var sql = "UPDATE CT_OptionQuery SET QueryType = @queryType" +
								"   ,ConnectionID = @connectionId" +
								"   ,OptionID = @optionId" +
								"   ,Query = @query" +
								"   ,ColumnInfo = @columnInfo" +
								"   ,Notes = @notes" +
								" WHERE PublishSetID = @publishSetId AND QueryID = @id";

			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@queryType", (int)source.QueryType);
				cmd.Parameters.AddWithValue("@connectionId", DbUtil.CheckEmptyConnectionId(source.ConnectionId));
				cmd.Parameters.AddWithValue("@optionId", source.TargetOptionId);
				cmd.Parameters.AddWithValue("@query", DbUtil.CheckEmptyString(source.QueryText));
				cmd.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(source.ColumnInfo));
				cmd.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(source.Notes));

				cmd.Parameters.AddWithValue("@publishSetId", publishSetId);
				cmd.Parameters.AddWithValue("@id", source.QueryId);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Ten SET values then the key pair; the parameters below follow this exact column order.
		/// </summary>
		public void UpdateInboundPropQuerySource(int publishSetId, ConfigInboundPropQuerySource source)
		{
			var sql = "UPDATE CT_InboundPropQueryMaster SET " +
						"[QueryType]       = @queryType" +
						"   ,[ConnectionID]    = @connectionId" +
						"   ,[IsEnabled]       = @isEnabled" +
						"   ,[Query]           = @query" +
						"   ,[ColumnInfo]      = @columnInfo" +
						"   ,[Notes]           = @notes" +
						"   ,[SeqNo]           = @seqNo" +
						"   ,[Environments]    = @environments" +
						"   ,[ModelID]         = @modelId" +
						"   ,[IntegrationType] = @integrationType" +
						" WHERE [PublishSetID]  = @publishSetId AND [QueryID] = @id";

			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@queryType", (int)source.QueryType);
				cmd.Parameters.AddWithValue("@connectionId", DbUtil.CheckEmptyConnectionId(source.ConnectionId));
				cmd.Parameters.AddWithValue("@isEnabled", source.IsEnabled);
				cmd.Parameters.AddWithValue("@query", DbUtil.CheckEmptyString(source.QueryText));
				cmd.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(source.ColumnInfo));
				cmd.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(source.Notes));
				cmd.Parameters.AddWithValue("@seqNo", source.SeqNo);
				cmd.Parameters.AddWithValue("@environments", DbUtil.CheckEmptyString(source.Environments));
				cmd.Parameters.AddWithValue("@modelId", DbUtil.CheckEmptyString(source.SeriesModel));
				cmd.Parameters.AddWithValue("@integrationType", DbUtil.CheckEmptyString(source.IntegrationType));

				cmd.Parameters.AddWithValue("@publishSetId", publishSetId);
				cmd.Parameters.AddWithValue("@id", source.QueryId);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Unlike Update_ExtQuery_Source, the picker and rule flags, column info and notes all come
		/// from the source object here.
		/// </summary>
		public void UpdateExtQuerySource(int publishSetId, ConfigExtQuerySource source)
		{
			string sql = "UPDATE [CT_ExtensionQuery]" + Environment.NewLine +
						"SET [QueryType]          = @queryType" + Environment.NewLine +
						"   ,[ConnectionID]       = @connectionId" + Environment.NewLine +
						"   ,[Query]              = @query" + Environment.NewLine +
						"   ,[ColumnSeriesID]     = @columnSeriesId" + Environment.NewLine +
						"   ,[ColumnModelID]      = @columnModelId" + Environment.NewLine +
						"   ,[ColumnCategoryID]   = @columnCategoryId" + Environment.NewLine +
						"   ,[ColumnOptionID]     = @columnOptionId" + Environment.NewLine +
						"   ,[IsValidForPicker]   = @isValidForPicker" + Environment.NewLine +
						"   ,[IsValidForRuleFlag] = @isValidForRuleFlag" + Environment.NewLine +
						"   ,[ColumnInfo]         = @columnInfo" + Environment.NewLine +
						"   ,[Notes]              = @notes" + Environment.NewLine +
						" WHERE [PublishSetID] = @publishSetId AND [QueryID] = @id";

			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@queryType", (int)source.QueryType);
				cmd.Parameters.AddWithValue("@connectionId", DbUtil.CheckEmptyConnectionId(source.ConnectionID));
				cmd.Parameters.AddWithValue("@query", DbUtil.CheckEmptyString(source.QueryText));
				cmd.Parameters.AddWithValue("@columnSeriesId", DbUtil.CheckDbNull(source.ColumnSeriesID));
				cmd.Parameters.AddWithValue("@columnModelId", DbUtil.CheckDbNull(source.ColumnModelID));
				cmd.Parameters.AddWithValue("@columnCategoryId", DbUtil.CheckDbNull(source.ColumnCategoryID));
				cmd.Parameters.AddWithValue("@columnOptionId", DbUtil.CheckDbNull(source.ColumnOptionID));
				cmd.Parameters.AddWithValue("@isValidForPicker", source.IsValidForPicker);
				cmd.Parameters.AddWithValue("@isValidForRuleFlag", source.IsValidForRuleFlag);
				cmd.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(source.ColumnInfo));
				cmd.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(source.Notes));

				cmd.Parameters.AddWithValue("@publishSetId", publishSetId);
				cmd.Parameters.AddWithValue("@id", source.QueryId);

				cmd.ExecuteNonQuery();
			}
		}

		#endregion

		/// <summary>
		/// The name is quoted before it goes into the SQL; the cast to int relies on the provider
		/// returning COUNT(*) as a 32-bit integer.
		/// </summary>
		public bool ContainsRows(string tableName)
		{
			using (var countCmd = this.CreateCommand("SELECT COUNT(*) FROM " + tableName.GetSqlQuotedName()))
			{
				var count = (int)countCmd.ExecuteScalar();
				return (count > 0);
			}
		}

		/// <summary>
		/// Reads the key list for one publish set; sequential access requires the columns to be
		/// read in ascending order, which the loop does.
		/// </summary>
		internal List<SeriesKeyInfo> SelectSeriesKeys(int publishSetId)
		{
			var retList = new List<SeriesKeyInfo>();

			var sql = MdbSqlGenerator.GetSQL_SelectSeriesKeys();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", publishSetId);

				var reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess);
				while (reader.Read())
				{
					var keyId = reader.GetString(0);
					retList.Add(new SeriesKeyInfo(keyId));
				}
			}

			return retList;
		}

		internal List<ModelKeyInfo> SelectModelKeys(int publishSetId)
		{
			var retList = new List<ModelKeyInfo>();

			var sql = MdbSqlGenerator.GetSQL_SelectModelKeys();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", publishSetId);

				var reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess);
				while (reader.Read())
				{
					// A null series key is allowed and kept as null; the model key in column 1 is
					// read as a required string.
					var seriesKeyId = reader.IsDBNull(0) ? null : reader.GetString(0);
					var modelKeyId = reader.GetString(1);
					retList.Add(new ModelKeyInfo(seriesKeyId, modelKeyId));
				}
			}

			return retList;
		}

		internal List<CategoryKeyInfo> SelectCategoryKeys(int publishSetId)
		{
			var retList = new List<CategoryKeyInfo>();

			var sql = MdbSqlGenerator.GetSQL_SelectCategoryKeys();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", publishSetId);

				var reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess);
				while (reader.Read())
				{
					// The series column may be null; the category key is required.
					var seriesKeyId = reader.IsDBNull(0) ? null : reader.GetString(0);
					var categoryKeyId = reader.GetString(1);
					retList.Add(new CategoryKeyInfo(seriesKeyId, categoryKeyId));
				}
			}

			return retList;
		}

		internal List<OptionKeyInfo> SelectOptionKeys(int publishSetId)
		{
			var retList = new List<OptionKeyInfo>();

			var sql = MdbSqlGenerator.GetSQL_SelectOptionKeys();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", publishSetId);

				var reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess);
				while (reader.Read())
				{
					// Three key columns read in order 0, 1, 2; only the series key may be null.
					var seriesKeyId = reader.IsDBNull(0) ? null : reader.GetString(0);
					var categryKeyId = reader.GetString(1);
					var optionKeyId = reader.GetString(2);
					retList.Add(new OptionKeyInfo(seriesKeyId, categryKeyId, optionKeyId));
				}
			}

			return retList;
		}

		internal List<PropertyKeyInfo> SelectPropertyKeys(int publishSetId)
		{
			var retList = new List<PropertyKeyInfo>();

			var sql = MdbSqlGenerator.GetSQL_SelectPropertyKeys();
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.Parameters.AddWithValue("@publishSetId", publishSetId);

				var reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess);
				while (reader.Read())
				{
					// Series and model may both be null, for properties not tied to either; the
					// property key itself is required.
					var seriesKeyId = reader.IsDBNull(0) ? null : reader.GetString(0);
					var modelKeyId = reader.IsDBNull(1) ? null : reader.GetString(1);
					var propertyKeyId = reader.GetString(2);
					retList.Add(new PropertyKeyInfo(seriesKeyId, modelKeyId, propertyKeyId));
				}
			}

			return retList;
		}

		/// <summary>
		/// Counts rows in the list's internal table rather than its view, and returns true only
		/// when that count is zero.
		/// </summary>
		internal bool IsDataEmpty(ConfigList configList)
		{
			var sql = MdbSqlGenerator.GetSQL_GetRowCount(configList.InternalTableName);
			using (var cmd = this.CreateCommand(sql))
			{
				var rowCount = (int)cmd.ExecuteScalar();
				return rowCount == 0;
			}
		}

		/// <summary>
		/// Every column definition is validated before any DDL runs, so an invalid definition
		/// throws before the table exists.
		/// </summary>
		public void CreateTable(ConfigTableBase newTable, IList<ConfigTableColumnDef> initialColumns)
		{
			// Validate this as a Column Definition entry
			foreach (var colInfo in initialColumns)
			{
				colInfo.Validate(ignoreDescription: true);
			}

			// The table is created with _ID_ as its key column in addition to the given columns.
			var sql = MdbSqlGenerator.GetDDL_CreateTableWithKey(newTable, initialColumns, "_ID_");
			executeNonQuery(sql);

			var indexColumnNames = initialColumns
				.Where(c => c.IsIndex == true)
				.Select(c => c.Name)
				.ToList();
			// All columns flagged as index go into one generated index statement; with none
			// flagged, no index is created.
			if (indexColumnNames.Count > 0)
			{
				var indexSql = MdbSqlGenerator.GetDDL_CreateIndex(newTable, indexColumnNames);
				executeNonQuery(indexSql);
			}
		}

		/// <summary>
		/// The view exposes the listed columns of the internal table and is keyed on _ID_.
		/// </summary>
		public void CreateView(ConfigTableBase sourceTableInfo, IEnumerable<ConfigTableColumnDef> initialColumns)
		{
			var viewSQL = MdbSqlGenerator.GetDDL_CreateView(sourceTableInfo.InternalViewName, sourceTableInfo.InternalTableName,
				initialColumns.Select(c => c.Name), "_ID_");
			executeNonQuery(viewSQL);
		}

		public void CreateListLangTable(ConfigListLang listLang, IList<ConfigTableColumnDef> listDetailColumns)
		{
			var sql = MdbSqlGenerator.GetDDL_CreateListLangTable(listLang, listDetailColumns);
			executeNonQuery(sql);
		}

		public void CreateListLangView(ConfigListLang listLang, IList<ConfigTableColumnDef> listDetailColumns)
		{
			var sql = MdbSqlGenerator.GetDDL_CreateListLangView(listLang, listDetailColumns);
			executeNonQuery(sql);
		}

		public void CreateDerivedView(ConfigTableBase sourceTableInfo, IEnumerable<ConfigTableColumnDef> initialColumns)
		{
			// SeqNo and _ID_ are dropped from the column list; _ID_ is still passed separately as
			// the key column.
			var viewSQL = MdbSqlGenerator.GetDDL_CreateDerivedView(sourceTableInfo.InternalViewName, sourceTableInfo.InternalTableName,
				initialColumns.Where(c => !c.Name.Equals("SeqNo") && !c.Name.Equals("_ID_")).Select(c => c.Name), "_ID_");
			executeNonQuery(viewSQL);
		}

		/// <summary>
		/// Lists user tables through the OLE DB schema; the result set ignores case, so "Items" and
		/// "ITEMS" count as one name.
		/// </summary>
		public HashSet<string> GetTableNames()
		{
			var retSet = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			// Restrictions are catalog, schema, table name and table type; only the type is set,
			// so views and system tables are left out.
			var restrictions = new string[4] { null, null, null, "TABLE" };
			var names = this._cn.GetSchema("Tables", restrictions);
			foreach (var item in names.Rows)
			{
				// Column 2 of the Tables schema row is the table name.
				var name = ((DataRow)item).ItemArray[2].ToString();
				if (!string.IsNullOrEmpty(name))
					retSet.Add(name);
			}

			return retSet;
		}

		#region Private helper methods

		/// <summary>
		/// The transaction starts right after opening, before any command exists, so every
		/// statement of the session belongs to it.
		/// </summary>
		private void openConnection()
		{
			_cn.Open();
			_tran = _cn.BeginTransaction();
		}

		/// <summary>
		/// Shared by the DDL methods; the command is disposed after running, and any provider error
		/// propagates to the caller with the transaction still open.
		/// </summary>
		private void executeNonQuery(string sql)
		{
			using (var cmd = this.CreateCommand(sql))
			{
				cmd.ExecuteNonQuery();
			}
		}

		#endregion

		#region PriceList Import
		/// <summary>
		/// Creates a price list property table with one column per property name, using the
		/// price-list SQL generator.
		/// </summary>
		public void CreatePriceListPropTable(string tableName, IEnumerable<string> propNames)
		{
			var sql = MdbPriceListSqlGenerator.GetDDL_CreatePriceListPropTable(tableName, propNames);
			executeNonQuery(sql);
		}

		/// <summary>
		/// Adds one property column to an existing price list table inside the session transaction.
		/// </summary>
		public void AddPriceListPropColumn(string tableName, string propName)
		{
			var sql = MdbPriceListSqlGenerator.GetDDL_AddPriceListPropColumn(tableName, propName);
			executeNonQuery(sql);
		}
		#endregion
	}
}
