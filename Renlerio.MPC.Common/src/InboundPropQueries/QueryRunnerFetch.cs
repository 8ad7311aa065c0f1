/*
 * Runs an inbound property query through the web integrator instead of a database connection. It
 * skips queries with no mapped column and integrators that lack IWebIntegratorQuery. Otherwise it
 * substitutes tokens into the query text, executes it and copies the mapped columns of the first
 * returned row into the shared property dictionary, keyed by each target's formula text. It holds
 * no connection, so closing cached connections does nothing.
 */
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.Query;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Settings = Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.InboundPropQueries
{
	internal sealed class QueryRunnerFetch : QueryRunnerBase
	{
		public QueryRunnerFetch(UserState userState)
			: base(userState)
		{
		}


		public override void CloseCachedConnections()
		{
			// Do nothing.
		}


		/// <summary>
		/// Failures are logged and not rethrown, so a failing query leaves the dictionary entries
		/// as they were before the call.
		/// </summary>
		public override void RunQuery(InboundPropertyQuery query, CaseInsensitiveDictionary<string> modelInboundProps)
		{
			if (query.Mappings.ColumnMappings.All(x => x.Target == null))
			{
				Log.WriteDiagIf(DiagnosticVerbosity.Maximum, () => string.Concat("Skipping execution of Model Inbound Property Query (", query.QueryId, "); no column mapping present."));
				return;
			}

			var _webIntegratorQuery = WebIntegratorProxyFactory.GetIntegrator() as IWebIntegratorQuery;
			if (_webIntegratorQuery == null)
			{
				Log.WriteDiagIf(DiagnosticVerbosity.Maximum, () => string.Concat("Skipping execution of Model Inbound Property Query (", query.QueryId, "); integrator does not implement IWebIntegratorQuery interface."));
				return;
			}

			try
			{
				var fetchXml = ReplaceTokenParameters(query, modelInboundProps);
				if (Settings.ExpSettings.Diagnostics.IsLevelOne())
					Log.WriteDiag(() => string.Concat("Model Inbound Property Query (FetchXML)\r\n==================================================\r\nQuery ID:   ", query.QueryId, string.Format("\r\nConnection: {0} ({1})", query.Connection.ConnectionName, query.Connection.ConnectionId), "\r\n\r\n", fetchXml));

				var response = _webIntegratorQuery.ExecuteQuery(fetchXml);
				// A null response or zero rows leaves existing values in place; only the first row
				// is read and any later rows are ignored.
				if (response != null && response.Data.Rows.Count > 0)
				{
					var dt = response.Data;
					foreach (var map in query.Mappings.ColumnMappings.Where(m => m.Target != null))
					{
						string colName = map.Name;
						string propId = map.Target.GetFormulaText();

						object valObj = dt.Rows[0][colName, DataRowVersion.Current];
						// DBNull and null are stored as null, which replaces any default value the
						// key held.
						modelInboundProps[propId] = DBNull.Value == valObj || valObj == null ? null : valObj.ToString();
					}
				}
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "An error occurred performing the Inbound Property query; unable to retrieve data.\r\n\r\n" + query.Query);
			}
		}
	}
}
