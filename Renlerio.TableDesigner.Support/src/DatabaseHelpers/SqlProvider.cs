/*
 * Implements IDataProvider over one SqlConnection that all commands share. Callers must call Open
 * before the command and reader methods, and Dispose releases the connection.
 */
using System.Data;
using System.Data.SqlClient;

namespace Renlerio.TableDesigner.Support.DatabaseHelpers
{
	public class SqlProvider : IDataProvider
	{
		private readonly SqlConnection _connection;

		public SqlProvider(string connectionString)
		{
			_connection = new SqlConnection(connectionString);
		}

		public void Open()
		{
			_connection.Open();
		}

		public void ExecuteNonQuery(string commandText)
		{
			using(SqlCommand cmd = new SqlCommand(commandText,_connection))
			{
				cmd.ExecuteNonQuery();
			}
		}

		public object ExecuteScalar(string commandText)
		{
			using(SqlCommand cmd = new SqlCommand(commandText,_connection))
			{
				return cmd.ExecuteScalar();
			}
		}

		public IDataReader ExecuteReader(string commandText)
		{
			// The command is not disposed here, and the returned reader keeps using the shared
			// connection until the caller closes it.
			SqlCommand cmd = new SqlCommand(commandText,_connection);
			return cmd.ExecuteReader();
		}

		public DataSet ExecuteDataSet(string commandText)
		{
			using(SqlDataAdapter adapter = new SqlDataAdapter(commandText, _connection))
			{
				var ds = new DataSet();
				adapter.Fill(ds);
				return ds;
			}
		}

		public DataTable ExecuteDataTable(string commandText)
		{
			// Returns only the first table of the filled set; if the statement yields no result
			// set, Tables is empty and this indexing throws.
			return ExecuteDataSet(commandText).Tables[0];
		}

		public void Dispose()
		{
			_connection.Dispose();
		}


		/// <summary>
		/// Clears every SqlClient connection pool in the process, not just this provider's.
		/// </summary>
		public static void ClearPools()
		{
			SqlConnection.ClearAllPools();
		}		
	}
}
