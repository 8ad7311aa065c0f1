/*
 * Carries one publish run's settings to the table stagers. The base holds the context, manifest,
 * output folder and prefix, formatting culture, schema and two notification callbacks. Each
 * derived type adds the settings for its own kind of staging. Every property is set only in a
 * constructor and has a private setter.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers
{
    internal class TableStageParams
    {
        /// <summary>
        /// A false reply is treated by NormalTableStager as a request to stop. detailOnly is passed
        /// false for quote and field-name warnings and true for validator messages.
        /// </summary>
        public delegate bool NotifyDelegate(string message, PublishEventType eventType, bool detailOnly);

        /// <summary>
        /// OleDbCommand.CommandTimeout is in seconds, so every staging query is given up to one
        /// hour.
        /// </summary>
        public const int CommandTimeout = 3600;

        public string DatabaseSchema { get; private set; }
        public MpcContext PubContext { get; private set; }
        public PublishManifest Manifest { get; private set; }
        public string DestDir { get; private set; }
        public string TargetFilePrefix { get; private set; }
        public CultureInfo FormattingCulture { get; private set; }
        public NotifyDelegate Notify { get; private set; }
        /// <summary>
        /// Called with -1 and -1 before counting, then with the row counter and total during row
        /// writing; a false reply stops staging.
        /// </summary>
        public DataPublisherBase.ItemProgressNotifier NotifyProgress { get; private set; }
        public TableStageParams(MpcContext pubContext, PublishManifest manifest, string destDir, string targetFilePrefix, CultureInfo formattingCulture, string databaseSchema, NotifyDelegate notify, DataPublisherBase.ItemProgressNotifier notifyProgress)
        {
            PubContext = pubContext;
            Manifest = manifest;
            DestDir = destDir;
            TargetFilePrefix = targetFilePrefix;
            FormattingCulture = formattingCulture;
            DatabaseSchema = databaseSchema;
            Notify = notify;
            NotifyProgress = notifyProgress;
        }
    }

    /// <summary>
    /// Adds only a target field list to the shared settings.
    /// </summary>
    internal class SelectiveTableStageParams : TableStageParams
    {
        public SimpleLookup TargetFieldList { get; private set; }
        public SelectiveTableStageParams(MpcContext pubContext, PublishManifest manifest, string destDir, string targetFilePrefix, SimpleLookup targetFieldList, CultureInfo formattingCulture, string databaseSchema, NotifyDelegate notify, DataPublisherBase.ItemProgressNotifier notifyProgress)
            : base(pubContext, manifest, destDir, targetFilePrefix, formattingCulture, databaseSchema, notify, notifyProgress)
        {
            TargetFieldList = targetFieldList;
        }
    }

    /// <summary>
    /// Most lookups are keyed by source table name, while TargetFieldList and TableFieldsToTruncate
    /// hold qualified "DestTable.Field" names.
    /// </summary>
    internal sealed class NormalTableStageParams : TableStageParams
    {
        public string TableGroup { get; private set; }
        public TablePublisherType TablePublisherType { get; private set; }
        public SimpleLookup FieldMap { get; private set; }
        public SimpleLookup TargetFieldList { get; private set; }
        /// <summary>
        /// Both validator dictionaries must be non-null, because TryGetValue is called on them
        /// without a null check.
        /// </summary>
        public IDictionary<string, MpcTableFieldValidatorBase> TableFieldValidators { get; private set; }
        public IDictionary<string, MpcTableRecordValidatorBase> TableRecordValidators { get; private set; }
        public IDictionary<string, string[]> ExtraWhereExprs { get; private set; }
        /// <summary>
        /// These three sets and the linked-clause map decide which series filter, if any,
        /// getPublishWhereClause adds for a source table.
        /// </summary>
        public ICollection<string> SeriesIdAllTables { get; private set; }
        public ICollection<string> SeriesIdNullOrAllTables { get; private set; }
        public ICollection<string> SeriesIdIndependentTables { get; private set; }
        public IDictionary<string, string> SeriesIdLinkedTableWhereClauses { get; private set; }
        public ICollection<string> TableFieldsToTruncate { get; private set; }
        /// <summary>
        /// When set, validator changes that are not warnings are also reported.
        /// </summary>
        public bool NotifyOfCoercedData { get; private set; }
        /// <summary>
        /// When false, nullable target columns without data are left out, at the cost of two extra
        /// queries per table.
        /// </summary>
        public bool PublishEmptyColumns { get; private set; }
        /// <summary>
        /// May be null; an entry replaces the COUNT query for that source table's row count.
        /// </summary>
        public IDictionary<string, Func<MpcContext, int>> TableRowCountOverrideFuncs { get; private set; }

        public NormalTableStageParams(
            MpcContext pubContext,
            PublishManifest manifest,
            string destDir,
            string targetFilePrefix,
            string databaseSchema,
            string tableGroup,
            TablePublisherType tablePublisherType,
            SimpleLookup fieldMap,
            SimpleLookup targetFieldList,
            IDictionary<string, MpcTableFieldValidatorBase> tableFieldValidators,
            IDictionary<string, MpcTableRecordValidatorBase> tableRecordValidators,
            IDictionary<string, string[]> extraWhereExprs,
            ICollection<string> seriesIdAllTables,
            ICollection<string> seriesIdNullOrAllTables,
            ICollection<string> seriesIdIndependentTables,
            IDictionary<string, string> seriesIdLinkedTableWhereClauses,
            ICollection<string> tableFieldsToTruncate,
            bool notifyOfCoercedData,
            bool publishEmptyColumns,
            NotifyDelegate notify,
            DataPublisherBase.ItemProgressNotifier notifyProgress,
            CultureInfo formattingCulture,
            IDictionary<string, Func<MpcContext, int>> tableRowCountOverrideFuncs)
            : base(pubContext, manifest, destDir, targetFilePrefix, formattingCulture, databaseSchema, notify, notifyProgress)
        {
            TableGroup = tableGroup;
            TablePublisherType = tablePublisherType;
            FieldMap = fieldMap;
            TargetFieldList = targetFieldList;
            TableFieldValidators = tableFieldValidators;
            TableRecordValidators = tableRecordValidators;
            ExtraWhereExprs = extraWhereExprs;
            SeriesIdAllTables = seriesIdAllTables;
            SeriesIdNullOrAllTables = seriesIdNullOrAllTables;
            SeriesIdIndependentTables = seriesIdIndependentTables;
            SeriesIdLinkedTableWhereClauses = seriesIdLinkedTableWhereClauses;
            TableFieldsToTruncate = tableFieldsToTruncate;
            NotifyOfCoercedData = notifyOfCoercedData;
            PublishEmptyColumns = publishEmptyColumns;
            TableRowCountOverrideFuncs = tableRowCountOverrideFuncs;
        }
    }

    /// <summary>
    /// Adds only the coerced-data notice flag to the shared settings.
    /// </summary>
    internal sealed class PriceExtTableStageParams : TableStageParams
    {
        public bool NotifyOfCoercedData { get; private set; }
        public PriceExtTableStageParams(MpcContext pubContext, PublishManifest manifest, string destDir, string targetFilePrefix, CultureInfo formattingCulture, string databaseSchema, NotifyDelegate notify, DataPublisherBase.ItemProgressNotifier notifyProgress, bool notifyOfCoercedData)
            : base(pubContext, manifest, destDir, targetFilePrefix, formattingCulture, databaseSchema, notify, notifyProgress)
        {
            NotifyOfCoercedData = notifyOfCoercedData;
        }
    }
}
