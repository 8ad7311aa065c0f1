using Renlerio.MPC.Common.CustomFunctions;
using System.Collections.Generic;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Integration {
	/// <summary>
	/// Extensible custom function creation and caching class.
	/// This builder is used in conjunction with the RuntimeInterface.RegisterFunctionBuilder; see MathFunctions.dll for an example
	/// </summary>
	public class WebIntegratorFunctionBuilder {
		public virtual IEnumerable<CustomFunctionBase> CreateFunctions() {
			yield break;
		}

		public virtual IEnumerable<string> FunctionNames() {
			yield break;
		}

		public virtual bool HasFunctions => false;

		/// <summary>
		/// Function caches are used so that for a user wide basis specific user state can be allocated for use with the functions you are building. 
		/// Cached is allocated per-thread, each thread may: 
		///		Read only the content that belonged to their user 
		///		Write any kind of content
		/// However, no thread may read the cached content belonging to another thread (the content could be stale), and no threads can read items when it is belonging to a background thread (e.g. the Calc Engine Graph may be in use by the events thread)
		///		Optional generic type argument, defines the type of object we are allocating in the cache; as a convenience casting is done internally to the caller. Cached items casts are best worth the effort if you are placing a complex object instance into the cache.
		/// </summary>
		/// <param name="cacheName">The cache we want to use, each function that requires a cache should use a unique cache</param>
		/// <returns></returns>
		public T AllocateFunctionCache<T>(string cacheName) where T: class, ICustomFunctionCache, new() {
			// With no user state for this thread, null is returned instead of a cache.
			var state = UserState.Get(false);
			return state?.CompatEngineGraph.FunctionCache.Alloc<T>(cacheName);
		}

	    /// <summary>
	    /// A global cache which is global to all threads
	    /// </summary>
	    /// <param name="cacheName"></param>
	    /// <param name="publishSet"></param>
	    /// <returns></returns>
	    public ICustomFunctionCache AllocateFunctionGlobalCache(string cacheName, PublishSetIdentifier publishSet) {
	        // Keyed by publish set, so functions share it across users and threads.
	        var queryCache = MasterCache.GetFunctionQueryCache(publishSet);
	        return queryCache.Alloc(cacheName);
	    }
	}
}
