/*
 * Carries an event's progress message with a verbose flag and a progress number that defaults to
 * UnknownProgress, which is -1.
 */
using System;

namespace Renlerio.MPC.Common.Utility
{
    public class ProgressMessageEventArgs : EventArgs
    {
        public const int UnknownProgress = -1;

        public int Progress { get; }
        public string Message { get; }
        public bool IsVerbose { get; }

        public ProgressMessageEventArgs(string message, bool verbose = false, int progress = UnknownProgress)
        {
            Message = message;
            IsVerbose = verbose;
            Progress = progress;
        }
    }
}
