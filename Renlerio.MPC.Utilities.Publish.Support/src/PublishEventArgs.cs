/*
 * Carries one publish progress or status event from a named publisher stage to its handlers;
 * because it is a CancelEventArgs, a handler can set Cancel. The source constants name the stages,
 * and -1 in a counter marks that no progress value was given.
 */
using System.ComponentModel;
using System;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public sealed class PublishEventArgs : CancelEventArgs 
    {
        public const int NoProgressUpdate = -1;

        public const string EVENT_SRC_DATABASE_PUB = "DatabasePublisher";
        public const string EVENT_SRC_IMAGE_PUB = "ImagePublisher";
        public const string EVENT_SRC_IMAGE_COMPOSITING_PUB = "ImageCompositingPublisher";
        public const string EVENT_SRC_TEMPLATE_PUB = "TemplatePublisher";
        public const string EVENT_SRC_AUTH_PUB = "AuthPublisher";
        public const string EVENT_SRC_SELECTIVE_DATA_PUB = "SelectiveDataPublisher";
        public const string EVENT_SRC_COMPILER_PUB = "CompilerPublisher";
        public const string EVENT_SRC_ORCHESTRATOR = "Orchestrator";

        public PublishEventArgs()
        {
            // Both counter pairs start at -1 and EventType starts at Detail, so an event that sets
            // nothing reports no progress.
            this.ProgressCounter = this.ProgressMax = PublishEventArgs.NoProgressUpdate;
            this.ItemProgressCounter = this.ItemProgressMax = PublishEventArgs.NoProgressUpdate;
            this.EventType = PublishEventType.Detail;
        }

        public string SourcePublisher { get; internal set; }
        public string Message { get; internal set; }
        public string ShortMessage { get; internal set; }
        public int ItemProgressCounter { get; internal set; }
        public int ItemProgressMax { get; internal set; }
        /// <summary>
        /// A fraction, not a percentage: counter 5 with max 20 gives 0.25. Left at the defaults, -1
        /// / -1 gives 1.0, and a zero max gives infinity or NaN under double division.
        /// </summary>
        public double ItemPercentComplete { get { return (double)ItemProgressCounter / (double)ItemProgressMax; } }
        public int ProgressCounter { get; internal set; }
        public int ProgressMax { get; internal set; }
        public double PercentComplete { get { return (double)ProgressCounter / (double)ProgressMax; } }
        public bool DetailOnly { get; internal set; }
        public PublishEventType EventType { get; internal set; }
        public Exception Exception { get; internal set; }
        public object EventState { get; internal set; }
        public PublishTaskEvent TaskEvent { get; internal set; }
    }
}
