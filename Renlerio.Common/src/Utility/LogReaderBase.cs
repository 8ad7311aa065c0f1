using System.Collections.Generic;

namespace Renlerio.Common.Utility
{
    /// <summary>
    /// Reads stored log entries, filtered and paged by <see cref="LogReaderOptions"/>.
    /// </summary>
    public abstract class LogReaderBase
    {
        /// <summary> One page (PageIndex, PageSize) of the entries that pass the filters. </summary>
        public abstract IEnumerable<DatabaseLogEntryInfo> ReadPage(LogReaderOptions options);

        /// <summary> Every entry that passes the filters. </summary>
        public abstract IEnumerable<DatabaseLogEntryInfo> ReadAll(LogReaderOptions options);

        /// <summary> The number of entries that pass the filters. </summary>
        public abstract int NumberOfLogs(LogReaderOptions options);

        /// <summary> The entry LogId, or its neighbour in the NavDirection. </summary>
        public abstract DatabaseLogEntryInfo LogEntry(LogReaderOptions options);

        /// <summary> Deletes the entries that pass the filters. </summary>
        public abstract bool Clear(LogReaderOptions options);
    }
}
