/*
 * Runs delegates so that no more than a fixed number run at once, using a counting semaphore as
 * the pool of slots. Two Interlocked counters report how many callers are waiting and how many are
 * running. Each call first counts itself as queued, then waits up to the timeout for a slot. Once
 * it has a slot, it moves from queued to active and runs the delegate. In finally it drops its
 * active count and returns the slot.
 */
using System;
using System.Threading;

namespace Renlerio.Common.Utility
{
    public class LimitedAccessManager
    {
        private readonly Semaphore _accessManager;
        private readonly int _maxConcurrentActions;
        private long _activeActions;
        private long _queuedActions;
        private readonly TimeSpan _actionTimeout;

        public int MaxConcurrentActions => _maxConcurrentActions;
        public long ActiveActions => _activeActions;
        public long QueuedActions => _queuedActions;

        public LimitedAccessManager(int maxConcurrentActions, TimeSpan actionTimeout)
        {
            _maxConcurrentActions = maxConcurrentActions;
            // The semaphore starts empty and is then filled by Release(maxConcurrentActions),
            // which gives the same start as an initial count of the maximum. A zero or negative
            // maximum makes the Semaphore constructor throw.
            _accessManager = new Semaphore(0, _maxConcurrentActions);
            _actionTimeout = actionTimeout;
            _accessManager.Release(maxConcurrentActions);
        }

        public void ExecuteAction(Action action)
        {
            bool aquiredSlot = false;
            try
            {
                AddToQueue();
                // Timeout.InfiniteTimeSpan waits without limit. A failed wait holds no slot, so
                // the finally block below has nothing to return.
                aquiredSlot = _accessManager.WaitOne(_actionTimeout);
                if (!aquiredSlot)
                {
                    Interlocked.Decrement(ref _queuedActions);
                    throw new TimeoutException("The timeout expired for the action, could not execute.");
                }
                AddAction();
                action();
            }
            finally
            {
                // This runs even when the delegate throws, so a failing action still frees its
                // slot and its active count.
                if (aquiredSlot)
                {
                    RemoveAction();
                    _accessManager.Release();
                }
            }
        }

        public T ExecuteFunc<T>(Func<T> function)
        {
            bool aquiredSlot = false;
            try
            {
                AddToQueue();
                aquiredSlot = _accessManager.WaitOne(_actionTimeout);
                if (!aquiredSlot)
                {
                    Interlocked.Decrement(ref _queuedActions);
                    throw new TimeoutException("The timeout expired for the action, could not execute.");
                }
                AddAction();
                return function();
            }
            finally
            {
                if (aquiredSlot)
                {
                    RemoveAction();
                    _accessManager.Release();
                }
            }
        }

        private void AddToQueue()
        {
            Interlocked.Increment(ref _queuedActions);
        }
        /// <summary>
        /// Called only after a slot is won, so the caller moves from the queued count to the active
        /// count.
        /// </summary>
        private void AddAction()
        {
            Interlocked.Decrement(ref _queuedActions);
            Interlocked.Increment(ref _activeActions);
        }
        private void RemoveAction()
        {
            Interlocked.Decrement(ref _activeActions);
        }
    }
}
