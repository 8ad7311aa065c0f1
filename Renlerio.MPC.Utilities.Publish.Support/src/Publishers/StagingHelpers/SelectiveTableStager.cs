/*
 * Copies chosen subsets of configuration tables into ".table" files for a selective publish and
 * records each file in the publish manifest. StageSelectiveType maps a selective type to its
 * source tables, builds a WHERE filter from the chosen publish ids, and counts the matching rows.
 * For each table it first stages the related list or lookup child tables, then streams the
 * filtered rows through SingleTableStager and TableDataStager, and finally adds a manifest entry.
 * Progress and warning callbacks can cancel at several points; a false result then propagates up
 * and stops the remaining tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.Providers;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using FieldData = Renlerio.Core.Mpc.DataAccess.FieldData;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers
{
	internal sealed class SelectiveTableStager : TableStagerBase
	{
		/// <summary>
		/// The constructor argument, kept with its derived type so that TargetFilePrefix, DestDir,
		/// TargetFieldList and Manifest can be read directly.
		/// </summary>
		private readonly SelectiveTableStageParams _params;

		#region Constructors

		public SelectiveTableStager(SelectiveTableStageParams stageParams) : base(stageParams)
		{
			_params = stageParams;
		}

		#endregion

		#region Static Methods
		/// <summary>
		/// Gives the id column that GetWhereClause filters on. Mappings, and any other value, map
		/// to an empty string.
		/// </summary>
		public static string GetPrimaryKey(PublishSelectiveType selectiveType)
		{
			switch (selectiveType)
			{
				case PublishSelectiveType.Lists:
					return "ListID";
				case PublishSelectiveType.LookupTables:
					return "LookupID";
				case PublishSelectiveType.Rules:
					return "RuleID";
				case PublishSelectiveType.Formulas:
					return "FormulaID";
				default:
					return string.Empty;
			}
		}
	    /// <summary>
	    /// Lists the source tables for a selective type, in the order StageSelectiveType stages
	    /// them. A type with no case gets an empty list, so StageSelectiveType stages nothing and
	    /// returns true.
	    /// </summary>
	    public static IList<string> GetTables(PublishSelectiveType selectiveType)
	    {
	        List<string> tablesToStage = new List<string>();

	        switch (selectiveType)
	        {
	            case PublishSelectiveType.Lists:
	                tablesToStage.Add("CT_ListMaster");
	                break;
	            case PublishSelectiveType.LookupTables:
	                tablesToStage.Add("CT_LookupMaster");
	                break;
	            case PublishSelectiveType.Mappings:
	                tablesToStage.Add("CT_MappedEntity");
	                tablesToStage.Add("CT_MappedInboundProp");
	                tablesToStage.Add("CT_MappedOutboundProp");
	                tablesToStage.Add("CT_MappedRelationshipKey");
	                break;
	            case PublishSelectiveType.Rules:
	                tablesToStage.Add("CT_ModelRule");
	                tablesToStage.Add("CT_Rule");
	                tablesToStage.Add("CT_SetRuleTarget");
	                break;
	            case PublishSelectiveType.Formulas:
	                tablesToStage.Add("CT_Formula");
	                break;
	        }

	        return tablesToStage;
	    }

        /// <summary>
        /// Builds an optional PublishSetID condition and an OR list of id matches. For example,
        /// Rules with ids A and B'C on CT_Rule gives "WHERE (RuleID = 'A' OR RuleID LIKE 'A|%' OR
        /// RuleID = 'B''C' OR RuleID LIKE 'B''C|%')". When every id is selected, the result is ""
        /// or just the PublishSetID condition.
        /// </summary>
        public static string GetWhereClause(string tableName, PublishSelectiveType selectiveType, SelectivePublishOptions selectiveOptions, bool includePublishSetId = false)
        {
            StringBuilder sb = new StringBuilder();

            if (includePublishSetId)
            {
                sb.Append("PublishSetID = @publishSetId");
            }

            List<string> idsFilter = new List<string>();

            if (!selectiveOptions.IsAllPublishIds(selectiveType))
            {
                IList<string> publishIds = selectiveOptions.GetPublishIds(selectiveType);
                switch (tableName)
                {
                    case "CT_ModelRule":
                    case "CT_Rule":
                    case "CT_SetRuleTarget":
                        // Each id yields an exact match and a prefix match. The prefix match also
                        // catches rows whose key is the id followed by a pipe and any suffix.
                        foreach (string id in publishIds)
                        {
                            idsFilter.Add(GetPrimaryKey(selectiveType) + " = '" + escapeLiteral(id) + "'");
                            idsFilter.Add(GetPrimaryKey(selectiveType) + " LIKE '" + escapeLiteral(id) + "|%'"); // for runtime list based rules
                        }

                        break;
                    default:
                        idsFilter.AddRange(publishIds.Select(id => GetPrimaryKey(selectiveType) + " = '" + escapeLiteral(id) + "'"));
                        break;
                }
            }

            // The id conditions are wrapped in parentheses so that an AND with PublishSetID
            // applies to every OR alternative, not just the first one.
            if (idsFilter.Count > 0)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" AND ");
                }
                sb.Append("(" + string.Join(" OR ", idsFilter) + ")");
            }

            if (sb.Length > 0)
            {
                return "WHERE " + sb;
            }

            return string.Empty;
        }

        /// <summary>
        /// Doubles single quotes so an id cannot end the SQL string literal early. A null id stays
        /// null, which the callers then concatenate as an empty string.
        /// </summary>
        private static string escapeLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        #endregion

        /// <summary>
        /// Only Lists and LookupTables have child tables; any other type returns null, which
        /// stageChildTables treats as nothing to stage. Lists also include language tables, but
        /// only those that have a schema. The filter reads the ids from StagingParams.PubContext
        /// rather than from the options passed to StageSelectiveType. Ids are matched
        /// case-insensitively, and the filter runs lazily when the caller enumerates the result.
        /// </summary>
        public IEnumerable<DesignableTableBase> GetChildTablesToStage(PublishSelectiveType selectiveType, ConfigTableAdapter tdSource)
        {
            IList<DesignableTableBase> childTables;

            switch (selectiveType)
            {
                case PublishSelectiveType.Lists:
                    childTables = tdSource.GetLists().Cast<DesignableTableBase>().ToList();
                    foreach (ConfigListLang list in tdSource.GetListLangTables())
                    {
                        if (list.HasSchema())
                        {
                            childTables.Add(list);
                        }
                    }

                    break;
                case PublishSelectiveType.LookupTables:
                    childTables = tdSource.GetLookups().Cast<DesignableTableBase>().ToList();
                    break;
                default:
                    return null;
            }

            if (StagingParams.PubContext.SelectivePublishOptions.IsAllPublishIds(selectiveType))
            {
                return childTables;
            }

            IList<string> publishIds = StagingParams.PubContext.SelectivePublishOptions.GetPublishIds(selectiveType);
            var results = childTables.Where(table => publishIds.Contains(table.Id, StringComparer.OrdinalIgnoreCase));
            return results;
        }

        /// <summary>
        /// Returns false as soon as a progress callback declines or a table fails to stage. Any
        /// tables staged before that point remain written.
        /// </summary>
        public bool StageSelectiveType(PublishSelectiveType selectiveType, SelectivePublishOptions selectiveOptions)
        {
            IList<string> tablesToStage = GetTables(selectiveType);
            foreach (string tableName in tablesToStage)
            {
                // With prefix P1 and table CT_Rule, for example, the file is "P1_CT_Rule.table"
                // inside DestDir.
                string destTableName = _params.TargetFilePrefix + "_" + tableName + ".table";
                string destTablePath = Path.Combine(_params.DestDir, destTableName);
                string whereClause = GetWhereClause(tableName, selectiveType, selectiveOptions);
                // get number of rows in source table
                if (!_params.NotifyProgress("Staging: " + tableName, tableName + " ( querying... )", -1, -1))
                    return false;
                int srcRowCnt;
                // The count uses the same WHERE clause as the later SELECT, so srcRowCnt matches
                // the rows streamed. That count feeds the progress totals, the writer context and
                // the manifest.
                using (OleDbCommand cmd = new OleDbCommand("SELECT COUNT(*) FROM [" + tableName + "] " + whereClause))
                {
                    cmd.CommandTimeout = TableStageParams.CommandTimeout;
                    srcRowCnt = _params.PubContext.QueryEngine.GetScalar<int>(cmd);
                }
                if (!stageTable(selectiveType, tableName, whereClause, srcRowCnt, destTablePath, destTableName))
                    return false;
            }

            return true;
        }

        #region Private Members

        /// <summary>
        /// Stages the child tables, then the table itself, and only then adds the manifest entry. A
        /// failure at either staging step therefore leaves this table out of the manifest.
        /// </summary>
        private bool stageTable(PublishSelectiveType selectiveType, string tableName, string whereClause, int srcRowCnt, string tablePath, string tableFile)
        {
            if (!stageChildTables(selectiveType, srcRowCnt)) return false;

            // The writer context is built here but owned by SingleTableStager, whose Dispose
            // releases it when the using block ends.
            using (SingleTableStager stager = new SingleTableStager(_params, tableName, whereClause, new ListWriterContext(_params.PubContext.QueryEngine, tableName, whereClause, srcRowCnt, tableName, tablePath, null, _params.TargetFieldList, null, null, TableFileEncoding)))
            {
                if (!stager.Stage()) return false;
            }

            AddManifestTable(_params.Manifest, tablePath, tableFile, tableName, srcRowCnt, null);
            return true;
        }

        /// <summary>
        /// Opens a table adapter on the source connection string to enumerate list and lookup
        /// definitions. Each non-runtime child table then gets its rows staged, its scripts
        /// generated and a manifest entry or script attachment.
        /// </summary>
        private bool stageChildTables(PublishSelectiveType selectiveType, int srcRowCnt)
        {
            ConfigTableAdapter tdSource = ConfigTableAdapter.SelectConfigTableProvider(0, StagingParams.PubContext.SourceConnectionString).GetTableAdapter();

            IEnumerable<DesignableTableBase> childTableCollection = GetChildTablesToStage(selectiveType, tdSource);
            if (childTableCollection != null)
            {
                foreach (DesignableTableBase tableInfo in childTableCollection)
                {
                    ConfigTableBase tableData = tableInfo as ConfigTableBase;
                    // Runtime lists are skipped entirely: no file, no scripts and no manifest
                    // entry.
                    if (tableData != null && tableData.IsRuntimeList())
                    {
                        continue;
                    }

                    var srcTableName = ConfigTableProviderBase.BuildInternalTableName(tableInfo, PublishSetIdPlaceholderToken, false);
                    var manifestFriendlyName = tableInfo.GetManifestFriendlyName(false);
                    // For a table with id Colors, this gives "(X) Colors", where X is the
                    // publisher display name of its table type. The same label is used in progress
                    // messages.
                    var tableTypeName = string.Format("({1}) {0}", tableInfo.Id, tableInfo.TableType.PublisherDisplayTableType());
                    // The file name uses the manifest-friendly name rather than the table id, for
                    // example "P1_<friendly>.table".
                    var targetTableFile = string.Format("{0}_{1}.table", StagingParams.TargetFilePrefix, manifestFriendlyName);
                    var targetTablePath = Path.Combine(StagingParams.DestDir, targetTableFile);

                    using (ListLookupTableStager.SingleTableStager stager = new ListLookupTableStager.SingleTableStager(StagingParams, tableInfo, new ListLookupTableStager.ListLookupWriterContext(srcTableName, targetTablePath, srcRowCnt, TableFileEncoding, manifestFriendlyName, tableTypeName)))
                    {
                        if (!stager.Stage()) return false;
                    }

                    if (!StagingParams.NotifyProgress("Staging: " + tableTypeName, tableTypeName + " ( generating scripts... )", -1, -1)) return false;
                    // ToList runs the getScriptsForTable iterator at this point, so script
                    // generation happens before the manifest is updated.
                    List<PublishManifestTableScript> scripts = getScriptsForTable(tableInfo).ToList();

                    // Tables derived from a lookup only attach their scripts to the manifest entry
                    // named by the friendly name with true. All other tables get their own
                    // manifest entry pointing at the staged file.
                    if (tableData != null && tableData.IsDerivedFromLookup())
                    {
                        StagingParams.Manifest.AttachTableScripts(tableInfo.GetManifestFriendlyName(true), scripts);
                    }
                    else if (tableData == null || !tableData.IsRuntimeList())
                    {
                        TableStagerBase.AddManifestTable(StagingParams.Manifest, targetTablePath, targetTableFile, tableInfo.GetManifestFriendlyName(false), srcRowCnt, scripts);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs lazily, yielding nothing for runtime lists. Derived lookups get a view script;
        /// other tables get create-table and create-view scripts. Every non-runtime table then gets
        /// a grant script, all of these before publish. An index script is added for after publish
        /// only when the metadata defines indexes.
        /// </summary>
        private IEnumerable<PublishManifestTableScript> getScriptsForTable(DesignableTableBase tableInfo)
        {
            var tableData = tableInfo as ConfigTableBase;
            if (tableData != null && tableData.IsRuntimeList())
            {
                yield break;
            }

            if (tableData != null && tableData.IsDerivedFromLookup())
            {
                // The cast assumes a table derived from a lookup is a DerivedList. Any other type
                // here would throw InvalidCastException.
                yield return new PublishManifestTableScript(tableInfo.Id + ":CreateDerivedView", TableScriptExecutionSuccession.BeforePublish, 3, SqlGenerator.CreateDerivedViewForPublish((DerivedList)tableInfo, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));
            }
            else
            {
                yield return new PublishManifestTableScript(tableInfo.Id + ":CreateTable", TableScriptExecutionSuccession.BeforePublish, 1, SqlGenerator.CreateTableForPublish(tableInfo, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));
                yield return new PublishManifestTableScript(tableInfo.Id + ":CreateView", TableScriptExecutionSuccession.BeforePublish, 2, SqlGenerator.CreateViewForPublish(tableInfo, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));
            }

            yield return new PublishManifestTableScript(tableInfo.Id + ":GrantPermissions", TableScriptExecutionSuccession.BeforePublish, 3, SqlGenerator.CreateGrantForPublish(tableInfo, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));

            if (tableData?.Metadata != null && tableData.Metadata.EnumIndexes.Any())
            {
                yield return new PublishManifestTableScript(tableInfo.Id + ":CreateIndexes", TableScriptExecutionSuccession.AfterPublish, 1, SqlGenerator.CreateIndexesForPublish(tableData, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));
            }
        }

        #endregion Private Members

        #region Inner Types

        /// <summary>
        /// Runs SELECT * with the given filter and hands the open reader to stageTable_callback. It
        /// owns the writer context and disposes it.
        /// </summary>
        private sealed class SingleTableStager : IDisposable
        {
            private readonly TableStageParams _stagingParams;
            private readonly ListWriterContext _writerContext;
            private readonly string _whereClause;
            private readonly string _srcTableName;

            public SingleTableStager(TableStageParams stagingParams, string srcTableName, string whereClause, ListWriterContext writerContext)
            {
                _stagingParams = stagingParams;
                _srcTableName = srcTableName;
                _whereClause = whereClause;
                _writerContext = writerContext;
            }

            public bool Stage()
            {
                bool ok;
                // The table name is bracketed, while the WHERE clause is appended verbatim, so it
                // must be either empty or start with WHERE.
                using (OleDbCommand cmd = new OleDbCommand(string.Format("SELECT * FROM [{0}] {1}", _srcTableName, _whereClause)))
                {
                    cmd.CommandTimeout = TableStageParams.CommandTimeout;
                    ok = _stagingParams.PubContext.QueryEngine.GetData(cmd, stageTable_callback, false);
                }

                return ok;
            }
            /// <summary>
            /// AddTableRowFieldData must run before WriteHeader and WriteRowValues, because it
            /// fills the field list and the per-column include flags that both rely on. A zero
            /// result throws. That happens when no column matches the target, or when a
            /// duplicate-name warning is declined. When PublishSetID is added, the count is at
            /// least one unless the method returned zero early.
            /// </summary>
            private bool stageTable_callback(IDataReader dr)
            {
                TableDataStager stager = new TableDataStager(_stagingParams, _writerContext, dr);
                if (stager.AddTableRowFieldData() == 0)
                {
                    throw new Exception(string.Format("Source table {0} has no corresponding columns in target database.", _writerContext.SourceTableName));
                }

                stager.WriteHeader();
                return stager.WriteRowValues();
            }

            /// <summary>
            /// Null-conditional, so a stager built without a writer context can still be disposed.
            /// </summary>
            public void Dispose()
            {
                _writerContext?.Dispose();
            }
        }

        /// <summary>
        /// Maps each reader column to a target field named "DestTable.Column" and keeps only the
        /// fields listed in TargetFieldList. It then writes a header and one row per reader record,
        /// with an optional leading PublishSetID field.
        /// </summary>
        internal sealed class TableDataStager
        {
            private readonly TableStageParams _params;
            private readonly ListWriterContext _writerContext;
            private readonly IDataReader _dr;

            internal string SourceTableName => _writerContext.SourceTableName;

            public TableDataStager(TableStageParams tableStageParams, ListWriterContext writerContext, IDataReader dr)
            {
                _params = tableStageParams;
                _writerContext = writerContext;
                _dr = dr;
                // One flag per reader column, all false at first. Only AddTableRowFieldData sets
                // them, so without that call every column is skipped.
                _includeField = new bool[dr.FieldCount];

                // With DestTableName CT_Rule, this key is "CT_Rule.PublishSetID".
                _pubSetIdFieldName = string.Format("{0}.{1}", writerContext.DestTableName, "PublishSetID");
                _addPubSetId = writerContext.TargetFieldList.ContainsKey(_pubSetIdFieldName);

                _fieldData = new List<FieldData>();
                _fieldNames = new FieldNameList();
                if (_addPubSetId)
                {
                    // PublishSetID always sits first as an Int32 field. Each row later gives it
                    // the token "@publishSetID" instead of the source value, and the source
                    // PublishSetID column is skipped.
                    _fieldData.Add(new FieldData(_pubSetIdFieldName, DataType.Int32, (-1).ToString()));
                    _fieldNames.Add(_pubSetIdFieldName);
                }

                _dstToSrcFieldMap = new SimpleLookup();
                _srcToDstFieldMap = new SimpleLookup();

                // Source and destination names are identical here, so the lookup in
                // AddTableRowFieldData returns the column name unchanged.
                getFieldMaps();
            }

            internal List<FieldData> FieldData => _fieldData;

            /// <summary>
            /// Returns the number of field entries, including the PublishSetID entry. On a
            /// duplicate name, the warning callback decides: true skips to the next column and
            /// false returns zero.
            /// </summary>
            public int AddTableRowFieldData()
            {
                for (int i = 0; i < _dr.FieldCount; i++)
                {
                    string srcFieldName = _dr.GetName(i);
                    if (_addPubSetId && srcFieldName == "PublishSetID")
                    {
                        continue;
                    }

                    string dstFieldName = _srcToDstFieldMap.Lookup(srcFieldName);
                    string fullDstFieldName = string.Format("{0}.{1}", _writerContext.DestTableName, dstFieldName);
                    // The flag is stored for getTableRowValues, which must skip exactly the
                    // columns left out here.
                    var isValidFieldName = _includeField[i] = _writerContext.TargetFieldList.ContainsKey(fullDstFieldName);
                    if (!isValidFieldName)
                    {
                        continue;
                    }

                    _fieldData.Add(new FieldData(fullDstFieldName, _dr.GetFieldType(i).ToDataType(), null));
                    if (!_fieldNames.Add(fullDstFieldName))
                    {
                        if (_params.Notify("Unable to stage invalid field name:  " + fullDstFieldName, PublishEventType.Warning, false))
                        {
                            continue;
                        }
                        return 0;
                    }
                }
                return _fieldData.Count;
            }

            public void WriteHeader()
            {
                _writerContext.WriteHeader(_params.DatabaseSchema, _writerContext.DestTableName, _fieldNames);
            }

            /// <summary>
            /// Reports progress before writing rows 50, 100, 150 and so on. A declined report stops
            /// the loop and returns false, while rows already written stay in the file. A null row
            /// from getTableRowValues returns false immediately.
            /// </summary>
            public bool WriteRowValues()
            {
                int rowNum = 1;
                int srcRowCnt = _writerContext.SourceRowCount;
                bool ok = true;
                string table = _writerContext.DestTableName;
                string title = "Staging: " + table;

                while (_dr.Read())
                {
                    if (rowNum % 50 == 0)
                    {
                        ok = _params.NotifyProgress(title, table, rowNum, srcRowCnt);
                        if (!ok)
                        {
                            break;
                        }
                    }

                    FieldValueList rowValues = getTableRowValues();
                    if (rowValues == null)
                    {
                        return false;
                    }

                    _writerContext.WriteTableRow(rowValues);
                    rowNum++;
                }
                return ok;
            }

            #region Private Members

            private readonly bool _addPubSetId;
            private readonly string _pubSetIdFieldName;
            private readonly List<FieldData> _fieldData;
            private readonly FieldNameList _fieldNames;
            private readonly SimpleLookup _srcToDstFieldMap;
            private readonly SimpleLookup _dstToSrcFieldMap;
            private readonly bool[] _includeField;

            private void getFieldMaps()
            {
                for (int i = 0; i < _dr.FieldCount; i++)
                {
                    string srcFieldName = _dr.GetName(i);
                    string dstFieldName = srcFieldName;
                    _srcToDstFieldMap.Add(srcFieldName, dstFieldName);
                    _dstToSrcFieldMap.Add(_writerContext.DestTableName, dstFieldName, srcFieldName);
                }
            }

            /// <summary>
            /// The index i1 walks the reader columns, and i2 walks the field list, starting at 1
            /// when PublishSetID occupies slot 0. The two stay aligned because i2 advances only for
            /// included columns. Null columns are added as null values.
            /// </summary>
            private FieldValueList getTableRowValues()
            {
                FieldValueList rowValues = new FieldValueList(_fieldData.ToArray(), _params.FormattingCulture);

                if (_addPubSetId)
                {
                    rowValues.Add("@publishSetID");
                }

                int i2 = _addPubSetId ? 1 : 0;
                for (int i1 = 0; i1 < _dr.FieldCount; i1++)
                {
                    if (!_includeField[i1])
                    {
                        continue;
                    }

                    string val = null;
                    if (!_dr.IsDBNull(i1))
                    {
                        // Float, Decimal and DateTime values are formatted with FormattingCulture.
                        // The other types use the value's own ToString.
                        switch (rowValues.GetDataType(i2))
                        {
                            case DataType.Float:
                                val = _dr.GetFloat(i1).ToString(_params.FormattingCulture.NumberFormat);
                                break;
                            case DataType.Decimal:
                                val = _dr.GetDecimal(i1).ToString(_params.FormattingCulture.NumberFormat);
                                break;
                            case DataType.DateTime:
                                val = _dr.GetDateTime(i1).ToString(_params.FormattingCulture.DateTimeFormat);
                                break;
                            case DataType.String:
                            case DataType.TinyInt:
                            case DataType.SmallInt:
                            case DataType.Int32:
                            case DataType.BigInt:
                            case DataType.Boolean:
                            default:
                                val = _dr.GetValue(i1).ToString();
                                break;
                        }

                        // When quotes were replaced, a declined warning aborts the row with null,
                        // which makes WriteRowValues return false.
                        if (cleanQuoteChars(ref val) && !_params.Notify("Typographical quotation characters have been replaced:  " + getDispString(val), PublishEventType.Warning, false))
                        {
                            return null;
                        }
                    }
                    rowValues.Add(val, false);
                    i2++;
                }

                return rowValues;
            }

            /// <summary>
            /// Shortens long values for warning messages. A 250-character value shows its first 200
            /// characters followed by "…", while null or short values pass through unchanged.
            /// </summary>
            private static string getDispString(string s)
            {
                if (s == null || s.Length <= 200)
                {
                    return s;
                }

                return StringExt.Left(s, 200) + "…";
            }

            /// <summary>
            /// Replaces the listed typographic quote marks with ASCII quotes. The non-short-circuit
            /// | makes sure both replacements run, even when the first one finds something.
            /// </summary>
            private bool cleanQuoteChars(ref string s)
            {
                char[] singleQuoteChars = new char[] { '‛' };
                char[] doubleQuoteChars = new char[] { '“', '”', '‟' };
                return detectAndReplaceChars(ref s, singleQuoteChars, '\'') | detectAndReplaceChars(ref s, doubleQuoteChars, '"');
            }

            /// <summary>
            /// Checks with IndexOfAny first so the Replace calls only run when a listed character
            /// is present. The caller passes only values from non-null columns.
            /// </summary>
            private static bool detectAndReplaceChars(ref string s, char[] oldChars, char newChar)
            {
                if (s.IndexOfAny(oldChars) >= 0)
                {
                    foreach (char oldChar in oldChars)
                    {
                        s = s.Replace(oldChar, newChar);
                    }

                    return true;
                }

                return false;
            }

            #endregion Private Members
        }

        #endregion Inner Types
    }
}
