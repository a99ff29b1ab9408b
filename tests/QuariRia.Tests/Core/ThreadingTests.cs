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
        private static async Task<T> Within<T>(Task<T> task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(10000)));
            return await task;
        }

        [Fact]
        public async Task AppMutex_SecondStartForwardsItsArgumentsToTheFirst()
        {
            var name = "QuariRia-Tests-" + Guid.NewGuid().ToString("N");
            // The first instance lives as long as the process, as in App.Main.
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
            Assert.Throws<InvalidOperationException>(() => first.SendOpenCommand("x"));
        }

        private sealed class ListQueue : BackgroundQueue
        {
            public readonly ConcurrentQueue<IWorkItem> Stored = new ConcurrentQueue<IWorkItem>();
            public readonly ConcurrentBag<IProgress> Started = new ConcurrentBag<IProgress>();

            public ListQueue(int workers, bool start = true) : base(workers, "test", 0, 50, start) { }

            protected override void RemoveWorkItemFromStorage(IWorkItem item) { }
            protected override void SaveWorkItemToStorage(IWorkItem item) => Stored.Enqueue(item);
            protected override void UpdateWorkItemInStorage(IWorkItem item) { }
            protected override bool TryGetNextWorkItem(out IWorkItem item) => Stored.TryDequeue(out item);
            protected override void OnStartedWorker(IBackgroundQueueWorker worker, IWorkItem item, IProgress progress) => Started.Add(progress);
        }

        private sealed class CountingWork : IWorkItem
        {
            // The test goes on off the worker thread, which Stop waits for.
            public readonly TaskCompletionSource<string> Done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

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
                var late = new CountingWork();
                queue.Add(late);
                Assert.Same(late, Assert.Single(queue.Stored));
                Assert.False(late.Done.Task.IsCompleted);
            }
        }

        [Fact]
        public void BackgroundQueue_RejectsBadArgumentsAndASecondStart()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new ListQueue(0));
            using (var queue = new ListQueue(1))
            {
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

            Assert.False(state.CompareExchange(Light.On, Light.Broken));
            Assert.False(waiter.IsCompleted);
            Assert.True(state.CompareExchange(Light.Off, Light.On));
            await Within(waiter.ContinueWith(t => true));

            Assert.Equal(Light.On, state.Exchange(Light.On));
            Assert.Equal(1, changes);
            Assert.Throws<InvalidOperationException>(() => new AtomicState<SmallLight>());
        }
    }
}
