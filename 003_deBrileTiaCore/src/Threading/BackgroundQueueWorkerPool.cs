/*
 * Pools the queue's workers so the coordinator can take a free one, and reports each worker handle
 * that is released back to the pool.
 */
using de.BrileTia.Core.Collection;
using System.Collections.Generic;

namespace de.BrileTia.Core.Threading
{
    internal class BackgroundQueueWorkerPool : Pool<IBackgroundQueueWorker, BackgroundQueueWorkerPoolItemHandle>
    {
        public BackgroundQueueWorkerPool(IEnumerable<BackgroundQueueWorker> workers) : base(workers)
        {
        }

        public event LSValueEventHandler<BackgroundQueueWorkerPool, IBackgroundQueueWorker> Released;
        internal IEnumerable<IBackgroundQueueWorker> BackgroundWorker => PoolItems;

        protected override BackgroundQueueWorkerPoolItemHandle GetPoolItemHandleInstance()
        {
            return new BackgroundQueueWorkerPoolItemHandle();
        }

        /// <summary>
        /// The base handling runs before Released is raised; BackgroundQueue answers that event by
        /// waking its coordinator to look for further work.
        /// </summary>
        protected override void OnPoolItemHandleReleased(IBackgroundQueueWorker item, ReleaseActionType releaseActionType)
        {
            base.OnPoolItemHandleReleased(item, releaseActionType);
            Released?.Invoke(this, new LSGenericEventArgs<IBackgroundQueueWorker>(item));
        }
    }
}
