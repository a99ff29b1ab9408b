/*
 * Builds the grid's columns in code from the QuickViewColumn list, one bound column per property,
 * then shows the items with either OK and Cancel or only a Close button. Editing is possible only
 * in columns that are not read-only. OK commits the row being edited before it sets the result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using de.BrileTia.UI.Dialogs;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// A grid of items with one column per <see cref="QuickViewColumn"/>, and OK and Cancel or just
    /// Close.
    /// </summary>
    internal partial class TableResultDialogWindow : DialogWindowBase
    {
        public TableResultDialogWindow(IDialogSettings settings, IEnumerable items, IEnumerable<QuickViewColumn> columns, bool showOkayCancelButtons)
            : base(settings)
        {
            this.InitializeComponent();
            foreach (var column in columns)
            {
                // Binds by property name; read-only columns bind one way, and editable ones write
                // back on every change rather than when focus leaves.
                var binding = new Binding(column.Property.Name)
                {
                    Mode = column.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                // bool and bool? properties get a check box, every other type a text column.
                DataGridBoundColumn gridColumn = column.Property.PropertyType == typeof(bool) || column.Property.PropertyType == typeof(bool?)
                    ? new DataGridCheckBoxColumn()
                    : (DataGridBoundColumn)new DataGridTextColumn();
                gridColumn.Header = column.Caption;
                gridColumn.Binding = binding;
                gridColumn.IsReadOnly = column.IsReadOnly;
                this.grid.Columns.Add(gridColumn);
            }
            this.grid.ItemsSource = items;

            this.okButton.Visibility = this.cancelButton.Visibility = showOkayCancelButtons ? Visibility.Visible : Visibility.Collapsed;
            this.closeButton.Visibility = showOkayCancelButtons ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.grid.CommitEdit(DataGridEditingUnit.Row, true);
            this.SetDialogResultOrClose(true);
        }
    }
}
