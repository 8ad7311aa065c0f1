/*
 * Kinds of snapshot item: Config, Category, Option and Property, numbered 0 to 3 in declaration
 * order.
 */
namespace Renlerio.MPC.Common.StateManagement.Undo
{
    public enum SnapshotItemType
    {
        Config,
        Category,
        Option,
        Property,
    }
}
