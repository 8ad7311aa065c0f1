/*
 * Runs OleDbCommand calls through IDbCommandExt.WithRetry. That helper opens a closed connection
 * first, then retries transient failures up to three times, waiting 200, 400 and 800 ms.
 */
using System.Data;
using System.Data.OleDb;
using Renlerio.Core.Mpc.DataAccess.Utility;

namespace Renlerio.Core.Mpc.DataAccess.OleDb
{
	public static class OleDbCommandExtensions
	{
		public static OleDbDataReader ExecuteReaderWithRetry(this OleDbCommand command)
		{
			// Typing the lambda parameter as OleDbCommand keeps the result an OleDbDataReader
			// rather than an IDataReader.
			return command.WithRetry((OleDbCommand c) => c.ExecuteReader());
		}

		public static OleDbDataReader ExecuteReaderWithRetry(this OleDbCommand command, CommandBehavior behavior)
		{
			return command.WithRetry((OleDbCommand c) => c.ExecuteReader(behavior));
		}

		public static int ExecuteNonQueryWithRetry(this OleDbCommand command)
		{
			return command.WithRetry((OleDbCommand c) => c.ExecuteNonQuery());
		}

		public static object ExecuteScalarWithRetry(this OleDbCommand command)
		{
			return command.WithRetry((OleDbCommand c) => c.ExecuteScalar());
		}
	}
}
