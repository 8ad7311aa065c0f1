/*
 * Runs DbCommand operations through IDbCommandExt.WithRetry, which opens a closed connection and
 * retries transient failures up to three times, with waits doubling from 200 ms. The return type
 * stays the provider-specific DbDataReader.
 */
using System.Data;
using System.Data.Common;

namespace Renlerio.Core.Mpc.DataAccess.Utility
{
	public static class DbCommandExt
	{
		public static DbDataReader ExecuteReaderWithRetry(this DbCommand command)
		{
			return command.WithRetry((DbCommand c) => c.ExecuteReader());
		}

		public static DbDataReader ExecuteReaderWithRetry(this DbCommand command, CommandBehavior behavior)
		{
			return command.WithRetry((DbCommand c) => c.ExecuteReader(behavior));
		}

		public static int ExecuteNonQueryWithRetry(this DbCommand command)
		{
			return command.WithRetry((DbCommand c) => c.ExecuteNonQuery());
		}

		public static object ExecuteScalarWithRetry(this DbCommand command)
		{
			return command.WithRetry((DbCommand c) => c.ExecuteScalar());
		}
	}
}
