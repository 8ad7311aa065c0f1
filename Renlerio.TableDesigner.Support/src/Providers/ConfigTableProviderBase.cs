/*
 * Defines the shared base for configuration-table providers, which build internal table names,
 * create designer objects for existing tables and write language data through OleDb commands. An
 * internal name is made of a kind prefix, a "t" or "v" letter for table or view, a publish set id
 * padded to four digits, an underscore and the table id, plus "_Lang" for language tables. Static
 * builders take any placeholder text in place of the id; instance methods fill in the provider's
 * own id. Each factory helper hands the created object the same adapter, which is created on first
 * use and then kept. Storage-specific work is left to the abstract members that derived providers
 * implement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Schema;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support.Importing;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.ModelInboundProperties.Model;
using Renlerio.TableDesigner.Support.Util;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Providers
{
    public abstract class ConfigTableProviderBase
    {
        public const string InternalIdColumnName = "_ID_";

        /// <summary>
        /// Kind prefixes used at the start of built names: "list" for lists and their language
        /// tables, "look" for everything else.
        /// </summary>
        internal const string PrefixLookupTable = "look";
        internal const string PrefixList = "list";
        internal const string PrefixIndex = "idx_";
        /// <summary>
        /// Length of the name part that comes before the table id, e.g. "list" (4) + "t" (1) +
        /// "0003" (4) + "_" (1) = 10. This only holds while the placeholder has four characters.
        /// </summary>
        private const int ConfigTablePrefixLength = 10;

        /// <summary>
        /// Set once in the constructor and read through PublishSetIdent; every name built by the
        /// instance methods embeds it.
        /// </summary>
        private readonly PublishSetIdentifier _pubSetId;

        public readonly string ConnectionString;

        /// <summary>
        /// Starts as null and is filled by the first GetTableAdapter call, so that every factory
        /// helper below shares the same adapter.
        /// </summary>
        private ConfigTableAdapter _tableAdapter;

        protected internal PublishSetIdentifier PublishSetIdent
        {
            get { return _pubSetId; }
        }

        protected ConfigTableProviderBase(PublishSetIdentifier id, string connectionString)
        {
            _pubSetId = id;
            ConnectionString = connectionString;
        }

        private string PublishSetIdInName
        {
            // The "0000" format pads to at least four digits, e.g. id 7 gives "0007" and id 123
            // gives "0123". Ids above 9999 keep all their digits and make the prefix longer than
            // ConfigTablePrefixLength.
            get { return PublishSetIdent.PublishSetId.ToString("0000"); }
        }

        public ConfigTableAdapter GetTableAdapter()
        {
            // The adapter receives this provider. Later calls return the stored instance instead
            // of creating a new one.
            return _tableAdapter ?? (_tableAdapter = new ConfigTableAdapter(this));
        }

        /// <summary>
        /// Empty by default. Derived providers can override it to load table definitions ahead of
        /// time.
        /// </summary>
        internal virtual void PreloadAllTableDefs()
        {
        }

        internal virtual bool SeparateColumnDeletions
        {
            // Defaults to true; derived providers can return false to change this setting.
            get { return true; }
        }

        /// <summary>
        /// Picks the naming rule by runtime type. A ConfigTableBase gets the prefixed name built
        /// from its Id, a ConfigListLang uses its own naming method, and any other table returns
        /// its Id unchanged.
        /// </summary>
        internal virtual string GetInternalTableName(DesignableTableBase table, bool forView = false)
        {
            ConfigTableBase configTable = table as ConfigTableBase;

            if (configTable != null)
                return GetInternalTableName(configTable, table.Id, forView);

            ConfigListLang configLang = table as ConfigListLang;

            if (configLang != null)
                return ConfigListLang.GetInternalName(configLang, forView);

            return table.Id;
        }

        /// <summary>
        /// Adds this provider's padded publish set id to the name, so callers only pass the
        /// external name.
        /// </summary>
        internal virtual string GetInternalTableName(DesignableTableBase table, string externalTableName, bool forView = false)
        {
            return BuildInternalTableName(table, PublishSetIdInName, externalTableName, forView);
        }

        /// <summary>
        /// Example: a ConfigList with Id "Colors", placeholder "0003" and forView false gives
        /// "listt0003_Colors". As a view the same list gives "listv0003_Colors". A ConfigLang table
        /// gets the "look" prefix and a "_Lang" suffix, e.g. "lookt0003_Colors_Lang".
        /// </summary>
        internal static string BuildInternalTableName(DesignableTableBase table, string publishSetIdPlaceholder, bool forView = false)
        {
            return string.Format("{0}{1}{2}_{3}{4}",
                table is ConfigList || table is ConfigListLang ? PrefixList : PrefixLookupTable,
                forView ? "v" : "t",
                publishSetIdPlaceholder,
                table.Id,
                table is ConfigLang ? "_Lang" : "");
        }

        /// <summary>
        /// Same layout as the overload above, except that the caller's external name takes the
        /// place of table.Id, e.g. "Sizes" with placeholder "0001" gives "lookt0001_Sizes" for a
        /// non-list table.
        /// </summary>
        internal static string BuildInternalTableName(DesignableTableBase table, string publishSetIdPlaceholder, string externalTableName, bool forView = false)
        {
            return string.Format("{0}{1}{2}_{3}{4}",
                table is ConfigList || table is ConfigListLang ? PrefixList : PrefixLookupTable,
                forView ? "v" : "t",
                publishSetIdPlaceholder,
                externalTableName,
                table is ConfigLang ? "_Lang" : "");
        }

        /// <summary>
        /// A derived list whose source is a lookup table gets a table name taken from that lookup,
        /// not from the list id. Views and other source kinds keep the normal name built from
        /// table.Id.
        /// </summary>
        internal static string BuildDerivedListInternalTableName(ConfigTableBase table, string publishSetIdPlaceholder, bool forView = false)
        {
            if (table.Source.Type != ConfigTableSourceType.LookupTable || forView)
                return BuildInternalTableName(table, publishSetIdPlaceholder, table.Id, forView);

            // The lookup settings are stored as text in the source and are read on each call to
            // get LookupName.
            LookupSettings lookupSettings = LookupSettings.Deserialize(table.Source.Text);
            return BuildInternalLookupTableName(table, publishSetIdPlaceholder, lookupSettings.LookupName);
        }

        /// <summary>
        /// The prefix is always "look" and the letter always "t", whatever the table type, and no
        /// "_Lang" suffix is added. Example: lookup name "Prices" with placeholder "0003" gives
        /// "lookt0003_Prices".
        /// </summary>
        internal static string BuildInternalLookupTableName(DesignableTableBase table, string publishSetIdPlaceholder, string externalTableName)
        {
            return string.Format("{0}{1}{2}_{3}",
                PrefixLookupTable,
                "t",
                publishSetIdPlaceholder,
                externalTableName);
        }

        /// <summary>
        /// Instance counterpart of BuildDerivedListInternalTableName that uses this provider's
        /// publish set id. A lookup-sourced list that is not a view resolves to the lookup's table
        /// name; all other cases go through GetInternalTableName with table.Id.
        /// </summary>
        internal virtual string GetDerivedListInternalTableName(ConfigTableBase table, bool forView = false)
        {
            if (table.Source.Type == ConfigTableSourceType.LookupTable && !forView)
            {
                LookupSettings lookupSettings = LookupSettings.Deserialize(table.Source.Text);
                return GetInternalLookupTableName(table, lookupSettings.LookupName);
            }

            return GetInternalTableName(table, table.Id, forView);
        }

        internal virtual string GetDerivedListSourceTableName(ConfigTableBase table)
        {
            // Returns null for any source that is not a lookup table, so callers must check for
            // null before using the name.
            if (table.Source.Type != ConfigTableSourceType.LookupTable)
                return null;
            LookupSettings lookupSettings = LookupSettings.Deserialize(table.Source.Text);
            return lookupSettings.LookupName;
        }

        internal virtual string GetInternalLookupTableName(ConfigTableBase table, string externalTableName)
        {
            // Adds the provider's own publish set id to the lookup table name built by the static
            // method.
            return BuildInternalLookupTableName(table, PublishSetIdInName, externalTableName);
        }

        public static string StripInternalNamePrefix(string internalName)
        {
            // Drops the first ten characters, e.g. "listt0003_Colors" becomes "Colors". A string
            // shorter than ten characters makes Substring throw ArgumentOutOfRangeException.
            return internalName.Substring(ConfigTablePrefixLength);
        }

        internal virtual NameStatus CheckColumnName(string columnName)
        {
            // Virtual so that a provider can apply its own column-name rules in place of the
            // shared validator.
            return NameValidator.CheckColumnName(columnName);
        }

        internal IEnumerable<ConfigLang> GetStandardLangTables()
        {
            // This is an iterator, so the schema is read only when the result is enumerated, and
            // it is read again on every enumeration.
            IEnumerable<SchemaTableInfo> langTables = DatabaseSchemaHelper.GetTables().Where(t => t.IsStandardLangTable);

            foreach (SchemaTableInfo languageTable in langTables)
            {
                // Only language-localized columns count, so a standard language table without any
                // of them yields nothing.
                SchemaColumnInfo[] localizedColumns = DatabaseSchemaHelper.GetTableColumns(languageTable.Name).Where(c => c.IsLangLocalized).ToArray();

                foreach (SchemaColumnInfo localizedColumn in localizedColumns)
                {
                    // Yields one ConfigLang for each localized column, so a language table with
                    // three localized columns gives three entries.
                    yield return ConfigLang.GetForExisting(GetTableAdapter(), languageTable.Name, languageTable.GetLangBaseTable(), localizedColumn.Name);
                }
            }
        }

        internal ConfigLangStrings GetStringsLangTable()
        {
            // The strings language table is bound to the same shared adapter.
            return ConfigLang.GetStringsTable(GetTableAdapter());
        }

        internal IEnumerable<ConfigListLangDetail> GetListLangDetailTables()
        {
            // Skips lists that are flagged missing in the database or read-only. The result has
            // one language detail table for each pair of a list and one of its detail columns.
            return from list in GetLists() where !list.IsMissingInDatabase && !list.IsReadOnly
                   from column in list.GetDetailColumns()
                   select new { list, column } into a
                   where a.list.HasDetailColumns()
                   select a.list.GetLangTableDetail(a.column.Name);
        }

        public IEnumerable<ConfigListLang> GetListLangTables()
        {
            // Uses the same filters as GetListLangDetailTables, but yields one language table per
            // list that has detail columns.
            return from list in GetLists() where !list.IsMissingInDatabase && !list.IsReadOnly
                   where list.HasDetailColumns()
                   select list.GetLangTable();
        }

        /// <summary>
        /// Does nothing by default. Derived providers can override it to clean up for the given
        /// table.
        /// </summary>
        public virtual void CleanUp(DesignableTableBase table)
        {
        }

        protected ConfigList CreateExistingList(string listId, string valueColumnName, ConfigDataType softValueType, ConfigPropertySpecBase dependsOn, ConfigTableSource source, ListDependencyBehavior behavior, string columnMappings, string notes, string metadata)
        {
            // The source's refresh type chooses the class. Runtime-evaluated sources give a
            // RuntimeList and derived-list sources give a DerivedList. A null source or any other
            // refresh type falls through to a plain ConfigList.
            if (source != null)
            {
                switch (source.RefreshType)
                {
                    case ConfigTableSourceRefreshType.RuntimeEvaluated:
                        return RuntimeList.GetForExisting(GetTableAdapter(), listId, valueColumnName, softValueType, dependsOn, source, behavior, columnMappings, notes, metadata);

                    case ConfigTableSourceRefreshType.DerivedList:
                        // Unlike the other two branches, this call receives no metadata argument.
                        return DerivedList.GetForExisting(GetTableAdapter(), listId, valueColumnName, softValueType, dependsOn, source, behavior, columnMappings, notes);
                }
            }

            // Here metadata is passed before behavior, which is not the order of this method's own
            // parameters.
            return ConfigList.GetForExisting(GetTableAdapter(), listId, valueColumnName, softValueType, dependsOn, source, metadata, behavior, columnMappings, notes);
        }

        protected ConfigLookup CreateExistingLookup(string lookupId, ConfigLookupComparison comparisonOperator, ConfigTableSource source, ConfigTableMetadata metadata, string notes = null)
        {
            // This and the factory helpers after it wrap the matching GetForExisting call and
            // supply the shared adapter.
            return ConfigLookup.GetForExisting(GetTableAdapter(), lookupId, source, metadata, comparisonOperator, notes);
        }

        protected ConfigQuery CreateExistingQuery(string queryId, ConfigQueryFormulaSource source, string columnMappings, string notes = null)
        {
            return ConfigQuery.GetForExisting(GetTableAdapter(), queryId, source, columnMappings, notes);
        }

        protected ConfigExtQuery CreateExistingExtQuery(string queryId, ConfigExtQuerySource source, string columnInfo, string notes = null)
        {
            return ConfigExtQuery.GetForExisting(GetTableAdapter(), queryId, source, columnInfo, notes);
        }

        protected ConfigOptionQuery CreateExistingOptionQuery(string queryId, string targetOptionId, ConfigOptionQuerySource source, string columnInfo, string notes = null)
        {
            return ConfigOptionQuery.GetForExisting(GetTableAdapter(), queryId, targetOptionId, source, columnInfo, notes);
        }

        protected ConfigInboundPropQuery CreateExistingInboundPropQuery(string queryId, int seqNo, ConfigInboundPropQuerySource source, string columnInfo, string notes = null)
        {
            // seqNo is passed through unchanged, along with the id that identifies the existing
            // query.
            return ConfigInboundPropQuery.GetForExisting(GetTableAdapter(), queryId, seqNo, source, columnInfo, notes);
        }

        /// <summary>
        /// OleDb text commands bind parameters by position, not by name, so the order of the Add
        /// calls below must match the placeholder order in each command's SQL. The update command
        /// takes the localized value first, then the key columns, then the language id. Select
        /// takes keys then language id; insert takes keys, language id and value. The commands must
        /// arrive without parameters, or the Add calls would add duplicates.
        /// </summary>
        internal static void WriteLanguageDataTable(ConfigLang langTable, DataTable data, DataRow[] modifiedRowsOverride, OleDbCommand cmdSelect, OleDbCommand cmdInsert, OleDbCommand cmdUpdate)
        {
            cmdUpdate.Parameters.AddFromSchema("@localizedValue", langTable.InternalColumnInfo);

            // One generated name per key column, e.g. two key columns give "key00" and "key01".
            // The same names are used to look up parameters in the row loop.
            string[] keyColumnParamNames = langTable.KeyColumns.Select((c, idx) => String.Format("key{0:00}", idx)).ToArray();
            int paramIdx = 0;

            foreach (SchemaColumnInfo column in langTable.KeyColumns)
            {
                cmdSelect.Parameters.AddFromSchema(keyColumnParamNames[paramIdx], column);
                cmdInsert.Parameters.AddFromSchema(keyColumnParamNames[paramIdx], column);
                cmdUpdate.Parameters.AddFromSchema(keyColumnParamNames[paramIdx], column);
                paramIdx++;
            }

            cmdSelect.Parameters.AddFromSchema("@langId", langTable.LangIdColumnInfo);
            cmdInsert.Parameters.AddFromSchema("@langId", langTable.LangIdColumnInfo);
            cmdInsert.Parameters.AddFromSchema("@localizedValue", langTable.InternalColumnInfo);
            cmdUpdate.Parameters.AddFromSchema("@langId", langTable.LangIdColumnInfo);

            // Prepared once, so that every row and language below reuses the same three commands
            // and only changes parameter values.
            cmdSelect.Prepare();
            cmdInsert.Prepare();
            cmdUpdate.Prepare();

            IEnumerable<string> keyColumns = langTable.KeyColumnNames;
            IEnumerable<string> langColumns = langTable.LanguageCrossColumnNames;

            // When an override array is given, exactly those rows are written, whatever their
            // state. Otherwise only Added and Modified rows are written, so Deleted and Unchanged
            // rows are left out.
            IEnumerable<DataRow> rowsToCommit = (IEnumerable<DataRow>)modifiedRowsOverride ?? data.AsEnumerable().Where(row => row.RowState == DataRowState.Modified || row.RowState == DataRowState.Added);
            foreach (DataRow modifiedRow in rowsToCommit)
            {
                // The key values are set once per row on all three commands, because every
                // language column of that row shares the same key.
                paramIdx = 0;
                foreach (string columnName in keyColumns)
                {
                    object cellValue = modifiedRow[columnName];
                    cmdSelect.Parameters[keyColumnParamNames[paramIdx]].Value = cellValue;
                    cmdInsert.Parameters[keyColumnParamNames[paramIdx]].Value = cellValue;
                    cmdUpdate.Parameters[keyColumnParamNames[paramIdx]].Value = cellValue;
                    paramIdx++;
                }

                // Each language column name is used as the language id, so one data row becomes
                // one stored row per language.
                foreach (string langColumnName in langColumns)
                {
                    cmdSelect.Parameters["@langId"].Value = langColumnName;
                    // ExecuteScalar returns null when no row matches and DBNull.Value when a row
                    // exists with a null value. The code below relies on that difference.
                    object existingDatabaseValue = cmdSelect.ExecuteScalar();

                    object localizedValue = modifiedRow[langColumnName];

                    if (existingDatabaseValue != null)
                    {
                        // Updates only when the null state differs or both texts differ. Example:
                        // stored "Red" and new "Rot" causes an update, while stored DBNull and new
                        // DBNull does nothing. Non-null values are cast to string.
                        if ((existingDatabaseValue == DBNull.Value && localizedValue != DBNull.Value) ||
                            (existingDatabaseValue != DBNull.Value && localizedValue == DBNull.Value) ||
                            (existingDatabaseValue != DBNull.Value && localizedValue != DBNull.Value && (string)existingDatabaseValue != (string)localizedValue))
                        {
                            cmdUpdate.Parameters["@langId"].Value = langColumnName;
                            cmdUpdate.Parameters["@localizedValue"].Value = localizedValue;
                            cmdUpdate.ExecuteNonQuery();
                        }
                    }
                    else if (localizedValue != DBNull.Value)
                    {
                        // Runs only when no row exists and the new value is not null, so an empty
                        // cell never creates a row.
                        cmdInsert.Parameters["@langId"].Value = langColumnName;
                        cmdInsert.Parameters["@localizedValue"].Value = localizedValue;
                        cmdInsert.ExecuteNonQuery();
                    }
                }
            }
        }

        internal static void InsertLanguageMasterTable(int publishSetId, IEnumerable<LanguageInfo> languages, OleDbCommand cmdInsert)
        {
            // Parameter schemas come from the CT_Lang table's columns. First throws
            // InvalidOperationException if a column is not found.
            SchemaColumnInfo[] langTableColumns = DatabaseSchemaHelper.GetTableColumns("CT_Lang").ToArray();

            cmdInsert.Parameters.AddFromSchema("@publishSetId", langTableColumns.First(c => c.IsPublishSetId));
            cmdInsert.Parameters.AddFromSchema("@langId", langTableColumns.First(c => c.IsLangId));
            cmdInsert.Parameters.AddFromSchema("@displayName", langTableColumns.First(c => c.Name.IsEqualTo("DisplayName")));
            cmdInsert.Parameters.AddFromSchema("@lcid", langTableColumns.First(c => c.Name.IsEqualTo("LCID")));
            cmdInsert.Parameters.AddFromSchema("@isEnabled", langTableColumns.First(c => c.Name.IsEqualTo("IsEnabled")));
            // The parameters are added in the order of the insert statement's placeholders:
            // publish set id, language id, display name, LCID and enabled flag.
            cmdInsert.Prepare();

            // The publish set id is the same for every language, so it is set once before the
            // loop.
            cmdInsert.Parameters["@publishSetId"].Value = publishSetId;
            foreach (LanguageInfo language in languages)
            {
                cmdInsert.Parameters["@langId"].Value = language.LangId;
                cmdInsert.Parameters["@displayName"].Value = language.DisplayName;
                cmdInsert.Parameters["@lcid"].Value = language.Lcid;
                cmdInsert.Parameters["@isEnabled"].Value = language.IsEnabled;
                cmdInsert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Updates one CT_Lang row per language with the same prepared command.
        /// </summary>
        internal static void UpdateLanguageMasterTable(int publishSetId, IEnumerable<LanguageInfo> languages, OleDbCommand cmdUpdate)
        {
            SchemaColumnInfo[] langTableColumns = DatabaseSchemaHelper.GetTableColumns("CT_Lang").ToArray();

            // The three SET values come first and the two key parameters follow, matching
            // positional binding for an UPDATE with a WHERE clause on publish set and language.
            cmdUpdate.Parameters.AddFromSchema("@displayName", langTableColumns.First(c => c.Name.IsEqualTo("DisplayName")));
            cmdUpdate.Parameters.AddFromSchema("@lcid", langTableColumns.First(c => c.Name.IsEqualTo("LCID")));
            cmdUpdate.Parameters.AddFromSchema("@isEnabled", langTableColumns.First(c => c.Name.IsEqualTo("IsEnabled")));

            cmdUpdate.Parameters.AddFromSchema("@publishSetId", langTableColumns.First(c => c.IsPublishSetId));
            cmdUpdate.Parameters.AddFromSchema("@langId", langTableColumns.First(c => c.IsLangId));
            cmdUpdate.Prepare();

            cmdUpdate.Parameters["@publishSetId"].Value = publishSetId;
            foreach (LanguageInfo language in languages)
            {
                cmdUpdate.Parameters["@langId"].Value = language.LangId;
                cmdUpdate.Parameters["@displayName"].Value = language.DisplayName;
                cmdUpdate.Parameters["@lcid"].Value = language.Lcid;
                cmdUpdate.Parameters["@isEnabled"].Value = language.IsEnabled;
                cmdUpdate.ExecuteNonQuery();
            }
        }

        internal static void DeleteLanguageMasterTable(int publishSetId, IEnumerable<LanguageInfo> languages, OleDbCommand cmdDelete)
        {
            // Deletes one CT_Lang row per language in the publish set. An empty sequence runs no
            // statement.
            SchemaColumnInfo[] langTableColumns = DatabaseSchemaHelper.GetTableColumns("CT_Lang").ToArray();

            cmdDelete.Parameters.AddFromSchema("@publishSetId", langTableColumns.First(c => c.IsPublishSetId));
            cmdDelete.Parameters.AddFromSchema("@langId", langTableColumns.First(c => c.IsLangId));
            cmdDelete.Prepare();

            cmdDelete.Parameters["@publishSetId"].Value = publishSetId;

            foreach (LanguageInfo language in languages)
            {
                cmdDelete.Parameters["@langId"].Value = language.LangId;
                cmdDelete.ExecuteNonQuery();
            }
        }

        internal static void DeleteLanguageTableForLangs(int publishSetId, ConfigLang langTable, List<LanguageInfo> languages, OleDbCommand cmdDelete)
        {
            // Reads the parameter schemas from the given language table itself rather than from
            // CT_Lang.
            SchemaColumnInfo[] langTableColumns = DatabaseSchemaHelper.GetTableColumns(langTable.InternalTableName).ToArray();

            cmdDelete.Parameters.AddFromSchema("@publishSetId", langTableColumns.First(c => c.IsPublishSetId));
            cmdDelete.Parameters.AddFromSchema("@langId", langTableColumns.First(c => c.IsLangId));
            cmdDelete.Prepare();

            cmdDelete.Parameters["@publishSetId"].Value = publishSetId;

            // Each execution removes the rows for one language in this publish set, whatever their
            // key values.
            foreach (LanguageInfo lang in languages)
            {
                cmdDelete.Parameters["@langId"].Value = lang.LangId;
                cmdDelete.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Derived providers must implement the members below. GetLists also feeds
        /// GetListLangDetailTables and GetListLangTables, which read IsMissingInDatabase,
        /// IsReadOnly and the detail columns of each list it returns.
        /// </summary>
        internal abstract List<ConfigList> GetLists();
        internal abstract ConfigList GetList(string listId);

        internal abstract List<ConfigLookup> GetLookups();
        internal abstract ConfigLookup GetLookup(string lookupId);

        internal abstract List<ConfigQuery> GetQueries();
        internal abstract ConfigQuery GetQuery(string queryId);

        internal abstract List<ConfigOptionQuery> GetOptionQueries();
        internal abstract ConfigOptionQuery GetOptionQuery(string optQueryId);

        /// <summary>
        /// The inbound property query members include a sequence-number getter beside the usual
        /// single and list getters.
        /// </summary>
        internal abstract ConfigInboundPropQuery GetInboundPropQuery(string inboundPropQueryId);
        internal abstract List<ConfigInboundPropQuery> GetInboundPropQueries();
        internal abstract int GetNextInboundPropQuerySeqNo();

        internal abstract List<ConfigExtQuery> GetExtQueries();
        internal abstract ConfigExtQuery GetExtQuery(string extQueryId);

        /// <summary>
        /// Takes a whole set of tables in one call rather than a single table.
        /// </summary>
        internal abstract void FlagMissingInDatabase(IEnumerable<ConfigTableBase> tables);

        /// <summary>
        /// Copying has a general method with a copyData flag and separate methods for runtime and
        /// derived lists, which take only the source and the new name.
        /// </summary>
        internal abstract ConfigTableBase CopyTable(ConfigTableBase sourceTable, string newName, bool copyData);
        internal abstract RuntimeList CopyRuntimeList(RuntimeList sourceTable, string newName);
        internal abstract DerivedList CopyDerivedList(DerivedList sourceTable, string newName);

        /// <summary>
        /// Property getters come in specific, relative and context variants; all three list getters
        /// accept a filter.
        /// </summary>
        internal abstract List<ConfigPropertySpecSpecific> GetConfigProperties_Specific(ConfigPropertyFilter filter);
        internal abstract List<ConfigPropertySpecRelative> GetConfigProperties_Relative(ConfigPropertyFilter filter);
        internal abstract List<ConfigPropertySpecSpecific> GetConfigProperties_Context(ConfigPropertyFilter filter);
        internal abstract ConfigPropertySpecSpecific GetConfigProperty_Specific(ConfigPropertySpecBase propertySpec);
        internal abstract ConfigPropertySpecRelative GetConfigProperty_Relative(ConfigPropertySpecBase propertySpec);

        internal abstract List<ConfigFormulaInfo> GetConfigFormulas();
        internal abstract ConfigFormulaInfo GetConfigFormula(string formulaId);

        /// <summary>
        /// Creation methods, one for each kind of table and query. Only the list and lookup
        /// variants, apart from runtime lists, receive initial column definitions.
        /// </summary>
        internal abstract void CreateList(ConfigList newList, List<ConfigTableColumnDef> initialColumns);
        internal abstract void CreateListRuntime(ConfigList newList);
        internal abstract void CreateListDerived(ConfigList newList, List<ConfigTableColumnDef> initialColumns);
        internal abstract void CreateLookup(ConfigLookup newLookup, IList<ConfigTableColumnDef> initialColumns);
        internal abstract void CreateQuery(ConfigQuery newQuery);
        internal abstract void CreateOptionQuery(ConfigOptionQuery newQuery);
        internal abstract void CreateInboundPropQuery(ConfigInboundPropQuery newQuery);
        internal abstract void CreateExtQuery(ConfigExtQuery newQuery);

        internal abstract List<ConfigTableColumnDef> GetColumnDefs(ConfigTableBase configTable);
        internal abstract void UpdateColumn(ConfigTableBase table, ConfigTableColumnDef updatedColumnDef);

        internal abstract void UpdateSchema(ConfigTableBase table, List<ConfigTableColumnDef> newColumnDefs);
        /// <summary>
        /// GetData takes an optional set of view filters, which defaults to null when omitted.
        /// </summary>
        internal abstract DataTable GetData(DesignableTableBase table, IEnumerable<TableViewFilter> filters = null);
        internal abstract void SaveData(DesignableTableBase table, DataTable data);
        internal abstract void ClearData(DesignableTableBase table);

        /// <summary>
        /// Renaming and deleting have separate members for formula-backed tables and derived lists
        /// besides the general methods. Delete takes a DeleteTableAction.
        /// </summary>
        internal abstract void Rename(ConfigTableBase table, string newId);
        internal abstract void RenameFormulaBackedTable(ConfigTableBase table, string newId);
        internal abstract void RenameDerivedList(ConfigTableBase table, string newId);
        internal abstract void UpdateListViewSource(ConfigList list, List<ConfigTableColumnDef> columns);
        internal abstract void Delete(DesignableTableBase table, DeleteTableAction action);
        internal abstract void DeleteFormulaBackedTable(ConfigTableBase table, DeleteTableAction action);
        internal abstract void DeleteDerivedList(ConfigTableBase table, DeleteTableAction action);

        /// <summary>
        /// List-specific changes: value type, value column name, dependency and dependency value
        /// updates given as pairs.
        /// </summary>
        internal abstract void SetListValueType(ConfigList list, ConfigDataType newValueType);
        internal abstract void RenameListValueColumn(ConfigList list, string newValueColumnName);
        internal abstract void SetListDependency(ConfigList list, ConfigPropertySpecBase newDependsOn, ListDependencyDetails depDetails, ListDependencyBehavior behavior);
        internal abstract ListDependencyDetails GetListDependencyDetails(ConfigList list);
        internal abstract void UpdateListDependencyValues(ConfigList list, IEnumerable<Pair<string>> listValueChanges);

        /// <summary>
        /// Source updates take only the source object, without the table it belongs to.
        /// </summary>
        internal abstract void UpdateRuntimeListSource(ConfigTableRuntimeSource source);
        internal abstract void UpdateQuerySource(ConfigQueryFormulaSource source);
        internal abstract void UpdateOptionQuerySource(ConfigOptionQuerySource source);
        internal abstract void UpdateInboundPropQuerySource(ConfigInboundPropQuerySource source);
        internal abstract void UpdateExtQuerySource(ConfigExtQuerySource source);

        internal abstract void SetTableSource(ConfigTableBase table, ConfigTableSource newSource);

        internal abstract void SetTableNotes(ConfigTableBase table, string newNotes);

        internal abstract void SetListBehavior(ConfigList list, ListDependencyBehavior behavior);

        internal abstract void SetColumnMappings(ConfigTableBase table, string columnMappings);

        internal abstract void SetLookupComparisonOperator(ConfigLookup lookup, ConfigLookupComparison newComparisonOperator);

        internal abstract void SetTableMetadata(ConfigTableBase table, string metadataXml);

        /// <summary>
        /// Language members load the language list and apply inserts, updates and deletes to it.
        /// </summary>
        internal abstract List<LanguageInfo> LoadLanguages();
        internal abstract void InsertLanguages(IEnumerable<LanguageInfo> languages);
        internal abstract void UpdateLanguages(IEnumerable<LanguageInfo> languages);
        internal abstract void DeleteLanguages(IEnumerable<LanguageInfo> languages);

        /// <summary>
        /// Schema and view management for list language tables, plus checks for whether the table
        /// and its data exist.
        /// </summary>
        internal abstract void CreateListLangSchema(ConfigListLang listLang);
        internal abstract void CreateListLangView(ConfigListLang listLang);

        internal abstract void DeleteListLangView(ConfigListLang listLang);

        internal abstract void DeleteListLangSchema(ConfigListLang listLang);

        internal abstract bool ListLangTableExists(ConfigListLang listLang);

        internal abstract bool ListLangDataExists(ConfigListLang listLang);
        /// <summary>
        /// Receives the old base table name so that the existing language table can be found before
        /// it is renamed.
        /// </summary>
        internal abstract void RenameListLangTable(ConfigListLang listLang, string oldBaseTableName);

        /// <summary>
        /// Key getters, one per kind of model item.
        /// </summary>
        internal abstract List<SeriesKeyInfo> GetSeriesKeys();
        internal abstract List<ModelKeyInfo> GetModelKeys();
        internal abstract List<CategoryKeyInfo> GetCategoryKeys();
        internal abstract List<OptionKeyInfo> GetOptionKeys();
        internal abstract List<PropertyKeyInfo> GetPropertyKeys();

        /// <summary>
        /// Takes only a ConfigList, not the other table kinds.
        /// </summary>
        internal abstract bool IsDataEmpty(ConfigList configList);

        /// <summary>
        /// The assignment level is looked up by category id and property id, and the list getter
        /// filters by an assignment level value.
        /// </summary>
        internal abstract string GetCatPropAssignLevel(string catId, string propId);
        internal abstract List<CategoryPropertyInfo> GetCatPropAssignLevels(string filterAssignLevel);
    }
}
