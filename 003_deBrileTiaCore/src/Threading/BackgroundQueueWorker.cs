using de.BrileTia.Core.Collection;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace de.BrileTia.Core.Threading
{
    /// <summary>
    /// Each worker owns one thread. The thread sleeps on waitHandle until SetWork assigns an item
    /// or StopAsync asks it to end.
    /// </summary>
    internal class BackgroundQueueWorker : IDisposable, IBackgroundQueueWorker
    {
        public BackgroundQueueWorker(
            BackgroundQueue queue,
            string workerName)
        {
            Queue = queue;
            Name = workerName;

            waitHandle = new AutoResetEvent(false);
            thread = new Thread(ThreadEntry);
            thread.Name = Name;
        }

        /// <summary>
        /// The Backgroundthread
        /// </summary>
        private readonly Thread thread;

        /// <summary>
        /// used to signal the worker thread that work was assigned or that it should stop
        /// </summary>
        private readonly System.Threading.AutoResetEvent waitHandle;

        /// <summary>
        /// Contains Informartion about the current progress fo the work
        /// NULL when no work is assigend
        /// </summary>
        private BackgroundQueueWorkerProgress _CurrentProgress;

        /// <summary>
        /// Indicates whether the worker is currently working
        /// </summary>
        private bool _IsWorking;

        /// <summary>
        /// Used to keep Track on the state
        /// </summary>
        private readonly AtomicState<BackgroundQueueWorkerState> state = new AtomicState<BackgroundQueueWorkerState>(BackgroundQueueWorkerState.NotStarted);

        /// <summary>
        /// The work item that should be processed
        /// </summary>
        private IWorkItem _WorkItem;

        /// <summary>
        /// The lock guards the work item, progress, pool handle and working flag, so they are
        /// always changed together.
        /// </summary>
        private readonly LSSpinLock workerLock = new LSSpinLock();

        private PoolItemHandle<IBackgroundQueueWorker> currentWorkPoolItem;

        public BackgroundQueueWorkerProgress CurrentProgress { get { using (workerLock.Lock()) { return _CurrentProgress; } } }
        public bool IsDisposed => state.Compare(BackgroundQueueWorkerState.Disposed);
        public bool IsWorking { get { using (workerLock.Lock()) { return _IsWorking; } } }

        public string Name { get; }

        public BackgroundQueue Queue { get; }

        public Thread Thread => thread;

        public IWorkItem WorkItem { get { using (workerLock.Lock()) { return _WorkItem; } } }

        /// <summary>
        /// Aborts the work and disposes the BackgroundQueueWorker
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void SetWork(BackgroundQueueWorkerPoolItemHandle workerPoolItem, IWorkItem item)
        {
            // Any previous assignment is finished first, which cancels its progress and releases
            // its pool handle.
            ClearWork();

            using (workerLock.Lock())
            {
                // A disposed worker takes no work. The handle and the item are disposed here,
                // because no thread will ever run them.
                if (IsDisposed)
                {
                    workerPoolItem.TryDispose();
                    item.TryDispose();
                    return;
                }
                _WorkItem = item;
                currentWorkPoolItem = workerPoolItem;
                _CurrentProgress = new BackgroundQueueWorkerProgress(this);
                _IsWorking = true;
                waitHandle.Set();
            }
        }
        internal Task StartAsync()
        {
            if (!state.CompareExchange(BackgroundQueueWorkerState.NotStarted, BackgroundQueueWorkerState.Starting))
            {
                throw new InvalidOperationException();
            }
            var runningTask = state.WaitForStateAsync(BackgroundQueueWorkerState.Running);
            thread.Start();
            return runningTask;
        }

        internal Task StopAsync()
        {
            if (!state.CompareExchange(BackgroundQueueWorkerState.Running, BackgroundQueueWorkerState.Stopping))
            {
                if (state.Compare(BackgroundQueueWorkerState.Disposed)) { return Task.CompletedTask; } // State allows exchange
                else { throw new InvalidOperationException(); }
            }
            // The wait is registered before the thread is woken, so its change to Stopped cannot
            // be missed.
            var stoppedTask = state.WaitForStateAsync(BackgroundQueueWorkerState.Stopped);
            // The progress of running work is canceled, so the item can see IsCanceled and the
            // thread can reach the stop check; the thread clears the work once the item returned.
            CurrentProgress?.Cancel();
            waitHandle.Set();
            return stoppedTask;
        }
        protected virtual void Dispose(bool disposing)
        {
            // Exchange returns the previous state, so only the first Dispose continues. The state
            // is Disposed before StopAsync runs, so that call returns at once.
            if (state.ExchangeCompare(BackgroundQueueWorkerState.Disposed, BackgroundQueueWorkerState.Disposed)) { return; }

            StopAsync().Wait();
            var spin = new SpinWait();
            // The thread is woken until it exits. Only then is waitHandle disposed.
            while (thread.IsAlive)
            {
                waitHandle.Set();
                spin.SpinOnce();
            }
            waitHandle.Dispose();
            // Work that no thread picked up is cleared here, which also returns the worker to its
            // pool.
            ClearWork();
        }

        private void ClearWork()
        {

            using (workerLock.Lock())
            {
                // The working flag makes this idempotent, so the worker thread and StopAsync can
                // both call it safely.
                if (!_IsWorking) { return; }

                if (_WorkItem != null && _CurrentProgress != null) { Queue.InternalOnStoppingWorker(this, _WorkItem, _CurrentProgress); }

                _WorkItem.TryDispose();
                _WorkItem = null;
                _CurrentProgress?.Cancel();
                _CurrentProgress = null;
                // Disposing the pool handle returns this worker to the pool, which in turn signals
                // the coordinator.
                currentWorkPoolItem?.Dispose();
                _IsWorking = false;
            }
        }

        private void ThreadEntry()
        {
            Queue.TraceSource.TraceInformation("{0}: Started worker Thread!", Name);
            // A Dispose that came first keeps its state, and the loop below does not run.
            state.CompareExchange(BackgroundQueueWorkerState.Starting, BackgroundQueueWorkerState.Running);

            while (state.Compare(BackgroundQueueWorkerState.Running))
            {
                Queue.TraceSource.TraceInformation("{0}: Waiting for work...", Name);
                // The event is auto-reset, so each Set wakes the thread once for one assignment or
                // one stop request.
                if (!waitHandle.WaitOne()) { break; }

                if (!state.Compare(BackgroundQueueWorkerState.Running)) { break; }

                Queue.TraceSource.TraceInformation("{0}: Starting work... ", Name);
                IWorkItem workItem; BackgroundQueueWorkerProgress currentProgresss;

                // A snapshot is taken under the lock so the item runs outside the lock, and
                // SetWork or StopAsync is not blocked during execution.
                using (workerLock.Lock())
                {
                    workItem = _WorkItem;
                    currentProgresss = _CurrentProgress;
                }
                try
                {
                    if (workItem != null && currentProgresss != null)
                    {
                        Queue.InternalOnStartedWorker(this, workItem, currentProgresss);
                        workItem.Execute(Queue, currentProgresss);
                    }
                    ClearWork();
                }
                catch (Exception ex)
                {
                    // If OnWorkFailed returns false, the exception leaves the thread entry as an
                    // unhandled exception on this thread.
                    if (!Queue.InternalOnWorkFailed(this, workItem, currentProgresss, ex))
                    {
                        throw new AggregateException($"Work failed! {ex.Message} Worker: {Queue.GetType()}; WorkItem: {workItem?.GetType()?.ToString() ?? "{null}"}", ex);
                    }
                    else
                    {
                        ClearWork();
                    }
                }
                Queue.TraceSource.TraceInformation("{0}: Done!", Name);
            }
            // Work assigned but not picked up before the stop is cleared here.
            ClearWork();
            Queue.TraceSource.TraceInformation("{0}: Stopped worker Thread!", Name);
            // The change to Stopped only happens when the stop came through StopAsync, which set
            // Stopping first.
            state.CompareExchange(BackgroundQueueWorkerState.Stopping, BackgroundQueueWorkerState.Stopped);
        }
    }
}
