namespace Renlerio.MPC.Common
{
    /// <summary>
    /// The config edit mode
    /// </summary>
    public enum ConfigEditMode
    {
        /// <summary>
        /// New is 0, so an unset value reads as New.
        /// </summary>
        New= 0,
        Normal = New, // the default mode: no saved configuration being loaded
        Existing= 1,
        Edit = Existing,
        Forward = 2,
    }
}
