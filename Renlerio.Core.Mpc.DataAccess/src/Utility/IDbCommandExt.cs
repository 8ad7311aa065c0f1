using Microsoft.Data.SqlClient;
using Polly;
using System;
using System.Data;

namespace Renlerio.Core.Mpc.DataAccess.Utility
{
	public static class IDbCommandExt
	{
		private const int MaxExceptionDepth = 5;
		public const int RetryCount = 3;
		public const int BackOffDelay = 200; // Milliseconds

		public static IDataReader ExecuteReaderWithRetry(this IDbCommand command)
		{
			return command.WithRetry((IDbCommand c) => c.ExecuteReader());
		}

		public static IDataReader ExecuteReaderWithRetry(this IDbCommand command, CommandBehavior behavior)
		{
			return command.WithRetry((IDbCommand c) => c.ExecuteReader(behavior));
		}

		public static int ExecuteNonQueryWithRetry(this IDbCommand command)
		{
			return command.WithRetry((IDbCommand c) => c.ExecuteNonQuery());
		}

		public static object ExecuteScalarWithRetry(this IDbCommand command)
		{
			return command.WithRetry((IDbCommand c) => c.ExecuteScalar());
		}

		/// <summary>
		/// Retries up to RetryCount (3) times, only for exceptions that IsTransient accepts. The
		/// waits are 200, 400 and 800 ms, so a call can run the operation at most four times in
		/// all.
		/// </summary>
		public static TResult WithRetry<TResult, TCommand>(this TCommand command, Func<TCommand, TResult> operation)
			where TCommand : IDbCommand
		{
			var policy = Policy
				.Handle<Exception>(exception => IsTransient(exception))
				.WaitAndRetry
				(
					RetryCount,
					attempt => TimeSpan.FromMilliseconds(BackOffDelay * Math.Pow(2, attempt - 1)),
					(exception, attempt) => { }
				);

			return policy.Execute
			(
				() =>
				{
					// The connection is reopened on each attempt, because a transient failure can
					// leave it closed.
					if (command.Connection.State != ConnectionState.Open)
						command.Connection.Open();
					return operation(command);
				}
			);
		}

		/// <summary>
		/// Returns true for SQL error numbers treated as transient and for TimeoutException. For
		/// any other exception type it follows InnerException, up to MaxExceptionDepth (5) levels
		/// down.
		/// </summary>
		public static bool IsTransient(Exception ex, int depth = 0)
		{
			if (depth >= MaxExceptionDepth)
				return false;

			if (ex == null)
				return false;

			if (ex is SqlException sqlEx)
			{
				// A single matching error in the collection is enough to make the whole exception
				// transient.
				foreach (SqlError error in sqlEx.Errors)
				{
					switch (error.Number)
					{
						// SQL Error Code: 40197
						// The service has encountered an error processing your request. Please try again.
						case 40197:
							return true;

						// SQL Error Code: 10053
						// A transport-level error has occurred when receiving results from the server.
						// An established connection was aborted by the software in your host machine.
						case 10053:
							return true;

						// SQL Error Code: 10054
						// A transport-level error has occurred when sending the request to the server.
						// (provider: TCP Provider, error: 0 - An existing connection was forcibly closed by the remote host.)
						case 10054:
							return true;

						// SQL Error Code: 10060
						// A network-related or instance-specific error occurred while establishing a connection to SQL Server.
						// The server was not found or was not accessible. Verify that the instance name is correct and that SQL Server
						// is configured to allow remote connections. (provider: TCP Provider, error: 0 - A connection attempt failed
						// because the connected party did not properly respond after a period of time, or established connection failed
						// because connected host has failed to respond.)
						case 10060:
							return true;

						// SQL Error Code: 40613
						// Database XXXX on server YYYY is not currently available. Please retry the connection later.
						// If the problem persists, contact customer support, and provide them the session tracing ID of ZZZZZ.
						case 40613:
							return true;

						// SQL Error Code: 40501
						// The service is currently busy. Retry the request after 10 seconds. Incident ID: ????.
						// Code: (reason code to be decoded).
						case 40501:
							return true;

						case 49918:
						case 49919:
						case 49920:
							return true;

						// SQL Error Code: 40143
						// The service has encountered an error processing your request. Please try again.
						case 40143:
							return true;

						// Specified limit exceeded
						case 53:
							return true;

						// Database Missing
						case 4060:
							return true;

						// Connection failure
						case 10928:
						case 10929:
							return true;

						// No connection could be made because the target machine actively refused it
						case 10061:
							return true;

						// Timeout expired
						case -2:
							return true;

						// The server was not found or was not accessible
						case 11001:
							return true;

						// Transaction must be rolled back. Lock escalation did not occur.
						case 40540:
							return true;

						// General Network Error
						case -1:
						case 2:
						case 20:
						case 26:
						case 233:
						case 64:
							return true;

						// SSPI error
						case 4221:
							return true;

						// Connection broken
						case 40:
							return true;

						default:
							break;
					}
				}
			}
			else if (ex is TimeoutException)
			{
				return true;
			}
			else
			{
				var innerException = ex.InnerException;
				if (innerException != null)
				{
					return IsTransient(innerException, depth + 1);
				}
			}

			return false;
		}
	}

	/// <summary>
	/// These overloads keep the SqlCommand type so callers get a SqlDataReader back, not an
	/// IDataReader.
	/// </summary>
	public static class SqlCommandExt
	{
		public static SqlDataReader ExecuteReaderWithRetry(this SqlCommand command)
		{
			return command.WithRetry((SqlCommand c) => c.ExecuteReader());
		}

		public static SqlDataReader ExecuteReaderWithRetry(this SqlCommand command, CommandBehavior behavior)
		{
			return command.WithRetry((SqlCommand c) => c.ExecuteReader(behavior));
		}

		public static int ExecuteNonQueryWithRetry(this SqlCommand command)
		{
			return command.WithRetry((SqlCommand c) => c.ExecuteNonQuery());
		}

		public static object ExecuteScalarWithRetry(this SqlCommand command)
		{
			return command.WithRetry((SqlCommand c) => c.ExecuteScalar());
		}
	}
}
