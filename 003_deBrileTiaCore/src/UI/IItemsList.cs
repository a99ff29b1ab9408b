using System.Collections;
using System.Collections.Generic;

namespace de.BrileTia.Core.UI
{
    /// <summary>
    /// A list of items with one selected item.
    /// </summary>
    public interface IItemsList
    {
        IEnumerable Items { get; }
        object SelectedItem { get; }
    }

    /// <typeparam name="TSelectedValue">The type of the value that the selected item stands for.</typeparam>
    public interface IItemsList<T, TSelectedValue> : IItemsList
    {
        new IEnumerable<T> Items { get; }
    }

    public interface IIsLoading
    {
        bool IsLoading { get; }
        event LSValueEventHandler<IIsLoading, bool> IsLoadingChanged;
    }

    /// <summary>
    /// A value that is loaded in the background when first read.
    /// </summary>
    public interface IAsyncLazy : IIsLoading
    {
        bool CanClear { get; }

        /// <summary>
        /// The loaded value, or null while it is loading.
        /// </summary>
        object Item { get; }

        /// <summary>
        /// Drops the value, so that the next read loads it again.
        /// </summary>
        void Clear();
    }

    public interface IAsyncLazy<out T> : IAsyncLazy
    {
        new T Item { get; }
    }
}
