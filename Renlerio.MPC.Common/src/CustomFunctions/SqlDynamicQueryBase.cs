/*
 * Base for custom functions that run a SQL query against a saved connection and cache the result.
 * EvaluateState parses the raw argument array once: it resolves the connection, builds the SQL
 * text, derives a cache key and records where the SQL parameters sit. EvaluateImpl returns early
 * for a disabled connection, a cache hit or an empty connection string. Otherwise it executes the
 * command, passes the reader to a subclass callback that builds the cache item, and stores that
 * item. Callers get back the resolved key and a flag saying whether data is available.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.CustomFunctions
{
	internal abstract class SqlDynamicQueryBase : DynamicQueryBase
	{
		protected SqlDynamicQueryBase(ICustomFunctionCache cache)
			: base(cache)
		{
		}

		/// <summary>
		/// Argument layout: 0 is the row, 1 the query name, 2 the connection id as GUID text, 3 the
		/// SQL text or a formula name, 4 a count n, 5 to 4+n the substitution values, then the SQL
		/// parameter values, and, when enabled, the default and error values as the last two.
		/// </summary>
		protected class EvaluateState
		{
			public readonly bool IsDisabled;
			public readonly string EnvName;
			public readonly SavedConnection Connection;
			public readonly int Row;
			public readonly string QueryName;
			public readonly object[] Args;
			public readonly string Sql;
			public readonly string MetadataXml;
			public readonly int FirstParamPos;
			public readonly int NumParams;
			public readonly string CacheKey;
			public readonly string Result;
			public readonly bool HasDefaultAndErrorValueParams;
			public readonly object DefaultValue;
			public readonly object ErrorValue;

			public EvaluateState(
				SqlDynamicQueryBase fn,
				object[] args,
				bool hasDefaultAndErrorValueParams)
			{
				var row = Convert.ToInt32(args[0]);
				var queryName = (string)args[1];
				var connectionId = new Guid((string)args[2]);
				var envName = ExpSettings.Site.EnvironmentName;

				SavedConnection connection;
				// An unknown or disabled connection stops here with only IsDisabled, QueryName and
				// an empty Result set, and EvaluateImpl then returns at once.
				if (!((ICustomFunctionInternals)fn).TryGetConnection(connectionId, out connection) || connection.IsDisabled)
				{
					IsDisabled = true;
					QueryName = queryName;
					Result = string.Empty;
					return;
				}

				var numSubstParams = Convert.ToInt32(args[4]);
				object defaultValue, errorValue;

				if (hasDefaultAndErrorValueParams)
				{
					defaultValue = args[args.Length - 2];
					errorValue = args[args.Length - 1];
				}
				else
				{
					defaultValue = string.Empty;
					errorValue = string.Empty;
				}

				var firstSqlParamPos = 5 + numSubstParams;
				// Example: with 11 arguments, n = 2 and default/error enabled, SQL parameters
				// start at 7 and number (11 - 2) - 7 = 2, leaving the default at 9 and the error
				// value at 10.
				var numSqlParams = (args.Length - (hasDefaultAndErrorValueParams ? 2 : 0)) - firstSqlParamPos;
				var sqlParam = (string)args[3];
				var sql = getSql(fn, sqlParam, numSubstParams, 5, args, connection);

				// The key holds the function name, query name and environment, then the SQL
				// parameter values before the substitution values, with nulls appended as empty
				// strings.
				var cacheKey = generateCacheKey(
					fn,
					queryName,
					envName,
					(key) =>
					{
						for (int i = firstSqlParamPos; i < firstSqlParamPos + numSqlParams; i++)
						{
							var value = args[i] == null ? string.Empty : args[i];
							key.Append(value);
						}

						for (int i = 5; i < numSubstParams + 5; i++)
						{
							var value = args[i] == null ? string.Empty : args[i];
							key.Append(value);
						}
					})
					.Key;

				// Result is the key after mapping by GetActualCacheKey, and it is what callers
				// receive.
				var result = fn.GetActualCacheKey(cacheKey);

				Connection = connection;
				EnvName = envName;
				Row = row;
				QueryName = queryName;
				Args = args;
				Sql = sql;
				MetadataXml = getMetadataXml(fn, sqlParam);
				FirstParamPos = firstSqlParamPos;
				NumParams = numSqlParams;
				CacheKey = cacheKey;
				HasDefaultAndErrorValueParams = hasDefaultAndErrorValueParams;
				DefaultValue = defaultValue;
				ErrorValue = errorValue;
				Result = result;
			}

			private QueryCacheKey generateCacheKey(
				SqlDynamicQueryBase fn,
				string queryName,
				string envName,
				Action<QueryCacheKey> fnEnumParams)
			{
				var key = new QueryCacheKey(2441);

				key.Append(fn.Name);
				key.Append(queryName);
				key.Append(envName);
				fnEnumParams(key);

				return key;
			}

			private string getSql(
				SqlDynamicQueryBase fn,
				string sqlParam,
				int numSubstParams,
				int firstSubstParamPos,
				object[] args,
				SavedConnection savedConnection)
			{
				string sql;
				// Names that start with RuntimeListFormula_ or QueryFormula_ are looked up as
				// stored queries; anything else is taken as the SQL itself.
				if (
					sqlParam.StartsWith("RuntimeListFormula_", StringComparison.Ordinal) ||
					sqlParam.StartsWith("QueryFormula_", StringComparison.Ordinal))
				{
					sql = ((ICustomFunctionInternals)fn).GetDynamicQuery(sqlParam);
				}
				else
				{
					sql = sqlParam;
				}

				// Substitution values are spliced in with string.Format; a format error is logged
				// and leaves the SQL null.
				if (numSubstParams > 0)
				{
					var values = new object[numSubstParams];
					for (int i = firstSubstParamPos, j = 0; i < numSubstParams + firstSubstParamPos; i++, j++)
						values[j] = args[i];

					try
					{
						sql = string.Format(sql, values);
					}
					catch (Exception ex)
					{
						sql = null;
						CustomFunctionHelper.TryLogError(fn, ex);
					}
				}

				// OLE DB binds parameters by position, so named markers become "?". The pattern
				// matches @ with one digit, or @1/@2 with an optional second digit, when no word
				// character touches it: @0 and @15 are replaced, @30 is not.
				if (!string.IsNullOrWhiteSpace(sql) && (savedConnection.ConnectionType == SavedConnectionType.OleDb))
				{
					sql = _regexSqlParam.Replace(sql, m => "?");
				}

				return (sql);
			}

			private string getMetadataXml(
				ICustomFunctionInternals fn,
				string sqlParam)
			{
				// Only stored queries have metadata; inline SQL returns null.
				if (
					!sqlParam.StartsWith("RuntimeListFormula_", StringComparison.Ordinal) &&
					!sqlParam.StartsWith("QueryFormula_", StringComparison.Ordinal))
				{
					return (null);
				}

				return (fn.GetDynamicQueryMetadata(sqlParam));
			}

			private static readonly Regex _regexSqlParam = new Regex(@"(?<!\w)(@\d|@[1-2]\d?)(?!\w)", RegexOptions.ExplicitCapture);
		}

		/// <summary>
		/// fnGetObjectForCache builds the cache item from the open reader, and
		/// fnGetErrorObjectForCache wraps the error value when a failure is to be cached; cache is
		/// passed as given to the base cache helpers.
		/// </summary>
		protected (string Value, bool DataAvailable) EvaluateImpl(
			EvaluateState state,
			Func<IDataReader, EvaluateState, IDynamicQueryCacheItem> fnGetObjectForCache,
			Func<object, IDynamicQueryCacheItem> fnGetErrorObjectForCache,
			ICustomFunctionCache cache = null)
		{
			if (state.IsDisabled)
			{
				return (state.Result, false);
			}

			// A cached key reports data as available without touching the database.
			if (CacheContains(this, state.CacheKey, cache))
			{
				CustomFunctionHelper.TryLogMessage(
					this,
					() => "Cache hit\r\nQuery: " + state.QueryName + "\r\nCache Key: " + state.CacheKey);
				return (state.Result, true);
			}

			// The connection string is looked up by environment name.
			if (string.IsNullOrEmpty(state.Connection[state.EnvName]))
			{
				CustomFunctionHelper.TryLogError(this, () => "Unable to connect to database with connection ID of '" + state.Connection.ConnectionId + "'; NULL or EMPTY connection string.");
				return (state.Result, false);
			}

			RevertImpersonator revert = null;
			IDbConnection conn = null;
			IDbCommand cmd = null;
			IDataReader reader = null;
			
			var timer = CustomFunctionHelper.GetTimer(this);
			// Impersonation is reverted for the query when the connection asks for it, and the
			// reverter is disposed in finally.
			if (state.Connection.RevertIdentity) revert = new RevertImpersonator();
			try
			{
				conn = ConnectionUtil.DbAcquireConnection(state.Connection, state.EnvName);

				cmd = conn.CreateCommand();
				cmd.CommandText = state.Sql;
				cmd.CommandType = CommandType.Text;
				cmd.CommandTimeout = 30;

				// Parameters are named @0, @1 and so on in argument order; null becomes DBNull and
				// sheet errors are passed as their text.
				for (int i = state.FirstParamPos; i < state.FirstParamPos + state.NumParams; i++)
				{
					var p = cmd.CreateParameter();
					p.ParameterName = "@" + (i - state.FirstParamPos).ToString();
					
					var value = (state.Args[i] ?? DBNull.Value);
					if (value is PropSheetCalcError)
						value = value.ToString();
					p.Value = value;

					cmd.Parameters.Add(p);
				}

				// CloseConnection ties the connection to the reader's lifetime; the connection is
				// still disposed explicitly in finally.
				reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
				var cacheObj = fnGetObjectForCache(reader, state);
				SaveToCache(this, state.CacheKey, cacheObj, cache);
				return (state.Result, true);
			}
			catch (Exception ex)
			{
				CustomFunctionHelper.TryLogError(this, ex);

				if (state.HasDefaultAndErrorValueParams)
				{
					// With default/error arguments, a failure caches the error value and reports
					// data as available, so later calls hit the cache; without them, the result is
					// prefixed with "ERROR: " and nothing is cached.
					SaveToCache(this, state.CacheKey, fnGetErrorObjectForCache(state.ErrorValue), cache);
					return (state.Result, true);
				}

				return ("ERROR: " + state.Result, false);
			}
			finally
			{
				if (revert != null) revert.Dispose();
				if (reader != null) reader.Dispose();
				if (cmd != null) cmd.Dispose();
				if (conn != null) conn.Dispose();
				timer.Dispose();
			}
		}	
	}
}
