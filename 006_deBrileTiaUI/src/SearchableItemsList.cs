/*
 * Keeps an item list that is loaded in the background for the current search text and can be
 * cancelled. Reading Items with no list and no load running creates a CancellationTokenSource
 * under the lock and runs Load on the thread pool. Load calls the subclass's LoadItems and
 * publishes the result only if its source is still the current one. Setting Items or SearchText
 * clears and cancels that source, so a late result is dropped. sync guards _Items and loading, and
 * events are raised outside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using de.BrileTia.Core;
using de.BrileTia.Core.UI;

namespace de.BrileTia.UI
{
    /// <summary>
    /// A list view model whose items are loaded in the background for the current search text.
    /// </summary>
    public interface ISearchableItemsList : IItemsList, IIsLoading, System.ComponentModel.INotifyPropertyChanged
    {
        string SearchText { get; set; }
    }

    /// <summary>
    /// Loads its items through <see cref="LoadItems"/> on a background task when they are first
    /// read; setting <see cref="Items"/> to null or changing <see cref="SearchText"/> loads them
    /// again, and a load that was overtaken by a newer one is dropped.
    /// </summary>
    public abstract class SearchableItemsList<T, TSelectedValue> : NotifyBase, ISearchableItemsList, IItemsList<T, TSelectedValue>
    {
        private readonly object sync = new object();
        private ObservableCollection<T> _Items;
        /// <summary>
        /// The source of the running load, or null when none runs; IsLoading is derived from it,
        /// and Load compares against it to tell whether it is still current.
        /// </summary>
        private CancellationTokenSource loading;
        private string _SearchText;
        private T _SelectedItem;

        public event LSValueEventHandler<IIsLoading, bool> IsLoadingChanged;

        public bool IsLoading
        {
            get { lock (this.sync) { return this.loading != null; } }
        }

        /// <summary>
        /// Null while loading; the first read starts the load.
        /// </summary>
        public ObservableCollection<T> Items
        {
            get
            {
                CancellationTokenSource started = null;
                lock (this.sync)
                {
                    // A null list with a load running means loading is under way, so a second read
                    // returns null without starting another load.
                    if (this._Items == null && this.loading == null)
                    {
                        started = this.loading = new CancellationTokenSource();
                    }
                }
                if (started != null)
                {
                    // Raised after leaving the lock, so handler code never runs while the lock is
                    // held.
                    this.RaiseIsLoadingChanged(true);
                    var token = started.Token;
                    Task.Run(() => this.Load(started, token));
                }
                lock (this.sync)
                {
                    // Right after a load starts this is still null; the loaded list arrives
                    // through the Items change notice raised by Load.
                    return this._Items;
                }
            }
            set
            {
                CancellationTokenSource cancelled;
                lock (this.sync)
                {
                    cancelled = this.loading;
                    this.loading = null;
                    this._Items = value;
                }
                if (cancelled != null)
                {
                    cancelled.Cancel();
                    // Only a load that was actually running reports IsLoading false here, because
                    // Load returns without raising it once it has been cancelled.
                    this.RaiseIsLoadingChanged(false);
                }
                this.RaisePropertyChanged(nameof(Items));
            }
        }

        IEnumerable IItemsList.Items => Items;

        IEnumerable<T> IItemsList<T, TSelectedValue>.Items => Items;

        public string SearchText
        {
            get => this._SearchText;
            set
            {
                if (this._SearchText == value)
                {
                    return;
                }
                this._SearchText = value;
                this.RaisePropertyChanged(nameof(SearchText));
                // Cancels any running load and clears the list; the new search then loads on the
                // next read of Items, for example by a reader reacting to this change notice.
                this.Items = null;
            }
        }

        public T SelectedItem
        {
            get => this._SelectedItem;
            set
            {
                this._SelectedItem = value;
                this.RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        object IItemsList.SelectedItem => SelectedItem;

        protected abstract ObservableCollection<T> LoadItems(CancellationToken token, out long totalItemsCount);

        protected virtual void OnLoaded(ObservableCollection<T> items)
        {
        }

        protected virtual void OnLoadError(Exception ex)
        {
        }

        private void Load(CancellationTokenSource source, CancellationToken token)
        {
            ObservableCollection<T> loaded = null;
            Exception error = null;
            try
            {
                // An exception is held back, so the state is settled before OnLoadError runs; the
                // total count is not used.
                loaded = this.LoadItems(token, out _);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            lock (this.sync)
            {
                // Example: a load for "a" that is still running when "ab" is set finds loading
                // changed, either null or the newer source, and returns without touching _Items.
                if (token.IsCancellationRequested || this.loading != source)
                {
                    return;
                }
                this.loading = null;
                // After an error or a null result the list is empty rather than null, so the next
                // read of Items does not start the load again.
                this._Items = loaded ?? new ObservableCollection<T>();
            }
            // These notices and the callbacks below run on the thread-pool thread; OnLoaded
            // receives LoadItems's own result, which may be null.
            this.RaisePropertyChanged(nameof(Items));
            this.RaiseIsLoadingChanged(false);
            if (error != null)
            {
                this.OnLoadError(error);
            }
            else
            {
                this.OnLoaded(loaded);
            }
        }

        private void RaiseIsLoadingChanged(bool value)
        {
            this.RaisePropertyChanged(nameof(IsLoading));
            IsLoadingChanged?.Invoke(this, value);
        }
    }
}
