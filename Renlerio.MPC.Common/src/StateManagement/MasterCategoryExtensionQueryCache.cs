/*
 * Caches category extension query results as DataTables, keyed by delimited strings built from
 * model, query and option values. Per-instance caching serves runtime lookups: StoreQueryResults
 * fetches rows for many options in one query and splits them per option, and GetQueryResults
 * returns a stored table or runs the per-option query. A lazily created static instance serves
 * compile-time lookups keyed by series, which ReinitCompileTimeCache discards. All paths fill the
 * same dictionary under a per-instance lock, using double-checked reads. A failed query is logged
 * and yields null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Utility;
using Microsoft.Data.SqlClient;

namespace Renlerio.MPC.Common.StateManagement
{
    public sealed class MasterCategoryExtensionQueryCache
    {
        /// <summary>
        ///     This class stores category extension query responses at runtime per user.
        /// </summary>
        public void StoreQueryResults(PriceListModelIdentifier model, MasterCategoryExtensionQuery query, IEnumerable<UserOption> opts)
        {
            // Materializes the sequence once so it can be enumerated several times below; a null
            // input stays null and makes the method do nothing.
            opts = opts as IList<UserOption> ?? opts?.ToList();

            using (DataCommand prepCommand = query.PrepareForDefaults(model))
            {
                // Batching happens only when the default command filters on OptionId and at least
                // one option is given; otherwise nothing is stored.
                if (prepCommand.CommandText.Contains("OptionId", true) && opts != null && opts.Any())
                {
                    // One parameter per option, named by position: options A and B give
                    // @OptionIdFilter0 = 'A' and @OptionIdFilter1 = 'B'. A null Id is sent as an
                    // empty string.
                    var optionParameters = opts.Select((opt, index) => new SqlParameter("@OptionIdFilter" + index, opt.Id ?? string.Empty)).ToList();

                    // Appends to an existing WHERE clause or starts one. With two options this
                    // adds "OptionId in (@OptionIdFilter0,@OptionIdFilter1)".
                    prepCommand.CommandText += (prepCommand.CommandText.Contains(" WHERE ", true) ? " AND " : " WHERE ") +
                                               "OptionId in (" + string.Join(",", optionParameters.Select(param => param.ParameterName)) + ")";

                    foreach (var param in optionParameters)
                        prepCommand.Parameters.Add(param);

                    // A single round trip fetches the rows for every option. A null result from a
                    // failed query leaves the cache unchanged.
                    DataTable masterTable = this.retrieveTable(model, query, prepCommand);
                    
                    if (masterTable != null)
                    {
                        foreach (var optionId in opts.Select(option => option?.Id))
                        {
                            using (DataCommand cm = query.PrepareForDefaults(model, optionId))
                            {
                                // The key comes from the per-option command, not the batched one,
                                // so it matches the key GetQueryResults builds for the same
                                // option.
                                var cacheKey = buildCacheKey(model, query, optionId, cm);

                                if (!_results.TryGetValue(cacheKey, out var results))
                                {
                                    lock (_syncObj)
                                    {
                                        if (!_results.TryGetValue(cacheKey, out results))
                                        {
                                            var dataView = masterTable.DefaultView;
                                            // Single quotes are doubled for the RowFilter literal,
                                            // so O'Neil becomes 'O''Neil'; a null option id
                                            // filters on ''. The shared DefaultView is changed
                                            // here, which is only done while holding the lock.
                                            dataView.RowFilter = "OptionId = '" + optionId?.Replace("'", "''") + "'";
                                            results = dataView.ToTable();

                                            _results.Add(cacheKey, results);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a table stored by StoreQueryResults, or runs the per-option query and stores its
        /// result. A null from a failed query is stored too, so later calls with the same key
        /// return null without querying again.
        /// </summary>
        public DataTable GetQueryResults(PriceListModelIdentifier model, MasterCategoryExtensionQuery query, string optionId)
        {
            using (var cm = query.PrepareForDefaults(model, optionId))
            {
                var cacheKey = buildCacheKey(model, query, optionId, cm);

                if (!this._results.TryGetValue(cacheKey, out var results))
                {
                    lock (this._syncObj)
                    {
                        if (!this._results.TryGetValue(cacheKey, out results))
                        {
                            results = this.retrieveTable(model, query, optionId, cm);

                            this._results.Add(cacheKey, results);
                        }
                    }
                }

                return results;
            }
        }

        /// <summary>
        /// Keys are compared without regard to case, so option ids differing only in case share an
        /// entry.
        /// </summary>
        private readonly CaseInsensitiveDictionary<DataTable> _results;

        internal MasterCategoryExtensionQueryCache()
        {
            this._results = new CaseInsensitiveDictionary<DataTable>();
        }

        /// <summary>
        ///     This class stores category extension query responses at compile time so all users can share the results from a
        ///     specific query and its parameters.
        /// </summary>
        internal static DataTable GetCompileTimeQueryResults(ModelIdentifier model, MasterCategoryExtensionQuery query, string optionId)
        {
            var cache = getStaticCache();
            var key = cache.buildCompileTimeCacheKey(model, query, optionId);

            if (!cache._results.TryGetValue(key, out var results))
            {
                lock (cache._syncObj)
                {
                    if (!cache._results.TryGetValue(key, out results))
                    {
                        // Runs the per-option overload with no command, so that overload prepares
                        // and disposes its own command.
                        results = cache.retrieveTable(model, query, optionId);
                        cache._results.Add(key, results);
                    }
                }
            }

            return results;
        }

        private static MasterCategoryExtensionQueryCache _staticCache = null;

        private readonly object _syncObj = new object();

        /// <summary>
        /// Creates the shared instance on first use and reuses it until ReinitCompileTimeCache
        /// clears the field.
        /// </summary>
        private static MasterCategoryExtensionQueryCache getStaticCache() => _staticCache ?? (_staticCache = new MasterCategoryExtensionQueryCache());

        /// <summary>
        /// Drops the shared instance with all its results; the next compile-time lookup starts with
        /// an empty cache.
        /// </summary>
        public static void ReinitCompileTimeCache()
        {
            _staticCache = null;
        }

        /// <summary>
        /// Runs either a supplied command, whose disposal stays with the caller, or a default
        /// command without option that it creates and disposes itself. Any exception is logged and
        /// turned into null.
        /// </summary>
        private DataTable retrieveTable(ModelIdentifier model, MasterCategoryExtensionQuery query, DataCommand cm = null)
        {
            DataTable results;

            try
            {
                if (cm == null)
                    using (cm = query.PrepareForDefaults(model))
                        results = Data.GetDataTable(cm);
                else results = Data.GetDataTable(cm);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"An error occurred retrieving the category extension query results for Series/Model '{model.SeriesId}/{model.ModelId}', Category '{query.CatId}'.");
                results = null;
            }

            return results;
        }

        /// <summary>
        /// Same as the overload above, but a command it prepares itself is filtered by the given
        /// option id.
        /// </summary>
        private DataTable retrieveTable(ModelIdentifier model, MasterCategoryExtensionQuery query, string optionId, DataCommand cm = null)
        {
            DataTable results;

            try
            {
                if (cm == null)
                    using (cm = query.PrepareForDefaults(model, optionId))
                        results = Data.GetDataTable(cm);
                else results = Data.GetDataTable(cm);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"An error occurred retrieving the category extension query results for Series/Model '{model.SeriesId}/{model.ModelId}', Category '{query.CatId}', Option '{optionId}'.");
                results = null;
            }

            return results;
        }

        private string buildCompileTimeCacheKey(SeriesIdentifier series, MasterCategoryExtensionQuery query, string optionId)
        {
            // KeepNullEmpty keeps a null or empty part in its position, so a missing option id
            // still yields a distinct key.
            var key = new DelimitedString(NullEmptyTreatment.KeepNullEmpty);

            //compile-time caching always pertains to a series
            key.Append(series.SeriesId);
            key.Append(query.CatId);
            key.Append(query.QueryId);
            key.Append(optionId);

            return key.ToString();
        }

        /// <summary>
        /// The runtime key adds the model and every command parameter name and value, so queries
        /// that differ only in parameter values are cached apart.
        /// </summary>
        private string buildCacheKey(PriceListModelIdentifier model, MasterCategoryExtensionQuery query, string optionId, DataCommand cm)
        {
            var key = new DelimitedString(NullEmptyTreatment.KeepNullEmpty);

            key.Append(model.SeriesId);
            key.Append(model.ModelId);
            key.Append(query.CatId);
            key.Append(query.QueryId);
            key.Append(optionId);

            //pull all values of supplied parameters
            if (query.ColumnInfo.HasSubstitutionInputs)
                key.Append(cm.CommandText);

            foreach (SqlParameter param in cm.Parameters)
            {
                key.Append(param.ParameterName);
                // A null parameter value is written as "NULL" so it still takes its own slot in
                // the key.
                key.Append(param.Value?.ToString() ?? "NULL");
            }

            return key.ToString();
        }
    }
}
