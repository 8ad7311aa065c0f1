/*
 * Exercises three kinds of data-access helpers: the retry wrapper around IDbCommand.ExecuteScalar,
 * the static schema description in DatabaseSchemaHelper, and an XML attribute reader. Two minimal
 * ADO.NET fakes let the retry helper run without a database: a command that throws a chosen
 * exception a set number of times before returning 42, and a connection that always reports Open.
 * The schema test asks for language tables, key, localized and sequence-number columns, and type
 * mappings of named tables.
 */
using System;
using System.Data;
using System.Linq;
using Renlerio.Core.Mpc.DataAccess.Schema;
using Renlerio.Core.Mpc.DataAccess.Utility;
using Xunit;

namespace Renlerio.Core.Mpc.DataAccess.Tests
{
    public class RetryAndSchemaTests
    {
        /// <summary>A command whose ExecuteScalar fails with the given exception a number of times first.</summary>
        sealed class FailingCommand : IDbCommand
        {
            /// <summary>
            /// Calls counts every attempt, failed ones included, so the tests can tell how often
            /// the helper retried.
            /// </summary>
            readonly Func<Exception> _fault; int _failures; public int Calls;
            public FailingCommand(int failures, Func<Exception> fault) { _failures = failures; _fault = fault; }
            /// <summary>
            /// Post-decrement makes the first `failures` calls throw: with 2, calls one and two see
            /// 2 and 1 and throw, and call three sees 0 and returns 42.
            /// </summary>
            public object ExecuteScalar() { Calls++; if (_failures-- > 0) throw _fault(); return 42; }
            public IDbConnection Connection { get; set; }
            public string CommandText { get; set; }
            public int CommandTimeout { get; set; }
            public CommandType CommandType { get; set; }
            public IDataParameterCollection Parameters => null;
            public IDbTransaction Transaction { get; set; }
            public UpdateRowSource UpdatedRowSource { get; set; }
            public void Cancel() { }
            public IDbDataParameter CreateParameter() => null;
            public void Dispose() { }
            public int ExecuteNonQuery() => throw new NotSupportedException();
            public IDataReader ExecuteReader() => throw new NotSupportedException();
            public IDataReader ExecuteReader(CommandBehavior behavior) => throw new NotSupportedException();
            public void Prepare() { }
        }

        [Fact]
        public void TransientFaultsAreRetriedAndOthersAreNot()
        {
            var flaky = new FailingCommand(2, () => new TimeoutException());
            flaky.Connection = new OpenConnection();
            Assert.Equal(42, flaky.ExecuteScalarWithRetry());
            // Three calls are two timeouts plus the successful attempt.
            Assert.Equal(3, flaky.Calls);

            var broken = new FailingCommand(1, () => new InvalidOperationException("syntax"));
            broken.Connection = new OpenConnection();
            Assert.Throws<InvalidOperationException>(() => broken.ExecuteScalarWithRetry());
            // A single call shows the non-transient error was rethrown without any retry.
            Assert.Equal(1, broken.Calls);

            // Only the inner exception is a timeout here, so IsTransient is expected to look
            // through the wrapping exception.
            Assert.True(IDbCommandExt.IsTransient(new Exception("outer", new TimeoutException())));
            Assert.False(IDbCommandExt.IsTransient(new Exception("plain")));
        }

        sealed class OpenConnection : IDbConnection
        {
            public string ConnectionString { get; set; }
            public int ConnectionTimeout => 0;
            public string Database => null;
            public ConnectionState State => ConnectionState.Open;
            public IDbTransaction BeginTransaction() => null;
            public IDbTransaction BeginTransaction(IsolationLevel il) => null;
            public void ChangeDatabase(string databaseName) { }
            public void Close() { }
            public IDbCommand CreateCommand() => null;
            public void Dispose() { }
            public void Open() { }
        }

        [Fact]
        public void SchemaDescribesLanguageTablesAndTheirKeys()
        {
            var langTables = DatabaseSchemaHelper.GetTables().Where(t => t.IsStandardLangTable).ToList();
            Assert.Contains(langTables, t => t.Name == "CT_Option_Lang" && t.GetLangBaseTable() == "CT_Option");
            // A table whose name ends in _Lang is still expected not to count as a standard
            // language table.
            Assert.DoesNotContain(langTables, t => t.Name == "CT_String_Lang");

            var keys = DatabaseSchemaHelper.GetTableKeyColumns("CT_Model_Lang").Select(c => c.Name).ToList();
            Assert.Contains("LangID", keys);
            Assert.Contains("ModelID", keys);
            Assert.Contains(DatabaseSchemaHelper.GetTableColumns("CT_Model_Lang"), c => c.IsLangLocalized && c.Name == "Description");
            Assert.Equal("OptSeqNo", DatabaseSchemaHelper.GetTableSeqNoColumn("CT_Option").Name);

            // The Notes column is expected to map to a long Unicode OLE DB type whose size is
            // LongTextDataSize.
            DatabaseSchemaHelper.GetTableColumn("CT_Model", "Notes").GetOleDbType(out var type, out var size);
            Assert.Equal(System.Data.OleDb.OleDbType.LongVarWChar, type);
            Assert.Equal(DatabaseSchemaHelper.LongTextDataSize, size);
            // The size variable is reused from the previous call; "nvarchar(50)" is expected to
            // split into "nvarchar" and 50.
            DatabaseSchemaHelper.SplitDataType("nvarchar(50)", out var baseType, out size);
            Assert.Equal(("nvarchar", 50), (baseType, size));
        }

        [Fact]
        public void AMissingAttributeReadsAsItsTypesDefaultAndIsNotAdded()
        {
            var element = new System.Xml.Linq.XElement("series");
            // A missing attribute read as string is expected to give an empty string, not null.
            Assert.Equal(string.Empty, (string)Renlerio.Core.Utility.Xml.XLinqExt.Attr<string>(element, "version"));
            Assert.Equal(0, (int)Renlerio.Core.Utility.Xml.XLinqExt.Attr<int>(element, "size"));
            // Reading the missing attributes must not have added them to the element.
            Assert.False(element.HasAttributes);
        }
    }
}
