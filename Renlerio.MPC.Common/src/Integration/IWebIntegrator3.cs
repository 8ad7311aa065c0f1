namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Defines web API integartion for Replicator. This extends <see cref="IBasicIntegration"/> 
    /// with methods to load and save the configuration in context, connection information for 
    /// re-initializing, and (some) string-only property setting for reinitializing.
    /// </summary>
    public interface IWebIntegrator3 : IWebIntegratorBase
    {
        /// <summary>
        /// Initiates a configuration context to allow an integrator to an TMPC instance to 
        /// load and save/sync configurations..
        /// </summary>
        /// <remarks>
        /// Ideally this would return a configuration context reference to have an API of its own,
        /// but constraints of interop to with the .NET ASMX integrator settle on returning context
        /// information back that is later passed into other methods will accept that information back 
        /// to drive the integrator functionality.
        /// </remarks>
        /// <returns>Context information.</returns>
        WebIntegratorContext AcquireContext();

        /// <summary>
        /// Loads the configuration into XML (external, integrator interop) representation from an 
        /// initialized <see cref="AcquireContext">configuration context</see>.
        /// </summary>
        /// <returns>The XML (external, integrator interop) representation of the configuration.</returns>
        string LoadConfiguration();

        /// <summary>
        /// Saves the configuration from XML (external, integrator) representation into an 
        /// initialized <see cref="AcquireContext">configuration context</see>.
        /// </summary>
        /// <param name="xmlConfiguration">
        /// XML external, integrator interop) representation of the configuration to synchronize into
        /// the initialized <see cref="AcquireContext">configuration context</see> represented by this
        /// API instance.
        /// </param>
        /// <param name="saveContext">Context to indiciate the save type among other optional parameters.</param>
        /// <returns></returns>
        bool SaveConfiguration(string xmlConfiguration, SaveContext saveContext);
    }
}
