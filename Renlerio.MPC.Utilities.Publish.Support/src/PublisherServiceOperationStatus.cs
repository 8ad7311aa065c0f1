using System;
using System.Data.OleDb;
using System.Diagnostics;
using System.Linq;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.MPC.WinApps.Common.Services;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    /// <summary>
    /// Indicates the results of a publisher service operation request.
    /// </summary>
    [DebuggerDisplay("QueuePosition = {QueuePosition}")]
    public sealed class PublisherServiceOperationStatus
    {
        /// <summary>
        /// Indicates the index of the queue to place the operation. 0 indicates the operation completed by the time
        /// it was returned from the service. 1 indicates the operation was started.
        /// </summary>
        public Int32 QueuePosition;

        /// <summary>
        /// The queued datetime of the most recently queued operation that was operating when this operation was queued.
        /// </summary>
        public DateTime PreviousQueuedDateTime;


        /// <summary> Returns a string describing the state of the service operation </summary>
        public string GetStatusText()
        {
            // Position 1 is the running operation, so a position of N leaves N - 1 operations
            // ahead. For example, 3 gives "Waiting for 2 other operation(s)". Position 0 does
            // not land here.
            if (QueuePosition > 1)
                return string.Format("Waiting for {0} other operation(s) to finish, most recently queued at {1:G}.",
                    QueuePosition - 1, PreviousQueuedDateTime);
            // Only positions 0 and 1 reach this line.
            return "Operation will commence immediately.";
        }
    }
}
