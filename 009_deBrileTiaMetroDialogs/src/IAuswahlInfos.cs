using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using de.BrileTia.UI;
using de.BrileTia.UI.SaveWindowState;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// What a selection dialog shows: the columns, the view model with the items and the search
    /// text, and an optional filter element.
    /// </summary>
    public interface IAuswahlInfos
    {
        UIElement FilterElement { get; }

        Style ListViewStyle { get; }

        string SearchText { get; set; }

        string SelectedValuePath { get; }

        Style TextBoxStyle { get; }

        ISearchableItemsList ViewModel { get; }

        IEnumerable<AuswahlBaseColumnInfo> GetColumns();
    }

    /// <summary>
    /// A filter element whose settings are saved with the dialog's window state.
    /// </summary>
    public interface IAuswahlInfoFilterSettings
    {
        object GetSettings();

        void RestoreSettings(object settings);
    }

    public static class IAuswahlInfosExtension
    {
        /// <summary>
        /// Binds the window to <paramref name="infos"/>: the list gets the columns, items and
        /// selection of the view model, the expander the filter element (and is hidden without
        /// one), and the filter's settings are saved and restored with the window state.
        /// </summary>
        public static void InitAuswahlWindow(this IAuswahlInfos infos, Window window, TextBox textBox, ListView listView, Expander expander)
        {
            window.DataContext = infos;

            var view = new GridView();
            foreach (var column in infos.GetColumns())
            {
                view.Columns.Add(column.ToGridViewColumn());
            }
            listView.View = view;
            listView.EnableGridColumnSorting();
            listView.SelectedValuePath = infos.SelectedValuePath;
            listView.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(IAuswahlInfos.ViewModel) + "." + nameof(ISearchableItemsList.Items)));
            listView.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty,
                new Binding(nameof(IAuswahlInfos.ViewModel) + ".SelectedItem") { Mode = BindingMode.TwoWay });
            if (infos.ListViewStyle != null)
            {
                listView.Style = infos.ListViewStyle;
            }
            if (infos.TextBoxStyle != null)
            {
                textBox.Style = infos.TextBoxStyle;
            }

            expander.Content = infos.FilterElement;
            expander.Visibility = infos.FilterElement == null ? Visibility.Collapsed : Visibility.Visible;

            var states = SaveWindowStates.GetSaveWindowStates(window, false);
            if (states != null && infos is AuswahlInfos auswahlInfos)
            {
                states.AdditionalDataLoadedEvent += (s, e) => auswahlInfos.RestoreWindowSettings(e.Value);
                states.PreviewSaveEvent += (s, e) => e.Value.Additional = auswahlInfos.GetWindowSettings();
            }
        }
    }
}
