/*
 * Lends a fixed set of items to one borrower at a time. GetAsync takes a free item under a spin
 * lock; when none is free it queues a TaskCompletionSource that a later release completes. Each
 * borrowed item is wrapped in a handle that the subclass supplies through
 * GetPoolItemHandleInstance. Releasing or disposing that handle calls the pool's internal Release,
 * which gives the item to the oldest waiter still pending or puts it back into the free queue.
 * Dispose cancels all waiters and disposes every item that implements IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using de.BrileTia.Core.Diagnostics;

namespace de.BrileTia.Core.Collection
{
    /// <summary>
    /// Chooses what GetAsync does when no item is free: queue and wait, or complete at once with a
    /// null handle.
    /// </summary>
    public enum PoolGetMode
    {
        Blocking = 0,
        NonBlocking = 1
    }
    /// <summary>
    /// Wraps one borrowed item and gives it back to its pool at most once, whether through Release
    /// or Dispose; subclasses add behaviour in the OnInitialize, OnRelease and OnDispose hooks.
    /// </summary>
    public class PoolItemHandle<TPoolItem> : DisposableGuard
    {
        internal delegate void ReleaseItemCallback(TPoolItem item);

        /// <summary>
        /// Stays 0 until the first Release, then becomes 1; it is only changed through Interlocked,
        /// so two concurrent Release calls cannot both return the item.
        /// </summary>
        private int isReleased;
        private ReleaseItemCallback releaseItemCallback;

        public bool IsReleased
        {
            get
            {
                return isReleased != 0;
            }
        }

        protected TPoolItem Item
        {
            get;
            private set;
        }

        public void Release()
        {
            // Only the first caller swaps 0 to 1; later calls return here, including the one
            // Dispose makes after an explicit Release.
            if (Interlocked.CompareExchange(ref isReleased, 1, 0) != 0)
            {
                return;
            }

            OnRelease();
            releaseItemCallback(Item);
            // Cleared once the pool has the item back, so the handle no longer refers to an item
            // that another borrower may now hold.
            Item = default(TPoolItem);
        }

        /// <summary>
        /// The pool calls this right after GetPoolItemHandleInstance. A handle that already has an
        /// item and a callback, or that was already released, is refused, so each handle serves one
        /// borrow.
        /// </summary>
        internal void Initialize(TPoolItem item, ReleaseItemCallback releaseItemCallback)
        {
            if (Item != null && this.releaseItemCallback != null)
            {
                throw new InvalidOperationException("Already Initialized!");
            }
            else if (IsReleased)
            {
                throw new InvalidOperationException("Already Released!");
            }

            Item = item;
            this.releaseItemCallback = releaseItemCallback;

            OnInitialize(item);
        }

        /// <summary>
        /// Disposing is the same as releasing: the subclass hook runs first, then the item goes
        /// back to the pool, so a using block around the handle returns the item.
        /// </summary>
        protected sealed override void Dispose(bool disposing)
        {
            OnDispose(disposing);

            Release();
        }

        protected virtual void OnDispose(bool disposing)
        {
        }

        protected virtual void OnInitialize(TPoolItem item)
        {
        }

        protected virtual void OnRelease()
        {
        }
    }
    /// <summary>
    /// This non-generic base carries one TraceSource shared by every pool type; its internal
    /// constructor limits derivation to this assembly.
    /// </summary>
    public abstract class Pool
    {
        public static TraceSource TraceSource { get; } = new TraceSource(nameof(Pool));

        internal Pool()
        {
        }
    }
    public abstract class Pool<TPoolItem, TPoolItemHandle> : Pool, IDisposable where TPoolItemHandle : PoolItemHandle<TPoolItem>
    {
        /// <summary>
        /// Result of the internal Release, passed to OnPoolItemHandleReleased. None marks a
        /// canceled or faulted waiter that was skipped, and it never leaves the loop in Release.
        /// </summary>
        protected enum ReleaseActionType
        {
            None = 0,
            AddedToPool = 1,
            ConsumedByNextTask = 2
        }

        /// <summary>
        /// Blocked callers in arrival order; entries may already be canceled and are skipped when
        /// Release dequeues them.
        /// </summary>
        private readonly Queue<TaskCompletionSource<TPoolItemHandle>> taskWaitQueue;
        private readonly FixedSizeQueue<TPoolItem> unusedPoolItems;
        /// <summary>
        /// Dispose sets this before it takes the lock; Release checks it both before locking and
        /// again under the lock.
        /// </summary>
        private bool isDisposed;
        /// <summary>
        /// Spin lock flag, 1 while held. It is not reentrant, so code that holds it must not call
        /// into Get, GetAsync or Release.
        /// </summary>
        private int isLocked;

        public Pool(IEnumerable<TPoolItem> poolItems)
        {
            // PoolItems keeps every item for the pool's lifetime, including items currently lent
            // out; Dispose relies on this to dispose them all.
            PoolItems = poolItems.AsImmutable();
            TotalItemsCount = PoolItems.Count();

            unusedPoolItems = new FixedSizeQueue<TPoolItem>(poolItems);
            taskWaitQueue = new Queue<TaskCompletionSource<TPoolItemHandle>>();
        }

        public int TotalItemsCount { get; }
        public int UnusedItemsCount
        {
            get
            {
                return unusedPoolItems.Count;
            }
        }
        protected IEnumerable<TPoolItem> PoolItems { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Get an unused Pool Item.
        /// Note: Release the pool ASAP!
        /// Otherwise your application will run into deadlocks.
        /// </summary>
        public TPoolItemHandle Get(CancellationToken? cancellationToken = null)
        {
            // Blocks the calling thread until an item is free; a canceled token or a disposed pool
            // surfaces as an exception from GetResult.
            return GetAsync(PoolGetMode.Blocking, cancellationToken)
                    .GetAwaiter()
                    .GetResult();
        }

        public Task<TPoolItemHandle> GetAsync(PoolGetMode mode = PoolGetMode.Blocking, CancellationToken? cancellationToken = null)
        {
            TraceSource.EnterArg(mode, cancellationToken);

            // The free check and the enqueue of a waiter happen under one lock, so a concurrent
            // Release either sees the new waiter or has already put its item into the free queue.
            Lock();
            TPoolItem item;
            try
            {
                if (!unusedPoolItems.TryDequeue(out item))
                {
                    if(mode == PoolGetMode.NonBlocking)
                    {
                        // With no free item, a non-blocking call completes at once with a null
                        // handle, which TryGet passes on to its caller.
                        Task<TPoolItemHandle> task0 = Task.FromResult(default(TPoolItemHandle));
                        TraceSource.ExitReturn(task0, "No unused items! In non-Blocking mode! Returning completed Task!");
                        return task0;
                    }

                    var tcs = new TaskCompletionSource<TPoolItemHandle>();
                    if (cancellationToken != null)
                    {
                        // Cancellation only marks the waiter canceled; it stays queued and Release
                        // skips it when dequeued. The registration ends with the wait.
                        var registration = cancellationToken.Value.Register(() => tcs.TrySetCanceled());
                        tcs.Task.ContinueWith(t => registration.Dispose(), TaskContinuationOptions.ExecuteSynchronously);
                    }
                    taskWaitQueue.Enqueue(tcs);
                    TraceSource.ExitReturn(tcs, "No unused items! Adding task to queue!");
                    return tcs.Task;
                }
            }
            finally
            {
                Unlock();
            }

            TraceSource.TraceInformation("item available!");
            // The handle and its hooks are built after Unlock, so subclass code in them may call
            // back into the pool without spinning on the lock.
            var itemHandle = MakePoolItemHandle(item);
            if(cancellationToken != null)
            {
                if(cancellationToken.Value.IsCancellationRequested)
                {
                    // The item is already taken, so disposing the handle sends it through Release
                    // to the next waiter or back to the free queue before the canceled task is
                    // returned.
                    itemHandle.Dispose();
                    var tcs = new TaskCompletionSource<TPoolItemHandle>();
                    tcs.SetCanceled();
                    Task<TPoolItemHandle> task0 = tcs.Task;
                    TraceSource.ExitReturn(task0, "Got item but task is cancelled!");
                    return task0;
                }
            }

            TraceSource.ExitReturn(itemHandle, "Got item!");
            return Task.FromResult(itemHandle);
        }

        /// <summary>
        /// Try to get a unused Item from the pool.
        /// Note: Release the pool ASAP!
        /// Otherwise your application will run into deadlocks.
        /// </summary>
        public TPoolItemHandle TryGet()
        {
            // Never waits: the non-blocking path returns an already completed task, so GetResult
            // returns at once, with null when no item is free.
            return GetAsync(PoolGetMode.NonBlocking)
                    .GetAwaiter()
                    .GetResult();
        }

        /// <summary>
        /// Every handle calls this with its item. Under the lock it dequeues waiters until it finds
        /// one still pending; if none is left, the item goes back into the free queue. Example:
        /// with waiters A (canceled) and B queued, A yields None and the loop repeats, then B
        /// yields ConsumedByNextTask. After Dispose the item is neither queued nor handed on.
        /// </summary>
        internal void Release(TPoolItem item)
        {
            TraceSource.EnterArg(item);
            ReleaseActionType releaseActionType;
            if (!isDisposed)
            {
                Lock();
                TaskCompletionSource<TPoolItemHandle> completionSource;
                do
                {
                    if (taskWaitQueue.Count > 0)
                    {
                        TraceSource.TraceInformation("Has waiting Tasks");

                        completionSource = taskWaitQueue.Dequeue();
                        if (!completionSource.Task.IsCanceled && !completionSource.Task.IsFaulted)
                        {
                            TraceSource.TraceInformation($"Waiting Task IsCanceled={completionSource.Task.IsCanceled}; IsFaulted={completionSource.Task.IsFaulted}");
                            releaseActionType = ReleaseActionType.ConsumedByNextTask;
                        }
                        else
                        {
                            releaseActionType = ReleaseActionType.None;
                        }
                    }
                    else
                    {
                        // Read again under the lock: a Dispose that began meanwhile has cleared
                        // the queue.
                        if (!isDisposed) { unusedPoolItems.Enqueue(item); }
                        completionSource = null;
                        releaseActionType = ReleaseActionType.AddedToPool;
                        TraceSource.TraceInformation("No waiting tasks! Adding to pool!");
                    }
                } while (releaseActionType == 0);
                Unlock();

                if (releaseActionType == ReleaseActionType.ConsumedByNextTask ||
                    completionSource != null)
                {
                    // The waiter is completed after Unlock because TrySetResult can run its
                    // continuations on this thread. Those continuations may call Get or Release,
                    // which would spin forever on a lock this thread still held.
                    SetTaskCompletionSourceResult(item, completionSource);
                }
            }
            else
            {
                releaseActionType = ReleaseActionType.ConsumedByNextTask;
            }

            OnPoolItemHandleReleased(item, releaseActionType);

            TraceSource.Exit(nameof(Release));
        }

        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            // Set before the lock is taken, so a Release that starts from now on skips both
            // queues.
            isDisposed = true;

            TraceSource.EnterArg(disposing);
            Lock();
            try
            {
                // Every queued waiter ends as canceled, so blocked Get calls throw instead of
                // waiting forever.
                while (taskWaitQueue.Count > 0)
                {
                    TraceSource.TraceInformation("Cancel wait!");
                    var completionSource = taskWaitQueue.Dequeue();
                    if (!completionSource.TrySetCanceled())
                    {
                        completionSource.TrySetException(new ObjectDisposedException($"{GetType()}.{nameof(Dispose)}() was called!"));
                    }
                }

                TraceSource.TraceInformation("Removing unused items...");
                unusedPoolItems.Clear();

                TraceSource.TraceInformation("Disposing items...");
                // Disposes every item in the pool, including items still held by handles;
                // releasing such a handle later does not return its item to the pool.
                foreach (var poolItem in PoolItems)
                {
                    var disposable = poolItem as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                Unlock();
                TraceSource.Exit(nameof(Dispose));
            }
        }

        protected virtual void OnPoolItemHandleInitialized(TPoolItemHandle itemHandle)
        {

        }

        protected virtual void OnPoolItemHandleReleased(TPoolItem item, ReleaseActionType releaseActionType)
        {

        }

        private void Lock()
        {
            // Busy-waits until the flag flips from 0 to 1; SpinWait yields the thread after
            // repeated spins.
            var sw = new SpinWait();
            while (Interlocked.CompareExchange(ref isLocked, 1, 0) != 0)
            {
                sw.SpinOnce();
            }
        }

        /// <summary>
        /// Asks the subclass for a fresh handle and binds it to this pool's Release, so disposing
        /// the handle returns the item here.
        /// </summary>
        private TPoolItemHandle MakePoolItemHandle(TPoolItem item)
        {
            TraceSource.EnterArg(item);
            try
            {
                var poolItemHandle = GetPoolItemHandleInstance();
                if (poolItemHandle == null)
                {
                    throw new NullReferenceException(GetType().GetMethod(nameof(GetPoolItemHandleInstance), BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType.FullName + "." + nameof(GetPoolItemHandleInstance) + "() returned null!");
                }

                poolItemHandle.Initialize(item, Release);
                OnPoolItemHandleInitialized(poolItemHandle);
                return poolItemHandle;
            }
            finally
            {
                TraceSource.Exit(nameof(MakePoolItemHandle));
            }
        }

        private void SetTaskCompletionSourceResult(TPoolItem poolItem, TaskCompletionSource<TPoolItemHandle> completionSource)
        {
            TraceSource.EnterArg(poolItem, completionSource);
            try
            {
                var poolItemHandle = MakePoolItemHandle(poolItem);
                // A waiter canceled since Release dequeued it takes no item: the handle gives it
                // back to the next waiter or the pool.
                if (!completionSource.TrySetResult(poolItemHandle))
                {
                    poolItemHandle.Dispose();
                }
            }
            finally
            {
                TraceSource.Exit(nameof(SetTaskCompletionSourceResult));
            }
        }

        private void Unlock()
        {
            Interlocked.MemoryBarrier();
            Interlocked.Exchange(ref isLocked, 0);
        }

        /// <summary>
        /// Must return an unused handle on every call, because Initialize refuses a handle that
        /// already holds an item or was released.
        /// </summary>
        protected abstract TPoolItemHandle GetPoolItemHandleInstance();
    }
    /// <summary>
    /// A pool that lends its items through plain PoolItemHandle instances.
    /// </summary>
    public class Pool<TPoolItem> : Pool<TPoolItem, PoolItemHandle<TPoolItem>>
    {
        public Pool(IEnumerable<TPoolItem> poolItems) : base(poolItems)
        {
        }

        protected sealed override PoolItemHandle<TPoolItem> GetPoolItemHandleInstance()
        {
            return new PoolItemHandle<TPoolItem>();
        }
    }
}
