using Renlerio.Common;
using Renlerio.Common.Configurator;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.StateManagement;
using DynamicQueryType = Renlerio.MPC.Common.Picker.DynamicQueryType;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Settings = Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.InboundPropQueries
{
	/// <summary>
	/// Helper class that orchestrates all of the Inbound Property Queries.  This is the class which kicks off the
	/// query execution workflow.
	/// </summary>
	internal sealed class QueryOrchestrator
	{
		/// <summary>
		/// Loads the enabled inbound property queries for a model and runs them in order, each one
		/// writing into a shared property dictionary.
		/// </summary>
		private readonly UserState _state;
		private readonly ModelIdentifier _model;
		private readonly List<InboundPropertyQuery> _queries;


		public QueryOrchestrator(ModelIdentifier model, UserState userState)
		{
			// Load the queries.

			var queries = new List<InboundPropertyQuery>();
			try
			{
				using (var sqlCommand = new DataCommand(@"
SELECT  QueryID, QueryType, ConnectionID, Query, ModelID, ColumnInfo
FROM    dbo.CT_InboundPropQueryMaster
WHERE   PublishSetID = @publishSetID
    AND IsEnabled = 1
    AND ConnectionID IS NOT NULL
    AND ( Environments IS NULL OR Environments = '' OR ('|' + Environments + '|') LIKE ('%|' + @environmentName + '|%') )
ORDER BY SeqNo, QueryID
"))
				{
					sqlCommand.AddParameter("@publishSetID", model.PublishSetId);
					sqlCommand.AddParameter("@environmentName", Settings.ExpSettings.Site.EnvironmentName);

					using (var sdr = Data.GetDataReader(sqlCommand))
					{
						var savedConnCache = MasterCache.GetSavedConnectionCache(model);

						while (sdr.Read())
						{
							var queryId = sdr.GetString(0);
							var queryType = (DynamicQueryType)sdr.GetInt32(1);
							var savedConnId = MiscUtil.DrGetString(sdr, 2).GetGuid(Guid.Empty);
							var queryText = sdr.IsDBNull(3) ? null : sdr.GetString(3);
							var seriesModels = sdr.IsDBNull(4) ? null : sdr.GetString(4);
							var columnInfo = sdr.IsDBNull(5) ? null : sdr.GetString(5);

							var smc = new SeriesModelConstraints(seriesModels);
							var conn = savedConnCache.GetConnection(savedConnId);

							// Queries with a missing or disabled connection, empty text, or a
							// series/model constraint that excludes this model are dropped.
							if (!conn.IsEmpty() && !conn.IsDisabled && !string.IsNullOrWhiteSpace(queryText) && smc.IsAllowed(model.SeriesId, model.ModelId))
							{
								var query = new InboundPropertyQuery(model, queryId, queryType, conn, queryText, columnInfo);
								queries.Add(query);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// If loading fails, the queries already read are kept, and Execute runs only
				// those.
				Log.WriteException(ex, "An error occurred loading Model Inbound Properties");
			}

			// Initialize members
			this._model = model;
			this._queries = queries;
			this._state = userState;
		}


		/// <summary>
		/// Returns the number of queries that will be orchestrated for execution.
		/// </summary>
		public int QueryCount => this._queries.Count;


		/// <summary>
		/// Orchestrates the Model Inbound Property Queries and sets their column results into a collection of property variable -> resolved value.
		/// </summary>
		/// <returns>A dictionary of model Inbound Property Queries, keys contain the property variable (ie: "[MPC.prop_name]") and values contain
		/// the resolved value from the database.</returns>
		public CaseInsensitiveDictionary<string> Execute()
		{
			// NOTE: Since our dictionary is case-INSENSITIVE, we can always merge with modelProps[propVar] since our dictionary of props does not
			// have duplicate keys with different cases.
			//
			var runners = new Dictionary<Guid, QueryRunnerBase>();
			// Defaults are seeded first, so a query that finds no row leaves the default value in
			// place.
			var modelInboundProps = this.getModelInboundProperties();
			try
			{
				foreach (var query in this._queries.Where(q => q.Mappings.HasColumnMappings))
				{
					// Runners are keyed by connection id. The first query on a connection decides
					// the runner type for every later query on it.
					var hasRunner = runners.TryGetValue(query.Connection.ConnectionId, out var runner);

					try
					{
						if (!hasRunner)
						{
							switch (query.QueryType)
							{
								// None creates no runner, so the query is skipped.
								case DynamicQueryType.None:
									break;
								case DynamicQueryType.SqlStatement:
									runner = new QueryRunnerSql(this._state);
									break;
								case DynamicQueryType.CrmWebService:
									runner = new QueryRunnerFetch(this._state);
									break;
								default:
									Log.Write($"Unexpected inbound property query type: {query.QueryType}; skipping.");
									break;
							}

							if (runner != null)
								runners.Add(query.Connection.ConnectionId, runner);
						}

						runner?.RunQuery(query, modelInboundProps);
					}
					catch
					{
					}
				}
			}
			finally
			{
				// close connections
				foreach (var kvp in runners.ToArray())
				{
					runners.Remove(kvp.Key);
					kvp.Value.CloseCachedConnections();
				}
			}
			// end; foreach queries

			// Return only the values that we found.
			var entries = new CaseInsensitiveDictionary<string>();
			foreach (var kvp in modelInboundProps)
			{
				// Keys are "[MPC.name]" variables. Only keys matching the property pattern are
				// returned, keyed by the captured PROPID.
				var reProp = new RegexLib.WebConfig.RegProperty();
				var match = reProp.Match(kvp.Key);
				if (match.Success)
				{
					var propId = match.Groups["PROPID"].Value;
					entries[propId] = kvp.Value;
				}
			}

			return entries;
		}


		private CaseInsensitiveDictionary<string> getModelInboundProperties()
		{
			var entries = new CaseInsensitiveDictionary<string>();

			using (var dc = new DataCommand(@"
SELECT  PropID, DefaultValue
FROM    dbo.CT_ModelInboundProp
WHERE   IsEnabled = 1
    AND PublishSetID = @publishSetID"))
			{
				dc.AddParameter("@publishSetID", this._model.PublishSetId);
				using (var sdr = Data.GetDataReader(dc))
				{
					while (sdr.Read())
					{
						var propVar = string.Format("[MPC.{0}]", sdr.GetString(0));
						var defaultValue = MiscUtil.DrGetString(sdr, 1);
						// Add throws on a duplicate PropID. The dictionary is case-insensitive, so
						// ids that differ only in case also collide.
						entries.Add(propVar, defaultValue);
					}
				}
			}
			return entries;
		}
	}
}
