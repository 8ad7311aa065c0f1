/*
 * Checks that InsertStatement builds SQL from a list of fields. Names are bracket-quoted, each
 * value list becomes one row with typed values and defaults, numbers parsed in the given culture
 * are written invariantly, and bad table names or values that fail to parse throw
 * ArgumentException.
 */
using System;
using Renlerio.Core.Mpc.DataAccess;
using Xunit;

namespace Renlerio.Core.Mpc.DataAccess.Tests
{
    public class InsertStatementTests
    {
        /// <summary>
        /// Each field carries a default. The null default is written as NULL and the Bit default
        /// "false" as 0.
        /// </summary>
        static readonly FieldData[] Fields =
        {
            new FieldData("dbo.Name", DataType.NVarChar, null),
            new FieldData("Qty", DataType.Int, "0"),
            new FieldData("[Is Active]", DataType.Bit, "false"),
        };

        [Fact]
        public void BuildsOneRowPerValueListWithQuotedNamesAndTypedValues()
        {
            var insert = new InsertStatement("CT_Item", Fields);
            var row = insert.CurrentFieldValueList;
            // The value is passed as a finished SQL literal and is written unchanged.
            row.SetValue(0, "N'O''Brien'");
            // Adding a value list starts a new current row, so the first row keeps the literal and
            // the second keeps only defaults: NULL, 0, 0.
            insert.AddFieldValueList();
            var sql = insert.Build();
            Assert.Contains("[dbo].[Name], [Qty], [Is Active]", sql);
            Assert.Contains("N'O''Brien', 0, 0", sql);
            Assert.Contains("NULL, 0, 0", sql);
        }

        [Fact]
        public void NumbersOfTheFormattingCultureAreWrittenInvariant()
        {
            // de-DE uses a comma for decimals and a dot for grouping, so "1,5" becomes 1.5 and
            // "1.000" becomes 1000.
            Assert.Equal("1.5, 1000", FieldValueList.BuildList(DataType.Float, new[] { "1,5", "1.000" }, new System.Globalization.CultureInfo("de-DE")));
        }

        [Fact]
        public void RejectsBadTableNameAndBadNumbers()
        {
            Assert.Throws<ArgumentException>(() => new InsertStatement("CT Item; DROP", Fields));
            // The default value is parsed when the list is built, so "abc" for an Int field fails
            // right away.
            Assert.Throws<ArgumentException>(() => new FieldValueList(new[] { new FieldData("Qty", DataType.Int, "abc") }));
        }
    }
}
