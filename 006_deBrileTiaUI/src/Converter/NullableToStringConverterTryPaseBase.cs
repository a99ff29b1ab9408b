namespace de.BrileTia.UI.Converter
{
	/// <summary>
	/// Base class for converting <see cref="Nullable{Int32}"/> to <see cref="string"/> using <see cref="TryParseDelegate"/>
	/// </summary>
	/// <typeparam name="T">The type to convert to or back</typeparam>
	/// <typeparam name="TConverterType">The type of the converter.</typeparam>
	/// <seealso cref="BrileTia.UI.Converter.NullableToStringConverterBase&lt;T, TConverterType&gt;" />
	public abstract class NullableToStringConverterTryPaseBase<T, TConverterType> : NullableToStringConverterBase<T, TConverterType>
		where T : struct
		where TConverterType : NullableToStringConverterBase<T, TConverterType>, new()
	{
		/// <summary>
		/// Gets a function for parsing a string to a value.
		/// </summary>
		/// <value>
		/// The parse.
		/// </value>
		protected abstract TryParseDelegate TryParse { get; }

		/// <summary>Converts the string to a value.</summary>
		/// <param name="str">The string.</param>
		/// <returns></returns>
		protected override T? ConvertFromString(string str)
		{
			// Parses with the TryParse overload without culture, so the current culture applies;
			// "12" gives 12, while "" or "12x" give null.
			if (this.TryParse(str, out T outret))
				return outret;

			return null;
		}

		/// <summary>
		/// Describes method conform to <see cref="int.TryParse(string, out int)"/>
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="outret">The outret.</param>
		/// <returns></returns>
		public delegate bool TryParseDelegate(string str, out T outret);
	}
}
