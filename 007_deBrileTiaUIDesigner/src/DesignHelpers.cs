/*
 * Attached properties that change how elements look only in a visual designer: grid lines on
 * Grids, an image or brush background on Controls, and a forced Visibility on any UIElement. Each
 * changed callback first checks the target type and design mode and otherwise does nothing, so the
 * same markup has no effect at runtime. The grid-line switch also acts when the inherited
 * development-dialog flag from DevelopmentDialogHelpers is set on an ancestor. While an image path
 * is set, the brush background is skipped.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace de.BrileTia.UI.Designer
{
    public static class DesignHelpers
    {
        /// <summary>
        /// Group name that the Category attribute on each getter uses to list these properties
        /// together in the designer's property grid.
        /// </summary>
        public const string CategoryName = "LS Design-Helfer";

        #region ShowGridLines

        /// <summary>
        /// Because the property inherits, a value set on a window or panel reaches every nested
        /// Grid, and the callback runs on each element whose inherited value changes. Null, the
        /// default, means the Grid's own ShowGridLines is left alone.
        /// </summary>
        public static readonly DependencyProperty ShowGridLinesProperty =
            DependencyProperty.RegisterAttached("ShowGridLines", typeof(bool?), typeof(DesignHelpers),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, ShowGridLinesChanged));

        [Category(CategoryName)]
        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        public static bool? GetShowGridLines(DependencyObject obj)
        {
            return (bool?)obj.GetValue(ShowGridLinesProperty);
        }

        public static void SetShowGridLines(DependencyObject obj, bool? value)
        {
            obj.SetValue(ShowGridLinesProperty, value);
        }

        private static void ShowGridLinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Grid g))
                return;
            if (!DesignerProperties.GetIsInDesignMode(g) && !DevelopmentDialogHelpers.GetIsHostedInDevelopmentDialog(d))
                return;
            // A null value, such as after clearing, keeps whatever ShowGridLines the Grid already
            // has instead of resetting it to false.
            bool? value = GetShowGridLines(g);
            if (value != null)
                g.ShowGridLines = value.Value;
        }

        #endregion

        #region Image Background

        /// <summary>
        /// Holds an image path as a string and does not inherit, so only the control it is set on
        /// gets the image.
        /// </summary>
        public static readonly DependencyProperty ImageBackgroundProperty =
            DependencyProperty.RegisterAttached("ImageBackground", typeof(string), typeof(DesignHelpers),
                new PropertyMetadata(null, ImageBackgroundChanged));

        [Category(CategoryName)]
        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        public static string GetImageBackground(DependencyObject obj)
        {
            return (string)obj.GetValue(ImageBackgroundProperty);
        }

        public static void SetImageBackground(DependencyObject obj, string value)
        {
            obj.SetValue(ImageBackgroundProperty, value);
        }

        private static void ImageBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Control c))
                return;
            if (!DesignerProperties.GetIsInDesignMode(c))
                return;
            // Null clears the background again; a relative path is taken relative to the
            // application.
            if (e.NewValue == null)
            {
                c.ClearValue(Control.BackgroundProperty);
                return;
            }
            // UniformToFill scales the image to cover the whole control and crops the overflow,
            // with no tiling. A string that is not a valid URI makes the Uri constructor throw.
            var b = new ImageBrush
            {
                Stretch = Stretch.UniformToFill,
                TileMode = TileMode.None,
                ImageSource = new BitmapImage(new Uri(e.NewValue.ToString(), UriKind.RelativeOrAbsolute))
            };
            c.Background = b;
        }

        #endregion

        #region Design Time Visibility

        /// <summary>
        /// When the target implements this interface, the helper calls UpdateVisibility instead,
        /// and it neither sets Visibility nor subscribes to any event.
        /// </summary>
        public interface IHandleDesignTimeVisibilityMyself
        {
            void UpdateVisibility();
        }

        /// <summary>
        /// The default is Visible, so elements without a setting stay shown, and any value is
        /// applied only in design mode.
        /// </summary>
        public static readonly DependencyProperty DesignTimeVisibilityProperty =
            DependencyProperty.RegisterAttached("DesignTimeVisibility", typeof(Visibility), typeof(DesignHelpers),
                new PropertyMetadata(Visibility.Visible, DesignTimeVisibility_Changed));

        [Category(CategoryName)]
        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        public static Visibility GetDesignTimeVisibility(UIElement obj)
        {
            return (Visibility)obj.GetValue(DesignTimeVisibilityProperty);
        }

        public static void SetDesignTimeVisibility(UIElement obj, Visibility value)
        {
            obj.SetValue(DesignTimeVisibilityProperty, value);
        }

        private static void DesignTimeVisibility_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement ue))
                return;
            if (!DesignerProperties.GetIsInDesignMode(d))
                return;
            if (d is IHandleDesignTimeVisibilityMyself iHandleMyself)
            {
                iHandleMyself.UpdateVisibility();
                return;
            }
            // Removing the handler before adding it keeps a single subscription even when the
            // property changes several times on the same element.
            ue.IsHitTestVisibleChanged -= DesignTimeVisibility_Control_VisibleChanged;
            ue.IsHitTestVisibleChanged += DesignTimeVisibility_Control_VisibleChanged;
            // The direct call applies the value at once, because the event only fires on later
            // IsHitTestVisible changes.
            DesignTimeVisibility_Control_VisibleChanged(d, e);
        }

        /// <summary>
        /// Reapplies the attached value whenever IsHitTestVisible changes, and sender is always the
        /// element subscribed above. For example, with DesignTimeVisibility Collapsed and
        /// Visibility Visible, Visibility becomes Collapsed. Equal values are not written again.
        /// </summary>
        private static void DesignTimeVisibility_Control_VisibleChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            var ue = (UIElement)sender;
            var dtv = GetDesignTimeVisibility(ue);
            if (ue.Visibility != dtv)
            {
                ue.Visibility = dtv;
            }
        }

        #endregion

        #region Background

        /// <summary>
        /// A separate attached Brush whose value is copied to Control.Background only in design
        /// mode.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.RegisterAttached("Background", typeof(Brush), typeof(DesignHelpers),
                new PropertyMetadata(null, BackgroundChanged));

        [Category(CategoryName)]
        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        public static Brush GetBackground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(BackgroundProperty);
        }

        public static void SetBackground(DependencyObject obj, Brush value)
        {
            obj.SetValue(BackgroundProperty, value);
        }

        private static void BackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Control c))
                return;
            if (!DesignerProperties.GetIsInDesignMode(c))
                return;
            // A non-null ImageBackground on the same element wins, so this brush is ignored while
            // it is set.
            if (d.GetValue(ImageBackgroundProperty) != null)
                return;
            // A null brush is assigned as a local null value rather than clearing
            // Control.Background.
            var b = c.GetValue(BackgroundProperty) as Brush;
            c.Background = b;
        }

        #endregion
    }
}
