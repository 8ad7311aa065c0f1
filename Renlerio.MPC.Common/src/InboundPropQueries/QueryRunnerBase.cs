/*
 * Defines an inbound property query and a base runner that prepares its text before a subclass
 * executes it. InboundPropertyQuery bundles the model, connection, query text and column mappings
 * parsed from a string. QueryRunnerBase replaces property tokens in the query with values from the
 * supplied inbound properties or, for the MPC category, with values read for the model through the
 * user state. It then passes the text to TokenizedQuery for any remaining tokens. Subclasses
 * supply the execution and the closing of cached connections.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.StateManagement;
using DynamicQueryType = Renlerio.MPC.Common.Picker.DynamicQueryType;
using Renlerio.MPC.Common.Utility;
using Renlerio.RegexLib.Common.Query;
using Renlerio.RegexLib.WebConfig;
using Renlerio.MPC.Common.DataAccess.Impl;

namespace Renlerio.MPC.Common.InboundPropQueries
{
    public class InboundPropertyQuery
    {
        public InboundPropertyQuery(ModelIdentifier model, string queryId, DynamicQueryType queryType, global::Renlerio.Core.Mpc.DataAccess.SavedConnection connection, string query, string columnInfo)
        {
            Model = model;
            QueryId = queryId;
            QueryType = queryType;
            Connection = connection;
            Query = query;
            // The column info string is parsed once, here, so later readers share one mappings
            // object.
            Mappings = QueryMappingInfo.QueryMappings.FromString(columnInfo);
        }
        public ModelIdentifier Model { get; }
        public string QueryId { get; }
        public DynamicQueryType QueryType { get; }
        public global::Renlerio.Core.Mpc.DataAccess.SavedConnection Connection { get; }
        public string Query { get; }
        public QueryMappingInfo.QueryMappings Mappings { get; }
    }

    public abstract class QueryRunnerBase
    {
        /// <summary>
        /// Passed to PropertyUtil.GetValue whenever an MPC property has to be looked up.
        /// </summary>
        private readonly UserState _state;

        public abstract void RunQuery(InboundPropertyQuery query, CaseInsensitiveDictionary<string> props);
        public abstract void CloseCachedConnections();

        protected QueryRunnerBase(UserState userState) => _state = userState;

        protected string ReplaceTokenParameters(InboundPropertyQuery query, CaseInsensitiveDictionary<string> modelInboundProps)
        {
            var parameterizedQuery = query.Query;

            var propTokenRegex = new RegToken_Property();
            var regExMatches = propTokenRegex.Matches(parameterizedQuery);

            if (regExMatches.Count > 0)
            {
                // Each match is handled in turn. string.Replace swaps every occurrence of the
                // token text, so a token that repeats is fully filled at its first match.
                foreach (Match match in regExMatches)
                {
                    var fullPropId = match.Groups["FULLPROPID"].Value;
                    var catId = match.Groups["CATID"].Value;
                    var propId = match.Groups["PROPID"].Value;
                    var reverseFill = string.Empty;

                    // The dictionary key is the property id wrapped in brackets. The model lookup
                    // runs only when that key is absent. If neither source resolves, the token is
                    // left in the query unchanged.
                    if (modelInboundProps.TryGetValue("[" + fullPropId + "]", out reverseFill) || tryResolveProperty(query.Model, catId, propId, out reverseFill))
                    {
                        // Escaping follows the query type: CRM fetch queries get XML escaping, and
                        // the others get single quotes doubled, so O'Brien becomes O''Brien.
                        parameterizedQuery = parameterizedQuery.Replace(match.Value, query.QueryType == DynamicQueryType.CrmFetchQuery ? System.Security.SecurityElement.Escape(reverseFill) : reverseFill?.Replace("'", "''"));
                    }
                }
            }
            // This runs after property substitution, so the token processor sees the already
            // filled text.
            var queryProcessor = new TokenizedQuery(query.Model);
            parameterizedQuery = queryProcessor.ReplaceQueryTokens(parameterizedQuery);
            return parameterizedQuery;
        }

        /// <summary>
        /// Unlike ReplaceTokenParameters, this looks up fullPropId exactly as given, without adding
        /// brackets. It parses the id with RegProperty only on a miss, and if that does not match
        /// it returns false with a null result.
        /// </summary>
        protected bool TryResolveProperty(ModelIdentifier model, string fullPropId, CaseInsensitiveDictionary<string> modelInboundProps, out string result)
        {
            var resolved = modelInboundProps.TryGetValue(fullPropId, out result);

            if (!resolved)
            {
                var propRegex = new RegProperty();
                var match = propRegex.Match(fullPropId);

                if (match.Success)
                {
                    resolved = tryResolveProperty(model, match.Groups["CATID"].Value, match.Groups["PROPID"].Value, out result);
                }
                else
                {
                    result = null;
                }
            }
            return resolved;
        }

        private bool tryResolveProperty(ModelIdentifier model, string catId, string propId, out string result)
        {
            // Only the MPC category can be resolved. Any other category is logged and reported as
            // unresolved.
            if (!catId.IsEqualTo("MPC"))
            {
                Log.WriteError("Unexpected property reference in Inbound Property Query: [" + catId + "." + propId + "]");
                result = null;
                return false;
            }
            try
            {
                result = PropertyUtil.GetValue(model, propId, _state);
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Unexpected property reference in Inbound Property Query: [" + catId + "." + propId + "]");
                result = null;
                return false;
            }
        }
    }
}
