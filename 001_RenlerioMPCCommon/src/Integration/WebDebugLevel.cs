using Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Diagnostics levels the web configurator's start-up traces require: an entry is written when
    /// the configured diagnostics level is at least the one given.
    /// </summary>
    public static class WebDebugLevel
    {
        public const int Minimal = 1;
        public const int Extreme = DiagnosticsSection.MaxDiagLevel;
    }
}
