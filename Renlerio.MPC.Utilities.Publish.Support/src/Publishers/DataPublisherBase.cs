namespace Renlerio.MPC.Utilities.Publish.Support.Publishers {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Xml.XPath;

    using Renlerio.Common;
    using Renlerio.Common.DataAccess;
    using Renlerio.Common.Utility;
    using Renlerio.Common.Xml;

    using Renlerio.MPC.Common.Integration;
    using Renlerio.MPC.Common.Integration.MSAx;
    using Renlerio.MPC.Common.Integration.MSCrm;
    using Renlerio.MPC.Common.Integration.NetSuite;
    using Renlerio.MPC.Common.Integration.Salesforce;

    using Renlerio.MPC.Utilities.Publish.Support.Publishers.PublishHelpers;
    using Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;

    using MSAxWeb = Renlerio.MSAx.Core.Web;
    using MSCrmWeb = Renlerio.MSCrm.Core.Web;
    using NetSuiteWeb = Renlerio.NetSuite.Core.Web;
    using SalesforceWeb = Renlerio.Salesforce.Core.Web;

    using IsolationLevel = System.Data.IsolationLevel;

    internal abstract class DataPublisherBase : PublisherBase {
        internal const string Token_PublishSetId = "@publishSetID";

        public bool NotifyOfCoercedData { get; set; }
        public bool PublishEmptyColumns { get; set; }

        public bool SuppressCircularRefDetection { get; set; }

        internal abstract string TableGroup { get; }

        protected DataPublisherBase(PublishContextBase context, Verbosity maxEventVerbosity)
            : base(context, maxEventVerbosity) { }

        internal virtual string DatabaseSchemaName => "dbo";
        internal virtual TablePublisherType TablePublisherType => TablePublisherType.Main;

        protected abstract SimpleLookup GetTableMap();
        protected virtual SimpleLookup GetFieldMap() => new SimpleLookup();
        protected virtual HashSet<string> GetTableFieldsToTruncate() => new HashSet<string>();
        protected virtual Dictionary<string, MpcTableFieldValidatorBase> GetTableFieldValidators() =>
            new Dictionary<string, MpcTableFieldValidatorBase>();
        protected virtual Dictionary<string, MpcTableRecordValidatorBase> GetTableRecordValidators() =>
            new Dictionary<string, MpcTableRecordValidatorBase>();
        protected virtual Dictionary<string, string[]> GetExtraWhereExpressions() =>
            new Dictionary<string, string[]>();
        protected virtual HashSet<string> GetSeriesIdAllTables() => new HashSet<string>();
        protected virtual HashSet<string> GetSeriesIdNullOrAllTables() =>
            new HashSet<string> { "CT_MappedEntity", "CT_MappedOutboundProp", "CT_ComboPriceRule" };
        protected virtual HashSet<string> GetSeriesIdIndependentTables() => new HashSet<string>();
        protected virtual Dictionary<string, string> GetSeriesIdLinkedTableWhereClauses()
            => new Dictionary<string, string>();

        /// <summary>
        /// Don't override this property unless an O/S tool renamed a table, necessitating temporary adjustment of
        /// the manifest.  Otherwise, this method should simply return null.
        /// </summary>
        protected virtual Dictionary<string, System.Func<MpcContext, int>> GetTableRowCountOverrideFuncs() {
            return null;
        }

        protected static readonly System.Globalization.CultureInfo FormattingCulture =
            new System.Globalization.CultureInfo("en-US");

        protected bool StageTables(PublishManifest manifest, MpcContext pubContext, string destDir) {
            var map = GetTableMap();

            int progressCounter = 0;
            int itemCount = map.Count;
            if (itemCount == 0 && !Notify("No tables to stage.", PublishEventType.Warning)) {
                return false;
            }

            var stager = new NormalTableStager(new NormalTableStageParams(
                pubContext: pubContext,
                manifest: manifest,
                destDir: destDir,
                targetFilePrefix: TargetFilePrefix,
                databaseSchema: DatabaseSchemaName,
                tableGroup: TableGroup,
                tablePublisherType: TablePublisherType,
                fieldMap: GetFieldMap(),
                targetFieldList: GetAllTargetFields(TableGroup),
                tableFieldValidators: GetTableFieldValidators(),
                tableRecordValidators: GetTableRecordValidators(),
                extraWhereExprs: GetExtraWhereExpressions(),
                seriesIdAllTables: GetSeriesIdAllTables(),
                seriesIdNullOrAllTables: GetSeriesIdNullOrAllTables(),
                seriesIdIndependentTables: GetSeriesIdIndependentTables(),
                seriesIdLinkedTableWhereClauses: GetSeriesIdLinkedTableWhereClauses(),
                tableFieldsToTruncate: GetTableFieldsToTruncate(),
                notifyOfCoercedData: NotifyOfCoercedData,
                publishEmptyColumns: PublishEmptyColumns,
                notify: Notify,               // note NotifyStaging not allowed to cancel staging
                notifyProgress: NotifyOfItemProgress,
                formattingCulture: FormattingCulture,
                tableRowCountOverrideFuncs: GetTableRowCountOverrideFuncs()
            ));

            foreach (var mapItem in map.GetKeyValuePairs()) {
                string sourceTableName = mapItem.Key;
                string destTableName = mapItem.Value;

                ++progressCounter;
                if (!NotifyStaging(destTableName, progressCounter, itemCount)) {
                    return false;
                }

                if (!stager.StageNormalTable(sourceTableName, destTableName)) {
                    return false;
                }

                if (!NotifyStaged(destTableName)) {
                    return false;
                }
            }

            return true;
        }

        protected SimpleLookup FillSimpleLookup1(string sql) {
            var sl = new SimpleLookup();
            VoidDataReaderCallback<SimpleLookup> fillList = (IDataReader dr, SimpleLookup map) => {
                while (dr.Read()) {
                    map.Add(dr.GetString(0), dr.GetString(1));
                }
            };
            using (var cm = new OleDbCommand(sql)) {
                ((MpcContext)Context).QueryEngine.GetData(cm, sl, fillList);
            }
            return sl;
        }

        protected SimpleLookup FillSimpleLookup2(string sql) {
            var sl = new SimpleLookup();
            VoidDataReaderCallback<SimpleLookup> fillList = (IDataReader dr, SimpleLookup map) => {
                while (dr.Read()) {
                    map.Add(dr.GetString(0), dr.GetString(1), dr.GetString(2));
                }
            };
            using (var cm = new OleDbCommand(sql)) {
                ((MpcContext)Context).QueryEngine.GetData(cm, sl, fillList);
            }
            return sl;
        }

        internal static SimpleLookup GetAllTargetFields(string tableGroup) {
            return GetTargetFields($"//tables/table[@group='{tableGroup}']", "columns/column");
        }

        internal static SimpleLookup GetTargetFields(string xPathTable, string xPathColumn) {
            var map = new SimpleLookup();

            var nav = getResourceString(getResString("DatabaseSchema.xml")).GetNavigator();
            XPathNodeIterator tableIt = nav.Select(xPathTable);
            while (tableIt.MoveNext()) {
                string tableName = tableIt.Current.GetAttribute("name", string.Empty);

                XPathNodeIterator columnIt = tableIt.Current.Select(xPathColumn);
                while (columnIt.MoveNext()) {
                    string field = columnIt.Current.GetAttribute("name", string.Empty);
                    map.Add(tableName, field, null);
                }
            }

            return map;
        }

        protected IDictionary<string, string> GetSqlDbFields(string tableName)
        {
            IDictionary<string, string> map = new SortedDictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

            var nav = getResourceString(getResString("DatabaseSchema.xml")).GetNavigator();
            XPathNodeIterator columnIt = nav.Select($"//tables/table[@group='{TableGroup}'][@name='{tableName}']/columns/column");
            while (columnIt.MoveNext()) {
                string fieldType = columnIt.Current.GetAttribute("type", string.Empty);
                string fieldName = columnIt.Current.GetAttribute("name", string.Empty);
                map.Add(fieldName, fieldType);
            }

            return map;
        }

        private const string ResourceRoot =
            "Renlerio.MPC.Utilities.Publish.Support.Resources.";

        private static string getResString(string path) => ResourceRoot + path;

        private static string getResourceString(string resourcePath) {
            var sr = new StreamReader(Assembly.GetCallingAssembly().GetManifestResourceStream(resourcePath));
            var sb = new StringBuilder();
            using (var sw = new StringWriter(sb)) {
                sw.Write(sr.ReadToEnd());
            }
            return sb.ToString();
        }

        protected static GetField GetFieldDelegate(Type type) {
            if (getFieldValue.TryGetValue(type, out GetField getFieldVal)) {
                return getFieldVal;
            }

            throw new Exception($"The specified field type \"{type.FullName}\" is not supported.");
        }

        private static readonly Dictionary<Type, GetField> getFieldValue =
            new Dictionary<Type, GetField> {
                { typeof(string), (IDataReader dr, int index) => dr.GetString(index) },
                { typeof(double), (IDataReader dr, int index) => dr.GetDouble(index).ToString(FormattingCulture.NumberFormat) },
                { typeof(int), (IDataReader dr, int index) => dr.GetInt32(index).ToString(FormattingCulture.NumberFormat) },
                { typeof(float), (IDataReader dr, int index) => dr.GetFloat(index).ToString(FormattingCulture.NumberFormat) },
                { typeof(bool), (IDataReader dr, int index) => dr.GetBoolean(index) ? "-1" : "0" },
                { typeof(long), (IDataReader dr, int index) => dr.GetInt64(index).ToString(FormattingCulture.NumberFormat) },
                { typeof(short), (IDataReader dr, int index) => dr.GetInt16(index).ToString(FormattingCulture.NumberFormat) },
                { typeof(byte), (IDataReader dr, int index) => dr.GetByte(index).ToString(FormattingCulture.NumberFormat) },
                { typeof(char), (IDataReader dr, int index) => dr.GetChar(index).ToString() },
                { typeof(Guid), (IDataReader dr, int index) => dr.GetGuid(index).ToString() },
                { typeof(decimal), (IDataReader dr, int index) => dr.GetDecimal(index).ToString(FormattingCulture.NumberFormat) },
            };

        protected static void PrepPublishSet(DataConnectionInfo db, PublishSetIdentifier id, PublishSourceIdentifier sourceIdent) {
            try {
                using (var cm = new DataCommand("CP_PrepPublish", CommandType.StoredProcedure)) {
                    cm.Credentials = db.DatabaseCredentials;
                    cm.CommandTimeout = db.CommandTimeout;
                    cm.AddParameter("@PublishSetGUID", DataType.UniqueIdentifier).Value = id.PublishSetGuid;
                    cm.AddParameter("@Name", DataType.NVarChar, 50).Value = id.PublishSetName.Left(50);
                    cm.AddParameter("@PublishSetID", DataType.Int).Value = id.PublishSetId;
                    cm.AddParameter("@LastPublishedBy", DataType.NVarChar, 128).Value = sourceIdent.UserName.Left(128);
                    cm.AddParameter("@LastPublishedSourceDB", DataType.NVarChar, 260).Value = sourceIdent.DbConnectionString.Left(260);
                    cm.AddParameter("@LastPublishedMachine", DataType.NVarChar, 15).Value = sourceIdent.MachineName.Left(15);
                    Data.Execute(cm);
                }
            } catch (Exception ex) {
                throw new PublishException("Unable to prepare publish set records in database.  Please verify that you are a publisher for the target database.", ex);
            }
        }

        protected bool PublishTables(System.Collections.IEnumerable tables, int tableCount, NamedStagingFolder stagingFolder,
            StagedContext pubContext, int rowsPerStatement, DataConnectionInfo db) {
            bool cancel = true;
            int progressCounter = 0;
            foreach (PublishManifestTableInfo tableFile in tables) {
                cancel = NotifyPublishing(tableFile, ++progressCounter, tableCount);
                if (cancel) {
                    cancel = publishTable(pubContext, db, tableFile, stagingFolder, rowsPerStatement);
                }
                if (!cancel) {
                    break;
                }
            }
            return cancel;
        }

        protected bool PublishBinaries(List<PublishManifestBinaryInfo> binaries, NamedStagingFolder stagingFolder,
                StagedContext pubContext, DataConnectionInfo db) {
            bool cancel = true;
            int progressCounter = 0;
            foreach (PublishManifestBinaryInfo binInfo in binaries) {
                cancel = NotifyPublishing(binInfo, ++progressCounter, binaries.Count);
                if (cancel) {
                    cancel = publishBinary(pubContext, db, binInfo, stagingFolder);
                }
                if (!cancel) {
                    break;
                }
            }
            return cancel;
        }

        protected bool RunManifestScripts(IEnumerable<PublishManifestTableScript> tableScripts, StagedContext pubContext, DataConnectionInfo db) {
            bool cancel = true;
            var scripts = tableScripts.ToList();
            int progressCounter = 0;
            int itemCount = scripts.Count;
            foreach (PublishManifestTableScript tableScript in scripts) {
                string message = $@"Executing: {tableScript.Name}";
                cancel = Notify(message, progressCounter++, itemCount, $@"{message}");

                if (!cancel) {
                    break;
                }
                if (!string.IsNullOrEmpty(tableScript.Contents)) {
                    try {
                        using (var cm = new DataCommand(tableScript.GetContentsWithPublishSetId(pubContext.TargetInfo.Ident.PublishSetId))) {
                            cm.Credentials = db.DatabaseCredentials;
                            cm.CommandTimeout = db.CommandTimeout;
                            if (tableScript is PublishManifestFilterFormulaScriptBase filterFormulaScript) {
                                cm.Parameters.AddWithValue("@filterFormulaText", filterFormulaScript.FilterFormulaText);
                                cm.Parameters.AddWithValue("@catId", filterFormulaScript.CatId);
                            }
                            Data.Execute(cm);
                        }
                    } catch (Exception ex) {
                        string reason = $@"Error while {message}.";
                        Log.WriteException(ex, reason);
                        cancel = Notify(reason + "  Check log file for error details.", ex, false);
                    }

                    if (!cancel) {
                        break;
                    }
                }
            }
            return cancel;
        }

        protected static void DropObjects(DataConnectionInfo db, string objectType, string nameSelectSql) {
            List<string> objectNames = ReadStrings(db, nameSelectSql).ToList();
            foreach (string objectName in objectNames) {
                DropObject(db, objectType, objectName);
            }
        }

        protected static void DropObject(DataConnectionInfo db, string objectType, string objectName) {
            string quotedName = objectName?.Replace("]", "]]");
            using (var cm = new DataCommand($@"DROP {objectType} [{quotedName}]", CommandType.Text)) {
                cm.Credentials = db.DatabaseCredentials;
                cm.CommandTimeout = 0;
                Data.Execute(cm);
            }
        }

        protected static IEnumerable<string> ReadStrings(DataConnectionInfo db, string sql) {
            using (var cm = new DataCommand(sql)) {
                cm.Credentials = db.DatabaseCredentials;
                cm.CommandTimeout = 0;
                using (var dr = Data.GetDataReader(cm)) {
                    while (dr.Read()) {
                        yield return dr.GetString(0);
                    }
                }
            }
        }

        protected static int ReadExistingTargetSitePubSetId(DataConnectionInfo db, Guid publishSetGuid) {
            string sql = @"SELECT PublishSetID FROM dbo.CT_PublishSetCatalog WHERE PublishSetGUID = @publishSetGuid";
            using (var cm = new DataCommand(sql, CommandType.Text)) {
                cm.Credentials = db.DatabaseCredentials;
                cm.CommandTimeout = db.CommandTimeout;
                cm.AddParameter("@publishSetGuid", DataType.UniqueIdentifier).Value = publishSetGuid;
                cm.CommandTimeout = 0;
                return Data.GetValue<int>(cm, -1);
            }
        }

        private bool publishTable(StagedContext pubContext, DataConnectionInfo db, PublishManifestTableInfo tableFile, NamedStagingFolder stagingFolder, int rowsPerStatement) {
            string sourcePath = Path.Combine(pubContext.GetStagingFolder(stagingFolder), tableFile.Name);
            bool isListLookup = tableFile.IsListLookup();
            bool isListLocalization = tableFile.IsListLocalization();
            bool isPriceExtTable = tableFile.IsPriceExtTable();
            using (var insert = new BatchDataInserter(
                filepath: sourcePath,
                isListLookupTable: isListLookup,
                isListLocalization: isListLocalization,
                isPriceExtTable: isPriceExtTable,
                db: db,
                pubSetId: PublishSetId,
                batchSize: rowsPerStatement,
                progressNotifier: NotifyOfItemProgress,
                warningNotifier: Notify)) {
                if (insert.IsValidToInsert) {
                    if (!insert.InsertDataBatches(tableFile.RowCount)) {
                        return false;
                    }
                }
            }
            return NotifyPublished(tableFile);
        }

        private bool publishBinary(StagedContext pubContext, DataConnectionInfo db, PublishManifestBinaryInfo binInfo, NamedStagingFolder stagingFolder) {
            byte[] image = File.ReadAllBytes(Path.Combine(pubContext.GetStagingFolder(stagingFolder), binInfo.FileName));
            if (binInfo.ForInsert) {
                return false; // insert not supported for binary fields
            }

            string sql = $@"UPDATE dbo.{binInfo.TableName} SET {binInfo.FieldName} = @data WHERE PublishSetID = @publishSetID AND {binInfo.KeyFieldName} = @recordID";
            using (var cm = new DataCommand(sql)) {
                cm.Credentials = db.DatabaseCredentials;
                cm.CommandTimeout = db.CommandTimeout;
                cm.AddParameter("@data", DataType.VarBinary, image.Length).Value = image;
                cm.AddParameter(Token_PublishSetId, DataType.Int).Value = PublishSetId;
                cm.AddParameter("@recordID", DataType.NVarChar).Value = binInfo.RecordId;
                Data.Execute(cm);
            }
            return NotifyPublished(binInfo);
        }

        protected bool DisableIndexes(DataConnectionInfo db) {

            if (!Notify($"Disabling database indexes in '{DatabaseSchemaName}' schema.")) {
                return false;
            }

            try {
                setIndexState(db, false);
                return Notify($"Database indexes disabled in '{DatabaseSchemaName}' schema.");
            } catch (Exception ex) {
                return Notify($"Error disabling database indexes in '{DatabaseSchemaName}' schema: {ex.Message}", PublishEventType.Warning);
            }
        }

        protected bool EnableIndexes(DataConnectionInfo db) {
            const int MaxAttempts = 3;
            if (!Notify($"Rebuilding database indexes in '{DatabaseSchemaName}' schema.")) {
                return false;
            }

            bool bContinue = true;
            int indexAttempts = 0;
            bool bDidRebuildIndexes = false;
            while (bContinue && !bDidRebuildIndexes && indexAttempts < MaxAttempts) {
                try {
                    ++indexAttempts;
                    setIndexState(db, true);
                    bContinue = Notify($"Database indexes rebuilt in '{DatabaseSchemaName}' schema.");
                    bDidRebuildIndexes = true;
                } catch (System.Data.SqlClient.SqlException erSql) {
                    if (isTimeoutSqlException(erSql)) {
                        if (indexAttempts < MaxAttempts) {
                            bContinue = Notify($"Timeout expired rebuilding database indexes in '{DatabaseSchemaName}' schema. Consider increasing Database Timeout. Retrying...", PublishEventType.Warning);
                        } else {
                            throw new PublishException($"Failed to build database indexes in '{DatabaseSchemaName}' schema after {indexAttempts} attempts. Consider increasing Database Timeout. Retry this step by running the Optimize action under Published Data Management.");
                        }
                    } else {
                        bContinue = Notify($"Error rebuilding database indexes in '{DatabaseSchemaName}' schema: {erSql.Message}", PublishEventType.Warning);
                        indexAttempts = MaxAttempts;
                    }
                } catch (Exception ex) {
                    bContinue = Notify($"Error rebuilding database indexes in '{DatabaseSchemaName}' schema: {ex.Message}", PublishEventType.Warning);
                    indexAttempts = MaxAttempts;
                }
            }
            return bContinue;
        }

        private static bool isTimeoutSqlException(System.Data.SqlClient.SqlException er) {
            return er.Class == 11 && er.Number == -2;
        }

        private void setIndexState(DataConnectionInfo db, bool rebuild) {
            using (var cm = new DataCommand("CP_SetIndexEnabledState")) {
                cm.CommandType = CommandType.StoredProcedure;
                cm.AddParameter("@Schema", DataType.SysName).Value = DatabaseSchemaName;
                cm.AddParameter("@bRebuild", DataType.Bit).Value = rebuild;
                cm.Credentials = db.DatabaseCredentials;
                cm.CommandTimeout = db.CommandTimeout;
                Data.Execute(cm);
            }
        }

        protected static DataType GetDataTypeFromSqlTypeName(string typeName) {

            string lower = typeName.ToLower();
            int paren = lower.IndexOf('(');
            if (paren >= 0) {
                lower = lower.Substring(0, paren);
            }

            switch (lower) {
                case "bit":                 // bool
                    return DataType.Bit;

                case "datetime":            // DateTime, SmallDateTime
                case "smalldatetime":
                    return DataType.DateTime;

                case "int":                                 // int
                    return DataType.Int;

                case "money":                               // decimal
                    return DataType.Money;

                case "nchar":                               // NChar, NVarChar, NText
                    return DataType.NChar;

                case "ntext":
                    return DataType.NText;

                case "nvarchar":
                    return DataType.NVarChar;

                case "real":                                // Float, Double
                    return DataType.Real;

                case "float":
                    return DataType.Float;

                case "smallint":                            // short, ushort
                    return DataType.SmallInt;

                case "sysname":                             // SysName
                    return DataType.SysName;

                case "uniqueidentifier":                    // Guid
                    return DataType.UniqueIdentifier;

                case "varchar":                             // Char, VarChar, Text
                    return DataType.VarChar;

                case "tinyint":                             // byte, sbyte
                    return DataType.TinyInt;

                case "varbinary":               //byte[]
                    return DataType.VarBinary;

                default:
                    throw new Exception($"Unhandled field type: {typeName}");
            }
        }

        public override void CheckSanity() {
            Status = PublisherStatus.Running;
            try {
                base.CheckSanity();
                verifyNonDesignCenterTargetDb(Context);
                verifyDbVersionMatch(Context);
                Status = PublisherStatus.Successful;
            } catch {
                Status = PublisherStatus.Failed;
                throw;
            }
        }

        private static void verifyNonDesignCenterTargetDb(PublishContextBase pubContext) {
            if (pubContext.TargetSite.CopyDatabaseCredentials().IsDesignCenterDatabase()) {
                throw new PublishException("Publishing to a Design Center database is not allowed.");
            }
        }

        private static void verifyDbVersionMatch(PublishContextBase pubContext) {
            string targetDbVersion;
            const string getVersionSql = "CP_GetCurrentVersion";
            using (var cm = new DataCommand(getVersionSql, CommandType.StoredProcedure)) {
                cm.Credentials = pubContext.TargetSite.CopyDatabaseCredentials();
                cm.CommandTimeout = pubContext.TargetSite.CommandTimeout;
                try {
                    targetDbVersion = Data.GetValue(cm, string.Empty);
                } catch (Exception) {
                    throw new PublishException("Target database is not a valid Renlerio database.");
                }
            }

            string expectedVersion = pubContext.TargetInfo.TargetDbVersion;
            if (targetDbVersion != expectedVersion) {
                throw new PublishException($"Prohibited attempt to publish to target database version {targetDbVersion}; manifest intended for version {expectedVersion}.");
            }
        }

        protected bool UpdateCacheFiles(PublishSetIdentifier pubSetIdent, DatabaseCredentials db) {

            if (!Notify("Updating cache dependencies.", "Cache dependency")) {
                return false;
            }

            if (!Notify("Updating Publish Set cache dependency files.")) {
                return false;
            }

            foreach (string pubSetCacheFilename in getPubSetCacheDepFilenames(pubSetIdent)) {
                File.WriteAllText(pubSetCacheFilename,
                    $"***** This is a Publish Set cache dependency file -- DO NOT EDIT OR DELETE! *****\r\n" +
                    $"{pubSetIdent.PublishSetName} ({pubSetIdent.PublishSetGuid})\r\n" +
                    $"Published on {DateTime.Now:yyyy-MMM-dd HH:mm:ss}");
            }

            if (!InvalidateCacheData()) {
                return false;
            }

            if (!Notify("Updated cache dependencies.")) {
                return false;
            }
            return true;
        }

        protected bool InvalidateCacheData() {
            const MSCrmWeb.CacheInvalidatorToken crmToken = MSCrmWeb.CacheInvalidatorToken.Cpq;
            const MSAxWeb.CacheInvalidatorToken axToken = MSAxWeb.CacheInvalidatorToken.Cpq;
            const NetSuiteWeb.CacheInvalidatorToken nsToken = NetSuiteWeb.CacheInvalidatorToken.Cpq;
            const SalesforceWeb.CacheInvalidatorToken sfToken = SalesforceWeb.CacheInvalidatorToken.Cpq;

            var target = Context.TargetSite;
            if (target.Targets(HostIntegrationType.MSCRM)) {       // CRM
                if (!invalidateMSCrmCache(target.Integration as MSCrmIntegration, crmToken)) {
                    return false;
                }
            } else if (target.Targets(HostIntegrationType.MSAX)) {       // AX
                if (!invalidateMSAxCache(target.Integration as MSAxIntegration, axToken)) {
                    return false;
                }
            } else if (target.Targets(HostIntegrationType.NetSuite)) {    // NetSuite
                if (!invalidateNetSuiteCache(target.Integration as NetSuiteIntegration, nsToken)) {
                    return false;
                }
            } else if (target.Targets(HostIntegrationType.Salesforce)) {  // Salesforce
                if (!invalidateSalesforceCache(target.Integration as SalesforceIntegration, sfToken)) {
                    return false;
                }
            }

            return true;
        }

        protected void UpdateGlobalCacheFiles() {
            foreach (string globalCacheFilename in getGlobalCacheDepFilenames()) {
                File.WriteAllText(globalCacheFilename,
                    $"***** This is the Global cache dependency file -- DO NOT EDIT OR DELETE! *****\r\n" +
                    $"Updated on {DateTime.Now:yyyy-MMM-dd HH:mm:ss}");
            }
        }

        private IEnumerable<string> getGlobalCacheDepFilenames() {

            return GetTargetPublishFolders("config")
                .Select(path => Path.Combine(path, "global-cache.config"));
        }

        private IEnumerable<string> getPubSetCacheDepFilenames(PublishSetIdentifier pubSetIdent) {
            string destFilename = $"{pubSetIdent.PublishSetGuid}-cache.config";

            return GetTargetPublishFolders("config")
                .Select(path => Path.Combine(path, destFilename));
        }

        private bool invalidateMSCrmCache(MSCrmIntegration crmIntegration, MSCrmWeb.CacheInvalidatorToken invalidatorToken = MSCrmWeb.CacheInvalidatorToken.Cpq) {
            if (!Notify("Refreshing CRM cache.")) {
                return false;
            }
            try {
                if (string.IsNullOrEmpty(crmIntegration?.ConfiguratorUrl)) {
                    throw new System.Exception("Renlerio CPQ URL not specified; cache not cleared.");
                }
                if (crmIntegration != null) {
                    MSCrmWeb.CacheInvalidator.InvalidateCache(crmIntegration.CopyCrmIdentifier(), invalidatorToken);
                }

            } catch (System.Exception ex) {
                if (!Notify("Error while updating cache dependencies: " + ex.Message, PublishEventType.Warning)) {
                    return false;
                }
            }
            return true;
        }

        private bool invalidateMSAxCache(MSAxIntegration axIntegration, MSAxWeb.CacheInvalidatorToken invalidatorToken = MSAxWeb.CacheInvalidatorToken.Cpq) {
            if (!Notify("Refreshing AX cache.")) {
                return false;
            }
            try {
                if (string.IsNullOrEmpty(axIntegration?.ConfiguratorUrl)) {
                    throw new System.Exception("Renlerio CPQ URL not specified; cache not cleared.");
                }
                if (axIntegration != null) {
                    MSAxWeb.CacheInvalidator.InvalidateCache(axIntegration.CopyAxIdentifier(), invalidatorToken);
                }

            } catch (System.Exception ex) {
                if (!Notify("Error while updating cache dependencies: " + ex.Message, PublishEventType.Warning)) {
                    return false;
                }
            }
            return true;
        }

        private bool invalidateNetSuiteCache(NetSuiteIntegration nsIntegration, NetSuiteWeb.CacheInvalidatorToken invalidatorToken = NetSuiteWeb.CacheInvalidatorToken.Cpq) {
            if (!Notify("Refreshing NetSuite cache.")) {
                return false;
            }
            try {
                if (string.IsNullOrEmpty(nsIntegration?.ConfiguratorUrl)) {
                    throw new System.Exception("Renlerio CPQ URL not specified; cache not cleared.");
                }
                if (nsIntegration != null) {
                    NetSuiteWeb.CacheInvalidator.InvalidateCache(nsIntegration.CopyNetSuiteIdentifier(), invalidatorToken);
                }

            } catch (System.Exception ex) {
                if (!Notify("Error while updating cache dependencies: " + ex.Message, PublishEventType.Warning)) {
                    return false;
                }
            }
            return true;
        }

        private bool invalidateSalesforceCache(SalesforceIntegration sfIntegration, SalesforceWeb.CacheInvalidatorToken invalidatorToken = SalesforceWeb.CacheInvalidatorToken.Cpq) {
            if (!Notify("Refreshing Salesforce cache.")) {
                return false;
            }
            try {
                if (string.IsNullOrEmpty(sfIntegration?.ConfiguratorUrl)) {
                    throw new System.Exception($"Configurator URL not specified; cache not cleared.");
                }
                if (sfIntegration != null) {
                    SalesforceWeb.CacheInvalidator.InvalidateCache(sfIntegration.CopySalesforceIdentifier(), invalidatorToken);
                }
            } catch (System.Exception ex) {
                if (!Notify("Error while updating cache dependencies: " + ex.Message, PublishEventType.Warning)) {
                    return false;
                }
            }
            return true;
        }

        protected delegate string GetField(IDataReader dr, int index);
        internal delegate bool ItemProgressNotifier(string message, string itemName, int itemProgressCounter = -1, int itemProgressMax = -1);
    }
}
