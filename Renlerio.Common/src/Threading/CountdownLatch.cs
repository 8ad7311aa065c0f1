using System;
using System.Threading;

namespace Renlerio.Common.Threading
{
    /// <summary>
    /// Provides a level of thread synchronization.  To construct, specify the number of threads to wait on.
    /// After starting that number of threads, wait on the CountdownLatch by calling the Wait() method.
    /// However, each thread must signal the CountdownLatch either as success or failure state.
    /// Then the waiting thread will resume and can determine its success state by checking the Successful property.
    /// <para/>
    /// As an edge case, if a thread fails to Signal, then the Wait can be thrown into an infinite block.  
    /// In general it is better to always signal. 
    /// </summary>
    public class CountdownLatch : IDisposable
    {
        /// <summary>
        /// Manual reset, so once every thread has signalled the event stays set and any later Wait
        /// returns at once; Reset does not clear it.
        /// </summary>
        ManualResetEvent _event = new ManualResetEvent(false);
        object _syncObj = new object();
        /// <summary>
        /// Decremented outside the lock by Interlocked, so reads of it take the lock only to get a
        /// consistent snapshot with the other fields.
        /// </summary>
        int _remainingThreads;

        bool _overallSuccess = true;
        string _failMessage;
        /// <summary>
        /// A count of zero or less never sets the event, so Wait would block for ever.
        /// </summary>
        public CountdownLatch(int threadCount)
        {
            _remainingThreads = threadCount;
        }

        /// <summary>
        /// Resets the signal state to Successful and clears the failure message.
        /// If one or more signalling threads have not signalled yet, then Reset will fail.
        /// </summary>
        public void Reset()
        {
            lock (_syncObj) {
                // Only the success state and message are reset; the remaining count is not
                // restored, so a reused latch starts with zero outstanding signals.
                if (_remainingThreads > 0)
                {
                    throw new InvalidOperationException("Unable to reset the CountdownLatch with pending results outstanding.");
                }
                _overallSuccess = true;
                _failMessage = null;
            }
        }
        /// <summary>
        /// Gets the remaining threads which have not signalled yet.
        /// </summary>
        public int RemainingThreadCount
        {
            get { lock (_syncObj) { return _remainingThreads; } }
        }
        /// <summary>
        /// Gets a value indicating whether no threads have signalled a failed state.
        /// </summary>
        public bool Successful
        {
            get { lock (_syncObj) { return _overallSuccess; } }
        }
        /// <summary>
        /// Gets the failure message provided by the first thread to signal a failure.  
        /// Or NULL if no failures.
        /// </summary>
        public string FailureMessage
        {
            get { lock (_syncObj) { return _failMessage; } }
        }

        private void signalImpl()
        {
            // Only the signal that takes the count exactly to zero sets the event; extra signals
            // drive it negative and do nothing.
            if (Interlocked.Decrement(ref _remainingThreads) == 0)
            {
                _event.Set();
            }
        }

        /// <summary>
        /// Resumes the waiting thread and provides a success state to it.  If one or more threads signal
        /// a failed state, then the Successful value will be false and a non-null value will be listed
        /// in FailureMessage.  The first thread to Signal Failure wins for the FailureMessage returned,
        /// but all threads will be considered failed.
        /// </summary>
        public void SignalSuccess()
        {
            signalImpl();
        }
        /// <summary>
        /// Resumes the waiting thread and provides a failed state to it, along with a specified failure message.
        /// </summary>
        /// <param name="failMessage"></param>
        public void SignalFailure(string failMessage)
        {
            lock (_syncObj)
            {
                // The first failure keeps its message; later failures change nothing but still
                // count down.
                if (_overallSuccess)
                {
                    _overallSuccess = false;
                    _failMessage = failMessage;
                }
            }
            // Runs after the lock is released, so the failure state is recorded before the waiting
            // thread can wake and read it.
            signalImpl();
        }

        /// <summary>
        /// Blocks the waiting thread until all other threads signal (successful or failure).
        /// </summary>
        public void Wait()
        {
            _event.WaitOne();
        }

        #region IDisposable Members

        public void Dispose()
        {
            ((IDisposable)_event).Dispose();
        }

        #endregion
    }
}
