using System;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Utility
{
    /// <summary>
    /// A set of extension methods related to exception handling.
    /// </summary>
    public static class ExceptionExt
    {
        /// <summary>
        /// Concatenates the messages of the exception and its inner exceptions into a single string.
        /// </summary>
        /// <param name="er">System.Exception</param>
        /// <param name="delimiter">System.String</param>
        /// <returns>The concatenated list of messages.</returns>
        public static string GetNestedMessages(this Exception er, string delimiter)
        {
            // The chain is walked from the outermost exception inward, so the messages appear in
            // that order. A null exception yields an empty DelimitedString.
            var delimStr = new DelimitedString(delimiter);
            while (er != null)
            {
                delimStr.Append(er.Message);
                er = er.InnerException;
            }

            return delimStr.ToString();
        }
    }
}
