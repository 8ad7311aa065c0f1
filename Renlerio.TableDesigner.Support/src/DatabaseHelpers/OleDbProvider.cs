/*
 * Wraps one OleDbConnection behind IDataProvider and runs SQL text on it, returning no result, a
 * scalar, a reader, a DataSet or a DataTable. The constructor builds the connection but does not
 * open it, so callers must call Open before any Execute method and Dispose when they are done. The
 * format constants are string.Format templates for ACE connection strings to Access and Excel
 * files. Slot {0} takes the file path, and the Excel ones take an HDR value in {1}. ClearPools is
 * static and acts process-wide, not on this instance.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace Renlerio.TableDesigner.Support.DatabaseHelpers
{
    public class OleDbProvider : IDataProvider, IDisposable
    {
        public const string AceMdbConnectionStringFormat = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Persist Security Info=False;";
        public const string AceExcel2007ConnectionStringFormat = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Persist Security Info=False;Extended Properties=""Excel 12.0 Xml; HDR={1}; IMEX=1""";
        public const string AceExcel97ConnectionStringFormat = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Persist Security Info=False;Extended Properties=""Excel 12.0; HDR={1}; IMEX=1""";

        private OleDbConnection _connection;

        public OleDbProvider(string connectionString)
        {
            _connection = new OleDbConnection(connectionString);
        }

        public void Open()
        {
            _connection.Open();
        }
        public void ExecuteNonQuery(string commandText)
        {
            using (var cmd = new OleDbCommand(commandText, _connection))
            {
                cmd.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar(string commandText)
        {
            using (var cmd = new OleDbCommand(commandText, _connection))
            {
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Unlike the other Execute methods, the command is not disposed here and the reader is
        /// returned open, so the caller owns closing it.
        /// </summary>
        public IDataReader ExecuteReader(string commandText)
        {
            var cmd = new OleDbCommand(commandText, _connection);

            return cmd.ExecuteReader();
        }

        public DataSet ExecuteDataSet(string commandText)
        {
            using (var cmd = new OleDbCommand(commandText, _connection))
            {
                var adapter = new OleDbDataAdapter(cmd);
                var dataSet = new DataSet();

                adapter.Fill(dataSet);

                return dataSet;
            }
        }

        public DataTable ExecuteDataTable(string commandText)
        {
            var dataSet = ExecuteDataSet(commandText);

            // Returns only the first result table. If the command fills no table, this index
            // throws.
            return dataSet.Tables[0];
        }

        public void Dispose()
        {
            _connection.Dispose();
        }

        public static void ClearPools()
        {
            // Releasing the pool is followed by a full collection and a wait for finalizers, so
            // that unreferenced connections are finalized now rather than later.
            OleDbConnection.ReleaseObjectPool();
            GC.Collect(GC.MaxGeneration);
            GC.WaitForPendingFinalizers();
        }
    }
}
