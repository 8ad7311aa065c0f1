/*
 * Shared constants; query caching defaults to the User cache type.
 */
namespace Renlerio.MPC.Common
{
    public static class MpcConstants
    {
        public const QueryCacheType DefaultQueryCacheType = QueryCacheType.User;
    }
}
