/*
 * Immutable configuration tab holding an id, a description and a sequence number; Unassigned is
 * one shared instance with sequence 0.
 */
#region Using

using System.Diagnostics;

#endregion Using

namespace Renlerio.MPC.Common.StateManagement
{
    [DebuggerDisplay("{Id} - {Description}")]
    public sealed class MasterConfigTab
    {
        internal MasterConfigTab(string id, string description, int seqNo)
        {
            Id = id;
            Description = description;
            SeqNo = seqNo;
        }

        public string Id { get; }
        public string Description { get; }
        public int SeqNo { get; }

        public static MasterConfigTab Unassigned { get; } = new MasterConfigTab("_____other", "Other", 0);
    }
}
