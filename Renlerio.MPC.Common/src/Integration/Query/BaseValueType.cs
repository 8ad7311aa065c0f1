/*
 * Names five base value kinds, String through Guid, numbered 0 to 4 in declared order.
 */
namespace Renlerio.MPC.Common.Integration.Query
{
    public enum BaseValueType
    {
        String,
        Decimal,
        Boolean,
        DateTime,
        Guid,
    }
}
