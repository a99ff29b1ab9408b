namespace de.BrileTia.UI.Converter
{
	/// <summary>
	/// Converts <see cref="Nullable{Int64}" /> to <see cref="string" /> and back using <see cref="long.TryParse(string, out long)" />
	/// </summary>
	/// <seealso cref="BrileTia.UI.Converter.NullableToStringConverterTryPaseBase&lt;System.Int64, BrileTia.UI.Converter.NullableLongToStringConverter&gt;" />
	public sealed class NullableLongToStringConverter : NullableToStringConverterTryPaseBase<long, NullableLongToStringConverter>
	{
		/// <summary>
		/// Gets a function for parsing a string to a value.
		/// </summary>
		/// <value>
		/// The parse.
		/// </value>
		protected override TryParseDelegate TryParse => long.TryParse;
	}
}
