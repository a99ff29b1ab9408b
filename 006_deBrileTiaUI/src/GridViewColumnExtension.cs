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
    }
}
