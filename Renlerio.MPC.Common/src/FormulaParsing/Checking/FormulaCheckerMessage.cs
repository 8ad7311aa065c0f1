/*
 * Immutable pair of a message text and its compiler message type, rendered by ToString as "[Type]
 * Message" for display or logging.
 */
using Renlerio.MPC.Common.Compiler;

namespace Renlerio.MPC.Common.FormulaParsing.Checking
{
    public sealed class FormulaCheckerMessage
    {
        public string Message { get; }
        public CompilerMessageType Type { get; }

        public FormulaCheckerMessage(string message, CompilerMessageType type)
        {
            Message = message;
            Type = type;
        }

        public override string ToString() => $"[{Type}] {Message}";

    }
}
