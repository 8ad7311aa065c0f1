using System;
using System.Text.RegularExpressions;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.OleDb;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using Microsoft.Data.SqlClient;
using System.Data.OleDb;
using Renlerio.Core.Utility;

namespace Renlerio.Core.Mpc.DataAccess.Utility
{
	public static class ConnectionUtil
	{
		#region Constants
		private const string AccessDbCnStrFmt = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Persist Security Info=False;";
		#endregion

		#region Extension methods

		// extension method
		public static bool TryExtractFromConnectionString(this SavedConnection savedConnection, string environmentName, string valueName, out string result)
		{
			return TryExtractFromConnectionString(savedConnection[environmentName], valueName, out result);
		}

		public static bool TryExtractFromConnectionString(string connectionString, string valueName, out string result)
		{
			if (String.IsNullOrWhiteSpace(connectionString) || String.IsNullOrWhiteSpace(valueName))
			{
				result = null;
				return false;
			}

			// The key must come at the start of the string, after optional spaces, or right after
			// a ';'. This stops "Source" from matching inside "Data Source". valueName goes into
			// the pattern unescaped, so regex metacharacters in it take effect. The value ends at
			// the next ';' unless it is quoted; a quoted value is returned without its quotes.
			var regex = new Regex("(^[ ]*?|;[ ]*?)" + valueName + "=(\"(?'DQ'([^\"]|\"\")*)\"|'(?'SQ'([^']|'')*)'|(?'VALUE'[^;]+));?", RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.Singleline);
			var match = regex.Match(connectionString);
			result = !match.Success ? null : match.Groups["DQ"].Success ? match.Groups["DQ"].Value.Replace("\"\"", "\"")
				: match.Groups["SQ"].Success ? match.Groups["SQ"].Value.Replace("''", "'") : match.Groups["VALUE"].Value;

			return match.Success;
		}

		/// <summary>
		/// index is meant to give the position of the matching name in valueNames. It starts at 0
		/// and is increased only after a miss, so a match on the first name reports 0 and a match
		/// on the third reports 2. When nothing matches, index is -1 and result is null.
		/// </summary>
		public static bool TryExtractFromConnectionString(string connectionString, IEnumerable<string> valueNames, out int index, out string result)
		{
			bool foundOne = false;
			index = 0;
			result = null;

			foreach (string valueName in valueNames)
			{
				if (TryExtractFromConnectionString(connectionString, valueName, out result))
				{
					foundOne = true;
					break;
				}

				index++;
			}

			if (!foundOne)
			{
				index = -1;
				result = null;
			}

			return foundOne;
		}

		/// <summary>
		/// The caller owns the returned connection, which is already open, and must dispose it. The
		/// default empty environment name selects the saved connection's default string.
		/// </summary>
		public static IDbConnection DbAcquireConnection(this SavedConnection savedConnection, string environmentName = "")
		{
			DbProviderFactory factory = savedConnection.GetDbProviderFactory();
			IDbConnection cn = factory.CreateConnection();
			cn.ConnectionString = savedConnection[environmentName];
			cn.Open();
			return cn;
		}

		public static DbProviderFactory GetDbProviderFactory(this SavedConnection savedConnection)
		{
			if (!savedConnection.IsDatabaseConnection)
				throw new InvalidOperationException("Unexpected or invalid saved connection type: " + savedConnection.ConnectionType);

			DbProviderFactory factory;

			switch (savedConnection.ConnectionType)
			{
				// Access and SQL Server over OleDb both use the OleDb provider. SqlServer_Native
				// and the Special_ types use SqlClient.
				case SavedConnectionType.Access:
				case SavedConnectionType.SqlServer_OleDb:
					factory = OleDbFactory.Instance;
					break;

				case SavedConnectionType.SqlServer_Native:
				case SavedConnectionType.Special_WebConfigDb:
				case SavedConnectionType.Special_MSCrmDb:
					factory = SqlClientFactory.Instance;
					break;

				case SavedConnectionType.Odbc:
					factory = OdbcFactory.Instance;
					break;

				default:
					throw new InvalidOperationException("Unexpected or invalid saved connection type: " + savedConnection.ConnectionType);
			}

			return factory;
		}
		#endregion

		public static string GetAccessDbConnectionString(string accessDbFilePath)
		{
			if (String.IsNullOrWhiteSpace(accessDbFilePath))
				throw new ArgumentException("Invalid database path for connection string.", nameof(accessDbFilePath));

			return String.Format(AccessDbCnStrFmt, accessDbFilePath);
		}

		public static bool IsConnectionString(string s)
		{
			return s != null && s.IndexOf("Provider=", StringComparison.InvariantCultureIgnoreCase) >= 0;
		}

		public static bool IsAccessDbConnectionString(string connectionString)
		{
			// The ".mdb" must come after position 0, and it may appear anywhere in the string, not
			// only in the Data Source value.
			return IsConnectionString(connectionString) && connectionString.IndexOf(".mdb", StringComparison.InvariantCultureIgnoreCase) > 0;
		}

		public static bool IsAccessDbFilePath(string s)
		{
			try
			{
				// Returns false for a null path and for any path that Path rejects, because the
				// exception is caught.
				return s.EndsWith(".mdb", StringComparison.InvariantCultureIgnoreCase) && s.StartsWith(Path.GetDirectoryName(s) ?? string.Empty) && s.EndsWith(Path.GetFileName(s));
			}
			catch
			{
				return false;
			}
		}
	}
}
