namespace de.BrileTia.UI.Converter
{
	/// <summary>
	/// Converts <see cref="Nullable{Int32}" /> to <see cref="string" /> and back using <see cref="int.Parse(string)" />
	/// </summary>
	/// <seealso cref="BrileTia.UI.Converter.NullableToStringConverterTryPaseBase&lt;System.Int32, BrileTia.UI.Converter.NullableIntToStringConverter&gt;" />
	public sealed class NullableIntToStringConverter : NullableToStringConverterTryPaseBase<int, NullableIntToStringConverter>
	{
		/// <summary>
		/// Gets a function for parsing a string to a value.
		/// </summary>
		/// <value>
		/// The parse.
		/// </value>
		protected override TryParseDelegate TryParse => int.TryParse;
	}
}
