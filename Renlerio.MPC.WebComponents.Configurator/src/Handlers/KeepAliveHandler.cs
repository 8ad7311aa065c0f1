/*
 * Result codes for starting and stopping a keep-alive. In both enums Failure comes first and is
 * therefore the default value.
 */
using System.Web;
using System.Web.SessionState;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    public enum KeepAliveInitResult
    {
        Failure,
        Success,
        AlreadyRunning,
        NotConfigured
    }

    public enum KeepAliveStopResult
    {
        Failure,
        Success,
        NotRunning
    }
}
