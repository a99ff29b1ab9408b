using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace de.BrileTia.UI
{
    /// <summary>
    /// The property a GridView column sorts its list by.
    /// </summary>
    public static class GridViewColumnExtension
    {
        public static readonly DependencyProperty GridColumnSortPropertyNameProperty =
            DependencyProperty.RegisterAttached("GridColumnSortPropertyName", typeof(string), typeof(GridViewColumnExtension));

        public static void SetGridColumnSortPropertyName(this GridViewColumn column, string propertyName)
        {
            column.SetValue(GridColumnSortPropertyNameProperty, propertyName);
        }

        /// <summary>
        /// A click on the header of a column with a sort property sorts the list by it; a second
        /// click on the same column reverses the order.
        /// </summary>
        public static void EnableGridColumnSorting(this ListView listView)
        {
            listView.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                var propertyName = (e.OriginalSource as GridViewColumnHeader)?.Column?.GetValue(GridColumnSortPropertyNameProperty) as string;
                if (propertyName == null)
                {
                    return;
                }
                var sorts = listView.Items.SortDescriptions;
                var direction = sorts.Count == 1 && sorts[0].PropertyName == propertyName && sorts[0].Direction == ListSortDirection.Ascending
                    ? ListSortDirection.Descending
                    : ListSortDirection.Ascending;
                sorts.Clear();
                sorts.Add(new SortDescription(propertyName, direction));
            }));
        }
    }
}
