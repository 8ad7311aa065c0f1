/*
 * A key-value cache for custom function results, with lookup, store and existence checks.
 */
namespace Renlerio.MPC.Common.CustomFunctions
{
    public interface ICustomFunctionCache
    {
        bool TryGetValue(string cacheKey, out object value);

        void SetValue(string cacheKey, object value);

        bool Contains(string cacheKey);
    }
}
