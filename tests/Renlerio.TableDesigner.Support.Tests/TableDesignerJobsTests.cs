/*
 * Tests the SQL generators, SQL column extraction, name checks, table metadata XML, list tables
 * and column change tracking. Also covered are Access field type mapping, dependency value maps
 * and the price-list function built from a script file. Generated statements are checked with
 * parseErrors, which turns OLE DB "?" markers into variables so the ScriptDom T-SQL parser can
 * judge the syntax. Some tests touch per-thread state: the current culture, which is restored
 * afterwards, and SqlParser.ParsingErrors, which each thread keeps separately. The last test
 * writes CreateProcedures.sql into DbAdminSettings.ScriptPath before the generator reads it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Renlerio.Core.Utility;
using Renlerio.MPC.WinApps.Common.Configuration;
using Renlerio.TableDesigner.Support;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.ModelInboundProperties.Providers;
using Renlerio.TableDesigner.Support.PropertyDefaults.Providers;
using Renlerio.TableDesigner.Support.Providers;
using Renlerio.TableDesigner.Support.Util;
using Xunit;

namespace Renlerio.TableDesigner.Support.Tests
{
    public class TableDesignerJobsTests
    {
        /// <summary> T-SQL parse errors of a statement whose OLE DB "?" markers are bound as @p1, @p2, … </summary>
        private static IList<ParseError> parseErrors(string oleDbSql)
        {
            int n = 0;
            // The pre-increment makes numbering start at @p1.
            string sql = Regex.Replace(oleDbSql, @"\?", m => "@p" + (++n));
            IList<ParseError> errors;
            // false turns quoted identifiers off, so double-quoted text parses as a string
            // literal; the returned fragment is discarded and only the errors are used.
            new TSql150Parser(false).Parse(new StringReader(sql), out errors);
            return errors;
        }

        // T1: the inbound-property statements are positional OLE DB SQL that T-SQL accepts.
        [Fact]
        public void T1_InboundPropertyStatementsAreValidTSql()
        {
            string update = SqlModelInboundPropsGenerator.UpdateModelInboundPropsItem();
            Assert.Equal("UPDATE dbo.CT_ModelInboundProp SET PropID = ? /*@newPropId*/, IsEnabled = ? /*@isEnabled*/, DataType = ? /*@dataType*/, DefaultValue = ? /*@defaultValue*/, Nullability = ? /*@nullability*/ WHERE PublishSetID = ? /*@publishSetId*/ AND PropID = ? /*@oldPropId*/", update);
            // Seven markers means exactly seven values must be bound.
            Assert.Equal(7, update.Count(c => c == '?'));

            foreach (string sql in new[] {
                SqlModelInboundPropsGenerator.GetModelInboundPropsItems(), SqlModelInboundPropsGenerator.InsertModelInboundPropsItem(), update,
                SqlModelInboundPropsGenerator.ExistingInboundPropId(), SqlModelInboundPropsGenerator.ExistingPropId(), SqlModelInboundPropsGenerator.DeleteModelInboundPropItem() })
                Assert.Empty(parseErrors(sql));
        }

        [Theory]
        [InlineData(false, 4)]
        [InlineData(true, 5)]
        public void T1_PropertyDefaultsQueryFiltersByCategoryOnlyWhenAsked(bool useCategoryFilter, int markers)
        {
            // Asking for the category filter adds one clause and one marker, so the count goes
            // from 4 to 5.
            string sql = SqlPropertyDefaultsGenerator.GetPropertyDefaultsItems(useCategoryFilter);
            Assert.Equal(markers, sql.Count(c => c == '?'));
            Assert.Equal(useCategoryFilter, sql.Contains("AND a.CatID = ? /*@categoryId*/"));
            Assert.Empty(parseErrors(sql));
            Assert.Empty(parseErrors(SqlPropertyDefaultsGenerator.UpdatePropertyDefaultsItem()));
        }

        // T2: the columns of a list's SQL source, placeholders and all.
        [Fact]
        public void T2_ExtractColumnsReadsTheSelectList()
        {
            // The {1} and '{0}' placeholders are not T-SQL, yet the names still come back. The
            // alias ListPrice replaces Price, the "p." prefix is dropped and the brackets around
            // Weight are removed.
            var columns = SqlParser.ExtractColumns("SELECT TOP {1} p.Name, p.Price AS ListPrice, [Weight] FROM dbo.Parts p WHERE p.Family = '{0}'").ToList();
            Assert.Equal(new[] { "Name", "ListPrice", "Weight" }, columns);
        }

        [Fact]
        public void T2_ExtractColumnsReadsAParenthesizedUnion()
        {
            // For a parenthesized UNION, only the one select-list name comes back, not one entry
            // per branch.
            Assert.Equal(new[] { "Name" }, SqlParser.ExtractColumns("(SELECT Name FROM dbo.Parts UNION SELECT Name FROM dbo.Kits)").ToList());
        }

        [Fact]
        public void T2_ExtractColumnsGivesNothingForTextThatIsNotSql()
        {
            // Text that does not parse yields no columns, and the errors are left in
            // SqlParser.ParsingErrors.
            Assert.Empty(SqlParser.ExtractColumns("this is not sql at all"));
            Assert.NotEmpty(SqlParser.ParsingErrors);

            // Each thread keeps the errors of its own last call.
            IList<ParseError> otherThread = null;
            // The other thread's successful call leaves it an empty error list, while this thread
            // still sees its own earlier errors, so ParsingErrors is kept per thread.
            var t = new System.Threading.Thread(() => { SqlParser.ExtractColumns("SELECT A FROM T"); otherThread = SqlParser.ParsingErrors; });
            t.Start();
            t.Join();
            Assert.Empty(otherThread);
            Assert.NotEmpty(SqlParser.ParsingErrors);
        }

        // T3: table and column names.
        [Theory]
        [InlineData("Parts_2024", NameStatus.Valid)]
        [InlineData("Parts 2024", NameStatus.Invalid)]
        [InlineData("", NameStatus.Empty)]
        [InlineData("A234567890123456789012345678901", NameStatus.MaxLengthExceeded)]
        public void T3_CheckTableName(string name, NameStatus expected)
        {
            // "Parts 2024" fails on the space, and the 31-character name is reported as too long
            // rather than invalid.
            Assert.Equal(expected, NameValidator.CheckTableName(name));
        }

        [Theory]
        [InlineData("Unit price", NameStatus.Valid)]
        [InlineData("Price.Net", NameStatus.Invalid)]
        [InlineData("   ", NameStatus.Empty)]
        [InlineData("_id_", NameStatus.Reserved)]
        public void T3_CheckColumnName(string name, NameStatus expected)
        {
            // Unlike table names, column names may contain spaces but not a dot; whitespace-only
            // counts as Empty, and "_id_" is Reserved.
            Assert.Equal(expected, NameValidator.CheckColumnName(name));
        }

        [Fact]
        public void T3_ValidateColumnNameThrowsForTheUser()
        {
            // ValidateColumnName reports the bad name by throwing UserNotifyException instead of
            // returning a status.
            Assert.Throws<UserNotifyException>(() => NameValidator.ValidateColumnName("[x]"));
        }

        // T3: table metadata round-trips through its XML and follows a schema change.
        [Fact]
        public void T3_MetadataRoundTripsAndFollowsSchemaChanges()
        {
            // The third column element has no name, and after the round trip only two columns
            // remain, so the nameless one is not kept.
            const string xml = "<metadata><columnSettings>" +
                "<column name='Color' width='80'><autocompleteList type='adHoc' constrained='true'><value>Red</value><value>Blue</value></autocompleteList></column>" +
                "<column name='Size' isHidden='true' /><column /></columnSettings>" +
                "<indexes><index isClustered='true'><keyColumns><column name='Color' /></keyColumns><additionalColumns><column name='Size' /></additionalColumns></index></indexes></metadata>";

            // Parsing, writing and parsing again means every assert below also covers what ToXml
            // wrote.
            var metadata = ConfigTableMetadata.FromXml(ConfigTableMetadata.FromXml(xml).ToXml());

            var color = metadata.GetColumnMetadata("Color");
            Assert.Equal(AutocompleteListType.AdHoc, color.AutocompleteListType);
            Assert.True(color.Constrained);
            Assert.Equal(new[] { "Red", "Blue" }, color.GetAutocompleteListValues());
            Assert.Equal(80f, color.ColumnWidth);
            Assert.True(metadata.GetColumnMetadata("Size").IsHiddenColumn);
            Assert.Equal(2, metadata.EnumColumns.Count());
            Assert.True(metadata.EnumIndexes.Single().IsClustered);

            // Renaming Color and marking Size for deletion makes ApplySchemaChange move Color's
            // settings to Colour, drop Size's settings and rewrite the index key column.
            var colorDef = ConfigTableColumnDef.GetForExisting(ConfigTableType.Lookup, "Color", ConfigDataType.Text, isIndex: true);
            var sizeDef = ConfigTableColumnDef.GetForExisting(ConfigTableType.Lookup, "Size", ConfigDataType.Number);
            colorDef.Name = "Colour";
            sizeDef.IsMarkedForDeletion = true;
            metadata.ApplySchemaChange(new[] { colorDef, sizeDef });

            Assert.Null(metadata.GetColumnMetadata("Color"));
            Assert.NotNull(metadata.GetColumnMetadata("Colour"));
            Assert.Null(metadata.GetColumnMetadata("Size"));
            Assert.Equal(new[] { "Colour" }, metadata.EnumIndexes.Single().KeyColumns);
        }

        [Fact]
        public void T3_ColumnWidthRoundTripsUnderACommaDecimalCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE the decimal separator is a comma, so reading width '12.5' as 12.5 shows
            // that the width is parsed without depending on the culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var metadata = ConfigTableMetadata.FromXml("<metadata><columnSettings><column name='Color' width='12.5' /></columnSettings></metadata>");
                Assert.Equal(12.5f, metadata.GetColumnMetadata("Color").ColumnWidth);
            }
            finally
            {
                // Restoring the culture in finally keeps later tests on this thread from running
                // under de-DE.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // A list row added without a SeqNo gets the next multiple of 10 after the rows before it.
        [Fact]
        public void ListRowAddedWithoutSeqNoFollowsTheLastRow()
        {
            var table = new ConfigListDataTable("Colors");
            table.Columns.Add("_ID_", typeof(System.Guid));
            table.Columns.Add("SeqNo", typeof(int));
            table.Rows.Add(System.Guid.NewGuid(), 10);
            table.Rows.Add(System.Guid.NewGuid(), 20);
            var row = table.NewRow();
            row.ItemArray = new object[] { System.Guid.NewGuid(), System.DBNull.Value };
            // The row is added with SeqNo as DBNull; the table fills in 30, the next multiple of
            // 10 after the highest value, 20.
            table.Rows.Add(row);

            Assert.Equal(new[] { 10, 20, 30 }, table.Rows.Cast<System.Data.DataRow>().Select(r => (int)r["SeqNo"]).ToArray());
        }

        // T1: a new list's table: SeqNo, the value column (its index) and a detail column, as valid T-SQL.
        [Fact]
        public void T1_ListTableDdl()
        {
            // "Color" becomes the value column, and GetInitialColumnDefs supplies SeqNo and that
            // value column, to which Hex is added as a detail column.
            var list = ConfigList.GetForCreation(null, "Colors", ConfigTableSource.None, ConfigDataType.Text, "Color", ListDependencyBehavior.AutoSelect, null);
            var columns = list.GetInitialColumnDefs();
            columns.Add(ConfigTableColumnDef.GetForNew(list, "Hex", ConfigDataType.Text));

            Assert.Equal(new[] { SpecialColumnFlags.ListSeqNo, SpecialColumnFlags.ListValue, SpecialColumnFlags.ListDetail }, columns.Select(c => c.SpecialColumn).ToArray());
            string ddl = SqlGenerator.CreateTable(list.Id, "[dbo]", "listt0007_Colors", true, false, columns);
            Assert.Contains("[SeqNo] int NOT NULL, ", ddl);
            Assert.Contains("[Color] nvarchar(255) NOT NULL, ", ddl);
            Assert.Contains("([Color])", ddl);
            Assert.Empty(parseErrors(ddl));
            // The view built over the same column definitions must also parse cleanly.
            Assert.Empty(parseErrors(SqlGenerator.CreateView("[dbo]", "listt0007_Colors", "listv0007_Colors", columns)));
        }

        // T3: a list derived from a lookup reads the lookup's table (named in its stored settings); its view is its own.
        [Fact]
        public void T3_DerivedListNamesTheLookupItReads()
        {
            // The lookup the list reads is taken from LookupSettings.LookupName, which is why
            // SourceLookupId is "Rates".
            var derived = new DerivedList(null, "Finishes", "Finish", ConfigDataType.Text, new LookupSettings { LookupName = "Rates" },
                ConfigTableSourceType.LookupTable, ListDependencyBehavior.AutoSelect, null, null);

            Assert.Equal(ConfigTableSourceRefreshType.DerivedList, derived.Source.RefreshType);
            Assert.Equal("Rates", derived.SourceLookupId);
            // The table name uses the lookup's name with the lookt prefix, while the view name
            // uses the list's own name with the listv prefix; StripInternalNamePrefix removes
            // "listv0007_" again.
            Assert.Equal("lookt0007_Rates", ConfigTableProviderBase.BuildDerivedListInternalTableName(derived, "0007"));
            Assert.Equal("listv0007_Finishes", ConfigTableProviderBase.BuildDerivedListInternalTableName(derived, "0007", forView: true));
            Assert.Equal("Finishes", ConfigTableProviderBase.StripInternalNamePrefix("listv0007_Finishes"));
            Assert.True(derived.IsReadOnly);
        }

        [Fact]
        public void ColumnDefTracksChangesUntilSaved()
        {
            var col = ConfigTableColumnDef.GetForExisting(ConfigTableType.Lookup, "Width", ConfigDataType.Text);
            Assert.False(col.HasAnyChange);

            // Each change is tracked against the values the column was loaded with, and
            // InitialName and InitialDataType keep those originals until SetCurrent.
            col.DataType = ConfigDataType.Number;
            col.IsIndex = true;
            col.Name = "Breadth";
            Assert.True(col.IsTypeChanged && col.IsIndexChanged && col.IsRenamed);
            Assert.Equal("Width", col.InitialName);
            Assert.Equal(ConfigDataType.Text, col.InitialDataType);

            // SetCurrent makes the current values the new originals, so every change flag clears
            // and InitialName becomes "Breadth".
            col.SetCurrent();
            Assert.False(col.HasAnyChange);
            Assert.Equal("Breadth", col.InitialName);

            // Renaming a column that has never been saved is not reported as a rename, but the
            // column still has a change because it is new.
            var added = ConfigTableColumnDef.GetForNew(ConfigTableType.Lookup, "Depth", ConfigDataType.Number);
            added.Name = "Height";
            Assert.True(added.IsNew && added.HasAnyChange);
            Assert.False(added.IsRenamed);
            // Validate(true) throws UserNotifyException for a list column whose name contains a
            // dot.
            Assert.Throws<UserNotifyException>(() => ConfigTableColumnDef.GetForNew(ConfigTableType.List, "a.b", ConfigDataType.Text).Validate(true));
        }

        // The Access field types a design table may hold, and the ones it may not.
        [Theory]
        [InlineData(Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbLong, ConfigDataType.Number)]
        [InlineData(Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbCurrency, ConfigDataType.Number)]
        [InlineData(Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbMemo, ConfigDataType.LongText)]
        [InlineData(Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbText, ConfigDataType.Text)]
        [InlineData(Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbTimeStamp, ConfigDataType.DateTime)]
        [InlineData(Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbGUID, ConfigDataType.Reserved)]
        public void AccessFieldTypes(Microsoft.Office.Interop.Access.Dao.DataTypeEnum daoType, ConfigDataType expected)
        {
            // dbGUID maps to Reserved rather than being refused; only dbLongBinary, tested below,
            // throws ArgumentException.
            Assert.Equal(expected, Renlerio.TableDesigner.Support.DatabaseHelpers.Extensions.ToConfigDataType(daoType));
        }

        [Fact]
        public void AccessBinaryFieldsAreRefused()
        {
            Assert.Throws<System.ArgumentException>(() => Renlerio.TableDesigner.Support.DatabaseHelpers.Extensions.ToConfigDataType(Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbLongBinary));
        }

        [Fact]
        public void DependencyRulesAndTheirStoredLinks()
        {
            // Value lookups ignore case, as the "steel" check shows, and a value with only an
            // empty link includes every item, as with Plastic and M12.
            var map = new DependencyValueListMap();
            map.AddEmptyLink("Steel");
            map.IncludeFor("Steel", "M8");
            map.IncludeFor("Steel", "M10");
            map.ExcludedAllFor("Brass");
            map.AddEmptyLink("Plastic");

            Assert.True(map.IsIncludedFor("steel", "M8"));
            Assert.False(map.IsIncludedFor("Steel", "M12"));
            Assert.True(map.IsIncludedFor("Plastic", "M12"));
            Assert.True(map.IsAllExcludedFor("Brass"));

            // All-excluded Brass is stored as a link without a parent value, while all-included
            // Plastic stores no link at all. Links come back ordered by value and then by item as
            // text, so "M10" sorts before "M8".
            var links = map.GetDepValueLinks().Select(l => l.DependsOnValue + ":" + (l.IsEmptyLink ? "" : l.ParentListValueId)).ToList();
            Assert.Equal(new[] { "Brass:", "Steel:M10", "Steel:M8" }, links);

            // Excluding every item that was included turns Steel into all-excluded.
            map.ExcludeFor("Steel", "M8");
            map.ExcludeFor("Steel", "M10");
            Assert.True(map.IsAllExcludedFor("Steel"));

            map.Rename("Brass", "Bronze");
            Assert.False(map.HasValue("Brass"));
            Assert.True(map.IsAllExcludedFor("Bronze"));
            // Renaming to "steel" clashes with the existing "Steel" because names compare without
            // case, so Rename throws InvalidOperationException.
            Assert.Throws<System.InvalidOperationException>(() => map.Rename("Bronze", "steel"));
        }

        // T1: the price-list function is built from the fragment of CreateProcedures.sql that its
        // PRINT caption opens; the fragment is one GO batch without the PRINT, so CREATE FUNCTION runs alone.
        [Fact]
        public void T1_PriceListFunctionComesFromItsCaptionedScriptFragment()
        {
            // The file written here replaces any CreateProcedures.sql already in ScriptPath. Its
            // first caption, CF_PriceListItemsByCat, starts with the same text as the wanted one,
            // so the generator must pick the CF_PriceListItems fragment and not the earlier one.
            Directory.CreateDirectory(DbAdminSettings.ScriptPath);
            File.WriteAllText(Path.Combine(DbAdminSettings.ScriptPath, "CreateProcedures.sql"),
@"PRINT 'Creating function CF_PriceListItemsByCat...'
CREATE FUNCTION dbo.CF_PriceListItemsByCat(@catID nvarchar(50)) RETURNS TABLE AS RETURN (SELECT @catID AS CatID)
GO
PRINT 'Creating function CF_PriceListItems...'
CREATE FUNCTION dbo.CF_PriceListItems(@publishSetID int, @priceListID int)
RETURNS TABLE AS RETURN (
   SELECT p.OptionID, p.Price
   -- ***PRICE_LIST_PROP_COLS***
   FROM dbo.CT_Price p
   -- ***PRICE_LIST_PROP_JOIN***
   WHERE p.PublishSetID = @publishSetID AND p.PriceListID = @priceListID
)
GO
");
            // "0007" goes into the function and table names, and each listed property becomes an
            // x.[name] column together with a LEFT OUTER JOIN of the price extension table, placed
            // at the two *** marker comments.
            string sql = PriceList.Providers.SqlPriceListGenerator.CreatePriceListFunc("0007", new[] { "Color" });

            IList<ParseError> errors;
            var script = (TSqlScript)new TSql150Parser(false).Parse(new StringReader(sql), out errors);
            Assert.Empty(errors);
            // A single batch holding a single CREATE FUNCTION shows that the PRINT line and the GO
            // separator were left out.
            var create = (CreateFunctionStatement)script.Batches.Single().Statements.Single();
            Assert.Equal("price0007_PriceListItems", create.Name.BaseIdentifier.Value);
            Assert.Contains(", x.[Color]", sql);
            Assert.Contains("LEFT OUTER JOIN dbo.price0007_PriceExt x", sql);
        }
    }
}
