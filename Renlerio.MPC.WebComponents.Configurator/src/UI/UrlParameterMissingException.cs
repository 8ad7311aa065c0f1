/*
 * Exception type that carries only a caller-supplied message.
 */
using System;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    public class UrlParameterMissingException : Exception
    {
        public UrlParameterMissingException(string message)
            : base(message)
        {

        }
    }
}
