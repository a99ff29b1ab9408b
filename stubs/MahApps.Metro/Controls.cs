// STAND-IN: MahApps.Metro and ControlzEx are not served by the package registry. This assembly
// holds only the members the project uses, as plain WPF controls without the Metro look.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsPrefix("http://metro.mahapps.com/winfx/xaml/controls", "mah")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A plain window.
    /// </summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>
    /// An indeterminate progress bar in place of the ring.
    /// </summary>
    public class ProgressRing : ProgressBar
    {
        public ProgressRing()
        {
            IsIndeterminate = true;
        }
    }

    /// <summary>
    /// A plain tab control.
    /// </summary>
    public class MetroAnimatedSingleRowTabControl : TabControl
    {
    }

    /// <summary>
    /// Content with a pane that is open or closed.
    /// </summary>
    public class HamburgerMenu : ContentControl
    {
        public static readonly DependencyProperty IsPaneOpenProperty =
            DependencyProperty.Register(nameof(IsPaneOpen), typeof(bool), typeof(HamburgerMenu), new PropertyMetadata(false));

        public bool IsPaneOpen
        {
            get => (bool)GetValue(IsPaneOpenProperty);
            set => SetValue(IsPaneOpenProperty, value);
        }
    }
}

namespace ControlzEx
{
    public static class KeyboardNavigationEx
    {
        /// <summary>
        /// Gives <paramref name="element"/> the keyboard focus.
        /// </summary>
        public static void Focus(UIElement element)
        {
            element?.Focus();
        }
    }
}
