/*
 * Provides what the table stagers share: the staging parameters, the PublishSetID and
 * progress-interval constants, helpers that add a finished table file to the publish manifest, and
 * writer contexts that produce the file. A writer context opens its output file when constructed;
 * callers then write the header once, write each row, and dispose it. Only after disposal may
 * AddManifestTable or AddManifestAuthTable read the file's size and write time. ListWriterContext
 * adds the source query details and optional validators that a stager reads while turning reader
 * rows into lines.
 */
using System;
using System.Xml.XPath;
using System.Text;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.IO;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using MpcCommon = Renlerio.MPC.Common;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers
{
    internal abstract class TableStagerBase
    {
        /// <summary>
        /// Target fields are qualified by table, so stagers test for "&lt;dest&gt;.PublishSetID" in
        /// TargetFieldList to decide whether to write the publish-set token as the first column.
        /// </summary>
        internal const string PubSetIdName = "PublishSetID";
        internal const string PublishSetIdPlaceholderToken = "{PUBLISHSETID}";
        /// <summary>
        /// Rows between progress callbacks.
        /// </summary>
        protected const int RowNotifyInterval = 50;

        /// <summary>
        /// Held as the base params type; a derived stager may keep its own typed reference to the
        /// same object.
        /// </summary>
        private readonly TableStageParams _stagingParams;
        protected TableStageParams StagingParams
        {
            get { return _stagingParams; }
        }

        protected TableStagerBase(TableStageParams tableStageParams)
        {
            _stagingParams = tableStageParams;
        }

        /// <summary>
        /// Reads size and write time from disk, so the file must already be closed; sizes over int
        /// range would not fit the cast.
        /// </summary>
        protected static void AddManifestTable(PublishManifest manifest, string tablePath, string tableFile, string tableFriendlyName, int rowCount, List<PublishManifestTableScript> scripts = null)
        {
            FileInfo fiTable = new FileInfo(tablePath);
            manifest.AddTable(new PublishManifestTableInfo(tableFile, tableFriendlyName, rowCount, (int)fiTable.Length, fiTable.LastWriteTimeUtc, scripts));
        }

        /// <summary>
        /// Same as AddManifestTable, but records the file in the manifest's auth-table list and
        /// never attaches scripts.
        /// </summary>
        protected static void AddManifestAuthTable(PublishManifest manifest, string tablePath, string tableFile, string tableFriendlyName, int rowCount)
        {
            FileInfo fiTable = new FileInfo(tablePath);
            manifest.AddAuthTable(new PublishManifestTableInfo(tableFile, tableFriendlyName, rowCount, (int)fiTable.Length, fiTable.LastWriteTimeUtc, null));
        }

        /// <summary>
        /// UTF-8 without a byte order mark, so the first line of the file is the table name itself.
        /// </summary>
        protected static readonly Encoding TableFileEncoding = new UTF8Encoding(false);

        /// <summary>
        /// Writes an import file: line 1 is the [schema].[table] name, line 2 the field names, then
        /// one line per row.
        /// </summary>
        protected internal class DestListWriterContext : IDisposable
        {
            public readonly string DestTableName;
            /// <summary>
            /// Keys are qualified "&lt;table&gt;.&lt;field&gt;" names; a column whose qualified
            /// name is absent here is not written.
            /// </summary>
            public readonly SimpleLookup TargetFieldList;
            private readonly StreamWriter _writer;

            public DestListWriterContext(string destTableName, string tableFilename, int sourceRowCount, SimpleLookup targetFieldList, Encoding tableFileEncoding)
            {
                DestTableName = destTableName;
                SourceRowCount = sourceRowCount;
                TargetFieldList = targetFieldList;
                // Overwrites any existing file of the same name.
                _writer = new StreamWriter(tableFilename, false, tableFileEncoding);
            }

            /// <summary>
            /// The total counted before staging, used for progress and the manifest; it can exceed
            /// the rows actually written when a record validator rejects rows.
            /// </summary>
            public int SourceRowCount { get; private set; }

            public void WriteHeader(string databaseSchema, string tableName, FieldNameList fieldNames)
            {
                // Names already starting with '[' are taken as bracketed and left as they are.
                string schemaName = databaseSchema.StartsWith("[") ? databaseSchema : string.Format("[{0}]", databaseSchema);
                string qualTableName = tableName.StartsWith("[") ? tableName : string.Format("[{0}]", tableName);
                // For schema "dbo" and table "Items" this writes "[dbo].[Items]".
                _writer.WriteLine(schemaName + '.' + qualTableName);
                // Field names are written in the order they were added, and each row's values must
                // follow that same order.
                _writer.WriteLine(fieldNames.Build());
            }

            public void WriteTableRow(FieldValueList list)
            {
                _writer.WriteLine(list.Build(true));
            }

            public void Dispose()
            {
                if (_writer != null)
                {
                    // Closing flushes buffered text to disk; if this were skipped the file could
                    // be incomplete and the manifest would record the wrong length.
                    _writer.Close();
                }
            }
        }

        protected internal class ListWriterContext : DestListWriterContext
        {
            public readonly MpcQuery QueryEngine;
            public readonly string SourceTableName;
            /// <summary>
            /// Reused by the stager's count and empty-column queries so they see the same rows as
            /// the data query.
            /// </summary>
            public readonly string SourceWhereClause;
            public readonly SimpleLookup FieldMap;
            public readonly MpcTableFieldValidatorBase FieldValidator;
            public readonly MpcTableRecordValidatorBase RecordValidator;

            public ListWriterContext(MpcQuery queryEngine, string sourceTableName, string sourceWhereClause, int sourceRowCount, string destTableName, string tableFilename, SimpleLookup fieldMap, SimpleLookup targetFieldList, MpcTableFieldValidatorBase fieldValidator, MpcTableRecordValidatorBase recordValidator, Encoding tableFileEncoding)
                : base(destTableName, tableFilename, sourceRowCount, targetFieldList, tableFileEncoding)
            {
                QueryEngine = queryEngine;
                SourceTableName = sourceTableName;
                SourceWhereClause = sourceWhereClause;
                FieldMap = fieldMap;
                FieldValidator = fieldValidator;
                RecordValidator = recordValidator;
            }
            /// <summary>
            /// A null validator means no validation of that kind for this table.
            /// </summary>
            public bool HasFieldValidator { get { return FieldValidator != null; } }
            public bool HasRecordValidator { get { return RecordValidator != null; } }
        }
    }
}
