namespace Renlerio.MPC.WebComponents.Configurator.UI {
    
    
    /// <summary>
    /// SnapshotNotice class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class SnapshotNotice {
    }
}
