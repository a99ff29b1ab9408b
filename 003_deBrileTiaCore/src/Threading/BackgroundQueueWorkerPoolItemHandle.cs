/*
 * Pool handle type that the worker pool hands out, exposing the held worker through its own Item
 * property.
 */
using de.BrileTia.Core.Collection;
namespace de.BrileTia.Core.Threading
{
    public class BackgroundQueueWorkerPoolItemHandle : PoolItemHandle<IBackgroundQueueWorker>
    {
        public new IBackgroundQueueWorker Item => base.Item; 
    }
}
