/*
 * Stages the localization tables of configured lists into table files and manifest entries.
 * GetTablesToStage reads the list-language tables from the source database and filters them by the
 * publish context's list selection and its exclude and selective options. For each chosen table,
 * CheckSchemaExistence reports progress and checks for a schema. StageLocalizedListTable then
 * counts source rows, writes the data through the list/lookup single-table stager, and registers
 * the file with its create, view and grant scripts. AttachPendingManifestTableScripts hands the
 * scripts held for each manifest table name to the manifest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.MPC.Utilities.Publish.Support.IdLists;
using Renlerio.TableDesigner.Support;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.Providers;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers
{
    internal sealed class LocalizedListTableStager : TableStagerBase
    {
        #region Constants

        /// <summary>
        /// Same "(type)_" pattern that GetManifestFriendlyName produces.
        /// </summary>
        internal const string ListLookupFriendlyTableTypePrefixFmt = "({0})_";

        #endregion

        #region Private Fields

        private readonly ConfigTableAdapter _tdSource;
        /// <summary>
        /// Scripts waiting to be attached, keyed by manifest table name.
        /// </summary>
        private readonly Dictionary<string, List<PublishManifestTableScript>> _pendingScripts = new Dictionary<string, List<PublishManifestTableScript>>();

        #endregion

        public LocalizedListTableStager(TableStageParams lookupStageParams)
            : base(lookupStageParams)
        {
            // The provider is chosen with 0 and the source connection string, and its adapter
            // supplies the list metadata read below.
            var listLookupTable = ConfigTableAdapter.SelectConfigTableProvider(0, lookupStageParams.PubContext.SourceConnectionString);
            this._tdSource = listLookupTable.GetTableAdapter();
        }

        #region Public Methods

        public IEnumerable<ConfigListLang> GetTablesToStage()
        {
            var tablesToStage = this._tdSource.GetListLangTables();

            var excludeOptions = StagingParams.PubContext.ExcludePublishOptions;
            var selectiveOptions = StagingParams.PubContext.SelectivePublishOptions;
            // Fast path: with no excluded ids and every list selected, the full set is returned
            // unfiltered.
            if (!excludeOptions.HasPublishIds() && StagingParams.PubContext.ListIdList.IsAll)
                return tablesToStage;

            var excludeAllLists = excludeOptions.IsAllPublishIds(PublishSelectiveType.Lists);
            var listIdsToStage = StagingParams.PubContext.ListIdList.GetExplicitList();
            // Because && binds tighter than ||, a list passes when it is in the explicit id list
            // and either is not excluded or is named in the selective options. It counts as
            // excluded if excluded by id or by exclude-all. Example: list 7, excluded by id but
            // also named selectively, is still staged.
            return tablesToStage.Where(list =>
                listIdsToStage.Contains(list.Id)
                && (!excludeAllLists && !excludeOptions.ContainsId(PublishSelectiveType.Lists, list.Id) || selectiveOptions.ContainsId(PublishSelectiveType.Lists, list.Id))
            );
        }

        public void AttachPendingManifestTableScripts()
        {
            foreach (var kvp in this._pendingScripts)
            {
                StagingParams.Manifest.AttachTableScripts(kvp.Key, kvp.Value);
            }
        }

        #endregion

        #region Private Methods

        private IEnumerable<PublishManifestTableScript> getScriptsForTable(ConfigListLang tableInfo)
        {
            // Lazily yields three before-publish scripts ordered 1 to 3: table, then view, then
            // grants. Each is named by list id with a (localization) tag and built with the
            // publish-set token in place of a real id.
            yield return new PublishManifestTableScript(tableInfo.Id + "(localization):CreateTable", TableScriptExecutionSuccession.BeforePublish, 1,
                SqlGenerator.CreateTableForPublish(tableInfo, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));
            yield return new PublishManifestTableScript(tableInfo.Id + "(localization):CreateView", TableScriptExecutionSuccession.BeforePublish, 2,
                SqlGenerator.CreateViewForPublish(tableInfo, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));
            yield return new PublishManifestTableScript(tableInfo.Id + "(localization):GrantPermissions", TableScriptExecutionSuccession.BeforePublish, 3,
                SqlGenerator.CreateGrantForPublish(tableInfo, StagingParams.DatabaseSchema, PublishSetIdPlaceholderToken));
        }

        #endregion

        #region Internal Methods

        internal bool CheckSchemaExistence(ConfigListLang tableInfo, string displayTableName)
        {
            // Returns false both when the progress notification is declined and when the table has
            // no schema, so callers cannot tell the two apart.
            if (!StagingParams.NotifyProgress("Staging: " + displayTableName, displayTableName + " ( checking... )"))
                return false;

            var tableHasSchema = tableInfo.HasSchema();
            return tableHasSchema;
        }

        internal bool StageLocalizedListTable(ConfigListLang tableInfo, string displayTableName)
        {
            var success = true;
            var tableFileName_manifestFriendly = default(string);
            var tableFilePath = default(string);
            var sourceRowCount = default(int);

            {
                var srcTable = tableInfo.InternalTableName;
                // The destination name is built with the publish-set token rather than an actual
                // publish-set id.
                var dstTable = ConfigTableProviderBase.BuildInternalTableName(tableInfo, PublishSetIdPlaceholderToken, false);
                var dstTableName_manifestFriendly = tableInfo.GetManifestFriendlyName();
                // Example: prefix P and friendly name (T)_12 give P_(T)_12_Lang.table inside
                // DestDir.
                tableFileName_manifestFriendly = String.Format("{0}_{1}_Lang.table", StagingParams.TargetFilePrefix, dstTableName_manifestFriendly);
                tableFilePath = System.IO.Path.Combine(StagingParams.DestDir, tableFileName_manifestFriendly);

                if (!StagingParams.NotifyProgress("Staging: " + displayTableName, displayTableName + " ( querying... )"))
                    return false;

                using (var cmd = new System.Data.OleDb.OleDbCommand(System.String.Format("SELECT COUNT(*) FROM [{0}]", srcTable)))
                {
                    cmd.CommandTimeout = TableStageParams.CommandTimeout;
                    // The source row count is read first, so the writer context can report
                    // progress against it and the manifest entry can record it.
                    sourceRowCount = StagingParams.PubContext.QueryEngine.GetScalar<int>(cmd);
                }

                var writerContext = new ListLookupTableStager.ListLookupWriterContext(dstTable, tableFilePath, sourceRowCount, TableFileEncoding, dstTableName_manifestFriendly, displayTableName);
                // Reuses the list/lookup single-table stager, and the using block disposes it as
                // soon as data staging ends.
                using (var tblDataStg = new ListLookupTableStager.SingleTableStager(this.StagingParams, tableInfo, writerContext))
                {
                    success = tblDataStg.Stage();
                }
            }

            // The manifest entry and its scripts are added only after data staging and the
            // script-generation notification both succeed.
            if (success)
            {
                success = StagingParams.NotifyProgress("Staging: " + displayTableName, displayTableName + " ( generating scripts... )");
                if (success)
                {
                    var tableScripts = getScriptsForTable(tableInfo).ToList();
                    AddManifestTable(StagingParams.Manifest, tableFilePath, tableFileName_manifestFriendly, tableInfo.GetManifestFriendlyName(), sourceRowCount, tableScripts);
                }
            }

            return success;
        }

        #endregion
    }
}
