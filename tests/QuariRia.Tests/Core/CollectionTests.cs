/*
 * Tests three collection types through their public members and the protected hooks a subclass can
 * override. The pool tests hand out every item, let callers wait on the empty pool, and check how
 * releases, cancelled waiters and disposal decide where an item goes next. The mirror test changes
 * an observable source in each way it can and compares the converted copy, and the events it
 * raises, after each step. The last test checks that the singleton collection refuses a second
 * instance of a type and creates one on demand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using de.BrileTia.Core.Collection;
using Xunit;

namespace QuariRia.Tests.Core
{
    public class CollectionTests
    {
        [Fact]
        public async Task Pool_HandsOutItemsAndMakesAnEmptyPoolWaitForAReturn()
        {
            using (var pool = new Pool<string>(new[] { "a", "b" }))
            {
                var first = pool.Get();
                var second = pool.Get();
                Assert.Equal(0, pool.UnusedItemsCount);
                // On an empty pool TryGet returns null at once instead of waiting.
                Assert.Null(pool.TryGet());

                var waiting = pool.GetAsync();
                Assert.False(waiting.IsCompleted);
                // The release hands the item straight to the pending waiter, so the count stays 0
                // and the awaited task completes.
                first.Release();
                var third = await waiting;
                Assert.True(first.IsReleased);

                second.Dispose();
                // A second Dispose of the same handle must not return the item twice, so the count
                // is 1 and not 2.
                second.Dispose();
                Assert.Equal(1, pool.UnusedItemsCount);
                third.Dispose();
                Assert.Equal(2, pool.UnusedItemsCount);
            }
        }

        [Fact]
        public async Task Pool_CancelledWaiterIsSkippedAndDisposeCancelsWaiters()
        {
            // The pool is not in a using block because the test disposes it itself, while a waiter
            // is still pending.
            var pool = new Pool<string>(new[] { "a" });
            var held = pool.Get();
            var cancellation = new CancellationTokenSource();
            var cancelled = pool.GetAsync(PoolGetMode.Blocking, cancellation.Token);
            var waiting = pool.GetAsync();
            // Cancelled after both waiters queued, so the release must skip the first waiter and
            // serve the second.
            cancellation.Cancel();

            held.Release();
            Assert.True(cancelled.IsCanceled);
            var handle = await waiting;
            Assert.Equal(0, pool.UnusedItemsCount);

            var pending = pool.GetAsync();
            pool.Dispose();
            Assert.True(pending.IsCanceled);
            // After the pool is disposed, a released item does not come back, so the count stays
            // 0.
            handle.Release();
            Assert.Equal(0, pool.UnusedItemsCount);
        }

        private sealed class CancellingPool : Pool<string>
        {
            public CancellationTokenSource CancelOnHandout;
            public CancellingPool() : base(new[] { "a" }) { }
            /// <summary>
            /// Cancels the token while the handle for a waiter is being set up. The Get in the test
            /// runs this hook too, but CancelOnHandout is still null then.
            /// </summary>
            protected override void OnPoolItemHandleInitialized(PoolItemHandle<string> itemHandle) => CancelOnHandout?.Cancel();
        }

        [Fact]
        public void Pool_WaiterCancelledWhileItsHandleIsMadeLeavesTheItemInThePool()
        {
            using (var pool = new CancellingPool())
            {
                var held = pool.Get();
                var cancellation = new CancellationTokenSource();
                var waiting = pool.GetAsync(PoolGetMode.Blocking, cancellation.Token);
                pool.CancelOnHandout = cancellation;

                // The waiter is cancelled during its own hand-out, so it ends cancelled and the
                // item stays in the pool, counted as 1.
                held.Release();
                Assert.True(waiting.IsCanceled);
                Assert.Equal(1, pool.UnusedItemsCount);
            }
        }

        private sealed class Lengths : SynchronizedCollection<int, string>
        {
            public Lengths(ObservableCollection<string> source) : base(source) { }
            protected override int CreateItem(string item) => item.Length;
        }

        /// <summary>
        /// Replaces the whole content through the protected Items list, which raises no per-item
        /// events, and then raises a single Reset.
        /// </summary>
        private sealed class BulkCollection : ObservableCollection<string>
        {
            public void ReplaceAll(params string[] items)
            {
                Items.Clear();
                foreach (var item in items) { Items.Add(item); }
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        [Fact]
        public void SynchronizedCollection_MirrorsAddsRemovesAndMovesConverted()
        {
            var source = new BulkCollection { "a", "bb" };
            using (var mirror = new Lengths(source))
            {
                var actions = new List<NotifyCollectionChangedAction>();
                mirror.CollectionChanged += (s, e) => actions.Add(e.Action);

                source.Add("cccc");
                // Traced: the source starts as "a","bb", giving 1,2. Adding "cccc" gives 1,2,4,
                // and inserting "ddd" at 0 gives 3,1,2,4.
                source.Insert(0, "ddd");
                Assert.Equal(new[] { 3, 1, 2, 4 }, mirror);
                source.Move(0, 3);
                Assert.Equal(new[] { 1, 2, 4, 3 }, mirror);
                // Removing index 1 gives 1,4,3, and setting index 0 to "eeeee" gives 5,4,3.
                source.RemoveAt(1);
                source[0] = "eeeee";
                Assert.Equal(new[] { 5, 4, 3 }, mirror);
                source.Clear();
                Assert.Empty(mirror);

                // One event per source change, of the same kind. Clear arrives as a Reset.
                Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Move,
                    NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Replace, NotifyCollectionChangedAction.Reset }, actions.ToArray());
                Assert.ThrowsAny<NotSupportedException>(() => ((ICollection<int>)mirror).Add(1));

                // After a Reset the mirror is rebuilt from the source as 3,1, and later single
                // changes still line up with it.
                source.ReplaceAll("fff", "g");
                Assert.Equal(new[] { 3, 1 }, mirror);
                source.RemoveAt(1);
                Assert.Equal(new[] { 3 }, mirror);
            }
            // A change to the source after the mirror is disposed must not throw.
            source.Add("after dispose");
        }

        [Fact]
        public void SingletonCollection_KeepsOneInstancePerType()
        {
            var singletons = new SingletonCollection<object>((object)new List<string>());
            Assert.Throws<InvalidOperationException>(() => singletons.Add(new List<string>()));
            Assert.Throws<ArgumentException>(() => new SingletonCollection<IDisposable>().Add(typeof(string), null));
            // Get for a type not yet held creates an instance and returns that same instance
            // again. The count of 2 is the list plus the StringBuilder.
            Assert.Same(singletons.Get(typeof(System.Text.StringBuilder)), singletons.Get(typeof(System.Text.StringBuilder)));
            Assert.Equal(2, singletons.Count);
        }
    }
}
