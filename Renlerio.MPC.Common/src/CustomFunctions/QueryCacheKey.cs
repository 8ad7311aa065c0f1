/*
 * Builds a cache key from a sequence of values by folding their hash codes with a prime
 * multiplier, starting from 271. When diagnostics run at level one with cache-value tracing, Key
 * returns the values themselves joined by '|' instead of the hash.
 */
using System.Collections.Generic;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
    public sealed class QueryCacheKey
    {
        private const int SEED = 271;
        private readonly int _prime;
        private readonly bool _collectValues;
        private readonly DelimitedString _values = new DelimitedString(NullEmptyTreatment.IsEmpty, "|");
        private int _key = SEED;
        public QueryCacheKey(int prime)
        {
            _prime = prime;
            var diagnosticsSettings = ExpSettings.Diagnostics;
            _collectValues = diagnosticsSettings.IsLevelOne() && diagnosticsSettings.Web.FunctionTraceLevel.HasFlag(FunctionTraceLevel.CacheValues);
        }
        public QueryCacheKey(int prime, params object[] values) : this(prime)
        {
            AppendRange(values);
        }

        public string Key => _collectValues ? _values.ToString() : _key.ToString();

        public void Append(object value)
        {
            // Each value folds in as key * prime + hash, so order matters; with prime 31, the key
            // after one value is 271 * 31 plus its hash. A null value hashes like an empty string.
            _key = _key * _prime + (value ?? string.Empty).GetHashCode();
            concatValue(value?.ToString() ?? string.Empty);
        }

        public void AppendRange(IEnumerable<object> values)
        {
            // A null sequence still appends one empty value, so it still changes the key.
            if (values == null) Append(null);
            else
            {
                foreach (var value in values)
                {
                    Append(value);
                }
            }
        }

        private void concatValue(string value)
        {
            _values.AppendIfTrue(_collectValues, value);
        }

        public string Values => _values.Length > 0 ? _values.ToString() : null;
    }
}
