/*
 * Static, process-wide hooks that let host code supply streams for resources. Each Raise method
 * passes one args object to every subscriber, and handlers answer by setting IsHandled and
 * Resource on it, so a later handler can overwrite an earlier one's answer.
 */
#region Using Directives

using System;
using System.IO;

#endregion

namespace Renlerio.Imaging.Lib.Core.Device
{
    public static class ImagingEvents
    {
        public static event UnavailableResourceHandler UnavailableResource;
        public static void RaiseUnavailableResource(object sender, UnavailableResourceArgs e)
        {
            // With no subscribers this call does nothing, and the args keep IsHandled false.
            UnavailableResource?.Invoke(sender, e);
        }

        public static event ResolveResourceHandler ResolveResource;
        public static void RaiseResolveResource(object sender, ResolveResourceArgs e)
        {
            ResolveResource?.Invoke(sender, e);
        }
    }

    public class UnavailableResourceArgs: EventArgs
    {
        public UnavailableResourceArgs(Uri uri, Exception error = null)
        {
            Uri = uri;
            Error = error;
        }

        public Uri Uri { get; }
        public Exception Error { get; }
        public bool IsHandled { get; set; }
        public Stream Resource { get; set; }
    }

    public class ResolveResourceArgs : EventArgs
    {
        public ResolveResourceArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
        public bool IsHandled { get; set; }
        public Stream Resource { get; set; }
    }
}
