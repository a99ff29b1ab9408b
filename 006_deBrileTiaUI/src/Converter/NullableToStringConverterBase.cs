namespace de.BrileTia.UI.Converter
{
	using System;
	using System.Globalization;

	/// <summary>
	/// Base class for converting <see cref="Nullable{Int32}"/> to <see cref="string"/>
	/// </summary>
	/// <typeparam name="T">The type to convert to or back</typeparam>
	/// <typeparam name="TConverterType">The type of the converter.</typeparam>
	/// <seealso cref="BrileTia.UI.Converter.LSValueConverter" />
	public abstract class NullableToStringConverterBase<T, TConverterType> : LSValueConverter<TConverterType>
		where T : struct
		where TConverterType : NullableToStringConverterBase<T, TConverterType>, new()
	{
		/// <summary>Converts the value.</summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		/// <exception cref="ArgumentException">Value is {value.GetType()} but must be {typeof(T)}</exception>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null value stays null, so an empty Nullable source shows no text.
			if (value == null)
				return null;

			// Only exactly T is accepted; for an int converter a boxed long throws instead of
			// being converted.
			if (!(value is T))
				throw new ArgumentException($"Value is {value.GetType()} but must be {typeof(T)}", nameof(value));

			return this.ConvertToString((T)value);
		}

		/// <summary>Converts a value.</summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		/// <exception cref="ArgumentException">Value is {value.GetType()} but must be {typeof(string)}</exception>
		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return null;

			// A value that is not a string throws, unlike a text that cannot be parsed, which
			// gives null.
			if (!(value is string str))
				throw new ArgumentException($"Value is {value.GetType()} but must be {typeof(string)}", nameof(value));

			return this.ConvertFromString(str);
		}

		/// <summary>
		/// Converts the string to a value.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns></returns>
		protected virtual T? ConvertFromString(string str)
		{
			try
			{
				// Any failure of the type change, such as "abc" or an out-of-range number, ends in
				// null instead of an exception.
				return (T)System.Convert.ChangeType(str, typeof(T));
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Converts the value to a string.
		/// </summary>
		/// <param name="val">The value.</param>
		/// <returns></returns>
		protected virtual string ConvertToString(T val)
		{
			// Uses the current culture of the thread, not the culture passed to Convert.
			return val.ToString();
		}
	}
}
