/*
 * Tests the single-instance mutex, the background work queue with its workers, and the atomic enum
 * state. The work queue is tested through a subclass that keeps items in memory and records each
 * worker start. Work items signal through task completion sources, and the Within helper bounds
 * every wait so that a hang fails the test instead of blocking it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using de.BrileTia.Core;
using de.BrileTia.Core.Threading;
using Xunit;

namespace QuariRia.Tests.Core
{
    public class ThreadingTests
    {
        private static async Task Within(Task task)
        {
            // Fails if the task has not finished within 10 seconds. The following await rethrows
            // any exception from the task.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(10000)));
            await task;
        }

        private static async Task<T> Within<T>(Task<T> task)
        {
            await Within((Task)task);
            return await task;
        }

        [Fact]
        public async Task AppMutex_SecondStartForwardsItsArgumentsToTheFirst()
        {
            var name = "QuariRia-Tests-" + Guid.NewGuid().ToString("N");
            // The first Get owns the name and reports Exists false. A second Get under the same
            // name reports Exists true and can forward a command to the owner.
            var first = AppMutex.Get(name, false);
            var received = new TaskCompletionSource<string>();
            first.OpenRequest += (s, e) => received.TrySetResult(e);

            using (var second = AppMutex.Get(name, false))
            {
                Assert.False(first.Exists);
                Assert.True(second.Exists);
                second.SendOpenCommand("install=IM32UPD version=1.2");
            }

            Assert.Equal("install=IM32UPD version=1.2", await Within(received.Task));
            // The owner itself cannot send an open command.
            Assert.Throws<InvalidOperationException>(() => first.SendOpenCommand("x"));
            // Disposed while it waits for the next client.
            await Within(Task.Run(() => first.Dispose()));
        }

        private sealed class ListQueue : BackgroundQueue
        {
            public readonly ConcurrentQueue<IWorkItem> Stored = new ConcurrentQueue<IWorkItem>();
            public readonly ConcurrentBag<IProgress> Started = new ConcurrentBag<IProgress>();

            /// <summary>
            /// Passes the worker count, the name "test" that workers' thread names start with, the
            /// initial delay, 50 and the start flag to the base queue.
            /// </summary>
            public ListQueue(int workers, bool start = true, int initialDelayMs = 0) : base(workers, "test", initialDelayMs, 50, start) { }

            protected override void RemoveWorkItemFromStorage(IWorkItem item) { }
            /// <summary>
            /// Add stores through this override, and workers take items back through
            /// TryGetNextWorkItem, so the ConcurrentQueue is the only storage.
            /// </summary>
            protected override void SaveWorkItemToStorage(IWorkItem item) => Stored.Enqueue(item);
            protected override void UpdateWorkItemInStorage(IWorkItem item) { }
            protected override bool TryGetNextWorkItem(out IWorkItem item) => Stored.TryDequeue(out item);
            protected override void OnStartedWorker(IBackgroundQueueWorker worker, IWorkItem item, IProgress progress) => Started.Add(progress);
        }

        private sealed class CountingWork : IWorkItem
        {
            // The test goes on off the worker thread, which Stop waits for.
            public readonly TaskCompletionSource<string> Done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

            /// <summary>
            /// Sets Max to 2 and increments twice, so the recorded progress ends at Value 2. It
            /// reports the worker thread's name.
            /// </summary>
            public void Execute(BackgroundQueue queue, IProgress progress)
            {
                progress.Max = 2;
                progress.Increment();
                progress.Increment();
                Done.TrySetResult(Thread.CurrentThread.Name);
            }
        }

        [Fact]
        public async Task BackgroundQueue_RunsWorkOnItsWorkersAndStopsRunningAfterStop()
        {
            // Two workers share three items, so at least one worker runs more than one.
            using (var queue = new ListQueue(2))
            {
                var works = Enumerable.Range(0, 3).Select(i => new CountingWork()).ToList();
                works.ForEach(queue.Add);

                foreach (var work in works)
                {
                    Assert.StartsWith("test - ", await Within(work.Done.Task));
                }
                Assert.Equal(3, queue.Started.Count);
                Assert.All(queue.Started, p => Assert.Equal(2, p.Value));

                // Stopped is reached only after the coordinator has left its loop. Stop waits on
                // this thread: an awaited StopAsync would go on, and dispose, on the coordinator.
                queue.Stop();
                // Once stopped, the queue still stores new work but never runs it.
                var late = new CountingWork();
                queue.Add(late);
                Assert.Same(late, Assert.Single(queue.Stored));
                Assert.False(late.Done.Task.IsCompleted);
            }
        }

        [Fact]
        public async Task BackgroundQueue_WaitsItsInitialDelayBeforeLookingForStoredWork()
        {
            // Not started yet, with a one-minute initial delay, so the stored item can be placed
            // before the start.
            using (var queue = new ListQueue(1, start: false, initialDelayMs: 60000))
            {
                var stored = new CountingWork();
                queue.Stored.Enqueue(stored);
                queue.Start();

                await Task.Delay(300);
                Assert.False(stored.Done.Task.IsCompleted);
                // After 300 ms the item has not run because of the delay. Update makes the queue
                // take stored work before the delay has passed.
                queue.Update();
                await Within(stored.Done.Task);
            }
        }

        private sealed class StoppableWork : IWorkItem, IDisposable
        {
            public readonly TaskCompletionSource<bool> Running = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            /// <summary>
            /// Written on the worker thread and read in Dispose on the test thread, hence volatile.
            /// </summary>
            private volatile bool executing;
            public bool Disposed, DisposedWhileRunning;

            public void Execute(BackgroundQueue queue, IProgress progress)
            {
                executing = true;
                Running.TrySetResult(true);
                SpinWait.SpinUntil(() => progress.IsCanceled, 10000);
                executing = false;
            }

            public void Dispose()
            {
                Disposed = true;
                DisposedWhileRunning |= executing;
            }
        }

        [Fact]
        public async Task BackgroundQueue_StopCancelsRunningWorkAndDisposesItOnlyWhenItHasReturned()
        {
            using (var queue = new ListQueue(1))
            {
                var work = new StoppableWork();
                queue.Add(work);
                await Within(work.Running.Task);

                // Stop cancels the progress, which ends the spin. The item is disposed only after
                // Execute has returned, so DisposedWhileRunning stays false.
                queue.Stop();
                Assert.True(work.Disposed);
                Assert.False(work.DisposedWhileRunning);
            }
        }

        [Fact]
        public async Task BackgroundQueueWorker_DisposeEndsItsThreadAndClearsWorkNotYetPickedUp()
        {
            using (var queue = new ListQueue(1, start: false))
            {
                var idle = new BackgroundQueueWorker(queue, "idle");
                var pool = new BackgroundQueueWorkerPool(new[] { idle });
                var work = new StoppableWork();
                idle.SetWork(pool.Get(), work);
                // The worker was never started. Disposing it disposes the work it had been given
                // and returns its pool handle, so the count is 1.
                idle.Dispose();
                Assert.True(work.Disposed);
                Assert.Equal(1, pool.UnusedItemsCount);

                // Disposed at once, mostly before its new thread has run a line.
                await Within(Task.Run(() =>
                {
                    // Starts and disposes each worker at once, twenty times. Within fails the test
                    // if any dispose hangs.
                    for (var i = 0; i < 20; i++)
                    {
                        var started = new BackgroundQueueWorker(queue, "started");
                        started.StartAsync();
                        started.Dispose();
                    }
                }));
            }
        }

        [Fact]
        public void BackgroundQueue_RejectsBadArgumentsAndASecondStart()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new ListQueue(0));
            using (var queue = new ListQueue(1))
            {
                // The constructor already started the queue, so a second Start throws. Stop on a
                // queue that was never started throws as well.
                Assert.Throws<InvalidOperationException>(() => queue.Start());
                Assert.Throws<ArgumentNullException>(() => queue.Add(null));
            }
            using (var notStarted = new ListQueue(1, start: false))
            {
                Assert.Throws<InvalidOperationException>(() => notStarted.Stop());
            }
        }

        private enum Light { Off, On, Broken }
        private enum SmallLight : byte { Off }

        [Fact]
        public async Task AtomicState_ReleasesAWaiterWhenItsStateIsSet()
        {
            var state = new AtomicState<Light>();
            var changes = 0;
            state.StateChanged += (s, e) => changes++;
            var waiter = state.WaitForStateAsync(Light.On);

            // This fails because the state is Off, not On, so the waiter stays pending.
            Assert.False(state.CompareExchange(Light.On, Light.Broken));
            Assert.False(waiter.IsCompleted);
            Assert.True(state.CompareExchange(Light.Off, Light.On));
            // ContinueWith waits only for the waiter to complete, whatever its outcome.
            await Within(waiter.ContinueWith(t => true));

            // Exchange returns the previous value. Setting On again raises no StateChanged, so the
            // count stays 1.
            Assert.Equal(Light.On, state.Exchange(Light.On));
            Assert.Equal(1, changes);
            // An enum backed by a byte is rejected when the state is constructed.
            Assert.Throws<InvalidOperationException>(() => new AtomicState<SmallLight>());
        }
    }
}
