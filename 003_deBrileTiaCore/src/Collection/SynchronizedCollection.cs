/*
 * Mirrors an observable source collection as a read-only list whose items CreateItem builds from
 * the source items. Init subscribes to the source's CollectionChanged event and converts the
 * current items. After that, each Add, Remove, Replace, Move and Reset of the source is replayed
 * on the internal list at the same indexes. Each replayed item calls OnItemAdded or OnItemRemoved
 * and raises its own CollectionChanged event, except that Reset raises one event. Every mutating
 * IList member throws, so the source is the only way to change the contents, and Dispose
 * unsubscribes from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using de.BrileTia.Core.UI;

namespace de.BrileTia.Core.Collection
{
    /// <summary>
    /// Identity variant: each source item is stored as it is.
    /// </summary>
    public class SynchronizedCollection<T> : SynchronizedCollection<T, T>
    {
        public SynchronizedCollection(ObservableCollection<T> watchedCollection) : base(watchedCollection)
        {
        }

        protected override T CreateItem(T item)
        {
            return item;
        }
    }
    /// <summary>
    /// Variant whose source is an ObservableCollection; with the parameterless constructor, the
    /// subclass must call Init itself.
    /// </summary>
    public abstract class SynchronizedCollection<T, TWatched> : SynchronizedCollection<T, TWatched, ObservableCollection<TWatched>>
    {
        public SynchronizedCollection(ObservableCollection<TWatched> watchedCollection): base(watchedCollection)
        {
        }

        public SynchronizedCollection()
        {
        }
    }

    public abstract class SynchronizedCollection<T, TWatched, TCollection>: NotifyBase, IList<T>, IReadOnlyList<T>, INotifyCollectionChanged, IDisposable
        where TCollection: INotifyCollectionChanged, IReadOnlyCollection<TWatched>
    {
        private class SynchronizedCollectionIsReadOnlyException: NotSupportedException
        {
            public SynchronizedCollectionIsReadOnlyException():base("A SynchronizedCollection collection is read-only!") { }
        }

        private bool isDisposed;
        /// <summary>
        /// Kept index-aligned with WatchedCollection: the item at position i was built from the
        /// source item at position i, and every branch of the event handler applies source indexes
        /// directly to it.
        /// </summary>
        private List<T> internalCollection = new List<T>();

        public SynchronizedCollection(TCollection watchedCollection)
        {
            this.Init(watchedCollection);
        }

        /// <summary>
        /// Leaves the collection empty and unsubscribed; Init must run before use, since
        /// Dispose(true) reads WatchedCollection.
        /// </summary>
        protected SynchronizedCollection()
        {
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get
            {
                return this.internalCollection.Count;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }
        protected TCollection WatchedCollection
        {
            get; private set;
        }

        /// <summary>
        /// The public indexer is read-only; the explicit IList setter below throws.
        /// </summary>
        public T this[int index]
        {
            get
            {
                return this.internalCollection[index];
            }
        }

        T IList<T>.this[int index]
        {
            get
            {
                return this.internalCollection[index];
            }

            set
            {
                throw new SynchronizedCollectionIsReadOnlyException();
            }
        }

        public bool Contains(T item)
        {
            return this.internalCollection.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            this.internalCollection.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Only unsubscribes from the source: items built by CreateItem stay in the list and get no
        /// OnItemRemoved call.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.internalCollection.GetEnumerator();
        }

        /// <summary>
        /// Called once for each source item that enters the mirror, including on every Reset
        /// rebuild; earlier results are not reused.
        /// </summary>
        protected abstract T CreateItem(TWatched item);

        public int IndexOf(T item)
        {
            return this.internalCollection.IndexOf(item);
        }

        void ICollection<T>.Add(T item)
        {
            throw new SynchronizedCollectionIsReadOnlyException();
        }

        void ICollection<T>.Clear()
        {
            throw new SynchronizedCollectionIsReadOnlyException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.internalCollection.GetEnumerator();
        }

        void IList<T>.Insert(int index, T item)
        {
            throw new SynchronizedCollectionIsReadOnlyException();
        }

        bool ICollection<T>.Remove(T item)
        {
            throw new SynchronizedCollectionIsReadOnlyException();
        }

        void IList<T>.RemoveAt(int index)
        {
            throw new SynchronizedCollectionIsReadOnlyException();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.isDisposed)
            {
                return;
            }

            this.isDisposed = true;
            if(disposing)
            {
                // Only an explicit Dispose detaches from the source; with disposing false the
                // handler stays attached.
                WatchedCollection.CollectionChanged -= this.WatchedCollection_CollectionChanged;
            }
        }

        /// <summary>
        /// Subscribes first, then converts each existing item in source order. It calls OnItemAdded
        /// for each item but raises no CollectionChanged event for this initial fill.
        /// </summary>
        protected void Init(TCollection watchedCollection)
        {
            if(watchedCollection == null)
            {
                throw new ArgumentNullException(nameof(watchedCollection));
            }

            this.WatchedCollection = watchedCollection;
            this.WatchedCollection.CollectionChanged += this.WatchedCollection_CollectionChanged;
            foreach(var watchedItem in watchedCollection)
            {
                var item = this.CreateItem(watchedItem);

                this.internalCollection.Add(item);
                this.OnItemAdded(watchedItem, item);
            }
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            this.CollectionChanged?.Invoke(this, args);
        }

        protected virtual void OnItemAdded(TWatched watchedItem, T item)
        {
        }

        protected virtual void OnItemRemoved(T item)
        {
        }

        /// <summary>
        /// Count changes raise PropertyChanged through NotifyBase; Replace and Move leave Count
        /// unchanged and do not raise it.
        /// </summary>
        private void RaiseCountChanged()
        {
            RaisePropertyChanged(nameof(Count));
        }

        private void WatchedCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each new item is inserted at NewStartingIndex + n and gets its own event.
                    // Example: two items added at 3 go in at 3 and 4.
                    for (var n = 0; n < e.NewItems.Count; n++)
                    {
                        var watchedItem = (TWatched)e.NewItems[n];
                        var item = this.CreateItem(watchedItem);
                        var index = e.NewStartingIndex + n;

                        this.internalCollection.Insert(index, item);
                        this.OnItemAdded(watchedItem, item);
                        this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
                    }

                    this.RaiseCountChanged();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removes from the highest index down so lower indexes stay valid; only the
                    // count and start of OldItems are used. Example: removing 2 items at 5 removes
                    // index 6, then index 5.
                    for (var n = e.OldStartingIndex + e.OldItems.Count - 1; n >= e.OldStartingIndex; n--)
                    {
                        var item = this.internalCollection[n];

                        this.internalCollection.RemoveAt(n);
                        this.OnItemRemoved(item);
                        this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, n));
                    }

                    this.RaiseCountChanged();
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // The old item comes from the mirror rather than from OldItems, so
                    // OnItemRemoved receives the built item, and it runs before OnItemAdded for
                    // each index.
                    for (var n = 0; n < e.OldItems.Count; n++)
                    {
                        var oldItem = this.internalCollection[e.OldStartingIndex + n];
                        var watchedItem = (TWatched)e.NewItems[n];
                        var item = this.CreateItem(watchedItem);
                        var index = e.OldStartingIndex + n;

                        this.internalCollection[index] = item;
                        this.OnItemRemoved(oldItem);
                        this.OnItemAdded(watchedItem, item);
                        this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    // Moves in two passes: it first removes the block from its old indexes,
                    // highest first, then inserts it at NewStartingIndex in order. Example: one
                    // item moved from 1 to 4 is removed at 1 and inserted at 4. Items are neither
                    // rebuilt nor passed to the hooks.
                    var oldItems = new T[e.OldItems.Count];
                    for (var n = e.OldItems.Count - 1; n >= 0; n--)
                    {
                        var index = e.OldStartingIndex + n;
                        var oldItem = this.internalCollection[index];

                        oldItems[n] = oldItem;
                        this.internalCollection.RemoveAt(index);
                    }

                    for (var n = 0; n < oldItems.Length; n++)
                    {
                        var oldItem = oldItems[n];
                        var index = e.NewStartingIndex + n;

                        this.internalCollection.Insert(index, oldItem);
                        // Each event carries the item's new index together with its matching old
                        // index.
                        this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, oldItem, index, e.OldStartingIndex + n));
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    var oldInternalCollection = this.internalCollection;
                    // Swapped for an empty list before the hooks run, so hooks already see the
                    // cleared state; items remaining in the watched collection after a reset are
                    // then added again.
                    this.internalCollection = new List<T>();

                    foreach (var oldItem in oldInternalCollection)
                    {
                        this.OnItemRemoved(oldItem);
                    }

                    // Rebuilt items get OnItemAdded but no per-item CollectionChanged event;
                    // listeners receive only the single Reset event below.
                    foreach (var watchedItem in this.WatchedCollection)
                    {
                        var item = this.CreateItem(watchedItem);

                        this.internalCollection.Add(item);
                        this.OnItemAdded(watchedItem, item);
                    }

                    this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    this.RaiseCountChanged();
                    break;

                default:
                    // Any other action throws from inside the source's event raise.
                    throw new ArgumentException($"Action {e.Action} not handled or invalid!");
            }
        }
    }
}
