/*
 * View model that lists every changelog from the dialog's sources, reloads when the source
 * collection changes, and reports both loads and load errors.
 */
using de.BrileTia.Core;
using de.BrileTia.Metro.Dialogs;
using de.BrileTia.UI;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace de.BrileTia.Updater.Net45.Dialogs
{
    class ChangeLogViewViewModel : SearchableItemsList<IChangeLog, string>
    {
        public ChangeLogViewViewModel(ChangeLogViewDialog dialogSettings)
        {
            DialogSettings = dialogSettings;
            // This subscription lets the dialog's collection call into the view model until the
            // handler is removed.
            DialogSettings.Sources.Changed += Sources_Changed;
        }

        /// <summary>
        /// Clearing Items makes the list load again from the current sources. The window removes
        /// this handler when it closes.
        /// </summary>
        internal void Sources_Changed(object sender, EventArgs e) => Items = null;

        public ChangeLogViewDialog DialogSettings { get; }

        /// <summary>
        /// Flattens the sources in collection order, keeping each source's own order.
        /// totalItemsCount is simply the number collected, since nothing is paged.
        /// </summary>
        protected override ObservableCollection<IChangeLog> LoadItems(CancellationToken token, out long totalItemsCount)
        {
            var list = new ObservableCollection<IChangeLog>();
            foreach (var source in DialogSettings.Sources)
            {
                foreach (var logs in source.GetChangeLogs())
                    list.Add(logs);
            }

            totalItemsCount = list.Count;
            return list;
        }


        public event EventHandler<ObservableCollection<IChangeLog>> ItemsLoaded;
        protected override void OnLoaded(ObservableCollection<IChangeLog> items)
        {
            base.OnLoaded(items);
            // Raised after the base handling, so listeners see the loaded list.
            this.ItemsLoaded?.Invoke(this, items);
        }


        protected override void OnLoadError(Exception ex)
        {
            MetroMessageBox.ShowError(ex, MessageBoxButton.OK);
        }
    }
}
