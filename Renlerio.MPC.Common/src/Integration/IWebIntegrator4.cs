namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// This is essentialy an implementation of <see cref="IWebIntegrator3"/> with a redesign of the parser core engine facade class.
    /// It allows for on-the-fly disconnects and reconnects with full response on configuration state, allowing for proper rendering.
    /// </summary>
    public interface IWebIntegrator4 : IWebIntegrator3
    {
        /// <summary>
        /// Connects to a model to run the calc engine, either for runtime or accepting of property set.
        /// </summary>
        /// <param name="connectParameters"></param>
        /// <returns></returns>
        bool Connect(IWebIntegratorConnect connectParameters);

        /// <summary>
        /// Read-only lookup by key; the value is untyped.
        /// </summary>
        object this[string key] { get; }
    }
}
