/*
 * Declares an ItemsControl that wraps each item in an InputLabelViewerItem, a content control with
 * its own default style key, so both types pick up their own theme styles.
 */
using System.Windows.Controls;

namespace de.BrileTia.UI.Controls
{
    public class InputLabelViewer : ItemsControl
    {
        static InputLabelViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputLabelViewer),
                new System.Windows.FrameworkPropertyMetadata(typeof(InputLabelViewer)));
        }

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new InputLabelViewerItem();
        }

        /// <summary>
        /// An item that already is an InputLabelViewerItem serves as its own container, so it is
        /// not wrapped a second time.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is InputLabelViewerItem;
        }
    }

    public class InputLabelViewerItem : ContentControl
    {
        static InputLabelViewerItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputLabelViewerItem),
                new System.Windows.FrameworkPropertyMetadata(typeof(InputLabelViewerItem)));
        }
    }
}
