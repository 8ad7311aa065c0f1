namespace Renlerio.MPC.Common
{
    /// <summary>
    ///    Defines an enumerator for category select modes.
    /// </summary>
    public enum CategorySelectMode
    {
        /// <summary>
        ///     Selection from classic mode.
        /// </summary>
        Classic = 0,

        /// <summary>
        ///     Selection from modern mode.
        /// </summary>
        Popup = 1,

        /// <summary>
        ///     Selection from either mode.
        /// </summary>
        Either = 2,
    }
}
