/*
 * Loads every list and query formula of one publish set from the database once, at construction,
 * and serves later lookups from an in-memory dictionary keyed by formula ID. List formulas ('L')
 * bring column mappings and metadata from their list master row, while query formulas ('Q') carry
 * only query text. Each getter returns null for an unknown formula ID, and nothing reloads after
 * construction.
 */
#nullable enable
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Caches runtime queries for the duration of a services call. Supports columns, mappings, and metadata
	/// for queries and lists.
	/// </summary>
	internal class RuntimeQueryCache
	{
		#region Constructors

		public RuntimeQueryCache(IPublishSetIdentifier publishSetIdentifier)
		{
			_publishSetIdentifier = publishSetIdentifier;
			// The identifier must be assigned before this call, because loading reads it to filter
			// by publish set.
			_queries = loadRuntimeQueries();
		}

		#endregion

		#region Public Methods

		public string GetQuery(string formulaId)
		{
			// The dictionary uses the default string comparer, so formula IDs match
			// case-sensitively.
			return _queries.TryGetValue(formulaId, out var query) ? query.Query : null;
		}

		public string GetQueryMetadata(string formulaId)
		{
			return _queries.TryGetValue(formulaId, out var query) ? query.MetadataXml : null;
		}

		public IReadOnlyList<ListColumnMapping> GetMappings(string formulaId)
		{
			return _queries.TryGetValue(formulaId, out var query) ? query.Mappings : null;
		}

		#endregion
		
		#region Private Methods

		private Dictionary<string, QueryInfo> loadRuntimeQueries()
		{
			var queryFormulasByFormulaId = new Dictionary<string, QueryInfo>();

			// The first branch only returns list formulas that have a CT_ListMaster row whose
			// Source equals the formula ID. The second branch returns query rows with NULL
			// mappings and metadata.
			var query = "SELECT f.FormulaID, f.RuntimeQueryText, lm.ColumnMappings, lm.Metadata " +
						"FROM CT_Formula f " +
						"INNER JOIN CT_ListMaster lm ON f.PublishSetID = lm.PublishSetID AND lm.Source = f.FormulaID " +
						"WHERE f.PublishSetID = @publishSetID " +
						"AND f.RuntimeType = N'L' " +
						"UNION ALL " +
						"SELECT f.FormulaID, f.RuntimeQueryText, NULL, NULL FROM CT_Formula f " +
						"WHERE f.PublishSetID = @publishSetID " +
						"AND f.RuntimeType = N'Q'";

			try
			{
				using (var command = new DataCommand(query, CommandType.Text))
				{
					command.AddParameter("@publishSetID", DataType.Int).Value = _publishSetIdentifier.PublishSetId;

					using (var queries = Data.GetDataReader(command))
					{
						while (queries.Read())
						{
							var formulaId = queries.GetString(0);
							var runtimeQuery = queries.IsDBNull(1) ? null : queries.GetString(1);
							var columnMappingsData = queries.IsDBNull(2) ? null : queries.GetString(2);
							var metadataXml = queries.IsDBNull(3) ? null : queries.GetString(3);

							// Don't treat null as an error. The consumer may get a NullReferenceException later if this is null.
							if (string.IsNullOrWhiteSpace(runtimeQuery))
									runtimeQuery = string.Empty;

							// Mappings are parsed for both branches, including query rows whose
							// mapping column is null.
							var mappings = ListColumnMappings.FromStringForRuntime(columnMappingsData).ToList();

							// Add throws if a formula ID repeats, for example two list master rows
							// with the same Source. The catch below then ends the load.
							queryFormulasByFormulaId.Add(formulaId, new QueryInfo(runtimeQuery, mappings, metadataXml));
						}
					}
				}
			}
			catch (Exception exception)
			{
				// The exception is logged and not rethrown, so the cache keeps only the rows added
				// before the failure, possibly none.
				Log.WriteException(exception, $"Unable to retrieve runtime lists and queries.");
			}

			return queryFormulasByFormulaId;
		}

		#endregion

		#region QueryInfo
		
		private class QueryInfo
		{
			#region Properties

			public string Query { get; }

			public IReadOnlyList<ListColumnMapping> Mappings { get; }

			public string MetadataXml { get; }

			#endregion

			#region Constructors

			public QueryInfo(string query, List<ListColumnMapping> mappings, string metadataXml)
			{
				Query = query;
				Mappings = mappings;
				MetadataXml = metadataXml;
			}

			#endregion
		}

		#endregion

		#region Fields

		private readonly IPublishSetIdentifier _publishSetIdentifier;
		private readonly Dictionary<string, QueryInfo> _queries;

		#endregion
	}
}
