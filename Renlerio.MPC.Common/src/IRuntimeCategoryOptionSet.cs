/*
 * Declares a category's runtime option set. It imports selections from a runtime list cache item,
 * tracks deleted options, and can be reset.
 */
namespace Renlerio.MPC.Common
{
	using System.Collections.Generic;
	using Renlerio.MPC.Common.StateManagement;
	using Renlerio.MPC.Common.Picker;
	using static RuntimeCategoryOptionSet;
	public interface IRuntimeCategoryOptionSet
	{
		string CacheKey { get; set; }

		/// <summary>
		/// Imports either by an ImportOptionMode or by an explicit list of runtime option ids.
		/// </summary>
		IEnumerable<ISelection> ImportOptions(ICompatEngine engine, RuntimeListCacheItemBase runtimeListSource, ImportOptionMode mode);
		IEnumerable<ISelection> ImportOptions(ICompatEngine engine, RuntimeListCacheItemBase runtimeListSource, IEnumerable<string> runtimeOptionIds);
		void Reset();
		RuntimeCategoryOptionTracker DeletedOptions { get; }
		bool AllowAddByRule { get; }
		RuntimeListCacheItemBase CacheItem { get; }
		bool IsTrackingDeletedOptions { get; }
		string[] GetOptionValues(string optionId);
	}
}
