/*
 * Recognizes SQL Server OleDb connection strings by their provider clause and rewrites the
 * alternate provider clause to the primary one.
 */
using System;
using Renlerio.Core.Utility;

namespace Renlerio.Core.Mpc.DataAccess.OleDb
{
	public static class OleDbUtil
	{
		public const string SqlOleDbProvider = "MSOLEDBSQL";
		public const string ProviderString = "Provider=";
		public const string ConnectionProviderString = ProviderString + SqlOleDbProvider + ";";

		private const string SqlOleDbProviderAlternate = "SQLOLEDB";
		public const string ConnectionProviderStringAlternate = ProviderString + SqlOleDbProviderAlternate + ";";

		public static bool HasOleDbProvider(string connectionString)
		{
			// Matching ignores case but needs the trailing ';', so "Provider=SQLOLEDB" at the very
			// end of a string is not found.
			if (connectionString.Contains(ConnectionProviderString, StringComparison.InvariantCultureIgnoreCase)
				|| connectionString.Contains(ConnectionProviderStringAlternate, StringComparison.InvariantCultureIgnoreCase))
				return true;

			return false;
		}

		public static string FixConnectionString(string connectionString)
		{
			if (connectionString.Contains(ConnectionProviderStringAlternate, StringComparison.InvariantCultureIgnoreCase))
			{
				// Example: "provider=sqloledb;Data Source=x" becomes "Provider=MSOLEDBSQL;Data
				// Source=x"; strings with any other provider come back unchanged.
				connectionString = connectionString.Replace(ConnectionProviderStringAlternate, ConnectionProviderString, StringComparison.InvariantCultureIgnoreCase);
			}

			return connectionString;
		}
	}
}
