/*
 * Describes one history entry by a read-only timestamp and a description text.
 */
using System;

namespace Renlerio.MPC.Common.StateManagement.Undo
{
    public interface IHistoryEntry
    {
        DateTime Timestamp { get; }
        string Description { get; }
    }
}
