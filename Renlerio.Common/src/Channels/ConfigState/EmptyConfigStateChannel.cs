namespace Renlerio.Common.Channels.ConfigState
{
    using Renlerio.CalcEngine.Data;
    using Renlerio.CalcEngine.Diagnostics;

    /// <summary>
    /// This configuration state channel exists to provide a lightweight solution if there is
    /// no need for a configuration state channel.
    /// </summary>
    [System.CLSCompliant(false)]
    public class EmptyConfigStateChannel : IConfigStateChannel
    {
        /// <summary>
        /// Private, so the shared Instance is the only object of this type.
        /// </summary>
        private EmptyConfigStateChannel()
        {
        }

        public static IConfigStateChannel Instance { get; } = new EmptyConfigStateChannel();

        /// <summary>
        /// Does nothing, since this channel keeps no state.
        /// </summary>
        public void ResetState(ConfigData data)
        {
        }

        public void RecalculationCompleted(ConfigData data, CalculationDiagnostics diagnostics)
        {
        }
    }
}
