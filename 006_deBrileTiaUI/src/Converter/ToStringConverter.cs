namespace de.BrileTia.UI.Converter
{
	using Core;
	using System.Collections.Generic;
	using System.Globalization;
	using System;

	/// <summary>
	/// Calls <see cref="Object.ToString()"/> every time. Allows to set a parameter that is ignored.
	/// </summary>
	/// <seealso cref="de.BrileTia.UI.Converter.LSValueConverter&lt;de.BrileTia.UI.Converter.ToStringConverter&gt;" />
	public class ToStringConverter :
		LSValueConverter<ToStringConverter>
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

			// Strings are returned as they are before the IEnumerable check; otherwise a string
			// would be joined character by character.
			if (value is string str)
				return str;

			// Enums show their description instead of the member name.
			if (value is Enum enm)
				return enm.GetDescription();

			// Only sequences of reference types match here; a List<int> is not an
			// IEnumerable<object> and falls through to ToString.
			if (value is IEnumerable<object> e)
				return string.Join(" | ", e);

			return value.ToString();
		}
	}
}
