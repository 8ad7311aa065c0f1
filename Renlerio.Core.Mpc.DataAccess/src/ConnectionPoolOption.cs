namespace Renlerio.Core.Mpc.DataAccess
{
    /// <summary>
    /// Options for pooling SqlConnections.
    /// </summary>
    public enum ConnectionPoolOption
    {
        /// <summary>
        /// Use default connection pooling behavior.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Toggle off connection pooling.
        /// </summary>
        NotPooled
    }
}
