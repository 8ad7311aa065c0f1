using System.Text.RegularExpressions;

namespace Renlerio.Core.Utility.RegexLib.Common
{
    /// <summary>
    /// Compiled regular expressions shared by the data-access code.
    /// </summary>
    public static class Reg
    {
        /// <summary>
        /// A SQL Server identifier, optionally multi-part ("dbo.Table", "[My Table].[Col]") or a
        /// parameter name ("@p1"); each part is one capture, the first in group 1 and the further
        /// parts in group 2.
        /// </summary>
        public static readonly Regex SqlIdentifier = new Regex(
            @"^\s*(\[[^\]]+\]|[\p{L}_@#][\p{L}\p{Nd}_@#$]*)(?:\.(\[[^\]]+\]|[\p{L}_@#][\p{L}\p{Nd}_@#$]*))*\s*$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }
}
