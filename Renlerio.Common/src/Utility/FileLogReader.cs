/*
 * Fills the LogReaderBase reading contract for file logs: paging, reading all entries, counting,
 * fetching one entry and clearing, each driven by LogReaderOptions. Every override here throws
 * NotImplementedException when called.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.Common.Utility
{
    public sealed class FileLogReader : LogReaderBase
    {
        public override IEnumerable<DatabaseLogEntryInfo> ReadPage(LogReaderOptions options)
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<DatabaseLogEntryInfo> ReadAll(LogReaderOptions options)
        {
            throw new NotImplementedException();
        }

        public override int NumberOfLogs(LogReaderOptions options)
        {
            throw new NotImplementedException();
        }

        public override DatabaseLogEntryInfo LogEntry(LogReaderOptions options)
        {
            throw new NotImplementedException();
        }

        public override bool Clear(LogReaderOptions options)
        {
            throw new NotImplementedException();
        }
    }
}
