/*
 * Marked Obsolete, so every use of None or Full draws a compiler warning.
 */
using System;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    [Obsolete( "Deprecated" )]
    public enum IntegratorUsage
    {
        None,
        Full
    }
}
