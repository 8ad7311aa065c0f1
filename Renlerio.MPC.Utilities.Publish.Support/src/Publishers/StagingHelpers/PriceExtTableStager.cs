/*
 * Stages the price-list properties table for publishing. StagePriceExtTable counts source rows,
 * then a nested SingleTableStager runs a join that adds each property row's price-list name and
 * series, model, category and option ids. TableDataStager turns the reader's columns into
 * destination fields and writes the header and each row. It formats values with the formatting
 * culture and passes them through a PriceExtFieldValidator that may replace them and raise
 * notices. Afterwards, table, function and grant scripts are generated and the file is added to
 * the manifest. A false reply from any progress or notice callback ends staging with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.PriceList;
using Renlerio.TableDesigner.Support.PriceList.Providers;
using Renlerio.TableDesigner.Support.Providers;
using Renlerio.Core.Mpc.DataAccess;
using FieldData = Renlerio.Core.Mpc.DataAccess.FieldData;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers
{
    internal sealed class PriceExtTableStager : TableStagerBase
    {
        #region Constants

        /// <summary>
        /// Display, manifest and script-id names; the _withPubSetIdToken forms are the database
        /// object names used inside the generated SQL.
        /// </summary>
        internal const string DisplayTableName = "Price-list properties";
        internal const string DestTableName_manifest = "(Price)_PriceExt";
        internal const string DestTableName_scriptPrefix = "PriceExt(price)";
        internal const string DestTableName_withPubSetIdToken = "price{PUBLISHSETID}_PriceExt";
        internal const string PriceListFuncName_scriptPrefix = "PriceListItems(price)";
        internal const string PriceListFuncName_withPubSetIdToken = "price{PUBLISHSETID}_PriceListItems";
        internal const string PriceListCatFuncName_scriptPrefix = "PriceListItemsByCat(price)";
        internal const string PriceListCatFuncName_withPubSetIdToken = "price{PUBLISHSETID}_PriceListItemsByCat";

        #endregion

        #region Private Fields

        private readonly PriceListTableAdapter _tdSource;
        /// <summary>
        /// Scripts handed to the manifest under the PriceExt manifest name by
        /// AttachPendingManifestTableScripts.
        /// </summary>
        private readonly List<PublishManifestTableScript> _pendingScripts = new List<PublishManifestTableScript>();

        #endregion

        public PriceExtTableStager(PriceExtTableStageParams stageParams)
            : base(stageParams)
        {
            // The provider is chosen with 0 and the source connection string, and its adapter
            // supplies the property column list.
            var priceListTable = PriceListTableAdapter.SelectPriceListTableProvider(0, stageParams.PubContext.SourceConnectionString);
            this._tdSource = priceListTable.GetTableAdapter();
        }

        #region Public Methods

        public bool StagePriceExtTable()
        {
            var srcTableName = PriceListTableProviderBase.GetPriceListPropTableName(0);
            // Example: prefix P gives P_(Price)_PriceExt.table.
            var tableFileName_manifestFriendly = String.Format("{0}_{1}.table", StagingParams.TargetFilePrefix, DestTableName_manifest);
            var tableFilePath = System.IO.Path.Combine(StagingParams.DestDir, tableFileName_manifestFriendly);

            if (!StagingParams.NotifyProgress("Staging: " + DisplayTableName, "( querying... )"))
                return false;

            var sourceColumnNames = this._tdSource.GetPriceListPropColumns();
            // Both variables refer to the same list, so the staged columns match the columns used
            // for validation and script generation.
            var columnNames = sourceColumnNames;

            int sourceRowCount;
            using (var cmd = new System.Data.OleDb.OleDbCommand("SELECT COUNT(*) FROM [" + srcTableName + "]"))
            {
                cmd.CommandTimeout = TableStageParams.CommandTimeout;
                sourceRowCount = StagingParams.PubContext.QueryEngine.GetScalar<int>(cmd);
            }

            // The validator is built from the column list and initialized with the publish context
            // after the writer context exists and before any row is validated.
            var validator = new PriceExtFieldValidator(columnNames);
            // Disposing the stager also disposes the writer context, which happens before the
            // scripts are generated.
            using (var ts = new SingleTableStager((PriceExtTableStageParams)StagingParams, srcTableName, sourceColumnNames,
                new PriceExtWriterContext(DestTableName_withPubSetIdToken, tableFilePath, sourceRowCount, TableFileEncoding, DestTableName_manifest, DisplayTableName, validator)))
            {
                validator.Initialize(this.StagingParams.PubContext);
                if (!ts.Stage())
                    return false;
            }

            if (!StagingParams.NotifyProgress("Staging: " + DisplayTableName, "( generating scripts... )"))
                return false;
            // Script order numbers: table creation (1) and its grants (3) run before publish; each
            // function (2) and its grants (3) run after publish.
            var tableScripts = new List<PublishManifestTableScript>()
            {
                new PublishManifestTableScript(DestTableName_scriptPrefix + ":CreateTable", TableScriptExecutionSuccession.BeforePublish, 1,
                    SqlPriceListGenerator.CreatePriceListPropTable(StagingParams.DatabaseSchema, DestTableName_withPubSetIdToken, columnNames)),
                new PublishManifestTableScript(DestTableName_scriptPrefix + ":GrantPermissions", TableScriptExecutionSuccession.BeforePublish, 3,
                    SqlGenerator.CreateGrantForPublish(StagingParams.DatabaseSchema, DestTableName_withPubSetIdToken)),

                new PublishManifestTableScript(PriceListFuncName_scriptPrefix + ":CreateFunction", TableScriptExecutionSuccession.AfterPublish, 2,
                    SqlPriceListGenerator.CreatePriceListFunc(PublishSetIdPlaceholderToken, columnNames)),
                new PublishManifestTableScript(PriceListFuncName_scriptPrefix + ":GrantPermissions", TableScriptExecutionSuccession.AfterPublish, 3,
                    SqlGenerator.CreateGrantForPublish(StagingParams.DatabaseSchema, PriceListFuncName_withPubSetIdToken)),

                new PublishManifestTableScript(PriceListCatFuncName_scriptPrefix + ":CreateFunction", TableScriptExecutionSuccession.AfterPublish, 2,
                    SqlPriceListGenerator.CreatePriceListCatFunc(PublishSetIdPlaceholderToken, columnNames)),
                new PublishManifestTableScript(PriceListCatFuncName_scriptPrefix + ":GrantPermissions", TableScriptExecutionSuccession.AfterPublish, 3,
                    SqlGenerator.CreateGrantForPublish(StagingParams.DatabaseSchema, PriceListCatFuncName_withPubSetIdToken))
            };
            // The manifest records the COUNT(*) read before staging.
            AddManifestTable(StagingParams.Manifest, tableFilePath, tableFileName_manifestFriendly, DestTableName_manifest, sourceRowCount, tableScripts);

            return true;
        }

        public void AttachPendingManifestTableScripts()
        {
            // Attaches the held scripts to the manifest table registered under
            // DestTableName_manifest.
            StagingParams.Manifest.AttachTableScripts(DestTableName_manifest, this._pendingScripts);
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Runs one staging pass over the property table. It builds the join query, hands the
        /// reader to a TableDataStager, and disposes the writer context it was given.
        /// </summary>
        internal sealed class SingleTableStager : System.IDisposable
        {
            private readonly PriceExtTableStageParams _stagingParams;
            private readonly string _sourceTableName;
            private readonly List<string> _sourceColumnNames;
            private readonly PriceExtWriterContext _destWriterContext;
            private readonly List<string> _sourceKeyColumnNames;
            private readonly int _relatedNonStageColumnCount;

            public SingleTableStager(PriceExtTableStageParams stagingParams, string sourceTableName, List<string> sourceColumnNames, PriceExtWriterContext destWriterContext)
            {
                this._stagingParams = stagingParams;
                this._sourceTableName = sourceTableName;
                this._sourceColumnNames = sourceColumnNames;
                this._destWriterContext = destWriterContext;
                // Key columns are selected ahead of the property columns and are staged along with
                // them.
                this._sourceKeyColumnNames = PriceListTableProviderBase.GetPriceListPropKeyColumns().ToList();
                // Count of leading join columns that feed validation but are not written; it must
                // equal the number of context columns at the start of the SELECT below.
                this._relatedNonStageColumnCount = 5; // PriceListName, SeriesID, ModelID, CatID, OptionID
            }

            public bool Stage()
            {
                bool success;
                // Column layout: five context columns, then x.[key] columns, then x.[property]
                // columns. Example: key K1 and properties A, B give ..., OptionID, x.[K1], x.[A],
                // x.[B]. The query returns only property rows whose item and price list match a
                // CT_Price row and whose price list exists in CT_PriceListMaster.
                var sql = String.Format(
@"
SELECT m.Name AS PriceListName, p.SeriesID, p.ModelID, p.CatID, p.OptionID,
       {1}, {2}
FROM   CT_PriceListMaster m
       INNER JOIN (
         [{0}] x
         INNER JOIN CT_Price p ON x.PriceListItemID = p.PriceListItemID AND x.PriceListID = p.PriceListID
       )
       ON m.PriceListID = x.PriceListID;",
                    this._sourceTableName,
                    DelimitedString.Build(_sourceKeyColumnNames.Select(c => "x.[" + c + "]"), ", ", NullEmptyTreatment.KeepAsIs),
                    DelimitedString.Build(_sourceColumnNames.Select(c => "x.[" + c + "]"), ", ", NullEmptyTreatment.KeepAsIs));
                using (var cmd = new System.Data.OleDb.OleDbCommand(sql))
                {
                    cmd.CommandTimeout = TableStageParams.CommandTimeout;
                    success = _stagingParams.PubContext.QueryEngine.GetData<bool>(cmd, stageLookup_callback, true);
                }

                return success;
            }

            private bool stageLookup_callback(System.Data.IDataReader dr)
            {
                // Field definitions come from the reader schema, so the header is written before
                // any row is read. AddTableRowFieldData returns true unconditionally, so the
                // outcome rests on WriteRowValues.
                var ts = new TableDataStager(_stagingParams, _destWriterContext, dr, _relatedNonStageColumnCount);

                bool hasRows = ts.AddTableRowFieldData();
                if (hasRows)
                {
                    ts.WriteHeader();
                    hasRows = ts.WriteRowValues();
                }

                return hasRows;
            }

            public void Dispose()
            {
                if (_destWriterContext != null)
                {
                    _destWriterContext.Dispose();
                }
            }
        }

        /// <summary>
        /// Converts one reader into header fields and row values. The field lists filled by
        /// AddTableRowFieldData are read by position in later steps, so it must run first.
        /// </summary>
        private sealed class TableDataStager
        {
            private readonly PriceExtTableStageParams _params;
            private readonly PriceExtWriterContext _writerContext;
            private readonly System.Data.IDataReader _dr;
            private readonly List<FieldData> _fieldData;
            private readonly FieldNameList _fieldNames;
            private readonly List<string> _srcFieldNames;
            /// <summary>
            /// Ordinal range of staged columns, from the first column after the context columns to
            /// the last reader column. Example: 5 context columns, 1 key column and 2 property
            /// columns give the range 5 to 7.
            /// </summary>
            private readonly int _startFieldIndex, _endFieldIndex;
            private readonly int _col_PriceListName, _col_CatID, _col_OptionID;

            public TableDataStager(PriceExtTableStageParams tableStageParams, PriceExtWriterContext writerContext, System.Data.IDataReader dr, int relatedNonStageColumnCount)
            {
                this._params = tableStageParams;
                this._writerContext = writerContext;
                this._dr = dr;
                this._fieldData = new List<FieldData>();
                this._fieldNames = new FieldNameList();
                this._srcFieldNames = new List<string>();
                this._startFieldIndex = relatedNonStageColumnCount;
                this._endFieldIndex = this._dr.FieldCount - 1;
                // Ordinals of the context columns passed to the validator with each row.
                this._col_PriceListName = _dr.GetOrdinal("PriceListName");
                this._col_CatID = _dr.GetOrdinal("CatID");
                this._col_OptionID = _dr.GetOrdinal("OptionID");
            }

            public bool AddTableRowFieldData()
            {
                for (int fieldIndex = _startFieldIndex; fieldIndex <= _endFieldIndex; fieldIndex++)
                {
                    var srcFieldName = _dr.GetName(fieldIndex);
                    // Destination names take the form [table].[column], built from the
                    // token-bearing table name and added without sanitizing.
                    var dstFieldName_unsanitized = String.Format("[{0}].[{1}]", _writerContext.DestTableName, srcFieldName);
                    // The data type is derived from the reader's CLR field type through
                    // ToDataType, which throws on unmapped types.
                    _fieldData.Add(new FieldData(dstFieldName_unsanitized, _dr.GetFieldType(fieldIndex).ToDataType(), null));
                    _fieldNames.AddWithoutSanitizing(dstFieldName_unsanitized);
                    _srcFieldNames.Add(srcFieldName);
                }

                return true;
            }

            public void WriteHeader()
            {
                _writerContext.WriteHeader(_params.DatabaseSchema, _writerContext.DestTableName, _fieldNames);
            }

            public bool WriteRowValues()
            {
                // i counts the row about to be written, starting at 1, so progress is reported
                // before rows 50, 100 and so on. A declined notification breaks the loop and
                // returns false, and a null row from validation returns false at once.
                int i = 1;
                int rowCount = _writerContext.SourceRowCount;
                bool success = true;
                var taskName = "Staging: " + _writerContext.DisplayTableName;

                while (_dr.Read())
                {
                    if ((i % 50) == 0)
                    {
                        success = _params.NotifyProgress(taskName, _writerContext.DisplayTableName, i, rowCount);
                        if (!success)
                            break;
                    }

                    var dstRowValues = getTargetTableRowValues();
                    if (dstRowValues == null)
                        return false;

                    _writerContext.WriteTableRow(dstRowValues);
                    i++;
                }

                return success;
            }

            private FieldValueList getTargetTableRowValues()
            {
                // Values are added in the same order as _fieldData. The validation context takes
                // the current row's price-list name, category and option, with database nulls kept
                // as null.
                var dst = new FieldValueList(_fieldData.ToArray(), _params.FormattingCulture);
                var fieldData = new PriceExtFieldValidator.PriceExtFieldData()
                {
                    PriceListName = (_dr.IsDBNull(_col_PriceListName) ? null : _dr.GetString(_col_PriceListName)),
                    CatId = (_dr.IsDBNull(_col_CatID) ? null : _dr.GetString(_col_CatID)),
                    OptionId = (_dr.IsDBNull(_col_OptionID) ? null : _dr.GetString(_col_OptionID)),
                    ColumnName = null
                };

                // fieldValListIdx is the 0-based position in the field lists, while fieldIndex is
                // the reader ordinal; the two differ by _startFieldIndex.
                int fieldValListIdx = 0;
                for (int fieldIndex = this._startFieldIndex; fieldIndex <= _endFieldIndex; fieldIndex++)
                {
                    fieldData.ColumnName = _srcFieldNames[fieldValListIdx];
                    var strValForThisField = formatForTarget(_dr, fieldIndex, dst.GetDataType(fieldValListIdx), _params.FormattingCulture);

                    if (_writerContext.HasFieldValidator)
                    {
                        string notice, errorMessage;
                        var newValForThisField = _writerContext.FieldValidator.ValidateField(_dr, this._fieldData[fieldValListIdx].Name, strValForThisField, fieldData, out notice, out errorMessage);
                        if (strValForThisField != newValForThisField)
                        {
                            // A change is a warning only when a non-empty value became null; any
                            // other change is a detail notice. Warnings are always reported, while
                            // detail notices are reported only when NotifyOfCoercedData is set.
                            var noticeType = (newValForThisField == null && strValForThisField.Length > 0) ? PublishEventType.Warning : PublishEventType.Detail;
                            if (PublishEventType.Warning == noticeType || (PublishEventType.Detail == noticeType && this._params.NotifyOfCoercedData))
                            {
                                var coercionMsg = (PublishEventType.Warning == noticeType) ?
                                    String.Format("Data conversion failed: {0} --> ({1})", strValForThisField, errorMessage) :
                                    String.Format("Data validation notice: {0} --> {1}", (!String.IsNullOrEmpty(strValForThisField) ? strValForThisField : "EMPTY"), (newValForThisField ?? "NULL"));
                                if (notice != null)
                                    coercionMsg += " " + notice;

                                // A declined notification returns a null row, which makes
                                // WriteRowValues return false.
                                if (!this._params.Notify(coercionMsg, noticeType, true))
                                    return null;
                            }
                        }
                        // The validator's value replaces the formatted one whether or not a notice
                        // was sent.
                        strValForThisField = newValForThisField;
                    }

                    dst.Add(strValForThisField, false);
                    fieldValListIdx++;
                }

                return dst;
            }

            private static string formatForTarget(System.Data.IDataReader srcReader, int srcColIdx, DataType destDataType, System.Globalization.CultureInfo formattingCulture)
            {
                // A database null stays null. Numeric and date values are formatted with the
                // formatting culture, and every other type uses its default ToString.
                var strFieldVal = (string)null;
                if (!srcReader.IsDBNull(srcColIdx))
                {
                    switch (destDataType)
                    {
                        case DataType.Real:
                        case DataType.Float:
                            try
                            {
                                // Real and Float columns try a double read first and fall back to
                                // a float read if the provider rejects the cast.
                                strFieldVal = srcReader.GetDouble(srcColIdx).ToString(formattingCulture.NumberFormat);
                            }
                            catch (System.InvalidCastException)
                            {
                                strFieldVal = srcReader.GetFloat(srcColIdx).ToString(formattingCulture.NumberFormat);
                            }
                            break;

                        case DataType.Decimal:
                            strFieldVal = srcReader.GetDecimal(srcColIdx).ToString(formattingCulture.NumberFormat);
                            break;

                        case DataType.DateTime:
                            strFieldVal = srcReader.GetDateTime(srcColIdx).ToString(formattingCulture.DateTimeFormat);
                            break;

                        default:
                            strFieldVal = srcReader.GetValue(srcColIdx).ToString();
                            break;
                    }
                }

                return strFieldVal;
            }
        }

        /// <summary>
        /// Adds the manifest name, display name and an optional validator to the list writer
        /// context; HasFieldValidator decides whether each field is validated.
        /// </summary>
        internal sealed class PriceExtWriterContext : DestListWriterContext
        {
            #region Public Properties

            public string DestTableNameForManifest { get; private set; }
            public string DisplayTableName { get; private set; }
            public PriceExtFieldValidator FieldValidator { get; private set; }
            public bool HasFieldValidator { get { return FieldValidator != null; } }

            #endregion

            public PriceExtWriterContext(string dstTableName_withPubSetIdToken, String tableFilePath, int sourceRowCount, System.Text.Encoding tableFileEncoding,
                string destTableName_manifestFriendly, string displayTableName, PriceExtFieldValidator fieldValidator)
                : base(dstTableName_withPubSetIdToken, tableFilePath, sourceRowCount, null, tableFileEncoding)
            {
                this.DestTableNameForManifest = destTableName_manifestFriendly;
                this.DisplayTableName = displayTableName;
                this.FieldValidator = fieldValidator;
            }
        }

        #endregion
    }
}
