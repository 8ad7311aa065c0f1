/*
 * Carries one read-only flag, fixed at construction, saying whether a dynamic query uses a
 * volatile cache.
 */
namespace Renlerio.MPC.Common.CustomFunctions
{
    public class DynamicQuerySettings : IDynamicQuerySettings
    {
        public DynamicQuerySettings(bool isVolatileCache)
        {
            IsVolatileCache = isVolatileCache;
        }

        public bool IsVolatileCache { get; }
    }
}
