using System;
using System.Globalization;
using System.Windows.Data;

namespace de.BrileTia.Metro.Dialogs.ImportExport
{
    /// <summary>
    /// Converts row index numbers into objects of type <see cref="ResultPreviewCellProxy"/> creating cell proxies for the given field assignment.
    /// <seealso cref="FieldAssignment.ReferencedField"/> and <seealso cref="TargetField.Name"/>
    /// </summary>
    internal class RowNumberToResultPreviewCellProxyConverter : IValueConverter
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fieldAssignment">The <see cref="FieldAssignment"/> whose value we want to convert.</param>
        public RowNumberToResultPreviewCellProxyConverter(FieldAssignment fieldAssignment)
        {
            FieldAssignment = fieldAssignment;
        }

        /// <summary>
        /// Gets the <see cref="FieldAssignment"/> whose value we want to convert.
        /// </summary>
        public FieldAssignment FieldAssignment { get; }

        /// <inheritdoc />
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed int row index; any other type throws an
            // InvalidCastException.
            return new ResultPreviewCellProxy((int)value, FieldAssignment);
        }

        /// <inheritdoc />
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // One-way only; the cell proxy cannot be turned back into a row index.
            throw new NotSupportedException();
        }
    }
}
