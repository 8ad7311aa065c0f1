/*
 * Stages list and lookup table definitions and data from a configuration-table source into a
 * publish package. GetTablesToStage picks the tables to stage. For each ordinary table,
 * StageListLookupTable counts the source rows and writes a .table file: SingleTableStager runs a
 * SELECT and hands the reader to TableDataStager, which writes a header and then each formatted
 * row. Every table that is not a runtime list also gets SQL scripts for its table or view, grants
 * and indexes. Derived lists write no data file, and their scripts are held in _pendingScripts
 * until AttachPendingManifestTableScripts attaches them to the manifest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;

using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.Providers;
using Renlerio.MPC.Utilities.Publish.Support.IdLists;
using Renlerio.Core.Mpc.DataAccess;
using FieldData = Renlerio.Core.Mpc.DataAccess.FieldData;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers
{
	/// <summary>
	/// A specialized helper class to 'stage' or 'bundle' all of the list and lookup table definitions and data as well as
	/// the db scripts to create each table/view into an MPC publish package.
	/// </summary>
	internal sealed class ListLookupTableStager : TableStagerBase
	{
		/// <summary>
		/// Format with a single placeholder wrapped in parentheses and followed by an underscore,
		/// so formatting it with "X" gives "(X)_".
		/// </summary>
		internal const string ListLookupFriendlyTableTypePrefixFmt = "({0})_";
    	/// <summary>
    	/// Table adapter taken from the provider chosen in the constructor; it supplies the list
    	/// and lookup definitions and the preloaded table defs.
    	/// </summary>
    	private readonly ConfigTableAdapter _tdSource;

		/// <summary>
		/// Scripts for derived lists, keyed by a manifest-friendly table name and accumulated until
		/// AttachPendingManifestTableScripts attaches them to the manifest.
		/// </summary>
		private readonly Dictionary<string, List<PublishManifestTableScript>> _pendingScripts = new Dictionary<string, List<PublishManifestTableScript>>();

		public ListLookupTableStager(TableStageParams lookupStageParams)
			: base(lookupStageParams)
		{
			ConfigTableProviderBase provider = ConfigTableAdapter.SelectConfigTableProvider(0, lookupStageParams.PubContext.SourceConnectionString);
			_tdSource = provider.GetTableAdapter();
		}

		/// <summary>
		/// With no exclude ids and both id lists set to all, every list and lookup is returned.
		/// Otherwise a table is kept only if its id is in the explicit id list and it is either not
		/// excluded or named in the selective options, so selective ids override exclusion. For
		/// example, list 7 in ListIdList with all lists excluded is kept only if the selective
		/// options contain 7. The Where filters are lazy and run again on each enumeration.
		/// </summary>
		public IEnumerable<ConfigTableBase> GetTablesToStage()
		{
			var lists = _tdSource.GetLists();
			var lookups = _tdSource.GetLookups();

			var excludeOptions = StagingParams.PubContext.ExcludePublishOptions;
			var selectiveOptions = StagingParams.PubContext.SelectivePublishOptions;

            if (!excludeOptions.HasPublishIds() && StagingParams.PubContext.ListIdList.IsAll && StagingParams.PubContext.LookupIdList.IsAll)
				return lists.Concat<ConfigTableBase>(lookups);

            var excludeAllLists = excludeOptions.IsAllPublishIds(PublishSelectiveType.Lists);
            var excludeAllLookupTables = excludeOptions.IsAllPublishIds(PublishSelectiveType.LookupTables);

            var listIdsToStage = StagingParams.PubContext.ListIdList.GetExplicitList();
            var lookupIdsToStage = StagingParams.PubContext.LookupIdList.GetExplicitList();

            return lists.Where(list => listIdsToStage.Contains(list.Id) && ((!excludeAllLists && !excludeOptions.ContainsId(PublishSelectiveType.Lists, list.Id)) || selectiveOptions.ContainsId(PublishSelectiveType.Lists, list.Id)))
				.Concat<ConfigTableBase>(lookups.Where(lookup => lookupIdsToStage.Contains(lookup.Id) && ((!excludeAllLookupTables && !excludeOptions.ContainsId(PublishSelectiveType.LookupTables, lookup.Id)) || selectiveOptions.ContainsId(PublishSelectiveType.LookupTables, lookup.Id))));
		}

    	/// <summary>
    	/// Delegates to the table adapter so definitions are loaded up front rather than per table.
    	/// </summary>
    	public void PreloadAllTableDefs()
		{
			_tdSource.PreloadAllTableDefs();
		}

		/// <summary>
		/// Returns false when a progress callback asks to stop or when data staging fails. Only
		/// tables that are neither derived nor runtime lists get a data file; the other two kinds
		/// skip straight to script generation with success still true.
		/// </summary>
		public bool StageListLookupTable(ConfigTableBase tableInfo, string displayTableName)
		{
			bool success = true;

			bool isDerivedList = tableInfo.IsDerivedFromLookup();
			bool isRuntimeList = tableInfo.IsRuntimeList();

			string destTableFileName = null;
			string destTableFilePath = null;
			int sourceTableRowCount = 0;

			if (!isDerivedList && !isRuntimeList)
			{
				string sourceTableName = tableInfo.InternalTableName;
				// The destination name carries PublishSetIdPlaceholderToken instead of a concrete
				// publish set id.
				string destTableName_withPubSetIdToken = ConfigTableProviderBase.BuildInternalTableName(tableInfo, PublishSetIdPlaceholderToken, false);
				string destTableName_manifestFriendly = tableInfo.GetManifestFriendlyName(false);

				// we want to compress the destination file, which may define/replace the hash of the 
				// destination file as well as the file-name if the file doesn't already exist in the package.
				destTableFileName = string.Format("{0}_{1}.table", StagingParams.TargetFilePrefix, destTableName_manifestFriendly);
				destTableFilePath = Path.Combine(StagingParams.DestDir, destTableFileName);

				// A false return from NotifyProgress stops staging for this table and reports
				// failure.
				if (!StagingParams.NotifyProgress("Staging: " + displayTableName, displayTableName + " ( querying... )")) return false;

				// The row count drives the progress totals during row writing and is also recorded
				// in the manifest entry.
				using (var cmd = new OleDbCommand(string.Format("SELECT COUNT(*) FROM [{0}]", sourceTableName)))
				{
					// Timeout in seconds (one hour), to allow for large source tables.
					cmd.CommandTimeout = TableStageParams.CommandTimeout;

					sourceTableRowCount = StagingParams.PubContext.QueryEngine.GetScalar<int>(cmd);
				}

				// The writer context is disposed through SingleTableStager.Dispose when this using
				// block ends.
				using (var stager = new SingleTableStager(StagingParams, tableInfo, new ListLookupWriterContext(destTableName_withPubSetIdToken, destTableFilePath, sourceTableRowCount, TableFileEncoding, destTableName_manifestFriendly, displayTableName)))
				{
					success = stager.Stage();
				}
			}

			if (success)
			{
				success = StagingParams.NotifyProgress("Staging: " + displayTableName, displayTableName + " ( generating scripts... )");
				if (success)
				{
					// ToList runs the iterator once, so each SqlGenerator call is made here and
					// only once.
					var tableScripts = getScriptsForTable(tableInfo).ToList();
					if (isDerivedList)
					{
						// Derived lists have no data file of their own, so their scripts are
						// queued under the name from GetManifestFriendlyName(true) and attached
						// later.
						attachTableScripts(((DerivedList)tableInfo).GetManifestFriendlyName(true), tableScripts);
					}
                    else if (!isRuntimeList)		// don't add these runtime tables now - baseline runtime database will be bundled as a single table into a single package
						AddManifestTable(StagingParams.Manifest, destTableFilePath, destTableFileName, tableInfo.GetManifestFriendlyName(false), sourceTableRowCount, tableScripts);
				}
			}

			return success;
		}

        /// <summary>
        /// Attaches every queued script list to the manifest under the name it was queued with.
        /// </summary>
        public void AttachPendingManifestTableScripts()
		{
			foreach(var pair in _pendingScripts)
			{
				StagingParams.Manifest.AttachTableScripts(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Scripts queued under the same name are appended to one list rather than replacing each
		/// other.
		/// </summary>
		private void attachTableScripts(string sourceTableFriendlyName, IEnumerable<PublishManifestTableScript> scripts)
		{
			List<PublishManifestTableScript> attachedScripts;
			if(!_pendingScripts.TryGetValue(sourceTableFriendlyName, out attachedScripts))
				_pendingScripts.Add(sourceTableFriendlyName, attachedScripts = new List<PublishManifestTableScript>());

			attachedScripts.AddRange(scripts);
		}

		/// <summary>
		/// Runtime lists yield no scripts. Derived lists get a view script at order 3; other tables
		/// get a table script at order 1 and a view script at order 2. All of these run
		/// BeforePublish and are named with the table Id plus a suffix.
		/// </summary>
		private IEnumerable<PublishManifestTableScript> getScriptsForTable(ConfigTableBase tableInfo)
		{
			if (tableInfo.IsRuntimeList())
				yield break;

            if (tableInfo.IsDerivedFromLookup())
            {
                yield return new PublishManifestTableScript(tableInfo.Id + ":CreateDerivedView", TableScriptExecutionSuccession.BeforePublish, 3, SqlGenerator.CreateDerivedViewForPublish((DerivedList)tableInfo, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));
            }
            else
            {
                // wait until the first package for the table is being published before creating the table - since these scripts are attached to the file when it is being created.
                yield return new PublishManifestTableScript(tableInfo.Id + ":CreateTable", TableScriptExecutionSuccession.BeforePublish, 1, SqlGenerator.CreateTableForPublish(tableInfo, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));
                yield return new PublishManifestTableScript(tableInfo.Id + ":CreateView", TableScriptExecutionSuccession.BeforePublish, 2, SqlGenerator.CreateViewForPublish(tableInfo, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));
            }

			// grant select to the view to 'public' after creating it
			yield return new PublishManifestTableScript(tableInfo.Id + ":GrantPermissions", TableScriptExecutionSuccession.BeforePublish, 3, SqlGenerator.CreateGrantForPublish(tableInfo, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));
            // Index creation is emitted only when metadata exists and defines enum indexes, and it
            // runs AfterPublish rather than before.
            if (tableInfo.Metadata != null && tableInfo.Metadata.EnumIndexes.Any())
			    yield return new PublishManifestTableScript(tableInfo.Id + ":CreateIndexes", TableScriptExecutionSuccession.AfterPublish, 1, SqlGenerator.CreateIndexesForPublish(tableInfo, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));
		}

		/// <summary>
		/// Reads every column of one source table and writes it through its writer context, which
		/// it owns and disposes.
		/// </summary>
		internal sealed class SingleTableStager : IDisposable
		{
			private readonly TableStageParams _stagingParams;
			private readonly DesignableTableBase _tableInfo;
			private readonly ListLookupWriterContext _writerContext;

			public SingleTableStager(TableStageParams stagingParams, DesignableTableBase tableInfo, ListLookupWriterContext writerContext)
			{
				_stagingParams = stagingParams;
				_tableInfo = tableInfo;
				_writerContext = writerContext;
			}

			public bool Stage()
			{
				bool success;
				using (var cmd = new OleDbCommand(string.Format("SELECT * FROM [{0}]", _tableInfo.InternalTableName)))
				{
					cmd.CommandTimeout = TableStageParams.CommandTimeout;

					// GetData passes the open reader to stageLookup_callback, and its result is
					// returned as the staging outcome.
					success = _stagingParams.PubContext.QueryEngine.GetData(cmd, stageLookup_callback);
				}

				return success;
			}

			/// <summary>
			/// The column list must be built before the header is written, because both the header
			/// and each row use the field data collected from the reader's schema.
			/// </summary>
			private bool stageLookup_callback(IDataReader dr)
			{
				var dataStager = new TableDataStager(_stagingParams, _writerContext, dr);
				bool success = dataStager.AddTableRowFieldData();

				if (success)
				{
					dataStager.WriteHeader();
					success = dataStager.WriteRowValues();
				}

				return success;
			}

			public void Dispose()
			{
				if (_writerContext != null)
					_writerContext.Dispose();
			}
		}

		/// <summary>
		/// Converts one open data reader into header and row output for a single destination table.
		/// </summary>
		private sealed class TableDataStager
		{
			private readonly TableStageParams _params;
			private readonly ListLookupWriterContext _writerContext;
			private readonly IDataReader _dr;

            private readonly List<FieldData> _fieldData;
			private readonly FieldNameList _fieldNames;


			public TableDataStager(TableStageParams tableStageParams, ListLookupWriterContext writerContext, IDataReader dr)
			{
				_params = tableStageParams;
				_writerContext = writerContext;
				_dr = dr;

				_fieldData = new List<FieldData>();
				_fieldNames = new FieldNameList();
			}

			/// <summary>
			/// Each source column becomes a target name such as "[T].[Code]" for destination T and
			/// column Code, typed from the reader's field type. It always returns true.
			/// </summary>
			public bool AddTableRowFieldData()
			{
				for (int i = 0; i < _dr.FieldCount; i++)
				{
					string fieldName = _dr.GetName(i);
					string fieldNameInTarget = string.Format("[{0}].[{1}]", _writerContext.DestTableName, fieldName);

				    _fieldData.Add(new FieldData(fieldNameInTarget, _dr.GetFieldType(i).ToDataType()));
					_fieldNames.AddWithoutSanitizing(fieldNameInTarget);
				}

				return true;
			}

			public void WriteHeader()
			{
				_writerContext.WriteHeader(_params.DatabaseSchema, _writerContext.DestTableName, _fieldNames);
			}

			/// <summary>
			/// The counter starts at 1 and is incremented after each write, so progress is reported
			/// before the 50th, 100th and later rows with the count so far against the source row
			/// count. A cancelled notification breaks the loop and returns false, and a null row
			/// value list also returns false.
			/// </summary>
			public bool WriteRowValues()
			{
				int progressCounter = 1;
				int rowCount = _writerContext.SourceRowCount;

				bool shouldContinue = true;
				string notifyProgress_displayName = "Staging: " + _writerContext.DisplayTableName;

				while (_dr.Read())
				{
					if (progressCounter % 50 == 0)
					{
						shouldContinue = _params.NotifyProgress(notifyProgress_displayName, _writerContext.DisplayTableName, progressCounter, rowCount);
						if (!shouldContinue)
							break;
					}

					var outFieldValues = getTargetTableRowValues();
					if (outFieldValues == null)
						return false;

					_writerContext.WriteTableRow(outFieldValues);

					progressCounter++;
				}

				return shouldContinue;
			}

			private FieldValueList getTargetTableRowValues()
			{
				// A new value list is built for each row from the shared field data and the
				// formatting culture.
				var outFieldValues = new FieldValueList(_fieldData.ToArray(), _params.FormattingCulture);

				// Tracks the same position as i, so each value is formatted using the data type of
				// the matching field.
				int csvFieldOrdinal = 0;
				for (int i = 0; i < _dr.FieldCount; i++)
				{
					string sourceValue = formatForTarget(_dr, i, outFieldValues.GetDataType(csvFieldOrdinal), _params.FormattingCulture);
					outFieldValues.Add(sourceValue, false);

					csvFieldOrdinal++;
				}

				return outFieldValues;
			}

			/// <summary>
			/// DBNull values become null. Float values are read as double first and fall back to
			/// GetFloat when the column cannot be read as double. Decimal and DateTime values are
			/// formatted with the given culture, and any other type uses its plain ToString.
			/// </summary>
			private static string formatForTarget(IDataReader srcReader, int srcColIdx, DataType destDataType, System.Globalization.CultureInfo formattingCulture)
			{
				string sResult = null;

				if (!srcReader.IsDBNull(srcColIdx))
				{
					switch (destDataType)
					{
						case DataType.Float:
							try
							{
								sResult = srcReader.GetDouble(srcColIdx).ToString(formattingCulture.NumberFormat);
							}
							catch (InvalidCastException)
							{
								sResult = srcReader.GetFloat(srcColIdx).ToString(formattingCulture.NumberFormat);
							}
							break;
						case DataType.Decimal:
							sResult = srcReader.GetDecimal(srcColIdx).ToString(formattingCulture.NumberFormat);
							break;
						case DataType.DateTime:
							sResult = srcReader.GetDateTime(srcColIdx).ToString(formattingCulture.DateTimeFormat);
							break;
						default:
							sResult = srcReader.GetValue(srcColIdx).ToString();		// otherwise how would we handle any other returned type?
							break;
					}
				}

				return sResult;
			}
		}

		/// <summary>
		/// Extends the base writer context with the manifest-friendly table name and the display
		/// name used in progress messages, and passes null as the base constructor's fourth
		/// argument.
		/// </summary>
		internal sealed class ListLookupWriterContext : DestListWriterContext
		{
            public string DestTableNameForManifest { get; private set; }
			public string DisplayTableName { get; private set; }

			public ListLookupWriterContext(string dstTableName_withPubSetIdToken, string tableFilePath, int sourceRowCount, System.Text.Encoding tableFileEncoding, string destTableName_manifestFriendly, string displayTableName)
				: base(dstTableName_withPubSetIdToken, tableFilePath, sourceRowCount, null, tableFileEncoding)
			{
				DestTableNameForManifest = destTableName_manifestFriendly;
				DisplayTableName = displayTableName;
			}
		}
	}
}
