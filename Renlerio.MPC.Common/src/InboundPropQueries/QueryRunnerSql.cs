/*
 * Runs an inbound property query as SQL text against the query's saved connection. One connection
 * field is kept across calls and acquired again whenever it is closed. Impersonation is reverted
 * for the call when the connection asks for it. Each mapped input is bound as a parameter resolved
 * from the property dictionary, and the mapped columns of the first row are written back into that
 * dictionary. The connection is closed after every call and disposed in CloseCachedConnections.
 */
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Settings = Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.InboundPropQueries
{
	/// <summary>
	/// Contains the base functionality to run an Inbound Property Query
	/// </summary>
	internal sealed class QueryRunnerSql : QueryRunnerBase
	{
		/// <summary>
		/// Shared by every RunQuery call on this runner; it stays null until the first call
		/// acquires it.
		/// </summary>
		private IDbConnection _cn = null;


		public QueryRunnerSql(UserState userState)
			: base(userState)
		{
		}


		/// <summary>
		/// Closes the connection if it is open, then disposes it; the field still references the
		/// disposed object afterwards.
		/// </summary>
		public override void CloseCachedConnections()
		{
			if (_cn != null && _cn.State == ConnectionState.Open)
				_cn.Close();
			if (_cn != null)
				_cn.Dispose();
		}


		public override void RunQuery(InboundPropertyQuery query, CaseInsensitiveDictionary<string> modelInboundProps)
		{
			if (query.Mappings.ColumnMappings.All(x => x.Target == null))
			{
				Log.WriteDiagIf(DiagnosticVerbosity.Maximum, () => string.Concat("Skipping execution of Model Inbound Property Query (", query.QueryId, "); no column mapping present."));
				return;
			}

			RevertImpersonator impersonator = null;
			// The impersonator exists only when the connection sets RevertIdentity, and the
			// finally block disposes it.
			if (query.Connection.RevertIdentity)
				impersonator = new RevertImpersonator();

			try
			{
				var queryText = ReplaceTokenParameters(query, modelInboundProps);
				// Because the finally block closes the connection after every call, later calls
				// find it Closed and acquire a new one.
				if (this._cn == null || this._cn.State == ConnectionState.Closed)
					this._cn = Core.Mpc.DataAccess.Utility.ConnectionUtil.DbAcquireConnection(query.Connection, Settings.ExpSettings.Site.EnvironmentName);

				using (var cmd = this._cn.CreateCommand())
				{
					cmd.CommandType = CommandType.Text;
					cmd.CommandTimeout = 30;
					cmd.CommandText = queryText;

					if (query.Mappings.HasInputs)
					{
						foreach (var varInput in query.Mappings.SqlParamInputs)
						{
							var param = cmd.CreateParameter();
							param.ParameterName = varInput.Id;
							// Inputs that don't resolve, meaning non-property tokens or failed
							// lookups, are bound as DBNull so the named parameter still exists.
							param.Value = resolveParameter(varInput.Source) ?? (object)DBNull.Value;
							cmd.Parameters.Add(param);
						}
					}

					if (Settings.ExpSettings.Diagnostics.IsLevelOne())
						Log.WriteDiag(() => string.Concat("Model Inbound Property Query (SQL)\r\n==================================================\r\nQuery ID:   ", query.QueryId, string.Format("\r\nConnection: {0} ({1})", query.Connection.ConnectionName, query.Connection.ConnectionId), "\r\n\r\n", queryText));

					try
					{
						// CloseConnection closes the connection when the reader is disposed.
						// Errors from executing or reading are logged here, but errors from
						// acquiring the connection or building the command propagate to the
						// caller.
						using (var dr = cmd.ExecuteReaderWithRetry(CommandBehavior.CloseConnection))
						{
							// Only the first row is read; an empty result leaves the dictionary
							// values unchanged.
							if (dr.Read())
							{
								foreach (var map in query.Mappings.ColumnMappings.Where(m => m.Target != null))
								{
									string colName = map.Name;
									string propId = map.Target.GetFormulaText();

									object valObj = dr[colName];
									modelInboundProps[propId] = DBNull.Value == valObj || valObj == null ? null : valObj.ToString();
								}
							}
						}
					}
					catch (Exception ex)
					{
						Log.WriteException(ex, "An error occurred performing the Inbound Property query; unable to retrieve data.\r\n\r\n" + (cmd?.CommandText ?? "NULL"));
					}
				}
			}
			finally
			{
				if (this._cn != null && this._cn.State != ConnectionState.Closed)
					this._cn.Close();
				impersonator?.Dispose();
			}

			// Captures the query and the dictionary; it returns a value only for Property tokens
			// that TryResolveProperty resolves, and null otherwise.
			string resolveParameter(Renlerio.MPC.Common.Utility.FormulaTokenBase token)
			{
				if (token.Type == Renlerio.MPC.Common.Utility.FormulaTokenType.Property && TryResolveProperty(query.Model, token.GetFormulaText(), modelInboundProps, out string value))
					return value;
				return null;
			}
		}
	}
}
