using Renlerio.Core.Utility;
namespace Renlerio.Common.DataAccess
{
    /// <summary>
    /// Sub-class of Exception for connection errors with descriptive/friendly messages,
    /// avoiding misc exception caches and unhelpful errors for the end-user.
    /// </summary>
    public sealed class InvalidConnectionException : RenlerioExceptionBase
    {
        /// <summary>
        /// The message is meant to be shown directly to the end user.
        /// </summary>
        public InvalidConnectionException(string message)
            : base(message)
        {
        }

    }
}
