/*
 * Window for AuswahlDialog that combines a search text box, a filter expander and a list view set
 * up from an AuswahlInfos. The search box edits the infos' SearchText, and with it the view
 * model's search. Keyboard and button handlers confirm or cancel through SetDialogResultOrClose.
 * OK can be used only while the list has a selection.
 */
using de.BrileTia.Core.UI;
using de.BrileTia.Metro.Controls;
using de.BrileTia.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Data;
using ControlzEx;
using MahApps.Metro.Controls;
using de.BrileTia.UI.Dialogs;

namespace de.BrileTia.Metro.Dialogs
{
    internal partial class AuswahlDialogWindow : DialogWindowBase
    {
        public AuswahlDialogWindow(IDialogSettings settings, AuswahlInfos infos, bool multiselect, bool searchOnType) : base(settings)
        {
            // Infos is stored before InitializeComponent, so it is already set while the XAML
            // loads.
            this.Infos = infos;
            this.InitializeComponent();

            this.listView.SelectionMode = multiselect ? SelectionMode.Multiple : SelectionMode.Single;
            // The select-all and select-none buttons appear only in multi-select mode.
            this.listViewContainer.AdditionalButtonsVisibility = (multiselect == true) ? Visibility.Visible : Visibility.Collapsed;

            IAuswahlInfosExtension.InitAuswahlWindow(infos, this, this.searchText, this.listView, this.expander);

            // With searchOnType, every keystroke pushes the text to SearchText. Otherwise the text
            // is pushed only when the box loses focus.
            this.searchText.SetBinding(TextBox.TextProperty, new Binding(nameof(AuswahlInfos.SearchText)) { UpdateSourceTrigger = searchOnType ? UpdateSourceTrigger.PropertyChanged : UpdateSourceTrigger.LostFocus });
        }
        public AuswahlInfos Infos { get; }

        /// <summary>
        /// Comes from the view model's selection, while SelectedObjects comes from the list view's
        /// own selection.
        /// </summary>
        public object SelectedObject => ((IItemsList)this.Infos.ViewModel).SelectedItem;
        public IList SelectedObjects => this.listView.SelectedItems;

        protected void ExpandExpander()
        {
            this.expander.IsExpanded = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.SetDialogResultOrClose(false);
        }
        private void DialogWindowBase_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.SetDialogResultOrClose(false);
            }
            else if (e.Key == Key.Return && this.ok.IsEnabled)
            {
                this.SetDialogResultOrClose(true);
            }
        }
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ok.IsEnabled = this.listView.SelectedItem != null;
        }
        private void MetroWindow_Activated(object sender, EventArgs e)
        {
            // Each time the window is activated, focus returns to the search box.
            KeyboardNavigationEx.Focus(this.searchText);
        }
        /// <summary>
        /// Runs in the tunneling phase, before the focused text box sees the key. Marking Ctrl+A as
        /// handled makes it select all list items instead of the search text. This happens only
        /// when the list allows more than one selection.
        /// </summary>
        private void MetroWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.listView.SelectionMode != SelectionMode.Single)
            {
                if (e.Key == Key.A)
                {
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        this.listView.SelectAll();
                        e.Handled = true;
                    }
                }
            }
        }
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.SetDialogResultOrClose(true);
        }
        /// <summary>
        /// Tab moves from the search box into the list and selects the first item, if there is one,
        /// so Return can confirm right away.
        /// </summary>
        private void SearchText_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Tab)
            {
                return;
            }
            KeyboardNavigationEx.Focus(this.listView);
            if (this.listView.Items.Count > 0)
            {
                this.listView.SelectedIndex = 0;
            }
            e.Handled = true;
        }
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            this.listView.SelectAll();
        }
        private void SelectNone_Click(object sender, RoutedEventArgs e)
        {
            this.listView.UnselectAll();
        }
    }
}
