/*
 * Declares an exception type that adds no state or behaviour, only the three usual constructors,
 * each passing its arguments to RenlerioExceptionBase.
 */
using System;

namespace Renlerio.MPC.Common
{
    public class UnresolvedObjectException : Renlerio.Core.Utility.RenlerioExceptionBase
    {
        public UnresolvedObjectException() { }
        public UnresolvedObjectException(string message) : base(message) { }
        public UnresolvedObjectException(string message, Exception innerException) : base(message, innerException) { }
    }
}
