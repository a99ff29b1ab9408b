using System;
using System.Diagnostics;
using System.Threading.Tasks;
using de.BrileTia.Core;
using de.BrileTia.Core.UI;

namespace de.BrileTia.UI
{
    /// <summary>
    /// A value that is loaded once, on a background task, when it is first read. Until then
    /// <see cref="Item"/> is the default value and <see cref="IsLoading"/> is true; a failed load
    /// leaves the default value.
    /// </summary>
    public abstract class AsyncLazyBase<T> : NotifyBase, IAsyncLazy<T>
    {
        private readonly object sync = new object();
        private T item;
        private bool isLoading;
        private bool itemIsLoaded;

        public event LSValueEventHandler<IIsLoading, bool> IsLoadingChanged;

        public bool CanClear
        {
            get { lock (sync) { return itemIsLoaded; } }
        }

        public bool IsLoading
        {
            get { lock (sync) { return isLoading; } }
        }

        /// <summary>
        /// Starts the load on the first read.
        /// </summary>
        public T Item
        {
            get
            {
                lock (sync)
                {
                    if (!itemIsLoaded && !isLoading)
                    {
                        isLoading = true;
                        Task.Run(() => LoadInBackground());
                    }
                    return item;
                }
            }
        }

        object IAsyncLazy.Item => Item;

        public bool ItemIsLoaded
        {
            get { lock (sync) { return itemIsLoaded; } }
        }

        /// <summary>
        /// The same as <see cref="Item"/>, for bindings.
        /// </summary>
        public T Value => Item;

        public void Clear()
        {
            lock (sync)
            {
                if (!itemIsLoaded)
                {
                    return;
                }
                itemIsLoaded = false;
                item = default(T);
            }
            RaisePropertyChanged(nameof(ItemIsLoaded));
            RaisePropertyChanged(nameof(CanClear));
            RaisePropertyChanged(nameof(Item));
            RaisePropertyChanged(nameof(Value));
        }

        protected abstract T Load();

        private void LoadInBackground()
        {
            RaiseIsLoadingChanged(true);
            T loaded = default(T);
            try
            {
                loaded = Load();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(GetType() + " could not load: " + ex.ToDetailedString());
            }
            lock (sync)
            {
                item = loaded;
                itemIsLoaded = true;
                isLoading = false;
            }
            RaisePropertyChanged(nameof(Item));
            RaisePropertyChanged(nameof(Value));
            RaisePropertyChanged(nameof(ItemIsLoaded));
            RaisePropertyChanged(nameof(CanClear));
            RaiseIsLoadingChanged(false);
        }

        private void RaiseIsLoadingChanged(bool value)
        {
            RaisePropertyChanged(nameof(IsLoading));
            IsLoadingChanged?.Invoke(this, value);
        }
    }

    public class AsyncLazy<T> : AsyncLazyBase<T>
    {
        private readonly Func<T> loader;

        public AsyncLazy(Func<T> loader)
        {
            this.loader = loader ?? throw new ArgumentNullException(nameof(loader));
        }

        protected override T Load() => loader();
    }
}
