/*
 * Defines SQL query functions that load a single row into a cache item, their volatile-cache and
 * renamed variants, and a base for reading values back out of cached results. QuerySQL supplies
 * two builders to the shared evaluation, one for a scalar default and one for a data reader, and
 * returns the first element of the result. QueryValue reads row 0 of a cached result, using a key
 * taken from its third argument.
 */
using Renlerio.Common.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Data;

namespace Renlerio.MPC.Common.CustomFunctions
{
	internal class QuerySQLVolatile : QuerySQL
	{
		public QuerySQLVolatile(ICustomFunctionCache cache) : base(cache)
		{
		}

		public override string Name => nameof(QuerySQLVolatile);
		/// <summary>
		/// Forces the volatile cache on, whereas QuerySQL reports it only when its settings say so.
		/// </summary>
		public override bool HasVolatileCache => true;
	}

	internal class QuerySQLVolatileIF : QuerySQLIF
	{
		public QuerySQLVolatileIF(ICustomFunctionCache cache) : base(cache)
		{
		}

		public override string Name => nameof(QuerySQLVolatileIF);
		public override bool HasVolatileCache => true;
	}

    /// <summary>
    /// Base for functions that read a value from a cached query result.
    /// </summary>
    public abstract class QueryValue : CustomFunctionBase
    {
        public override int MinArgs => 4;

        public override int MaxArgs => 4;

        public override string Name => "QUERYVALUE";

        protected string AdditionalDiagErrorMessage(object[] args)
        {
            var d = new DelimitedString("\r\n");
            d.Append("Query name: " + args[0]?.ToString());
            d.Append("Source column: " + args[1]?.ToString());
            return d.ToString();
        }

        protected object EvaluateImpl(object[] args)
        {
            // A null or empty cache key returns null without a lookup.
            string cacheKey = args[2] == null ? string.Empty : args[2].ToString();
            if (string.IsNullOrEmpty(cacheKey))
                return null;
            try
            {
                var qryResult = Fps.GetCachedDynamicQueryResult<QueryCacheItemBase>(cacheKey);
                var column = args[1];
                // A numeric column selects by index and anything else selects by column name; only
                // row 0 is read.
                var result = column is double ? qryResult.GetValue(Convert.ToInt32(column), 0) : qryResult.GetValue(column.ToString(), 0);
                return result;
            }
            catch (Exception)
            {
                return null;  //Return blank value in MPC 
            }
        }
    }

    internal class QuerySQL : SqlDynamicQueryBase
	{
		private readonly IDynamicQuerySettings _settings;

		public QuerySQL(ICustomFunctionCache cache) : base(cache)
		{
		}

		public QuerySQL(ICustomFunctionCache cache, IDynamicQuerySettings settings) : base(cache)
		{
			_settings = settings;
		}

		public override string Name => nameof(QuerySQL);
		public override int MinArgs => 7;
		public override int MaxArgs => 67;
		/// <summary>
		/// False when the function is built without settings, which is how the User and Global
		/// variants are constructed.
		/// </summary>
		public override bool HasVolatileCache => _settings != null && _settings.IsVolatileCache;

		public override object Evaluate(object[] args)
		{
			var state = new EvaluateState(this, args, true);
			return EvaluateImpl(state, BuildObjectToCache, BuildObjectToCache).Item1;
		}

		/// <summary>
		/// Null maps to the shared null item; any other value becomes a single value with no column
		/// name.
		/// </summary>
		protected QueryCacheItemBase BuildObjectToCache(object value) =>
			value == null ? QueryCacheItem_Null.Value as QueryCacheItemBase : new QueryCacheItem_SingleValue(null, value);

		/// <summary>
		/// Only the first row is read. One column gives a named single value, several columns give
		/// a full row, and no rows fall back to the state's default value. DBNull is stored as
		/// null.
		/// </summary>
		protected QueryCacheItemBase BuildObjectToCache(IDataReader dr, EvaluateState state) => 
			dr.Read() ?
				dr.FieldCount == 1 ?
					new QueryCacheItem_SingleValue(dr.GetName(0), dr.IsDBNull(0) ? null : dr.GetValue(0)) :
					loadRow(dr) :
				BuildObjectToCache(state.DefaultValue);

		private static QueryCacheItemBase loadRow(IDataReader dr)
		{
			var cci = new QueryCacheItem_SingleRow(dr.FieldCount);
			for (int i = 0; i < dr.FieldCount; i++)
			{
				cci.SetColumnValue(i, dr.GetName(i), dr.IsDBNull(i) ? null : dr.GetValue(i));
			}
			return cci;
		}
	}

	internal class QuerySQLUser : QuerySQL
	{
		public QuerySQLUser(ICustomFunctionCache cache) : base(cache)
		{
		}

		public override string Name => nameof(QuerySQLUser);
	}

	internal class QuerySQLGlobal : QuerySQL
	{
		public QuerySQLGlobal(ICustomFunctionCache cache) : base(cache)
		{
		}

		public override string Name => nameof(QuerySQLGlobal);
	}
}
