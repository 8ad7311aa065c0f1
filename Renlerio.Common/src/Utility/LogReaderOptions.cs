namespace Renlerio.Common.Utility
{
    /// <summary>
    /// Filters, paging and navigation for reading stored log entries. An empty SessionId reads
    /// the entries of all sessions; a null ConnectionString uses the configured log database.
    /// </summary>
    public sealed class LogReaderOptions
    {
        public string ConnectionString { get; set; }
        public string SessionId { get; set; } = string.Empty;
        public bool ViewInformation { get; set; }
        public bool ViewWarnings { get; set; }
        public bool ViewErrors { get; set; }
        public bool ViewDiagnostics { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public bool IsSortedAscending { get; set; }
        public string TextFilter { get; set; } = string.Empty;
        public GridQueryType QueryType { get; set; }
        public int LogId { get; set; }
        public LogNavigationType NavDirection { get; set; }
    }
}
