/*
 * Byte-sized tags for the type of a cell's value, with Null at zero.
 */
namespace Renlerio.MPC.Common
{
    internal enum CellDataType : byte
    {
        Null = 0,

        String = 1,

        Boolean = 2,

        DateTime = 3,

        Int32 = 4,

        Int64 = 5,

        Double = 6,
    }
}
