using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace de.BrileTia.Core.Threading
{
    /// <summary>
    /// used to add workitem that get processed by multiple backgroundthreads
    /// </summary>
    public abstract class BackgroundQueue : IDisposable
    {
        public const int DefaultCoordinatorTimeoutMs = 1000;
        public const int DefaultInitialCoordinatorDelayMs = 10000;

        /// <summary>
        /// works as time tocheck if still work to do even if the coordinator never got a shout - can also be used to define how often to check statistics 
        /// </summary>
        private readonly int coordinatorTimeoutMs;

        private readonly int initialCoordinatorDelayMs;

        /// <summary>
        /// The Thread that handle all BackgroundWorker
        /// </summary>
        private readonly Thread coordinatorThread;

        /// <summary>
        /// Used to keep Track on the state
        /// </summary>
        private readonly AtomicState<BackgroundQueueState> state = new AtomicState<BackgroundQueueState>(BackgroundQueueState.NotStarted);

        /// <summary>
        /// The Signal for the coordinator thread, to check for a possible change
        /// </summary>
        private readonly AutoResetEvent coordinatorWaitHandle;

        /// <summary>
        /// Manages all Workers and there availability
        /// </summary>
        private readonly BackgroundQueueWorkerPool workerPool;

        /// <summary>
        /// the background workers
        /// </summary>
        private readonly BackgroundQueueWorker[] workers;

        /// <summary>
        /// Creates a new BackgroundQueue Instance
        /// </summary>
        /// <param name="workerThreadCount">How many Background threads should be created</param>
        /// <param name="queueThreadNamePrefix">Name for the <see cref="BackgroundQueue"/> and in extension the <see cref="BackgroundQueueWorker"/> </param>
        /// <param name="initialCoordinatorDelayMs">Delay before the Cordinator-thread runns the first time [ms]</param>
        /// <param name="coordinatorTimeoutMs">Coordinator-execution-interval [ms]</param>
        /// <param name="start"> <see langword="true" /> To automaticly run <see cref="StartAsync"/> in ctor </param>
        public BackgroundQueue(
            int workerThreadCount,
            string queueThreadNamePrefix = null,
            int initialCoordinatorDelayMs = DefaultInitialCoordinatorDelayMs,
            int coordinatorTimeoutMs = DefaultCoordinatorTimeoutMs,
            bool start = true)
        {
            // The prefix falls back to the concrete type name. Worker, coordinator and trace
            // source names all start with it.
            ThreadNamePrefix = (queueThreadNamePrefix ?? GetType().Name) + " - ";
            #region check paramenters
            // At least one worker is required. The initial delay may be zero, but the interval
            // must be positive for the timed recheck.
            if (0 >= workerThreadCount) { throw new ArgumentOutOfRangeException(nameof(workerThreadCount), nameof(workerThreadCount) + " must be `" + nameof(workerThreadCount) + " > 0`!"); }
            if (0 > initialCoordinatorDelayMs) { throw new ArgumentOutOfRangeException(nameof(initialCoordinatorDelayMs), nameof(initialCoordinatorDelayMs) + " must be '" + nameof(initialCoordinatorDelayMs) + " >= 0'!"); }
            if (0 >= coordinatorTimeoutMs) { throw new ArgumentOutOfRangeException(nameof(coordinatorTimeoutMs), nameof(coordinatorTimeoutMs) + " must be '" + nameof(coordinatorTimeoutMs) + " > 0'!"); }
            #endregion
            this.initialCoordinatorDelayMs = initialCoordinatorDelayMs;
            this.coordinatorTimeoutMs = coordinatorTimeoutMs;


            #region create worker
            workers = new BackgroundQueueWorker[workerThreadCount];
            for (int i = 0; i < workerThreadCount; i++)
            {
                var workerName = ThreadNamePrefix + i + ". Worker";
                workers[i] = new BackgroundQueueWorker(this, workerName);
            }

            workerPool = new BackgroundQueueWorkerPool(workers);
            workerPool.Released += WorkerPool_Released;
            #endregion


            // The event starts unsignaled, so the first wait in the coordinator loop lasts the
            // initial delay unless work is added or a worker released first.
            coordinatorWaitHandle = new AutoResetEvent(false);

            coordinatorThread = new Thread(CoordinatorEntry);
            coordinatorThread.Name = ThreadNamePrefix + "Coordinator";
            TraceSource = new TraceSource(ThreadNamePrefix ?? "BackgroundQueue");
            // With start set to true, the constructor blocks until the coordinator has started all
            // workers and the state reaches Running.
            if (start) { Start(); }
        }

        /// <summary>
        /// Prefix for all(work/coordinator) threads
        /// </summary>
        public string ThreadNamePrefix { get; }

        /// <summary>
        /// Threadsafe access to the Background Worker
        /// </summary>
        public System.Collections.Generic.IEnumerable<IBackgroundQueueWorker> BackgroundWorker { get => workerPool.BackgroundWorker; }

        /// <summary>
        /// Provides information to outside services
        /// Only write as much information as really needed, or the application will slow down or even crash because of IO-Overhead
        /// </summary>
        public TraceSource TraceSource { get; }

        public int WorkerThreadCount => workerPool.TotalItemsCount;

        /// <summary>
        /// Adds a new Work Item
        /// </summary>
        /// <param name="item"></param>
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="ThreadAbortException" />
        public void Add(IWorkItem item)
        {
            if (item == null) { throw new ArgumentNullException(nameof(item)); }

            // The item is stored first and the coordinator is signaled after that, so the
            // coordinator can find it through TryGetNextWorkItem.
            SaveWorkItemToStorage(item);

            TraceSource.TraceInformation("{0}: Added {1}", Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString(), item);

            coordinatorWaitHandle.Set();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Updates a work item that has already been added
        /// </summary>
        /// <param name="item"></param>
        /// <exception cref="ArgumentNullException" />
        public void Override(IWorkItem item)
        {
            if (item == null) { throw new ArgumentNullException(nameof(item)); }
            UpdateWorkItemInStorage(item);
            coordinatorWaitHandle.Set();
        }
        public void Remove(IWorkItem item)
        {
            if (item == null) { throw new ArgumentNullException(nameof(item)); }
            // The coordinator is not signaled here, because removing an item never creates new
            // work.
            RemoveWorkItemFromStorage(item);
        }
        public void Start()
        {
            StartAsync().Wait();
        }
        /// <summary>
        /// Start the <see cref="BackgroundQueue"/>
        /// </summary>
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="InvalidOperationException" />
        public Task StartAsync()
        {
            // Only one start can win the change from NotStarted. A second call or a start after
            // stopping throws.
            if (!state.CompareExchange(BackgroundQueueState.NotStarted, BackgroundQueueState.Starting)) { throw new InvalidOperationException("Not in State NotStarted!"); }
            // The wait is registered before the thread starts, so the change to Running cannot
            // happen before anyone listens for it.
            var runningTask = state.WaitForStateAsync(BackgroundQueueState.Running);
            coordinatorThread.Start();
            return runningTask;
        }

        /// <summary>
        /// Stop the <see cref="BackgroundQueue"/>
        /// </summary>
        /// <exception cref="InvalidOperationException" />
        public void Stop()
        {
            StopAsync().GetAwaiter().GetResult();
        }
        /// <summary>
        /// Stop the <see cref="BackgroundQueue"/>
        /// </summary>
        /// <exception cref="InvalidOperationException" />
        public Task StopAsync()
        {
            if (!state.CompareExchange(BackgroundQueueState.Running, BackgroundQueueState.Stopping))
            {
                // Stopping an already disposed queue is a no-op. Any other state than Running
                // throws.
                if (state.Compare(BackgroundQueueState.Disposed)) { return Task.CompletedTask; } // State allows exchange
                else { throw new InvalidOperationException(); }
            }
            return state.WaitForStateAsync(BackgroundQueueState.Stopped);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void Update() { coordinatorWaitHandle.Set(); }
        internal void InternalOnStartedWorker(BackgroundQueueWorker backgroundQueueWorker, IWorkItem workItem, BackgroundQueueWorkerProgress currentProgress)
        {
            OnStartedWorker(backgroundQueueWorker, workItem, currentProgress);
        }

        internal void InternalOnStoppingWorker(BackgroundQueueWorker backgroundQueueWorker, IWorkItem workItem, BackgroundQueueWorkerProgress currentProgress)
        {
            OnStoppingWorker(backgroundQueueWorker, workItem, currentProgress);
        }

        internal bool InternalOnWorkFailed(BackgroundQueueWorker backgroundQueueWorker, IWorkItem workItem, BackgroundQueueWorkerProgress currentProgress, Exception ex)
        {
            return OnWorkFailed(backgroundQueueWorker, workItem, currentProgress, ex);
        }

        protected abstract void RemoveWorkItemFromStorage(IWorkItem item);
        protected abstract void SaveWorkItemToStorage(IWorkItem item);

        protected virtual void Dispose(bool disposing)
        {
            // Exchange returns the previous state, so only the first Dispose goes on to the
            // cleanup below.
            if (state.ExchangeCompare(BackgroundQueueState.Disposed, BackgroundQueueState.Disposed)) { return; }

            workerPool.Dispose();

            // The coordinator is woken repeatedly until it sees the non-Running state and exits.
            // Only then is the event disposed.
            var spin = new SpinWait();
            while (coordinatorThread.IsAlive)
            {
                coordinatorWaitHandle.Set();
                spin.SpinOnce();
            }
            coordinatorWaitHandle.Dispose();
        }

        /// <summary>
        /// Called when no work is available
        /// </summary>
        protected virtual void OnNoWork()
        {

        }

        /// <summary>
        /// Called when work, but no worker is available
        /// </summary>
        protected virtual void OnNoWorkerAvailable()
        {

        }

        protected virtual void OnStartedWorker(IBackgroundQueueWorker worker, IWorkItem item, IProgress progress)
        {

        }

        protected virtual void OnStartingWorker(IBackgroundQueueWorker worker, IWorkItem work)
        {

        }

        protected virtual void OnStoppingWorker(IBackgroundQueueWorker worker, IWorkItem work, IProgress progress)
        {

        }

        protected virtual bool OnWorkFailed(IBackgroundQueueWorker worker, IWorkItem work, IProgress progress, Exception exception)
        {
            // return true to 'handle' exception -> continue work
            return false;
        }


        protected abstract void UpdateWorkItemInStorage(IWorkItem item);

        /// <summary>
        /// Gets the next not locked task that should be executed next
        /// </summary>
        protected abstract bool TryGetNextWorkItem(out IWorkItem item);

        private void CoordinatorEntry(object obj)
        {
            // start worker after coordinator started
            state.CompareExchange(BackgroundQueueState.NotStarted, BackgroundQueueState.Starting);
            // The queue counts as Running only after every worker thread has reached Running.
            ExecuteOnAllWorkers(w => w.StartAsync());
            state.CompareExchange(BackgroundQueueState.Starting, BackgroundQueueState.FirstRun);
            #region coordinator loop
            while (true)
            {
                int delay;
                if (state.CompareExchange(BackgroundQueueState.FirstRun, BackgroundQueueState.Running)) { delay = initialCoordinatorDelayMs; }
                else if (state.Compare(BackgroundQueueState.Running)) { delay = coordinatorTimeoutMs; }
                else { break; }

                // A timeout is not an error. It forces a periodic recheck for stored work even
                // when nobody signaled.
                if (!coordinatorWaitHandle.WaitOne(TimeSpan.FromMilliseconds(delay)))
                {

                    TraceSource.TraceInformation("{0}: Timeout rechecking", coordinatorThread.Name);
                }

                // The state is checked again after waking, so Stop or Dispose ends the loop
                // without handing out more work.
                if (!state.Compare(BackgroundQueueState.Running)) { break; }

                if (workerPool.UnusedItemsCount > 0)
                {
                    TraceSource.TraceInformation("{0}: Found free worker", coordinatorThread.Name);
                    // At most one item is assigned per pass. The signal set afterwards makes the
                    // next pass run at once for any remaining work.
                    if (TryGetNextWorkItem(out IWorkItem work) && work != null)
                    {
                        TraceSource.TraceInformation("{0}: Found work! {1}", coordinatorThread.Name, work);
                        TraceSource.TraceInformation("{0}: Starting worker...", coordinatorThread.Name);
                        // The pool handle reserves the worker. Disposing the handle when the work
                        // is cleared returns the worker and raises Released.
                        var nextworkPoolItem = workerPool.Get();
                        OnStartingWorker(nextworkPoolItem.Item, work); // sending access to BackgroundWorkerQueue-Workers
                        nextworkPoolItem.Item.SetWork(nextworkPoolItem, work);
                        // signal "re-check" if there is more work
                        coordinatorWaitHandle.Set();
                    }
                    else
                    {
                        OnNoWork();
                        TraceSource.TraceInformation("{0}: No work! pausing...", coordinatorThread.Name);
                    }
                }
                else
                {
                    TraceSource.TraceInformation("{0}: No worker available!", coordinatorThread.Name);
                    OnNoWorkerAvailable();
                }
            }
            #endregion
            state.CompareExchange(BackgroundQueueState.Running, BackgroundQueueState.Stopping);
            // On leaving the loop, all workers are stopped and awaited before the queue reports
            // Stopped.
            ExecuteOnAllWorkers(w => w.StopAsync());
            state.CompareExchange(BackgroundQueueState.Stopping, BackgroundQueueState.Stopped);
        }

        private void ExecuteOnAllWorkers(Func<BackgroundQueueWorker, Task> action)
        {
            var tasks = new Task[workers.Length];
            for (int i = 0; i < workers.Length; i++) { tasks[i] = action.Invoke(workers[i]); }
            // use threadpool thread for "sync" wait
            Task.WaitAll(tasks);
        }

        private void WorkerPool_Released(BackgroundQueueWorkerPool source, LSGenericEventArgs<IBackgroundQueueWorker> e)
        {
            // A returned worker wakes the coordinator, so waiting work is assigned without waiting
            // for the timeout.
            coordinatorWaitHandle.Set();
        }
    }
}
