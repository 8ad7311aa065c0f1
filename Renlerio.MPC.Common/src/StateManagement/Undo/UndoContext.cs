using System;
using System.Diagnostics.CodeAnalysis;
using System.Web;

namespace Renlerio.MPC.Common.StateManagement.Undo
{
    /// <summary>
    /// This object is used like a transaction and is only used internally. It manages the capture of an undo history entry
    /// (snapshot and individual changes) and the appending of said undo history entry to the engine graph.
    /// </summary>
    public sealed class UndoContext : IDisposable
    {
        private const string HTTPCTX_KEY = "UndoContext";

        private readonly HistoryEntry? _historyEntry;

        /// <summary>
        /// Constructor. Begins a new tracked sequence of history changes.
        /// </summary>
        public UndoContext(CompatEngine engine)
        {
            // Only one context may exist per HTTP request; nested use throws instead of sharing
            // the entry.
            if (HttpContext.Current.Items.Contains(HTTPCTX_KEY)) throw new Exception("Unable to create UndoContext when it already exists.");

            // No snapshot is taken when history is disabled or the root engine is not in
            // configuration; Add then does nothing.
            var snapshot = (engine.Graph.UndoHistory.Enabled && engine.Graph.GetRootCompatEngine().InConfiguration
                ? new ConfigurationSnapshot()
                : null);
            _historyEntry = snapshot is not null ? new HistoryEntry(engine, snapshot) : null;
            // Registered per request so that code deep in the engine can record changes through
            // Current.
            HttpContext.Current.Items[HTTPCTX_KEY] = this;
        }

        public static bool Exists => (Current != null);

        public static UndoContext? Current => (UndoContext?)HttpContext.Current.Items[HTTPCTX_KEY];

        /// <summary>
        /// Add a change to the history entry
        /// </summary>
        /// <param name="change">A change object</param>
        public void Add(HistoryItemChangeBase change) => _historyEntry?.Add(change);

        /// <summary>
        /// Add a change to the history entry (dynamically generate it)
        /// </summary>
        /// <param name="fnChange">Function that returns a change object</param>
        public void Add(Func<HistoryItemChangeBase> fnChange) => _historyEntry?.Add(fnChange.Invoke());

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Only entries with at least one change are stored; the context is removed from the
            // request either way.
            if (_historyEntry != null && _historyEntry.IsValid)
            {
                _historyEntry.AffectedEngine.Graph.UndoHistory.Append(_historyEntry);
            }
            HttpContext.Current.Items.Remove(HTTPCTX_KEY);
        }
    }
}
