/*
 * Event data for one compiler message, carrying its text and type; inheriting CancelEventArgs
 * gives handlers a Cancel flag to set.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Renlerio.MPC.Common.Compiler
{
    public sealed class CompilerMessageEventArgs : CancelEventArgs
    {
        public CompilerMessageEventArgs(string message, CompilerMessageType messageType = CompilerMessageType.Detail)
        {
            Message = message;
            MessageType = messageType;
        }

        public string Message { get; private set; }
        public CompilerMessageType MessageType { get; private set; }
        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        public List<PropSheetRowInfo> ApplicableRowInfos { get; set; }
    }
}
