/*
 * Progress record that a worker creates for each assigned work item; the running item can poll
 * IsCanceled, which turns true after Cancel or once the worker is disposed.
 */
using System.Threading;

namespace de.BrileTia.Core.Threading
{
    public class BackgroundQueueWorkerProgress : IProgress
    {

        internal BackgroundQueueWorkerProgress(BackgroundQueueWorker backgroundQueueWorker)
        {
            BackgroundQueueWorker = backgroundQueueWorker;
        }

        /// <summary>
        /// Cancellation comes only from the worker through Cancel, so CanCancel reads false and
        /// cannot be set.
        /// </summary>
        public bool CanCancel { get => false; set => throw new System.NotSupportedException(); }

        private bool _IsCanceled;
        public bool IsCanceled => _IsCanceled || BackgroundQueueWorker.IsDisposed;
        public bool IsIndeterminate { get; set; } = false;
        /// <summary>
        /// While Max stays 0, Percentage reports 1; with Value 25 and Max 100 it reports 0.25, and
        /// NaN when IsIndeterminate is set.
        /// </summary>
        public long Max { get; set; } = 0;
        public string Message { get; set; }
        public long Min { get; set; } = 0;

        /// <summary>
        /// Gets the percentage (0 for no progress; 1 for complete)
        /// </summary>
        public float Percentage => IsIndeterminate ? float.NaN : (Max == 0 ? 1f : ((float)Value) / Max);

        private long _Value;
        public long Value { get => _Value; set => _Value = value; }

        internal BackgroundQueueWorker BackgroundQueueWorker { get; }

        public void Cancel() => _IsCanceled = true;
        public long Increment() => Interlocked.Increment(ref _Value);
    }
}
