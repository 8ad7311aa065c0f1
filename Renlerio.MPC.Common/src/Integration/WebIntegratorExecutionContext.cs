/*
 * Groups the interaction mode, request properties, extension and message channels; the setters are
 * internal, so only this assembly can assign them.
 */
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Integration;

public sealed class WebIntegratorExecutionContext
{
    public WebConfiguratorInteractionMode InteractionMode { get; internal set; }

    public WebConfiguratorRequestProperties RequestProperties { get; internal set; }

    public WebIntegratorExtensionBase Extension { get; internal set; }

    public WebIntegratorMessageChannels MessageChannels { get; internal set; }
}
