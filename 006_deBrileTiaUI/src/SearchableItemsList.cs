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
        private ObservableCollection<T> items;
        private CancellationTokenSource loading;
        private string searchText;
        private T selectedItem;

        public event LSValueEventHandler<IIsLoading, bool> IsLoadingChanged;

        public bool IsLoading
        {
            get { lock (sync) { return loading != null; } }
        }

        /// <summary>
        /// Null while loading; the first read starts the load.
        /// </summary>
        public ObservableCollection<T> Items
        {
            get
            {
                CancellationTokenSource started = null;
                lock (sync)
                {
                    if (items == null && loading == null)
                    {
                        started = loading = new CancellationTokenSource();
                    }
                }
                if (started != null)
                {
                    RaiseIsLoadingChanged(true);
                    var token = started.Token;
                    Task.Run(() => Load(started, token));
                }
                lock (sync)
                {
                    return items;
                }
            }
            set
            {
                CancellationTokenSource cancelled;
                lock (sync)
                {
                    cancelled = loading;
                    loading = null;
                    items = value;
                }
                if (cancelled != null)
                {
                    cancelled.Cancel();
                    RaiseIsLoadingChanged(false);
                }
                RaisePropertyChanged(nameof(Items));
            }
        }

        IEnumerable IItemsList.Items => Items;

        IEnumerable<T> IItemsList<T, TSelectedValue>.Items => Items;

        public string SearchText
        {
            get => searchText;
            set
            {
                if (searchText == value)
                {
                    return;
                }
                searchText = value;
                RaisePropertyChanged(nameof(SearchText));
                Items = null;
            }
        }

        public T SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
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
                loaded = LoadItems(token, out _);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            lock (sync)
            {
                if (token.IsCancellationRequested || loading != source)
                {
                    return;
                }
                loading = null;
                items = loaded ?? new ObservableCollection<T>();
            }
            RaisePropertyChanged(nameof(Items));
            RaiseIsLoadingChanged(false);
            if (error != null)
            {
                OnLoadError(error);
            }
            else
            {
                OnLoaded(loaded);
            }
        }

        private void RaiseIsLoadingChanged(bool value)
        {
            RaisePropertyChanged(nameof(IsLoading));
            IsLoadingChanged?.Invoke(this, value);
        }
    }
}
