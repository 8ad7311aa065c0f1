using System;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Exceptions
{
    /// <summary>
    /// A design-table operation the user asked for that cannot be done, such as a name that conflicts
    /// with an existing table; its message is shown to the user.
    /// </summary>
    public class ConfigTableAdapterException : UserNotifyException
    {
        public ConfigTableAdapterException(string message) : base(message) { }

        public ConfigTableAdapterException(string message, Exception innerException) : base(message, innerException) { }
    }
}
