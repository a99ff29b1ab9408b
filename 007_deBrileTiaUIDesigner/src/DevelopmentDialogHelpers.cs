/*
 * Declares an inherited boolean flag, false by default. A host sets it on a root element so that
 * every descendant reports being hosted in a development dialog, and the grid-line helper then
 * acts outside design mode.
 */
using System.Windows;

namespace de.BrileTia.UI.Designer
{
    public static class DevelopmentDialogHelpers
    {
        #region IsHostedInDevelopmentDialog

        public static readonly DependencyProperty IsHostedInDevelopmentDialogProperty =
            DependencyProperty.RegisterAttached("IsHostedInDevelopmentDialog", typeof(bool), typeof(DevelopmentDialogHelpers),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetIsHostedInDevelopmentDialog(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsHostedInDevelopmentDialogProperty);
        }

        public static void SetIsHostedInDevelopmentDialog(DependencyObject obj, bool value)
        {
            obj.SetValue(IsHostedInDevelopmentDialogProperty, value);
        }

        #endregion
    }
}
