using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// The diagnostics level at which the web configurator logs each area of its work with the host.
    /// </summary>
    public static class WebConfiguratorDiagSwitch
    {
        /// <summary> Loads and saves through the integrator. </summary>
        public const int Integrator = DiagLevel.Surface;

        /// <summary> The configuration storage features. </summary>
        public const int Storage = DiagLevel.Surface;
    }
}
