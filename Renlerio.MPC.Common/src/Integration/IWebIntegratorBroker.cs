namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// This is a broker deviation from original extension points, which create an integrator
    /// and <b>own</b> the dispose. This instead is meant to be static for extension points,
    /// but the extension will not create the integrator and will <b>not</b> own the lifetime.
    /// This integrator will disposed and wrapped by the caller and then this object
    /// delegate reference will then be expired.
    /// </summary>
    public interface IWebIntegratorBroker
    {
        /// <summary>
        /// Not owned by the broker; it is invalid once the caller disposes it.
        /// </summary>
        IWebIntegrator4 Integrator { get; }
    }
}
