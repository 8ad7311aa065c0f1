using Renlerio.Common.Configuration.Settings;
using System.Collections.Generic;

namespace Renlerio.MPC.Common.StateManagement.Undo
{
    /// <summary>
    /// Manages undo history functionality
    /// </summary>
    public sealed class UndoHistory
    {
        private readonly object _syncObj = new object();

        private readonly List<HistoryEntry> _history = new List<HistoryEntry>();

        /// <summary>
        /// Returns a flag indicating whether undo history tracking is enabled
        /// </summary>
        public bool Enabled => ExpSettings.Site.CPQ.MaxUndoHistorySize > 0;

        /// <summary>
        /// Returns a flag indicating whether an undo operation is in progress
        /// </summary>
        public bool IsUndoInProgress
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the history entry count.
        /// </summary>
        public int Count
        {
            get
            {
                lock (_syncObj)
                {
                    return _history.Count;
                }
            }
        }

        /// <summary>
        /// Clears all records from history.
        /// </summary>
        public void Clear()
        {
            lock (_syncObj)
            {
                _history.Clear();
            }
        }

        /// <summary>
        /// Clears all history entries for a given compatibility engine (category)
        /// </summary>
        /// <param name="engine"></param>
        public void Clear(CompatEngine engine)
        {
            if (engine is null) Clear();
            else
            {
                lock (_syncObj)
                {
                    int nDel = 0;
                    int nIndex = _history.Count;
                    // Removes only the unbroken run of newest entries for this engine and stops at
                    // the first entry for another engine.
                    while (nIndex > 0 && _history[--nIndex].AffectedEngine.Id == engine.Id)
                    {
                        nDel++;
                    }
                    if (nDel > 0)
                    {
                        _history.RemoveRange(_history.Count - nDel, nDel);
                    }
                }
            }
        }

        /// <summary>
        /// Undo the last change in the engine graph.
        /// </summary>
        /// <returns>An UndoResult.</returns>
        public UndoResult Undo()
        {
            bool requiresFullReload = false;
            lock (_syncObj)
            {
                try
                {
                    // Changes made during Apply can check this flag; it is reset in finally even
                    // if Apply throws.
                    IsUndoInProgress = true;

                    if (_history.Count == 0) return new UndoResult();

                    HistoryEntry entry = _history[_history.Count - 1];  // last entry
                    ApplyHistoryResult result = entry.Apply();

                    if (result.RequiresFullReload)
                    {
                        requiresFullReload = true;
                    }

                    // The entry is removed only after Apply succeeds; on failure it stays in
                    // history.
                    _history.RemoveAt(_history.Count - 1);
                }
                finally
                {
                    IsUndoInProgress = false;
                }
            }
            return new UndoResult(requiresFullReload);
        }

        /// <summary>
        /// Append a compatibility engine change to the history entry
        /// </summary>
        /// <param name="entry">HistoryEntry</param>
        public void Append(HistoryEntry entry)
        {
            if (entry == null) return;
            int maxHistorySize = ExpSettings.Site.CPQ.MaxUndoHistorySize;
            // A size of zero turns history off.
            if (maxHistorySize == 0) return;
            appendImpl(entry, maxHistorySize);
        }

        /// <summary>
        /// Append a compatibility engine change to the history entry
        /// </summary>
        /// <param name="engine">The compatibility engine (used for targeted undo).</param>
        /// <param name="snapshot">Snapshot of the CPQ configurator state captured before the change request.</param>
        /// <param name="change">HistoryItemChange</param>
        public void Append(CompatEngine engine, ConfigurationSnapshot snapshot, HistoryItemChangeBase change)
        {
            if (change is null) return;
            int maxHistorySize = ExpSettings.Site.CPQ.MaxUndoHistorySize;
            if (maxHistorySize == 0) return;
            HistoryEntry entry = new HistoryEntry(engine, snapshot);
            entry.Add(change);
            appendImpl(entry, maxHistorySize);
        }

        private void appendImpl(HistoryEntry entry, int maxHistorySize)
        {
            lock (_syncObj)
            {
                _history.Add(entry);
                // When the list is over the limit the oldest entries are dropped; for example,
                // with a limit of 20 the 21st append removes entry 0.
                while (_history.Count > maxHistorySize)
                {
                    _history.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Enumerate history entries in reverse chronological order (latest first).
        /// </summary>
        /// <returns>HistoryEntry enumerator (reverse chronological order).</returns>
        public IEnumerable<IHistoryEntry> EnumEntries()
        {
            // The lock stays held while a caller enumerates, so callers should not keep the
            // enumerator open.
            lock (_syncObj)
            {
                for (int i = _history.Count - 1; i >= 0; i--)
                {
                    yield return _history[i];
                }
            }
        }
    }
}
