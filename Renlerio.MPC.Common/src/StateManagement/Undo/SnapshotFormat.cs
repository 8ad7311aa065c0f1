/*
 * Names the snapshot formats; Xml is the only member, so it is also the default value 0.
 */
namespace Renlerio.MPC.Common.StateManagement.Undo
{
    public enum SnapshotFormat
    {
        Xml
    }
}
