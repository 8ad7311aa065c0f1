/*
 * Stages fixed "misc" tables that are built from the source database rather than copied from it;
 * CT_ExtDatabase is the only supported name. StageMiscTable counts the matching source rows and
 * writes a .table file through SingleTableStager, which runs the table's SELECT and passes the
 * reader and writer context to the table's callback. For CT_ExtDatabase, stageExtDatabase_callback
 * collapses selected CT_Settings rows into at most one output row. A manifest entry with no
 * scripts is then added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;

using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using FieldData = Renlerio.Core.Mpc.DataAccess.FieldData;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers
{
	/// <summary>
	/// A specialized helper class to 'stage' or 'bundle' misc stuff we decide we need to package up and ship/post.
	/// </summary>
	internal sealed class MiscTableStager : TableStagerBase
	{
		#region helper properties / memebers

		/// <summary>
		/// Setting names read from CT_Settings; they also serve as the initial keys of the settings
		/// dictionary in the callback.
		/// </summary>
		private static readonly string[] _extDatabaseSettingNames = new[] { "ERPServer", "ERPDatabase", "ERPUserID", "ERPPassword", "ERPIntegratedSecurity", };

		public MiscTableStager(TableStageParams tableStageParams)
			: base(tableStageParams)
		{
		}

		#endregion

		/// <summary>
		/// Throws PublishException for an unsupported table name, returns false when progress is
		/// cancelled, and adds the manifest entry only after staging succeeds.
		/// </summary>
		public bool StageMiscTable(string destTableName)
		{
			bool success = true;

			var miscTableInfo = getMiscTableParam(destTableName);

			// we want to compress the destination file, which may define/replace the hash of the 
			// destination file as well as the file-name if the file doesn't already exist in the package.
			string destTableFileName = string.Format("{0}_{1}.table", StagingParams.TargetFilePrefix, miscTableInfo.DestTableName);
			string destTableFilePath = Path.Combine(StagingParams.DestDir, destTableFileName);

			if (!StagingParams.NotifyProgress("Staging: " + destTableName, destTableName + " ( querying... )")) return false;

			int sourceTableRowCount;

			// The count uses the same FROM and WHERE clause as the data query, so it counts the
			// matching settings rows.
			using (var cmd = new OleDbCommand(string.Format("SELECT COUNT(*) FROM {0}", miscTableInfo.FromAndWhere)))
			{
				cmd.CommandTimeout = TableStageParams.CommandTimeout;

				sourceTableRowCount = StagingParams.PubContext.QueryEngine.GetScalar<int>(cmd);
			}

			using (var stager = new SingleTableStager(StagingParams, miscTableInfo, new DestListWriterContext(destTableName, destTableFilePath, sourceTableRowCount, null, TableFileEncoding)))
			{
				success = stager.Stage();
			}

			if (success)
				AddManifestTable(StagingParams.Manifest, destTableFilePath, destTableFileName, destTableName, sourceTableRowCount, null);

			return success;
		}

		#region private methods

		/// <summary>
		/// The WHERE clause quotes each setting name and joins them with commas into an IN list.
		/// </summary>
		private MiscTableInfo getMiscTableParam(string destTableName)
		{
			if(destTableName == "CT_ExtDatabase")
			{
				return new MiscTableInfo
					{
						DestTableName = "CT_ExtDatabase",
						SelectColumns = "[Name], Setting",
						FromAndWhere = string.Format("CT_Settings WHERE [Name] IN ({0})", Renlerio.Core.Utility.DelimitedString.Build(_extDatabaseSettingNames.Select(s => string.Format("'{0}'", s)), ",")),
						TableWriter_callback = stageExtDatabase_callback
					};
			}

			throw new PublishException("Unsupported Misc table: " + destTableName);
		}

		/// <summary>
		/// Collects name and value pairs, where a later row with the same name overwrites the
		/// earlier one. Cancelling during the read returns false before any header is written.
		/// </summary>
		private bool stageExtDatabase_callback(IDataReader dr, DestListWriterContext context)
		{
			string destTableName = context.DestTableName;
			int progressCounter = 1;
			int rowCount = context.SourceRowCount;

			bool shouldContinue = true;
			string notifyProgress_displayName = "Staging: " + destTableName;

			var settings = _extDatabaseSettingNames.ToDictionary(s => s, s => (string)null);
			while (dr.Read())
			{
				if (progressCounter % 50 == 0)
				{
					shouldContinue = StagingParams.NotifyProgress(notifyProgress_displayName, destTableName, progressCounter, rowCount);
					if (!shouldContinue) return false;
				}

				var name = dr.GetString(0);
				var setting = dr.IsDBNull(1) ? null : dr.GetString(1);
				settings[name] = setting;

				progressCounter++;
			}

			string pubSetIdField = string.Format("{0}.{1}", destTableName, PubSetIdName);
			var destTableData = new List<FieldData>();
			var fieldNames = new FieldNameList();

			// The publish set id field defaults to -1 and ExtDatabaseID defaults to an empty
			// string.
			destTableData.Add(new FieldData(pubSetIdField, DataType.Int, (-1).ToString()));
			destTableData.Add(new FieldData("ExtDatabaseID", DataType.Char, string.Empty));
			destTableData.Add(new FieldData("DbServer", DataType.String));
			destTableData.Add(new FieldData("DbName", DataType.String));
			destTableData.Add(new FieldData("UserName", DataType.String));
			destTableData.Add(new FieldData("Password", DataType.String));

			fieldNames.Add(pubSetIdField);
			fieldNames.Add(string.Format("{0}.ExtDatabaseID", destTableName));
			fieldNames.Add(string.Format("{0}.DbServer", destTableName));
			fieldNames.Add(string.Format("{0}.DbName", destTableName));
			fieldNames.Add(string.Format("{0}.UserName", destTableName));
			fieldNames.Add(string.Format("{0}.Password", destTableName));

			// The header is written even when no data row follows.
			context.WriteHeader(StagingParams.DatabaseSchema, destTableName, fieldNames);
            
            // A row is written only when both the server and the database settings are non-blank;
            // otherwise the file holds just the header.
            if (!string.IsNullOrWhiteSpace(settings["ERPServer"]) && !string.IsNullOrWhiteSpace(settings["ERPDatabase"]))
            {
                var outFieldValues = new FieldValueList(destTableData.ToArray(), StagingParams.FormattingCulture);
                outFieldValues.Add("@publishSetID");
                outFieldValues.Add("ERP");
                outFieldValues.Add(settings["ERPServer"], false);
                outFieldValues.Add(settings["ERPDatabase"], false);
				// Integrated security is on for any non-empty value other than "0" and "false"
				// after lowercasing, so "1" or "True" turn it on.
				bool integratedSecurityOn = !string.IsNullOrEmpty(settings["ERPIntegratedSecurity"]) && !settings["ERPIntegratedSecurity"].IsEqualTo("0") &&
					!settings["ERPIntegratedSecurity"].ToLowerInvariant().IsEqualTo("false");

				// The user name becomes "IMPERSONATE" when no user id is set or integrated
				// security is on.
				outFieldValues.Add(string.IsNullOrWhiteSpace(settings["ERPUserID"]) | integratedSecurityOn ? "IMPERSONATE" : settings["ERPUserID"], false);
                // Set password to null to account for situation where DB currently doesn't have ERPPassword and default value is null meaning it is stored in the CT_Settings table during XML Import
				outFieldValues.Add((integratedSecurityOn || string.IsNullOrWhiteSpace(settings["ERPPassword"])) ? null : settings["ERPPassword"], false);
                context.WriteTableRow(outFieldValues);
            }

			return shouldContinue;
		}

		/// <summary>
		/// Runs the table's SELECT and passes the reader together with the writer context to the
		/// table's callback; it owns and disposes the context.
		/// </summary>
		private sealed class SingleTableStager : IDisposable
		{
			private readonly TableStageParams _stagingParams;
			private readonly MiscTableInfo _tableInfo;
			private readonly DestListWriterContext _writerContext;

			public SingleTableStager(TableStageParams stagingParams, MiscTableInfo tableInfo, DestListWriterContext writerContext)
			{
				_stagingParams = stagingParams;
				_tableInfo = tableInfo;
				_writerContext = writerContext;
			}

			public bool Stage()
			{
				bool success;
				using (var cmd = new OleDbCommand(string.Format("SELECT {0} FROM {1}", _tableInfo.SelectColumns, _tableInfo.FromAndWhere)))
				{
					cmd.CommandTimeout = TableStageParams.CommandTimeout;

					success = _stagingParams.PubContext.QueryEngine.GetData(cmd, _writerContext, _tableInfo.TableWriter_callback);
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
		/// Describes one misc table: its destination name, the SELECT column list, the FROM and
		/// WHERE text, and the callback that writes its rows.
		/// </summary>
		private sealed class MiscTableInfo
		{
			public string DestTableName		{get;set;}

			public string SelectColumns		{get;set;}
			public string FromAndWhere		{get;set;}

			public DataReaderCallback<bool, DestListWriterContext> TableWriter_callback { get; set; }
		}

		#endregion
	}
}
