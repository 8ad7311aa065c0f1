/*
 * Callbacks for resetting configuration state and for learning that a recalculation completed,
 * along with its diagnostics.
 */
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Diagnostics;

namespace Renlerio.Common.Channels.ConfigState
{
    [System.CLSCompliant(false)]
    public interface IConfigStateChannel
    {
        void ResetState(ConfigData data);

        void RecalculationCompleted(ConfigData data, CalculationDiagnostics diagnostics);
    }
}
