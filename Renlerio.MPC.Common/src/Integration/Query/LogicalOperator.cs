/*
 * Names And as 0 and Or as 1, so the default is And.
 */
namespace Renlerio.MPC.Common.Integration.Query
{
    public enum LogicalOperator
    {
        And,

        Or,
    }
}
