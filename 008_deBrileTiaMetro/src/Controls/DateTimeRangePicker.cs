/*
 * Shows a start and an end date picker side by side with a " - " between them. Each picker is
 * bound two-way to one of this control's nullable date properties, so a pick in the UI lands in
 * SelectedStartDate or SelectedEndDate, and outside changes show in the pickers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace de.BrileTia.Metro.Controls
{
    /// <summary>
    /// Two date pickers for the start and the end of a range.
    /// </summary>
    public class DateTimeRangePicker : ContentControl
    {
        /// <summary>
        /// With BindsTwoWayByDefault, a binding on this property that gives no Mode still writes
        /// the user's pick back to its source.
        /// </summary>
        public static readonly DependencyProperty SelectedStartDateProperty =
            DependencyProperty.Register(nameof(SelectedStartDate), typeof(DateTime?), typeof(DateTimeRangePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedEndDateProperty =
            DependencyProperty.Register(nameof(SelectedEndDate), typeof(DateTime?), typeof(DateTimeRangePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DateTimeRangePicker()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(CreatePicker(SelectedStartDateProperty));
            panel.Children.Add(new TextBlock { Text = " - ", VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(CreatePicker(SelectedEndDateProperty));
            Content = panel;
        }

        public DateTime? SelectedEndDate
        {
            get => (DateTime?)GetValue(SelectedEndDateProperty);
            set => SetValue(SelectedEndDateProperty, value);
        }

        public DateTime? SelectedStartDate
        {
            get => (DateTime?)GetValue(SelectedStartDateProperty);
            set => SetValue(SelectedStartDateProperty, value);
        }

        private DatePicker CreatePicker(DependencyProperty property)
        {
            var picker = new DatePicker();
            // The path is the dependency property's registered name, resolved against this control
            // as Source, so the picker and the property stay in step both ways.
            picker.SetBinding(DatePicker.SelectedDateProperty, new Binding(property.Name) { Source = this, Mode = BindingMode.TwoWay });
            return picker;
        }
    }
}
