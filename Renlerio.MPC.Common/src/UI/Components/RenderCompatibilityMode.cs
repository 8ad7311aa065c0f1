namespace Renlerio.MPC.Common.UI.Components
{
    /// <summary>
    /// Only the markup for empty elements differs between the two modes.
    /// </summary>
    public enum RenderCompatibilityMode
    {
        /// <summary>
        /// Serializes empty elements as &lt;br/&gt;
        /// </summary>
        Html,

        /// <summary>
        /// Serializes empty elements as &lt;br /&gt;
        /// </summary>
        Xhtml
    }
}
