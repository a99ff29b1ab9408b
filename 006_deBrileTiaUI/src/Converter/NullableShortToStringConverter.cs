namespace de.BrileTia.UI.Converter
{
	/// <summary>
	/// Converts <see cref="Nullable{Int16}" /> to <see cref="string" /> and back using <see cref="short.Parse(string)" />
	/// </summary>
	/// <seealso cref="BrileTia.UI.Converter.NullableToStringConverterTryPaseBase&lt;System.Int16, BrileTia.UI.Converter.NullableShortToStringConverter&gt;" />
	public sealed class NullableShortToStringConverter : NullableToStringConverterTryPaseBase<short, NullableShortToStringConverter>
	{
		/// <summary>
		/// Gets a function for parsing a string to a value.
		/// </summary>
		/// <value>
		/// The parse.
		/// </value>
		protected override TryParseDelegate TryParse => short.TryParse;
	}
}
