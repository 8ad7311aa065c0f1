/*
 * Input bundles for Load and Save. Their setters are internal, so only this assembly fills them;
 * other assemblies can only read them.
 */
namespace Renlerio.MPC.Common.Integration
{
    public sealed class SaveParameters
    {
        public SaveContext SaveContext { get; internal set; }
        public bool PerformAcquireContext { get; internal set; }
        public string ConfigurationXml { get; internal set; }
        /// <summary>
        /// Used by LegacyIntegrator to connect before it loads or saves.
        /// </summary>
        public IWebIntegratorConnect ConnectParameters { get; internal set; }
    }

    public sealed class LoadParameters
    {
        public bool PerformAcquireContext { get; internal set; }
        public IWebIntegratorConnect ConnectParameters { get; internal set; }
    }
}
