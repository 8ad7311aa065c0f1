/*
 * A snapshot exposes its contents only as an enumerable sequence of SnapshotItem values.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.StateManagement.Undo
{
    public interface ISnapshot
    {
        IEnumerable<SnapshotItem> EnumItems();
    }
}
