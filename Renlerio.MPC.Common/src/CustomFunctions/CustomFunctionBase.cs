using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Core.Mpc.DataAccess;
using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
	/// <summary>
	/// Defines a base class for creating custom functions
	/// </summary>
	public abstract class CustomFunctionBase : ICustomFunction, ICustomFunctionInternals
	{
		#region Static Methods

		/// <summary>
		/// Checks the cache for a key; returns true if it has it or false if not
		/// <see cref="UsesCache"/>
		/// </summary>
		/// <param name="fn">The <see cref="CustomFunctionBase"/> to retrieve from the cache</param>
		/// <param name="cacheKey">The key for the value being requested</param>
		/// <param name="cache"><see cref="ICustomFunctionCache"/> to be checked or null to use the current function's cache</param>
		/// <returns></returns>
		protected static bool CacheContains(CustomFunctionBase fn, string cacheKey, ICustomFunctionCache cache = null)
		{
			// A null cache argument falls back to the function's own cache, which is null when
			// none was given to the constructor.
			if(null == cache) cache = fn.Cache;

			// A function with HasVolatileCache always reports false here, though TryGetFromCache
			// and SaveToCache ignore that flag.
			return null != cache
				&& null != cacheKey
				&& !fn.HasVolatileCache
				&& cache.Contains(fn.GetActualCacheKey(cacheKey));
		}

		/// <summary>
		/// Retrieves the value associated by the given key; returns true if an object was found or false if not
		/// <see cref="UsesCache"/>
		/// </summary>
		/// <param name="fn">The <see cref="CustomFunctionBase"/> to retrieve from the cache</param>
		/// <param name="cacheKey">The key for the value being requested</param>
		/// <param name="result">The retrieved value or null</param>
		/// <param name="cache"><see cref="ICustomFunctionCache"/> to be checked or null to use the current function's cache</param>
		/// <returns></returns>
		protected static bool TryGetFromCache(CustomFunctionBase fn, string cacheKey, out object result, ICustomFunctionCache cache = null)
		{
			if(null == cache) cache = fn.Cache;
			result = null;
			// Keys are prefixed through GetActualCacheKey, so "x" under CacheKey "DBLookup" is
			// stored as "DBLookup:x"; functions sharing a cache stay apart as long as their
			// CacheKey values differ.
			return null != cache && null != cacheKey && cache.TryGetValue(fn.GetActualCacheKey(cacheKey), out result);
		}

		/// <summary>
		/// Sets the value associated by the given key if non-null; returns the cache key.
		/// <see cref="UsesCache"/>
		/// </summary>
		/// <param name="fn">The <see cref="CustomFunctionBase"/> to set in the cache</param>
		/// <param name="cacheKey">The key for the value being stored</param>
		/// <param name="value">The value associated with the key</param>
		/// <param name="cache"><see cref="ICustomFunctionCache"/> to be checked or null to use the current function's cache</param>
		/// <returns></returns>
		protected static string SaveToCache(CustomFunctionBase fn, string cacheKey, object value, ICustomFunctionCache cache = null)
		{
			// Returns the full prefixed key so a caller can later read it back with
			// TryGetFromCache2 without building the prefix again.
			if(null == cache) cache = fn.Cache;
			if(null != cache && null != cacheKey)
			{
				string actualKey = fn.GetActualCacheKey(cacheKey);
				cache.SetValue(actualKey, value);
				return actualKey;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Retrieves the value associated by the given key; returns true if an object was found or false if not
		/// <see cref="UsesCache"/>
		/// </summary>
		/// <param name="fn">The <see cref="CustomFunctionBase"/> to retrieve from the cache</param>
		/// <param name="actualCacheKey">The full cache key for the value being requested  (i.e. not CacheKey + ":" + actualCacheKey)</param>
		/// <param name="result">The retrieved value or null</param>
		/// <param name="cache"><see cref="ICustomFunctionCache"/> to be checked or null to use the current function's cache</param>
		/// <returns></returns>
		protected static bool TryGetFromCache2(CustomFunctionBase fn, string actualCacheKey, out object result, ICustomFunctionCache cache = null)
		{
			if(null == cache) cache = fn.Cache;
			result = null;
			// Unlike TryGetFromCache, the key is used exactly as given, with no CacheKey prefix
			// added.
			return null != cache && null != actualCacheKey && cache.TryGetValue(actualCacheKey, out result);
		}

		#endregion

		#region Fields

		/// <summary>
		/// Stays null when the parameterless constructor is used; every cache helper then reports a
		/// miss and stores nothing.
		/// </summary>
		private readonly ICustomFunctionCache _cache;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		protected CustomFunctionBase()
		{}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="cache"><see cref="ICustomFunctionCache"/> that holds arbitrary key/value paris specific to your <see cref="CustomFunctionBase"/> function</param>
		protected CustomFunctionBase(ICustomFunctionCache cache)
		{
			_cache = cache;
		}

		#endregion

		/// <inheritdoc />
		public abstract string Name { get; }

		/// <summary>
		/// The current arguments accepted by the function
		/// </summary>
		public object[] Args { get; internal set; }

		/// <summary>
		/// The minimum number of args the function accepts
		/// </summary>
		public virtual int MinArgs => 0;

		/// <summary>
		/// The maximum number of args the function accepts
		/// </summary>
		public virtual int MaxArgs => 0;

		/// <summary>
		/// Whether the function accepts a reference (cell) at the given zero-based argument index.
		/// This property is important if the function needs to see a cell name as the actual argument, as opposed
		/// to the cells contained therein;  it is less important than is suggested by it's name if what
		/// is desired is the intersection of rows and columns referred to.
		///	
		///For example Sum(A1:B2) will normally pass in a 2x2 array to the function Sum to calculate the total
		///However if Sum acepted a reference argument, only "A1" (a string) would be passed to the function instead
		///Because of this, the function must perform more work if it wants to sum the items of the contained range.
		/// </summary>
		/// <param name="i">Zero-based argument index</param>
		/// <returns>True if the function accepts a reference (mutliple cells like A1:A3)</returns>
		/// <exception cref="CellReferenceNotAllowedException">If your function expects an error to be thrown (ex: Count) you should throw a CellReferenceNotAllowedException. Otherwise, CalcError.Value is returned.</exception>
		public virtual bool AcceptsReference(int i) => false;

		/// <summary>
		/// Whether the function references values available via the dynamic query cache
		/// (i.e. the query was defined via the model editor).
		/// </summary>
		public virtual bool IsDynamicQueryFunction => false;

		/// <summary>
		/// Assigned once by CustomFunction's constructor; Engine and the ICustomFunctionInternals
		/// members dereference it, so they throw if it is read before the function is wrapped.
		/// </summary>
		internal PropSheet Fps { get; set; }

		internal CompatEngine Engine => Fps.Engine;

		internal IUserCategoryOptionInfo CategoryOptionInfo => Fps.Engine.CategoryOptionInfo;
		
		PriceListModelIdentifier ICustomFunctionInternals.Model => Fps.Engine.Model;

		string ICustomFunctionInternals.GetDynamicQuery(string formulaId)
		{
			return MasterCache.GetRuntimeQueryCache(Fps.Engine.Model).GetQuery(formulaId);
		}
		string ICustomFunctionInternals.GetDynamicQueryMetadata(string formulaId)
		{
			return MasterCache.GetRuntimeQueryCache(Fps.Engine.Model).GetQueryMetadata(formulaId);
		}

		bool ICustomFunctionInternals.TryGetConnection(Guid cnId, out SavedConnection result)
		{
			// A missing connection is reported as either null or SavedConnection.Empty, and both
			// count as not found.
			result = MasterCache.GetSavedConnectionCache(Fps.Engine.Series).GetConnection(cnId);
			return result != null
				&& result != SavedConnection.Empty;
		}

		/// <summary>
		/// Whether the function will be re-evaluated each time its value is requested.
		/// This only applies to functions returning static values for a given set of parameters.  In the case of this function returning false, the function's 
		/// value will be refreshed at each page load.
		/// <see cref="CustomFunctionBase.Args"/>
		/// </summary>
		public virtual bool IsVolatile => false;

		/// <summary>
		/// Whether the function is using individuated caching for its return values.  This should only be overridden if the function desired
		/// a private cache of return values for each instance of the function.
		/// <see cref="CustomFunctionBase.IsVolatile"/>
		/// <see cref="UsesCache"/>
		/// </summary>
		public virtual bool HasVolatileCache => false;

		/// <summary>
		/// Returns the desired cache key that will be appended to the calls to caching, such as <see cref="UsesCache"/>, <see cref="TryGetFromCache(CustomFunctionBase,string,out object,ICustomFunctionCache)"/>,
		/// <see cref="SaveToCache(CustomFunctionBase,string,object,ICustomFunctionCache)"/>, and <see cref="CacheContains(CustomFunctionBase,string)"/>.
		/// May be overridden to perform specific caching.  Default is the function's name.
		/// </summary>
		public virtual string CacheKey => Name;

		/// <summary>
		/// Accesses all caching.  Will be null if no cache was supplied to the constructor.
		/// </summary>
		internal ICustomFunctionCache Cache => _cache;

		/// <summary>
		/// Returns the actual cache key used when storing data through the function's caching interface (<see cref="UsesCache"/>).
		/// <see cref="CacheKey"/>
		/// </summary>
		/// <param name="key">The key being stored in the function's cache</param>
		/// <returns>A concatenation of <see cref="CacheKey"/> and <see cref="key"/></returns>
		public string GetActualCacheKey(string key)
		{
			// A null key gives "Name:" because string concatenation treats null as empty, but the
			// cache helpers reject a null key before calling this.
			return CacheKey + ":" + key;
		}

		/// <summary>
		/// Returns true if the function's caching is able to be used, false otherwise
		/// <see cref="CustomFunctionBase.IsVolatile"/>
		/// </summary>
		/// <returns></returns>
		protected bool UsesCache()
		{
			// Reflects only whether a cache was supplied; HasVolatileCache is not considered.
			return null != _cache;
		}

		/// <inheritdoc />
		public abstract object Evaluate(object[] args);
	}
}
