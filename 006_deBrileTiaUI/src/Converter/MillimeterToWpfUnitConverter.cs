namespace de.BrileTia.UI.Converter
{
	using System;
	using System.Globalization;
	using Core;

	/// <summary>
	/// Converts a length in millimeters to WPF units and back.
	/// </summary>
	/// <seealso cref="BrileTia.UI.Converter.LSValueConverter" />
	public class MillimeterToWpfUnitConverter : LSValueConverter<MillimeterToWpfUnitConverter>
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
			// A null length gives NaN, which WPF treats as an unset size for Width and Height.
			if (value == null)
				return double.NaN;

			var val = value.ChangeType<double>();
			val = val / 25.4;
			return val * 96.0;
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
			// Null maps to NaN in this direction as well.
			if (value == null)
				return double.NaN;

			var val = value.ChangeType<double>();
			val = val / 96.0;
			return val * 25.4;
		}
	}
}
