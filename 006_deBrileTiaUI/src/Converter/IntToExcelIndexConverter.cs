namespace de.BrileTia.UI.Converter
{
	using System;
	using System.Globalization;
	using System.Windows.Data;
	using Core.Data;

	/// <summary>
	/// Converts numbers like value 0 to "A"
	/// </summary>
	/// <seealso cref="System.Windows.Data.IValueConverter" />
	public class IntToExcelIndexConverter : IValueConverter
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		public static readonly IntToExcelIndexConverter Instance = new IntToExcelIndexConverter();

		/// <summary>Converts the value.</summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A non-int value, including a boxed long or a null value, gives null instead of a
			// column name.
			if (!(value is int))
				return null;

			// Indexes start at zero, so 0 gives "A".
			return Excel.ExcelColumnFromArrayIndex((int)value);
		}

		/// <summary>Converts a value.</summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A non-string value falls back to index 0, which is the same result as column "A".
			if (!(value is string str))
				return 0;

			return Excel.ExcelColumnToArrayIndex(str);
		}
	}
}
