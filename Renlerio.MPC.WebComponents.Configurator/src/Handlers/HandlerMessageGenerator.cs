using System;
using Renlerio.Common.Messaging;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    /// <summary>
    /// Sends a handler's diagnostic messages to the diagnostic output channel of the current request's
    /// handler (the empty channel outside a request or with SignalR off).
    /// </summary>
    internal static class HandlerMessageGenerator
    {
        /// <summary>
        /// The message is built only when the diagnostics level reaches diagnosticLevel.
        /// </summary>
        public static void WriteHandlerMessage(int diagnosticLevel, Func<string> message)
        {
            MessageHelper.GetDiagOutputChannel().Send(diagnosticLevel, message, MessageType.Diagnostic);
        }
    }
}
