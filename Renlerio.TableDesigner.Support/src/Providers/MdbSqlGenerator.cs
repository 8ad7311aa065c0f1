/*
 * Builds the SQL text that the table designer runs against an Access-style database: DDL for
 * tables, views and indexes, and queries that read, insert, update, rename and delete rows in the
 * CT_* configuration tables. Every method is static and keeps no state; it only returns a string,
 * and the caller binds parameters and executes it. Some statements use named @ parameters, the
 * CT_Lang and language-table statements use positional ? markers whose order the caller must
 * match, and the rest inline values. Inlined string values pass through escapeLiteral, and
 * identifiers are wrapped in square brackets or GetSqlQuotedName. Most row statements are scoped
 * by a PublishSetID condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Schema;
using Renlerio.TableDesigner.Support.DatabaseHelpers;
using Renlerio.MPC.Common;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Providers
{
   /// <summary>
   /// Stateless factory of SQL strings. Nothing here opens a connection or runs a command, so a
   /// statement's correctness depends on the caller supplying parameters in the form the returned
   /// text expects.
   /// </summary>
   internal static class MdbSqlGenerator
   {
      public static string GetDDL_AddColumn(string internalTableName, ConfigTableColumnDef newColumnDef)
      {
         // The column definition text comes wholly from ToSqlColumnDef, so name quoting and type
         // are decided there; only the table name is bracketed here.
         return string.Format("ALTER TABLE [{0}] ADD COLUMN {1}", internalTableName, newColumnDef.ToSqlColumnDef());
      }

      public static string GetDDL_DropColumn(string internalTableName, string columnName)
      {
         // Both names are wrapped in square brackets, so a name that itself contains a closing
         // bracket would end the identifier early.
         return string.Format("ALTER TABLE [{0}] DROP COLUMN [{1}]", internalTableName, columnName);
      }

      /// <summary>
      /// Builds a single index over the given columns, named by the table's GetSqlIndexName, so a
      /// table has one index name and a second CREATE INDEX for the same table reuses that name.
      /// </summary>
      public static string GetDDL_CreateIndex(DesignableTableBase table
         , List<string> indexColumns)
      {
         var cols = new DelimitedString(", ");
         // Column order in the list becomes the index key order; for ["A","B"] the list reads as
         // the quoted A, then the quoted B, joined by ", ".
         cols.AppendRange(indexColumns.Select(c => c.GetSqlQuotedName()));

         return string.Format("CREATE INDEX [{0}] ON [{1}] ({2})"
            , table.GetSqlIndexName(), table.InternalTableName, cols);
      }

      public static string GetDDL_DropIndex(ConfigTableBase table)
      {
         // Uses the same GetSqlIndexName as GetDDL_CreateIndex, so the drop finds the index that
         // method created for this table.
         return string.Format("DROP INDEX [{0}] ON [{1}]"
            , table.GetSqlIndexName(), table.InternalTableName);
      }

      public static string GetDDL_AlterColumn(string internalTableName, string columnName, string accessDataType)
      {
         // accessDataType is inserted verbatim after the column name, so it must already be a
         // complete Access type clause such as a type with its length.
         return string.Format("ALTER TABLE [{0}] ALTER COLUMN [{1}] {2}", internalTableName, columnName, accessDataType);
      }

      /// <summary>
      /// Produces one CREATE TABLE whose first column is the uniqueidentifier key, followed by
      /// initialColumns in list order, and whose last item is the primary key constraint on that
      /// key.
      /// </summary>
      public static string GetDDL_CreateTableWithKey(DesignableTableBase table, IList<ConfigTableColumnDef> initialColumns, string keyColumnName)
      {
         var columns = new DelimitedString(", ");
         // The key column is declared here rather than taken from initialColumns, so
         // initialColumns should not also contain a column of the same name.
         columns.Append(string.Format("[{0}] uniqueidentifier NOT NULL", keyColumnName));
         foreach (ConfigTableColumnDef c in initialColumns)
         {
            columns.Append(c.ToSqlColumnDef());
         }
         // The constraint must come after every column definition; it names the key by
         // GetSqlPrimaryKeyName so it can be referred to later.
         columns.Append(string.Format("CONSTRAINT [{0}] PRIMARY KEY ({1})", table.GetSqlPrimaryKeyName(), keyColumnName.GetSqlQuotedName()));

         return string.Format("CREATE TABLE [{0}] ({1})", table.InternalTableName, columns);
      }

      /// <summary>
      /// The key column is always the first selected column, ahead of selectColumns in their given
      /// order, so a view built here always exposes the key even when selectColumns is empty.
      /// </summary>
      public static string GetDDL_CreateView(string internalViewName, string internalSourceTableName
         , IEnumerable<string> selectColumns, string keyColumnName)
      {
         var cols = new DelimitedString(", ");
         cols.Append(keyColumnName.GetSqlQuotedName());
         cols.AppendRange(selectColumns.Select(c => c.GetSqlQuotedName()));

         return string.Format("CREATE VIEW [{0}] AS SELECT {1} FROM [{2}]", internalViewName, cols, internalSourceTableName);
      }

      /// <summary>
      /// Creates the per-language table for a list: one row per list item ID and language, holding
      /// the listed columns.
      /// </summary>
      public static string GetDDL_CreateListLangTable(ConfigListLang listLang
         , IEnumerable<ConfigTableColumnDef> listColumns)
      {
         var cols = new DelimitedString(", ");
         cols.Append(string.Format("{0} uniqueidentifier NOT NULL", "_ID_".GetSqlQuotedName()));
         // LangID is a fixed nvarchar(15), so language identifiers longer than fifteen characters
         // cannot be stored.
         cols.Append(string.Format("LangID {0} NOT NULL", "nvarchar(15)"));
         cols.AppendRange(listColumns.Select(c => c.ToSqlColumnDef()));
         // The primary key is composite over _ID_ and LangID, so each item can have at most one
         // row per language and a duplicate pair is rejected by the database.
         cols.Append(string.Format("CONSTRAINT [{0}] PRIMARY KEY ({1}, LangID)", listLang.GetSqlPrimaryKeyName(), "_ID_".GetSqlQuotedName()));

         return string.Format("CREATE TABLE {0} ({1})", listLang.InternalTableName, cols);
      }

      /// <summary>
      /// Mirrors the columns of GetDDL_CreateListLangTable in the same order: _ID_, LangID, then
      /// each list column by name.
      /// </summary>
      public static string GetDDL_CreateListLangView(ConfigListLang listLang, IList<ConfigTableColumnDef> listColumns)
      {
         var cols = new DelimitedString(", ");
         cols.Append("_ID_".GetSqlQuotedName());
         cols.Append("LangID");
         cols.AppendRange(listColumns.Select(c => c.Name.GetSqlQuotedName()));

         return string.Format("CREATE VIEW {0} AS SELECT {1} FROM {2}", listLang.InternalViewName.GetSqlQuotedName(), cols, listLang.InternalTableName.GetSqlQuotedName());
      }

      /// <summary>
      /// Builds an Access crosstab (TRANSFORM … PIVOT) that yields one row per _ID_ of the base
      /// table and one column per LangID, each cell holding that language's value of
      /// listColumnName.
      /// </summary>
      public static string GetSQL_CreateListLangCrossTabQuery(ConfigListLang listLang, string listColumnName)
      {
         // The inner SELECT pairs every base row with every language of publish set 0 (a cross
         // join), and the LEFT OUTER JOIN keeps those pairs even when no translation exists, so
         // missing translations show as empty cells rather than missing rows; FIRST picks the one
         // value per _ID_ and LangID group.
         return string.Format(@"
TRANSFORM   FIRST(tl.{0})
SELECT      x.{1}
FROM        (  SELECT   t.{1}, l.LangID
               FROM     {2} AS t, CT_Lang AS l
               WHERE    l.PublishSetID = 0
            )  AS x
            LEFT OUTER JOIN {3} AS tl
               ON  x.LangID = tl.LangID
               AND x.{1} = tl.{1}
GROUP BY    x.{1}
PIVOT       x.LangID", listColumnName.GetSqlQuotedName(), "_ID_".GetSqlQuotedName()
            , listLang.BaseTableName.GetSqlQuotedName(), listLang.InternalTableName.GetSqlQuotedName());
      }

      /// <summary>
      /// Builds a view whose rows are the distinct combinations of the given source columns, each
      /// converted to text with CSTR and kept under its own name, plus a constant _ID_ and a SeqNo
      /// of -1.
      /// </summary>
      internal static string GetDDL_CreateDerivedView(string internalViewName, string internalSourceTableName
         , IEnumerable<string> selectColumns, string keyColumnName)
      {
         var cols = new DelimitedString(", ");
         // For a column "Size" this yields CSTR(a.[Size]) AS [Size]; the alias a refers to the
         // source table named in the FROM clause.
         cols.AppendRange(selectColumns.Select(c => string.Format(
            "CSTR(a.{0}) AS {0}", c.GetSqlQuotedName())));

         // The doubled braces escape string.Format, so the SQL receives single braces around a
         // constant GUID literal; since _ID_ and SeqNo are constant, DISTINCT deduplicates on the
         // converted columns only.
         return string.Format("CREATE VIEW [{0}] AS SELECT DISTINCT {{guid {{00000000-0000-0000-0000-000000000000}}}} AS [_ID_], {1}, -1 AS [{2}] FROM [{3}] a",
            internalViewName, cols, "SeqNo", internalSourceTableName);
      }

      public static string GetDDL_DropView(string internalViewName)
      {
         return string.Format("DROP VIEW [{0}]", internalViewName);
      }

      /// <summary>
      /// Returns a COUNT(*) query for an existing entry of the given type in one publish set; a
      /// result above zero means the ID is already used.
      /// </summary>
      public static string GetSQL_Exists(ConfigTableType tableType, int publishSetId, string tableId)
      {
         switch (tableType)
         {
         // Each supported type maps to its own master table and ID column; the Query type is
         // checked in CT_Formula by FormulaID, not in CT_QueryMaster.
         case ConfigTableType.List:
            return string.Format("SELECT COUNT(*) FROM CT_ListMaster WHERE PublishSetID = {0} AND ListID = '{1}'", publishSetId, escapeLiteral(tableId));
         case ConfigTableType.Lookup:
            return string.Format("SELECT COUNT(*) FROM CT_LookupMaster WHERE PublishSetID = {0} AND LookupID = '{1}'", publishSetId, escapeLiteral(tableId));
         case ConfigTableType.Query:
            return string.Format("SELECT COUNT(*) FROM CT_Formula WHERE PublishSetID = {0} AND FormulaID = '{1}'", publishSetId, escapeLiteral(tableId));
         case ConfigTableType.ExtensionQuery:
            return string.Format("SELECT COUNT(*) FROM CT_ExtensionQuery WHERE PublishSetID = {0} AND QueryID = '{1}'", publishSetId, escapeLiteral(tableId));
         case ConfigTableType.OptionQuery:
            return string.Format("SELECT COUNT(*) FROM CT_OptionQuery WHERE PublishSetID = {0} AND QueryID = '{1}'", publishSetId, escapeLiteral(tableId));
         case ConfigTableType.InboundPropQuery:
            return string.Format("SELECT COUNT(*) FROM CT_InboundPropQueryMaster WHERE PublishSetID = {0} AND QueryID = '{1}'", publishSetId, escapeLiteral(tableId));
         default:
            // Any type not listed above, including future enum values, throws rather than
            // producing a query.
            throw new ArgumentOutOfRangeException("tableType");
         }
      }

      /// <summary>
      /// Generic deletion of one master row, used with any master table and its ID column name; the
      /// table and column are bracketed, the ID is inlined as an escaped literal.
      /// </summary>
      public static string GetSQL_DeleteTableEntry(string masterTableName, string masterTableIdColumnName
         , string tableId, int publishSetId)
      {
         // Placeholder {3} is the publish set ID and {2} the ID, so the argument order differs
         // from the order the values appear in the text.
         return string.Format("DELETE FROM [{0}] WHERE PublishSetID = {3} AND [{1}] = '{2}'"
            , masterTableName, masterTableIdColumnName, escapeLiteral(tableId), publishSetId);
      }

      /// <summary>
      /// The insert statements below use named @ parameters; the caller must add one parameter per
      /// marker listed in VALUES, named as shown.
      /// </summary>
      public static string GetSQL_InsertListMaster()
      {
         return "INSERT INTO CT_ListMaster (PublishSetID, ListID, ValueColumnName, DataType, RefreshType, Behavior, DependencyType, DependsOn, SourceType, Source, ColumnMappings, Metadata, Notes) VALUES (@publishSetId, @id, @valueColumnName, @dataType, @refreshType, @behavior, @dependencyType, @dependsOn, @sourceType, @source, @columnMappings, @metadata, @notes)";
      }

      public static string GetSQL_InsertLookupMaster()
      {
         return "INSERT INTO CT_LookupMaster (PublishSetID, LookupID, ComparisonOp, RefreshType, SourceType, Source, Metadata, Notes) VALUES (@publishSetId, @id, @comparisonOp, @refreshType, @sourceType, @source, @metadata, @notes)";
      }

      public static string GetSQL_InsertQueryMaster()
      {
         return "INSERT INTO CT_QueryMaster (PublishSetID, QueryID, SourceType, Source, ColumnMappings, Metadata, Notes) VALUES (@publishSetId, @id, @sourceType, @source, @columnMappings, @metadata, @notes)";
      }

      public static string GetSQL_InsertOptionQuery()
      {
         return "INSERT INTO CT_OptionQuery (PublishSetID, QueryID, QueryType, ConnectionID, OptionID, Query, ColumnInfo, Notes) VALUES (@publishSetId, @queryId, @queryType, @connectionId, @optionId, @query, @columnInfo, @notes)";
      }

      public static string GetSQL_InsertInboundPropQuery()
      {
         // The SeqNo value position holds seqNo without an @ marker, unlike every other value in
         // this statement.
         return "INSERT INTO CT_InboundPropQueryMaster (PublishSetID, QueryID, QueryType, SeqNo, IsEnabled, IntegrationType, Environments, ModelID, ConnectionID, Query, ColumnInfo, Notes) VALUES (@publishSetId, @queryId, @queryType, seqNo, @isEnabled, @integrationType, @environments, @modelId, @connectionId, @query, @columnInfo, @notes)";
      }

      public static string GetSQL_InsertExtensionQuery()
      {
         return "INSERT INTO CT_ExtensionQuery (PublishSetID, QueryID, ConnectionID, QueryType, Query, ColumnSeriesID, ColumnModelID, ColumnCategoryID, ColumnOptionID, IsValidForPicker, IsValidForRuleFlag, ColumnInfo, Notes) VALUES (@publishSetId, @id, @connectionId, @queryType, @query, @columnSeriesId, @columnModelId, @columnCategoryId, @columnOptionId, @isValidForPicker, @isValidForRuleFlag, @columnInfo, @notes)";
      }

      public static string GetSQL_InsertQueryFormula()
      {
         return "INSERT INTO CT_Formula (PublishSetID, FormulaID, FormulaType, RuntimeType, Formula, Notes) VALUES (@publishSetId, @formulaId, @formulaType, @runtimeType, @formulaText, @notes)";
      }

      public static string GetSQL_InsertListDependencyDetail()
      {
         return "INSERT INTO CT_ListDependencyDetail (PublishSetID, ListID, ListValueID, DependsOnValue) VALUES (@publishSetId, @listId, @listValueId, @dependsOnValue)";
      }

      /// <summary>
      /// Repoints category rows that reference the extension query oldId to newId, within one
      /// publish set; GetSQL_UpdateSeriesCatExtensionQueryUsage does the same for series-category
      /// rows, and both are needed for a full rename.
      /// </summary>
      public static string GetSQL_UpdateCategoryExtensionQueryUsage(int publishSetId, string oldId, string newId)
      {
         return string.Format("UPDATE CT_Category SET QueryID = '{0}' WHERE PublishSetID = {1} AND QueryID = '{2}'", escapeLiteral(newId), publishSetId, escapeLiteral(oldId));
      }

      public static string GetSQL_UpdateSeriesCatExtensionQueryUsage(int publishSetId, string oldId, string newId)
      {
         return string.Format("UPDATE CT_SeriesCat SET QueryID = '{0}' WHERE PublishSetID = {1} AND QueryID = '{2}'", escapeLiteral(newId), publishSetId, escapeLiteral(oldId));
      }

      /// <summary>
      /// Inlined-value form of the deletion below; both remove every dependency detail row of one
      /// list in one publish set.
      /// </summary>
      public static string GetSQL_DeleteListDependencyDetails(int publishSetId, string listId)
      {
         return string.Format("DELETE FROM CT_ListDependencyDetail WHERE PublishSetID = {0} AND ListID = '{1}'", publishSetId, escapeLiteral(listId));
      }

      public static string GetSQL_DeleteListDependencyDetails()
      {
         return "DELETE FROM CT_ListDependencyDetail WHERE PublishSetID = @publishSetId AND ListID = @listId";
      }

      /// <summary>
      /// Reuses GetSQL_RenameTableEntry, so every dependency detail row of the list in that publish
      /// set is moved to the new list ID.
      /// </summary>
      public static string GetSQL_RenameListDependencyDetails(string newListId, string currentListId, int publishSetId)
      {
         return MdbSqlGenerator.GetSQL_RenameTableEntry(
            "CT_ListDependencyDetail", "ListID", newListId, currentListId, publishSetId);
      }

      public static string GetSQL_UpdateListDependencyDetail_ValueId()
      {
         // Changes only the one value ID of one list, matched on the old value ID; rows for other
         // values of the list are left as they are.
         return "UPDATE CT_ListDependencyDetail SET ListValueID = @newListValueId WHERE PublishSetID = @publishSetId AND ListID = @listId AND ListValueID = @oldListValueId";
      }

      /// <summary>
      /// Renames an entry by setting the ID column to the new ID where it equals the current one,
      /// in one publish set; placeholder {1} appears twice so the same column is both set and
      /// matched.
      /// </summary>
      public static string GetSQL_RenameTableEntry(string masterTableName, string masterTableIdColumnName
         , string newTableId, string currentTableId, int publishSetId)
      {
         return string.Format("UPDATE [{0}] SET [{1}] = '{2}' WHERE PublishSetID = {4} AND [{1}] = '{3}'"
            , masterTableName, masterTableIdColumnName, escapeLiteral(newTableId), escapeLiteral(currentTableId), publishSetId);
      }

      /// <summary>
      /// Builds a property-per-category query joining CT_CatProp, CT_Category and CT_Property,
      /// ordered by category then property sequence; conditions are added only for the parts the
      /// caller asks for.
      /// </summary>
      public static string GetSQL_SelectCatProp(bool specifyPropId, bool specifyCatId
         , ConfigPropertyFilter filter)
      {
         var qs = new DelimitedString(" AND ");
         // These add parameter conditions, so when specifyPropId or specifyCatId is true the
         // caller must bind @propId or @catId respectively.
         qs.AppendIfTrue(specifyPropId, "cp.PropID = @propId");
         qs.AppendIfTrue(specifyCatId, "cp.CatID = @catId");
         if (filter != null)
         {
            // Any and None both mean no restriction on source; any other value is inlined as the
            // text ToStringValue gives.
            if (filter.SourceType != ConfigPropertySourceType.Any && filter.SourceType != ConfigPropertySourceType.None)
            {
               qs.Append(string.Format("cp.Source = '{0}'", filter.SourceType.ToStringValue()));
            }
            if (filter.DataType != ConfigPropertyDataType.Any && filter.DataType != ConfigPropertyDataType.None)
            {
               // The data type is compared by its enum name from ToString, unlike the source type
               // above.
               qs.Append(string.Format("p.TypeData = '{0}'", filter.DataType.ToString()));
            }
         }

         // When no condition was added (Length 0) the WHERE keyword is left out entirely;
         // otherwise the conditions joined by " AND " follow it, with the same columns and order
         // in both branches.
         return (qs.Length > 0)
            ? "SELECT cp.PropID, p.TypeData, p.PropSeqNo, p.PropLabel" +
            ", cp.CatID, cp.Source AS [SourceType], cp.V1 AS [SourceVal1], cp.V2 AS [SourceVal2], cp.V3 AS [SourceVal3]" +
            ", c.CatSeqNo, c.Description" +
            " FROM ( CT_CatProp cp INNER JOIN CT_Category c ON c.CatID = cp.CatID ) INNER JOIN CT_Property p ON p.PropID = cp.PropID" +
            " WHERE " + qs + " ORDER BY c.CatSeqNo, p.PropSeqNo"
            : "SELECT cp.PropID, p.TypeData, p.PropSeqNo, p.PropLabel" +
            ", cp.CatID, cp.Source AS [SourceType], cp.V1 AS [SourceVal1], cp.V2 AS [SourceVal2], cp.V3 AS [SourceVal3]" +
            ", c.CatSeqNo, c.Description" +
            " FROM ( CT_CatProp cp INNER JOIN CT_Category c ON c.CatID = cp.CatID ) INNER JOIN CT_Property p ON p.PropID = cp.PropID" +
            " ORDER BY c.CatSeqNo, p.PropSeqNo";
      }

      /// <summary>
      /// Always has at least two conditions, the publish set and the entity-type split, so the
      /// WHERE clause is never empty here.
      /// </summary>
      public static string GetSQL_SelectContextProp(ConfigPropertyFilter filter, bool forAccountTypes)
      {
         var qs = new DelimitedString(" AND ");
         qs.Append("PublishSetID = @publishSetId");
         // forAccountTypes selects the four listed entity types; false selects every other type,
         // so the two calls together cover all context properties.
         qs.Append(forAccountTypes
            ? "EntityType IN('account', 'navcust', 'axcust', 'cust')"
            : "EntityType NOT IN('account', 'navcust', 'axcust', 'cust')");
         if (filter != null)
         {
            if (filter.DataType != ConfigPropertyDataType.Any && filter.DataType != ConfigPropertyDataType.None)
            {
               qs.Append(string.Format("TypeData = '{0}'", filter.DataType.ToString()));
            }
         }

         return "SELECT EntityType, FieldName, TypeData FROM CT_ContextProp WHERE "
            + qs + " ORDER BY FieldName ASC, EntityType ASC";
      }

      public static string GetSQL_SelectProperty(ConfigPropertyFilter filter, bool specifyPropId)
      {
         var qs = new DelimitedString(" AND ");
         qs.AppendIfTrue(specifyPropId, "PropID = @propId");
         if (!specifyPropId && filter != null)
         {
            if (filter.SourceType != ConfigPropertySourceType.Any && filter.SourceType != ConfigPropertySourceType.None)
            {
               qs.Append(string.Format("Source = '{0}'", filter.SourceType.ToStringValue()));
            }
            if (filter.DataType != ConfigPropertyDataType.Any && filter.DataType != ConfigPropertyDataType.None)
            {
               qs.Append(string.Format("TypeData = '{0}'", filter.DataType.ToString()));
            }
         }

         // An empty condition list (no ID and no effective filter) returns every property, ordered
         // by PropSeqNo.
         return (qs.Length > 0)
            ? "SELECT PropID, TypeData, PropSeqNo, PropLabel FROM CT_Property"
               + " WHERE " + qs + " ORDER BY PropSeqNo"
            : "SELECT PropID, TypeData, PropSeqNo, PropLabel FROM CT_Property ORDER BY PropSeqNo";
      }

      /// <summary>
      /// Returns the SELECT that GetDDL_CreateView-style views would run, but without adding a key
      /// column; only the given columns are selected.
      /// </summary>
      public static string GetSQL_SelectForView(string internalSourceTableName
         , List<string> unquotedSelectColumns)
      {
         var cols = new DelimitedString(", ");
         cols.AppendRange(unquotedSelectColumns.Select(c => c.GetSqlQuotedName()));

         return string.Format("SELECT {0} FROM [{1}]", cols, internalSourceTableName);
      }

      /// <summary>
      /// Query counterpart of GetDDL_CreateDerivedView, producing the same SELECT text that that
      /// view would be defined with, so the two must change together.
      /// </summary>
      public static string GetSQL_SelectForDerivedView(string internalSourceTableName
         , List<string> unquotedSelectColumns)
      {
         var cols = new DelimitedString(", ");
         cols.AppendRange(unquotedSelectColumns.Select(c => string.Format("CSTR(a.{0}) AS {0}", c.GetSqlQuotedName())));

         return string.Format("SELECT DISTINCT {{guid {{00000000-0000-0000-0000-000000000000}}}} AS [_ID_], {0}, -1 AS [{1}] FROM [{2}] a",
            cols, "SeqNo", internalSourceTableName);
      }

      public static string GetSQL_SelectListMaster(bool specifyId)
      {
         return "SELECT ListID, ValueColumnName, DataType, RefreshType, Behavior, DependencyType"
            + ", DependsOn, SourceType, Source, ColumnMappings, Notes, Metadata"
            + " FROM CT_ListMaster WHERE PublishSetID = @publishSetId"
            + (specifyId ? " AND [ListID] = @id" : String.Empty)
            + " ORDER BY ListID";
      }

      public static string GetSQL_SelectLookupMaster(bool specifyId)
      {
         return "SELECT LookupID, ComparisonOp, RefreshType, SourceType, Source, Metadata, Notes"
            + " FROM CT_LookupMaster WHERE PublishSetID = @publishSetId"
            + (specifyId ? " AND LookupID = @id" : String.Empty)
            + " ORDER BY LookupID";
      }

      public static string GetSQL_SelectQueryMaster(bool specifyId)
      {
         return "SELECT QueryID, SourceType, Source, ColumnMappings, Notes"
            + " FROM CT_QueryMaster WHERE PublishSetID = @publishSetId"
            + (specifyId ? " AND [QueryID] = @id" : String.Empty)
            + " ORDER BY QueryID";
      }

      public static string GetSQL_SelectOptionQuery(bool specifyId)
      {
         return "SELECT QueryID, QueryType, ConnectionID, OptionID, Query, ColumnInfo, Notes"
            + " FROM CT_OptionQuery WHERE PublishSetID = @publishSetId"
            + (specifyId ? " AND [QueryID] = @id" : String.Empty)
            + " ORDER BY QueryID";
      }

      public static string GetSQL_SelectInboundPropQuery(bool specifyId)
      {
         return "SELECT QueryID, QueryType, ConnectionID, IsEnabled, Query, ColumnInfo, SeqNo, Environments, ModelID, IntegrationType, Notes"
            + " FROM CT_InboundPropQueryMaster WHERE PublishSetID = @publishSetId"
            + (specifyId ? " AND [QueryId] = @id" : String.Empty)
            + " ORDER BY QueryID";
      }

      /// <summary>
      /// Returns the current largest SeqNo for the publish set; the caller derives the next number
      /// from it, and with no rows the aggregate yields NULL.
      /// </summary>
      public static string GetSql_NextInboundPropQuerySeqNo()
      {
          return "SELECT MAX(SeqNo) FROM CT_InboundPropQueryMaster WHERE PublishSetID = @publishSetId";
      }

      public static string GetSQL_SelectExtensionQuery(bool specifyId)
      {
         return "SELECT QueryID, QueryType, ConnectionID, Query, ColumnSeriesID, ColumnModelID, ColumnCategoryID, ColumnOptionID, IsValidForPicker, IsValidForRuleFlag, ColumnInfo, Notes"
            + " FROM CT_ExtensionQuery WHERE PublishSetID = @publishSetId"
            + (specifyId ? " AND [QueryID] = @id" : String.Empty)
            + " ORDER BY QueryID";
      }

      public static string GetSQL_SelectListDependencyDetail()
      {
         return "SELECT ListID, ListValueID, DependsOnValue"
            + " FROM CT_ListDependencyDetail WHERE PublishSetID = @publishSetId AND ListID = @listId";
      }

      /// <summary>
      /// Looks up a publish set's numeric ID and name from its GUID; GetSQL_SelectPublishSetByID
      /// does the reverse.
      /// </summary>
      public static string GetSQL_SelectPublishSetByGUID()
      {
         return "SELECT PublishSetID, Name FROM CT_PublishSet WHERE PublishSetGUID = @publishSetGuid";
      }

      public static string GetSQL_SelectPublishSetByID()
      {
         return "SELECT PublishSetGUID, Name FROM CT_PublishSet WHERE PublishSetID = @publishSetID";
      }

      /// <summary>
      /// With a null or empty column list there is no ORDER BY, so row order is left to the
      /// database.
      /// </summary>
      public static string GetSQL_SelectViewAll(string internalViewName
         , IEnumerable<string> unquotedOrderByColumns = null)
      {
         var orderCols = new DelimitedString(", ");
         if (unquotedOrderByColumns != null)
         {
            // Columns are quoted but otherwise passed in order, so the first one is the primary
            // sort key.
            orderCols.AppendRange(unquotedOrderByColumns.Select(c => c.GetSqlQuotedName()));
         }

         return string.Format("SELECT * FROM [{0}]", internalViewName)
            + ((orderCols.Length > 0) ? " ORDER BY " + orderCols : "")
            ;
      }

      public static string GetSQL_SelectLang()
      {
         return "SELECT LangID, DisplayName, LCID, IsEnabled FROM CT_Lang WHERE PublishSetID = @publishSetId";
      }

      /// <summary>
      /// The CT_Lang statements below use positional ? markers, so parameters must be added in the
      /// order the markers appear; here that is publish set ID, then language ID.
      /// </summary>
      public static string GetSQL_SelectMasterLangTableByKey()
      {
         return "SELECT LangID, DisplayName, LCID, IsEnabled FROM CT_Lang WHERE PublishSetID = ? AND LangID = ?";
      }

      public static string GetSQL_InsertMasterLangTable()
      {
         // Parameter order: publish set ID, language ID, display name, LCID, enabled flag.
         return "INSERT INTO CT_Lang (PublishSetID, LangID, DisplayName, LCID, IsEnabled) VALUES ( ?, ?, ?, ?, ? )";
      }

      public static string GetSQL_UpdateMasterLangTable()
      {
         // The SET values come first, so the parameter order is display name, LCID, enabled flag,
         // then publish set ID and language ID for the WHERE clause.
         return "UPDATE CT_Lang SET DisplayName = ?, LCID = ?, IsEnabled = ? WHERE PublishSetID = ? AND LangID = ?";
      }

      public static string GetSQL_DeleteMasterLangTable()
      {
         return "DELETE FROM CT_Lang WHERE PublishSetID = ? AND LangID = ?";
      }

      public static string GetSQL_DeleteLangTableForLang(ConfigLang langTable)
      {
         // Removes one language's rows from the given language table; the table name is inserted
         // without quoting, and the two ? markers are publish set ID then language ID.
         return string.Format("DELETE FROM {0} WHERE PublishSetID = ? AND LangID = ?", langTable.InternalTableName);
      }

      /// <summary>
      /// Selects every non-language column of the strings table except the publish set column, from
      /// its base table.
      /// </summary>
      public static string GetSQL_SelectStringsTableAll(ConfigLangStrings stringsTable)
      {
         // A column named Value is returned under the alias Default; every other column keeps its
         // own quoted name.
         var cols = stringsTable.GetNonLangColumns().Where(c => !c.IsPublishSetId)
            .Select(c => c.Name.IsEqualTo("Value") ? "Value".GetSqlQuotedName() + " AS " + "Default".GetSqlQuotedName() : c.Name.GetSqlQuotedName());
         return string.Format("SELECT {0} FROM {1}", DelimitedString.Build(cols, ", ", NullEmptyTreatment.KeepAsIs)
            , stringsTable.BaseTableName.GetSqlQuotedName());
      }

      /// <summary>
      /// Reads the localized value of one row in one language; parameters are one ? per key column
      /// in KeyColumnNames order, then the language ID.
      /// </summary>
      public static string GetSQL_SelectLangTableByKey(ConfigLang langTable)
      {
         // For keys A and B this yields "[A] = ?" and "[B] = ?", later joined by " AND ".
         var keyMatches = from c in langTable.KeyColumnNames
                          select c.GetSqlQuotedName()
                          into w
                          select string.Format("{0} = ?", w);

         return string.Format("SELECT {0} FROM {1} WHERE {2} AND LangID = ?", langTable.InternalColumnName.GetSqlQuotedName()
            , langTable.InternalTableName.GetSqlQuotedName(), DelimitedString.Build(keyMatches, " AND ", NullEmptyTreatment.KeepAsIs));
      }

      /// <summary>
      /// Inserts one translation; for keys A and B the text is INSERT INTO the table ([A], [B],
      /// LangID, value column) VALUES ( ?, ?, ?, ? ), bound as key values, language ID, then value.
      /// </summary>
      public static string GetSQL_InsertLangTable(ConfigLang langTable)
      {
         var cols = langTable.KeyColumnNames.Select(c => c.GetSqlQuotedName()).ToArray();

         return string.Format("INSERT INTO {0} ({1}, LangID, {2}) VALUES ( {3}, ?, ? )"
            , langTable.InternalTableName.GetSqlQuotedName(), DelimitedString.Build(cols, ", ", NullEmptyTreatment.KeepAsIs)
            , langTable.InternalColumnName.GetSqlQuotedName(), DelimitedString.Build(cols.Select(c => "?"), ", ", NullEmptyTreatment.KeepAsIs));
      }

      /// <summary>
      /// Parameter order is the new value first (the SET marker), then one per key column, then the
      /// language ID.
      /// </summary>
      public static string GetSQL_UpdateLangTable(ConfigLang langTable)
      {
         var keyMatches = from c in langTable.KeyColumnNames
                          select c.GetSqlQuotedName()
                          into w select string.Format("{0} = ?", w);

         return string.Format("UPDATE {0} SET {1} = ? WHERE {2} AND LangID = ?"
            , langTable.InternalTableName.GetSqlQuotedName(), langTable.InternalColumnName.GetSqlQuotedName()
            , DelimitedString.Build(keyMatches, " AND ", NullEmptyTreatment.KeepAsIs));
      }

      /// <summary>
      /// Deletes translation rows whose localized columns are all NULL, since the conditions are
      /// joined by AND.
      /// </summary>
      public static string GetSQL_DeleteLangTableNulls(ConfigLang langTable)
      {
         var nullMatches = langTable.LocalizedInternalColumnNames.Select(c => c.GetSqlQuotedName()).Select(w => string.Format("{0} IS NULL", w));

         // List-language tables get no publish set condition and need no parameter; every other
         // language table needs the publish set ID bound to the ? before the NULL conditions.
         return string.Format(langTable is ConfigListLang ? "DELETE FROM {0} WHERE {1}" : "DELETE FROM {0} WHERE PublishSetID = ? AND {1}"
            , langTable.InternalTableName.GetSqlQuotedName(), DelimitedString.Build(nullMatches, " AND ", NullEmptyTreatment.KeepAsIs));
      }

      /// <summary>
      /// Deletes translations whose name no longer exists in CT_String for the publish set bound to
      /// the ?. The subquery is tied to the outer row's publish set, so only that publish set's
      /// translations are removed.
      /// </summary>
      public static string GetSQL_CullStringLangTable()
      {
         return @"DELETE FROM CT_String_Lang WHERE [Name] IN (
   SELECT   sl.[Name]
   FROM     CT_String_Lang sl
            LEFT OUTER JOIN CT_String s
               ON  s.PublishSetID = sl.PublishSetID
               AND s.[Name] = sl.[Name]
   WHERE    sl.PublishSetID = ?
     AND    sl.PublishSetID = CT_String_Lang.PublishSetID
     AND    s.[Name] IS NULL
)";
      }

      /// <summary>
      /// Builds the grid query for a language table: every base-table column plus the
      /// default-language value, optional sequence columns and filters, restricted to one publish
      /// set and ordered by the key columns.
      /// </summary>
      public static string GetSQL_SelectLangTable(ConfigLang langTable, IEnumerable<TableViewFilter> filters = null)
      {
         string[] keyColumns = langTable.KeyColumnNames
            .Select(c => c.GetSqlQuotedName()).ToArray();

         // Joins the default table to the base table on every key column; for keys A and B the
         // condition is t2.[A] = p.[A] AND t2.[B] = p.[B].
         var joinClause = DelimitedString.Build(
            keyColumns.Select(c => string.Format("t2.{0} = p.{0}", c)), " AND ", NullEmptyTreatment.KeepAsIs);

         string keyColumnsList = DelimitedString.Build(keyColumns.Select(c => "p." + c), ", ", NullEmptyTreatment.KeepAsIs);

         // The first three characters of the internal table name are dropped; for internal name
         // CT_Foo and column Col the table is DV_Foo_Col. A name shorter than three characters
         // makes Substring throw.
         string defaultTable = string.Format("DV_{0}_{1}", langTable.InternalTableName.Substring(3), langTable.InternalColumnName);

         // Each SeqNo info contributes one extra select column and one extra join, which is why
         // the opening-parenthesis count below depends on how many there are.
         var seqNoInfos = SeqNoInfo.GetForLangTable(langTable);

         // Placeholders are numbered from {0}, one less than the string comments beside each
         // argument. Access needs nested joins in parentheses, so {11} opens one parenthesis per
         // SeqNo join plus two for the option-property joins, and each of those joins ends with
         // ")"; for two SeqNo infos and an option-property table that is four opening and four
         // matching closing parentheses.
         return string.Format(
@"SELECT p.*, t2.{0} AS {1}{10}
FROM ( {11} {2} p
INNER JOIN {3} t2
ON {4} )
{7}
{12}
WHERE t2.PublishSetID = {5} {8} {9}
ORDER BY {6}", /*string1:*/langTable.InternalColumnName.GetSqlQuotedName(), /*string2:*/"Default".GetSqlQuotedName(), /*string3:*/defaultTable
            , /*string4:*/langTable.BaseTableName, /*string5:*/joinClause
            , /*string6:*/langTable.PublishSetIdent.PublishSetId, /*string7:*/keyColumnsList
            , /*string8:*/langTable.IsOptionPropInitValue
               ? "INNER JOIN CT_Property p2 ON p2.[PublishSetID] = t2.[PublishSetID] AND p2.[PropID] = t2.[PropID] )"
            + "LEFT OUTER JOIN CT_CatProp cp ON cp.[PublishSetID] = t2.[PublishSetID] AND cp.[CatID] = t2.[CatID] AND cp.[PropID] = t2.[PropID] )"
               : String.Empty
            , /*string9:*/langTable.IsOptionPropInitValue
               ? "AND (IIF(IsNull(t2.[TypeData]), p2.[TypeData], t2.[TypeData]) = 'Text' AND IIF(IsNull(cp.[Source]), p2.[Source], cp.[Source]) <> 'List')"
                  + " AND (p.[PropID] NOT IN (" + buildUnlocalizablePropIdList() + "))"
               : String.Empty
            , /*string10:*/getFilterSql(filters)
            , /*string11:*/String.Concat(seqNoInfos.Select(s => ", " + s.SelectColumnExpression))
            , /*string12:*/new String('(', seqNoInfos.Count + (langTable.IsOptionPropInitValue ? 2 : 0))
            , /*string13:*/String.Join("\r\n", seqNoInfos.Select(s => s.FromTableJoin + ")"))
            );
      }

      /// <summary>
      /// Turns view filters into extra WHERE conditions on the t2 alias, each prefixed with " AND "
      /// so they append after the publish set condition; null filters give an empty string and null
      /// entries are skipped.
      /// </summary>
      private static string getFilterSql(IEnumerable<TableViewFilter> filters)
      {
         if (filters == null) return String.Empty;

         // A filter that CanBeAll also matches rows whose field is the literal 'All'; for field
         // Region and value East it reads (t2.[Region] = 'East' OR t2.[Region] = 'All').
         Func<TableViewFilter, string> getFilterString = f =>
            string.Format(f.CanBeAll ? "(t2.{0} = '{1}' OR t2.{0} = 'All')" : "t2.{0} = '{1}'"
               , f.FieldName.GetSqlQuotedName(), escapeLiteral(f.ValueText));

         return String.Concat(filters.Where(f => f != null).Select(f => getFilterString(f)).Select(f => " AND " + f));
      }

      /// <summary>
      /// Reads a list-language detail by joining the per-column language table on _ID_ and
      /// returning the default value plus its SeqNo under the alias Seq#.
      /// </summary>
      public static string GetSQL_SelectListLangTable(ConfigListLangDetail listLangTable)
      {
         var defaultTable = string.Format("t_{0}_Lang_{1}", listLangTable.BaseList.Id, listLangTable.InternalColumnName);

         return string.Format(
@"SELECT p.*, t2.{0} AS {1}, t2.[SeqNo] AS [Seq#]
FROM {2} p
INNER JOIN {3} t2
ON t2.{4} = p.{4}", /*string1:*/listLangTable.InternalColumnName.GetSqlQuotedName(), /*string2:*/"Default".GetSqlQuotedName()
            , /*string3:*/defaultTable.GetSqlQuotedName(), /*string4:*/listLangTable.BaseTableName.GetSqlQuotedName()
            , /*string5:*/"_ID_".GetSqlQuotedName());
      }

      /// <summary>
      /// Copies every row of the source list-language table into the destination, listing _ID_,
      /// LangID and then the detail columns in the same order on both sides so positions line up.
      /// </summary>
      public static string GetSQL_CopyListLangTableData(ConfigListLang src, ConfigListLang dst
         , IList<string> listDetailColumns)
      {
         return string.Format(@"
INSERT INTO {0} ({1}, LangID, {2})
SELECT {1}, LangID, {2} FROM {3}",
            dst.InternalTableName.GetSqlQuotedName(), "_ID_".GetSqlQuotedName()
            , DelimitedString.Build(listDetailColumns.Select(c => c.GetSqlQuotedName()), ", ", NullEmptyTreatment.KeepAsIs)
            , src.InternalTableName.GetSqlQuotedName());
      }

      /// <summary>
      /// The key selects below return the identifier columns of each level within one publish set,
      /// skipping rows whose own ID is NULL.
      /// </summary>
      public static string GetSQL_SelectSeriesKeys()
      {
         return "SELECT SeriesID FROM CT_Series WHERE PublishSetID = @publishSetId AND SeriesID IS NOT NULL";
      }

      public static string GetSQL_SelectModelKeys()
      {
         return "SELECT SeriesID, ModelID FROM CT_Model WHERE PublishSetID = @publishSetId AND ModelID IS NOT NULL";
      }

      public static string GetSQL_SelectCategoryKeys()
      {
         // The LEFT OUTER JOIN keeps categories that belong to no series, returning them with a
         // NULL SeriesID.
         return "SELECT sc.SeriesID, c.CatID"
            + " FROM CT_Category c LEFT OUTER JOIN CT_SeriesCat sc"
            + " ON c.PublishSetID = sc.PublishSetID AND c.CatID = sc.CatID"
            + " WHERE c.PublishSetID = @publishSetId AND c.CatID IS NOT NULL";
      }

      public static string GetSQL_SelectOptionKeys()
      {
         // Options must belong to an existing category (INNER JOIN), but that category may lack a
         // series row, giving a NULL SeriesID.
         return "SELECT sc.SeriesID, c.CatID, o.OptionID"
            + " FROM ( CT_Option o INNER JOIN CT_Category c"
            + " ON o.PublishSetID = c.PublishSetID AND o.CatID = c.CatID ) LEFT OUTER JOIN CT_SeriesCat sc"
            + " ON c.PublishSetID = sc.PublishSetID AND c.CatID = sc.CatID"
            + " WHERE o.PublishSetID = @publishSetId AND o.OptionID IS NOT NULL AND c.CatID IS NOT NULL";
      }

      public static string GetSQL_SelectPropertyKeys()
      {
         // Both joins are outer, so properties assigned to no category still come back with NULL
         // CatID and SeriesID.
         return "SELECT sc.SeriesID, cp.CatID, p.PropID FROM   ( CT_Property p          LEFT OUTER JOIN CT_CatProp cp            ON  cp.PublishSetID = p.PublishSetID            AND cp.PropID = p.PropID        ) LEFT OUTER JOIN CT_SeriesCat sc          ON  sc.PublishSetID = cp.PublishSetID          AND sc.CatID = cp.CatID WHERE  p.PublishSetID = @publishSetId   AND  p.PropID IS NOT NULL";
      }

      public static string GetSQL_DeleteData(string internalName)
      {
         // Deletes every row of the named table or view; no publish set condition is applied.
         return string.Format("DELETE FROM [{0}]", internalName);
      }

      /// <summary>
      /// Sorts a derived view by its value column first, converted to the view's soft data type,
      /// then by the remaining requested columns.
      /// </summary>
      public static string GetSQL_SelectViewAllDerived(string internalViewName
         , ConfigDataType softValueType
         , string valueColumnName, List<string> unquotedOrderByColumns = null)
      {
         var formattedOrderItems = new List<string>();
         // Number sorts through CDBL and DateTime through CDATE so text values order numerically
         // or chronologically; Text sorts as stored, and any other type adds no value-column sort
         // key.
         switch (softValueType)
         {
         case ConfigDataType.Number:
            formattedOrderItems.Add(string.Format("CDBL([{0}])", valueColumnName));
            break;
         case ConfigDataType.DateTime:
            formattedOrderItems.Add(string.Format("CDATE([{0}])", valueColumnName));
            break;
         case ConfigDataType.Text:
            formattedOrderItems.Add(string.Format("[{0}]", valueColumnName));
            break;
         }

         if (unquotedOrderByColumns != null)
         {
            foreach (string col in unquotedOrderByColumns)
            {
               // Skips the value column if it is also in the order list, since it already leads
               // the sort; for Number, value Val and order [Val, Name] the result is ORDER BY
               // CDBL([Val]), [Name].
               if (!col.AreEqual(valueColumnName))
               {
                  formattedOrderItems.Add(string.Format("[{0}]", col));
               }
            }
         }

         var orderCols = new DelimitedString(", ");
         if (formattedOrderItems != null)
         {
            orderCols.AppendRange(formattedOrderItems);
         }

         return string.Format("SELECT * FROM [{0}]", internalViewName)
            + ((orderCols.Length > 0) ? " ORDER BY " + orderCols : "")
            ;
      }

      public static string GetSQL_FormulaList()
      {
         return "SELECT FormulaID, Formula, FormulaType, RuntimeType, RuntimeQueryText" +
            " FROM CT_Formula WHERE PublishSetID = @publishSetId";
      }

      public static string GetSQL_SelectFormula()
      {
         return "SELECT FormulaID, Formula, FormulaType, RuntimeType, RuntimeQueryText, Notes FROM CT_Formula" +
            " WHERE PublishSetID = @publishSetId AND FormulaID = @formulaId";
      }

      /// <summary>
      /// Copies rows between views or tables using the same column list on both sides, so each
      /// source column lands in the destination column of the same name.
      /// </summary>
      public static string GetSQL_InsertSelectAll(string sourceViewName, string destViewName
         , IEnumerable<string> columnList)
      {
         var cols = new DelimitedString(", ");
         cols.AppendRange(columnList.Select(c => c.GetSqlQuotedName()));
         return string.Format("INSERT INTO [{0}] ({1}) SELECT {1} FROM [{2}]"
            , destViewName, cols
            , sourceViewName);
      }

      public static string GetSQL_UpdateListMaster_Type()
      {
         return "UPDATE CT_ListMaster SET DataType = @dataType WHERE PublishSetID = @publishSetId AND ListID = @id";
      }

      public static string GetSQL_UpdateListMaster_ValueColumnName()
      {
         return "UPDATE CT_ListMaster SET ValueColumnName = @valueColumnName WHERE PublishSetID = @publishSetId AND ListID = @id";
      }

      /// <summary>
      /// Inlined-value overload of the parameterised update above; both set the value column name
      /// of one list in one publish set.
      /// </summary>
      public static string GetSQL_UpdateListMaster_ValueColumnName(int publishSetId, string listId, string newValueColumnName)
      {
         return String.Format("UPDATE CT_ListMaster SET ValueColumnName = '{0}' WHERE PublishSetID = {1} AND ListID = '{2}'",
             escapeLiteral(newValueColumnName), publishSetId, escapeLiteral(listId));
      }

      public static string GetSQL_UpdateListMaster_Dependency()
      {
         return "UPDATE CT_ListMaster SET DependencyType = @dependencyType, DependsOn = @dependsOn"
            + ", Behavior = @behavior WHERE PublishSetID = @publishSetId AND ListID = @id";
      }

      public static string GetSQL_UpdateLookupMaster_Op()
      {
         return "UPDATE CT_LookupMaster SET ComparisonOp = @comparisonOp WHERE PublishSetID = @publishSetId"
            + " AND LookupID = @id";
      }

      /// <summary>
      /// The master table and its ID column are supplied by the caller, so this one statement
      /// serves every master table that has a Metadata column; GetSQL_UpdateTableMaster_Notes does
      /// the same for Notes.
      /// </summary>
      public static string GetSQL_UpdateTableMaster_Metadata(string masterTableName, string masterTableIdColumnName)
      {
         return String.Format("UPDATE [{0}] SET Metadata = @metadata WHERE PublishSetID = @publishSetId AND [{1}] = @id"
            , masterTableName, masterTableIdColumnName);
      }

      public static string GetSQL_UpdateTableMaster_Notes(string masterTableName, string masterTableIdColumnName)
      {
         return String.Format("UPDATE [{0}] SET Notes = @notes WHERE PublishSetID = @publishSetId AND [{1}] = @id"
            , masterTableName, masterTableIdColumnName);
      }

      public static string GetSQL_UpdateListMaster_Behavior()
      {
         return "UPDATE CT_ListMaster SET Behavior = @behavior WHERE PublishSetID = @publishSetId"
            + " AND ListID = @id";
      }

      public static string GetSQL_UpdateTableMaster_ColumnMappings(string masterTableName
         , string masterTableIdColumnName, string columnMappingsColumnName)
      {
         // Placeholder {1} is the mappings column and {2} the ID column, the reverse of the
         // parameter order in the signature.
         return String.Format("UPDATE [{0}] SET [{1}] = @columnMappings WHERE PublishSetID = @publishSetId AND [{2}] = @id"
            , masterTableName, columnMappingsColumnName, masterTableIdColumnName);
      }

      /// <summary>
      /// Updates SourceType, RefreshType and Source together, so the caller must bind all three
      /// even when only one changes.
      /// </summary>
      public static string GetSQL_UpdateTableMaster_Source(string masterTableName
         , string masterTableIdColumnName)
      {
         return String.Format("UPDATE [{0}] SET SourceType = @sourceType, RefreshType = @refreshType, Source = @source WHERE PublishSetID = @publishSetId AND [{1}] = @id"
            , masterTableName, masterTableIdColumnName);
      }

      public static string GetSQL_UpdateQueryMaster_Source()
      {
         // Unlike GetSQL_UpdateTableMaster_Source, CT_QueryMaster has no RefreshType set here,
         // only SourceType and Source.
         return "UPDATE [CT_QueryMaster] SET SourceType = @sourceType, Source = @source WHERE PublishSetID = @publishSetId"
            + " AND [QueryID] = @id";
      }

      public static string GetSQL_UpdateOptionQuery_Source()
      {
         return "UPDATE [CT_OptionQuery]"
            + " SET [QueryType] = @queryType"
            + "   ,[ConnectionID] = @connectionId"
            + "   ,[OptionID] = @optionId"
            + "   ,[Query] = @query"
            + "   ,[ColumnInfo] = @columnInfo"
            + "   ,[Notes] = @notes"
            + " WHERE [PublishSetID] = @publishSetId AND [QueryID] = @id";
      }

      public static string GetSql_UpdateInboundPropQuery_Source()
      {
         return "UPDATE CT_InboundPropQueryMaster"
            + " SET [QueryType] = @queryType"
            + "   ,[ConnectionID] = @connectionId"
            + "   ,[IsEnabled] = @isEnabled"
            + "   ,[Query] = @query"
            + "   ,[ColumnInfo] = @columnInfo"
            + "   ,[SeqNo] = @seqNo"
            + "   ,[Environments] = @environments"
            + "   ,[ModelID] = @modelId"
            + "   ,[IntegrationType] = @integrationType"
            + "   ,[Notes] = @notes"
            + " WHERE [PublishSetID] =  @publishSetId AND [QueryID] = @id";
      }

      public static string GetSQL_UpdateExtensionQuery_Source()
      {
         return "UPDATE [CT_ExtensionQuery]"
            + "SET [QueryType]          = @queryType"
            + "   ,[ConnectionID]       = @connectionId"
            + "   ,[Query]              = @query"
            + "   ,[ColumnSeriesID]     = @columnSeriesId"
            + "   ,[ColumnModelID]      = @columnModelId"
            + "   ,[ColumnCategoryID]   = @columnCategoryId"
            + "   ,[ColumnOptionID]     = @columnOptionId"
            + "   ,[IsValidForPicker]   = @isValidForPicker"
            + "   ,[IsValidForRuleFlag] = @isValidForRuleFlag"
            + "   ,[ColumnInfo]         = @columnInfo"
            + "   ,[Notes]              = @notes"
            + " WHERE [PublishSetID] = @publishSetId AND [QueryID] = @id";
      }

      /// <summary>
      /// Repoints category-property rows whose V1 names the renamed table, limited to rows whose
      /// Source equals the bound table type so an ID shared with another kind of table is left
      /// alone.
      /// </summary>
      public static string GetSQL_UpdateForRenamedTable()
      {
         return "UPDATE CT_CatProp SET V1 = @newId WHERE PublishSetID = @publishSetId AND V1 = @oldId"
            + " AND Source = @tableType";
      }

      public static string GetSQL_SelectLookupUsage()
      {
         // Covers every publish set: there is no PublishSetID condition, and PublishSetID is
         // returned so each usage can be told apart.
         return "SELECT PublishSetID, CatID, PropID FROM CT_CatProp"
            + " WHERE Source = 'Lookup' AND V1 = @lookupId";
      }

      /// <summary>
      /// The CT_CatPropLookup statements identify a row by publish set, category, property and
      /// index column name, with every string value inlined as an escaped literal.
      /// </summary>
      public static string GetSQL_DeleteCatPropLookupRow(int publishSetId, string catId, string propId, string indexColumnName)
      {
         return String.Format(@"DELETE FROM CT_CatPropLookup WHERE PublishSetID = {0} AND CatID = '{1}' AND PropID = '{2}' AND IndexColumnName = '{3}'"
            ,publishSetId, escapeLiteral(catId), escapeLiteral(propId), escapeLiteral(indexColumnName));
      }

      public static string GetSQL_DeleteCatPropLookupRows(int publishSetId, string catId, string propId)
      {
         return String.Format(@"DELETE FROM CT_CatPropLookup WHERE PublishSetID = {0} AND CatID = '{1}' AND PropID = '{2}'"
            ,publishSetId, escapeLiteral(catId), escapeLiteral(propId));
      }

      public static string GetSQL_InsertCatPropLookup(int publishSetId, string catId, string propId, string indexColumnName, int seqNo)
      {
         // IndexPropID is always inserted as NULL.
         return String.Format(@"INSERT INTO CT_CatPropLookup ( PublishSetID, CatID, PropID, IndexColumnName, SeqNo, IndexPropID ) VALUES ( {0}, '{1}', '{2}', '{3}', {4}, NULL )"
            ,publishSetId, escapeLiteral(catId), escapeLiteral(propId), escapeLiteral(indexColumnName), seqNo);
      }

      public static string GetSQL_UpdateCatPropLookupRow(int publishSetId, string catId, string propId, string indexColumnName, string originalIndexColumnName
         , int seqNo)
      {
         // The row is found by its original index column name, so renaming the index column and
         // changing SeqNo happen in one statement.
         return String.Format(@"UPDATE CT_CatPropLookup SET IndexColumnName = '{0}', SeqNo = {1} WHERE PublishSetID = {2} AND CatID = '{3}' AND PropID = '{4}' AND IndexColumnName = '{5}'"
            , escapeLiteral(indexColumnName), seqNo, publishSetId, escapeLiteral(catId), escapeLiteral(propId), escapeLiteral(originalIndexColumnName));
      }

      /// <summary>
      /// Clears both the table reference (V1) and the column reference (V3) for every property that
      /// used the named source table.
      /// </summary>
      public static string GetSQL_UpdateCatPropTableRefToNull(int publishSetId, string sourceType, string sourceName)
      {
         return string.Format("UPDATE CT_CatProp SET V1 = NULL, V3 = NULL WHERE PublishSetID = {0} AND Source = '{1}' AND V1 = '{2}'"
            , publishSetId, escapeLiteral(sourceType), escapeLiteral(sourceName));
      }

      public static string GetSQL_UpdateCatPropTableColumnRefName(int publishSetId, string sourceType, string sourceName
         , string oldColumnName, string newColumnName)
      {
         // Placeholder {4} is the new column name and {3} the old one; only rows pointing at both
         // the given table and the old column change.
         return string.Format("UPDATE CT_CatProp SET V3 = '{4}' WHERE PublishSetID = {0} AND Source = '{1}' AND V1 = '{2}' AND V3 = '{3}'"
            , publishSetId, escapeLiteral(sourceType), escapeLiteral(sourceName), escapeLiteral(oldColumnName), escapeLiteral(newColumnName));
      }

      public static string GetSQL_UpdateCatPropTableColumnRefToNull(int publishSetId, string sourceType, string sourceName
         , string columnName)
      {
         return string.Format("UPDATE CT_CatProp SET V3 = NULL WHERE PublishSetID = {0} AND Source = '{1}' AND V1 = '{2}' AND V3 = '{3}'"
            , publishSetId, escapeLiteral(sourceType), escapeLiteral(sourceName), escapeLiteral(columnName));
      }

      public static string GetSQL_UpdateCatPropForRenamedTable(int publishSetId, string newId, string oldId, string tableType)
      {
         return string.Format("UPDATE CT_CatProp SET V1 = '{0}' WHERE PublishSetID = {1} AND V1 = '{2}' AND Source = '{3}'"
            , escapeLiteral(newId), publishSetId, escapeLiteral(oldId), escapeLiteral(tableType));
      }

      public static string GetSQL_UpdateCatPropOverrideListForRenamedList(int publishSetId, string newId, string oldId)
      {
         // Builds the statement by concatenation inside string.Format, so the escaped IDs end up
         // in the format string itself.
         return string.Format("UPDATE CT_CatProp SET OverrideList = '" + escapeLiteral(newId) + "'" +
            string.Format(" WHERE PublishSetID = {0}", publishSetId) + " AND OverrideList = '" + escapeLiteral(oldId) + "'");
      }
      /// <summary>
      /// Same rename as the method above, applied to CT_Property instead of CT_CatProp; both are
      /// needed for rows at property and category-property level.
      /// </summary>
      public static string GetSQL_UpdatePropOverrideListForRenamedList(int publishSetId, string newId, string oldId)
      {
         return string.Format("UPDATE CT_Property SET OverrideList = '" + escapeLiteral(newId) + "'" +
            string.Format(" WHERE PublishSetID = {0}", publishSetId) + " AND OverrideList = '" + escapeLiteral(oldId) + "'");
      }

      public static string GetSQL_UpdateCatForRenamedRuntimeList(int publishSetId, string newId, string oldId)
      {
         return string.Format("UPDATE CT_Category SET RuntimeList = '{0}' WHERE PublishSetID = {1} AND RuntimeList = '{2}'"
            , escapeLiteral(newId), publishSetId, escapeLiteral(oldId));
      }

      public static string GetSQL_UpdateSeriesCatForRenamedRuntimeList(int publishSetId, string newId, string oldId)
      {
         return string.Format("UPDATE CT_SeriesCat SET RuntimeList = '{0}' WHERE PublishSetID = {1} AND RuntimeList = '{2}'"
            , escapeLiteral(newId), publishSetId, escapeLiteral(oldId));
      }

      public static string GetSQL_UpdateCatTableQueryRefToNull(int publishSetId, string queryId)
      {
         return string.Format("UPDATE CT_Category SET QueryID = NULL WHERE PublishSetID = {0} AND QueryID = '{1}'"
            , publishSetId, escapeLiteral(queryId));
      }

      public static string GetSQL_UpdateSeriesCatTableQueryRefToNull(int publishSetId, string queryId)
      {
         return string.Format("UPDATE CT_SeriesCat SET QueryID = NULL WHERE PublishSetID = {0} AND QueryID = '{1}'"
            , publishSetId, escapeLiteral(queryId));
      }

      public static string GetSQL_UpdateRuntimeTableSourceForRename(int publishSetId, string newId)
      {
         // Matches on ListID = newId, so it must run after the list's own ID has been renamed; it
         // points Source at the formula named with the RuntimeListFormula_ prefix, matching
         // GetSQL_RenameRuntimeListFormula.
         return string.Format("UPDATE CT_ListMaster SET Source = 'RuntimeListFormula_{0}' WHERE PublishSetID = {1} AND ListID = '{0}' AND Source IS NOT NULL"
            , escapeLiteral(newId), publishSetId);
      }

      public static string GetSQL_UpdateQuerySourceForRename(int publishSetId, string newId)
      {
         // Same ordering rule as the list version: it matches QueryID = newId and sets Source to
         // the QueryFormula_-prefixed name used by GetSQL_RenameQueryFormula.
         return string.Format("UPDATE CT_QueryMaster SET Source = 'QueryFormula_{0}' WHERE PublishSetID = {1} AND QueryID = '{0}' AND Source IS NOT NULL"
            , escapeLiteral(newId), publishSetId);
      }

      /// <summary>
      /// Renames the list's backing formula and replaces the first occurrence of the old formula
      /// name inside the formula text.
      /// </summary>
      public static string GetSQL_RenameRuntimeListFormula(int publishSetId, string newId, string oldId)
      {
         string newIdFormatted = "RuntimeListFormula_" + newId;
         string oldIdFormatted = "RuntimeListFormula_" + oldId;
         // The length {3} is taken from the unescaped name, which is the text the escaped literal
         // denotes. For old ID A the name RuntimeListFormula_A is 20 long; in x
         // RuntimeListFormula_A y (length 24) INSTR gives 3, so the result is MID(…,1,2), the new
         // name, then MID(…,23,2), i.e. x, new name, y. Text without the old name is kept by the
         // IIF.
         return String.Format(@"UPDATE CT_Formula SET FormulaID = '{0}',     " +
            "Formula = IIF(INSTR(Formula, '{2}') > 0, MID(Formula, 1, INSTR(Formula, '{2}') - 1) & '{0}' & MID(Formula, INSTR(Formula, '{2}') + {3}, LEN(Formula) - INSTR(Formula, '{2}') - {3} + 1), Formula)" +
            " WHERE PublishSetID = {1} AND FormulaID = '{2}'",
             escapeLiteral(newIdFormatted), publishSetId, escapeLiteral(oldIdFormatted), oldIdFormatted.Length);
      }

      /// <summary>
      /// Same replacement as GetSQL_RenameRuntimeListFormula with the QueryFormula_ prefix; the
      /// length is again that of the prefixed old name.
      /// </summary>
      public static string GetSQL_RenameQueryFormula(int publishSetId, string newId, string oldId)
      {
         string newIdFormatted = "QueryFormula_" + newId;
         string oldIdFormatted = "QueryFormula_" + oldId;
         return String.Format(@"UPDATE CT_Formula SET FormulaID = '{0}',     " +
            "Formula = IIF(INSTR(Formula, '{2}') > 0, MID(Formula, 1, INSTR(Formula, '{2}') - 1) & '{0}' & MID(Formula, INSTR(Formula, '{2}') + {3}, LEN(Formula) - INSTR(Formula, '{2}') - {3} + 1), Formula)" +
            " WHERE PublishSetID = {1} AND FormulaID = '{2}'",
             escapeLiteral(newIdFormatted), publishSetId, escapeLiteral(oldIdFormatted), oldIdFormatted.Length);
      }

      public static string GetSQL_DeleteBackingFormula(int publishSetId, string formulaId)
      {
         // Escapes inline with Replace rather than escapeLiteral, so a null formulaId throws here
         // instead of formatting.
         return string.Format("DELETE FROM CT_Formula WHERE PublishSetID = {0} AND FormulaID = '{1}'"
            , publishSetId, formulaId.Replace("'", "''"));
      }

      /// <summary>
      /// Rewrites formula references of the form [&amp;List:id;View] or [&amp;Lookup:id;View]; List
      /// tables use List and every other table type uses Lookup, so for list Colors the match text
      /// is [&amp;List:Colors;View].
      /// </summary>
      public static string GetSQL_RenameQueryRuntimeDependencies(ConfigTableBase table, string newId, string oldId)
      {
         string tableTypeRef = (table.TableType == ConfigTableType.List) ? "List" : "Lookup";
         string oldIdMatchString = string.Format("[&{0}:{1};View]", tableTypeRef, oldId);
         string newIdMatchString = string.Format("[&{0}:{1};View]", tableTypeRef, newId);
         // Applies to every formula in every publish set that contains the old reference; each row
         // has only its first occurrence replaced, using LEN of the match text to skip past it.
         return string.Format(@"UPDATE CT_Formula SET Formula = MID(Formula, 1, INSTR(Formula, '{0}') -1) + '{1}' + MID(Formula, INSTR(Formula, '{0}') + LEN('{0}'), LEN(Formula) - INSTR(Formula, '{0}') - LEN('{0}') + 1) WHERE INSTR(Formula, '{0}') > 0", escapeLiteral(oldIdMatchString), escapeLiteral(newIdMatchString));
      }

      public static string GetSQL_GetRowCount(string internalTableName)
      {
         return string.Format("SELECT COUNT(*) FROM [{0}]", internalTableName);
      }

      internal static string GetCatPropAssignment()
      {
         return @"
SELECT CatID, PropID, ModelSpecific
FROM CT_CatProp
WHERE  PublishSetID = @publishSetID
   AND CatID = @catID
   AND PropID = @propID";
      }

      internal static string GetCatPropAssignments()
      {
         return @"
               SELECT CatID, PropID, ModelSpecific
               FROM CT_CatProp
               WHERE PublishSetID = @publishSetID
                  AND ModelSpecific = @propertyAssignLevel";
      }

      /// <summary>
      /// Produces a comma-separated list of the quoted IDs from KnownProperty.ShouldNotBeLocalized,
      /// used inside the NOT IN clause of GetSQL_SelectLangTable.
      /// </summary>
      private static string buildUnlocalizablePropIdList()
      {
         return String.Join(",", KnownProperty.ShouldNotBeLocalized.Select(p => "'" + p + "'"));
      }

      /// <summary>
      /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Brien
      /// becomes O''Brien; null is passed through as null.
      /// </summary>
      private static string escapeLiteral(string value)
      {
         return (value == null) ? null : value.Replace("'", "''");
      }
   }
}
