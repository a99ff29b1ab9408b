namespace de.BrileTia.UI.Converter
{
	using System;
	using System.Globalization;
	using Core;

	/// <summary>
	/// Replaces every white space char (form feed, line feed, backspace, carriage return, space, tabulator) for every string with space.
	/// </summary>
	/// <seealso cref="de.BrileTia.UI.Converter.LSValueConverter&lt;de.BrileTia.UI.Converter.MultilineStringToSingleLineStringConverter&gt;" />
	public class MultilineStringToSingleLineStringConverter : LSValueConverter<MultilineStringToSingleLineStringConverter>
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
			if (value == null)
				return null;

			// Non-string values are turned into text first, so numbers or other objects are also
			// flattened to one line.
			var str = value as string ?? value.ToString();
			return str.ReplaceWhiteSpaceCharsWithSpace();
		}
	}
}
