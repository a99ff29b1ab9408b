using System.Windows;
using System.Windows.Controls;

namespace de.BrileTia.Metro.Controls
{
    /// <summary>
    /// Holds an editable item list; its content shows the list's additional buttons as
    /// <see cref="AdditionalButtonsVisibility"/> says.
    /// </summary>
    public class EditItemsListContainer : ContentControl
    {
        public static readonly DependencyProperty AdditionalButtonsVisibilityProperty =
            DependencyProperty.Register(nameof(AdditionalButtonsVisibility), typeof(Visibility), typeof(EditItemsListContainer), new PropertyMetadata(Visibility.Visible));

        public Visibility AdditionalButtonsVisibility
        {
            get => (Visibility)GetValue(AdditionalButtonsVisibilityProperty);
            set => SetValue(AdditionalButtonsVisibilityProperty, value);
        }
    }
}
