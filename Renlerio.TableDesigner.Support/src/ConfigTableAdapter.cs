/*
 * Sits between table-designer callers and a storage provider: each public or internal call checks
 * its arguments with the nested ArgHelper, then hands the work to the ConfigTableProviderBase
 * chosen when the adapter was built. The static SelectConfigTableProvider methods pick an
 * Access-file provider or a SQL provider from the connection string. Create methods run the same
 * sequence (identifier syntax, name conflict, source rule, column rules), build the model object,
 * and only then ask the provider to persist it. Column edits are validated, written, then marked
 * current with SetCurrent. List reads and writes also make sure a list's language table schema
 * exists once detail columns and data are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;


using Renlerio.TableDesigner.Support.Exceptions;
using Renlerio.TableDesigner.Support.Providers;
using Renlerio.TableDesigner.Support.Util;
using Renlerio.TableDesigner.Support.Importing;
using Renlerio.TableDesigner.Support.ModelInboundProperties.Model;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support {
  /// <summary>
  /// Only code in the same assembly can construct an adapter, and each adapter is bound to exactly
  /// one provider for its lifetime; the two fields below are its only state, so it caches nothing
  /// itself.
  /// </summary>
  public sealed class ConfigTableAdapter {
    /// <summary>
    /// Every data, schema and metadata operation in this class ends in a call on this provider; the
    /// constructor guarantees it is never null.
    /// </summary>
    private readonly ConfigTableProviderBase _provider;
    /// <summary>
    /// Created in the constructor with a back-reference to this adapter, because its name-conflict
    /// check reads existing tables through the adapter's getters and its reserved-name check goes
    /// through Provider.
    /// </summary>
    private readonly ArgHelper _argHelper;

    /// <summary>
    /// Callers obtain the provider from SelectConfigTableProvider and pass it here; a null provider
    /// fails immediately rather than on the first delegated call.
    /// </summary>
    internal ConfigTableAdapter(ConfigTableProviderBase provider) {
      if(provider == null) { throw new ArgumentNullException("provider"); }

      _provider = provider;
      _argHelper = new ArgHelper(this);
    }

    /// <summary>
    /// When either DataUtil test accepts the string, as an Access connection string or as an Access
    /// file path, the Mdb provider is returned; every other string, including one neither test
    /// recognises, gets the SQL provider.
    /// </summary>
    public static ConfigTableProviderBase SelectConfigTableProvider(int publishSetId, string connectionString) {
      return (DataUtil.IsAccessDbConnectionString(connectionString) || DataUtil.IsAccessDbFilePath(connectionString))
        ? (ConfigTableProviderBase)new MdbConfigTableProvider(publishSetId, connectionString)
        : new SqlConfigTableProvider(publishSetId, connectionString);
    }

    /// <summary>
    /// Same selection rule as the integer overload; only the way the publish set is identified
    /// differs.
    /// </summary>
    public static ConfigTableProviderBase SelectConfigTableProvider(Guid publishSetGuid, string connectionString) {
      return (DataUtil.IsAccessDbConnectionString(connectionString) || DataUtil.IsAccessDbFilePath(connectionString))
        ? (ConfigTableProviderBase)new MdbConfigTableProvider(publishSetGuid, connectionString)
        : new SqlConfigTableProvider(publishSetGuid, connectionString);
    }

    /// <summary>
    /// Exposed internally so ArgHelper can ask the provider whether a column name is reserved.
    /// </summary>
    internal ConfigTableProviderBase Provider => _provider;

    /// <summary>
    /// Pure pass-through; since the adapter holds no cache, any preloading lives entirely in the
    /// provider.
    /// </summary>
    public void PreloadAllTableDefs() {
      _provider.PreloadAllTableDefs();
    }


    #region Lists

    /// <summary>
    /// Gets a list of all visible ConfigList instances.
    /// </summary>
    /// <returns>The list of all visible ConfigList instances.</returns>
    public List<ConfigList> GetLists() {
      // Lists and lookups are the only reads in this class that also pass their results through
      // FlagMissingInDatabase; queries, option, inbound and extension queries come back exactly as
      // the provider returns them.
      var lists = _provider.GetLists();

      _provider.FlagMissingInDatabase(lists);

      return lists;
    }

    public ConfigList GetList(string listId) {
      // Whitespace-only ids such as "  " are rejected as well as null and empty. Create methods
      // reach this through CheckTableNameConflict only after CheckTableIdent has accepted the id.
      if(string.IsNullOrWhiteSpace(listId)) { throw new ArgumentNullException("listId", "listId must not be NULL nor Empty."); }

      var list = _provider.GetList(listId);

      // A null result means no list with that id exists; flagging is skipped then, and a found
      // list is wrapped in a one-item list because the provider method takes a collection.
      if(list != null) { _provider.FlagMissingInDatabase(new List<ConfigTableBase>() { list }); }

      return list;
    }

    #endregion


    #region Lookups

    public List<ConfigLookup> GetLookups() {
      var lookups = _provider.GetLookups();

      _provider.FlagMissingInDatabase(lookups);

      return lookups;
    }

    /// <summary>
    /// Mirrors GetList: blank ids throw, a missing lookup returns null without flagging, a found
    /// one is flagged before return.
    /// </summary>
    public ConfigLookup GetLookup(string lookupId) {
      if(string.IsNullOrWhiteSpace(lookupId)) { throw new ArgumentNullException("lookupId", "lookupId must not be NULL nor Empty."); }

      var lookup = _provider.GetLookup(lookupId);

      if(lookup != null) { _provider.FlagMissingInDatabase(new List<ConfigTableBase>() { lookup }); }

      return lookup;
    }

    #endregion


    #region Queries

    /// <summary>
    /// Query getters skip FlagMissingInDatabase, unlike the list and lookup getters above.
    /// </summary>
    public List<ConfigQuery> GetQueries() {
      return _provider.GetQueries();
    }

    public ConfigQuery GetQuery(string queryId) {
      if(string.IsNullOrWhiteSpace(queryId)) { throw new ArgumentNullException("queryId", "queryId must not be NULL nor Empty."); }
      // A null result is what CheckTableNameConflict treats as "no conflict" when a query is being
      // created.
      return _provider.GetQuery(queryId);
    }

    #endregion


    #region Option Queries

    public List<ConfigOptionQuery> GetOptionQueries() {
      return _provider.GetOptionQueries();
    }

    public ConfigOptionQuery GetOptionQuery(string optQueryId) {
      // Note this message says "NULL or Empty" while the list and lookup guards say "NULL nor
      // Empty"; callers matching on message text will see both forms.
      if (string.IsNullOrWhiteSpace(optQueryId)) { throw new ArgumentNullException("optQueryId", "optQueryId must not be NULL or Empty."); }
      return _provider.GetOptionQuery(optQueryId);
    }

    #endregion


    #region Inbound Property Queries

    public List<ConfigInboundPropQuery> GetInboundPropQueries() {
      return _provider.GetInboundPropQueries();
    }

    public ConfigInboundPropQuery GetInboundPropQuery(string inboundPropQueryId) {
      // Same blank-id guard as the other getters; a null return signals that no inbound property
      // query has this id.
      if (string.IsNullOrWhiteSpace(inboundPropQueryId)) { throw new ArgumentNullException("inboundPropQueryId", "inboundPropQueryId must not be NULL or Empty."); }

      return _provider.GetInboundPropQuery(inboundPropQueryId);
    }

    /// <summary>
    /// Get the next auto-increment sequence no for inbound property query table
    /// </summary>
    public int GetNextInboundPropSeqNo() {
      // CreateInboundPropQuery calls the same provider method to stamp the sequence number on a
      // new query, so this shows the value a create issued next would receive.
      return _provider.GetNextInboundPropQuerySeqNo();
    }

    #endregion


    #region Extension Queries

    public List<ConfigExtQuery> GetExtQueries() {
      return _provider.GetExtQueries();
    }

    public ConfigExtQuery GetExtQuery(string extQueryId) {
      // Blank ids throw; the provider's result, possibly null, is returned untouched.
      if (string.IsNullOrWhiteSpace(extQueryId)) { throw new ArgumentNullException("extQueryId", "extQueryId must not be NULL or Empty."); }
      return _provider.GetExtQuery(extQueryId);
    }

    #endregion

    #region Language Tables

    public IEnumerable<ConfigLang> GetLangTables() {
      // Standard language tables in whatever order the provider yields them;
      // GetLangTablesForDisplay sorts them itself.
      return _provider.GetStandardLangTables();
    }

    public IEnumerable<ConfigLang> GetLangTablesForDisplay() {
      // Display order is the strings table first, then the standard tables sorted by DisplayName
      // with InternalColumnName breaking ties (two tables both named "French" fall back to their
      // column names), then the list-language detail tables in provider order. The sort is
      // deferred until the result is enumerated.
      return _provider.GetStringsLangTable().ToEnumerable<ConfigLangStrings>()
        .Concat<ConfigLang>(GetLangTables()
          .OrderBy(t => t.DisplayName)
          .ThenBy(t => t.InternalColumnName))
        .Concat(_provider.GetListLangDetailTables());
    }

    public IEnumerable<ConfigListLang> GetListLangTables() => _provider.GetListLangTables();

    #endregion

    #region Formulas
    /// <summary>
    /// Get list of formula names currently in use across config properties and queries.
    /// </summary>
    public List<ConfigFormulaInfo> GetFormulaNames() {
      return _provider.GetConfigFormulas();
    }
    #endregion

    #region Configurator Properties

    /// <summary>
    /// An omitted filter becomes a default ConfigPropertyFilter, so both the provider calls and the
    /// SourceType/DataType tests below always have an object to read.
    /// </summary>
    public List<ConfigPropertySpecBase> GetConfigProperties(ConfigPropertyFilter filter = null) {
      
      if (filter == null) {
        filter = new ConfigPropertyFilter();
      }

      // Specific properties come back first and become the output list; system and context
      // properties are appended to this same list further down.
      var specific = _provider.GetConfigProperties_Specific(filter);
      var related = _provider.GetConfigProperties_Relative(filter);

      // Sources are filled before system and context properties are added, so relative properties
      // resolve only against the provider's specific properties, never against system or context
      // ones.
      foreach (var r in related) {
        r.FillSources(specific);
      }
      // Read once because it controls both the optional system/context additions and the filter on
      // relative properties at the end.
      var sourceType = filter.SourceType;
      // System properties come from the in-class iterator, which also honours filter.DataType;
      // they are sorted by name and placed after the provider's specific properties.
      if (sourceType.HasFlag(ConfigPropertySourceType.System)) {
        specific.AddRange(getSystemProperties(filter).OrderBy(p => p.PropertyName));
      }

      // Context properties come from the provider and are likewise name-sorted before being
      // appended.
      if (sourceType.HasFlag(ConfigPropertySourceType.Context)) {
        specific.AddRange(_provider.GetConfigProperties_Context(filter).OrderBy(p => p.PropertyName));
      }

      // Output order is specific, then system, then context, then relative. Relative properties
      // are all kept when SourceType is All; otherwise one survives only if it has a source of
      // that type, e.g. with SourceType System a relative property backed only by ordinary
      // specific properties is dropped. The Cast lifts the list to the base type so the relative
      // ones can be appended.
      return specific.Cast<ConfigPropertySpecBase>()
        .Concat(
          related.Where(p => sourceType == ConfigPropertySourceType.All || p.HasSourcesOfType(sourceType))
        ).ToList();
    }

    /// <summary>
    /// Returns a single property spec; relative specs come back with their sources filled, specific
    /// ones straight from the provider.
    /// </summary>
    public ConfigPropertySpecBase GetConfigProperty(ConfigPropertySpecBase propertySpec) {
      if(propertySpec == null) { throw new ArgumentNullException("propertySpec"); }

      // Validates the specifier type, text and property type first; an invalid spec throws before
      // any provider read.
      _argHelper.CheckConfigProp(propertySpec);

      ConfigPropertySpecBase result;

      // A relative property is resolved against every specific property, loaded with a default
      // filter so the caller's filtering cannot hide a source; system and context properties are
      // not part of that set.
      if(propertySpec.SpecifierType == ConfigPropertySpecType.Relative) {
        var allSpecificProperties = _provider.GetConfigProperties_Specific(new ConfigPropertyFilter());
        var relativeProperty = _provider.GetConfigProperty_Relative(propertySpec);

        relativeProperty.FillSources(allSpecificProperties);

        result = relativeProperty;
      }
      else { result = _provider.GetConfigProperty_Specific(propertySpec); }

      return result;
    }

    #endregion

    #region Create

    /// <summary>
    /// Convenience overload: same defaults, but the list gets ConfigTableSource.None as its source
    /// and no metadata.
    /// </summary>
    public ConfigList CreateList(string listId
      , ConfigDataType softValueType = ConfigDataType.Text
      , string notes = null
      , string valueColumnName = "Value"
      , string[] detailColumnNames = null
      , ListDependencyBehavior behavior = ListDependencyBehavior.AutoSelect
      , string columnMappings = null) {

      return CreateList(listId, ConfigTableSource.None, softValueType, notes, valueColumnName, detailColumnNames, behavior, columnMappings, null);
    }

    public ConfigList CreateList(string listId, ConfigTableSource listSource
      , ConfigDataType softValueType = ConfigDataType.Text
      , string notes = null
      , string valueColumnName = "Value"
      , string[] detailColumnNames = null
      , ListDependencyBehavior behavior = ListDependencyBehavior.AutoSelect
      , string columnMappings = null
      , ConfigTableMetadata metadata = null) {

      // Checks run in a fixed order, identifier syntax, name conflict (which queries the
      // provider), then source, and nothing is written to the provider until every check in this
      // method has passed.
      _argHelper.CheckTableIdent(ConfigTableType.List, listId);
      _argHelper.CheckTableNameConflict(ConfigTableType.List, listId);
      _argHelper.CheckTableSource(ConfigTableType.List, listSource);

      // Enum.IsDefined is used, so an out-of-range cast such as (ConfigDataType)99 throws here.
      _argHelper.CheckEnumArg(softValueType, "softValueType");

      // The value column name is required even though it defaults to "Value"; passing null or
      // whitespace explicitly throws.
      if(string.IsNullOrWhiteSpace(valueColumnName)) { throw new ArgumentException("valueColumnName must not be NULL nor Empty.", "valueColumnName"); }

      // LongText is the one ConfigDataType refused as a list's value column type.
      if(softValueType == ConfigDataType.LongText) { throw new ArgumentException(String.Format("{0} is an invalid value column type for lists.", ConfigDataType.LongText.ToString())); }

      // The model object is built before any column work because the initial column definitions
      // are taken from it.
      var newList = ConfigList.GetForCreation(this, listId, listSource, softValueType, valueColumnName, behavior, columnMappings, notes);

      newList.UpdateMetadata(metadata);

      // Requested detail columns are appended as Text columns; for example detailColumnNames
      // {"Color","Size"} adds two Text definitions after the initial ones.
      var columnDefs = newList.GetInitialColumnDefs();

      if(detailColumnNames != null) {
        columnDefs.AddRange(detailColumnNames.Select(c => ConfigTableColumnDef.GetForNew(newList, c, ConfigDataType.Text)));
      }

      // Runs after detail columns are added so they too must be new and pass the name checks; the
      // list-specific rule then refuses index columns other than the list value column.
      _argHelper.CheckInitialColumns(columnDefs);
      _argHelper.CheckNewColumnsForTableType(ConfigTableType.List, columnDefs);

      _provider.CreateList(newList, columnDefs);

      // The language table schema is only checked when the provider reports data in the new list;
      // CheckListLangSchema additionally requires detail columns before creating anything.
      if(!_provider.IsDataEmpty(newList)) {
        CheckListLangSchema(newList.GetLangTable());
      }

      return newList;
    }

    /// <summary>
    /// Runtime lists get the same identifier, name and source checks as ordinary lists, but no
    /// value type and no column definitions are validated or sent to the provider.
    /// </summary>
    public RuntimeList CreateRuntimeList(string listId
      , ConfigTableRuntimeSource listSource
      , ListDependencyBehavior behavior = ListDependencyBehavior.AutoSelect
      , string columnMappings = null
      , string notes = null, ConfigTableMetadata metadata = null) {

      _argHelper.CheckTableIdent(ConfigTableType.List, listId);
      _argHelper.CheckTableNameConflict(ConfigTableType.List, listId);
      _argHelper.CheckTableSource(ConfigTableType.List, listSource);

      var newList = RuntimeList.GetForCreationRuntime(this, listId, listSource, behavior, columnMappings, notes);

      newList.UpdateMetadata(metadata);

      // A runtime list is stored with an empty value column name, set before the provider persists
      // it.
      newList.ValueColumnName = string.Empty;

      _provider.CreateListRuntime(newList);

      return newList;
    }

    /// <summary>
    /// Derived lists take their shape from import settings; only the identifier and name checks run
    /// before construction.
    /// </summary>
    public DerivedList CreateDerivedList(string listId, string valueColumnName, ConfigDataType softValueType, ImportSettings settings,
      ConfigTableSourceType sourceType,
      ListDependencyBehavior behavior = ListDependencyBehavior.AutoSelect,
      string columnMappings = null,
      string notes = null, ConfigTableMetadata metadata = null) {

      _argHelper.CheckTableIdent(ConfigTableType.List, listId);
      _argHelper.CheckTableNameConflict(ConfigTableType.List, listId);

      var newDerivedList = new DerivedList(this, listId, valueColumnName, softValueType, settings, sourceType, behavior, columnMappings, notes);
      newDerivedList.UpdateMetadata(metadata);

      // The source is checked after construction because it is the Source the DerivedList built
      // itself from its arguments, not a value the caller passed in.
      _argHelper.CheckTableSource(ConfigTableType.List, newDerivedList.Source);

      // Unlike CreateList, these initial column definitions are not run through
      // CheckInitialColumns or the list column rules before the provider creates them.
      var columnDefs = newDerivedList.GetInitialColumnDefs();
      _provider.CreateListDerived(newDerivedList, columnDefs);

      return newDerivedList;
    }

    /// <summary>
    /// Metadata is passed into GetForCreation here rather than applied afterwards with
    /// UpdateMetadata as the list and query creators do.
    /// </summary>
    public ConfigLookup CreateLookup(string lookupId, ConfigTableSource lookupSource,
      ConfigTableMetadata metadata,
      ConfigLookupComparison comparisonOperator, IList<ConfigTableColumnDef> initialColumns,
      string notes = null) {

      _argHelper.CheckTableIdent(ConfigTableType.Lookup, lookupId);
      _argHelper.CheckTableNameConflict(ConfigTableType.Lookup, lookupId);
      _argHelper.CheckTableSource(ConfigTableType.Lookup, lookupSource);

      _argHelper.CheckEnumArg(comparisonOperator, "comparisonOperator");

      // The caller's columns must be non-empty and all new, and the lookup rule below requires at
      // least one of them to be an index column, e.g. a set with only non-index columns throws
      // InvalidOperationException.
      _argHelper.CheckInitialColumns(initialColumns);
      _argHelper.CheckNewColumnsForTableType(ConfigTableType.Lookup, initialColumns);

      var newLookup = ConfigLookup.GetForCreation(this, lookupId, lookupSource, metadata, comparisonOperator, notes);

      _provider.CreateLookup(newLookup, initialColumns);

      return newLookup;
    }

    /// <summary>
    /// Queries get identifier, name and source checks only; the column mappings string is stored as
    /// given.
    /// </summary>
    public ConfigQuery CreateQuery(string queryId
      , ConfigQueryFormulaSource querySource
      , string columnMappings
      , string notes = null, ConfigTableMetadata metadata = null) {

      _argHelper.CheckTableIdent(ConfigTableType.Query, queryId);
      _argHelper.CheckTableNameConflict(ConfigTableType.Query, queryId);
      _argHelper.CheckTableSource(ConfigTableType.Query, querySource);

      var newQuery = ConfigQuery.GetForCreation(this, queryId, querySource, columnMappings, notes);

      newQuery.UpdateMetadata(metadata);


      _provider.CreateQuery(newQuery);

      return newQuery;
    }

    /// <summary>
    /// The target option id and column info are passed on as given; only the query id and source
    /// are checked.
    /// </summary>
    public ConfigOptionQuery CreateOptionQuery(string queryId, string targetOptionId, ConfigOptionQuerySource querySource, string columnInfo, string notes = null) {

      _argHelper.CheckTableIdent(ConfigTableType.OptionQuery, queryId);
      _argHelper.CheckTableNameConflict(ConfigTableType.OptionQuery, queryId);
      _argHelper.CheckTableSource(ConfigTableType.OptionQuery, querySource);

      var newOptionQuery = ConfigOptionQuery.GetForCreation(this, queryId, targetOptionId, querySource, columnInfo, notes);

      _provider.CreateOptionQuery(newOptionQuery);

      return newOptionQuery;
    }

    public ConfigInboundPropQuery CreateInboundPropQuery(string queryId, ConfigInboundPropQuerySource querySource, string columnInfo = null, string notes = null) {
      _argHelper.CheckTableIdent(ConfigTableType.InboundPropQuery, queryId);
      _argHelper.CheckTableNameConflict(ConfigTableType.InboundPropQuery, queryId);
      _argHelper.CheckTableSource(ConfigTableType.InboundPropQuery, querySource);

      // The sequence number is read from the provider before the query object is built and is
      // stored in it at creation.
      var nextSeqNo = _provider.GetNextInboundPropQuerySeqNo();

      var newInboundPropQuery = ConfigInboundPropQuery.GetForCreation(this, queryId, nextSeqNo, querySource, columnInfo, notes);

      _provider.CreateInboundPropQuery(newInboundPropQuery);

      return newInboundPropQuery;
    }

    public ConfigExtQuery CreateExtQuery(string queryId, ConfigExtQuerySource querySource, string columnInfo, string notes = null) {

      _argHelper.CheckTableIdent(ConfigTableType.ExtensionQuery, queryId);
      _argHelper.CheckTableNameConflict(ConfigTableType.ExtensionQuery, queryId);
      _argHelper.CheckTableSource(ConfigTableType.ExtensionQuery, querySource);

      var newExtQuery = ConfigExtQuery.GetForCreation(this, queryId, querySource, columnInfo, notes);

      _provider.CreateExtQuery(newExtQuery);

      return newExtQuery;
    }


    /// <summary>
    /// The source table is validated by its own id, the new id by the source's table type, and the
    /// new id must not match an existing table of that type. A null result becomes a plain
    /// Exception whose message reads like CopyTable(List,"Colors","Colors2",True) returned NULL.
    /// </summary>
    internal ConfigTableBase CopyTable(ConfigTableBase sourceTable, string newId, bool copyData) {
      _argHelper.CheckTableIdent(sourceTable);
      _argHelper.CheckTableIdent(sourceTable.TableType, newId);
      _argHelper.CheckTableNameConflict(sourceTable.TableType, newId);

      var newFlatTable = _provider.CopyTable(sourceTable, newId, copyData);

      if(newFlatTable == null) {
        throw new Exception(string.Format("CopyTable({0},\"{1}\",\"{2}\",{3}) returned NULL.", sourceTable.TableType.ToString(), sourceTable.Id, newId, copyData));
      }

      return newFlatTable;
    }

    /// <summary>
    /// Same checks and null-to-exception conversion as CopyTable, routed to the provider's
    /// runtime-list copy, which takes no copyData flag.
    /// </summary>
    internal RuntimeList CopyRuntimeList(RuntimeList sourceTable, string newId) {
      _argHelper.CheckTableIdent(sourceTable);
      _argHelper.CheckTableIdent(sourceTable.TableType, newId);
      _argHelper.CheckTableNameConflict(sourceTable.TableType, newId);

      var newRuntimeList = _provider.CopyRuntimeList(sourceTable, newId);

      if(newRuntimeList == null) {
        throw new Exception(string.Format("CopyRuntimeList({0},\"{1}\",\"{2}\") returned NULL.", sourceTable.TableType.ToString(), sourceTable.Id, newId));
      }

      return newRuntimeList;
    }

    /// <summary>
    /// Same pattern again for derived lists, using the provider's derived-list copy.
    /// </summary>
    internal DerivedList CopyDerivedList(DerivedList sourceTable, string newId) {
      _argHelper.CheckTableIdent(sourceTable);
      _argHelper.CheckTableIdent(sourceTable.TableType, newId);
      _argHelper.CheckTableNameConflict(sourceTable.TableType, newId);

      var newDerivedList = _provider.CopyDerivedList(sourceTable, newId);

      if(newDerivedList == null) {
        throw new Exception(string.Format("CopyDerivedList({0},\"{1}\",\"{2}\") returned NULL.", sourceTable.TableType.ToString(), sourceTable.Id, newId));
      }

      return newDerivedList;
    }

    #endregion


    #region ColumnDefs

    /// <summary>
    /// Builds the column definitions for a designable table and runs the caller's decorator on
    /// each. Definitions for stored tables come from the provider and are overlaid with table
    /// metadata; language tables supply their own initial definitions.
    /// </summary>
    internal List<ConfigTableColumnDef> GetColumnDefs(DesignableTableBase table, Action<ConfigTableColumnDef> postDecorateColumnDef) {
      _argHelper.CheckTableIdent(table);

      List<ConfigTableColumnDef> columnDefs = null;

      // At most one of these casts succeeds, which picks between the provider path and the
      // language-table path.
      ConfigTableBase configTable = table as ConfigTableBase;
      ConfigLang configLangTable = table as ConfigLang;
      if(configTable != null) {
        columnDefs = _provider.GetColumnDefs(configTable);

        //adjust visibility, etc. if table metadata exists
        if(configTable.Metadata != null) {
          foreach(var columnDef in columnDefs) {
            // Column metadata is looked up by the column's current name; columns without an entry
            // keep the values the provider returned.
            var colMetadata = configTable.Metadata.GetColumnMetadata(columnDef.Name);

            if(colMetadata != null) {
              columnDef.IsVisual = colMetadata.IsVisualColumn;
              columnDef.IsHidden = colMetadata.IsHiddenColumn;
              columnDef.Width = colMetadata.ColumnWidth;

              //we modified the columnDef from its "saved" version, but since this was not done by the user
              //we need to force it back to a non-edited state.
              columnDef.SetCurrent();
            }
          }
        }
      } else if(configLangTable != null) {
        // Language tables are not read from the provider and get no metadata overlay; their
        // definitions come from the table object itself.
        columnDefs = configLangTable.GetInitialColumnDefs().ToList();
      }

      
      // The decorator runs after the metadata overlay and its SetCurrent, so it sees the adjusted
      // visibility and width values.
      foreach (ConfigTableColumnDef c in columnDefs) {
        postDecorateColumnDef(c);
      }

      return columnDefs;
    }

    /// <summary>
    /// Validates one column change against the table's permissions, writes it through the provider,
    /// then marks the definition current. If the provider throws, SetCurrent is skipped and the
    /// definition keeps its pending changes.
    /// </summary>
    internal void UpdateColumn(ConfigTableBase table, ConfigTableColumnDef updatedColumnDef) {
      _argHelper.CheckTableIdent(table);

      if(updatedColumnDef == null) { throw new ArgumentNullException("updatedColumnDef"); }

      _argHelper.CheckColumnUpdate(table, updatedColumnDef);

      _provider.UpdateColumn(table, updatedColumnDef);

      updatedColumnDef.SetCurrent();
    }

    /// <summary>
    /// Applies a batch of column changes. Every definition is validated before the provider is
    /// called, so one invalid change stops the whole batch before anything is written.
    /// </summary>
    internal void UpdateSchema(ConfigTableBase table, List<ConfigTableColumnDef> newColumnDefs) {
      _argHelper.CheckTableIdent(table);

      if(newColumnDefs == null) { throw new ArgumentNullException("newColumnDefs"); }

      // An empty batch returns without validation or a provider call.
      if(newColumnDefs.Count == 0) { return; }

      //will throw for error conditions
      foreach(var columnDef in newColumnDefs) { _argHelper.CheckColumnUpdate(table, columnDef); }

      // For a lookup the batch itself must contain an index column, because this rule looks only
      // at the definitions passed in.
      _argHelper.CheckNewColumnsForTableType(table.TableType, newColumnDefs);

      // Which path runs is decided by the provider's SeparateColumnDeletions flag.
      if(_provider.SeparateColumnDeletions) {
        //Some providers need to complete work for deleted columns before processing new columns
        // this simplifies the logic in the UpdateSchema method of such providers.
        var deleting = new List<ConfigTableColumnDef>();
        var nonDeleting = new List<ConfigTableColumnDef>();

        foreach(var columnDef in newColumnDefs) {
          if(columnDef.IsMarkedForDeletion) { deleting.Add(columnDef); } else { nonDeleting.Add(columnDef); }
        }

        // Deletions go to the provider directly, so their errors surface unwrapped, while the
        // remaining changes go through invokeUpdateSchema and are wrapped.
        if(deleting.Count > 0) { _provider.UpdateSchema(table, deleting); }
        if(nonDeleting.Count > 0) { invokeUpdateSchema(table, nonDeleting); }
      }
      else {
        //typical execution path
        invokeUpdateSchema(table, newColumnDefs);
      }

      // Definitions are marked current only after every provider call in this method has returned;
      // any exception leaves them all in their edited state.
      foreach(var columnDef in newColumnDefs) { columnDef.SetCurrent(); }
    }

    /// <summary>
    /// Wraps any provider failure in an ApplicationException whose message points at data type
    /// conversion, keeping the original as the inner exception.
    /// </summary>
    private void invokeUpdateSchema(ConfigTableBase table, List<ConfigTableColumnDef> columnDefs) {
      try {
        _provider.UpdateSchema(table, columnDefs);
      }
      catch(Exception ex) {
        throw new ApplicationException("Could not update table schema. If you are changing data types please verify the existing values can be converted to the new type.\r\n\r\nView inner exception for more information.", ex);
      }
    }

    #endregion

    #region Data

    /// <summary>
    /// Before reading rows, ensures the language schema exists for a plain list that already has
    /// data, or for a list-language table passed in directly; derived lists skip the language
    /// check.
    /// </summary>
    internal DataTable GetData(DesignableTableBase table, IEnumerable<TableViewFilter> filters = null) {
      _argHelper.CheckTableIdent(table);
      var list = table as ConfigList;
      if(list != null) {
        // An empty list is not checked here, so reading an empty list never creates a language
        // table.
        if(!(list is DerivedList) && !list.IsDataEmpty()) {
          CheckListLangSchema(list.GetLangTable());
        }
      } else {
        var langList = table as ConfigListLang;

        if(langList != null) {
          CheckListLangSchema(langList);
        }
      }

      // Filters are passed through as given, including null.
      var data = _provider.GetData(table, filters);

      return data;
    }

    /// <summary>
    /// Rejects null data and read-only tables before any language schema work or provider write.
    /// </summary>
    internal void SaveData(DesignableTableBase table, DataTable data) {
      _argHelper.CheckTableIdent(table);

      if(data == null) { throw new ArgumentNullException("data"); }

      if(table.IsReadOnly) { throw new ArgumentException("table is read only and cannot be updated."); }

      var list = table as ConfigList;
      if(list != null) {
        // Unlike GetData, no emptiness test runs here, so saving into a non-derived list always
        // gets a language schema check first.
        if(!(list is DerivedList)) {
          CheckListLangSchema(list.GetLangTable());
        }
      } else {
        var langList = table as ConfigListLang;

        if(langList != null) {
          CheckListLangSchema(langList);
        }
      }


      _provider.SaveData(table, data);
    }

    /// <summary>
    /// No identifier or read-only check runs before the provider clears the table.
    /// </summary>
    internal void ClearData(DesignableTableBase configTableBase) {
      _provider.ClearData(configTableBase);
    }

    #endregion

    #region Rename

    /// <summary>
    /// Validates the new id against the table's own type; the existing table object is not checked,
    /// unlike the other rename methods below.
    /// </summary>
    internal void Rename(ConfigTableBase table, string newTableId) {
      _argHelper.CheckTableIdent(table.TableType, newTableId);
      NameValidator.ValidateTableName(newTableId);

      _provider.Rename(table, newTableId);
    }

    /// <summary>
    /// Runtime lists share the formula-backed rename path with queries.
    /// </summary>
    internal void RenameRuntimeList(ConfigTableBase table, string newTableId) {
      _argHelper.CheckTableIdent(table);
      NameValidator.ValidateTableName(newTableId);

      _provider.RenameFormulaBackedTable(table, newTableId);
    }

    internal void RenameDerivedList(ConfigTableBase table, string newTableId) {
      _argHelper.CheckTableIdent(table);
      NameValidator.ValidateTableName(newTableId);

      _provider.RenameDerivedList(table, newTableId);
    }

    internal void RenameQuery(ConfigQuery query, string newQueryId) {
      _argHelper.CheckTableIdent(query);
      NameValidator.ValidateTableName(newQueryId);

      _provider.RenameFormulaBackedTable(query, newQueryId);
    }

    /// <summary>
    /// Passes straight to the provider with no name validation.
    /// </summary>
    internal void RenameListLang(ConfigListLang listLang, string newTableName) {
      _provider.RenameListLangTable(listLang, newTableName);
    }

    #endregion

    #region Delete

    /// <summary>
    /// Deletes by runtime type and reports success as a bool. A null table reaches Delete, whose
    /// identifier check throws, so it returns false.
    /// </summary>
    public bool TryDelete(ConfigTableBase table, DeleteTableAction action = DeleteTableAction.All) {
      try {
        // RuntimeList and DerivedList are tested before the general ConfigQuery and fallback
        // cases, each routed to its dedicated provider delete.
        if(table is RuntimeList) { this.DeleteRuntimeList((RuntimeList)table, action); }
        else if(table is DerivedList) { this.DeleteDerivedList((DerivedList)table, action); }
        else if(table is ConfigQuery) { this.DeleteQuery(table, action); }
        else { this.Delete(table, action); }

        return true;
      }
      catch(Exception) {
        return false;
      }
    }


    /// <summary>
    /// The general delete path for tables without a specialised route.
    /// </summary>
    internal void Delete(ConfigTableBase table, DeleteTableAction action = DeleteTableAction.All) {
      _argHelper.CheckTableIdent(table);
      _provider.Delete(table, action);
    }

    /// <summary>
    /// Runtime lists and queries both end in the provider's formula-backed delete.
    /// </summary>
    internal void DeleteRuntimeList(ConfigTableBase table, DeleteTableAction action = DeleteTableAction.All) {
      _argHelper.CheckTableIdent(table);
      _provider.DeleteFormulaBackedTable(table, action);
    }

    /// <summary>
    /// Derived lists have their own provider delete method.
    /// </summary>
    internal void DeleteDerivedList(DerivedList table, DeleteTableAction action = DeleteTableAction.All) {
      _argHelper.CheckTableIdent(table);
      _provider.DeleteDerivedList(table, action);
    }
    internal void DeleteQuery(ConfigTableBase table, DeleteTableAction action = DeleteTableAction.All) {
      _argHelper.CheckTableIdent(table);
      _provider.DeleteFormulaBackedTable(table, action);
    }
    internal void DeleteOptionQuery(ConfigOptionQuery table, DeleteTableAction action = DeleteTableAction.All) {
      _argHelper.CheckTableIdent(table);
    }
    #endregion


    #region Source

    /// <summary>
    /// Source updates here pass straight to the provider without ArgHelper's source rules, unlike
    /// SetTableSource.
    /// </summary>
    internal void UpdateRuntimeListSource(ConfigTableRuntimeSource source) {
      _provider.UpdateRuntimeListSource(source);
    }

    internal void UpdateQuerySource(ConfigQueryFormulaSource source) {
      _provider.UpdateQuerySource(source);
    }

    public void UpdateOptionQuerySource(ConfigOptionQuerySource source) {
      _provider.UpdateOptionQuerySource(source);
    }

    public void UpdateInboundPropQuerySource(ConfigInboundPropQuerySource source) {
      _provider.UpdateInboundPropQuerySource(source);
    }

    public void UpdateExtensionQuerySource(ConfigExtQuerySource source) {
      _provider.UpdateExtQuerySource(source);
    }

    #endregion


    #region List-Specific

    #region ValueType

    internal void SetListValueType(ConfigList list, ConfigDataType newValueType) {
      _argHelper.CheckTableIdent(list);

      // The TableType check is done on the reported type, so any ConfigList instance whose
      // TableType is not List is refused.
      if(list.TableType != ConfigTableType.List) { throw new InvalidOperationException(string.Format("Invalid tableType: {0}.  This method is only valid for List tables.", list.TableType.ToString())); }

      // Enum.IsDefined rejects out-of-range values before the provider is asked to change the
      // type.
      _argHelper.CheckEnumArg(newValueType, "newValueType");

      _provider.SetListValueType(list, newValueType);

      //do not modify ColumnDef in ConfigList instance - it must stay synchronized with the value in the database.
    }

    /// <summary>
    /// Same List-only guard; the new name must be non-blank but is not run through NameValidator
    /// here.
    /// </summary>
    internal void RenameListValueColumn(ConfigList list, string newValueColumnName) {
      _argHelper.CheckTableIdent(list);

      if(list.TableType != ConfigTableType.List) { throw new InvalidOperationException(string.Format("Invalid tableType: {0}.  This method is only valid for List tables.", list.TableType.ToString())); }

      if(string.IsNullOrWhiteSpace(newValueColumnName)) { throw new ArgumentException("newValueColumnName must not be NULL nor Empty.", "newValueColumnName"); }

      _provider.RenameListValueColumn(list, newValueColumnName);

      //do not modify ColumnNames in ConfigList instance - it must stay synchronized with the value in the database.
    }

    #endregion


    #region Dependency

    /// <summary>
    /// Refused for anything whose TableType is not List; the provider computes the details.
    /// </summary>
    internal ListDependencyDetails GetListDependencyDetails(ConfigList list) {
      _argHelper.CheckTableIdent(list);

      if(list.TableType != ConfigTableType.List) { throw new InvalidOperationException(string.Format("Invalid tableType: {0}.  This method is only valid for List tables.", list.TableType.ToString())); }

      return _provider.GetListDependencyDetails(list);
    }

    /// <summary>
    /// The dependency target must be non-null and pass CheckConfigProp; the details and behavior
    /// are passed on as given.
    /// </summary>
    internal void SetListDependency(ConfigList list, ConfigPropertySpecBase newDependsOn, ListDependencyDetails newDepDetails = null, ListDependencyBehavior behavior = ListDependencyBehavior.AutoSelect) {
      _argHelper.CheckTableIdent(list);

      if(list.TableType != ConfigTableType.List) { throw new InvalidOperationException(string.Format("Invalid tableType: {0}.  This method is only valid for List tables.", list.TableType.ToString())); }

      _argHelper.CheckListDependency(newDependsOn);

      _provider.SetListDependency(list, newDependsOn, newDepDetails, behavior);
    }

    /// <summary>
    /// Only the table identity and type are checked; the value changes go to the provider
    /// unvalidated.
    /// </summary>
    internal void UpdateListDependencyValues(ConfigList list, IEnumerable<Pair<string>> listValueChanges) {
      _argHelper.CheckTableIdent(list);

      if(list.TableType != ConfigTableType.List) { throw new InvalidOperationException(string.Format("Invalid tableType: {0}.  This method is only valid for List tables.", list.TableType.ToString())); }

      _provider.UpdateListDependencyValues(list, listValueChanges);
    }

    #endregion

    #endregion list-specific


    #region Common Settable Properties

    /// <summary>
    /// The new source must satisfy the same refresh-type rule as at creation, checked against this
    /// table's type.
    /// </summary>
    internal void SetTableSource(ConfigTableBase table, ConfigTableSource newSource) {
      _argHelper.CheckTableIdent(table);
      _argHelper.CheckTableSource(table.TableType, newSource);

      _provider.SetTableSource(table, newSource);
    }

    /// <summary>
    /// Notes are passed as given; null is not rejected here.
    /// </summary>
    internal void SetTableNotes(ConfigTableBase table, string newNotes) {
      _argHelper.CheckTableIdent(table);

      _provider.SetTableNotes(table, newNotes);
    }

    /// <summary>
    /// The behavior value is not run through CheckEnumArg before reaching the provider.
    /// </summary>
    internal void SetListBehavior(ConfigList list, ListDependencyBehavior behavior) {
      _argHelper.CheckTableIdent(list);

      _provider.SetListBehavior(list, behavior);
    }

    /// <summary>
    /// Each SetColumnMappings overload checks only the table identity and hands the mappings
    /// string, null included, to the matching provider overload.
    /// </summary>
    internal void SetColumnMappings(ConfigList list, string columnMappings) {
      _argHelper.CheckTableIdent(list);

      _provider.SetColumnMappings(list, columnMappings);
    }

    internal void SetColumnMappings(ConfigQuery query, string columnMappings) {
      _argHelper.CheckTableIdent(query);

      _provider.SetColumnMappings(query, columnMappings);
    }

    internal void SetColumnMappings(ConfigExtQuery extQuery, string columnMappings) {
      _argHelper.CheckTableIdent(extQuery);

      _provider.SetColumnMappings(extQuery, columnMappings);
    }

    internal void SetColumnMappings(ConfigOptionQuery optQuery, string columnMappings) {
      _argHelper.CheckTableIdent(optQuery);

      _provider.SetColumnMappings(optQuery, columnMappings);
    }

    internal void SetColumnMappings(ConfigInboundPropQuery inboundPropQuery, string columnMappings) {
      _argHelper.CheckTableIdent(inboundPropQuery);

      _provider.SetColumnMappings(inboundPropQuery, columnMappings);
    }

    #region LookupSpecific

    /// <summary>
    /// Lookup-only, with the new operator checked by Enum.IsDefined before the provider call.
    /// </summary>
    internal void SetLookupComparisonOperator(ConfigLookup lookup, ConfigLookupComparison newComparisonOperator) {
      _argHelper.CheckTableIdent(lookup);

      if(lookup.TableType != ConfigTableType.Lookup) { throw new InvalidOperationException(string.Format("Invalid tableType: {0}.  This method is only valid for Lookup tables.", lookup.TableType.ToString())); }

      _argHelper.CheckEnumArg(newComparisonOperator, "newComparisonOperator");

      _provider.SetLookupComparisonOperator(lookup, newComparisonOperator);
    }

    #endregion LookupSpecific

    #region Metadata

    /// <summary>
    /// Metadata is stored as XML text; the model object is serialised here rather than by the
    /// provider.
    /// </summary>
    internal void SetMetadata(ConfigTableBase table, ConfigTableMetadata newMetadata) {
      _argHelper.CheckTableIdent(table);

      // Null metadata becomes null XML, which is what the provider receives in that case.
      string metadataXml = newMetadata == null ? null : newMetadata.ToXml();

      _argHelper.CheckMetadata(metadataXml);

      _provider.SetTableMetadata(table, metadataXml);
    }

    #endregion


    #endregion

    #region Languages

    public List<LanguageInfo> LoadLanguages(bool enabledOnly = false, bool onlyUseActive = false) {
      // Either flag limits the result to enabled languages, e.g. enabledOnly false with
      // onlyUseActive true still drops disabled ones; the list is always sorted by LangId.
      return _provider.LoadLanguages()
        .Where(l => !(enabledOnly || onlyUseActive) || l.IsEnabled)
        .OrderBy(l => l.LangId)
        .ToList();
    }

    /// <summary>
    /// Insert, update and delete of languages pass straight to the provider with no validation
    /// here.
    /// </summary>
    public void InsertLanguages(IEnumerable<LanguageInfo> languages) {
      _provider.InsertLanguages(languages);
    }

    public void UpdateLanguages(IEnumerable<LanguageInfo> languages) {
      _provider.UpdateLanguages(languages);
    }

    public void DeleteLanguages(IEnumerable<LanguageInfo> languages) {
      _provider.DeleteLanguages(languages);
    }

    #endregion


    #region ListLang_Supporting
    /// <summary>
    /// The list-language support methods below are thin pass-throughs; callers decide when schemas
    /// and views are created or removed.
    /// </summary>
    public bool ListLangTableExists(ConfigListLang listLang) {
      return _provider.ListLangTableExists(listLang);
    }

    public bool ListLangDataExists(ConfigListLang listLang) {
      return _provider.ListLangDataExists(listLang);
    }

    public void CreateListLangSchema(ConfigListLang configListLang) {
      _provider.CreateListLangSchema(configListLang);
    }

    public void CreateListLangView(ConfigListLang configListLang) {
      _provider.CreateListLangView(configListLang);
    }

    public void DeleteListLangView(ConfigListLang configListLang) {
      _provider.DeleteListLangView(configListLang);
    }

    public void DeleteListLangSchema(ConfigListLang configListLang) {
      _provider.DeleteListLangSchema(configListLang);
    }

    /// <summary>
    /// Removes the localisation rows by clearing the language table's data; its schema is left in
    /// place.
    /// </summary>
    public void DeleteListLocalizations(ConfigListLang listLangTable) {
      _provider.ClearData(listLangTable);
    }

    #endregion

    #region System Configurator Properties

    /// <summary>
    /// Should always contain the following system properties:
    ///    UserID
    ///    UserCulture
    ///    UserLanguage
    ///    SeriesID
    ///    SeriesDesc
    ///    ModelID
    ///    ModelDesc
    ///    Nomenclature
    ///    HeaderType
    ///    HeaderID
    ///    ConfigNo
    ///    NewConfigNo
    ///    NestedConfigNo
    ///    PortalUserID
    ///    PortalCompanyID
    ///    HostSystem
    ///    OrgName
    ///    PublishSetID
    ///    PublishSetGUID
    ///    PublishSetName
    ///    TotalPrice
    ///    ConfigCreatedOn
    ///    ConfigModifiedOn
    ///    ConfigUpdatedOn
    ///    ConfigEffectiveOn
    ///    ConfigRevision
    ///    DocumentRevision
    ///    HasErrors
    ///    RenlerioUrl
    ///    HostSystemUrl
    ///    LoadComplete
    ///    ConfigPriceListID
    ///    IsDraft
    ///    IsChildConfig
    ///    IsUserInteractive
    ///    EnvironmentName
    ///    ParentCategoryID
    ///    ParentOptionID
    ///    ModelVariantID
    ///    ModelVariantDesc
    ///    IsBaseModel
    ///    ConfigDepth
    ///    AutoConfigHeaderType
    ///    Currency
    ///    LockState
    ///    ForwardState
    /// </summary>
    /// <returns>A list of system Configurator Property objects.</returns>
    private static IEnumerable<ConfigPropertySpecSpecific> getSystemProperties(ConfigPropertyFilter filter) {
      // This is a lazy iterator, so nothing is produced until enumerated. seqNo increases only
      // when a property is yielded, giving contiguous numbers within the filtered set: with only
      // Text allowed UserID gets 0 and UserCulture 1, with all types allowed TotalPrice gets 0 and
      // UserID 1.
      int seqNo = 0;

      // Each property is gated by one DataType flag; YesNo properties follow the Boolean flag.
      bool allowN = filter.DataType.HasFlag(ConfigPropertyDataType.Number);
      bool allowT = filter.DataType.HasFlag(ConfigPropertyDataType.Text);
      bool allowB = filter.DataType.HasFlag(ConfigPropertyDataType.Boolean);

      // The caller re-sorts by PropertyName, so this yield order affects only the sequence
      // numbers, not the position in GetConfigProperties output.
      if (allowN) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Number, "TotalPrice", seqNo++);
      }

      if(allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "UserID", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "UserCulture", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "UserLanguage", seqNo++);
      }
      if(allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "SeriesID", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "SeriesDesc", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "ModelID", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "ModelDesc", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "Nomenclature", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "HeaderType", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "HeaderID", seqNo++);
      }
      if (allowN) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Number, "ConfigNo", seqNo++);
      }
      if (allowN) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Number, "NewConfigNo", seqNo++);
      }
      if(allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "NestedConfigNo", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "PortalUserID", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "PortalCompanyID", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "HostSystem", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "OrgName", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "PublishSetID", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "PublishSetGUID", seqNo++);
      }
      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "PublishSetName", seqNo++);
      }
      if (allowN) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Number, "ConfigCreatedOn", seqNo++);
      }
      if (allowN) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Number, "ConfigModifiedOn", seqNo++);
      }

      if(allowN) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Number, "ConfigUpdatedOn", seqNo++);
      }

      if (allowN) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Number, "ConfigEffectiveOn", seqNo++);
      }

      if (allowN) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Number, "ConfigRevision", seqNo++);
      }

      if (allowN) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Number, "DocumentRevision", seqNo++);
      }

      if (allowB) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.YesNo, "HasErrors", seqNo++);
      }

      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "RenlerioUrl", seqNo++);
      }

      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "HostSystemUrl", seqNo++);
      }

      if (allowB) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.YesNo, "LoadComplete", seqNo++);
      }

      if (allowN) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Number, "ConfigPriceListID", seqNo++);
      }

      if (allowB) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.YesNo, "IsDraft", seqNo++);
      }

      if (allowB) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.YesNo, "IsChildConfig", seqNo++);
      }


      if (allowB) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.YesNo, "IsUserInteractive", seqNo++);
      }

      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "EnvironmentName", seqNo++);
      }

      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "ParentCategoryID", seqNo++);
      }

      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "ParentOptionID", seqNo++);
      }

      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "ModelVariantID", seqNo++);
      }

      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "ModelVariantDesc", seqNo++);
      }

      if (allowB) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.YesNo, "IsBaseModel", seqNo++);
      }

      if (allowN) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Number, "ConfigDepth", seqNo++);
      }

      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "AutoConfigHeaderType", seqNo++);
      }

      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "Currency", seqNo++);
      }

      if (allowN) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Number, "LockState", seqNo++);
      }

      if (allowT) {
        yield return ConfigPropertySpecSpecific.GetSystemProperty(ConfigDataType.Text, "ForwardState", seqNo++);
      }
      // end of system properties
    }
    #endregion

    #region Catalog methods /////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Only the derived list's identity is checked; the column definitions go to the provider as
    /// given.
    /// </summary>
    internal void UpdateListViewSource (DerivedList derivedList, List<ConfigTableColumnDef> initialColumns) {
      _argHelper.CheckTableIdent(derivedList);

      _provider.UpdateListViewSource (derivedList, initialColumns);
    }

    /// <summary>
    /// Create lang table and columns only if needed
    /// </summary>
    internal void CheckListLangSchema(ConfigListLang listLang) {
      // Creates the language schema only when a language table object exists, has no schema yet,
      // and its base list has detail columns; a list with just its value column never gets one
      // here.
      if(listLang != null && !listLang.HasSchema() && listLang.BaseList.HasDetailColumns()) {
        listLang.CreateSchema();
      }
    }

    #endregion

    #region Maintenance

    /// <summary>
    /// Pass-through with no argument checks.
    /// </summary>
    public void CleanUp(DesignableTableBase table) {
      _provider.CleanUp(table);
    }

    #endregion

    #region ConfigKeyReader

    /// <summary>
    /// The key reader methods return the provider's lists unchanged.
    /// </summary>
    public List<SeriesKeyInfo> GetSeriesKeys() {
      return _provider.GetSeriesKeys();
    }

    public List<ModelKeyInfo> GetModelKeys() {
      return _provider.GetModelKeys();
    }

    public List<CategoryKeyInfo> GetCategoryKeys() {
      return _provider.GetCategoryKeys();
    }

    public List<OptionKeyInfo> GetOptionKeys() {
      return _provider.GetOptionKeys();
    }

    public List<PropertyKeyInfo> GetPropertyKeys() {
      return _provider.GetPropertyKeys();
    }

    /// <summary>
    /// Also used by CreateList to decide whether a language schema check is needed.
    /// </summary>
    public bool IsDataEmpty(ConfigList configList) {
      return _provider.IsDataEmpty(configList);
    }

    #endregion

    #region CategoryPropertyReader

    /// <summary>
    /// A null or blank string from the provider means no assign level and yields null.
    /// </summary>
    public Renlerio.MPC.Common.StateManagement.PropertyAssignLevel? GetCatPropAssignLevel (string catId, string propId) {
      var assignLevelString = _provider.GetCatPropAssignLevel (catId, propId);
      // Only the first character is used: the char is converted to the enum value with the same
      // numeric code, and any later characters are ignored.
      return string.IsNullOrWhiteSpace (assignLevelString) ? null : (PropertyAssignLevel?)assignLevelString[0];
    }

    /// <summary>
    /// The filter string is passed to the provider unvalidated.
    /// </summary>
    public List<CategoryPropertyInfo> GetCatPropAssignLevels (string filterAssignLevel) {
      return _provider.GetCatPropAssignLevels (filterAssignLevel);
    }

    #endregion

    #region ArgHelper

    /// <summary>
    /// Groups the argument rules used by the adapter; each public check throws on failure and
    /// returns nothing on success.
    /// </summary>
    private sealed class ArgHelper {
      /// <summary>
      /// Back-reference used to look up existing tables and reach the provider's reserved-name
      /// check.
      /// </summary>
      private readonly ConfigTableAdapter _tableAdapter;
      public ArgHelper(ConfigTableAdapter tableAdapter) { _tableAdapter = tableAdapter; }

      /// <summary>
      /// Checks one column change: type rules and name rules first, then the permission matching
      /// the kind of change.
      /// </summary>
      public void CheckColumnUpdate(ConfigTableBase table, ConfigTableColumnDef updatedColumnDef) {
        //will throw if invalid.
        checkColumnDefForTableType(table.TableType, updatedColumnDef);

        checkForbiddenColumnName(updatedColumnDef);

        // Removing an existing column needs UserDelete. A column that is both new and marked for
        // deletion skips this branch and is checked as a create below.
        if(updatedColumnDef.IsMarkedForDeletion && !updatedColumnDef.IsNew) {
          if(!updatedColumnDef.InternalPermissions.HasFlag(ColumnPermissionsAllowed.UserDelete)) {
            throw new InvalidOperationException(
              string.Format("Delete not allowed for {0} column \"{1}\" in {2} \"{3}\".",
                updatedColumnDef.InitialDataType.ToString(), updatedColumnDef.InitialName,
                table.TableType.ToString(), table.Id));
          }
        } else if(updatedColumnDef.IsNew) {
          // New columns need UserCreate; the message uses the current Name since a new column has
          // no meaningful initial one.
          if(!updatedColumnDef.InternalPermissions.HasFlag(ColumnPermissionsAllowed.UserCreate)) {
            throw new InvalidOperationException(
              string.Format("Create not allowed for {0} column \"{1}\" in {2} \"{3}\".",
                updatedColumnDef.InitialDataType.ToString(), updatedColumnDef.Name,
                table.TableType.ToString(), table.Id));
          }
        } else { //update existing
          // Rename and type change are checked independently, so a column both renamed and retyped
          // needs both permissions.
          if(updatedColumnDef.IsRenamed && !updatedColumnDef.InternalPermissions.HasFlag(ColumnPermissionsAllowed.UserRename)) {
            throw new InvalidOperationException(
              string.Format("Rename not allowed for {0} column \"{1}\" in {2} \"{3}\".",
                updatedColumnDef.InitialDataType.ToString(), updatedColumnDef.InitialName,
                table.TableType.ToString(), table.Id));
          }

          if(updatedColumnDef.IsTypeChanged && !updatedColumnDef.InternalPermissions.HasFlag(ColumnPermissionsAllowed.UserTypeChange)) {
            throw new InvalidOperationException(
              string.Format("Data type change not allowed for {0} column \"{1}\" in {2} \"{3}\".",
                updatedColumnDef.InitialDataType.ToString(), updatedColumnDef.InitialName,
                table.TableType.ToString(), table.Id));
          }
        }
      }

      /// <summary>
      /// Looks the id up through the adapter's own getters, so list and lookup checks also run
      /// FlagMissingInDatabase; table types not named in the switch get no conflict check.
      /// </summary>
      public void CheckTableNameConflict(ConfigTableType tableType, string tableId) {
        switch(tableType) {
          case ConfigTableType.List:
            // A conflict is detected only within the same table type, e.g. a new list named like
            // an existing lookup is not caught here.
            var list = _tableAdapter.GetList(tableId);
            if(list != null) { throw new ConfigTableAdapterException(string.Format("Given {0} name conflicts with existing List:  \"{1}\".", tableType.ToString(), list.Id)); }
            break;

          case ConfigTableType.Lookup:
            var lookup = _tableAdapter.GetLookup(tableId);
            if(lookup != null) { throw new ConfigTableAdapterException(string.Format("Given {0} name conflicts with existing Lookup:  \"{1}\".", tableType.ToString(), lookup.Id)); }
            break;

          case ConfigTableType.Query:
            var query = _tableAdapter.GetQuery(tableId);
            if(query != null) { throw new ConfigTableAdapterException(string.Format("Given {0} name conflicts with existing Query:  \"{1}\".", tableType.ToString(), query.Id)); }
            break;
          case ConfigTableType.OptionQuery:
            var optQuery = _tableAdapter.GetOptionQuery(tableId);
            if (optQuery != null) { throw new ConfigTableAdapterException(string.Format("Given {0} name conflicts with existing Option Query:  \"{1}\".", tableType.ToString(), optQuery.Id)); }
            break;
          case ConfigTableType.ExtensionQuery:
            var extQuery = _tableAdapter.GetExtQuery(tableId);
            if (extQuery != null) { throw new ConfigTableAdapterException(string.Format("Given {0} name conflicts with existing Query:  \"{1}\".", tableType.ToString(), extQuery.Id)); }
            break;
          case ConfigTableType.InboundPropQuery:
            var inboundPropQuery = _tableAdapter.GetInboundPropQuery(tableId);
            if (inboundPropQuery != null) { throw new ConfigTableAdapterException(string.Format("Given {0} name conflicts with existing Inbound Property Query: \"{1}\".", ConfigTableType.InboundPropQuery.ToString(), inboundPropQuery.Id)); }
            break;
        }
      }

      /// <summary>
      /// Null tables throw here; otherwise the table's own type and id go through the same checks
      /// as a new identifier.
      /// </summary>
      public void CheckTableIdent(DesignableTableBase table) {
        if(table == null) { throw new ArgumentNullException("table"); }

        CheckTableIdent(table.TableType, table.Id);
      }

      /// <summary>
      /// The type must be a defined enum value and the id must pass NameValidator's table-name
      /// rules.
      /// </summary>
      public void CheckTableIdent(ConfigTableType tableType, string tableId) {
        CheckEnumArg(tableType, "tableType");

        NameValidator.ValidateTableName(tableId);
      }

      /// <summary>
      /// Initial columns must be non-null, non-empty, each pass the column name rules, and all be
      /// flagged IsNew.
      /// </summary>
      public void CheckInitialColumns(IList<ConfigTableColumnDef> initialColumns) {
        if(initialColumns == null) { throw new ArgumentNullException("initialColumns"); }

        if(!initialColumns.Any()) { throw new ArgumentException("initialColumns must have at least one element.", "initialColumns"); }

        foreach(var columnDef in initialColumns) {
          checkForbiddenColumnName(columnDef);

          if(!columnDef.IsNew) { throw new ArgumentException("All initialColumns must have IsNew true.", "initialColumns"); }
        }
      }

      /// <summary>
      /// Applies per-column type rules to every definition, then whole-set rules; only Lookup has a
      /// whole-set rule.
      /// </summary>
      public void CheckNewColumnsForTableType(ConfigTableType tableType, IList<ConfigTableColumnDef> newColumnDefs) {
        foreach(var columnDef in newColumnDefs) {
          checkColumnDefForTableType(tableType, columnDef);
        }

        switch(tableType) {
          case ConfigTableType.Lookup:
            // At least one definition in the set must be an index column.
            if(!newColumnDefs.Any(c => c.IsIndex)) { throw new InvalidOperationException("Lookup table must have at least one index column."); }
            break;
        }
      }

      private void checkColumnDefForTableType(ConfigTableType tableType, ConfigTableColumnDef columnDef) {
        switch(tableType) {
          case ConfigTableType.List:
            // The list value column is the only index column a list may have; any other IsIndex
            // column throws.
            if(columnDef.IsIndex && columnDef.SpecialColumn != SpecialColumnFlags.ListValue) { throw new InvalidOperationException("Index columns are not allowed in Lists."); }
            break;
        }
      }

      /// <summary>
      /// Adds a null check in front of CheckConfigProp, which does not guard against null itself.
      /// </summary>
      public void CheckListDependency(ConfigPropertySpecBase dependsOn) {
        if(dependsOn == null) { throw new ArgumentNullException("dependsOn"); }

        CheckConfigProp(dependsOn);
      }

      /// <summary>
      /// The specifier type is checked first because the following rules and the cast below depend
      /// on it.
      /// </summary>
      public void CheckConfigProp(ConfigPropertySpecBase propSpec) {
        CheckEnumArg(propSpec.SpecifierType, "propSpec");

        // Only the None specifier may have blank SpecifierText; every other specifier needs text.
        if(propSpec.SpecifierType != ConfigPropertySpecType.None && string.IsNullOrWhiteSpace(propSpec.SpecifierText)) {
          throw new ArgumentException(string.Format("'{0}' ConfigPropertySpecifier must have non-null, non-blank SpecifierText.", propSpec.SpecifierType.ToString()), "propSpec");
        }

        CheckEnumArg(propSpec.PropertyType, "propSpec");

        // The spec is cast to the subclass implied by its SpecifierType, so an object whose type
        // does not match its SpecifierType throws InvalidCastException here.
        switch(propSpec.SpecifierType) {
          case ConfigPropertySpecType.Relative:
            checkConfigProp_Rel((ConfigPropertySpecRelative)propSpec, "propSpec");
            break;
          case ConfigPropertySpecType.Specific:
            checkConfigProp_Spec((ConfigPropertySpecSpecific)propSpec, "propSpec");
            break;
        }
      }

      /// <summary>
      /// The current Name must pass NameValidator, while the provider's reserved-name lookup is
      /// done on InitialName.
      /// </summary>
      private void checkForbiddenColumnName(ConfigTableColumnDef columnDef) {
        NameValidator.ValidateColumnName(columnDef.Name);

        var changeNameStatus = _tableAdapter.Provider.CheckColumnName(columnDef.InitialName);

        // Only a Reserved status throws; any other status from the provider is accepted.
        if(changeNameStatus == NameStatus.Reserved) {
          throw new ArgumentException(Messages.ReservedName(columnDef.InitialName));
        }
      }

      private void checkConfigProp_Spec(ConfigPropertySpecSpecific propSpec_Specific, string argName = "propSpec_Specific") {
      }

      private void checkConfigProp_Rel(ConfigPropertySpecRelative propSpec_Relative, string argName = "propSpec_Relative") {
      }

      /// <summary>
      /// Uses Enum.IsDefined, so combined flag values that are not declared members fail, and a
      /// type argument that is not an enum makes IsDefined itself throw.
      /// </summary>
      public void CheckEnumArg<TEnum>(TEnum enumValue, string argName) {
        if(!Enum.IsDefined(typeof(TEnum), enumValue)) {
          throw new ArgumentException(string.Format("{0} is not a valid {1} value: {2}", argName, typeof(TEnum).Name, enumValue), argName);
        }
      }

      /// <summary>
      /// The source must be non-null with defined Type and RefreshType values; the argument name
      /// reported for these two is "listSource" whatever the table type.
      /// </summary>
      public void CheckTableSource(ConfigTableType tableType, ConfigTableSource configTableSource) {
        if(configTableSource == null) { throw new ArgumentNullException("configTableSource"); }

        CheckEnumArg(configTableSource.Type, "listSource");
        CheckEnumArg(configTableSource.RefreshType, "listSource");

        // RuntimeEvaluated sources are allowed only for lists and the four query kinds; a Lookup
        // with a runtime-evaluated source throws.
        if(configTableSource.RefreshType == ConfigTableSourceRefreshType.RuntimeEvaluated
          && tableType != ConfigTableType.List
          && tableType != ConfigTableType.Query
          && tableType != ConfigTableType.ExtensionQuery
          && tableType != ConfigTableType.OptionQuery
          && tableType != ConfigTableType.InboundPropQuery) {
          throw new ArgumentException(string.Format("'{0}' source is not valid for {1}-type tables.", configTableSource.RefreshType.ToString(), tableType.ToString()), "configTableSource");
        }
      }

      public void CheckMetadata(string metadataXml) {
      }
    }

    #endregion ArgHelper
  }
}
