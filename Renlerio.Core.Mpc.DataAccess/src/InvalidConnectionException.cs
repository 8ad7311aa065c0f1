/*
 * An exception type that hands its message to RenlerioExceptionBase and adds nothing else.
 */
using Renlerio.Core.Utility;

namespace Renlerio.Core.Mpc.DataAccess
{
    public sealed class InvalidConnectionException : RenlerioExceptionBase
    {
        public InvalidConnectionException(string message) : base(message) { }
    }
}
