/*
 * Writes one source table's rows to a ".table" file in the destination directory and then records
 * that file in the publish manifest. StageNormalTable builds the row filter, looks up validators
 * and gets a row count from an override or a COUNT query. It then hands a writer context to
 * SingleTableStager, which runs the SELECT and passes the open reader to TableDataStager.
 * TableDataStager maps source columns to target fields and decides which columns to include. It
 * writes the header and then each row, so AddTableRowFieldData must run before WriteHeader and
 * WriteRowValues. The include and truncate arrays are indexed by reader ordinal, while the field
 * lists are indexed by output position.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.IO;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using FieldData = Renlerio.Core.Mpc.DataAccess.FieldData;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers
{
    /// <summary>
    /// Stages one table per StageNormalTable call, using the per-publish settings shared by every
    /// table staged through the same params object.
    /// </summary>
    internal sealed class NormalTableStager : TableStagerBase
    {
        /// <summary>
        /// Kept with its derived type so the normal-table settings are reachable; the base receives
        /// the same object.
        /// </summary>
        private readonly NormalTableStageParams _params;

        public NormalTableStager(NormalTableStageParams tableStageParams)
            : base(tableStageParams)
        {
            _params = tableStageParams;
        }

        /// <summary>
        /// Returns false if the first progress notification is declined or if staging reports
        /// failure; the manifest entry is still added after a failed Stage. For example, prefix "P"
        /// and destination "Orders" give "P_Orders.table" under DestDir.
        /// </summary>
        public bool StageNormalTable(string srcTableName, string destTableName)
        {
            string importFilename = string.Format("{0}_{1}.table", _params.TargetFilePrefix, destTableName);
            string tableFilename = Path.Combine(_params.DestDir, importFilename);
            string whereClause = getPublishWhereClause(srcTableName, destTableName);
            MpcTableFieldValidatorBase fieldValidator = null;
            // Validators are keyed by source table name; TryGetValue leaves the local null when
            // none is configured, and later steps skip it.
            _params.TableFieldValidators.TryGetValue(srcTableName, out fieldValidator);
            MpcTableRecordValidatorBase recordValidator = null;
            _params.TableRecordValidators.TryGetValue(srcTableName, out recordValidator);
            Func<MpcContext, int> rowCountOverrideFunc = null;
            // Unlike the validator dictionaries, the override dictionary may be null, so it is
            // checked before the lookup.
            if (_params.TableRowCountOverrideFuncs != null)
            {
                _params.TableRowCountOverrideFuncs.TryGetValue(srcTableName, out rowCountOverrideFunc);
            }
            // Passing -1 for position and total reports that no progress is known yet; a false
            // reply stops the method before any query runs.
            if (!_params.NotifyProgress(string.Concat("Staging: ", destTableName), destTableName + " ( querying... )", -1, -1))
            {
                return false;
            }
            // The same count feeds the progress total and the manifest row count; it uses the same
            // where clause as the data query.
            int sourceRowCount;
            if (rowCountOverrideFunc != null)
            {
                sourceRowCount = rowCountOverrideFunc(_params.PubContext);
            }
            else
            {
                using (OleDbCommand countCmd = new OleDbCommand(string.Format("SELECT COUNT(*) FROM [{0}] {1}", srcTableName, whereClause)))
                {
                    countCmd.CommandTimeout = TableStageParams.CommandTimeout;
                    sourceRowCount = _params.PubContext.QueryEngine.GetScalar<int>(countCmd);
                }
            }
            bool success;
            // The ListWriterContext is owned by SingleTableStager and disposed when this using
            // block ends, before the manifest entry is added.
            using (SingleTableStager tableStager = new SingleTableStager(_params, srcTableName, whereClause,
                new ListWriterContext(_params.PubContext.QueryEngine, srcTableName, whereClause, sourceRowCount, destTableName, tableFilename, _params.FieldMap, _params.TargetFieldList, fieldValidator, recordValidator, TableFileEncoding)))
            {
                // Validators receive the publish context before Stage, because the reader callback
                // uses them while rows are written.
                if (fieldValidator != null)
                {
                    fieldValidator.Initialize(_params.PubContext);
                }
                if (recordValidator != null)
                {
                    recordValidator.SetContext(_params.PubContext);
                }
                success = tableStager.Stage();
            }
            // Auth publishers get an auth manifest entry; every other publisher type gets the
            // regular table entry.
            switch (_params.TablePublisherType)
            {
                case TablePublisherType.Auth:
                    AddManifestAuthTable(_params.Manifest, tableFilename, importFilename, destTableName, sourceRowCount);
                    break;
                default:
                    AddManifestTable(_params.Manifest, tableFilename, importFilename, destTableName, sourceRowCount);
                    break;
            }
            return success;
        }

        /// <summary>
        /// Tables listed in SeriesIdNullOrAllTables return an empty clause immediately, so they get
        /// neither extra expressions nor a series filter.
        /// </summary>
        private string getPublishWhereClause(string srcTableName, string destTableName)
        {
            if (_params.SeriesIdNullOrAllTables.Contains(srcTableName))
            {
                return string.Empty;
            }
            SimpleWhereBuilder whereBuilder = new SimpleWhereBuilder();
            string[] extraWhereExpressions;
            // Configured extra expressions are appended first, one builder expression per array
            // entry, before any series filter.
            if (_params.ExtraWhereExprs.TryGetValue(srcTableName, out extraWhereExpressions))
            {
                foreach (string expr in extraWhereExpressions)
                {
                    whereBuilder.AppendExpression(expr);
                }
            }
            // When the series list is "all", rows are limited to SeriesID values present in
            // CT_Series; otherwise an IN clause is built from the selected series.
            string seriesIdFilter = _params.PubContext.SeriesList.IsAll
                ? "SeriesID IN (SELECT SeriesID FROM CT_Series)"
                : _params.PubContext.SeriesList.GetList().CreateSqlInClause("SeriesID");
            // Series-independent tables keep only their extra expressions and get no series
            // filter.
            if (!_params.SeriesIdIndependentTables.Contains(srcTableName))
            {
                // Whether a direct series filter applies depends on the destination table's field
                // list containing SeriesID, not on the source columns.
                if (_params.TargetFieldList.ContainsTableField(destTableName, "SeriesID"))
                {
                    if (!_params.SeriesIdAllTables.Contains(srcTableName) && !_params.SeriesIdNullOrAllTables.Contains(srcTableName))
                    {
                        whereBuilder.AppendExpression(seriesIdFilter);
                    }
                    else if (!_params.SeriesIdNullOrAllTables.Contains(srcTableName))
                    {
                        // Tables in SeriesIdAllTables also keep rows whose SeriesID is the literal
                        // 'All', besides rows matching the selected series.
                        whereBuilder.AppendExpression(string.Format("(({0}) OR (SeriesID = 'All'))", seriesIdFilter));
                    }
                    else
                    {
                        whereBuilder.AppendExpression(string.Format("(({0}) OR (SeriesID = 'All' OR SeriesID IS NULL))", seriesIdFilter));
                    }
                }
                else
                {
                    // A table without a SeriesID field is filtered only if it has a linked-table
                    // clause. The series filter fills that clause's {0} placeholder, and with no
                    // entry no series condition is added.
                    string linkedTableWhereClause;
                    if (_params.SeriesIdLinkedTableWhereClauses.TryGetValue(srcTableName, out linkedTableWhereClause))
                    {
                        whereBuilder.AppendExpression(string.Format(linkedTableWhereClause, seriesIdFilter));
                    }
                }
            }
            // The returned text is inserted right after the bracketed table name in the COUNT,
            // SELECT and used-column queries.
            return whereBuilder.ToString();
        }

        /// <summary>
        /// Runs one SELECT over the filtered source table and writes the reader's rows through a
        /// TableDataStager; it also owns the writer context.
        /// </summary>
        private sealed class SingleTableStager : IDisposable
        {
            private readonly NormalTableStageParams _stagingParams;
            private readonly string _srcTableName;
            private readonly string _whereClause;
            private readonly ListWriterContext _writerContext;

            public SingleTableStager(NormalTableStageParams stagingParams, string srcTableName, string whereClause, ListWriterContext writerContext)
            {
                _stagingParams = stagingParams;
                _srcTableName = srcTableName;
                _whereClause = whereClause;
                _writerContext = writerContext;
            }

            public bool Stage()
            {
                bool success;
                // Uses the same table name and where clause as the earlier count, so the progress
                // total matches the rows selected.
                using (OleDbCommand command = new OleDbCommand(string.Format("SELECT * FROM [{0}] {1}", _srcTableName, _whereClause)))
                {
                    command.CommandTimeout = TableStageParams.CommandTimeout;
                    success = _stagingParams.PubContext.QueryEngine.GetData<bool>(command, stageTable_callback, false);
                }
                return success;
            }

            /// <summary>
            /// The order matters. The record validator gets the stager before fields are built,
            /// fields must exist before the header, Prep runs after the header, and rows come last.
            /// A declined duplicate-name warning also makes AddTableRowFieldData return 0, which
            /// ends up at this exception.
            /// </summary>
            private bool stageTable_callback(IDataReader dr)
            {
                TableDataStager tableDataStager = new TableDataStager(_stagingParams, _writerContext, dr);
                if (_writerContext.HasRecordValidator)
                {
                    _writerContext.RecordValidator.SetDataStager(tableDataStager);
                }
                if (tableDataStager.AddTableRowFieldData() == 0)
                {
                    throw new Exception(string.Format("Source table {0} has no corresponding columns in target database.", _writerContext.SourceTableName));
                }
                tableDataStager.WriteHeader();
                if (_writerContext.HasRecordValidator)
                {
                    _writerContext.RecordValidator.Prep();
                }
                return tableDataStager.WriteRowValues();
            }

            public void Dispose()
            {
                // The null check allows Dispose to be called on a stager built without a writer
                // context.
                if (_writerContext != null)
                {
                    _writerContext.Dispose();
                }
            }
        }

        /// <summary>
        /// Holds the per-reader state for one staging pass. When PubSetID is present it takes
        /// output slot 0, and source columns fill the later slots in reader order.
        /// </summary>
        internal sealed class TableDataStager
        {
            /// <summary>
            /// Width in characters for fields listed in TableFieldsToTruncate; it applies only to
            /// values formatted through the default branch.
            /// </summary>
            private const int TruncatedFieldLength = 15;
            /// <summary>
            /// Fallback table key in the field map, tried when the source table has no mapping of
            /// its own for a column.
            /// </summary>
            private const string AllTableKey = "Misc";

            private readonly NormalTableStageParams _params;
            private readonly ListWriterContext _writerContext;
            private readonly IDataReader _dr;
            private readonly bool _addPubSetId;
            private readonly string _pubSetIdFieldName;
            private readonly List<FieldData> _fieldData;
            private readonly FieldNameList _fieldNames;
            private readonly SimpleLookup _srcToDstFieldMap;
            private readonly SimpleLookup _dstToSrcFieldMap;
            private readonly bool[] _includeField;
            private readonly int[] _truncateField;
            private readonly SimpleLookup _nullableTargetFieldList;
            private readonly SimpleLookup _usedSourceColumns;

            internal string SourceTableName { get { return _writerContext.SourceTableName; } }

            public TableDataStager(NormalTableStageParams tableStageParams, ListWriterContext writerContext, IDataReader dr)
            {
                _params = tableStageParams;
                _writerContext = writerContext;
                _dr = dr;
                // Both arrays are sized and indexed by reader ordinal, not by output position.
                _includeField = new bool[dr.FieldCount];
                _truncateField = new int[dr.FieldCount];
                // The qualified name is "DestTable.<PubSetIdName>". When the target has it, a
                // leading integer field with default "-1" is added, and every row writes the
                // "@publishSetID" placeholder in that slot.
                _pubSetIdFieldName = string.Format("{0}.{1}", writerContext.DestTableName, PubSetIdName);
                _addPubSetId = writerContext.TargetFieldList.ContainsKey(_pubSetIdFieldName);
                _fieldData = new List<FieldData>();
                _fieldNames = new FieldNameList();
                if (_addPubSetId)
                {
                    _fieldData.Add(new FieldData(_pubSetIdFieldName, DataType.Integer, (-1).ToString()));
                    _fieldNames.Add(_pubSetIdFieldName);
                }
                _dstToSrcFieldMap = new SimpleLookup();
                _srcToDstFieldMap = new SimpleLookup();
                getFieldMaps();
                // With PublishEmptyColumns off, two extra queries run here, before any rows are
                // read, to find which nullable target columns have data.
                if (!_params.PublishEmptyColumns)
                {
                    _nullableTargetFieldList = getNullableTargetFields(_params.TableGroup, writerContext.DestTableName);
                    try
                    {
                        _usedSourceColumns = getUsedSourceColumns();
                    }
                    catch (Exception ex)
                    {
                        // Any failure in those queries is rethrown as a PublishException that
                        // names the source table, keeping the original as the inner exception.
                        throw new PublishException(string.Format("Failed to determine used columns in source table {0}.", writerContext.SourceTableName), ex);
                    }
                }
            }

            internal List<FieldData> FieldData { get { return _fieldData; } }

            /// <summary>
            /// Returns the number of output fields, including PubSetID, or 0 if a warning about a
            /// rejected field name is declined.
            /// </summary>
            public int AddTableRowFieldData()
            {
                for (int i = 0; i < _dr.FieldCount; i++)
                {
                    string colName = _dr.GetName(i);
                    if (_addPubSetId && colName == "PublishSetID") continue;  // already added up front
                    string fieldName = _srcToDstFieldMap.Lookup(colName);
                    string qualName = string.Format("{0}.{1}", _writerContext.DestTableName, fieldName);
                    if (_params.PublishEmptyColumns)
                    {
                        _includeField[i] = _writerContext.TargetFieldList.ContainsKey(qualName);
                    }
                    else
                    {
                        // A column is kept if it is a target field and either not nullable or has
                        // data in the source. For example, a nullable "Orders.Note" with only
                        // NULLs in the filtered rows is dropped, while non-nullable fields are
                        // kept regardless.
                        _includeField[i] = _writerContext.TargetFieldList.ContainsKey(qualName)
                            && (_nullableTargetFieldList.ContainsKey(qualName) == false || _usedSourceColumns.ContainsKey(colName));
                    }
                    if (_includeField[i])
                    {
                        _fieldData.Add(new FieldData(qualName, _dr.GetFieldType(i).ToDataType()));
                        // When the name list rejects the name, a warning is raised. If the reply
                        // is false, staging stops; otherwise the column is excluded and its
                        // FieldData is removed so both lists stay aligned.
                        if (_fieldNames.Add(qualName) == false)
                        {
                            if (_params.Notify("Unable to stage invalid field name:  " + qualName, PublishEventType.Warning, false) == false)
                            {
                                return 0;
                            }
                            _includeField[i] = false;
                            _fieldData.RemoveAt(_fieldData.Count - 1);
                        }
                    }
                    // Truncation is flagged by qualified name, separately from inclusion.
                    if (_params.TableFieldsToTruncate.Contains(qualName))
                    {
                        _truncateField[i] = TruncatedFieldLength;
                    }
                }
                return _fieldData.Count;
            }

            public void WriteHeader()
            {
                _writerContext.WriteHeader(_params.DatabaseSchema, _writerContext.DestTableName, _fieldNames);
            }

            /// <summary>
            /// Returns false if a progress notification is declined or a row's values are aborted.
            /// The counter starts at 1, so progress is reported when the count of rows read reaches
            /// a multiple of RowNotifyInterval. Rows rejected by the record validator are still
            /// counted but not written.
            /// </summary>
            public bool WriteRowValues()
            {
                int counter = 1;
                int ttlRowCount = _writerContext.SourceRowCount;
                bool processing = true;
                string miscMessage = _writerContext.DestTableName;
                string progressMessage = "Staging: " + miscMessage;

                while (_dr.Read())
                {
                    if (counter % RowNotifyInterval == 0)
                    {
                        processing = _params.NotifyProgress(progressMessage, miscMessage, counter, ttlRowCount);
                        if (!processing)
                        {
                            break;
                        }
                    }
                    FieldValueList list = getTableRowValues();
                    if (list == null)
                    {
                        return false;
                    }
                    if (_writerContext.HasRecordValidator == false || _writerContext.RecordValidator.IncludeRecord(list))
                    {
                        _writerContext.WriteTableRow(list);
                    }
                    counter++;
                }
                return processing;
            }

            /// <summary>
            /// The destination name comes from the table's own mapping, then the "Misc" mapping,
            /// and otherwise stays the source name; for example, an unmapped "Desc" stays "Desc".
            /// </summary>
            private void getFieldMaps()
            {
                for (int i = 0; i < _dr.FieldCount; i++)
                {
                    string srcFieldName = _dr.GetName(i);
                    string destFieldName = _writerContext.FieldMap.LookupField(_writerContext.SourceTableName, srcFieldName)
                        ?? _writerContext.FieldMap.LookupField(AllTableKey, srcFieldName)
                        ?? srcFieldName;
                    _srcToDstFieldMap.Add(srcFieldName, destFieldName);
                    _dstToSrcFieldMap.Add(_writerContext.DestTableName, destFieldName, srcFieldName);
                }
            }

            /// <summary>
            /// The XPath selects the table element by group and name, then its columns marked
            /// allowNulls='1'.
            /// </summary>
            private static SimpleLookup getNullableTargetFields(string tableGroup, string destTableName)
            {
                return DataPublisherBase.GetTargetFields(string.Format("//tables/table[@group='{0}'][@name='{1}']", tableGroup, destTableName), "columns/column[@allowNulls='1']");
            }

            /// <summary>
            /// Returns source column names that have at least one non-null value in the filtered
            /// rows. The result is empty when there are no rows or no nullable target field maps to
            /// a source column, and then every nullable field is excluded.
            /// </summary>
            private SimpleLookup getUsedSourceColumns()
            {
                SimpleLookup usedSourceColumns = new SimpleLookup();

                int rowCount;
                using (OleDbCommand countCmd = new OleDbCommand(string.Format("SELECT COUNT(*) FROM [{0}] {1}", _writerContext.SourceTableName, _writerContext.SourceWhereClause)))
                {
                    countCmd.CommandTimeout = TableStageParams.CommandTimeout;
                    rowCount = _writerContext.QueryEngine.GetScalar<int>(countCmd);
                }
                // Each aggregate counts non-null values under an alias prefixed with "_". The
                // Access and non-Access forms both yield an int for GetInt32; for example, 3
                // non-null values of 10 rows give "_Note" = 3.
                string emptyColSqlFmt = _writerContext.QueryEngine.IsAccessDb
                    ? " CLNG(SUM(IIF(ISNULL([{0}]), 0, 1))) AS [_{0}]"
                    : " CONVERT(int, SUM( CASE WHEN [{0}] IS NULL THEN 0 ELSE 1 END )) AS [_{0}]";
                if (rowCount > 0)
                {
                    int cols = 0;
                    DelimitedString columnAggregateList = new DelimitedString(",");
                    foreach (KeyValuePair<string, string> pair in _nullableTargetFieldList.GetKeyValuePairs())
                    {
                        if (_dstToSrcFieldMap.ContainsKey(pair.Key))
                        {
                            columnAggregateList.Append(string.Format(emptyColSqlFmt, _dstToSrcFieldMap.Lookup(pair.Key)));
                            cols++;
                        }
                    }
                    if (cols > 0)
                    {
                        string sql = string.Format("SELECT {0} FROM [{1}] {2}", columnAggregateList, _writerContext.SourceTableName, _writerContext.SourceWhereClause);
                        VoidDataReaderCallback<SimpleLookup> emptyColsCallback = delegate(IDataReader dr, SimpleLookup columnsWithData)
                        {
                            // An aggregate with no GROUP BY returns a single row, so only the
                            // first row is read.
                            if (dr.Read())
                            {
                                for (int i = 0; i < dr.FieldCount; i++)
                                {
                                    if (dr.GetInt32(i) > 0)
                                    {
                                        columnsWithData.Add(dr.GetName(i).Substring(1), null);  // omit leading underscore prefix
                                    }
                                }
                            }
                        };
                        using (OleDbCommand countFieldsCmd = new OleDbCommand(sql))
                        {
                            countFieldsCmd.CommandTimeout = TableStageParams.CommandTimeout;
                            _writerContext.QueryEngine.GetData(countFieldsCmd, usedSourceColumns, emptyColsCallback);
                        }
                    }
                }
                return usedSourceColumns;
            }

            /// <summary>
            /// fieldIndex tracks the output slot and advances only for included columns, while i
            /// walks every reader ordinal. Database NULLs stay null, and non-null values are
            /// formatted by the output field's data type.
            /// </summary>
            private FieldValueList getTableRowValues()
            {
                FieldValueList list = new FieldValueList(_fieldData.ToArray(), _params.FormattingCulture);
                if (_addPubSetId)
                {
                    list.Add("@publishSetID");
                }
                int fieldIndex = _addPubSetId ? 1 : 0;
                for (int i = 0; i < _dr.FieldCount; i++)
                {
                    if (!_includeField[i])
                    {
                        continue;
                    }
                    string colVal = null; // defaults empty
                    if (!_dr.IsDBNull(i))
                    {
                        switch (list.GetDataType(fieldIndex))
                        {
                            case DataType.Float:
                            case DataType.Real:
                                // Float and Real values are read with GetFloat and formatted with
                                // the publish culture's number format; dates use its date-time
                                // format.
                                colVal = _dr.GetFloat(i).ToString(_params.FormattingCulture.NumberFormat);
                                break;
                            case DataType.Decimal:
                                colVal = _dr.GetDecimal(i).ToString(_params.FormattingCulture.NumberFormat);
                                break;
                            case DataType.DateTime:
                                colVal = _dr.GetDateTime(i).ToString(_params.FormattingCulture.DateTimeFormat);
                                break;
                            default:
                                colVal = _dr.GetValue(i).ToString();
                                if (_truncateField[i] > 0)
                                {
                                    colVal = colVal.Left(_truncateField[i]);
                                }
                                break;
                        }
                        // Quote cleaning runs on every non-null value; declining the warning
                        // returns null, and WriteRowValues then stops with false.
                        if (cleanQuoteChars(ref colVal))
                        {
                            if (_params.Notify("Typographical quotation characters have been replaced:  " + getDispString(colVal), PublishEventType.Warning, false) == false)
                            {
                                return null;
                            }
                        }
                    }
                    // The validator also runs for null values, and its result always replaces
                    // colVal. A null result for non-empty input is a warning; any other change is
                    // reported only when NotifyOfCoercedData is set. For example, "abc" becoming
                    // null gives "Data conversion failed: abc --> (error)".
                    if (_writerContext.HasFieldValidator)
                    {
                        string notice, error;
                        string validatedValue = _writerContext.FieldValidator.ValidateField(_dr, _fieldData[fieldIndex].Name, colVal, null, out notice, out error);
                        if (colVal != validatedValue)
                        {
                            PublishEventType eventType = (validatedValue == null && colVal.Length > 0) ? PublishEventType.Warning : PublishEventType.Undefined;
                            if (PublishEventType.Warning == eventType || (eventType == PublishEventType.Undefined && _params.NotifyOfCoercedData))
                            {
                                string outMsg = PublishEventType.Warning == eventType
                                    ? string.Format("Data conversion failed: {0} --> ({1})", colVal, error)
                                    : string.Format("Data validation notice: {0} --> {1}", (colVal == null ? "NULL" : colVal.Length > 0 ? colVal : "EMPTY"), (validatedValue ?? "NULL"));
                                if (notice != null)
                                {
                                    outMsg = outMsg + " " + notice;
                                }
                                if (_params.Notify(outMsg, eventType, true) == false)
                                {
                                    return null;
                                }
                            }
                        }
                        colVal = validatedValue;
                    }
                    list.Add(colVal, false);
                    fieldIndex++;
                }
                return list;
            }

            /// <summary>
            /// Caps displayed values at 200 characters; a 250-character value shows its first 200
            /// characters followed by an ellipsis.
            /// </summary>
            private static string getDispString(string s)
            {
                const int maxLength = 200;
                if (s == null || s.Length <= maxLength)
                {
                    return s;
                }
                return s.Left(maxLength) + "…";
            }

            /// <summary>
            /// Replaces typographical quotes with plain ones.
            /// </summary>
            private bool cleanQuoteChars(ref string s)
            {
                // Only these listed characters are mapped, to a plain apostrophe and a plain
                // double quote respectively.
                char[] singleQuoteChars = { '‛' };
                char[] doubleQuoteChars = { '“', '”', '‟' };
                return detectAndReplaceChars(ref s, singleQuoteChars, '\'') ||
                    detectAndReplaceChars(ref s, doubleQuoteChars, '"');
            }

            /// <summary>
            /// It scans first with IndexOfAny, so values without these characters are left
            /// unchanged and return false. It is called only with values that came non-null from
            /// the reader.
            /// </summary>
            private static bool detectAndReplaceChars(ref string s, char[] oldChars, char newChar)
            {
                if (s.IndexOfAny(oldChars) >= 0)
                {
                    foreach (char c in oldChars)
                    {
                        s = s.Replace(c, newChar);
                    }
                    return true;
                }
                return false;
            }
        }
    }
}
