/*
 * Opens a readable stream for a path or URI in three stages. ResolveResource handlers may answer
 * first; otherwise relative and file URIs are opened from disk and anything else is downloaded
 * into a temporary file. If that fails, UnavailableResource handlers may supply a replacement or
 * the error is rethrown; the caller owns the returned stream.
 */
#region Using Directives

using System;
using System.IO;
using System.Net;

#endregion

namespace Renlerio.Imaging.Lib.Core.Device
{
    public static class ImagingResources
    {
        public static Stream GetResourceStream(string filePath, object requester = null)
        {
            return GetResourceStream(new Uri(filePath, UriKind.RelativeOrAbsolute), requester);
        }

        public static Stream GetResourceStream(Uri uri, object requester = null)
        {
            var args = new ResolveResourceArgs(uri);
            ImagingEvents.RaiseResolveResource(requester, args);

            // A handled request never falls back to disk or network, so a missing or unreadable
            // Resource yields null.
            if (args.IsHandled)
            {
                if (args.Resource != null && args.Resource.CanRead)
                {
                    return args.Resource;
                }
                return null;
            }

            Exception error = null;

            try
            {
                // Relative and file references are opened directly
                if (!uri.IsAbsoluteUri || uri.IsFile)
                {
                    // A relative URI keeps its original text, so File.OpenRead resolves it against
                    // the current directory, while an absolute file URI is turned into its local
                    // path.
                    return File.OpenRead(uri.IsAbsoluteUri ? uri.LocalPath : uri.OriginalString);
                }

                // Otherwise download it locally first
                using (Stream stream = WebRequest.Create(uri).GetResponse().GetResponseStream())
                {
                    if (stream != null)
                    {
                        // GetTempFileName has already created the empty file, hence FileMode.Open;
                        // DeleteOnClose removes it when the caller disposes the stream, and
                        // rewinding to 0 lets the caller read from the start.
                        var fileStream = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                        stream.CopyTo(fileStream);
                        fileStream.Position = 0;
                        return fileStream;
                    }
                }
            }
            catch(Exception e)
            {
                error = e;
            }

            if (error != null)
            {
                var unavailableArgs = new UnavailableResourceArgs(uri, error);
                ImagingEvents.RaiseUnavailableResource(requester, unavailableArgs);

                // Handled without a readable Resource falls through to null; not handled rethrows
                // the original error.
                if (unavailableArgs.IsHandled)
                {
                    if (unavailableArgs.Resource != null && unavailableArgs.Resource.CanRead)
                    {
                        return unavailableArgs.Resource;
                    }
                }
                else
                {
                    throw error;
                }
            }
            return null;
        }
    }
}
