/*
 * A named custom function with arguments, which maps a given key to its actual cache key.
 */
using Renlerio.CalcEngine;
using Renlerio.MPC.Common.BoolExprParser;
namespace Renlerio.MPC.Common.CustomFunctions
{
    public interface ICustomFunction : ICustomFunctionInternals
    {
        object[] Args { get; }

        string Name { get; }

        string GetActualCacheKey(string key);
    }
}
