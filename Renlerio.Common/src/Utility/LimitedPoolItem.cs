/*
 * Pool handle that wraps a value with an optional lifetime. Disposing it passes the handle to the
 * owner's callback instead of disposing Value, and Expired reports whether the lifetime has passed
 * since construction.
 */
using System;
using System.Diagnostics;

namespace Renlerio.Common.Utility {
    public class LimitedPoolItem<T> : IDisposable {

        private readonly Action<LimitedPoolItem<T>> _disposeAction;
        private readonly TimeSpan? _lifetime;
        private readonly Stopwatch _stopwatch;
        private bool _expired = false;

        internal bool Expired {
            get {
                if (_expired) {
                    return true;
                }
                // Once the elapsed time exceeds the lifetime, true is latched in _expired and
                // later checks skip the stopwatch. With no lifetime the item never expires. With a
                // 30 s lifetime, it reads false at 29 s and true from just after 30 s onward.
                _expired = _lifetime != null ? _stopwatch.Elapsed > _lifetime : false;
                return _expired;
            }
        }

        /// <summary>
        /// The value represented by this LimitedPoolItem
        /// </summary>
        public T Value { get; }

        internal LimitedPoolItem(T value, Action<LimitedPoolItem<T>> disposeAction, TimeSpan? lifetime = null) {
            this.Value = value;
            this._disposeAction = disposeAction;
            this._lifetime = lifetime;
            this._stopwatch = new Stopwatch();
            this._stopwatch.Start();
        }

        #region Dispose Pattern

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            if (disposing) {
                // Hands the item back through the callback given at construction; Value itself is
                // not disposed here.
                _disposeAction(this);
            }
        }

        #endregion

    }

}
