/*
 * Byte-sized kind of item that a tracked change applies to.
 */
namespace Renlerio.MPC.Common
{
    public enum TrackedChangeTarget : byte
    {
        Option = 0,
        Category,
        Property,
    }
}
