namespace de.BrileTia.Core.Threading
{
    /// <summary>
    /// One piece of work that a <see cref="BackgroundQueue"/> hands to a worker thread.
    /// </summary>
    public interface IWorkItem
    {
        void Execute(BackgroundQueue queue, IProgress progress);
    }

    /// <summary>
    /// A worker thread of a <see cref="BackgroundQueue"/>.
    /// </summary>
    public interface IBackgroundQueueWorker
    {
        /// <summary>
        /// Assigns the work; the handle returns the worker to the pool once the work is done.
        /// </summary>
        void SetWork(BackgroundQueueWorkerPoolItemHandle workerPoolItem, IWorkItem item);
    }

    public enum BackgroundQueueState
    {
        NotStarted = 0,
        Starting = 1,
        FirstRun = 2,
        Running = 3,
        Stopping = 4,
        Stopped = 5,
        Disposed = 6
    }

    public enum BackgroundQueueWorkerState
    {
        NotStarted = 0,
        Starting = 1,
        Running = 2,
        Stopping = 3,
        Stopped = 4,
        Disposed = 5
    }
}
