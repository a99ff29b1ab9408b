namespace de.BrileTia.UI.Converter
{
	using System;
	using System.Globalization;
	using Core;

	/// <summary>
	/// Adds something.
	/// </summary>
	/// <seealso cref="de.BrileTia.UI.Converter.LSValueConverter&lt;de.BrileTia.UI.Converter.AddConverter&gt;" />
	public class AddConverter : LSValueConverter<AddConverter>
	{
		/// <summary>Converts the value.</summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Both operands become double, so the result is always a double; a value of 10 with a
			// parameter of 5 gives 15.
			return value.ChangeType<double>() + parameter.ChangeType<double>();
		}

		/// <summary>Converts a value.</summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Undoes Convert: a value of 15 with a parameter of 5 gives 10 back, as long as the
			// same parameter is used both ways.
			return value.ChangeType<double>() - parameter.ChangeType<double>();
		}
	}
}
