/*
 * Supplies a headered content control that exposes, through a read-only property, whether its
 * current content is a UI element, plus two settings: HeaderAddColon (true by default) and a
 * column group name that descendants inherit. Only OnContentChanged writes the flag, so bindings
 * can read it but never set it.
 */
using System.Windows;
using System.Windows.Controls;

namespace de.BrileTia.UI.Controls
{
    public class InputLabel : HeaderedContentControl
    {
        /// <summary>
        /// Stays null until the static constructor copies it from the registered key.
        /// </summary>
        public static readonly DependencyProperty ContentIsUIElementProperty;

        public static readonly DependencyProperty HeaderAddColonProperty =
                DependencyProperty.Register(nameof(HeaderAddColon), typeof(bool), typeof(InputLabel),
                                            new PropertyMetadata(true));

        /// <summary>
        /// Inherits passes a value set on an ancestor down to its descendants, and
        /// AffectsParentArrange re-arranges the parent when it changes; the default is labelCol.
        /// </summary>
        public static readonly DependencyProperty HeaderGridColumnGroupNameProperty =
                DependencyProperty.RegisterAttached("HeaderGridColumnGroupName", typeof(string), typeof(InputLabel),
                    new FrameworkPropertyMetadata("labelCol", FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.Inherits));

        private static readonly DependencyPropertyKey ContentIsUIElementPropertyKey;

        static InputLabel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputLabel),
                new FrameworkPropertyMetadata(typeof(InputLabel)));
            // The key must be registered before its public property can be read from it on the
            // next line; AffectsArrange re-runs arrange when the flag flips.
            ContentIsUIElementPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ContentIsUIElement),
                typeof(bool), typeof(InputLabel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));
            ContentIsUIElementProperty = ContentIsUIElementPropertyKey.DependencyProperty;
        }

        public bool ContentIsUIElement
        {
            get
            {
                return (bool)GetValue(ContentIsUIElementProperty);
            }
            private set
            {
                SetValue(ContentIsUIElementPropertyKey, value);
            }
        }

        [System.ComponentModel.Category("InputLabel")]
        public bool HeaderAddColon
        {
            get { return (bool)GetValue(HeaderAddColonProperty); }
            set { SetValue(HeaderAddColonProperty, value); }
        }

        [System.ComponentModel.Category("CategoryName")]
        [AttachedPropertyBrowsableForChildren]
        public static string GetHeaderGridColumnGroupName(DependencyObject obj)
        {
            return (string)obj.GetValue(HeaderGridColumnGroupNameProperty);
        }

        public static void SetHeaderGridColumnGroupName(DependencyObject obj, string value)
        {
            obj.SetValue(HeaderGridColumnGroupNameProperty, value);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // For example, a TextBox as content gives true and a plain string gives false.
            ContentIsUIElement = newContent is UIElement;
        }
    }
}
