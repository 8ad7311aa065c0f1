using System;

namespace Renlerio.Core.DataSource.Generic
{
    /// <summary>
    /// Thrown when a mapping row that is saved or deleted is not written: the statement affected no rows.
    /// </summary>
    public class MappingSaveException : Exception
    {
        public MappingSaveException(string message)
            : base(message)
        {
        }
    }
}
