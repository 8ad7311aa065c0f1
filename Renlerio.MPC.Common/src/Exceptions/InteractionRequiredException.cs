/*
 * Declares a sealed exception type that adds no members beyond the usual constructors, which pass
 * the message and cause on to Exception.
 */
using System;

namespace Renlerio.MPC.Common.Exceptions
{

    public sealed class InteractionRequiredException: Exception
    {
        public InteractionRequiredException()
        {
        }

        public InteractionRequiredException(string message)
            : base(message)
        {
        }

        public InteractionRequiredException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
