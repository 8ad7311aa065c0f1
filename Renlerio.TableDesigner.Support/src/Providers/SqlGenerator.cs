using Renlerio.Common.Utility;
using Renlerio.DesignCenter.Common.Data;
using Renlerio.TableDesigner.Support.DatabaseHelpers;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.ModelInboundProperties.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Providers
{
   /// <summary>
   /// Every member is static and returns new text or a new command on each call, so nothing is
   /// cached between calls. The GetCommand_ methods leave execution and disposal of the returned
   /// OleDbCommand to the caller.
   /// </summary>
   internal static class SqlGenerator
   {
      /// <summary>
      /// Stored already bracketed, so it is written into SQL directly and never passed through
      /// bracketName. CreateTable, CreateView, CreateDerivedView and GetCopyStatementForTable all
      /// put it first in their column lists. ColumnDefinition filters on the unbracketed name
      /// '_ID_' instead.
      /// </summary>
      public const string PrimaryKeyColumnName = "[_ID_]";

      #region DDL

      /// <summary>
      /// Gets a string containing the SQL statement for creating a config table.
      /// </summary>
      /// <param name="name">The name of the table</param>
      /// <param name="schemaName">The name of the schema that the table belongs to.</param>
      /// <param name="tableName">The name of the table to be created.</param>
      /// <param name="isList">Indicates whether the table is a List table</param>
      /// <param name="isLocalizedList">Indicates whether the table is a Localized List table</param>
      /// <param name="initialColumns">List of the initial columns to create.</param>
      /// <returns>The DDL statement for creating the table.</returns>
      public static string CreateTable(string name, string schemaName, string tableName, bool isList, bool isLocalizedList, IEnumerable<ConfigTableColumnDef> initialColumns)
      {
         // sb collects the column definitions, indexColumns collects the bracketed names of
         // indexed columns for one combined index, and constraintColumns collects the primary key
         // columns.
         StringBuilder sb = new StringBuilder();
         DelimitedString indexColumns = new DelimitedString( ", " );
         DelimitedString constraintColumns = new DelimitedString( "," );
         // The primary key always starts with the row id column; for localized lists [LangID] is
         // added next, so each item can hold one row per language, giving the key
         // ([_ID_],[LangID]).
         constraintColumns.Append(PrimaryKeyColumnName);

         if ( isLocalizedList )
         {
            constraintColumns.Append( "[LangID]" );
         }

         // The table name is bracketed but schemaName is used as given. Every column fragment
         // appended below ends in ", ", which lets the CONSTRAINT clause follow without a dangling
         // comma even when initialColumns is empty.
         sb.AppendFormat( "CREATE TABLE {0}.{1} ( {2} UNIQUEIDENTIFIER, ", schemaName, bracketName( tableName ), PrimaryKeyColumnName );

         // The flags are tested in this order, so a column carrying several special flags is
         // treated as ListSeqNo first, then ListValue, then LangKey; only columns with none of
         // them go through GetColumnDdl.
         foreach ( ConfigTableColumnDef column in initialColumns )
         {
            if (column.SpecialColumn.HasFlag(SpecialColumnFlags.ListSeqNo))
            {
               // Sequence numbers are always int NOT NULL whatever their DataType. IsIndex is left
               // untouched, so the column's own setting decides whether it joins the index.
               sb.AppendFormat("{0} int NOT NULL, ", bracketName(column.Name));
            }
            else if (column.SpecialColumn.HasFlag(SpecialColumnFlags.ListValue))
            {
                // The list value column gets its type from getSqlDataType and is forced NOT NULL.
                // Setting IsIndex on the passed definition makes it part of the combined index,
                // and the caller sees the changed flag after this method returns.
                sb.AppendFormat("{0} {1} NOT NULL, ", bracketName(column.Name), getSqlDataType(column));
                column.IsIndex = true;
            }
            else if ( column.SpecialColumn.HasFlag( SpecialColumnFlags.LangKey ) )
            {
               // Language key columns are fixed at nvarchar(15) NOT NULL and cleared from
               // indexing; as with ListValue, this changes the caller's column definition object.
               sb.AppendFormat( "{0} {1} NOT NULL, ", bracketName( column.Name ), "nvarchar(15)" );
               column.IsIndex = false;
            }
            else
            {
               // Ordinary columns are NOT NULL only when IsIndex is set (see GetColumnDdl).
               sb.AppendFormat( "{0}, ", GetColumnDdl( column ) );
            }

            // IsIndex is read after the branches above may have changed it, so ListValue columns
            // are always indexed here and LangKey columns never are.
            if ( column.IsIndex )
            {
               indexColumns.Append( bracketName( column.Name ) );
            }
         }
#pragma warning disable CS1690 // Accessing a member on a field of a marshal-by-reference class may cause a runtime exception
         // The constraint is named pk_ plus tableName, a pattern GetCommand_RenamePrimaryKey
         // relies on. Example: schema dbo, table T, one unindexed Text column Name gives "CREATE
         // TABLE dbo.[T] ( [_ID_] UNIQUEIDENTIFIER, [Name] nvarchar(255) NULL, CONSTRAINT [pk_T]
         // PRIMARY KEY NONCLUSTERED ([_ID_])   ); ".
         string statement = $"{sb}{getKeyConstraintStatement(tableName, constraintColumns)}{"  ); "}";
#pragma warning restore CS1690 // Accessing a member on a field of a marshal-by-reference class may cause a runtime exception


         // An index is appended only when at least one column was indexed. It is named idx_ plus
         // tableName and shares the same batch string as the CREATE TABLE; GetCommand_RenameIndex
         // expects this name.
         if ( indexColumns.Length > 0 )
         {
            statement += string.Format( "CREATE INDEX {0} ON {1}.{2} ({3});", bracketName( "idx_" + tableName ), schemaName, bracketName( tableName ), indexColumns );
         }

        return statement ;
      }

      /// <summary>
      /// Returns an empty string when keyColumns is empty, even if additionalColumns has entries,
      /// so getIndexStatements can concatenate the results without checking them. Example: name
      /// idx_1, schema dbo, table T, clustered, keys A and B, include C gives "CREATE CLUSTERED
      /// INDEX [idx_1] on dbo.[T] ([A],[B]) INCLUDE ([C]);".
      /// </summary>
      public static string CreateIndex( string name, string schemaName, string tableName, bool isClustered, IEnumerable<string> keyColumns, IEnumerable<string> additionalColumns )
      {
         StringBuilder sb = new StringBuilder();
         // Each key and included column name is bracketed; the anonymous objects only carry the
         // projected value to the second Select.
         var keyColsWithBrackets = keyColumns.Select( col => new { inputValue = col, outputVal = bracketName( col ) } ).Select( a => a.outputVal );
         var additionalColsWithBrackets = additionalColumns.Select( col => new { inputValue = col, outputVal = bracketName( col ) } ).Select( a => a.outputVal );

         var indexColumns = DelimitedString.Build( keyColsWithBrackets, "," );
         var nonIndexColumns = DelimitedString.Build( additionalColsWithBrackets, "," );

         if ( indexColumns.Length > 0 )
         {
            sb.AppendFormat( "CREATE {4} INDEX {0} on {1}.{2} ({3})", bracketName( name ), schemaName, bracketName( tableName ), indexColumns, isClustered ? "CLUSTERED" : "NONCLUSTERED" );

            if ( nonIndexColumns.Length > 0 )
            {
               sb.AppendFormat( " INCLUDE ({0})", nonIndexColumns );
            }

            sb.Append( ";" );
         }

         return sb.ToString();
      }

      /// <summary>
      /// Produces one CREATE INDEX per entry of table.Metadata.EnumIndexes, concatenated into a
      /// single batch. It returns an empty string when the table has no metadata or no declared
      /// indexes.
      /// </summary>
      private static string getIndexStatements( ConfigTableBase table, string schemaName, string tableName )
      {
         string statement = string.Empty;

         if ( table.Metadata != null && table.Metadata.EnumIndexes.Any() )
         {
            StringBuilder sb = new StringBuilder();
            int i = 1;

            foreach ( var index in table.Metadata.EnumIndexes )
            {
               // Index names depend only on position (idx_1, idx_2, ...), so reordering
               // EnumIndexes changes which definition gets which name.
               var indexName = $"idx_{i++}";
               sb.Append( CreateIndex( indexName, schemaName, tableName, index.IsClustered, index.KeyColumns, index.AdditionalColumns ) );
            }

            statement = sb.ToString();
         }

         return statement;
      }

      /// <summary>
      /// Localized tables (ConfigLang) are created from their internal column definitions; other
      /// tables use GetColumnDefs. The table name is built with publishSetIdPlaceholder, so the
      /// returned DDL still contains the placeholder for the caller to replace. Only ConfigListLang
      /// tables get LangID in their primary key.
      /// </summary>
      public static string CreateTableForPublish( DesignableTableBase table, string schemaName, string publishSetIdPlaceholder )
      {
         ConfigLang langTable = table as ConfigLang;
         IEnumerable<ConfigTableColumnDef> columnDefs = langTable == null ? table.GetColumnDefs() : langTable.GetInternalColumnDefs();
         string sqlTableName = ConfigTableProviderBase.BuildInternalTableName(table, publishSetIdPlaceholder);

         string statement = CreateTable( table.Id, schemaName, sqlTableName, table.TableType == ConfigTableType.List, table is ConfigListLang, columnDefs );
         return statement;
      }

      /// <summary>
      /// The cast throws InvalidCastException when table is not a DesignableTableBase. The returned
      /// text is empty when the table declares no indexes.
      /// </summary>
      public static string CreateIndexesForPublish( ConfigTableBase table, string schemaName, string publishSetIdPlaceholder )
      {
         string tableName = ConfigTableProviderBase.BuildInternalTableName( (DesignableTableBase)table, publishSetIdPlaceholder );
         string statement = getIndexStatements( table, schemaName, tableName );

         return statement;
      }

      /// <summary>
      /// Opens its own connection to list the table's columns from sys.all_columns in column_id
      /// order, then builds an explicit SELECT of them. The lookup passes tableName as a parameter,
      /// but the FROM clause inserts it as written, so it must already be a valid, possibly
      /// schema-qualified, SQL name.
      /// </summary>
      public static string GetSelectStatementForTable( string connectionString, string tableName )
      {
         StringBuilder sb = new StringBuilder( "SELECT " );
         // Despite its name, first becomes true once a column has been written; it stops a comma
         // from coming before the first column and shows at the end whether any column was found.
         bool first = false;

         using ( var cn = new OleDbConnection( connectionString ) )
         {
            cn.Open();

            var cmd = cn.CreateCommand();
            // OleDb binds "?" markers by position, so the name given to AddWithValue only labels
            // the parameter.
            cmd.CommandText = "SELECT name FROM sys.all_columns WHERE object_id = object_id(? /*@tableName*/) ORDER BY column_id";
            cmd.Parameters.AddWithValue( "@tableName", tableName );

            using ( var reader = cmd.ExecuteReader() )
            {
               while ( reader.Read() )
               {
                  string columnName = reader.GetString( 0 );

                  sb.AppendFormat( "{0}{1}", first ? ", " : string.Empty, bracketName( columnName ) );
                  first = true;
               }
            }

            // When object_id finds nothing, or the object has no columns, the reader returns no
            // rows and the method throws instead of returning "SELECT  FROM ...".
            if ( !first )
            {
               throw new InvalidOperationException( "Table has no columns defined:  " + tableName );
            }

            sb.AppendFormat( " FROM {0}", tableName );
         }

         return sb.ToString();
      }

      public static string SelectStringsTableAll(ConfigLangStrings stringsTable, string tableSchema)
      {
         // Selects every non-language column except the publish set id. The column named Value is
         // aliased as Default, which matches the Default column that
         // GetSelectStatementForLangTable produces for the same data.
         var columns = stringsTable.GetNonLangColumns().Where( c => !c.IsPublishSetId ).Select( c => { return c.Name.IsEqualTo( "Value" ) ? $"{"Value".GetSqlQuotedName()} AS {"Default".GetSqlQuotedName()}" : c.Name.GetSqlQuotedName(); } );
         string statement = $"SELECT { DelimitedString.Build( columns, ", " ) } FROM {tableSchema}.{stringsTable.BaseTableName.GetSqlQuotedName()}";
         return statement;
      }

      public static string GetDeleteStatementForTable( string tableName )
      {
         // There is no WHERE clause, so every row of tableName is removed; the name is inserted
         // exactly as passed.
         string statement = string.Format( "DELETE FROM {0}", tableName );
         return statement;
      }

      public static string RetrieveFormulaList()
      {
         return "SELECT FormulaID, Formula, FormulaType, RuntimeType, RuntimeQueryText FROM dbo.CT_Formula WHERE PublishSetID = ? /*@publishSetId*/";
      }

      public static string GetSelectStatementForFormula()
      {
         return "SELECT FormulaID, Formula, FormulaType, RuntimeType, RuntimeQueryText, Notes FROM dbo.CT_Formula WHERE PublishSetID = ? /*@publishSetId*/ AND FormulaID = ? /*@formulaId*/";
      }

      /// <summary>
      /// With specifyId the text has two markers, bound in the order publishSetId, then id; without
      /// it, only publishSetId. The same pattern holds for the other GetSQL_Select methods below.
      /// </summary>
      public static string GetSQL_SelectQueryMaster( bool specifyId )
      {
         return "SELECT QueryID, SourceType, Source, ColumnMappings, Notes FROM dbo.CT_QueryMaster WHERE PublishSetID = ? /*@publishSetId*/" + ( specifyId ? " AND QueryID = ? /*@id*/" : string.Empty ) + " ORDER BY QueryID";
      }

      public static string GetSQL_SelectExtensionQuery( bool specifyId )
      {
         return "SELECT QueryID, QueryType, ConnectionID, Query, ColumnSeriesID, ColumnModelID, ColumnCategoryID, ColumnOptionID, IsValidForPicker, IsValidForRuleFlag, ColumnInfo, Notes FROM dbo.CT_ExtensionQuery WHERE PublishSetID = ? /*@publishSetId*/" + ( specifyId ? " AND [QueryID] = ? /*@id*/" : string.Empty ) + " ORDER BY QueryID";
      }

      public static string GetSQL_SelectOptionQuery( bool specifyId )
      {
         return "SELECT QueryID, QueryType, ConnectionID, OptionID, Query, ColumnInfo, Notes FROM dbo.CT_OptionQuery WHERE PublishSetID = ? /*@publishSetId*/" + ( specifyId ? " AND [QueryID] = ? /*@id*/" : string.Empty ) + " ORDER BY QueryID";
      }

      public static string GetSQL_SelectInboundPropQuery( bool specifyId )
      {
         return "SELECT QueryID, QueryType, ConnectionID, IsEnabled, Query, ColumnInfo, SeqNo, Environments, ModelID, IntegrationType, Notes FROM dbo.CT_InboundPropQueryMaster WHERE PublishSetID = ? /*@publishSetId*/" + ( specifyId ? " AND [QueryId] = ? /*@id*/" : string.Empty ) + " ORDER BY QueryID";
      }

      public static string GetSql_NextInboundPropQuerySeqNo()
      {
         // MAX returns NULL when the publish set has no rows, so the caller receives DBNull rather
         // than a number.
         return "SELECT MAX(SeqNo) FROM dbo.CT_InboundPropQueryMaster WHERE PublishSetID = ? /*@publishSetId*/";
      }
      #endregion

      /// <summary>
      /// Build a select statement for a localized table.
      /// </summary>
      /// <param name="langTable">The table to select from.</param>
      /// <param name="enabledLangIds">A list of the enabled language IDs.</param>
      /// <returns>A SQL statement string.</returns>
      public static string GetSelectStatementForLangTable( ConfigLang langTable, IEnumerable<string> enabledLangIds, IEnumerable<TableViewFilter> filters = null)
      {
         // The values held here have already passed through GetSqlQuotedName. They are used as
         // identifiers and with the prefixes x., t., tl., p., pvt. and t2. below.
         string[] keyColsWithoutBrackets = langTable.KeyColumnNames.Select( c => c.GetSqlQuotedName() ).ToArray();
         // The enabled languages are materialized once; their order fixes the order of the pivoted
         // language columns in the result.
         string[] enabledLangArray = enabledLangIds.ToArray();
         string[] enabledLangIdsWithBrackets = enabledLangArray.Select( c => c.GetSqlQuotedName() ).ToArray();
         // Each sequence number entry adds one select expression after the language columns and
         // one join clause after the base-table join.
         var seqNos = SeqNoInfo.GetForLangTable( langTable );

         string keyColumnList = DelimitedString.Build( keyColsWithoutBrackets, ", " );
         string xKeyColumnList = DelimitedString.Build( keyColsWithoutBrackets.Select( c => "x." + c ), ", " );
         string valueColumn = langTable.InternalColumnName.GetSqlQuotedName();
         // When IsOptionPropInitValue is set, the base table rows (t2) are joined to CT_Property
         // and, optionally, CT_CatProp, so that optionPropWhere can test the effective data type
         // and source. In this mode the base table must expose PropID, CatID, TypeData and
         // PublishSetID.
         string optionPropJoin = langTable.IsOptionPropInitValue
            ? "INNER JOIN CT_Property p2 ON p2.[PublishSetID] = t2.[PublishSetID] AND p2.[PropID] = t2.[PropID] LEFT OUTER JOIN CT_CatProp cp ON cp.[PublishSetID] = t2.[PublishSetID] AND cp.[CatID] = t2.[CatID] AND cp.[PropID] = t2.[PropID]"
            : string.Empty;
         // Keeps only rows whose effective type is Text and whose effective source is not List;
         // ISNULL prefers the row's or category's own value over the property default. It also
         // excludes the property ids returned by buildUnlocalizablePropIdList.
         string optionPropWhere = langTable.IsOptionPropInitValue
            ? $"WHERE (ISNULL(t2.[TypeData], p2.[TypeData]) = 'Text' AND ISNULL(cp.[Source], p2.[Source]) <> 'List') AND (p.[PropID] NOT IN ({buildUnlocalizablePropIdList()}))"
            : string.Empty;

         // Lang_CTE cross joins every base-table key with every CT_Lang row, then left joins the
         // stored translations, so a missing translation yields NULL perlang; each key and
         // language pair gets a rowid. PIVOT takes MIN(rowid) per language, and each language
         // column then joins back to Lang_CTE on that rowid to fetch the text. With key [ID] and
         // languages en and fr, the output columns are p.[ID], t2.<value> AS [Default], p.[en],
         // p.[fr], followed by any sequence columns, ordered by key.
         string statement =
            "\r\n" +
            $"WITH Lang_CTE ({keyColumnList}, LangID, perlang, rowid)\r\n" +
            "AS (\tSELECT\tTOP 100 PERCENT\r\n" +
            $"            {xKeyColumnList}, x.LangID, tl.{valueColumn} AS perlang,\r\n" +
            $"            ROW_NUMBER() OVER(ORDER BY {xKeyColumnList}, x.LangID) AS rowid\r\n" +
            $"      FROM\t(\tSELECT\t{DelimitedString.Build( keyColsWithoutBrackets.Select( c => "t." + c ), ", " )}, l.LangID\r\n" +
            $"               FROM\tdbo.{langTable.BaseTableName} AS t\r\n" +
            "                     CROSS JOIN dbo.CT_Lang AS l\r\n" +
            "            ) x\r\n" +
            $"            LEFT OUTER JOIN dbo.{langTable.InternalTableName} AS tl\r\n" +
            "               ON  tl.LangID = x.LangID\r\n" +
            $"               AND {DelimitedString.Build( keyColsWithoutBrackets.Select( c => string.Format( "tl.{0} = x.{0}", c ) ), " AND " )}\r\n" +
            $"      ORDER BY {xKeyColumnList}, x.LangID\r\n" +
            ")\r\n" +
            $"SELECT\t{DelimitedString.Build( keyColsWithoutBrackets.Select( c => "p." + c ), ", " )}, t2.{valueColumn} AS {"Default".GetSqlQuotedName()},\r\n" +
            $"      {DelimitedString.Build( enabledLangIdsWithBrackets.Select( c => "p." + c ), ", " )}{String.Concat( seqNos.Select( s => ", " + s.SelectColumnExpression ) )}\r\n" +
            $"FROM\t(\tSELECT\t{DelimitedString.Build( keyColsWithoutBrackets.Select( c => "pvt." + c ), ", " )},\r\n" +
            $"               {DelimitedString.Build( enabledLangArray.Select( c => string.Format( "[cte_{0}].perlang AS [{0}]", c ) ), ",\r\n               " )}\r\n" +
            $"         FROM\t(\tSELECT\t{keyColumnList}, LangID, rowid\r\n" +
            "                  FROM\tLang_CTE\r\n" +
            "               ) src\r\n" +
            $"               PIVOT ( MIN(rowid) FOR LangID IN ({DelimitedString.Build( enabledLangIdsWithBrackets, ", " )}) ) pvt\r\n" +
            $"               {DelimitedString.Build( enabledLangArray.Select( c => string.Format( "LEFT OUTER JOIN Lang_CTE [cte_{0}] ON pvt.[{0}] = [cte_{0}].rowid", c ) ), "\r\n               " )}\r\n" +
            "      ) p\r\n" +
            $"      INNER JOIN dbo.{langTable.BaseTableName} t2\r\n" +
            $"         ON\t{DelimitedString.Build( keyColsWithoutBrackets.Select( c => string.Format( "t2.{0} = p.{0}", c ) ), " AND " )} {optionPropJoin} {getFilterSql( filters )}\r\n" +
            $"      {string.Join( "\r\n", seqNos.Select( s => s.FromTableJoin ) )}\r\n" +
            $"{optionPropWhere}\r\n" +
            $"ORDER BY {keyColumnList}\r\n";

         return statement;
      }

      /// <summary>
      /// Returns an empty string for a null sequence and skips null entries. Each filter becomes "
      /// AND t2.&lt;quoted field&gt; = '&lt;value&gt;'" with single quotes in the value doubled;
      /// CanBeAll also accepts the literal 'All'. Example: field Region, value O'Neil, CanBeAll
      /// gives " AND (t2.&lt;quoted Region&gt; = 'O''Neil' OR t2.&lt;quoted Region&gt; = 'All')".
      /// </summary>
      private static string getFilterSql( IEnumerable<TableViewFilter> filters )
      {
         if (filters == null)
         {
            return string.Empty;
         }

         // A null ValueText becomes null through ?., and string.Format writes null as empty text,
         // so the filter compares the field with ''.
         System.Func<TableViewFilter, string> getFilterString = f => string.Format( f.CanBeAll ? "(t2.{0} = '{1}' OR t2.{0} = 'All')" : "t2.{0} = '{1}'", f.FieldName.GetSqlQuotedName(), f.ValueText?.Replace( "'", "''" ) );

         return string.Concat(filters.Where(f => f != null).Select(f => getFilterString(f)).Select(f => $" AND {f}"));
      }

      /// <summary>
      /// Builds a SELECT statement for a LangTable to get the Value in a specified LangID.
      /// The built statement has params in the order of all Key Columns plus the supplied LangID.
      /// </summary>
      /// <param name="langTable">The LangTable.</param>
      /// <returns>A SELECT statement.</returns>
      public static string SelectLangTableByKey( ConfigLang langTable )
      {
         // Markers follow KeyColumnNames order, one per key column, and the LangID marker comes
         // last.
         string[] keyColsWithBracketsAndEq = langTable.KeyColumnNames.Select( c => c.GetSqlQuotedName() ).Select( c => string.Format( "{0} = ?", c ) ).ToArray();
         string statement = string.Format( "SELECT {1} FROM dbo.{0} WHERE {2} AND LangID = ?",
            langTable.InternalTableName, langTable.InternalColumnName.GetSqlQuotedName(), DelimitedString.Build( keyColsWithBracketsAndEq, " AND " ) );

         return statement;
      }

      /// <summary>
      /// Builds an INSERT statement for a LangTable.
      /// The built statement has params in the order of all Key Columns plus the Value and then the LangID.
      /// </summary>
      /// <param name="langTable">The LangTable.</param>
      /// <returns>An INSERT statement.</returns>
      public static string InsertLangTable( ConfigLang langTable )
      {
         string[] keyColsWithBrackets = langTable.KeyColumnNames.Select( c => c.GetSqlQuotedName() ).ToArray();

         // The markers follow the column list: one per key column, then LangID, then the value
         // column. Example: keys A and B give "INSERT dbo.<table> ([A], [B], LangID, <value>)
         // VALUES ( ?, ?, ?, ? )".
         string statement = string.Format( "INSERT dbo.{0} ({1}, LangID, {2}) VALUES ( {3}, ?, ? )",
            langTable.InternalTableName,
            DelimitedString.Build( keyColsWithBrackets, ", " ),
            langTable.InternalColumnName.GetSqlQuotedName(),
            DelimitedString.Build( keyColsWithBrackets.Select( c => "?" ), ", " ) );

         return statement;
      }

      /// <summary>
      /// Builds an UPDATE statement for a LangTable.
      /// The built statement has params in the order of the Value and then all Key Columns plus the LangID.
      /// </summary>
      /// <param name="langTable">The LangTable.</param>
      /// <returns>An UPDATE statement.</returns>
      public static string UpdateLangTable( ConfigLang langTable )
      {
         IEnumerable<string> keyColsWithBracketsAndEq = langTable.KeyColumnNames.Select( c => c.GetSqlQuotedName() ).Select( c => string.Format( "{0} = ?", c ) );

         string statement = string.Format( "UPDATE dbo.{0} SET {1} = ? WHERE {2} AND LangID = ?",
            langTable.InternalTableName, langTable.InternalColumnName.GetSqlQuotedName(), DelimitedString.Build( keyColsWithBracketsAndEq, " AND " ) );

         return statement;
      }

      /// <summary>
      /// Build a DELETE statement for a LangTable to remove rows for no longer existing keys and LangIDs.
      /// </summary>
      /// <param name="langTable">The LangTable.</param>
      /// <returns>A DELETE statement.</returns>
      public static string DeleteLangTableNulls( ConfigLang langTable )
      {
         // Removes rows where every localized internal column is NULL. List language tables are
         // matched without a publish set, while other language tables need the PublishSetID marker
         // bound first. The WHERE clause is built only from LocalizedInternalColumnNames, so that
         // sequence must not be empty.
         IEnumerable<string> keyColsWithBracketsAndIsNull = langTable.LocalizedInternalColumnNames.Select( c => c.GetSqlQuotedName() ).Select( c => string.Format( "{0} IS NULL", c ) );
         var isListLang = langTable is ConfigListLang;
         string statement = string.Format( isListLang ? "DELETE dbo.{0} WHERE {1}" : "DELETE dbo.{0} WHERE PublishSetID = ? AND {1}", 
            langTable.InternalTableName, DelimitedString.Build( keyColsWithBracketsAndIsNull, " AND " ) );

         return statement;
      }

      /// <summary>
      /// Deletes CT_String_Lang rows of one publish set whose Name no longer exists in CT_String
      /// for the same publish set, using a left join that keeps rows with no match. The single
      /// marker is the publish set id.
      /// </summary>
      public static string CullStringLangTable( string tableSchema )
      {
         string tableName = "CT_String_Lang";
         string statement = string.Format(
@"DELETE sl
   FROM     {0}.{1} sl
            LEFT OUTER JOIN {0}.CT_String s
               ON  s.PublishSetID = sl.PublishSetID
               AND s.[Name] = sl.[Name]
   WHERE    sl.PublishSetID = ?
     AND    s.[Name] IS NULL", tableSchema, tableName );
         return statement;
      }

      

      #region Making DataTable Insert Statement
      /// <summary>
      /// Sets up the adapter so that each inserted DataRow is written, and the row returned by the
      /// trailing SELECT in the insert text flows back into it (UpdatedRowSource.Both), including
      /// the new identity value. InsertCommand must be assigned before the parameters are added to
      /// it. The parameters come from getParametersArray, which walks the columns in the same order
      /// as the "?" markers.
      /// </summary>
      internal static void BuildInsertCommand( OleDbDataAdapter adapter, string tableName, DataTable table, OleDbConnection oleDbConnection )
      {
         adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
         adapter.InsertCommand = createDataTableInsertCommand( table, tableName, oleDbConnection );
         adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.Both;
         adapter.InsertCommand.Parameters.AddRange( getParametersArray( table ) );
      }
      #endregion

      internal static string SetTableNotes( ConfigTableBase table, bool hasNotes )
      {
         // With hasNotes the text holds one marker for the notes; without it Notes is set to NULL
         // and no parameter is needed. The record id is written into the text as a quoted literal.
         string statement = string.Format( "UPDATE dbo.{0} SET [Notes] = {3} WHERE {1} = '{2}'", table.MasterTableName, table.MasterTableIdColumnName, table.MasterTableRecordId, hasNotes ? "? /*@notes*/" : "NULL" );
         return statement;
      }

      #region GetCommand
      public static OleDbCommand GetCommand_DropTable( OleDbConnection cn, string tableNameWithoutSchema )
      {
         var proc = new OleDbCommand();
         // OBJECT_ID with type 'U' matches only a user table, so the DROP runs only when the table
         // exists and otherwise does nothing. The unqualified name is resolved against the
         // connection's default schema.
         proc.CommandText = string.Format( "IF OBJECT_ID(? /*@tableName*/, 'U') IS NOT NULL DROP TABLE {0}", bracketName( tableNameWithoutSchema ) );
         proc.Parameters.AddWithValue("@tableName", tableNameWithoutSchema);
         proc.Connection = cn;
         return proc;
      }
      public static OleDbCommand GetCommand_DropTable( OleDbConnection cn, string schemaName, string tableNameWithoutSchema )
      {
         var proc = new OleDbCommand();
         // The same bracketed, schema-qualified text is both bound for the OBJECT_ID check and
         // used in the DROP, so both refer to the same object.
         string tableNameWithSchema = $"{schemaName}.{bracketName( tableNameWithoutSchema )}";
         proc.CommandText = $"IF OBJECT_ID(? /*@tableNameWithSchema*/, 'U') IS NOT NULL DROP TABLE {tableNameWithSchema}";
         proc.Parameters.AddWithValue("@tableNameWithSchema", tableNameWithSchema);
         proc.Connection = cn;
         return proc;
      }
      public static OleDbCommand GetCommand_DropView( OleDbConnection cn, string viewNameWithoutSchema )
      {
         var proc = new OleDbCommand();
         // Same pattern as GetCommand_DropTable, with type 'V' so only a view is matched.
         proc.CommandText = string.Format( "IF OBJECT_ID(? /*@viewName*/, 'V') IS NOT NULL DROP VIEW {0}", bracketName( viewNameWithoutSchema ) );
         proc.Parameters.AddWithValue("@viewName", viewNameWithoutSchema);
         proc.Connection = cn;
         return proc;
      }
      public static OleDbCommand GetCommand_DropView( OleDbConnection cn, string schemaName, string viewNameWithoutSchema )
      {
         var proc = new OleDbCommand();
         string viewNameWithSchema = $"{schemaName}.{bracketName( viewNameWithoutSchema )}";
         proc.CommandText = $"IF OBJECT_ID(? /*@viewNameWithSchema*/, 'V') IS NOT NULL DROP VIEW {viewNameWithSchema}";
         proc.Parameters.AddWithValue("@viewNameWithSchema", viewNameWithSchema);
         proc.Connection = cn;
         return proc;
      }
      public static OleDbCommand GetCommand_RenameColumn( OleDbConnection cn, string schemaName, string tableNameWithoutSchema, ConfigTableColumnDef renamedColumn )
      {
         // Renames from the column's InitialName to its current Name.
         return GetCommand_RenameColumn( cn, schemaName, tableNameWithoutSchema, renamedColumn.InitialName, renamedColumn.Name );
      }
      public static OleDbCommand GetCommand_RenameColumn( OleDbConnection cn, string schemaName, string tableNameWithoutSchema, string oldColumnName, string newColumnName )
      {
         var proc = new OleDbCommand();
         // sp_rename takes the current column as schema.[table].[column], built here with literal
         // brackets; the new name is passed bare because sp_rename uses it as given.
         var columnName = $"{schemaName}.[{tableNameWithoutSchema}].[{oldColumnName}]";
         proc.CommandText = $"EXEC sp_rename ? /*@column*/, ? /*@newColumnName*/";
         proc.Parameters.AddWithValue("@column", columnName);
         proc.Parameters.AddWithValue("@newColumnName", newColumnName);
         proc.Connection = cn;
         return proc;
      }
      public static OleDbCommand GetCommand_RenameTable( OleDbConnection cn, string schemaName, string tableNameWithoutSchema, string newTableNameWithoutSchema )
      {
         var proc = new OleDbCommand();
         // The new table name carries no schema, because sp_rename keeps the object in its schema.
         // Run this before GetCommand_RenameIndex, which looks the index up under the new table
         // name.
         var tableName = $"{schemaName}.[{tableNameWithoutSchema}]";
         proc.CommandText = $"EXEC sp_rename ? /*@table*/, ? /*@newTableName*/";
         proc.Parameters.AddWithValue("@table", tableName);
         proc.Parameters.AddWithValue("@newTableName", newTableNameWithoutSchema);
         proc.Connection = cn;
         return proc;
      }
      public static OleDbCommand GetCommand_RenamePrimaryKey( OleDbConnection cn, string schemaName, string tableNameWithoutSchema, string newTableNameWithoutSchema )
      {
         var proc = new OleDbCommand();
         // The names follow the pk_<table> pattern used by getKeyConstraintStatement. The old name
         // is added twice because the text has three positional markers: the existence check, the
         // old name and the new name.
         var pkName = $"pk_{tableNameWithoutSchema}";
         var newPkName = $"pk_{newTableNameWithoutSchema}";
         proc.CommandText = $"IF OBJECT_ID(? /*@pkNameWithoutSchema*/, 'PK') IS NOT NULL EXEC sp_rename ? /*@pkNameWithoutSchema*/, ? /*@newPkNameWithoutSchema*/";
         proc.Parameters.AddWithValue("@pkNameWithoutSchema", pkName);
         proc.Parameters.AddWithValue("@pkNameWithoutSchema", pkName);
         proc.Parameters.AddWithValue("@newPkNameWithoutSchema", newPkName);
         proc.Connection = cn;
         return proc;
      }
      public static OleDbCommand GetCommand_RenameIndex( OleDbConnection cn, string schemaName, string tableNameWithoutSchema, string newTableNameWithoutSchema )
      {
         var proc = new OleDbCommand();
         // The index is named idx_<old table> by CreateTable but is looked up under the new table
         // name, so the table rename must already have run. Example: T1 renamed to T2 gives
         // sp_rename 'T2.idx_T1', 'idx_T2'. The inner EXEC builds that call by concatenating the
         // two bound values between doubled quote delimiters.
         var tableNameWithSchemaAndIndex = $"{newTableNameWithoutSchema}.idx_{tableNameWithoutSchema}";
         var newIdxName = $"idx_{newTableNameWithoutSchema}";
         proc.CommandText = $"EXEC ('EXEC sp_rename ''' + ? /*@tableNameWithSchemaAndIndex*/ + ''', ''' + ? /*@newIdxNameWithoutSchema*/ + '''')";
         proc.Parameters.AddWithValue("@tableNameWithSchemaAndIndex", tableNameWithSchemaAndIndex);
         proc.Parameters.AddWithValue("@newIdxNameWithoutSchema", newIdxName);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_RenameMaster( OleDbConnection cn, ConfigTableBase table, string newTableId )
      {
         var proc = new OleDbCommand();
         // Changes the id of the master record; the master table and id column names are bracketed
         // literally and the current id is bound as the old value.
         proc.CommandText = string.Format( "UPDATE dbo.[{0}] SET [{1}] = ? /*@newId*/ WHERE [{1}] = ? /*@oldId*/", table.MasterTableName, table.MasterTableIdColumnName );
         proc.Parameters.AddWithValue("@newId", newTableId);
         proc.Parameters.AddWithValue("@oldId", table.MasterTableRecordId);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_RenameCategoryQueryRefs( OleDbConnection cn, ConfigTableBase table, string newExtQueryId )
      {
         var proc = new OleDbCommand();
         // Repoints categories from the old query id (the table's SqlSanitizedId) to the new one
         // within the table's publish set.
         proc.CommandText = "UPDATE dbo.[CT_Category] SET [QueryID] = ? /*@newId*/ WHERE [PublishSetID] = ? /*@pubSetId*/ AND [QueryID] = ? /*@oldId*/";
         proc.Parameters.AddWithValue("@newId", newExtQueryId);
         proc.Parameters.AddWithValue("@pubSetId", table.PublishSetIdent.PublishSetId);
         proc.Parameters.AddWithValue("@oldId", table.SqlSanitizedId);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_RenameSeriesCatQueryRefs( OleDbConnection cn, ConfigTableBase table, string newExtQueryId )
      {
         var proc = new OleDbCommand();
         proc.CommandText = "UPDATE dbo.[CT_SeriesCat] SET [QueryID] = ? /*@newId*/ WHERE [PublishSetID] = ? /*@pubSetId*/ AND [QueryID] = ? /*@oldId*/";
         proc.Parameters.AddWithValue("@newId", newExtQueryId);
         proc.Parameters.AddWithValue("@pubSetId", table.PublishSetIdent.PublishSetId);
         proc.Parameters.AddWithValue("@oldId", table.SqlSanitizedId);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_RenameListDependencies( OleDbConnection cn, string id, string newId )
      {
         var proc = new OleDbCommand();
         // No PublishSetID condition is applied, so every dependency detail row with the old
         // ListID is changed.
         proc.CommandText = "UPDATE dbo.CT_ListDependencyDetail SET ListID = ? /*@newId*/ WHERE ListID = ? /*@listId*/";
         proc.Parameters.AddWithValue("@newId", newId);
         proc.Parameters.AddWithValue("@listId", id);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_RenameQueryRuntimeDependencies( OleDbConnection cn, ConfigTableBase table, string newId )
      {
         // Any table type other than List uses the Lookup prefix. Example: list Colors renamed
         // Colours turns "[&List:Colors;View]" into "[&List:Colours;View]" inside formulas.
         var baseType = ( table.TableType == ConfigTableType.List ) ? "List" : "Lookup";
         var oldReference = $"[&{baseType}:{table.Id};View]";
         var newReference = $"[&{baseType}:{newId};View]";

         var proc = new OleDbCommand();
         // There is no PublishSetID condition, so every formula containing the reference is
         // rewritten. The old reference is bound twice because the REPLACE argument and the LIKE
         // argument are separate positional markers.
         proc.CommandText = "UPDATE dbo.CT_Formula SET Formula = REPLACE (CAST(Formula AS NVARCHAR(MAX)), ? /*@referenceValue*/, ? /*@newReferenceValue*/)  WHERE Formula LIKE '%' + ? /*@referenceValue*/ + '%' ";
         proc.Parameters.AddWithValue("@referenceValue", oldReference);
         proc.Parameters.AddWithValue("@newReferenceValue", newReference);
         proc.Parameters.AddWithValue("@referenceValue", oldReference);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_UpdateListValueColumnName( OleDbConnection cn, ConfigList list, string newValueColumnName )
      {
         var proc = new OleDbCommand();
         proc.CommandText = "UPDATE dbo.CT_ListMaster SET ValueColumnName = ? /*@valueColumnName*/ WHERE PublishSetID = ? /*@publishSetId*/ AND ListID = ? /*@id*/";
         // A null name is sent as DBNull.Value, which clears ValueColumnName; a bare null would
         // leave the parameter without a value.
         proc.Parameters.AddWithValue("@valueColumnName", newValueColumnName ?? (object)DBNull.Value);
         proc.Parameters.AddWithValue("@publishSetId", list.PublishSetIdent.PublishSetId);
         proc.Parameters.AddWithValue("@id", list.Id);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_UpdateCatPropRenamedTableUsage( OleDbConnection cn, ConfigTableBase table, string newId )
      {
         var proc = new OleDbCommand();
         // CT_CatProp rows refer to the table by id in V1, with Source holding the table type
         // name; the enum's ToString supplies that value, for example List.
         proc.CommandText = "UPDATE dbo.CT_CatProp SET V1 = ? /*@newId*/ WHERE PublishSetID = ? /*@publishSetId*/ AND V1 = ? /*@oldId*/ AND Source = ? /*@tableType*/";
         proc.Parameters.AddWithValue("@newId", newId);
         proc.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
         proc.Parameters.AddWithValue("@oldId", table.Id);
         proc.Parameters.AddWithValue("@tableType", table.TableType.ToString());
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_UpdateCatForRenamedRuntimeList( OleDbConnection cn, ConfigTableBase table, string newId )
      {
         var proc = new OleDbCommand();
         proc.CommandText = "UPDATE dbo.CT_Category SET RuntimeList = ? /*@newId*/ WHERE PublishSetID = ? /*@publishSetId*/ AND RuntimeList = ? /*@oldId*/";
         proc.Parameters.AddWithValue("@newId", newId);
         proc.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
         proc.Parameters.AddWithValue("@oldId", table.Id);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_UpdateSeriesCatForRenamedRuntimeList( OleDbConnection cn, ConfigTableBase table, string newId )
      {
         var proc = new OleDbCommand();
         proc.CommandText = "UPDATE dbo.CT_SeriesCat SET RuntimeList = ? /*@newId*/ WHERE PublishSetID = ? /*@publishSetId*/ AND RuntimeList = ? /*@oldId*/";
         proc.Parameters.AddWithValue("@newId", newId);
         proc.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
         proc.Parameters.AddWithValue("@oldId", table.Id);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_UpdateRuntimeTableSourceForRename( OleDbConnection cn, ConfigTableBase table, string newId )
      {
         var proc = new OleDbCommand();
         // The row is matched by the new ListID, so the master rename must already have run. Only
         // rows that already have a Source get RuntimeListFormula_<newId>, matching the FormulaID
         // that GetCommand_RenameRuntimeListFormula produces.
         proc.CommandText = $"UPDATE dbo.CT_ListMaster SET Source = ? /*@source*/ WHERE PublishSetID = ? /*@publishSetId*/ AND ListID = ? /*@newId*/ AND Source IS NOT NULL";
         proc.Parameters.AddWithValue("@source", $"RuntimeListFormula_{newId}");
         proc.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
         proc.Parameters.AddWithValue("@newId", newId);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_UpdateQuerySourceForRename( OleDbConnection cn, ConfigTableBase table, string newId )
      {
         var proc = new OleDbCommand();
         // Same as the list version for CT_QueryMaster: it matches by the new id, so it runs after
         // the master rename and points Source at QueryFormula_<newId>.
         proc.CommandText = $"UPDATE dbo.CT_QueryMaster SET Source = ? /*@source*/ WHERE PublishSetID = ? /*@publishSetId*/ AND QueryID = ? /*@newId*/ AND Source IS NOT NULL";
         proc.Parameters.AddWithValue("@source", $"QueryFormula_{newId}");
         proc.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
         proc.Parameters.AddWithValue("@newId", newId);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_RenameRuntimeListFormula( OleDbConnection cn, ConfigTableBase table, string newId )
      {
         var proc = new OleDbCommand();
         // Renames the formula row and rewrites its own text in one statement. Example: table L1
         // renamed L2 sets FormulaID from RuntimeListFormula_L1 to RuntimeListFormula_L2 and
         // replaces that text inside Formula. The five parameters are added in marker order.
         proc.CommandText = $"UPDATE dbo.CT_Formula SET FormulaID = ? /*@formulaId*/, Formula = REPLACE(CAST(Formula AS NVARCHAR(MAX)), ? /*@oldRefName*/, ? /*@newRefName*/) WHERE PublishSetID = ? /*@publishSetId*/ AND FormulaID = ? /*@oldFormulaId*/";
         proc.Parameters.AddWithValue("@formulaId", $"RuntimeListFormula_{newId}");
         proc.Parameters.AddWithValue("@oldRefName", $"RuntimeListFormula_{table.Id}");
         proc.Parameters.AddWithValue("@newRefName", $"RuntimeListFormula_{newId}");
         proc.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
         proc.Parameters.AddWithValue("@oldFormulaId", $"RuntimeListFormula_{table.Id}");
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_RenameQueryFormula( OleDbConnection cn, ConfigTableBase table, string newId )
      {
         var proc = new OleDbCommand();
         // Same as GetCommand_RenameRuntimeListFormula, using the QueryFormula_ prefix.
         proc.CommandText = $"UPDATE dbo.CT_Formula SET FormulaID = ? /*@formulaId*/, Formula = REPLACE(CAST(Formula AS NVARCHAR(MAX)), ? /*@oldRefName*/, ? /*@newRefName*/) WHERE PublishSetID = ? /*@publishSetId*/ AND FormulaID = ? /*@oldFormulaId*/";
         proc.Parameters.AddWithValue("@formulaId", $"QueryFormula_{newId}");
         proc.Parameters.AddWithValue("@oldRefName", $"QueryFormula_{table.Id}");
         proc.Parameters.AddWithValue("@newRefName", $"QueryFormula_{newId}");
         proc.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
         proc.Parameters.AddWithValue("@oldFormulaId", $"QueryFormula_{table.Id}");
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_UpdateOptionQuerySource( OleDbConnection cn, int publishSetId, ConfigOptionQuerySource source )
      {
         var proc = new OleDbCommand();
         proc.CommandText = "UPDATE dbo.CT_OptionQuery SET QueryType = ? /*@queryType*/, ConnectionID = ? /*@connectionId*/, OptionID = ? /*@optionId*/, Query = ? /*@query*/, ColumnInfo = ? /*@columnInfo*/, Notes = ? /*@notes*/ WHERE PublishSetID = ? /*@publishSetId*/ AND QueryID = ? /*@queryId*/";
         // The parameters must follow the SET list and then the WHERE markers. QueryType goes in
         // as its int value, and the optional text values pass through DbUtil helpers before
         // binding.
         proc.Parameters.AddWithValue("@queryType", (int)source.QueryType);
         proc.Parameters.AddWithValue("@connectionId", DbUtil.CheckEmptyConnectionId(source.ConnectionId));
         proc.Parameters.AddWithValue("@optionId", source.TargetOptionId);
         proc.Parameters.AddWithValue("@query", DbUtil.CheckEmptyString(source.QueryText));
         proc.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(source.ColumnInfo));
         proc.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(source.Notes));
         proc.Parameters.AddWithValue("@publishSetId", publishSetId);
         proc.Parameters.AddWithValue("@queryId", source.QueryId);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_UpdateInboundPropQuerySource(OleDbConnection cn, int publishSetId, ConfigInboundPropQuerySource source)
      {
         var proc = new OleDbCommand();
         proc.CommandText = "UPDATE dbo.CT_InboundPropQueryMaster SET QueryType       = ? /*@queryType*/   " +
                                                              ",ConnectionID    = ? /*@connectionId*/   " +
                                                              ",IsEnabled       = ? /*@isEnabled*/   " +
                                                              ",Query           = ? /*@query*/   " +
                                                              ",ColumnInfo      = ? /*@columnInfo*/   " +
                                                              ",Notes           = ? /*@notes*/   " +
                                                              ",SeqNo           = ? /*@seqNo*/   " +
                                                              ",Environments    = ? /*@environments*/   " +
                                                              ",ModelID         = ? /*@modelId*/   " +
                                                              ",IntegrationType = ? /*@integrationType*/ " +
                                                            "WHERE PublishSetID  = ? /*@publishSetId*/ " +
                                                              "AND QueryID = ? /*@queryId*/";
         // Twelve positional markers: the ten SET values in order, then publishSetId and queryId;
         // the AddWithValue calls follow that exact sequence.
         proc.Parameters.AddWithValue("@queryType", (int)source.QueryType);
         proc.Parameters.AddWithValue("@connectionId", DbUtil.CheckEmptyConnectionId(source.ConnectionId));
         proc.Parameters.AddWithValue("@isEnabled", source.IsEnabled);
         proc.Parameters.AddWithValue("@query", DbUtil.CheckEmptyString(source.QueryText));
         proc.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(source.ColumnInfo));
         proc.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(source.Notes));
         proc.Parameters.AddWithValue("@seqNo", source.SeqNo);
         proc.Parameters.AddWithValue("@environments", DbUtil.CheckEmptyString(source.Environments));
         proc.Parameters.AddWithValue("@modelId", DbUtil.CheckEmptyString(source.SeriesModel));
         proc.Parameters.AddWithValue("@integrationType", DbUtil.CheckEmptyString(source.IntegrationType));
         proc.Parameters.AddWithValue("@publishSetId", publishSetId);
         proc.Parameters.AddWithValue("@queryId", source.QueryId);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_UpdateExtensionQuerySource( OleDbConnection cn, int publishSetId, ConfigExtQuerySource source )
      {
         var proc = new OleDbCommand();
         // The table name has no schema prefix, so it resolves through the connection's default
         // schema. The thirteen markers are bound in the order of the calls below.
         proc.CommandText = "UPDATE [CT_ExtensionQuery]" + Environment.NewLine +
                       "SET [QueryType]          = ? /*@queryType*/" + Environment.NewLine +
                       "   ,[ConnectionID]       = ? /*@connectionId*/" + Environment.NewLine +
                       "   ,[Query]              = ? /*@query*/" + Environment.NewLine +
                       "   ,[ColumnSeriesID]     = ? /*@columnSeriesId*/" + Environment.NewLine +
                       "   ,[ColumnModelID]      = ? /*@columnModelId*/" + Environment.NewLine +
                       "   ,[ColumnCategoryID]   = ? /*@columnCategoryId*/" + Environment.NewLine +
                       "   ,[ColumnOptionID]     = ? /*@columnOptionId*/" + Environment.NewLine +
                       "   ,[IsValidForPicker]   = ? /*@isValidForPicker*/" + Environment.NewLine +
                       "   ,[IsValidForRuleFlag] = ? /*@isValidForRuleFlag*/" + Environment.NewLine +
                       "   ,[ColumnInfo]         = ? /*@columnInfo*/" + Environment.NewLine +
                       "   ,[Notes]              = ? /*@notes*/" + Environment.NewLine +
                       " WHERE [PublishSetID] = ? /*@publishSetId*/ AND [QueryID] = ? /*@id*/";
         proc.Parameters.AddWithValue("@queryType", (int)source.QueryType);
         proc.Parameters.AddWithValue("@connectionId", DbUtil.CheckEmptyConnectionId(source.ConnectionID));
         proc.Parameters.AddWithValue("@query", DbUtil.CheckEmptyString(source.QueryText));
         // The optional column ids pass through DbUtil.CheckDbNull, while the text fields use
         // CheckEmptyString.
         proc.Parameters.AddWithValue("@columnSeriesId", DbUtil.CheckDbNull(source.ColumnSeriesID));
         proc.Parameters.AddWithValue("@columnModelId", DbUtil.CheckDbNull(source.ColumnModelID));
         proc.Parameters.AddWithValue("@columnCategoryId", DbUtil.CheckDbNull(source.ColumnCategoryID));
         proc.Parameters.AddWithValue("@columnOptionId", DbUtil.CheckDbNull(source.ColumnOptionID));
         proc.Parameters.AddWithValue("@isValidForPicker", source.IsValidForPicker);
         proc.Parameters.AddWithValue("@isValidForRuleFlag", source.IsValidForRuleFlag);
         proc.Parameters.AddWithValue("@columnInfo", DbUtil.CheckEmptyString(source.ColumnInfo));
         proc.Parameters.AddWithValue("@notes", DbUtil.CheckEmptyString(source.Notes));
         proc.Parameters.AddWithValue("@publishSetId", publishSetId);
         proc.Parameters.AddWithValue("@id", source.QueryId);
         proc.Connection = cn;
         return proc;
      }

      public static OleDbCommand GetCommand_Exists( OleDbConnection cn, ConfigTableBase table, string tableId )
      {
         var proc = new OleDbCommand();
         // Returns a COUNT(*) scalar, so a result above zero means tableId is already used in the
         // table's publish set. Because the id is a parameter rather than the table's own id, this
         // can check a proposed new id before a rename.
         proc.CommandText = string.Format( "SELECT COUNT(*) FROM {0} WHERE PublishSetID = ? /*@publishSetId*/ AND {1} = ? /*@tableId*/", table.MasterTableName, table.MasterTableIdColumnName );
         proc.Parameters.AddWithValue("@publishSetId", table.PublishSetIdent.PublishSetId);
         proc.Parameters.AddWithValue("@tableId", tableId);
         proc.Connection = cn;
         return proc;
      }
      #endregion

      public static string GetCopyStatementForTable( string schemaName, ConfigTableBase sourceTable, string newTableName )
      {
         string sourceTableName = $"{schemaName}.{bracketName( sourceTable.InternalTableName )}";
         StringBuilder columns = new StringBuilder();
         // The row id column comes first and the same list is used on both sides of INSERT ...
         // SELECT, so ids and values copy across unchanged. The new table must contain every
         // column the source table defines.
         columns.Append( $"{PrimaryKeyColumnName} " );

         foreach ( ConfigTableColumnDef column in sourceTable.GetColumnDefs() )
         {
            columns.AppendFormat( ", {0}", bracketName( column.Name ) );
         }

         string statement = string.Format( "INSERT INTO {0}.{1} ({2}) SELECT {2} FROM {3}", schemaName, bracketName( newTableName ), columns, sourceTableName );
         return statement;
      }

      public static string GetColumnDdl( ConfigTableColumnDef columnDef, bool alwaysAllowNull = false )
      {
         // The nested conditional gives alwaysAllowNull priority: it always yields NULL; otherwise
         // IsIndex yields NOT NULL. Example: Number column Qty with IsIndex gives "[Qty] Float(53)
         // NOT NULL", or "[Qty] Float(53) NULL" when alwaysAllowNull is true.
         return string.Format( "{0} {1} {2}NULL", bracketName( columnDef.Name ), getSqlDataType( columnDef ), alwaysAllowNull ? string.Empty : columnDef.IsIndex ? "NOT " : string.Empty );
      }

      public static string GetCatPropSelectStatement( bool hasPropId, bool hasCatId, ConfigPropertyFilter filter )
      {
         // Joins category properties to their category and property within one publish set; the
         // first marker is always the publish set id.
         const string baseStatement = "SELECT cp.PropID, p.TypeData, p.PropSeqNo, p.PropLabel, cp.CatID, cp.Source AS [SourceType], cp.V1 AS [SourceVal1], cp.V2 AS [SourceVal2], cp.V3 AS [SourceVal3], c.CatSeqNo, c.Description FROM ( dbo.CT_CatProp cp INNER JOIN dbo.CT_Category c ON c.CatID = cp.CatID AND c.PublishSetID = cp.PublishSetID ) INNER JOIN dbo.CT_Property p ON p.PropID = cp.PropID AND p.PublishSetID = cp.PublishSetID WHERE p.PublishSetID = ? /*@PublishSetID*/";

         DelimitedString conditions = new DelimitedString( " AND " );
         // Optional markers are added in the order propId, then catId, so the parameters must be
         // bound in the same order after the publish set id.
         conditions.AppendIfTrue( hasPropId, "cp.PropID = ? /*@propId*/" );
         conditions.AppendIfTrue( hasCatId, "cp.CatID = ? /*@catId*/" );

         if ( filter != null )
         {
            // NotSet and None both mean no filter; other source types are written into the text as
            // literals from ToStringValue.
            if ( filter.SourceType != Renlerio.MPC.Common.ConfigPropertySourceType.NotSet && filter.SourceType != Renlerio.MPC.Common.ConfigPropertySourceType.None )
            {
               conditions.Append( string.Format( "cp.Source = '{0}'", filter.SourceType.ToStringValue() ) );
            }

            if ( filter.DataType != Renlerio.MPC.Common.ConfigPropertyDataType.NotSet && filter.DataType != Renlerio.MPC.Common.ConfigPropertyDataType.None )
            {
               conditions.Append( string.Format( "p.TypeData = '{0}'", filter.DataType.ToString() ) );
            }
         }

         // The length test checks whether any condition was added, so " AND " is only appended
         // when one follows; results are ordered by category sequence and then property sequence.
         string statement = ( conditions.Length > 0 ? baseStatement + " AND " + conditions.ToString() : baseStatement ) + " ORDER BY c.CatSeqNo, p.PropSeqNo";
         return statement;
      }

      public static string GetPropSelectStatement( ConfigPropertyFilter filter, bool hasPropId )
      {
         // PublishSetID is always the first condition, so the WHERE clause is never empty.
         DelimitedString conditions = new DelimitedString( " AND " );
         conditions.Append( "PublishSetID = ?" );
         conditions.AppendIfTrue( hasPropId, "PropID = ?" );

         // When a single property id is requested, the source and data type filters are ignored.
         if ( !hasPropId && filter != null )
         {
            if ( filter.SourceType != Renlerio.MPC.Common.ConfigPropertySourceType.NotSet && filter.SourceType != Renlerio.MPC.Common.ConfigPropertySourceType.None )
            {
               conditions.Append( string.Format( "Source = '{0}'", filter.SourceType.ToStringValue() ) );
            }

            if ( filter.DataType != Renlerio.MPC.Common.ConfigPropertyDataType.NotSet && filter.DataType != Renlerio.MPC.Common.ConfigPropertyDataType.None )
            {
               conditions.Append( string.Format( "TypeData = '{0}'", filter.DataType.ToString() ) );
            }
         }

         string statement = "SELECT PropID, TypeData, PropSeqNo, PropLabel FROM CT_Property WHERE " + conditions.ToString() + " ORDER BY PropSeqNo";
         return statement;
      }

      public static string GetContextPropSelectStatement( ConfigPropertyFilter filter, bool forAccountTypes )
      {
         DelimitedString conditions = new DelimitedString( " AND " );
         conditions.Append( "PublishSetID = ? /*@PublishSetID*/" );
         // forAccountTypes chooses between the four listed entity types and every other entity
         // type.
         conditions.Append( forAccountTypes ? "EntityType IN('account', 'navcust', 'axcust', 'cust')" : "EntityType NOT IN('account', 'navcust', 'axcust', 'cust')" );

         if ( filter != null && filter.DataType != Renlerio.MPC.Common.ConfigPropertyDataType.NotSet && filter.DataType != Renlerio.MPC.Common.ConfigPropertyDataType.None )
         {
            conditions.Append( string.Format( "TypeData = '{0}'", filter.DataType.ToString() ) );
         }

         string statement = "SELECT EntityType, FieldName, TypeData FROM CT_ContextProp WHERE " + conditions.ToString() + " ORDER BY FieldName ASC, EntityType ASC";
         return statement;
      }

      public static string GetListMaster( bool specifyId )
      {
         return "SELECT ListID, ValueColumnName, DataType, RefreshType, Behavior, DependencyType, DependsOn, SourceType, Source, ColumnMappings, Notes, Metadata FROM dbo.CT_ListMaster WHERE PublishSetID = ? /*@publishSetId*/" + ( specifyId ? " AND LISTID = ? /*@id*/" : string.Empty ) + " ORDER BY ListID";
      }

      public static string CreateLists()
      {
         // Thirteen markers, bound in the order of the column list: publishSetId, id,
         // ValueColumnName, and so on through Notes.
         return "INSERT INTO dbo.CT_ListMaster (PublishSetID, ListID, ValueColumnName, DataType, RefreshType, Behavior, DependencyType, DependsOn, SourceType, Source, ColumnMappings, Metadata, Notes) VALUES (? /*@publishSetId*/, ? /*@id*/, ? /*@valueColumnName*/, ? /*@DataType*/, ? /*@RefreshType*/, ? /*@Behavior*/, ? /*@DependencyType*/, ? /*@DependsOn*/, ? /*@SourceType*/, ? /*@Source*/, ? /*@ColumnMappings*/, ? /*@Metadata*/, ? /*@Notes*/)";
      }

      public static string GetLookupMaster( bool specifyId )
      {
         return "SELECT LookupID, ComparisonOp, SourceType, Source, Metadata, Notes FROM dbo.CT_LookupMaster WHERE PublishSetID = ? /*@publishSetId*/" + ( specifyId ? " AND LookupID = ? /*@lookupId*/" : string.Empty ) + " ORDER BY LookupID";
      }

      public static string CreateLookup()
      {
         return "INSERT INTO dbo.CT_LookupMaster (PublishSetID, LookupID, ComparisonOp, RefreshType, SourceType, Source, Metadata, Notes) VALUES (? /*@publishSetId*/, ? /*@id*/, ? /*@ComparisonOp*/, ? /*@RefreshType*/, ? /*@SourceType*/, ? /*@Source*/, ? /*@Metadata*/, ? /*@Notes*/)";
      }

      public static string CreateQuery()
      {
         return "INSERT INTO CT_QueryMaster (PublishSetID, QueryID, SourceType, Source, ColumnMappings, Metadata, Notes) VALUES (? /*@PublishSetID*/, ? /*@id*/, ? /*@SourceType*/, ? /*@Source*/, ? /*@ColumnMappings*/, ? /*@Metadata*/, ? /*@Notes*/)";
      }

      public static string CreateOptionQuery()
      {
         return "INSERT INTO dbo.CT_OptionQuery (PublishSetID, QueryID, QueryType, OptionID, ColumnInfo, Notes) VALUES (? /*@publishSetId*/, ? /*@id*/, ? /*@queryType*/, ? /*@optionId*/, ? /*columnInfo*/, ? /*@notes*/)";
      }

      public static string CreateInboundPropQuery()
      {
         // SeqNo is the fourth marker; GetSql_NextInboundPropQuerySeqNo reads the current maximum
         // of this column.
         return "INSERT INTO dbo.CT_InboundPropQueryMaster (PublishSetID, QueryID, QueryType, SeqNo, IsEnabled, IntegrationType, ColumnInfo, Notes) VALUES (? /*@publishSetId*/, ? /*@id*/, ? /*@queryType*/, ? /*seqNo*/, ? /*@isEnabled*/, ? /*@integrationType*/, ? /*@columnInfo*/, ? /*@notes*/)";
      }

      public static string CreateExtensionQuery()
      {
         return "INSERT INTO CT_ExtensionQuery (PublishSetID, QueryID, QueryType, ColumnInfo, Notes) VALUES (? /*@PublishSetID*/, ? /*@id*/, ? /*@QueryType*/, ? /*@ColumnInfo*/, ? /*@Notes*/)";
      }

      public static string ColumnDefinition()
      {
         // Returns name, type name and max_length for every column except the row id, in column
         // order. max_length is in bytes, so nvarchar(255) reports 510 and nvarchar(MAX) reports
         // -1.
         return "SELECT name, TYPE_NAME(system_type_id), max_length FROM sys.all_columns WHERE object_id = object_id(? /*@objectName*/) AND name != '_ID_' ORDER BY column_id";
      }

      public static string DeleteList()
      {
         // Two statements in one batch, so four markers are bound: publishSetId and ListID for the
         // master row, then the same pair again for its dependency details.
         return "DELETE dbo.CT_ListMaster WHERE PublishSetID = ? /*@publishSetId*/ AND ListID = ? /*@ListID*/; DELETE dbo.CT_ListDependencyDetail WHERE PublishSetID = ? /*@publishSetId*/ AND ListID = ? /*@ListID*/;";
      }

      public static string DeleteLookup()
      {
         return "DELETE dbo.CT_LookupMaster WHERE PublishSetID = ? /*@publishSetId*/ AND LookupID = ? /*@LookupID*/";
      }

      public static string DeleteQuery()
      {
         return "DELETE dbo.CT_QueryMaster WHERE PublishSetID = ? /*@publishSetId*/ AND QueryID = ? /*@QueryID*/";
      }

      public static string DeleteOptionQuery()
      {
         return "DELETE dbo.CT_OptionQuery WHERE PublishSetID = ? /*@publishSetId*/ AND QueryID = ? /*@QueryId*/";
      }

      public static string DeleteExtensionQuery()
      {
         return "DELETE dbo.CT_ExtensionQuery WHERE PublishSetID = ? /*@publishSetId*/ AND QueryID = ? /*@QueryID*/";
      }

      public static string DeleteInboundPropQuery()
      {
         return "DELETE dbo.CT_InboundPropQueryMaster WHERE PublishSetID = ? /*@publishSetId*/ AND QueryID = ? /*@QueryID*/";
      }

      public static string GetAllTableNames()
      {
         // Finds user tables whose names start with lookt or listt; UNION merges both lists and
         // removes duplicates.
         return "SELECT name FROM sys.objects WHERE name like 'lookt%' AND type = 'U' UNION SELECT name FROM sys.objects WHERE name like 'listt%' AND type = 'U' ";
      }

      public static string GetAllViewNames()
      {
         return "SELECT name FROM sys.objects WHERE name like 'lookv%' AND type = 'V' UNION SELECT name FROM sys.objects WHERE name like 'listv%' AND type = 'V' ";
      }

      public static string GetIndexInfo()
      {
         // sp_helpindex reports the indexes of the object whose name is bound to the marker.
         return "EXEC sp_helpindex ? /*@indexName*/";
      }

      public static string SetListValueType()
      {
         return "UPDATE dbo.CT_ListMaster SET DataType = ? /*@DataType*/ WHERE PublishSetID = ? /*@PublishSetID*/ AND ListID = ? /*@ListID*/";
      }

      public static string SetListDependency()
      {
         return "UPDATE dbo.CT_ListMaster SET DependencyType = ? /*@DependencyType*/, DependsOn = ? /*@DependsOn*/, Behavior = ? /*@Behavior*/ WHERE PublishSetID = ? /*@publishSetId*/ AND ListID = ? /*@ListID*/";
      }




      internal static string SetTableMetadata( ConfigTableBase table, bool hasMetadata )
      {
         // Same pattern as SetTableNotes: one marker for the metadata when hasMetadata is true,
         // otherwise NULL and no parameter.
         string statement = string.Format( "UPDATE dbo.{0} SET [Metadata] = {3} WHERE {1} = '{2}'", table.MasterTableName, table.MasterTableIdColumnName, table.MasterTableRecordId, hasMetadata ? "? /*@metadata*/" : "NULL" );
         return statement;
      }

      internal static string SetTableBehavior()
      {
         string statement = "UPDATE dbo.CT_ListMaster SET Behavior = ? /*@behavior*/ WHERE PublishSetID = ? /*@publishSetID*/ AND ListID = ? /*@listID*/";
         return statement;
      }

      internal static string SetColumnMappings( ConfigTableBase table )
      {
         // Three markers: the mapping text, the publish set id and the record id. The column
         // holding the mappings and the id column come from the table.
         string statement = string.Format( "UPDATE [dbo].[{0}] SET [{1}] = ? /*@columnMappings*/ WHERE [PublishSetID] = ? /*@publishSetID*/ AND [{2}] = ? /*@listID/queryID*/", table.MasterTableName, table.ColumnMappingsColumnName, table.MasterTableIdColumnName );
         return statement;
      }

      #region Exporting
      internal static string ListDependencyDetails()
      {
         // Reads one list's dependency rows; the two markers are publishSetId and listId.
         string statement = "SELECT ListValueID, DependsOnValue FROM dbo.CT_ListDependencyDetail WHERE PublishSetID = ? /*@publishSetId*/ AND ListID = ? /*@listId*/";

         return statement;
      }
      #endregion

      #region CRUD Dependency Details
      internal static string AddDependencyDetail()
      {
         string statement = "INSERT INTO dbo.CT_ListDependencyDetail (PublishSetID, ListID, ListValueID, DependsOnValue) VALUES(? /*@publishSetId*/, ? /*@ListID*/, ? /*@ListValueID*/, ? /*@DependsOnValue*/)";


         return statement;
      }

      internal static string RemoveDependencyDetail()
      {
         string statement = "DELETE dbo.CT_ListDependencyDetail WHERE PublishSetID = ? /*@publishSetId*/ AND ListID = ? /*@ListID*/";

         return statement;
      }

      internal static string UpdateDependencyDetail_ValueId()
      {
         // Four markers: new value id, publish set id, list id, old value id.
         string statement = "UPDATE dbo.CT_ListDependencyDetail SET ListValueID = ? /*@newListValueId*/ WHERE PublishSetID = ? /*@publishSetId*/ AND ListID = ? /*@listId*/ AND ListValueID = ? /*@oldListValueId*/";

         return statement;
      }
      #endregion

      #region Guid/Id Conversion
      internal static string ResolvePubSetIdFromGuid()
      {
         string statement = "SELECT PublishSetID, Name FROM dbo.CT_PublishSet WHERE PublishSetGUID = ? /*@publishSetGuid*/";

         return statement;
      }

      internal static string ReslovePubSetGuidFromId()
      {
         string statement = "SELECT PublishSetGUID, Name FROM dbo.CT_PublishSet WHERE PublishSetID = ? /*@publishSetId*/";

         return statement;
      }
      #endregion


      #region Build view CREATE

      public static string getKeyConstraintStatement( string name, DelimitedString indexColumns )
      {
         // indexColumns already holds bracketed names. The constraint name pk_<name> is the one
         // GetCommand_RenamePrimaryKey later expects.
         string statement = string.Format( "CONSTRAINT {0} PRIMARY KEY NONCLUSTERED ({1}) ", bracketName( "pk_" + name ), indexColumns );
         return statement;
      }

      public static string getIndexStatement( string name, DelimitedString indexColumns )
      {
         // The table name is bracketed but not schema-qualified, so it resolves through the
         // connection's default schema.
         string statement = string.Format( "CREATE INDEX {0} ON {1} ({2});", bracketName( "idx_" + name ), bracketName( name ), indexColumns );
         return statement;
      }


      /// <summary>
      /// Produces "CREATE VIEW schema.[view]  AS SELECT [_ID_], [A] , [B]  FROM schema.[table]; "
      /// for columns A and B, listing the row id first and then each column in list order.
      /// </summary>
      public static string CreateView( string schemaName, string tableName, string viewName, IList<ConfigTableColumnDef> viewColumns )
      {
         var viewCols = new List<ConfigTableColumnDef>( viewColumns );


         string statement = string.Format( "CREATE VIEW {0}.{1}  AS SELECT ", schemaName, bracketName( viewName ) );
         string footer = string.Format( " FROM {0}.{1}; ", schemaName, bracketName( tableName ) );
         StringBuilder columns = new StringBuilder( PrimaryKeyColumnName );

         foreach ( ConfigTableColumnDef column in viewCols )
         {
            columns.AppendFormat( ", {0} ", bracketName( column.Name ) );
         }


         return string.Format( "{0}{1}{2}", statement, columns, footer );
      }

      public static string CreateViewForPublish( DesignableTableBase table, string schemaName, string publishSetIdPlaceholder )
      {
         ConfigLang langTable = table as ConfigLang;
         // As in CreateTableForPublish, localized tables use their internal column definitions, so
         // the view matches the table that method creates.
         List<ConfigTableColumnDef> columnDefs = langTable == null ? table.GetColumnDefs() : langTable.GetInternalColumnDefs().ToList();
         string tableName = ConfigTableProviderBase.BuildInternalTableName( table, publishSetIdPlaceholder );
         // Passing true to BuildInternalTableName yields the view name for the same table and
         // placeholder.
         string viewName = ConfigTableProviderBase.BuildInternalTableName( table, publishSetIdPlaceholder, true );

         string statement = CreateView( schemaName, tableName, viewName, columnDefs );
         return statement;
      }

      public static string CreateGrantForPublish( DesignableTableBase table, string schemaName, string publishSetIdPlaceholder )
      {
         // Grants on the view name, not the table name.
         string statement = CreateGrantForPublish( schemaName, ConfigTableProviderBase.BuildInternalTableName( table, publishSetIdPlaceholder, true ) );
         return statement;
      }

      public static string CreateGrantForPublish( string schemaName, string sqlObjectName )
      {
         // Grants SELECT to the fixed database principal named in the text; schemaName is used as
         // given.
         string statement = "GRANT SELECT ON " + schemaName + "." + bracketName( sqlObjectName ) + " TO RenlerioWebUser";
         return statement;
      }

      internal static string CreateDerivedView( string schemaName, string tableName, string viewName, IList<ConfigTableColumnDef> viewColumns )
      {
         var viewCols = new List<ConfigTableColumnDef>( viewColumns );


         string statement = string.Format( "CREATE VIEW {0}.{1}  AS SELECT DISTINCT ", schemaName, bracketName( viewName ) );
         string footer = string.Format( " FROM {0}.{1}; ", schemaName, bracketName( tableName ) );
         // Every row gets the same Guid.Empty as the row id and the constant -1 as SeqNo. Since
         // these columns are identical on every row, DISTINCT removes duplicates based on the data
         // columns alone.
         StringBuilder columns = new StringBuilder( string.Format("CAST('{0}' AS UNIQUEIDENTIFIER) AS {1}", Guid.Empty.ToString(), PrimaryKeyColumnName));

         foreach ( ConfigTableColumnDef column in viewCols )
         {
            // The comparison is case-sensitive; a column named SeqNo is left out because a
            // constant SeqNo column is added at the end instead.
            if ( !column.Name.Equals( "SeqNo" ) )
            {
               // Each data column is cast to NVARCHAR(MAX) under its own bracketed name, so the
               // view exposes text whatever the source column type.
               columns.AppendFormat( ", CAST({0} AS NVARCHAR(MAX)) AS {0}  ", bracketName( column.Name ) );
            }
         }


         return string.Format( "{0}{1}, -1 AS [{2}] {3}", statement, columns, "SeqNo", footer );
      }


      public static string CreateDerivedViewForPublish( DerivedList derivedList, string schemaName, string publishSetIdPlaceholder )
      {
         List<ConfigTableColumnDef> columnDefs = derivedList.GetColumnDefs();
         // Table and view names come from the derived-list builder, and passing true yields the
         // view name.
         string tableName = ConfigTableProviderBase.BuildDerivedListInternalTableName( derivedList, publishSetIdPlaceholder );
         string viewName = ConfigTableProviderBase.BuildDerivedListInternalTableName( derivedList, publishSetIdPlaceholder, true );

         string statement = CreateDerivedView( schemaName, tableName, viewName, columnDefs );
         return statement;
      }
      #endregion

      #region CRUD cat prop lookup
      public static string DeleteFromCatPropLookup()
      {
         // Removes lookup rows for category properties that refer to the given lookup in V1 and
         // use the given index column. Three markers: publishSetId, lookupId, indexColumnName.
         string statement = "DELETE cpl FROM dbo.CT_CatPropLookup cpl INNER JOIN dbo.CT_CatProp cp ON cp.PublishSetID = cpl.PublishSetID AND cp.CatID = cpl.CatID AND cp.PropID = cpl.PropID WHERE cp.PublishSetID = ? /*@publishSetId*/ AND cp.V1 = ? /*@lookupId*/ AND cpl.IndexColumnName = ? /*@indexColumnName*/";
         return statement;
      }

      public static string InsertIntoCatPropLookup()
      {
         // IndexPropID is always inserted as NULL; the five markers follow the column list.
         string statement = "INSERT INTO dbo.CT_CatPropLookup ( PublishSetID, CatID, PropID, IndexColumnName, SeqNo, IndexPropID ) VALUES ( ? /*@publishSetId*/, ? /*@catId*/, ? /*@propId*/, ? /*@indexColumnName*/, ? /*@seqNo*/, NULL )";
         return statement;
      }

      public static string UpdateCatPropLookup()
      {
         // Five markers in order: new index column name, seqNo, publishSetId, lookupId, original
         // index column name.
         string statement = "UPDATE cpl SET cpl.IndexColumnName = ? /*@indexColumnName*/, cpl.SeqNo = ? /*@seqNo*/ " +
                            "FROM dbo.CT_CatPropLookup cpl INNER JOIN dbo.CT_CatProp cp ON cp.PublishSetID = cpl.PublishSetID AND cp.CatID = cpl.CatID AND cp.PropID = cpl.PropID " +
                            "WHERE cp.PublishSetID = ? /*@publishSetId*/ AND cp.V1 = ? /*lookupId*/ AND cpl.IndexColumnName = ? /*@origIndexColumnName*/";
         return statement;
      }

      public static string UpdateCatPropTableRefToNull()
      {
         // Clears both the table reference and the column reference. Three markers: PublishSetID,
         // Source, V1.
         string statement = "UPDATE dbo.CT_CatProp SET V1 = NULL, V3 = NULL WHERE PublishSetID = ? AND Source = ? AND V1 = ?";
         return statement;
      }

      public static string UpdateCatPropColumnRefToNull( string columnValues )
      {
         // columnValues is inserted into IN (...) as written, so the caller must pass ready-made,
         // comma-separated quoted literals such as 'A','B'.
         string statement = string.Format( "UPDATE dbo.CT_CatProp SET V3 = NULL WHERE PublishSetID = ? AND Source = ? AND V1 = ? AND V3 IN ({0})", columnValues );
         return statement;
      }

      public static string RenameCatPropColumnRef()
      {
         // Five markers: new V3, PublishSetID, Source, V1, old V3.
         string statement = "UPDATE dbo.CT_CatProp SET V3 = ? WHERE PublishSetID = ? AND Source = ? AND V1 = ? AND V3 = ?";
         return statement;
      }

      public static string UpdateCategoryQueryRefToNull()
      {
         string statement = "UPDATE dbo.CT_Category SET QueryID = NULL WHERE PublishSetID = ? AND QueryID = ?";
         return statement;
      }

      public static string UpdateSeriesCatQueryRefToNull()
      {
         string statement = "UPDATE dbo.CT_SeriesCat SET QueryID = NULL WHERE PublishSetID = ? AND QueryID = ?";
         return statement;
      }
      #endregion

      #region Formula
      public static string DeleteFormula()
      {
         string statement = "DELETE FROM dbo.CT_Formula WHERE PublishSetID = ? /*@publishSetId*/ AND FormulaID = ? /*@formulaId*/";
         return statement;
      }

      public static string DeleteUsagesFromCatPropLookup()
      {
         // Three markers: PublishSetID, CatID, PropID.
         string statement = "DELETE FROM CT_CatPropLookup WHERE PublishSetID = ? AND CatID = ? AND PropID = ?";
         return statement;
      }
      #endregion

      #region Master Language SELECTs
      public static string GetLanguages()
      {
         string statement = "SELECT LangID, DisplayName, LCID, IsEnabled FROM dbo.CT_Lang WHERE PublishSetID = ? /*@publishSetId*/";

         return statement;
      }
      #endregion

      #region Delta Query Support
      public static string SelectSeriesKeys()
      {
         string statement = "SELECT SeriesID FROM dbo.CT_Series WHERE PublishSetID = ? /*@publishSetId*/ AND SeriesID IS NOT NULL";
         return statement;
      }

      public static string SelectModelKeys()
      {
         string statement = "SELECT SeriesID, ModelID FROM dbo.CT_Model WHERE PublishSetID = ? /*@publishSetId*/ AND ModelID IS NOT NULL";
         return statement;
      }

      public static string SelectCategoryKeys()
      {
         // The left join keeps categories that belong to no series, with a NULL SeriesID; a
         // category linked to several series gives one row for each.
         string statement = "SELECT sc.SeriesID, c.CatID FROM dbo.CT_Category c LEFT OUTER JOIN dbo.CT_SeriesCat sc ON c.PublishSetID = sc.PublishSetID AND c.CatID = sc.CatID WHERE c.PublishSetID = ? /*@publishSetId*/ AND c.CatID IS NOT NULL";
         return statement;
      }

      public static string SelectOptionKeys()
      {
         // Options must have a category (inner join), while the series is optional, so an option
         // gives one row per series of its category, or one row with a NULL SeriesID.
         string statement = "SELECT sc.SeriesID, c.CatID, o.OptionID FROM ( CT_Option o INNER JOIN CT_Category c ON o.PublishSetID = c.PublishSetID AND o.CatID = c.CatID ) LEFT OUTER JOIN CT_SeriesCat sc ON c.PublishSetID = sc.PublishSetID AND c.CatID = sc.CatID WHERE o.PublishSetID = ? /*@publishSetId*/ AND o.OptionID IS NOT NULL AND c.CatID IS NOT NULL";
         return statement;
      }

      public static string SelectPropertyKeys()
      {
         // Both joins are outer, so a property with no category assignment still gives a row with
         // NULL CatID and SeriesID. Each fragment starts with spaces, so the pieces stay separated
         // when concatenated.
         string statement = "SELECT sc.SeriesID, cp.CatID, p.PropID " +
                            "FROM   ( dbo.CT_Property p" +
                            "          LEFT OUTER JOIN dbo.CT_CatProp cp" +
                            "            ON  cp.PublishSetID = p.PublishSetID" +
                            "            AND cp.PropID = p.PropID" +
                            "        ) LEFT OUTER JOIN dbo.CT_SeriesCat sc" +
                            "          ON  sc.PublishSetID = cp.PublishSetID" +
                            "          AND sc.CatID = cp.CatID " +
                            "WHERE  p.PublishSetID = ? /*@publishSetId*/" +
                            "   AND  p.PropID IS NOT NULL";

         return statement;
      }
      #endregion

      #region Utility -- SELECT Generation
      internal static string SelectRowCount( string internalTableName, string schemaName )
      {
         // The format arguments are swapped, so {1} is the schema and {0} the bracketed table,
         // giving schema.[table].
         string statement = string.Format( "SELECT COUNT(*) FROM {1}.{0}", bracketName( internalTableName ), schemaName );

         return statement;
      }
      #endregion

      #region Model Specific Section
      internal static string GetCatPropAssignment(string schemaName)
      {
         const string format =
@"
SELECT CatID, PropID, ModelSpecific
FROM {0}.CT_CatProp
WHERE  PublishSetID = ? /*@publishSetID*/
   AND CatID = ? /*@catID*/
   AND PropID = ? /*@propID*/";
         // The schema is written into the text; the three markers are publishSetID, catID and
         // propID.
         string statement = string.Format(format, schemaName);

         return statement;
      }

      internal static string GetCatPropAssignments(string schemaName)
      {
         const string modelAssignComparison = @"
               SELECT CatID, PropID, ModelSpecific
               FROM {0}.CT_CatProp
               WHERE  PublishSetID = ? /*@publishSetID*/
                  AND ModelSpecific = ? /*@propertyAssignLevel*/";


         // Two markers: the publish set id and the ModelSpecific value to match.
         var modelAssignQuery = String.Format(modelAssignComparison, schemaName);

         return modelAssignQuery;

      }
      #endregion

      public static string InsertMasterLangTable()
      {
         string statement = "INSERT dbo.CT_Lang (PublishSetID, LangID, DisplayName, LCID, IsEnabled) VALUES ( ? /*@publishSetId*/, ? /*@langId*/, ? /*@displayName*/, ? /*@lcid*/, ? /*@isEnabled*/ )";
         return statement;
      }

      public static string UpdateMasterLangTable()
      {
         // Five markers: DisplayName, LCID, IsEnabled, then PublishSetID and LangID.
         string statement = "UPDATE dbo.CT_Lang SET DisplayName = ?, LCID = ?, IsEnabled = ? WHERE PublishSetID = ? AND LangID = ?";
         return statement;
      }

      public static string DeleteMasterLangTable()
      {
         string statement = "DELETE dbo.CT_Lang WHERE PublishSetID = ? AND LangID = ?";
         return statement;
      }

      public static string DeleteLangTableForLang( ConfigLang langTable, string schemaName )
      {
         // Produces schema.<quoted table>; the two markers are PublishSetID and LangID.
         string statement = string.Format( "DELETE FROM {1}.{0} WHERE PublishSetID = ? AND LangID = ?", langTable.InternalTableName.GetSqlQuotedName(), schemaName);
         return statement;
      }

      public static string CreateListLangTable( ConfigListLang listLang, IEnumerable<ConfigTableColumnDef> listColumns, string schemaName )
      {
         var columns = new DelimitedString( ", " );

         // The list language table starts with a non-null row id and a LangID nvarchar(15), the
         // same width CreateTable gives LangKey columns.
         columns.Append( string.Format( "{0} uniqueidentifier NOT NULL", "_ID_".GetSqlQuotedName() ) );
         columns.Append( string.Format( "LangID {0} NOT NULL", "nvarchar(15)" ) );
         columns.AppendRange( listColumns.Select( c => c.ToSqlColumnDef() ) );
         // The composite key (_ID_, LangID) allows one row per list item per language, and the
         // constraint name comes from GetSqlPrimaryKeyName.
         columns.Append( string.Format( "CONSTRAINT {0} PRIMARY KEY ({1}, LangID)", listLang.GetSqlPrimaryKeyName().GetSqlQuotedName(), "_ID_".GetSqlQuotedName() ) );


         string statement = string.Format( "CREATE TABLE {2}.{0} ({1})", listLang.InternalTableName.GetSqlQuotedName(), columns.ToString(), schemaName );
         return statement;
      }

      public static string CreateListLangView( ConfigListLang listLang, IList<ConfigTableColumnDef> listColumns, string schemaName )
      {
         var columns = new DelimitedString( ", " );
         columns.Append( "_ID_".GetSqlQuotedName() );
         columns.Append( "LangID" );
         columns.AppendRange( listColumns.Select( c => c.Name.GetSqlQuotedName() ) );


         // The view is created in the given schema, but the FROM names the table without a schema,
         // so it resolves through the connection's default schema.
         string statement = string.Format( "CREATE VIEW {3}.{0} AS SELECT {2} FROM {1}", listLang.InternalViewName.GetSqlQuotedName(), listLang.InternalTableName.GetSqlQuotedName(), columns.ToString(), schemaName );
         return statement;
      }

      public static string DeleteListLangView( ConfigListLang listLang, string schemaName )
      {
         string statement = string.Format( "DROP VIEW {1}.{0}", listLang.InternalViewName.GetSqlQuotedName(), schemaName );
         return statement;
      }

      public static string DeleteListLangTable( ConfigListLang listLang, string schemaName )
      {
         string statement = string.Format( "DROP TABLE {1}.{0}", listLang.InternalTableName.GetSqlQuotedName(), schemaName );
         return statement;
      }

      public static string TableExists(string tableName)
      {
         const string format = "SELECT COUNT(*) FROM sys.tables WHERE name = '{0}'";
         // Single quotes in the name are doubled so it stays one literal; a null name becomes an
         // empty literal. sys.tables is matched by name alone, so a table with that name in any
         // schema is counted.
         string statement = string.Format(format, tableName?.Replace("'", "''"));

         return statement;
      }

      public static string DataExists( string tableName )
      {
         const string format = "SELECT COUNT(*) FROM {0}";
         // Returns a COUNT(*) scalar; a result above zero means the table has rows.
         string statement = string.Format( format, tableName.GetSqlQuotedName() );

         return statement;
      }

      public static string AddColumn( string tableSchema, string tableName, string columnName, string columnDef )
      {
         // columnDef becomes part of the format string, so it must not contain { or }, or
         // string.Format would read them as format items.
         string format = "ALTER TABLE {0}.{1} ADD {2} " + columnDef;
         string statement = string.Format( format, tableSchema, bracketName( tableName ), bracketName( columnName ) );

         return statement;
      }

      public static string DropColumn( string tableSchema, string tableName, string columnName )
      {
         const string format = "ALTER TABLE {0}.{1} DROP COLUMN {2}";
         string statement = string.Format( format, tableSchema, bracketName( tableName ), bracketName( columnName ) );

         return statement;
      }

      #region Utility -- Private/Helper Functions
      /// <summary>
      /// Maps the column's DataType to a SQL type: Number to Float(53), DateTime to Datetime,
      /// Boolean to Bit, LongText to nvarchar(MAX); Text and any other value give nvarchar(255).
      /// </summary>
      private static string getSqlDataType( ConfigTableColumnDef column )
      {
         string sqlType = string.Empty;

         switch ( column.DataType )
         {
            case ConfigDataType.Number:
               sqlType = "Float(53)";
               break;


            case ConfigDataType.DateTime:
               sqlType = "Datetime";
               break;


            case ConfigDataType.Boolean:
               sqlType = "Bit";
               break;


            case ConfigDataType.LongText:
               sqlType = "nvarchar(MAX)";
               break;


            case ConfigDataType.Text:
            default:
               sqlType = string.Format( "nvarchar({0})", 255 );
               break;
         }

         return sqlType;
      }

      /// <summary>
      /// Build DataTable Insert Statement
      /// </summary>
      /// <param name="table"></param>
      /// <param name="tableName"></param>
      /// <param name="oleDbConnection"></param>
      private static OleDbCommand createDataTableInsertCommand( DataTable table, string tableName, OleDbConnection oleDbConnection )
      {
         // keyColumn ends up as the last AutoIncrement column found; the trailing SELECT filters
         // on it, so the DataTable needs an auto-increment column for the text to be valid.
         string keyColumn = string.Empty;

         StringBuilder columns = new StringBuilder();
         StringBuilder values = new StringBuilder();
         StringBuilder lookupStatement = new StringBuilder();
         // As in GetSelectStatementForTable, first turns true after the first column is written
         // and only controls the leading comma.
         bool first = false;

         columns.AppendFormat( "INSERT INTO {0} (", tableName );
         values.Append( "VALUES (" );
         lookupStatement.Append( "SELECT " );

         foreach ( DataColumn column in table.Columns )
         {
            if ( column.AutoIncrement )
            {
               keyColumn = column.ColumnName;
            }
            else
            {
               columns.AppendFormat( "{0}{1} ", first ? "," : string.Empty, column.ColumnName );
               values.AppendFormat( "{0}? ", first ? "," : string.Empty );
               first = true;
            }

            // Every column, auto-increment included, goes into the trailing SELECT, and the last
            // ordinal gets no comma. Example: columns Id (auto), Name, Active give "INSERT INTO T
            // (Name ,Active ) VALUES (? ,? ); SELECT Id ,Name ,Active  FROM T WHERE Id =
            // SCOPE_IDENTITY();".
            lookupStatement.AppendFormat( "{0}{1} ", column.ColumnName, column.Ordinal == table.Columns.Count - 1 ? string.Empty : "," );
         }

         columns.AppendFormat( ") {0}); ", values.ToString() );
         // SCOPE_IDENTITY returns the identity created by the INSERT just before it in the same
         // batch, so the SELECT reads back the row that was just written.
         lookupStatement.AppendFormat( " FROM {0} WHERE {1} = SCOPE_IDENTITY();", tableName, keyColumn );

         return new OleDbCommand() { CommandText = columns.ToString() + lookupStatement.ToString(), Connection = oleDbConnection };
      }


      /// <summary>
      /// Walks the columns in the same order as createDataTableInsertCommand and skips the same
      /// auto-increment columns, so the parameter list lines up with the "?" markers. Each
      /// parameter's source column is the DataColumn name, which lets the adapter pull the value
      /// from every row it inserts.
      /// </summary>
      private static OleDbParameter[] getParametersArray( DataTable table )
      {
         List<OleDbParameter> parameters = new List<OleDbParameter>();

         int ordinal = 0;
         foreach ( DataColumn column in table.Columns )
         {
            if ( !column.AutoIncrement )
            {
               parameters.Add( new OleDbParameter( "@" + column.ColumnName, getColumnSqlDataType( column.DataType ), column.MaxLength, column.ColumnName ) );
               ordinal++;
            }
         }
         return parameters.ToArray();
      }

      /// <summary>
      /// Matches on the full CLR type name; any type not listed, such as System.Decimal, falls back
      /// to VarWChar.
      /// </summary>
      private static OleDbType getColumnSqlDataType( Type dataType )
      {
         switch ( dataType.ToString() )
         {
            case "System.String":
               return OleDbType.VarWChar;
            case "System.Boolean":
               return OleDbType.Boolean;
            case "System.DateTime":
               return OleDbType.DBTimeStamp;
            case "System.Int32":
               return OleDbType.Integer;
            case "System.Int64":
               return OleDbType.BigInt;
            default:
               return OleDbType.VarWChar;
         }
      }

      internal static string SanitizeString(string s)
      {
         // Doubles single quotes so the text can sit inside a quoted SQL literal; a null argument
         // throws NullReferenceException.
         string newString = s.Replace("'", "''");

         return newString;
      }

      private static string buildUnlocalizablePropIdList()
      {
         // Example: ids A and B give "N'A',N'B'". The list goes inside NOT IN (...), so it must
         // not be empty when IsOptionPropInitValue is set.
         var list = string.Join(",", Renlerio.MPC.Common.KnownProperty.ShouldNotBeLocalized.Select(p => "N'" + p + "'"));

         return list;
      }

      private static string bracketName( string name )
      {
         // Closing brackets are doubled so the name stays one delimited identifier, for example
         // "a]b" becomes "[a]]b]". A null name gives "[]".
         return "[" + name?.Replace( "]", "]]" ) + "]";
      }
      #endregion
   }
}
