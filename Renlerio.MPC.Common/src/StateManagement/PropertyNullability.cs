namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Describes the nullability of a property data.
    /// </summary>
    /// <remarks>
    /// This enumeration is a placeholder for more nuanced expressions of null semantics in services.
    /// </remarks>
    public enum PropertyNullability : short
    {
        /// <summary>
        /// Zero value and the default; no special null handling applies.
        /// </summary>
        None,
        BlankIsNull,
        RequiresValue
    }
}
