/*
 * A WPF control that copies the CanClear, IsLoading and Item values of an IAsyncLazy into
 * read-only dependency properties its template can bind to, and clears the lazy through a template
 * button. Assigning AsyncLazy runs the static change callback, which calls OnAsyncLazyChanged.
 * That method moves the PropertyChanged subscription from the old value to the new one when they
 * implement INotifyPropertyChanged, then refreshes all three copied values. Later notifications
 * refresh only the named value, on the dispatcher thread. The template must supply a Button named
 * PART_ClearButton, or OnApplyTemplate throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using de.BrileTia.Core.UI;

namespace de.BrileTia.Metro.Controls
{
    /// <summary>
    /// OnApplyTemplate requires this part, so a custom template without it fails at load time.
    /// </summary>
    [TemplatePart(Name = "PART_ClearButton", Type = typeof(Button))]
    public class AsyncLazyControl : Control
    {
        /// <summary>
        /// The three read-only identifiers (CanClear, IsLoading, Item) are only filled from their
        /// keys at the end of the static constructor.
        /// </summary>
        public static readonly DependencyProperty AsyncLazyCanClearProperty;
        public static readonly DependencyProperty AsyncLazyClearPositionProperty;
        public static readonly DependencyProperty AsyncLazyIsLoadingProperty;
        public static readonly DependencyProperty AsyncLazyItemDataTemplateProperty;
        public static readonly DependencyProperty AsyncLazyItemHorizontalAlignmentProperty;
        public static readonly DependencyProperty AsyncLazyItemProperty;
        public static readonly DependencyProperty AsyncLazyItemStringFormatProperty;
        public static readonly DependencyProperty AsyncLazyItemTemplateSelectorProperty;
        public static readonly DependencyProperty AsyncLazyItemVerticalAlignmentProperty;
        public static readonly DependencyProperty AsyncLazyProperty;
        public static readonly DependencyProperty ButtonStyleProperty;
        /// <summary>
        /// The keys are private, so only this class and subclasses, through the protected setters,
        /// can write the copied values.
        /// </summary>
        private static readonly DependencyPropertyKey AsyncLazyCanClearPropertyKey;
        private static readonly DependencyPropertyKey AsyncLazyIsLoadingPropertyKey;
        private static readonly DependencyPropertyKey AsyncLazyItemPropertyKey;
        /// <summary>
        /// Stays null until a template has been applied.
        /// </summary>
        private Button PART_ClearButton;

        static AsyncLazyControl()
        {
            // The clear button docks to the right unless the template or caller sets otherwise.
            AsyncLazyClearPositionProperty =
                DependencyProperty.Register(nameof(AsyncLazyClearPosition), typeof(Dock),
                                            typeof(AsyncLazyControl), new PropertyMetadata(Dock.Right));
            AsyncLazyItemDataTemplateProperty = DependencyProperty.Register(
                                                                            nameof(AsyncLazyItemDataTemplate),
                                                                            typeof(DataTemplate),
                                                                            typeof(AsyncLazyControl));
            AsyncLazyItemHorizontalAlignmentProperty =
                DependencyProperty.Register(nameof(AsyncLazyItemHorizontalAlignment),
                                            typeof(HorizontalAlignment), typeof(AsyncLazyControl),
                                            new PropertyMetadata(HorizontalAlignment.Left));
            AsyncLazyItemStringFormatProperty =
                DependencyProperty.Register(nameof(AsyncLazyItemStringFormat), typeof(string),
                                            typeof(AsyncLazyControl));
            AsyncLazyItemTemplateSelectorProperty = DependencyProperty.Register(
                                                                                nameof(AsyncLazyItemTemplateSelector),
                                                                                typeof(DataTemplateSelector),
                                                                                typeof(AsyncLazyControl));
            AsyncLazyItemVerticalAlignmentProperty =
                DependencyProperty.Register(nameof(AsyncLazyItemVerticalAlignment), typeof(VerticalAlignment),
                                            typeof(AsyncLazyControl),
                                            new PropertyMetadata(VerticalAlignment.Center));
            // AsyncLazy is the only property with a change callback, and that callback drives all
            // the copying.
            AsyncLazyProperty =
                DependencyProperty.Register(nameof(AsyncLazy), typeof(IAsyncLazy), typeof(AsyncLazyControl),
                                            new PropertyMetadata(AsyncLazy_Changed));
            ButtonStyleProperty = DependencyProperty.Register(nameof(ButtonStyle), typeof(Style),
                                                              typeof(AsyncLazyControl),
                                                              new PropertyMetadata(null));
            // Nullable with a null default, so "no lazy assigned" is distinct from false; the else
            // branch in OnAsyncLazyPropertyChanged resets it to null.
            AsyncLazyCanClearPropertyKey =
                DependencyProperty.RegisterReadOnly(nameof(AsyncLazyCanClear), typeof(bool?),
                                                    typeof(AsyncLazyControl),
                                                    new PropertyMetadata(null));
            AsyncLazyIsLoadingPropertyKey =
                DependencyProperty.RegisterReadOnly(nameof(AsyncLazyIsLoading), typeof(bool?),
                                                    typeof(AsyncLazyControl),
                                                    new PropertyMetadata(null));
            AsyncLazyItemPropertyKey =
                DependencyProperty.RegisterReadOnly(nameof(AsyncLazyItem), typeof(object),
                                                    typeof(AsyncLazyControl),
                                                    new PropertyMetadata(null));
            // Makes the control look up its default style by its own type instead of the Control
            // base type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AsyncLazyControl),
                new FrameworkPropertyMetadata(typeof(AsyncLazyControl)));
            // The public identifiers come from the keys, so these lines must run after the
            // RegisterReadOnly calls above.
            AsyncLazyCanClearProperty = AsyncLazyCanClearPropertyKey.DependencyProperty;
            AsyncLazyIsLoadingProperty = AsyncLazyIsLoadingPropertyKey.DependencyProperty;
            AsyncLazyItemProperty = AsyncLazyItemPropertyKey.DependencyProperty;
        }


        public IAsyncLazy AsyncLazy
        {
            get => (IAsyncLazy)GetValue(AsyncLazyProperty);
            set => SetValue(AsyncLazyProperty, value);
        }

        public bool? AsyncLazyCanClear
        {
            get => (bool?)GetValue(AsyncLazyCanClearProperty);
            protected set => SetValue(AsyncLazyCanClearPropertyKey, value);
        }

        public Dock AsyncLazyClearPosition
        {
            get => (Dock)GetValue(AsyncLazyClearPositionProperty);
            set => SetValue(AsyncLazyClearPositionProperty, value);
        }

        public bool? AsyncLazyIsLoading
        {
            get => (bool?)GetValue(AsyncLazyIsLoadingProperty);
            protected set => SetValue(AsyncLazyIsLoadingPropertyKey, value);
        }

        public object AsyncLazyItem
        {
            get => GetValue(AsyncLazyItemProperty);
            protected set => SetValue(AsyncLazyItemPropertyKey, value);
        }

        public DataTemplate AsyncLazyItemDataTemplate
        {
            get => (DataTemplate)GetValue(AsyncLazyItemDataTemplateProperty);
            set => SetValue(AsyncLazyItemDataTemplateProperty, value);
        }

        public HorizontalAlignment AsyncLazyItemHorizontalAlignment
        {
            get => (HorizontalAlignment)GetValue(AsyncLazyItemHorizontalAlignmentProperty);
            set => SetValue(AsyncLazyItemHorizontalAlignmentProperty, value);
        }

        public string AsyncLazyItemStringFormat
        {
            get => (string)GetValue(AsyncLazyItemStringFormatProperty);
            set => SetValue(AsyncLazyItemStringFormatProperty, value);
        }

        public DataTemplateSelector AsyncLazyItemTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(AsyncLazyItemTemplateSelectorProperty);
            set => SetValue(AsyncLazyItemTemplateSelectorProperty, value);
        }

        public VerticalAlignment AsyncLazyItemVerticalAlignment
        {
            get => (VerticalAlignment)GetValue(AsyncLazyItemVerticalAlignmentProperty);
            set => SetValue(AsyncLazyItemVerticalAlignmentProperty, value);
        }

        public Style ButtonStyle
        {
            get => (Style)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The cast throws InvalidCastException if the part exists but is not a Button; a
            // missing part gives the explicit InvalidOperationException.
            PART_ClearButton = (Button)GetTemplateChild("PART_ClearButton") ??
                               throw new InvalidOperationException(
                                   "Template Child PART_ClearButton not found!");
            PART_ClearButton.Click += PART_ClearButton_Click;
        }

        protected virtual void OnAsyncLazyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing the old value keeps a replaced lazy from still writing into this
            // control.
            if (e.OldValue is System.ComponentModel.INotifyPropertyChanged oldValue)
                oldValue.PropertyChanged -= AsyncLazyPropertyChanged;

            if (e.NewValue is System.ComponentModel.INotifyPropertyChanged newValue)
                newValue.PropertyChanged += AsyncLazyPropertyChanged;

            // A null property name means "refresh everything", so assigning a new lazy copies all
            // three values, and assigning null resets all three to null.
            OnAsyncLazyPropertyChanged(e.NewValue as IAsyncLazy, null);
        }

        protected virtual void OnAsyncLazyPropertyChanged(IAsyncLazy lazy, string changedProperty)
        {
            // PropertyChanged may fire on any thread, but dependency properties must be set on the
            // dispatcher thread; Invoke re-enters this method there and blocks the caller until it
            // finishes.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => OnAsyncLazyPropertyChanged(lazy, changedProperty));
                return;
            }

            if (lazy != null)
            {
                // Filters by name: a notification for "IsLoading" updates only AsyncLazyIsLoading,
                // while a null name updates all three.
                if (changedProperty == null || changedProperty == nameof(IAsyncLazy.CanClear))
                    AsyncLazyCanClear = lazy.CanClear;
                if (changedProperty == null || changedProperty == nameof(IIsLoading.IsLoading))
                    AsyncLazyIsLoading = lazy.IsLoading;
                if (changedProperty == null || changedProperty == nameof(IAsyncLazy.Item))
                    AsyncLazyItem = lazy.Item;
            }
            else
            {
                // Null rather than false, so bindings can tell that no lazy is assigned.
                AsyncLazyCanClear = null;
                AsyncLazyIsLoading = null;
                AsyncLazyItem = null;
            }
        }

        /// <summary>
        /// Forwards the static callback to the instance virtual, so subclasses can override the
        /// handling.
        /// </summary>
        private static void AsyncLazy_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AsyncLazyControl)d).OnAsyncLazyChanged(e);
        }

        private void AsyncLazyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // If the sender is not an IAsyncLazy, lazy becomes null and all three copied values
            // are reset to null; null event args also refresh everything.
            OnAsyncLazyPropertyChanged(sender as IAsyncLazy, e?.PropertyName);
        }

        private void PART_ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Reads the property once and checks CanClear live on the lazy, not the copied
            // AsyncLazyCanClear value.
            var lazy = AsyncLazy;
            if (lazy != null && lazy.CanClear)
                lazy.Clear();
        }
    }
}
