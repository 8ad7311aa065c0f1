/*
 * Tells whether dynamic query results go into a volatile cache.
 */
namespace Renlerio.MPC.Common.CustomFunctions
{
    public interface IDynamicQuerySettings
    {
        bool IsVolatileCache { get; }
    }
}
