/*
 * Wraps a FileSystemWatcher so that a burst of Changed notifications for one file reaches
 * subscribers as a single event. Created, Deleted, Renamed, Error and Disposed subscriptions pass
 * straight through to the inner watcher. Each Changed notification is recorded, under a lock, in a
 * set keyed by full path, and a periodic 100 ms timer starts on the first pending entry. Each tick
 * dispatches and removes the entries that are at least 75 ms old, and stops the timer once the set
 * is empty. Changed therefore fires on a thread-pool timer thread, with the inner watcher as
 * sender and the lock held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Renlerio.Common.Utility {

    /// <summary>
    /// The Watcher is prone to dispatching multiple events when a file changes or gets moved.  This class will buffer
    /// the events, merging multiple events if any of the events match for a given path, then will
    /// dispatch the single event once 75 milliseconds have passed, checking every 100 milliseconds.
    /// </summary>
    public sealed class FileSystemWatcher2 : IDisposable {

        /// <summary>
        /// Raised only from onTimeout, once per buffered path, carrying the event args of the first
        /// pending notification for that path.
        /// </summary>
        public event FileSystemEventHandler Changed;

        private readonly FileSystemWatcher _watcher;
        /// <summary>
        /// Null while nothing is pending. It is created in startTimer and cleared in stopTimer, and
        /// both are called only while _syncObj is held.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Guards _set and _timer, which both the watcher's event thread and the timer thread
        /// touch.
        /// </summary>
        private readonly Object _syncObj = new Object();

        /// <summary>
        /// The Set stores events for what paths have been changed and the time stamp.
        /// </summary>
        private readonly HashSet<FSEventInfo> _set = new HashSet<FSEventInfo>();

        public FileSystemWatcher2() {
            _watcher = new FileSystemWatcher();
            // Only Changed is routed through the buffer. The other events are forwarded by their
            // add and remove accessors.
            _watcher.Changed += _watcher_Changed;
        }

        public FileSystemWatcher2(string path) {
            _watcher = new FileSystemWatcher(path);
            _watcher.Changed += _watcher_Changed;
        }

        public FileSystemWatcher2(string path, string filter) {
            _watcher = new FileSystemWatcher(path, filter);
            _watcher.Changed += _watcher_Changed;
        }

        #region Watcher Properties

        public bool EnableRaisingEvents {
            get { return _watcher.EnableRaisingEvents; }
            set { _watcher.EnableRaisingEvents = value; }
        }

        public String Filter {
            get { return _watcher.Filter; }
            set { _watcher.Filter = value; }
        }

        public String Path {
            get { return _watcher.Path; }
            set { _watcher.Path = value; }
        }

        public Boolean IncludeSubdirectories {
            get { return _watcher.IncludeSubdirectories; }
            set { _watcher.IncludeSubdirectories = value; }
        }

        public Int32 InternalBufferSize {
            get { return _watcher.InternalBufferSize; }
            set { _watcher.InternalBufferSize = value; }
        }

        public NotifyFilters NotifyFilter {
            get { return _watcher.NotifyFilter; }
            set { _watcher.NotifyFilter = value; }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose() {
            _watcher?.Dispose();
            _timer?.Dispose();
        }

        #endregion

        #region Event Buffering

        private void _watcher_Changed(object sender, FileSystemEventArgs e) {
            lock (_syncObj) {
                // HashSet.Add ignores an entry whose path is already pending, so the first
                // notification's timestamp and args are kept. A burst is therefore dispatched 75
                // ms or more after its first event, not its last.
                _set.Add(new FSEventInfo(e));
                // Starts the timer only if none is running, so repeated notifications do not reset
                // its schedule.
                startTimer();
            }
        }

        public event FileSystemEventHandler Created {
            add { _watcher.Created += value; }
            remove { _watcher.Created -= value; }
        }

        public event FileSystemEventHandler Deleted {
            add { _watcher.Deleted += value; }
            remove { _watcher.Deleted -= value; }
        }

        public event EventHandler Disposed {
            add { _watcher.Disposed += value; }
            remove { _watcher.Disposed -= value; }
        }

        public event ErrorEventHandler Error {
            add { _watcher.Error += value; }
            remove { _watcher.Error -= value; }
        }

        public event RenamedEventHandler Renamed {
            add { _watcher.Renamed += value; }
            remove { _watcher.Renamed -= value; }
        }

        #endregion

        #region Timer

        private void startTimer() {
            if (_timer == null) {
                // Due time and period are both 100 ms. If an event at 0 ms starts the timer and a
                // second path arrives at 40 ms, that path is 60 ms old at the 100 ms tick and goes
                // out at 200 ms. An entry made just after a tick can wait up to about 175 ms.
                _timer = new Timer(onTimeout, null, 100, 100);
            }
        }

        private void stopTimer() {
            if (_timer != null) {
                _timer.Dispose();
                _timer = null;
            }
        }

        #endregion

        #region Timeout Dispatcher

        private void onTimeout(object state) {
            lock (_syncObj) {
                // ToList is needed because resolveReadyPaths is a lazy iterator over _set, and
                // removing from the set while it is being enumerated would throw.
                var events = resolveReadyPaths().ToList();
                events.ForEach(item => {
                    _set.Remove(item);
                    // Handlers run while the lock is held, so new notifications wait until the
                    // handlers return.
                    Changed?.Invoke(_watcher, item.EventArgs);
                });
                if (_set.Count == 0) {
                    // Stopping on an empty set lets the next notification start a fresh timer with
                    // a new 100 ms phase.
                    stopTimer();
                }
            }
        }

        private IEnumerable<FSEventInfo> resolveReadyPaths() {
            var now = DateTime.Now;
            foreach (var item in _set) {
                // An entry is ready once it is 75 ms old by DateTime.Now, the same clock that
                // stamped it.
                if (item.ElapsedSince(now) >= 75) {
                    yield return item;
                }
            }
        }

        #endregion

        /// <summary>
        /// Pending notification for one path. Equality and hash use only EventArgs.FullPath,
        /// compared case-sensitively, so two events for the same path count as the same set entry
        /// whatever their change type or time.
        /// </summary>
        private class FSEventInfo : IEquatable<FSEventInfo> {

            private readonly DateTime _timeStamp;
            public readonly FileSystemEventArgs EventArgs;

            public FSEventInfo(FileSystemEventArgs e) {
                this._timeStamp = DateTime.Now;
                this.EventArgs = e;
            }

            public double ElapsedSince(DateTime date) {
                return date.Subtract(_timeStamp).TotalMilliseconds;
            }

            #region IEquatable

            public bool Equals(FSEventInfo other) {

                // If parameter is null, return false.
                if (Object.ReferenceEquals(other, null)) {
                    return false;
                }

                // Optimization for a common success case.
                if (Object.ReferenceEquals(this, other)) {
                    return true;
                }

                return this.EventArgs.FullPath.Equals(other.EventArgs.FullPath);
            }

            public override bool Equals(object obj) {

                // If parameter is null, return false.
                if (Object.ReferenceEquals(obj, null)) {
                    return false;
                }

                // Optimization for a common success case.
                if (Object.ReferenceEquals(this, obj)) {
                    return true;
                }

                if (obj.GetType() != this.GetType()) {
                    return false;
                }

                return Equals((FSEventInfo)obj);
            }

            public override int GetHashCode() {
                return this.EventArgs.FullPath.GetHashCode();
            }

            #endregion

        }

    }

}
