/*
 * Identifies a piece of property data; members count up from Value = 0.
 */
namespace Renlerio.MPC.Common
{
    public enum PropData
    {
        Value = 0,
        CalculatedValue,
        IsError,
        IsHidden,
        IsReadOnly,
        DynamicListId,
        DynamicQueryCacheKey,
        ChildConfigTrigger,
    }
}
