/*
 * Exception for a version list string that exceeds the allowed length. It carries the limit, the
 * attempted text and that text's length, both in the message and as read-only properties.
 */
using System;

namespace Renlerio.MSNav.Core
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/ms229064(v=vs.110).aspx
    /// </summary>
    [Serializable]
    public class VersionListLengthExceededException : Exception
    {
        public int      RequiredLength      { get; private set; }
        public int      AttemptedLength     { get; private set; }
        public string   AttemptedVersionList{ get; private set; }
        /// <summary>
        /// attemptedVersionList must not be null: its Length is read while building the base
        /// message, so a null fails before the constructor body runs.
        /// </summary>
        public VersionListLengthExceededException(int requiredLength, string attemptedVersionList) :
            base(string.Format("Attempted to exceed maximum Version List length of {0} chars: \"{1}\" ({2} chars)",
                    requiredLength, attemptedVersionList, attemptedVersionList.Length))
        {
            RequiredLength = requiredLength;
            AttemptedLength = attemptedVersionList.Length;
            AttemptedVersionList = attemptedVersionList;
        }
    }
}
