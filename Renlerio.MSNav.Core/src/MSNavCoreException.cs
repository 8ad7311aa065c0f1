/*
 * Library-specific exception offering the standard parameterless, message, and
 * message-plus-inner-exception constructors, so callers can catch errors from this layer
 * separately.
 */
using System;

namespace Renlerio.MSNav.Core
{
    // https://msdn.microsoft.com/en-us/library/ms229064(v=vs.110).aspx
    [Serializable]
    public class MSNavCoreException : Exception
    {
        public MSNavCoreException() { }
        public MSNavCoreException(string message) : base(message) { }
        public MSNavCoreException(string message, Exception innerException) : base(message, innerException) { }
    }
}
