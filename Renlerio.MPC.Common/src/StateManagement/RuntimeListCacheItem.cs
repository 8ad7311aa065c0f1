using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Picker;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Represents a <see cref="RuntimeListCacheItemBase"/> to represent a finalized list from the cache.
    /// </summary>
    public sealed class RuntimeListCacheItem : RuntimeListCacheItemBase
    {
        public RuntimeListCacheItem(string jsList, string jsHeaders, RuntimeListColumnDefn[] columns,
            CaseInsensitiveDictionary<string[]> contents, string[] orderedList, string queryName = null)
            : base(columns, contents, orderedList)
        {
            JSList = jsList;
            JSHeaders = jsHeaders;
            QueryName = queryName;
        }

        /// <summary>
        /// Javascript function containing list details/contents.
        /// </summary>
        public string JSList { get; }

        /// <summary>
        /// Javascript function containing list header details.
        /// </summary>
        public string JSHeaders { get; }

        /// <summary>
        /// The name of the query which was used to retrieve the values for the list.
        /// </summary>
        internal string QueryName { get; }

        /// <summary>
        /// Singleton item for a list which could not be resolved.
        /// </summary>
        public static RuntimeListCacheItem Missing { get; } =
            new RuntimeListCacheItem(null, null, new RuntimeListColumnDefn[0], new CaseInsensitiveDictionary<string[]>(), new string[0]);
    }
}
