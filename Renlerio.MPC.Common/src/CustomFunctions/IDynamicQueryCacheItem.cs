namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// What a dynamic query function (QuerySQL, QueryLib, CreateList*, RuntimeCat) keeps in its cache
    /// for one query: a single value (QueryCacheItemBase) or a list (RuntimeListCacheItemBase).
    /// </summary>
    public interface IDynamicQueryCacheItem
    {
        int ColumnCount { get; }
    }
}
