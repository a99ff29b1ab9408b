/*
 * Lazily loads a value on a background task. The first read of Item starts LoadInBackground under
 * the lock and returns the default value; the task then stores the result, marks it loaded and
 * raises change notifications so bindings read Item again. Clear drops a loaded value so the next
 * read loads it anew. The lock guards all three fields, and notifications are raised outside it.
 */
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
        /// <summary>
        /// Guards _Item, _IsLoading and _ItemIsLoaded together, so readers always see them in a
        /// consistent state.
        /// </summary>
        private readonly object sync = new object();
        private T _Item;
        private bool _IsLoading;
        private bool _ItemIsLoaded;

        public event LSValueEventHandler<IIsLoading, bool> IsLoadingChanged;

        public bool CanClear
        {
            get { lock (this.sync) { return this._ItemIsLoaded; } }
        }

        public bool IsLoading
        {
            get { lock (this.sync) { return this._IsLoading; } }
        }

        /// <summary>
        /// Starts the load on the first read.
        /// </summary>
        public T Item
        {
            get
            {
                lock (this.sync)
                {
                    // The _IsLoading check keeps concurrent reads from starting a second load.
                    if (!this._ItemIsLoaded && !this._IsLoading)
                    {
                        this._IsLoading = true;
                        Task.Run(() => this.LoadInBackground());
                    }
                    return this._Item;
                }
            }
        }

        /// <summary>
        /// Non-generic access goes through the typed getter, so it also starts the load.
        /// </summary>
        object IAsyncLazy.Item => Item;

        public bool ItemIsLoaded
        {
            get { lock (this.sync) { return this._ItemIsLoaded; } }
        }

        /// <summary>
        /// The same as <see cref="Item"/>, for bindings.
        /// </summary>
        public T Value => Item;

        public void Clear()
        {
            lock (this.sync)
            {
                // While a load is running nothing is loaded yet, so Clear does nothing and that
                // load still completes.
                if (!this._ItemIsLoaded)
                {
                    return;
                }
                this._ItemIsLoaded = false;
                this._Item = default(T);
            }
            this.RaisePropertyChanged(nameof(ItemIsLoaded));
            this.RaisePropertyChanged(nameof(CanClear));
            this.RaisePropertyChanged(nameof(Item));
            this.RaisePropertyChanged(nameof(Value));
        }

        protected abstract T Load();

        private void LoadInBackground()
        {
            this.RaiseIsLoadingChanged(true);
            T loaded = default(T);
            try
            {
                loaded = this.Load();
            }
            catch (Exception ex)
            {
                // A failure is only traced; the default value is then stored as loaded, so no new
                // load starts until Clear.
                Trace.TraceWarning(GetType() + " could not load: " + ex.ToDetailedString());
            }
            lock (this.sync)
            {
                this._Item = loaded;
                this._ItemIsLoaded = true;
                this._IsLoading = false;
            }
            this.RaisePropertyChanged(nameof(Item));
            this.RaisePropertyChanged(nameof(Value));
            this.RaisePropertyChanged(nameof(ItemIsLoaded));
            this.RaisePropertyChanged(nameof(CanClear));
            // IsLoading turns false last, after the item notifications, so a listener on it
            // already sees the loaded value.
            this.RaiseIsLoadingChanged(false);
        }

        private void RaiseIsLoadingChanged(bool value)
        {
            this.RaisePropertyChanged(nameof(IsLoading));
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

        /// <summary>
        /// Runs the delegate on the background task.
        /// </summary>
        protected override T Load() => this.loader();
    }
}
