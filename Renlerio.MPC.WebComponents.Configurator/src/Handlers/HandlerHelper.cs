using System;
using System.Web;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    /// <summary>
    /// Helpers shared by the handlers for conditional GET handling.
    /// </summary>
    static class HandlerHelper
    {

        /// <summary>
        /// Return true if the resource in question has been modified since the last request.
        /// </summary>
        public static bool HasResourceBeenModifiedSince(HttpRequest req, DateTime utcResourceDateTime)
        {
            string modifiedSinceString = req.Headers["If-Modified-Since"];

            DateTime parsedModifiedSinceTime;

            if (!string.IsNullOrEmpty(modifiedSinceString) &&
                DateTime.TryParse(modifiedSinceString, out parsedModifiedSinceTime) &&
                utcResourceDateTime <= parsedModifiedSinceTime.ToUniversalTime())
            {
                return false;
            }
            return true;
        }
    }
}
